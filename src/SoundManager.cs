/*
 * Plays background music on one looping source and sound effects on a pool of three sources. Start
 * adds all of these to this object, and static methods reach them. Start also seeds the sound and
 * music preferences on first run, then reads them into the on/off flags. The property setters stop
 * playback when a feature is switched off, and they resume the last requested music when music is
 * switched back on. The static calls need Start to have run first, because the sources and the
 * instance are created there.
 */
using UnityEngine;
using System.Collections;



public class SoundManager : MonoBehaviour {
	
	static private AudioSource audioMusicPlayer;

	
	//Used to play various source of sound fx..etc
	static private AudioSource[] audioFxPlayers;

	/// <summary>
	/// Remembered even while music is off, so switching music back on can resume it.
	/// </summary>
	static private AudioClip lastBgMusic;

	public static bool isMusicBgOff {
		get {
			return __isMusicBgOff;
		}
			
		set {

            __isMusicBgOff = value;

			if (__isMusicBgOff) {
				StopBackgroundMusic ();
			}
			else if (lastBgMusic) {
				ResumeBackgroundMusic ();
			}
		}
	}

    private static bool __isMusicBgOff;

    public static bool isSoundFxOff {

        get {
            return __isSoundFxOff;
        }

        set {

            __isSoundFxOff = value;

            if (__isSoundFxOff) {
                StopSoundEffects ();
            }
        }
    }
	private static bool __isSoundFxOff;

	void Start(){

		// A zero or missing init flag means first run, so both features default to enabled before
		// the flag is stored.
		if (PlayerPrefs.GetInt ("mommygoose.is_sound_initialized") == 0) {
			PlayerPrefs.SetInt ("mommygoose.soundfx_enabled", 1);
			PlayerPrefs.SetInt ("mommygoose.musicbg_enabled", 1);
			PlayerPrefs.SetInt ("mommygoose.is_sound_initialized", 1);
		}

		//Create 3 sound fx player
		audioFxPlayers = new AudioSource[3];

		for (int i=0; i<audioFxPlayers.Length; i++){
			audioFxPlayers[i] = this.gameObject.AddComponent<AudioSource>();
			audioFxPlayers[i].playOnAwake = false;
		}

		audioMusicPlayer = this.gameObject.AddComponent<AudioSource>();
		audioMusicPlayer.playOnAwake = true;
		audioMusicPlayer.loop = true;
		audioMusicPlayer.volume = 0.5f;

		// Only a stored 0 turns a feature off. The backing fields are set directly, so the
		// setters' stop and resume side effects do not run during start-up.
		__isSoundFxOff = (PlayerPrefs.GetInt ("mommygoose.soundfx_enabled") == 0) ? true : false;
		__isMusicBgOff = (PlayerPrefs.GetInt ("mommygoose.musicbg_enabled") == 0) ? true : false;

        instance = this;

    }

	static public void PlayBackgroundMusic(AudioClip bgMusic, float volume){


		lastBgMusic = bgMusic;

		// While music is off, the clip is only remembered for a later resume.
		if (__isMusicBgOff) {
			return;
		}

		// Stop current fade music 
		if (musicCoroutine != null) {
			// Cancels a running fade, so it cannot lower the new track's volume or stop it when it
			// ends.
			instance.StopCoroutine (musicCoroutine);
		}

		if (audioMusicPlayer.isPlaying) {
            audioMusicPlayer.Stop ();
		}

		audioMusicPlayer.volume = volume;
		audioMusicPlayer.clip = bgMusic;
		audioMusicPlayer.Play();
		
	}



    static public void PlaySoundEffects(AudioClip clip, float volume, float pitch)
    {
        if (__isSoundFxOff) {
            return;
        }

        // Plays on the first idle source. If all three sources are busy, this clip is not played.
        foreach(AudioSource audioFxPlayer in audioFxPlayers)
		{
			//If the source is not playing, play the clip on it
			if(!audioFxPlayer.isPlaying)
			{			
				audioFxPlayer.pitch = pitch;
				audioFxPlayer.PlayOneShot (clip, volume);
				break;
			}
		}
	}

	static public void StopSoundEffects()
	{
		foreach(AudioSource audioFxPlayer in audioFxPlayers)
		{
			if(audioFxPlayer.isPlaying)
			{
				audioFxPlayer.Stop();
			}
		}
	}

    //On stop music
    static public void StopBackgroundMusic()
    {
        if (audioMusicPlayer.isPlaying) {
            audioMusicPlayer.Stop();
        }
    }

	//ResumeBackgroundMusic
	static public void ResumeBackgroundMusic ()
	{
		if (!audioMusicPlayer.isPlaying) {
			audioMusicPlayer.clip = lastBgMusic;
			audioMusicPlayer.Play();
		}	
	}

    IEnumerator FadeMusicVolumeInSeconds (float delay) {        

        float start = Time.realtimeSinceStartup;
        float tickStart = Time.realtimeSinceStartup;
        
        float volume = audioMusicPlayer.volume;
        // Uses real time and lowers the volume by step about once per second. For example,
        // starting at 0.5 with a delay of 5, step is 0.1, giving roughly 0.4, 0.3, 0.2 and 0.1
        // before the loop ends. The original volume is then restored for the next track and
        // playback stops.
        float step = volume / delay; 

        while (Time.realtimeSinceStartup < start + delay) {

            if (Time.realtimeSinceStartup > tickStart + 1) {            
                tickStart = Time.realtimeSinceStartup;
                audioMusicPlayer.volume -= step;
            }

            yield return null;
        }        
        
        audioMusicPlayer.volume = volume;
        audioMusicPlayer.Stop();
    }


    static Coroutine musicCoroutine;

    void __FadeMusicVolume(float delay) {

        musicCoroutine = StartCoroutine(FadeMusicVolumeInSeconds(delay));
    }

    /// <summary>
    /// Runs on the instance set in Start and stores the coroutine, so a later PlayBackgroundMusic
    /// call can cancel it.
    /// </summary>
    static public void FadeMusicVolume (float delay) {
        instance.__FadeMusicVolume(delay);
    }

    private static SoundManager instance = null;
}
