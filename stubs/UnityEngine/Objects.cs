// Stand-in for the Unity engine, which is not on this machine, so that the game's scripts build and
// run: objects, their components, and the copies that Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // False for null and for a destroyed object, as in the engine.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        // Copies the object with its children and components. The components' public fields are
        // copied, those that point inside the original pointing into the copy, and each renderer
        // gets a material of its own.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = original.Copy(copies, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var (from, to) in copies.Where(pair => pair.Key is Component && pair.Key is not Transform))
                foreach (FieldInfo field in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object value = field.GetValue(from);
                    if (value is Object o && copies.TryGetValue(o, out Object inCopy)) value = inCopy;
                    else if (value is Material m) value = new Material { color = m.color };
                    field.SetValue(to, value);
                }
            return copy;
        }

        // The object goes at the end of the step.
        public static void Destroy(GameObject obj) => Engine.destroying.Add(obj);

        public static T[] FindObjectsOfType<T>() where T : Component => Engine.Live<T>().ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        // A new object is in the loaded scene.
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return null;
        }

        // Active objects only.
        public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name && o.activeInHierarchy);

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            (component as MonoBehaviour)?.Bind();
            return component;
        }

        internal GameObject Copy(Dictionary<Object, Object> copies, Transform parent)
        {
            var copy = new GameObject(name) { tag = tag, active = active };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.rotation = transform.rotation;
            copies[this] = copy;
            copies[transform] = copy.transform;
            foreach (Component c in components.Where(c => c is not Transform))
                copies[c] = copy.Add((Component)Activator.CreateInstance(c.GetType()));
            foreach (Transform child in transform)
                child.gameObject.Copy(copies, copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    // A child keeps its place relative to its parent; rotation and scale are the object's own.
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        // Keeps the world position, as the engine does.
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            position = world;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    // A box of the given size around its object.
    public class Collider : Component
    {
        public Vector3 size = Vector3.one;
    }

    public class Rigidbody : Component { }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1);

        public void SetColor(string propertyName, Color value)
        {
            if (propertyName == "_Color") color = value;
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Gets the engine's messages, public or private: Awake, Start, FixedUpdate, Update and the triggers.
    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal Action awake, start, fixedUpdate, update;
        internal Action<Collider> onTriggerEnter, onTriggerStay, onTriggerExit;

        internal void Bind()
        {
            awake = Message<Action>("Awake");
            start = Message<Action>("Start");
            fixedUpdate = Message<Action>("FixedUpdate");
            update = Message<Action>("Update");
            onTriggerEnter = Message<Action<Collider>>("OnTriggerEnter");
            onTriggerStay = Message<Action<Collider>>("OnTriggerStay");
            onTriggerExit = Message<Action<Collider>>("OnTriggerExit");
        }

        private T Message<T>(string method) where T : Delegate =>
            (T)GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.CreateDelegate(typeof(T), this);

        // Runs to the first yield.
        public void StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Engine.Coroutine { owner = this, body = routine };
            Engine.coroutines.Add(coroutine);
            coroutine.Resume();
        }

        public void StopAllCoroutines() => Engine.coroutines.ForEach(c => c.done |= c.owner == this);

        public static void print(object message) => Console.WriteLine(message);
    }
}
