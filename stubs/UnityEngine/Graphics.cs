// Stand-in for the Unity engine (not the engine itself): camera, renderers, materials, animator,
// audio, UI layout holders and the Android bridge, written for this project. Nothing is drawn or
// heard: renderers and materials are plain holders, the animator's state is set by the host with
// Play(name), and audio only keeps time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An orthographic camera; Camera.main is the camera of the object tagged MainCamera.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        float Aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float h = 2f * orthographicSize;
            return new Vector3((position.x - c.x) / (h * Aspect) + 0.5f, (position.y - c.y) / h + 0.5f, position.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float h = 2f * orthographicSize;
            return new Vector3(c.x + (position.x - 0.5f) * h * Aspect, c.y + (position.y - 0.5f) * h, c.z + position.z);
        }
    }

    public class Texture : Object { }

    /// <summary>A loaded bundle; bundle loading itself is the AssetBundles stand-in's.</summary>
    public class AssetBundle : Object { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        /// <summary>Finds a shader by name among those the host has made; null when there is none.</summary>
        public static Shader Find(string name)
        {
            Shader s;
            return known.TryGetValue(name, out s) ? s : null;
        }

        public static Shader Create(string name)
        {
            Shader s = new Shader { name = name };
            known[name] = s;
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;

        public Material(Shader shader) { this.shader = shader; name = shader == null ? "Material" : shader.name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material(null);
        public Material[] materials = new Material[0];
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime;

        /// <summary>Matches the full name ("Layer.State") or the part after the last dot.</summary>
        public bool IsName(string name)
        {
            if (stateName == null) return false;
            int dot = stateName.LastIndexOf('.');
            return stateName == name || (dot >= 0 && stateName.Substring(dot + 1) == name);
        }
    }

    /// <summary>
    /// Keeps its parameters and speed; the current state is what the host last set with Play, and
    /// its normalizedTime advances by time x speed over a state length of one second.
    /// </summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        string state = string.Empty;
        float normalizedTime;

        readonly HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string name) { parameters[name] = true; triggers.Add(name); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { bool v; return parameters.TryGetValue(name, out v) && v; }

        /// <summary>Enters a state, as a transition of the controller would; the transition uses up the triggers.</summary>
        public void Play(string stateName) { Play(stateName, 0, 0f); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            this.normalizedTime = normalizedTime;
            foreach (string key in new List<string>(parameters.Keys))
            {
                if (triggers.Contains(key)) parameters[key] = false;
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { stateName = state, normalizedTime = normalizedTime };
        }

        internal override void EngineUpdate(float deltaTime)
        {
            if (enabled) normalizedTime += deltaTime * speed;
        }
    }

    public class Animation : Behaviour { }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Plays a clip for the clip's length (a looping one keeps playing); nothing is heard.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake = true;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;
        float remaining;
        bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            remaining = clip.length;
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot == null) { Debug.Log("PlayOneShot was called with a null AudioClip."); return; }
            playing = true;
            remaining = Math.Max(remaining, oneShot.length);
        }

        public void Stop() { playing = false; remaining = 0f; }

        internal override void EngineUpdate(float deltaTime)
        {
            if (!playing || loop) return;
            remaining -= deltaTime;
            if (remaining <= 0f) playing = false;
        }
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }

    public class CanvasGroup : Component
    {
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    /// <summary>
    /// The device's Java side: static fields and call results that the host sets. A call with no
    /// result set answers the type's default.
    /// </summary>
    public class AndroidJavaObject
    {
        protected readonly string className;

        public AndroidJavaObject(string className) { this.className = className; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        static Dictionary<string, object> statics = new Dictionary<string, object>();
        static Dictionary<string, Func<object[], object>> calls = new Dictionary<string, Func<object[], object>>();

        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName)
        {
            object v;
            return statics.TryGetValue(className + "." + fieldName, out v) ? (T)v : default(T);
        }

        public void SetStatic<T>(string fieldName, T value) { statics[className + "." + fieldName] = value; }

        public void CallStatic(string methodName, params object[] args) { Answer(methodName, args); }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            object v = Answer(methodName, args);
            return v == null ? default(T) : (T)v;
        }

        object Answer(string methodName, object[] args)
        {
            Func<object[], object> f;
            return calls.TryGetValue(className + "." + methodName, out f) ? f(args) : null;
        }

        /// <summary>The host answers a static Java method.</summary>
        public static void SetCall(string className, string methodName, Func<object[], object> result)
        {
            calls[className + "." + methodName] = result;
        }

        internal static void ResetStatics()
        {
            statics = new Dictionary<string, object>();
            calls = new Dictionary<string, Func<object[], object>>();
        }
    }
}
