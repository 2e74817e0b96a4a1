// A stand-in for the Unity engine: the player loop (waking, Start, physics, Update, invokes,
// Destroy), Instantiate, assets, time, input, scene requests and quitting. The host (the program
// that builds the level) drives it through Engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public long due, rate, order;
            public bool cancelled, early;
        }

        const long TicksPerSecond = 1000000;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, long>> destroys = new List<KeyValuePair<Object, long>>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), (MethodInfo, bool)> methods = new Dictionary<(Type, string), (MethodInfo, bool)>();
        static HashSet<string> buttonsBefore = new HashSet<string>();
        static bool built, updated;
        static long now, invocationOrder;

        /// <summary>Axes ("Horizontal", "Vertical"), buttons and keys held in the next frame.</summary>
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        public static readonly HashSet<string> Buttons = new HashSet<string>();
        public static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();

        /// <summary>The scene last asked for, and whether a quit was asked for.</summary>
        public static string SceneRequested { get; internal set; }
        public static bool QuitRequested { get; internal set; }

        /// <summary>Exceptions thrown by scripts; as in Unity they are logged and the frame goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static int FrameCount { get; private set; }

        /// <summary>Empties the scene and the assets, for a new level.</summary>
        public static void Reset()
        {
            objects.Clear();
            invocations.Clear();
            destroys.Clear();
            resources.Clear();
            Axes.Clear();
            Buttons.Clear();
            Keys.Clear();
            buttonsBefore.Clear();
            Errors.Clear();
            built = updated = false;
            now = 0;
            FrameCount = 0;
            SceneRequested = null;
            QuitRequested = false;
            Time.timeScale = 1f;
            Time.deltaTime = 0.02f;
        }

        /// <summary>Takes an object and its children out of the scene: it becomes an asset (a prefab).</summary>
        public static GameObject Asset(GameObject go)
        {
            go.inScene = false;
            objects.Remove(go);
            foreach (Transform child in go.transform.children) Asset(child.gameObject);
            return go;
        }

        /// <summary>Puts an asset under a Resources path.</summary>
        public static void AddResource(string path, Object asset) => resources[path] = asset;

        internal static Object Load(string path) => resources.TryGetValue(path, out Object asset) ? asset : null;

        /// <summary>The scene is built: every active object is woken, as when Unity loads a scene.</summary>
        public static void SceneBuilt()
        {
            built = true;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent is null) WakeTree(go);
        }

        internal static void Register(GameObject go)
        {
            go.inScene = true;
            objects.Add(go);
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour script)
            {
                FillSerialized(script);
                if (built && c.owner.inScene && c.owner.activeInHierarchy) Wake(script);
            }
        }

        internal static void WakeTree(GameObject go)
        {
            if (!built || !go.inScene || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour script && !script.awoken) Wake(script);
            foreach (Transform child in go.transform.children.ToArray())
                WakeTree(child.gameObject);
        }

        static void Wake(MonoBehaviour script)
        {
            script.awoken = true;
            Send(script, "Awake");
        }

        /// <summary>Runs one frame, of 0.02 s unless another length is given, in scaled time.</summary>
        public static void Frame(float seconds = 0.02f)
        {
            FrameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            now += (long)Math.Round(Time.deltaTime * (double)TicksPerSecond);

            foreach (MonoBehaviour script in RunningScripts())
                if (!script.started)
                {
                    script.started = true;
                    Send(script, "Start");
                }

            Physics.Step(Time.deltaTime);
            if (!updated)
            {
                // As Unity documents, an invoke with time 0 made before the first frame runs in that
                // frame before Update, and its repeats count from that frame.
                updated = true;
                foreach (Invocation i in invocations.Where(i => i.early)) i.due = now;
                RunInvocations(i => i.early);
            }

            foreach (MonoBehaviour script in RunningScripts())
                if (script.started && script.enabled && !script.destroyed && script.owner.activeInHierarchy)
                    Send(script, "Update");

            RunInvocations(i => true);
            RunDestroys();
            buttonsBefore = new HashSet<string>(Buttons);
        }

        static List<MonoBehaviour> RunningScripts()
        {
            var scripts = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour script && script.awoken && script.enabled) scripts.Add(script);
            return scripts;
        }

        internal static bool ButtonDown(string button) => Buttons.Contains(button) && !buttonsBefore.Contains(button);

        // ===Messages===

        /// <summary>The method of that name with at most one parameter, and whether it takes one; looked up once a type.</summary>
        static (MethodInfo, bool) FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out (MethodInfo, bool) cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return methods[(type, name)] = (found, found != null && found.GetParameters().Length == 1);
        }

        /// <summary>Calls a script's method by name; an exception is logged, as Unity does.</summary>
        internal static void Send(MonoBehaviour script, string name, object argument = null)
        {
            (MethodInfo method, bool takesArgument) = FindMethod(script.GetType(), name);
            if (method == null) return;
            try
            {
                method.Invoke(script, takesArgument ? new[] { argument } : null);
            }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Console.Error.WriteLine(e.InnerException);
            }
        }

        // ===Invoke===

        internal static void Schedule(MonoBehaviour target, string method, float delay, float rate)
        {
            invocations.Add(new Invocation
            {
                target = target, method = method, order = invocationOrder++,
                due = now + (long)Math.Round(delay * (double)TicksPerSecond),
                rate = (long)Math.Round(rate * (double)TicksPerSecond),
                early = delay == 0f && !updated,
            });
        }

        internal static void Cancel(MonoBehaviour target, string method)
        {
            foreach (Invocation i in invocations)
                if (i.target == target && i.method == method) i.cancelled = true;
        }

        static void RunInvocations(Func<Invocation, bool> among)
        {
            while (true)
            {
                List<Invocation> due = invocations.Where(i => !i.cancelled && i.due <= now && among(i))
                    .OrderBy(i => i.due).ThenBy(i => i.order).ToList();
                if (due.Count == 0) break;
                foreach (Invocation i in due)
                {
                    if (i.cancelled) continue;
                    if (i.target.destroyed) { i.cancelled = true; continue; }
                    if (i.rate > 0) i.due += i.rate; else i.cancelled = true;
                    Send(i.target, i.method);
                }
            }
            invocations.RemoveAll(i => i.cancelled);
        }

        // ===Destroy===

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj is null || obj.destroyed) return;
            destroys.Add(new KeyValuePair<Object, long>(obj, now + (long)Math.Round(delay * (double)TicksPerSecond)));
        }

        static void RunDestroys()
        {
            List<KeyValuePair<Object, long>> due = destroys.Where(d => d.Value <= now).ToList();
            destroys.RemoveAll(d => d.Value <= now);
            // No OnDisable or OnDestroy message is sent to the scripts removed here, while Unity
            // sends both before an object or script goes away.
            foreach (KeyValuePair<Object, long> d in due)
            {
                if (d.Key.destroyed) continue;
                if (d.Key is GameObject go)
                {
                    go.transform.SetParentLink(null);
                    MarkDestroyed(go);
                }
                else if (d.Key is Component c)
                {
                    c.destroyed = true;
                    c.owner.components.Remove(c);
                }
            }
            objects.RemoveAll(go => go.destroyed);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        // ===Instantiate===

        internal static T Clone<T>(T original, Vector3? position, Quaternion rotation, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CloneTree(source, map, pairs);
            copy.name = source.name + "(Clone)";

            foreach (KeyValuePair<Component, Component> pair in pairs)
                CopyFields(pair.Key, pair.Value, map);

            if (position.HasValue)
            {
                copy.transform.SetParentLink(parent);
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation;
            }
            else
            {
                copy.transform.localPosition = source.transform.position;
                copy.transform.localRotation = source.transform.rotation;
            }

            WakeTree(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.tag = source.tag;
            copy.layer = source.layer;
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;

            foreach (Component c in source.components)
            {
                Component cc = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform)) copy.Attach(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }

            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map, pairs).transform.SetParentLink(copy.transform);
            return copy;
        }

        static readonly Assembly engineAssembly = typeof(Engine).Assembly;

        /// <summary>Fields a script keeps in its scene or prefab: public ones, as Unity's serializer.</summary>
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // Only public fields of script types are kept. A private field marked [SerializeField]
            // is neither copied by Clone nor filled here, though Unity's serializer keeps it.
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || t.Assembly == engineAssembly))
                        yield return f;
        }

        static bool IsSerializable(Type type) => (type.Attributes & TypeAttributes.Serializable) != 0;

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out object copy) ? copy : o;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
            }
            Type type = value.GetType();
            if (type.IsValueType || type == typeof(string) || !IsSerializable(type)) return value;
            object instance = Activator.CreateInstance(type, true);
            CopyFields(value, instance, map);
            return instance;
        }

        /// <summary>As Unity's serializer, a script's serialized array is never null, nor a field of a [Serializable] class.</summary>
        static void FillSerialized(object target)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == engineAssembly || f.GetValue(target) != null) continue;
                if (f.FieldType.IsArray)
                    f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsClass && IsSerializable(f.FieldType) && f.FieldType != typeof(string) && !typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    object instance = Activator.CreateInstance(f.FieldType, true);
                    FillSerialized(instance);
                    f.SetValue(target, instance);
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode { R, Escape }

    public static class Input
    {
        /// <summary>
        /// An axis that was never set reads 0 here, and GetButton gives false for any name; Unity
        /// throws for an axis or button not defined in its input settings.
        /// </summary>
        public static float GetAxisRaw(string axisName) => Engine.Axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool GetButton(string buttonName) => Engine.Buttons.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => Engine.ButtonDown(buttonName);
        public static bool GetKey(KeyCode key) => Engine.Keys.Contains(key);
    }

    public static class Application
    {
        /// <summary>
        /// Only sets QuitRequested; Unity's player quits, and in the editor the call is ignored.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.Load(path);
    }

    public static class Debug
    {
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Only the name is recorded and the current scene keeps running, while Unity unloads it
        /// and loads the named scene.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.SceneRequested = sceneName;
        public static void LoadSceneAsync(string sceneName) => Engine.SceneRequested = sceneName;
    }
}
