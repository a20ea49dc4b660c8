// Stand-in for the Unity engine (UnityEngine.dll): scene objects and components with Unity's life cycle
// (Awake, Start, Update, OnDestroy), run by the frame loop in Engine.cs. Only what the game's code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Creating a GameObject registers it in Engine.objects; activation wakes, once each, the
    /// scripts of the object and of its active children, and a script added to an active object
    /// wakes at once. Unlike Unity, == is not overridden, so an object keeps comparing unequal to
    /// null after Destroy.
    /// </summary>
    public class Object
    {
        public virtual string name { get; set; }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            Engine.destroyQueue.Add(obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components)
                {
                    if (c is T)
                        found.Add((T)(Object)c);
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only Awake is sent on activation; Unity also sends OnEnable, and OnDisable on
        /// deactivation, which never happen here.
        /// </summary>
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy)
                Wake();
        }

        void Wake()
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour)
                    ((MonoBehaviour)c).Wake();
            }
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                    child.gameObject.Wake();
            }
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy && c is MonoBehaviour)
                ((MonoBehaviour)c).Wake();
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                    return (T)(object)c;
            }
            return default(T);
        }

        // Calls the method, public or not, on every script of this object.
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour) || Engine.FindMethod(c.GetType(), methodName) == null)
                    continue;
                received = true;
                Engine.Send(c, methodName, value);
            }
            if (!received)
                Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName));
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public sealed class Transform : Component, IEnumerable
    {
        private Transform mParent;
        private readonly List<Transform> mChildren = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Transform parent
        {
            get { return mParent; }
            set
            {
                if (mParent != null)
                    mParent.mChildren.Remove(this);
                mParent = value;
                if (value != null)
                    value.mChildren.Add(this);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return mChildren.ToArray().GetEnumerator();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started, destroyed;

        internal void Wake()
        {
            if (awake)
                return;
            awake = true;
            Engine.Send(this, "Awake");
        }

        // Runs the routine at once up to its first yield, then on in the frames.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // This starts even on an inactive object, where Unity refuses with an error.
            Coroutine c = new Coroutine(this, routine);
            if (c.Step())
                Engine.coroutines.Add(c);
            return c;
        }
    }

    public class Renderer : Component
    {
        public int sortingLayerID { get; set; }
    }

    public class Texture : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; private set; }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }
    }
}
