// The host-facing side of the engine stand-in (not Unity API): registers the scene and prefab builders,
// runs frames, feeds input and carries the Debug log out to the host or a test.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandIn
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();

        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static bool QuitRequested { get; internal set; }
        public static readonly List<string> Log = new List<string>();
        public static event Action<LogType, string> LogWritten;

        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;
        public static void RegisterPrefab(string path, Func<GameObject> builder) => prefabs[path] = builder;

        // Loads a scene at once (the boot scene), as the player does when it starts.
        public static Scene LoadNow(string name, LoadSceneMode mode = LoadSceneMode.Single) => SceneManager.Load(name, mode);
        public static void Frame() => Engine.Frame();
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds * 60f));
            for (int i = 0; i < frames && !QuitRequested; i++) Engine.Frame();
        }

        public static void Press(Vector2 p) => Input.Press(p);
        public static void Move(Vector2 p) => Input.SetPointer(p);
        public static void Release() => Input.Release();
        public static void Key(KeyCode k) => Input.Key(k);
        public static void Tilt(Vector3 a) => Input.acceleration = a;
        public static void Touches(IEnumerable<Touch> touches) => Input.SetTouches(touches);

        // Forgets every object, scene, timer and log line (tests start each case from nothing).
        public static void Reset()
        {
            Engine.Reset();
            scenes.Clear(); prefabs.Clear();
            Log.Clear();
            LogWritten = null;
            QuitRequested = false;
            PlayerPrefs.Reload();
        }

        internal static void Write(LogType type, object message)
        {
            string text = (type == LogType.Log ? "" : type + ": ") + (message ?? "Null");
            Log.Add(text);
            if (LogWritten != null) LogWritten(type, text); else Console.WriteLine(text);
        }

        internal static void Build(Action builder)
        {
            Engine.suspendAwake++;
            try { builder(); }
            finally { Engine.suspendAwake--; }
        }
        internal static void ActivateTree(GameObject root)
        {
            if (Engine.suspendAwake == 0 && Object.Alive(root)) Engine.Activate(root);
        }
    }
}
