// Stand-in of the Unity engine (not Unity's code): the player loop on a simulated clock, the
// lifecycle calls, Invoke, coroutines, Destroy, scene loads and UnitySendMessage. The host and the
// tests drive it; the game's scripts never call it directly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly HashSet<GameObject> keptOnLoad = new HashSet<GameObject>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly Queue<(string target, string method, string argument)> messages = new Queue<(string, string, string)>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static string sceneToLoad;
        static bool building;
        static int frame;
        internal static float gameTime;

        /// <summary>Exceptions that the scripts threw; Unity logs them and carries on, and so does this loop.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool QuitRequested { get; set; }
        public static string CurrentScene { get; private set; }

        #region Host side
        public static void RegisterScene(string sceneName, Action builder) => sceneBuilders[sceneName] = builder;

        /// <summary>A template outside the scene: it and its children get no lifecycle calls.</summary>
        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name) { prefab = true };
            roots.Remove(go);
            return go;
        }

        /// <summary>Ends every object and clears the clock, the queues and PlayerPrefs.</summary>
        public static void Reset()
        {
            building = true;
            try { foreach (var go in roots.ToList()) DestroyNow(go); }
            finally { building = false; }
            roots.Clear(); keptOnLoad.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            messages.Clear(); keysDown.Clear(); Errors.Clear(); PlayerPrefs.DeleteAll();
            sceneToLoad = CurrentScene = null;
            QuitRequested = false;
            gameTime = 0; frame = 0;
            Time.realtimeSinceStartup = 0; Time.timeScale = 1;
        }

        public static void LoadScene(string sceneName)
        {
            if (!sceneBuilders.ContainsKey(sceneName)) throw new ArgumentException("No scene named " + sceneName);
            sceneToLoad = sceneName;
        }

        public static void UnitySendMessage(string objectName, string methodName, string message) => messages.Enqueue((objectName, methodName, message));

        public static void PressKey(KeyCode key) => keysDown.Add(key);
        internal static bool IsKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>The active object of that name, searched from the newest root.</summary>
        public static GameObject Find(string objectName) => AllObjects().Reverse().FirstOrDefault(g => g.name == objectName && g.activeInHierarchy);

        public static IEnumerable<GameObject> AllObjects() => roots.ToList().SelectMany(Tree);

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / FrameTime); n > 0 && !QuitRequested; n--) Frame();
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            for (float t = 0; t < maxSeconds && !QuitRequested; t += FrameTime)
            {
                if (done()) return true;
                Frame();
            }
            return done();
        }

        /// <summary>One frame: messages, Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, then destroys and scene loads.</summary>
        public static void Frame()
        {
            frame++;
            Time.deltaTime = FrameTime * Time.timeScale;
            while (messages.Count > 0) Deliver(messages.Dequeue());

            foreach (var m in Live().Where(m => !m.started).ToList())
            {
                if (!m.enabledState) continue;
                m.started = true;
                Call(m, "Start");
            }
            // FixedUpdate runs exactly once in each frame whose time scale is above zero. Unity
            // runs it as many times as whole fixed steps fit in the scaled time gone by, so at a
            // time scale of 0.5 Unity would run it only every other frame.
            if (Time.timeScale > 0) foreach (var m in Live().ToList()) if (m.enabledState) Call(m, "FixedUpdate");
            foreach (var m in Live().ToList()) if (m.enabledState) Call(m, "Update");

            foreach (var inv in invokes.Where(i => i.at <= gameTime).ToList())
            {
                invokes.Remove(inv);
                if (inv.owner) Call(inv.owner, inv.method);
            }

            foreach (var c in coroutines.ToList()) StepCoroutine(c);
            foreach (var m in Live().ToList()) if (m.enabledState) Call(m, "LateUpdate");
            keysDown.Clear();

            foreach (var d in destroys.Where(d => d.at <= gameTime).ToList())
            {
                destroys.Remove(d);
                if (d.obj is GameObject go) DestroyNow(go);
                else if (d.obj is Component c) { EndComponent(c); c.gameObject.components.Remove(c); }
            }
            if (sceneToLoad != null) SwitchScene();

            gameTime += Time.deltaTime;
            // The realtime clock moves by a fixed 0.02 each frame, whatever the time scale or the
            // wall clock. Unity's realtimeSinceStartup reads real elapsed time.
            Time.realtimeSinceStartup += FrameTime;
        }
        #endregion

        #region Objects
        internal static void SetRoot(GameObject go, bool isRoot)
        {
            roots.Remove(go);
            if (isRoot && !go.prefab) roots.Add(go);
        }

        static IEnumerable<GameObject> Tree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        static bool Alive(GameObject go)
        {
            var root = go.transform;
            while (root.parent != null) root = root.parent;
            return !go.destroyed && !root.gameObject.prefab && roots.Contains(root.gameObject) && go.activeInHierarchy;
        }

        static IEnumerable<MonoBehaviour> Live() =>
            roots.ToList().SelectMany(Tree).Where(g => g.activeInHierarchy && !g.destroyed)
                .SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).Where(m => !m.destroyed);

        /// <summary>Awake, OnEnable and OnDisable for what a change of state or hierarchy brought to life or ended.</summary>
        internal static void Refresh(GameObject go)
        {
            if (building) return;
            foreach (var g in Tree(go).ToList())
            {
                bool on = Alive(g);
                foreach (var m in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (m.destroyed) continue;
                    if (on && !m.awoken) { m.awoken = true; Call(m, "Awake"); }
                    bool want = on && m.enabled && !m.destroyed;
                    if (want && !m.enabledState) { m.enabledState = true; Call(m, "OnEnable"); }
                    else if (!want && m.enabledState) { m.enabledState = false; Call(m, "OnDisable"); }
                    if (!on) coroutines.RemoveAll(c => c.owner == m);
                }
            }
        }

        internal static void KeepOnLoad(Object target)
        {
            if (target is GameObject go) keptOnLoad.Add(go);
            else if (target is Component c) keptOnLoad.Add(c.gameObject);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj) destroys.Add((obj, gameTime + t));
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var g in Tree(go).ToList())
            {
                foreach (var c in g.components.ToList()) EndComponent(c);
                g.destroyed = true;
            }
            go.transform.parent?.children.Remove(go.transform);
            roots.Remove(go);
            keptOnLoad.Remove(go);
        }

        static void EndComponent(Component c)
        {
            if (c is MonoBehaviour m)
            {
                if (m.enabledState) { m.enabledState = false; Call(m, "OnDisable"); }
                if (m.awoken) Call(m, "OnDestroy");
                coroutines.RemoveAll(r => r.owner == m);
            }
            c.destroyed = true;
        }

        static void SwitchScene()
        {
            var sceneName = sceneToLoad;
            sceneToLoad = null;
            foreach (var go in roots.ToList()) if (!keptOnLoad.Contains(go)) DestroyNow(go);
            var before = roots.ToList();
            building = true;
            try { sceneBuilders[sceneName](); }
            finally { building = false; }
            CurrentScene = sceneName;
            foreach (var go in roots.Except(before).ToList()) Refresh(go);
        }

        /// <summary>Instantiate: clones the hierarchy and points every reference into the original at its copy.</summary>
        internal static Object Clone(Object original)
        {
            var source = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool wasBuilding = building;
            building = true;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                {
                    if (!(pair.Value is Component c)) continue;
                    c.OnCloned(map);
                    if (c is MonoBehaviour) RemapFields(c, map);
                }
            }
            finally { building = wasBuilding; }
            Refresh(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { active = source.active };
            map[source] = copy;
            var t = copy.transform;
            t.localPosition = source.transform.localPosition;
            t.localScale = source.transform.localScale;
            t.rotation = source.transform.rotation;
            ((RectTransform)t).sizeDelta = ((RectTransform)source.transform).sizeDelta;
            map[source.transform] = t;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                var k = (Component)c.ShallowCopy();
                k.gameObject = copy;
                if (k is MonoBehaviour m) m.awoken = m.enabledState = m.started = false;
                copy.components.Add(k);
                map[c] = k;
            }
            foreach (var child in source.transform.children.ToList())
                CloneTree(child.gameObject, map).transform.SetParent(t, false);
            return copy;
        }

        static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (var type = c.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = f.GetValue(c);
                    // Only fields holding a single Object or an Object array are pointed at the
                    // copies. References held in lists or other collections keep pointing into the
                    // original, whereas Unity's Instantiate remaps those in serialized lists as
                    // well.
                    if (value is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                    else if (value is Object[] array)
                    {
                        var copy = (Object[])array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy[i] != null && map.TryGetValue(copy[i], out var m)) copy[i] = m;
                        f.SetValue(c, copy);
                    }
                }
            }
        }
        #endregion

        #region Calls
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name);
            return methods[(type, name)] = found;
        }

        /// <summary>Calls a method by name, as Unity's messages, Invoke and SendMessage do; what it throws is logged.</summary>
        public static bool Call(object target, string name, params object[] args)
        {
            var method = FindMethod(target.GetType(), name);
            if (method == null) return false;
            try
            {
                var result = method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine && target is MonoBehaviour owner) StartCoroutine(owner, routine);
            }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Console.Error.WriteLine("Exception in " + target.GetType().Name + "." + name + ": " + e.InnerException);
            }
            return true;
        }

        static void Deliver((string target, string method, string argument) message)
        {
            var go = Find(message.target);
            bool received = false;
            if (go != null)
                foreach (var m in go.components.OfType<MonoBehaviour>().ToList())
                    received |= Call(m, message.method, message.argument);
            if (!received) Debug.Log("SendMessage " + message.method + " to " + message.target + ": no receiver");
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, gameTime + delay));

        /// <summary>
        /// A coroutine starts here even when its owner's game object is inactive. Unity refuses to
        /// start a coroutine on an inactive game object and logs an error.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = owner, steppedFrame = frame };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void StepCoroutine(Coroutine c)
        {
            if (c.done || c.steppedFrame == frame || !coroutines.Contains(c)) return;
            // Only a WWW or an unfinished Coroutine holds the routine back. Any other yielded
            // value, a bare IEnumerator included, lets it resume on the next frame without that
            // enumerator ever running. Unity instead runs a yielded IEnumerator as a nested
            // coroutine and waits for it to finish.
            if (c.waitingFor is WWW www) www.Wait();
            else if (c.waitingFor is Coroutine inner && !inner.done) return;
            c.steppedFrame = frame;
            Advance(c);
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (c.routine.MoveNext()) { c.waitingFor = c.routine.Current; return; }
            }
            catch (Exception e)
            {
                Errors.Add(e);
                Console.Error.WriteLine("Exception in coroutine of " + c.owner.GetType().Name + ": " + e);
            }
            c.done = true;
            coroutines.Remove(c);
        }
        #endregion
    }
}
