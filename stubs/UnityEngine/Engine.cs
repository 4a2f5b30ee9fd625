// Stand-in for the Unity engine, which is not on this machine, so that the game's scripts build and
// run: the loop at the fixed step, triggers, coroutines, input, time and scenes, and the few calls
// of the host (the start and the tests) that drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum KeyCode { W, A, S, D, R, M, UpArrow, DownArrow, LeftArrow, RightArrow }

    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float time => Engine.step * deltaTime;
    }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);

        // True at the step where the key goes down.
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    namespace SceneManagement
    {
        public struct Scene
        {
            public string name;
        }

        public static class SceneManager
        {
            internal static string active, next;

            // Takes effect at the end of the step.
            public static void LoadScene(string sceneName) => next = sceneName;

            public static Scene GetActiveScene() => new Scene { name = active };
        }
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<GameObject> destroying = new List<GameObject>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        internal static long step;

        // What LoadScene(name) builds in the emptied scene.
        public static void AddScene(string name, Action build) => scenes[name] = build;

        // Takes the object and its children out of the scene: it never runs, and Instantiate copies it.
        public static GameObject Prefab(GameObject prefab)
        {
            Remove(prefab, false);
            return prefab;
        }

        // Loads a scene that was asked for, then runs the loop for that much game time with the keys
        // held, and lets them go.
        public static void Run(float seconds, params KeyCode[] keys)
        {
            LoadAskedScene();
            Input.held = new HashSet<KeyCode>(keys);
            Input.down = new HashSet<KeyCode>(keys);
            for (long end = step + (long)Math.Round(seconds / Time.deltaTime); step < end; Input.down.Clear())
                Step();
            Input.held.Clear();
        }

        private static void Step()
        {
            step++;
            for (List<MonoBehaviour> fresh; (fresh = Behaviours(false)).Count > 0;)
            {
                fresh.ForEach(b => b.awoken = true);
                fresh.ForEach(b => Call(b.awake));
                fresh.ForEach(b => Call(b.start));
            }
            // Objects made during the step wait for their Start; one deactivated gets no more messages.
            List<MonoBehaviour> started = Behaviours(true);
            started.ForEach(b => { if (b.gameObject.activeInHierarchy) Call(b.fixedUpdate); });
            Triggers();
            started.ForEach(b => { if (b.gameObject.activeInHierarchy) Call(b.update); });
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && c.due <= step && c.owner.gameObject.activeInHierarchy) c.Resume();
            coroutines.RemoveAll(c => c.done || !c.owner.gameObject.activeInHierarchy);
            destroying.ForEach(o => Remove(o, true));
            destroying.Clear();
            LoadAskedScene();
        }

        private static List<MonoBehaviour> Behaviours(bool awoken) => Live<MonoBehaviour>().FindAll(b => b.awoken == awoken);

        // The components of the active objects in the scene.
        internal static List<T> Live<T>() where T : Component
        {
            var found = new List<T>();
            foreach (GameObject o in objects)
                if (o.activeInHierarchy)
                    foreach (Component c in o.components)
                        if (c is T t) found.Add(t);
            return found;
        }

        // Only pairs where one side has a Rigidbody, on its object or its parent, are tested, and
        // not two colliders of the same body.
        private static void Triggers()
        {
            var colliders = Live<Collider>().Select(c => (collider: c, body: c.GetComponent<Rigidbody>() ?? c.transform.parent?.GetComponent<Rigidbody>(), at: c.transform.position))
                .ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = 0; colliders[i].body != null && j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    if (j == i || (b.body != null && j < i) || b.body == a.body) continue;
                    if (Math.Abs(a.at.x - b.at.x) * 2 < a.collider.size.x + b.collider.size.x
                        && Math.Abs(a.at.y - b.at.y) * 2 < a.collider.size.y + b.collider.size.y
                        && Math.Abs(a.at.z - b.at.z) * 2 < a.collider.size.z + b.collider.size.z)
                        now.Add(i < j ? (a.collider, b.collider) : (b.collider, a.collider));
                }
            foreach (var pair in now)
            {
                if (!touching.Contains(pair)) Send(pair, b => b.onTriggerEnter);
                Send(pair, b => b.onTriggerStay);
            }
            foreach (var pair in touching.Where(p => !now.Contains(p) && p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy))
                Send(pair, b => b.onTriggerExit);
            touching = now;
        }

        // To the scripts on both objects, each told of the other's collider.
        private static void Send((Collider, Collider) pair, Func<MonoBehaviour, Action<Collider>> message)
        {
            foreach (var (self, other) in new[] { pair, (pair.Item2, pair.Item1) })
                foreach (MonoBehaviour b in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (message(b) is Action<Collider> handler) Call(() => handler(other));
        }

        // Takes the object and its children out of the scene.
        private static void Remove(GameObject obj, bool destroy)
        {
            obj.destroyed |= destroy;
            objects.Remove(obj);
            foreach (Transform child in obj.transform) Remove(child.gameObject, destroy);
        }

        private static void LoadAskedScene()
        {
            if (SceneManager.next == null) return;
            objects.ForEach(o => o.destroyed = true);
            objects.Clear();
            coroutines.Clear();
            destroying.Clear();
            touching.Clear();
            (SceneManager.active, SceneManager.next) = (SceneManager.next, null);
            scenes[SceneManager.active]();
        }

        // A script's exception is printed and the loop goes on, as in the engine.
        private static void Call(Action message)
        {
            try { message?.Invoke(); }
            catch (Exception e) { Console.WriteLine(e); }
        }

        internal class Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public long due;
            public bool done;

            // WaitForSeconds(t) resumes once t seconds have passed, and at the next step at the soonest.
            public void Resume()
            {
                try { done |= !body.MoveNext(); }
                catch (Exception e) { Console.WriteLine(e); done = true; }
                float wait = body.Current is WaitForSeconds w ? w.seconds : 0;
                due = step + Math.Max(1, (long)Math.Ceiling(wait / Time.deltaTime - 1e-3));
            }
        }
    }
}
