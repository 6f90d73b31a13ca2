// The example host: sets the machine's folders, screen and asset server, registers the scenes,
// opens the scene named on the command line (Splash when none) and runs frames, taking one typed
// command a line from standard input until its end. `help` lists the commands.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace GooseGame.Example
{
    /// <summary>The host's own object, kept across scenes, that starts the menus' scene loads.</summary>
    public class HostBehaviour : MonoBehaviour { }

    public static class Program
    {
        const string Help = "commands: wait <seconds> | press <key> | hold <key> | release <key> | click | touch <x> <y> [seconds] |\n" +
            "  button <object> <Component.Method> [int | object] | open <scene> | collide <object> [Enter|Stay|Exit] |\n" +
            "  trigger <object> [Enter|Stay|Exit] | anim <object> <state> | screen | help";

        public static int Main(string[] args)
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "goosegame-example");
            if (Directory.Exists(Application.persistentDataPath)) Directory.Delete(Application.persistentDataPath, true);
            Directory.CreateDirectory(Application.persistentDataPath);
            Screen.SetResolution(1280, 720);
            AssetBundleBase.bundleHost = "http://localhost/assets/app/high/";
            Scenes.RegisterAll();

            GameObject hostObject = new GameObject("ExampleHost");
            UnityEngine.Object.DontDestroyOnLoad(hostObject);
            HostBehaviour host = hostObject.AddComponent<HostBehaviour>();

            EngineHost.OpenScene(args.Length > 0 ? args[0] : "Splash");
            EngineHost.Frame();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                try { Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries), host); }
                catch (Exception e) { Console.WriteLine("! " + e.Message); }
            }
            return 0;
        }

        static void Run(string[] w, HostBehaviour host)
        {
            switch (w[0])
            {
                case "wait": Wait(float.Parse(w[1])); break;
                case "press":
                    // The frames after the release take in a fixed step, so a flap is applied before the next command.
                    Input.PressKey(Key(w[1])); EngineHost.Frame(); Input.ReleaseKey(Key(w[1])); Wait(Time.fixedDeltaTime);
                    break;
                case "hold": Input.PressKey(Key(w[1])); EngineHost.Frame(); break;
                case "release": Input.ReleaseKey(Key(w[1])); EngineHost.Frame(); break;
                case "click": Input.PressMouse(); EngineHost.Frame(); break;
                case "touch":
                    int finger = Input.TouchDown(new Vector2(float.Parse(w[1]), float.Parse(w[2])));
                    EngineHost.Step(w.Length > 3 ? float.Parse(w[3]) : EngineHost.frameTime);
                    Input.TouchUp(finger);
                    EngineHost.Frame();
                    break;
                case "button": Button(Find(w[1]), w[2], w.Length > 3 ? w[3] : null); EngineHost.Frame(); break;
                case "open": host.StartCoroutine(SceneManager.LoadScene(w[1])); EngineHost.Frame(); break;
                case "collide":
                    GameObject other = Find(w[1]);
                    GameObject goose = GameObject.FindGameObjectWithTag("Player");
                    EngineHost.Collide(goose, other, w.Length > 2 ? w[2] : "Enter", (goose.transform.position + other.transform.position) / 2f);
                    EngineHost.Frame();
                    break;
                case "trigger":
                    EngineHost.Trigger(GameObject.FindGameObjectWithTag("Player"), Find(w[1]), w.Length > 2 ? w[2] : "Enter");
                    EngineHost.Frame();
                    break;
                case "anim": Find(w[1]).GetComponent<Animator>().Play(w[2]); break;
                case "screen": PrintScreen(); break;
                default: Console.WriteLine(Help); break;
            }
        }

        /// <summary>Runs frames for simulated seconds, letting a little real time pass between them for downloads.</summary>
        static void Wait(float seconds)
        {
            for (float t = 0f; t < seconds; t += EngineHost.frameTime)
            {
                EngineHost.Frame();
                Thread.Sleep(2);
            }
        }

        static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

        static GameObject Find(string name)
        {
            GameObject go = GameObject.Find(name);
            if (go == null) throw new ArgumentException("no active object named " + name);
            return go;
        }

        /// <summary>Calls a public method of a component, as a button wired in a scene does.</summary>
        static void Button(GameObject go, string target, string arg)
        {
            string[] parts = target.Split('.');
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c.GetType().Name != parts[0]) continue;
                MethodInfo m = Array.Find(c.GetType().GetMethods(), delegate (MethodInfo mi) { return mi.Name == parts[1] && mi.GetParameters().Length == (arg == null ? 0 : 1); });
                m.Invoke(c, arg == null ? null : new object[] { Argument(m.GetParameters()[0].ParameterType, arg) });
                return;
            }
            throw new ArgumentException(go.name + " has no " + parts[0]);
        }

        /// <summary>An int, or the component of that type on the object so named, active or not, as a wired button passes it.</summary>
        static object Argument(Type type, string arg)
        {
            if (type == typeof(int)) return int.Parse(arg);
            foreach (GameObject go in EngineHost.Objects())
            {
                if (go.name != arg) continue;
                foreach (Component c in go.GetComponents<Component>()) if (type.IsInstanceOfType(c)) return c;
            }
            throw new ArgumentException("no object named " + arg + " with a " + type.Name);
        }

        /// <summary>What the screen shows: the goose, the open menus and the active texts.</summary>
        static void PrintScreen()
        {
            GameObject goose = GameObject.FindGameObjectWithTag("Player");
            if (goose != null)
            {
                Rigidbody body = goose.GetComponent<Rigidbody>();
                Console.WriteLine("[goose] position " + goose.transform.position + (body == null ? string.Empty : " velocity " + body.velocity));
            }
            foreach (GameObject go in EngineHost.ActiveObjects())
            {
                Menu menu = go.GetComponent<Menu>();
                if (menu != null && menu.IsOpen)
                {
                    string shown = string.Empty;
                    for (int i = 0; i < go.transform.childCount; i++)
                    {
                        if (go.transform.GetChild(i).gameObject.activeSelf) shown += " " + go.transform.GetChild(i).name;
                    }
                    Console.WriteLine("[menu] " + go.name + shown);
                }
                Text text = go.GetComponent<Text>();
                if (text != null && text.text.Length > 0) Console.WriteLine("[text] " + go.name + ": " + text.text);
            }
        }
    }
}
