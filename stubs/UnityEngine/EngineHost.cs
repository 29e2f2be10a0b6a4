// Stand-in for the Unity engine: the host side that runs the scripts. It keeps the objects, calls the
// life-cycle methods by name, runs frames, coroutines, 2D trigger messages and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        private static int pendingLoad = -1;
        private static int frame;

        internal static int suspended;
        internal static int activeScene = -1;

        /// <summary>Every object of the loaded scene, in creation order (host side).</summary>
        public static GameObject[] Objects() => objects.ToArray();
        internal static string SceneName(int index) => index >= 0 && index < scenes.Count ? scenes[index].name : null;
        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);

        // ---- Build Settings and scenes ----

        /// <summary>Adds a scene to the build list; its builder creates the scene's objects.</summary>
        public static void AddScene(string name, Action build)
        {
            scenes.Add((name, build));
        }

        /// <summary>Loads a scene at once (the host's first load).</summary>
        public static void LoadScene(string name)
        {
            pendingLoad = -1;
            Load(SceneIndex(name));
        }

        internal static void RequestLoad(int index)
        {
            pendingLoad = index;
        }

        private static void Load(int index)
        {
            if (index < 0)
                throw new ArgumentException("Scene is not in the build.");

            foreach (GameObject go in Objects())
            {
                if (go.transform.parent == null)
                    DestroyTree(go);
            }

            routines.Clear();
            contacts.Clear();
            activeScene = index;

            suspended++;
            try
            {
                scenes[index].build();
            }
            finally
            {
                suspended--;
            }

            foreach (GameObject go in Objects())
            {
                if (go.transform.parent == null)
                    Activate(go);
            }
        }

        // ---- Input ----

        public static void Press(KeyCode key)
        {
            Input.down.Add(key);
            Input.held.Add(key);
        }

        public static void Release(KeyCode key)
        {
            Input.held.Remove(key);
        }

        // ---- Frames ----

        /// <summary>
        /// One frame: Start for new components, 2D physics and triggers, Update, coroutines,
        /// LateUpdate, then the frame's destroys and scene load.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.now += deltaTime;

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }

            // Physics runs once per frame with the frame's deltaTime; Unity steps physics on a
            // fixed timestep, so it may run several times or not at all in one frame.
            Physics(deltaTime);

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.started && mb.isActiveAndEnabled)
                    Call(mb, "Update");
            }

            foreach (Coroutine routine in routines.ToArray())
            {
                if (!routine.done && routine.lastStep != frame && Ready(routine))
                    Step(routine);
            }
            routines.RemoveAll(r => r.done);

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.started && mb.isActiveAndEnabled)
                    Call(mb, "LateUpdate");
            }

            Input.down.Clear();

            foreach (Object obj in toDestroy.ToArray())
            {
                // Only game objects are destroyed here; Destroy on a component is queued and then
                // dropped, whereas Unity removes the component from its object.
                if (obj is GameObject go)
                    DestroyTree(go);
            }
            toDestroy.Clear();

            if (pendingLoad >= 0)
            {
                int index = pendingLoad;
                pendingLoad = -1;
                Load(index);
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                foreach (Component component in go.components)
                {
                    if (component is MonoBehaviour mb)
                        list.Add(mb);
                }
            }

            return list;
        }

        // ---- Life cycle ----

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Added(Component component)
        {
            if (suspended == 0 && component is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                Wake(mb);
        }

        /// <summary>Awake and OnEnable for every active component under root.</summary>
        internal static void Activate(GameObject root)
        {
            if (suspended > 0 || !root.activeInHierarchy)
                return;

            foreach (Component component in root.components.ToArray())
            {
                if (component is MonoBehaviour mb && root.activeInHierarchy)
                    Wake(mb);
            }

            foreach (Transform child in root.transform.children.ToArray())
                Activate(child.gameObject);
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }

            if (mb.enabled && !mb.onEnableSent && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableSent = true;
                Call(mb, "OnEnable");
            }
        }

        private static void Sleep(MonoBehaviour mb)
        {
            if (!mb.onEnableSent)
                return;

            mb.onEnableSent = false;
            Call(mb, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (suspended > 0)
                return;

            if (active)
            {
                Activate(go);
                return;
            }

            Deactivate(go);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (component is MonoBehaviour mb)
                {
                    Sleep(mb);
                    StopRoutines(mb, false);
                }
            }

            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (suspended > 0 || !(behaviour is MonoBehaviour mb) || !mb.awoken)
                return;

            if (mb.enabled)
                Wake(mb);
            else
                Sleep(mb);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!(obj is null))
                toDestroy.Add(obj);
        }

        private static void DestroyTree(GameObject go)
        {
            if (go.destroyed)
                return;

            if (go.activeInHierarchy)
                Deactivate(go);

            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);

            // No OnDestroy message is sent here, while Unity sends OnDestroy to the scripts of an
            // object that had been active when it is destroyed.
            go.transform.SetParent(null);
            foreach (Component component in go.components)
            {
                component.destroyed = true;
                if (component is MonoBehaviour mb)
                    StopRoutines(mb, true);
            }

            go.destroyed = true;
            objects.Remove(go);
        }

        /// <summary>Calls a script method by name, private ones too; an exception is logged.</summary>
        internal static void Call(MonoBehaviour mb, string methodName, object argument = null)
        {
            MethodInfo method = Find(mb.GetType(), methodName);
            if (method == null)
                return;

            try
            {
                object result = method.Invoke(mb, method.GetParameters().Length == 1 ? new[] { argument } : null);
                if (result is IEnumerator routine)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        private static MethodInfo Find(Type type, string methodName)
        {
            if (methods.TryGetValue((type, methodName), out MethodInfo found))
                return found;

            for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && m.GetParameters().Length <= 1)
                        found = m;
                }
            }

            methods[(type, methodName)] = found;
            return found;
        }

        // ---- Coroutines ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, bool isInvoke)
        {
            Coroutine coroutine = new Coroutine(owner, routine, isInvoke);
            routines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopRoutines(MonoBehaviour owner, bool invokesToo)
        {
            foreach (Coroutine routine in routines)
            {
                if (ReferenceEquals(routine.owner, owner) && (invokesToo || !routine.isInvoke))
                    routine.done = true;
            }
        }

        internal static IEnumerator InvokeLater(MonoBehaviour owner, string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Call(owner, methodName);
        }

        private static bool Ready(Coroutine routine)
        {
            switch (routine.current)
            {
                case WaitForSeconds _:
                    return Time.now >= routine.resumeAt;
                case WaitUntil until:
                    return until.predicate();
                case Coroutine inner:
                    return inner.done;
                default:
                    return true;
            }
        }

        private static void Step(Coroutine routine)
        {
            routine.lastStep = frame;
            bool more;
            try
            {
                more = routine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }

            if (!more)
            {
                // A coroutine waiting on this one goes on in the same frame.
                routine.done = true;
                foreach (Coroutine waiting in routines.ToArray())
                {
                    if (!waiting.done && waiting.current == routine)
                        Step(waiting);
                }
                return;
            }

            routine.current = routine.routine.Current;
            if (routine.current is WaitForSeconds wait)
                routine.resumeAt = Time.now + wait.seconds;
        }

        // ---- 2D physics ----

        private static void Physics(float deltaTime)
        {
            List<BoxCollider2D> colliders = new List<BoxCollider2D>();
            foreach (GameObject go in Objects())
            {
                if (!go.activeInHierarchy)
                    continue;

                Rigidbody2D body = go.GetComponent<Rigidbody2D>();
                if (body != null)
                    go.transform.position += (Vector3)(body.linearVelocity * deltaTime);

                foreach (Component component in go.components)
                {
                    if (component is BoxCollider2D box && box.enabled)
                        colliders.Add(box);
                }
            }

            HashSet<(BoxCollider2D, BoxCollider2D)> now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    BoxCollider2D a = colliders[i];
                    BoxCollider2D b = colliders[j];
                    // Any overlapping pair with a trigger gets messages here; Unity sends 2D
                    // trigger messages only when at least one of the two objects has a
                    // Rigidbody2D.
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) && Overlap(a, b))
                        now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            }

            foreach ((BoxCollider2D a, BoxCollider2D b) in now)
            {
                string message = contacts.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Send(a, b, message);
                Send(b, a, message);
            }

            foreach ((BoxCollider2D a, BoxCollider2D b) in contacts)
            {
                if (!now.Contains((a, b)))
                {
                    Send(a, b, "OnTriggerExit2D");
                    Send(b, a, "OnTriggerExit2D");
                }
            }

            contacts = now;
        }

        private static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            Vector2 delta = a.Center() - b.Center();
            return Mathf.Abs(delta.x) < (a.size.x + b.size.x) / 2f && Mathf.Abs(delta.y) < (a.size.y + b.size.y) / 2f;
        }

        private static void Send(BoxCollider2D target, BoxCollider2D other, string message)
        {
            GameObject go = target.gameObject;
            if (go.destroyed || (message != "OnTriggerExit2D" && !go.activeInHierarchy))
                return;

            foreach (Component component in go.components.ToArray())
            {
                if (component is MonoBehaviour mb)
                    Call(mb, message, other);
            }
        }
    }
}
