// Stand-in for the Unity engine (not the engine itself): the host loop that a start or a test calls
// to advance simulated time, scene loading through builders that the host registers, and the
// engine's static services (Time, Input, Screen, PlayerPrefs, Application, Debug). Written for this
// project; the engine's state is static, as the engine's is, and Reset() clears it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        static List<GameObject> objects = new List<GameObject>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<InvokeEntry> invokes = new List<InvokeEntry>();
        static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static List<PendingLoad> loads = new List<PendingLoad>();
        static Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        /// <summary>Exceptions that scripts threw into the engine; the engine logs them and goes on.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        /// <summary>Length of one simulated frame, in seconds.</summary>
        public static float frameTime = 1f / 60f;

        internal static int frameCount;
        internal static bool inFixedUpdate;

        class InvokeEntry { public MonoBehaviour target; public string method; public float next; public float rate; }
        class PendingLoad { public string name; public bool additive; public AsyncOperation operation; }

        /// <summary>Clears every object, scene builder, setting and time, for a new run or test.</summary>
        public static void Reset()
        {
            DestroyRoots(false);
            coroutines = new List<Coroutine>();
            invokes = new List<InvokeEntry>();
            destroys = new List<KeyValuePair<Object, float>>();
            loads = new List<PendingLoad>();
            sceneBuilders = new Dictionary<string, Action>();
            errors.Clear();
            Debug.messages.Clear();
            Caching.cleanCount = 0;
            frameTime = 1f / 60f;
            frameCount = 0;
            Time.ResetClock();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Screen.SetResolution(1280, 720);
            Physics.ResetIgnored();
            AndroidJavaClass.ResetStatics();
            Application.loadedLevelName = string.Empty;
        }

        public static void RegisterScene(string name, Action builder) { sceneBuilders[name] = builder; }

        /// <summary>Opens a scene at once, as the engine does with the first scene of a build.</summary>
        public static void OpenScene(string name)
        {
            QueueLoad(name, false);
            RunLoads();
        }

        /// <summary>Runs frames until the given simulated seconds have passed.</summary>
        public static void Step(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / frameTime));
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>One frame: fixed steps, Start, Update, invokes, coroutines, scene loads, destroys.</summary>
        public static void Frame()
        {
            float dt = frameTime;
            Time.Advance(dt);

            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                inFixedUpdate = true;
                RunStarts();
                List<Component> fixedPass = ActiveComponents();
                foreach (Component c in fixedPass) if (IsScript(c)) Call((MonoBehaviour)c, "FixedUpdate", null);
                foreach (Component c in fixedPass) if (IsBuiltIn(c)) Guard(delegate { c.EngineFixedUpdate(Time.fixedDeltaTime); });
                inFixedUpdate = false;
            }

            RunStarts();
            List<Component> pass = ActiveComponents();
            // Scripts get FixedUpdate and Update here but never LateUpdate, which Unity calls on
            // each enabled script after Update and the frame's coroutines.
            foreach (Component c in pass) if (IsScript(c)) Call((MonoBehaviour)c, "Update", null);
            foreach (Component c in pass) if (IsBuiltIn(c)) Guard(delegate { c.EngineUpdate(Time.deltaTime); });
            RunInvokes();
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.startedFrame < frameCount) Resume(co);
            }
            coroutines.RemoveAll(delegate (Coroutine co) { return co.done; });
            RunLoads();
            RunDestroys();
            Input.EndFrame();
            frameCount++;
        }

        /// <summary>The objects made and not destroyed, active or not.</summary>
        public static IEnumerable<GameObject> Objects() { return objects.ToArray(); }

        /// <summary>The objects active in the hierarchy, in the order they were made.</summary>
        public static List<GameObject> ActiveObjects() { return objects.FindAll(delegate (GameObject go) { return go.activeInHierarchy; }); }

        internal static void Register(GameObject go) { objects.Add(go); }

        /// <summary>The components of the objects active in the hierarchy, taken before a pass.</summary>
        static List<Component> ActiveComponents()
        {
            List<Component> list = new List<Component>();
            foreach (GameObject go in ActiveObjects()) list.AddRange(go.components);
            return list;
        }

        /// <summary>Still to be called: not disabled, deactivated or destroyed by a script called before it.</summary>
        static bool Live(MonoBehaviour b) { return b.enabled && !b.destroyed && b.gameObject.activeInHierarchy; }

        static bool IsScript(Component c) { MonoBehaviour b = c as MonoBehaviour; return b != null && b.started && Live(b); }

        static bool IsBuiltIn(Component c) { return !(c is MonoBehaviour) && !c.destroyed; }

        static void RunStarts()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b == null || b.started || !b.awoken || !Live(b)) continue;
                    b.started = true;
                    object result = Call(b, "Start", null);
                    if (result is IEnumerator) StartCoroutine(b, (IEnumerator)result);
                }
            }
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && c.gameObject.activeInHierarchy) Awaken(b);
        }

        /// <summary>Wakes scripts whose object became active; stops coroutines of objects that did not.</summary>
        internal static void ActiveChanged(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                Wake(go.transform);
            }
            else
            {
                foreach (Coroutine co in coroutines)
                {
                    if (co.owner.gameObject == null || !co.owner.gameObject.activeInHierarchy) co.done = true;
                }
            }
        }

        static void Wake(Transform t)
        {
            if (!t.gameObject.activeSelf) return;
            foreach (Component c in t.gameObject.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && !b.awoken && !b.destroyed) Awaken(b);
            }
            foreach (Transform child in t.children.ToArray()) Wake(child);
        }

        static void Awaken(MonoBehaviour b)
        {
            // Only Awake is sent when a script wakes; this stub never sends OnEnable, which Unity
            // calls right after Awake and again whenever the script or its object is enabled.
            b.awoken = true;
            Call(b, "Awake", null);
        }

        /// <summary>Calls a script's message (private ones too, in base classes as well) and returns its result.</summary>
        internal static object Call(MonoBehaviour b, string message, object[] args)
        {
            MethodInfo method = FindMethod(b.GetType(), message, args == null ? 0 : args.Length);
            if (method == null) return null;
            try
            {
                return method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "." + name + "/" + argCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount) { found = m; break; }
                }
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        static void Guard(Action action)
        {
            try { action(); } catch (Exception e) { Report(e); }
        }

        static void Report(Exception e)
        {
            errors.Add(e);
            Debug.Log("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // Contact: no collision detection; the host says which two objects touch.

        /// <summary>Delivers OnCollisionEnter/Stay/Exit to both objects, unless their colliders ignore each other.</summary>
        public static void Collide(GameObject a, GameObject b, string phase, Vector3 contactPoint)
        {
            if (Physics.Ignored(a, b)) return;
            Send(a, "OnCollision" + phase, new Collision(b, contactPoint));
            Send(b, "OnCollision" + phase, new Collision(a, contactPoint));
        }

        /// <summary>Delivers OnTriggerEnter/Stay/Exit to both objects, each with the other's collider.</summary>
        public static void Trigger(GameObject a, GameObject b, string phase)
        {
            if (Physics.Ignored(a, b)) return;
            Send(a, "OnTrigger" + phase, ColliderOf(b));
            Send(b, "OnTrigger" + phase, ColliderOf(a));
        }

        /// <summary>Delivers OnMouseDown to an object that was clicked or touched.</summary>
        public static void MouseDown(GameObject go) { Send(go, "OnMouseDown", null); }

        static Collider ColliderOf(GameObject go)
        {
            Collider c = go.GetComponent<Collider>();
            // A touching object that has no collider is given a new BoxCollider so the other side
            // receives one; Unity never adds components itself and sends triggers only between
            // existing colliders.
            return c != null ? c : go.AddComponent<BoxCollider>();
        }

        static void Send(GameObject go, string message, object arg)
        {
            if (go == null) return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.awoken && Live(b)) Call(b, message, arg == null ? null : new object[] { arg });
            }
        }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine, startedFrame = frameCount };
            co.stack.Push(routine);
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine, Coroutine handle)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == owner && ((routine != null && co.routine == routine) || co == handle)) co.done = true;
            }
        }

        static void Resume(Coroutine co)
        {
            while (!co.done)
            {
                if (co.owner.destroyed || co.stack.Count == 0) { co.done = true; return; }
                if (co.waitingOn != null)
                {
                    if (co.waitingOn is Coroutine && !((Coroutine)co.waitingOn).done) return;
                    if (co.waitingOn is AsyncOperation && !((AsyncOperation)co.waitingOn).isDone) return;
                    co.waitingOn = null;
                }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; return; }
                if (!moved) { co.stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator) { co.stack.Push((IEnumerator)current); continue; }
                // Any other yielded value, null included, resumes the coroutine next frame; in
                // Unity, instructions such as WaitForSeconds or WaitForFixedUpdate delay it by
                // their own rules instead.
                if (current is Coroutine || current is AsyncOperation) { co.waitingOn = current; }
                return;
            }
        }

        internal static void InvokeRepeating(MonoBehaviour target, string method, float time, float rate)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, next = Time.time + time, rate = rate });
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.target.destroyed) { invokes.Remove(e); continue; }
                while (Time.time + 1e-6f >= e.next)
                {
                    e.next += e.rate > 0 ? e.rate : float.MaxValue;
                    if (e.target.gameObject.activeInHierarchy) Call(e.target, e.method, null);
                }
            }
        }

        // Scenes

        internal static AsyncOperation QueueLoad(string name, bool additive)
        {
            PendingLoad load = new PendingLoad { name = name, additive = additive, operation = new AsyncOperation() };
            loads.Add(load);
            return load.operation;
        }

        static void RunLoads()
        {
            while (loads.Count > 0)
            {
                PendingLoad load = loads[0];
                loads.RemoveAt(0);
                Action builder;
                if (!sceneBuilders.TryGetValue(load.name, out builder))
                {
                    Debug.Log("Scene '" + load.name + "' couldn't be loaded because it has not been added to the build settings");
                    load.operation.Finish();
                    continue;
                }
                if (!load.additive)
                {
                    DestroyRoots(true);
                    Application.loadedLevelName = load.name;
                }
                Guard(builder);
                load.operation.Finish();
            }
        }

        // Destroying

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null)) return;
            destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> d in destroys.ToArray())
            {
                if (d.Value > Time.time + 1e-6f) continue;
                destroys.Remove(d);
                if (d.Key is GameObject) DestroyNow((GameObject)d.Key);
                else if (d.Key is Component && !(d.Key is Transform))
                {
                    Component c = (Component)d.Key;
                    c.destroyed = true;
                    if (c.gameObject != null) c.gameObject.components.Remove(c);
                }
            }
        }

        /// <summary>Destroys every object, or with keepKept those not kept by DontDestroyOnLoad.</summary>
        static void DestroyRoots(bool keepKept)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !(keepKept && go.keptOnLoad)) DestroyNow(go);
            }
        }

        static void DestroyNow(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            // Destroyed components are only flagged, with no OnDisable or OnDestroy message; Unity
            // sends OnDestroy to the scripts of a destroyed object that had been active.
            foreach (Component c in go.components) c.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }

        // Instantiate

        internal static Object Clone(Object original)
        {
            GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            List<KeyValuePair<GameObject, bool>> activeStates = new List<KeyValuePair<GameObject, bool>>();
            GameObject copy = CloneTree(source, null, map, activeStates);
            copy.name = source.name + "(Clone)";
            copy.transform.position = source.transform.position;
            copy.transform.rotation = source.transform.rotation;
            copy.transform.localScale = source.transform.lossyScale;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Value is Component && !(pair.Value is Transform)) CopyFields(pair.Key, pair.Value, map);
            }
            // Children first while the root is still inactive, so every script wakes with its fields set.
            for (int i = activeStates.Count - 1; i >= 0; i--) activeStates[i].Key.SetActive(activeStates[i].Value);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<GameObject, bool>> activeStates)
        {
            GameObject copy = new GameObject(source.name);
            copy.SetActive(false);
            activeStates.Add(new KeyValuePair<GameObject, bool>(copy, source.activeSelf));
            copy.tag = source.tag;
            if (parent != null) copy.transform.parent = parent;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                cc.owner = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children.ToArray()) CloneTree(child.gameObject, copy.transform, map, activeStates);
            return copy;
        }

        /// <summary>
        /// Copies a script's serialized fields (public or [SerializeField]) and all the fields of a
        /// built-in component; references inside the cloned hierarchy point to the clones.
        /// </summary>
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            bool builtIn = !(from is MonoBehaviour);
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour) || t == typeof(Behaviour) && !builtIn) break;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly) continue;
                    if (!builtIn && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!builtIn && f.IsPublic && f.GetCustomAttribute<NonSerializedAttribute>() != null) continue;
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
            }
            if (from is Behaviour) ((Behaviour)to).enabled = ((Behaviour)from).enabled;
        }

        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(MapValue(copy.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(MapValue(item, map));
                return copy;
            }
            // An instance of a plain class stays shared between original and clone; Unity's
            // instantiation deep-copies serializable non-Object class fields.
            return value;
        }

        class ReferenceComparer : IEqualityComparer<Object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public static class Time
    {
        static float gameTime, unscaledTime, frameDelta;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        internal static float fixedTime;

        public static float time { get { return EngineHost.inFixedUpdate ? fixedTime : gameTime; } }
        public static float deltaTime { get { return EngineHost.inFixedUpdate ? fixedDeltaTime : frameDelta; } }

        /// <summary>Real seconds since start; in a simulated run it advances with simulated time, unscaled.</summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }

        internal static void Advance(float dt)
        {
            unscaledTime += dt;
            frameDelta = dt * timeScale;
            gameTime += frameDelta;
        }

        internal static void ResetClock()
        {
            gameTime = unscaledTime = frameDelta = fixedTime = 0f;
            timeScale = 1f;
        }
    }

    /// <summary>
    /// These values number from zero and cover a few keys, unlike Unity's KeyCode, whose values
    /// follow character codes (Space is 32), so casts between KeyCode and int differ.
    /// </summary>
    public enum KeyCode { None, Space, Return, Escape, LeftShift, RightShift, LeftControl, RightControl, LeftArrow, RightArrow, UpArrow, DownArrow, A, D, S, W }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Input that the host sets: keys, the "Jump" button (space), mouse button 0 and touches.</summary>
    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static bool mouseDown;
        static List<Touch> touches = new List<Touch>();
        static int lastFinger;

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        /// <summary>
        /// Only "Jump" maps to a key here and any other button name gives false; Unity reads
        /// buttons from the Input Manager and throws ArgumentException for a name not set up there.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return buttonName == "Jump" && down.Contains(KeyCode.Space); }

        /// <summary>
        /// Buttons 1 and 2 always give false here; Unity also reports the right and middle mouse
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        // Set by the host, for the next frame.

        public static void PressKey(KeyCode key) { down.Add(key); held.Add(key); }
        public static void ReleaseKey(KeyCode key) { held.Remove(key); up.Add(key); }
        public static void PressMouse() { mouseDown = true; }

        /// <summary>A finger goes down (Began for one frame, then Stationary until lifted).</summary>
        public static int TouchDown(Vector2 position)
        {
            Touch t = new Touch { fingerId = ++lastFinger, position = position, phase = TouchPhase.Began };
            touches.Add(t);
            return t.fingerId;
        }

        /// <summary>The finger is lifted: Ended for one frame, then gone.</summary>
        public static void TouchUp(int fingerId)
        {
            for (int i = 0; i < touches.Count; i++)
            {
                if (touches[i].fingerId == fingerId) { Touch t = touches[i]; t.phase = TouchPhase.Ended; touches[i] = t; }
            }
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            mouseDown = false;
            touches.RemoveAll(delegate (Touch t) { return t.phase == TouchPhase.Ended; });
            for (int i = 0; i < touches.Count; i++)
            {
                Touch t = touches[i];
                if (t.phase == TouchPhase.Began) { t.phase = TouchPhase.Stationary; touches[i] = t; }
            }
        }

        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); touches.Clear();
            mouseDown = false;
        }
    }

    public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
        public static ScreenOrientation orientation;
        public static int sleepTimeout = SleepTimeout.SystemSetting;

        /// <summary>The host sets the screen size.</summary>
        public static void SetResolution(int w, int h) { width = w; height = h; }
    }

    /// <summary>Preferences kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values last only for the process; Unity's PlayerPrefs persist on disk between runs.
        /// </summary>
        static Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : 0; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static float GetFloat(string key) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : 0f; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static string GetString(string key) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : string.Empty; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
    }

    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>A folder on this machine that the host sets.</summary>
        public static string persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "goosegame");

        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        public static string loadedLevelName = string.Empty;

        public static AsyncOperation LoadLevelAsync(string name) { return EngineHost.QueueLoad(name, false); }

        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return EngineHost.QueueLoad(name, true); }

        /// <summary>
        /// Only a log line is written; Unity closes the running player.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        /// <summary>
        /// Progress jumps from 0 to 1 here; Unity reports fractional progress while a scene loads.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        internal void Finish() { isDone = true; }
    }

    public static class Caching
    {
        public static int cleanCount;
        /// <summary>
        /// Nothing is deleted; only a counter rises for a test to read, whereas Unity deletes the
        /// cached asset bundles.
        /// </summary>
        public static bool CleanCache() { cleanCount++; return true; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The machine's name stands in for Unity's generated per-device identifier.
        /// </summary>
        public static string deviceUniqueIdentifier = Environment.MachineName;
    }

    public static class Debug
    {
        /// <summary>Everything logged, for a test to read; also written to standard output.</summary>
        public static readonly List<string> messages = new List<string>();

        public static void Log(object message)
        {
            string text = message == null ? "Null" : message.ToString();
            messages.Add(text);
            Console.WriteLine(text);
        }
    }
}
