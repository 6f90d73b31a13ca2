/*
 * Scales an Animator's playback speed per Mecanim state and by timed or triggered presets, and
 * reports each listed state's loop position as a percentage. OnStart finds the Animator and
 * subscribes to each preset's start and end events, which are relayed to this component's own
 * events. On each fixed step the matching states are reported. During the first quarter of each
 * animation loop, or on the very first step, the speed is rebuilt from the state's base speed and
 * then compounded by every preset whose IsTriggered returns true.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Reflection;

public class AniMatrixController : AniMatrixBehaviour
{
    // public methods ------------->
    public override void OnStart() {
        if (!childActor)
        {
            animator = GetComponent<Animator>();
        }
        else
        {
            animator = transform.GetChild(0).gameObject.GetComponent<Animator>();
        }

        // OnValidate runs only in the editor, so each preset is subscribed here too. Presets not
        // waiting for a trigger start once their time to start has passed; the rest start only when
        // Trigger or an IncreaseBy/DecreaseBy call fires them.
        foreach (SPEED_T _preset in generalSpeedPresets)
        {
            // Removing before adding keeps each handler subscribed once, even when OnValidate has
            // already added it.
            _preset.OnPresetPlayStart -= _OnPresetPlayStart;
            _preset.OnPresetPlayEnd -= _OnPresetPlayEnd;

            _preset.OnPresetPlayStart += _OnPresetPlayStart;
            _preset.OnPresetPlayEnd += _OnPresetPlayEnd;
        }

        timeStart = Time.time;
    }
    
    public override void OnFixedUpdate() {
        AnimatorStateInfo aniStateInfo = animator.GetCurrentAnimatorStateInfo (0);
        // Only the fraction within the current loop is kept: a normalizedTime of 2.3 gives 0.3,
        // reported as 30.
        float playbackRate = aniStateInfo.normalizedTime % 1;

        foreach (STATE_T _state in stateSpeedOptions)
        {
            if(aniStateInfo.IsName(_state.name))
            {
                if(_state.OnPlaybackRateEvent != null)
                {
                    _state.OnPlaybackRateEvent.Invoke(playbackRate * 100);
                }

                // With no subscriber to OnStatePlaybackRate the call throws
                // NullReferenceException, which is caught so the step goes on.
                try
                {
                    OnStatePlaybackRate(_state.name, playbackRate * 100);
                }
                catch (NullReferenceException)
                {
                }
            }
        }
                                                     
        // Speed is rebuilt only while the loop position is at most a quarter, so a change made
        // mid-loop takes hold at the start of the next loop; the first step always passes, so a
        // state entered mid-loop still gets its speed.
        if (playbackRate > .25f && !isCheckFirstTime) {
            return;
        }

        bool _stateNameFound = false;

        // If several entries match, each resets the speed to its own base, so the last match wins.
        foreach(STATE_T _state in stateSpeedOptions)
        {
            if(aniStateInfo.IsName(_state.name))
            {
                animator.speed = _state.baseSpeed;

                // changeRate is a percentage: base 1 with an increase of 50 gives 1.5.
                if (_state.changeRate > 0) {
                    if (_state.changeSpeedType == SPEED_E.increase) {
                        animator.speed += animator.speed * ( _state.changeRate / 100);
                    } else if (_state.changeSpeedType == SPEED_E.decrease) {
                        animator.speed -= animator.speed * ( _state.changeRate / 100);
                    }
                }

                _stateNameFound = true;
            }
        }

        if (!_stateNameFound) {
            animator.speed = defaultSpeed;
        }
                
        // Presets compound on the speed already set, so 1.5 with a preset decrease of 20 becomes
        // 1.5 - 0.3 = 1.2. IsTriggered is called only here, so preset starts and duration ends are
        // detected only on steps that pass the quarter-loop check.
        foreach (SPEED_T _preset in generalSpeedPresets)
        {
            if(_preset.IsTriggered (timeStart))
            {
                if (_preset.changeSpeedType == SPEED_E.increase) {
                    animator.speed += animator.speed * ( _preset.changeRate / 100);
                } else if (_preset.changeSpeedType == SPEED_E.decrease) {
                    animator.speed -= animator.speed * ( _preset.changeRate / 100);
                }
            }
        }

        isCheckFirstTime = false;
    }

    public override void OnUpdate() {           
        elapseTime = Time.time - timeStart;
    }

    /// <summary>
    /// Runs in the editor when inspector values change; it also resets each preset's timers, so a
    /// one-time preset may start again.
    /// </summary>
    void OnValidate() {
        DebugHelpers.Log ("On validate is called...");

        foreach(SPEED_T _preset in generalSpeedPresets)
        {
            _preset.Reset ();

            _preset.OnPresetPlayStart -= _OnPresetPlayStart;
            _preset.OnPresetPlayEnd -= _OnPresetPlayEnd;

            _preset.OnPresetPlayStart += _OnPresetPlayStart;
            _preset.OnPresetPlayEnd += _OnPresetPlayEnd;
        }

        timeStart = Time.time;
    }
    
    public STATE_T State(string name) {
        // When no entry matches, or the list is null, a new entry named "(null)" is returned;
        // changes to it never reach the animator because it is not in stateSpeedOptions.
        STATE_T _state = new STATE_T();
        _state.name = "(null)";

        if(stateSpeedOptions != null) {
            for (int i = 0; i < stateSpeedOptions.Count; i++)
            {
                if (stateSpeedOptions[i].name.Equals(name)) {
                    _state = stateSpeedOptions[i];
                    break;
                }
            }
        }
        
        return _state;
    }
    
    public SPEED_T Preset(string name) {
        // Falls back to a new preset with no name; it is not in generalSpeedPresets, so triggering
        // it leaves the speed unchanged.
        SPEED_T _speed = new SPEED_T ();
        
        foreach(SPEED_T _preset in generalSpeedPresets)
        {
            if(_preset.presetName.Equals(name))
            {
                _speed = _preset;
                break;
            }
        }
        
        return _speed;
    }

    public string DebugInfo() {
        string info = "Time since start: " + elapseTime.ToString();
        info += "\n\nNotes:";
        info += "\n - General speed presets are applied to all mechanim states.";
        info += "\n - Preset's [time to start] is ignored if [apply on trigger] is enabled.";
        info += "\n - Click [Load/Reload Animation States] to load all mechanim animation states of the attached animator.";
        return info;
    }

    public void AddNewPreset() {        
        DebugHelpers.Log ("Adding new preset");
        SPEED_T _newPreset = new SPEED_T ();
        generalSpeedPresets.Add (_newPreset);
    }

    public void RemovePreset(int index) {        
        DebugHelpers.Log ("Removing preset index = " + index);        
        // Out-of-range indexes are ignored; removePreset is set back to 0 in either case.
        if (index >= 0 && index < generalSpeedPresets.Count) {
            generalSpeedPresets.RemoveAt (index);
        }
        removePreset = 0;
    }

    private void _OnPresetPlayStart(string name) {
        DebugHelpers.Log ("Preset " + name + " started!");
        
        try
        {
            OnPresetPlayStart(name);
        }
        catch (NullReferenceException)
        {   
        }
    }

    private void _OnPresetPlayEnd(string name) {
        DebugHelpers.Log ("Preset " + name + " ended!");

        try
        {
            OnPresetPlayEnd(name);
        }
        catch (NullReferenceException)
        {   
        }
    }

    // public test methods to delegates
    public void TestRewind() {     
    }

    // enumerations ------------->
    public enum SPEED_E {
        increase, decrease
    }

    // public delegates ------------->
    public delegate void PresetPlaybackEvent (string name);
    /// <summary>
    /// rate is the loop position as a percentage, from 0 to just under 100.
    /// </summary>
    public delegate void StatePlaybackRateEvent (string stateName, float rate);

    public event PresetPlaybackEvent OnPresetPlayStart;
    public event PresetPlaybackEvent OnPresetPlayEnd;
    
    public event StatePlaybackRateEvent OnStatePlaybackRate;

    // serializable classes ------------->
    [Serializable]
    public class SPEED_T {
        [Tooltip("Enter preset name")]
        public string presetName;                
        
        public SPEED_E changeSpeedType;
        public float changeRate;

        public bool applyOnTrigger;
        
        [Tooltip("Time to start is ignored if apply on trigger was enabled.")]
        public float timeToStart;

        /// <summary>
        /// Duration in whole seconds from the start; 0 keeps the preset applied until Reset.
        /// </summary>
        public int duration;

        public UnityEvent OnStartEvent;
        public UnityEvent OnEndEvent;

        // delegate
        public delegate void PresetPlaybackEvent (string name);
        public event PresetPlaybackEvent OnPresetPlayStart;
        public event PresetPlaybackEvent OnPresetPlayEnd;
        
        // private members ---------->
        bool triggered;
        /// <summary>
        /// triggerTime holds the last Trigger call; noTriggerTime is set by Trigger and by the
        /// one-time start, and 0 means not yet started.
        /// </summary>
        float triggerTime, noTriggerTime;

        // public methods ---------->
        public void Trigger() {               
            // Because noTriggerTime is also set here, a preset without applyOnTrigger counts as
            // already started: its duration runs from this call, and its timer cannot start it
            // again until Reset.
            triggerTime = noTriggerTime = Time.time;
            triggered = true;

            _OnStartEvent ();
        }

        public float GetTimeTiggered() {
            return triggerTime;
        }

        /// <summary>
        /// Overwrites the preset's direction and rate, then starts it at once; the overloads
        /// without a duration keep the current one.
        /// </summary>
        public void IncreaseBy(float _rate) {
            changeSpeedType = SPEED_E.increase;
            changeRate = _rate;

            Trigger ();
        }

        public void IncreaseBy(float _rate, int _duration) {
            changeSpeedType = SPEED_E.increase;
            changeRate = _rate;
            duration = _duration;

            Trigger ();
        }

        public void DecreaseBy(float _rate) {
            changeSpeedType = SPEED_E.decrease;
            changeRate = _rate;

            Trigger ();
        }

        public void DecreaseBy(float _rate, int _duration) {
            changeSpeedType = SPEED_E.decrease;
            changeRate = _rate;
            duration = _duration;

            Trigger ();
        }
        
        public bool IsTriggered(float _timeStarted) {
            // With applyOnTrigger the preset applies only from a Trigger call until its duration
            // ends; timeToStart is never read.
            if(applyOnTrigger)
            {
                if (triggered) {
                    // check if time of duration has elapsed, 0 means always.
                    if (duration != 0 && Time.time - triggerTime >= duration) {
                        triggered = false;

                        _OnEndEvent ();
                    }
                }
            }
            else
            {
                // One Time
                if (noTriggerTime == 0) {
                    // Example: with timeStart 10, timeToStart 2 and duration 3, the preset starts
                    // at the first check from time 12 and ends at 15. Because noTriggerTime stays
                    // at 12, it does not start again until Reset.
                    if (timeToStart == 0f || (Time.time - _timeStarted) >= timeToStart) {
                        DebugHelpers.Log ("time to start: " + timeToStart);
                        DebugHelpers.Log ("time started: " + _timeStarted);

                        noTriggerTime = Time.time;

                        DebugHelpers.Log (noTriggerTime);

                        triggered = true;

                        _OnStartEvent ();
                    }
                }

                if(noTriggerTime > 0) {
                    if (triggered) {
                        // check if time of duration has elapsed, 0 means always.
                        if (duration != 0 && Time.time - noTriggerTime >= duration) {
                            triggered = false;

                            _OnEndEvent ();
                        }
                    }
                }
                else
                {
                    // Not yet started, so the flag stays cleared while timeToStart runs.
                    triggered = false;
                }
            }
            
            // duration 0 keeps triggered set once the preset has started, so it stays applied.
            return triggered;
        }

        public void Reset() {
            // Zeroed times make a one-time preset eligible to start again after its timeToStart.
            triggerTime = noTriggerTime = 0;
            triggered = false;
        }

        // private methods ------->
        void _OnStartEvent() {
            try
            {
                // The C# event fires before the inspector UnityEvent; a missing subscriber is
                // caught, so the UnityEvent still runs.
                OnPresetPlayStart(presetName);
            }
            catch (NullReferenceException)
            {   
            }

            if(OnStartEvent != null) {
                OnStartEvent.Invoke();
            }
        }
        void _OnEndEvent() {
            try
            {
                OnPresetPlayEnd(presetName);
            }
            catch (NullReferenceException)
            {   
            }

            if(OnEndEvent != null) {
                OnEndEvent.Invoke();
            }
        }
    }

    /// <summary>
    /// Serializable so the float-argument event can be wired in the inspector; it receives the loop
    /// position percentage.
    /// </summary>
    [Serializable]
    public class StatePlaybackEvent : UnityEvent<float> {
    }

    [Serializable]
    public class STATE_T {
        [Tooltip("Enter a valid mechanim state.")]
        public string name;
        /// <summary>
        /// Replaces animator.speed while this state plays, before its own changeRate and the
        /// presets are applied.
        /// </summary>
        public float baseSpeed;

        public SPEED_E changeSpeedType;
        public float changeRate;

        public StatePlaybackEvent OnPlaybackRateEvent;

        // public methods ---------->
        public void IncreaseBy(float _rate) {
            // Only stores the values; they take effect at the next speed rebuild in the first
            // quarter of a loop.
            changeSpeedType = SPEED_E.increase;
            changeRate = _rate;
        }

        public void DecreaseBy(float _rate) {
            changeSpeedType = SPEED_E.decrease;
            changeRate = _rate;
        }
    }

    // public editor properties --------->
    public float defaultSpeed = 1f;

    public bool childActor;

    public List<SPEED_T> generalSpeedPresets;

    [Button("AddNewPreset", "New Preset")]
    public int newPreset;

    [Button("RemovePreset", "Remove", useValue: true, flags: BindingFlags.Public | BindingFlags.Instance)]
    public int removePreset;

    public List<STATE_T> stateSpeedOptions;

    // private class members
    private Animator animator;
    private float timeStart;
    /// <summary>
    /// Lets the first fixed step set the speed even when the state starts past its first quarter.
    /// </summary>
    private bool isCheckFirstTime = true;

    [HideInInspector]
    public float elapseTime;
}
