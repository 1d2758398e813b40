// Stand-in for the Unity engine: objects, components, behaviours and coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Only a GameObject can be cloned here, whereas Unity also clones from a component;
            // components are shallow copies whose references are not remapped to the clone.
            GameObject source = (GameObject)original;
            GameObject clone = Host.Prefab(source.name + "(Clone)");
            clone.tag = source.tag;
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                clone.components.Add(component.CloneFor(clone));
            }
            Host.scene.Add(clone);
            foreach (MonoBehaviour behaviour in clone.components.OfType<MonoBehaviour>())
            {
                behaviour.Send("Awake");
            }
            return clone;
        }

        /// <summary>
        /// Whole GameObjects only: Unity's Destroy also removes a single component, which here
        /// throws InvalidCastException.
        /// </summary>
        public static void Destroy(Object obj) => Host.destroyed.Add((GameObject)obj);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Host.scene.Add(this);
        }

        public Transform transform => GetComponent<Transform>();

        public void SetActive(bool value) => this.activeSelf = value;

        public T GetComponent<T>() => this.components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            this.components.Add(component);
            if (Host.scene.Contains(this))
            {
                (component as MonoBehaviour)?.Send("Awake");
            }
            return component;
        }

        public static GameObject Find(string name) => Host.scene.FirstOrDefault(go => go.activeSelf && go.name == name);

        /// <summary>
        /// An undefined tag gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.scene.Where(go => go.activeSelf && go.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => this.gameObject.transform;

        public string tag => this.gameObject.tag;

        internal Component CloneFor(GameObject owner)
        {
            Component clone = (Component)MemberwiseClone();
            clone.gameObject = owner;
            return clone;
        }
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 forward => this.rotation * Vector3.forward;
    }

    public class MonoBehaviour : Component
    {
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal bool started;

        public Coroutine StartCoroutine(string methodName)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = (IEnumerator)GetType().GetMethod(methodName, AnyInstance).Invoke(this, null) };
            Host.coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        internal void Send(string message, params object[] arguments) => GetType().GetMethod(message, AnyInstance)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, arguments, null);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;

        internal void Resume()
        {
            if (!this.routine.MoveNext())
            {
                Host.coroutines.Remove(this);
                return;
            }
            // A coroutine started during Update that yields null resumes in that same Step, since
            // resumeAt equals the current time; Unity waits for the next frame.
            this.resumeAt = Host.time + ((this.routine.Current as WaitForSeconds)?.seconds ?? 0.0f);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
