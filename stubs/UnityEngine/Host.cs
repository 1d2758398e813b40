// Stand-in for the Unity engine: the host-facing side (frame step, scene builders, input, prefs
// path) that Unity's player does itself. Not a Unity API.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        public static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        public static readonly List<GameObject> scene = new List<GameObject>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly HashSet<string> buttonsDown = new HashSet<string>();
        public static Vector3 mousePosition;
        public static string prefsPath = "PlayerPrefs.txt";

        internal static double time;
        internal static string levelToLoad;
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// A new object kept out of the scene: not updated, found or shown; Instantiate clones it.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            GameObject prefab = new GameObject(name);
            scene.Remove(prefab);
            return prefab;
        }

        public static void LoadLevel(string name)
        {
            foreach (GameObject go in scene.ToList())
            {
                Leave(go);
            }
            destroyed.Clear();
            coroutines.Clear();
            touching.Clear();
            sceneBuilders[name]();
        }

        public static void Step(float dt)
        {
            Time.deltaTime = dt;
            time += dt;
            foreach (MonoBehaviour behaviour in Active<MonoBehaviour>().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (MonoBehaviour behaviour in Active<MonoBehaviour>())
            {
                behaviour.Send("Update");
            }
            foreach (Coroutine coroutine in coroutines.Where(c => time >= c.resumeAt).ToList())
            {
                coroutine.Resume();
            }
            // Physics runs once per frame here, after Update and coroutines, with the frame's dt;
            // Unity steps physics on a fixed timestep before Update.
            Physics.Simulate(dt);
            foreach (GameObject go in destroyed.Distinct().ToList())
            {
                Leave(go);
            }
            destroyed.Clear();
            if (levelToLoad != null)
            {
                string level = levelToLoad;
                levelToLoad = null;
                LoadLevel(level);
            }
            buttonsDown.Clear();
        }

        internal static List<T> Active<T>() => scene.Where(go => go.activeSelf).SelectMany(go => go.components.OfType<T>()).ToList();

        internal static void Send(GameObject go, string message, params object[] arguments)
        {
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Send(message, arguments);
            }
        }

        static void Leave(GameObject go)
        {
            scene.Remove(go);
            coroutines.RemoveAll(c => c.owner.gameObject == go);
            touching.RemoveWhere(pair => pair.Item1.gameObject == go || pair.Item2.gameObject == go);
            Send(go, "OnDestroy");
        }
    }
}
