// Stand-in for the engine's host side, not Unity's API: one call runs one frame, scenes are built
// by registered builders, Instantiate clones serialized fields, and messages are sent by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool building;
        internal static (int index, AsyncOperation operation)? pendingScene;
        internal static int tapFrame = -1;
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, MethodInfo method, float time)> invokes = new List<(MonoBehaviour, MethodInfo, float)>();
        static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly HashSet<KeyCode> keysQueued = new HashSet<KeyCode>();
        static bool tapQueued;
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static void RegisterScene(int index, Action builder) => scenes[index] = builder;

        // Destroys the current scene's objects and builds the registered one.
        public static void LoadScene(int index)
        {
            foreach (var go in objects.Where(g => g.transform.parent == null).ToList())
                DestroyNow(go);
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            P7.CanvasFlow.Storyboard.Clear();
            // Objects made by the builder get Awake and OnEnable once all of them exist.
            building = true;
            try { scenes[index](); }
            finally { building = false; }
            foreach (var go in objects.Where(g => g.transform.parent == null && g.activeInHierarchy).ToList())
                Propagate(go, true);
            P7.CanvasFlow.Storyboard.ShowInitial();
        }

        // Marks an object built by the host as a prefab: outside the scene, it gets no messages.
        public static GameObject Prefab(GameObject go)
        {
            go.asset = true;
            return go;
        }

        // Sets fields by their paths, private and inside structs too, as Unity's serializer does.
        public static T Set<T>(T target, params (string path, object value)[] fields) where T : class
        {
            foreach (var (path, value) in fields)
                SetPath(target, path.Split('.'), 0, value);
            return target;
        }

        static object SetPath(object target, string[] names, int i, object value)
        {
            var field = Field(target.GetType(), names[i]);
            field.SetValue(target, i == names.Length - 1 ? value : SetPath(field.GetValue(target), names, i + 1, value));
            return target;
        }

        static FieldInfo Field(Type type, string name)
            => type.GetField(name, Members) ?? Field(type.BaseType ?? throw new MissingFieldException(name), name);

        public static void KeyUp(KeyCode key) => keysQueued.Add(key);
        public static void Tap() => tapQueued = true;

        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            Input.keysUp = new HashSet<KeyCode>(keysQueued);
            keysQueued.Clear();
            if (tapQueued)
                tapFrame = Time.frameCount;
            tapQueued = false;
            if (pendingScene.HasValue)
            {
                var (index, operation) = pendingScene.Value;
                pendingScene = null;
                LoadScene(index);
                operation.progress = 1f;
                operation.isDone = true;
            }
            foreach (var m in Running().Where(m => !m.started).ToList())
                if (Live(m))
                {
                    m.started = true;
                    Message(m, "Start");
                }
            foreach (var m in Running().Where(m => m.started).ToList())
                if (Live(m))
                    Message(m, "Update");
            foreach (var c in coroutines.ToList())
                if (!c.done && Time.frameCount >= c.readyFrame && Time.time >= c.readyTime)
                    Advance(c);
            coroutines.RemoveAll(c => c.done);
            foreach (var call in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(call);
                call.method.Invoke(call.owner, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            DG.Tweening.DOTween.Step();
            while (destroys.Any(d => d.time <= Time.time))
            {
                var due = destroys.Where(d => d.time <= Time.time).ToList();
                destroys.RemoveAll(d => d.time <= Time.time);
                due.ForEach(d => DestroyNow(d.obj));
            }
        }

        static IEnumerable<MonoBehaviour> Running() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>());
        static bool Live(MonoBehaviour m) => !m.destroyed && m.isEnabled && m.awoken && m.gameObject.activeInHierarchy;

        // A message or an Invoke finds its method by name at any visibility, base classes included.
        static MethodInfo Method(Type type, string name)
            => type == typeof(MonoBehaviour) ? null : type.GetMethod(name, Members, Type.EmptyTypes) ?? Method(type.BaseType, name);

        internal static void Message(MonoBehaviour target, string name)
            => Method(target.GetType(), name)?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (!building && was != go.activeInHierarchy)
                Propagate(go, !was);
        }

        static void Propagate(GameObject go, bool enable)
        {
            foreach (var m in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (enable)
                    m.Enable();
                else
                {
                    m.Disable();
                    StopAll(m);
                }
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf)
                    Propagate(child.gameObject, enable);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                // Unity reports this as an error; this stub logs it with Debug.Log and returns
                // null.
                Debug.Log($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        // Runs a coroutine to its next yield: null waits a frame, WaitForSeconds scaled seconds.
        static void Advance(Coroutine c)
        {
            if (!c.routine.MoveNext())
                c.done = true;
            c.readyFrame = Time.frameCount + 1;
            // Any other yielded value, such as another Coroutine or a nested IEnumerator, only
            // waits one frame here; Unity waits until that coroutine has finished.
            c.readyTime = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            coroutines.Where(c => c.owner == owner).ToList().ForEach(c => c.Stop());
            invokes.RemoveAll(i => ReferenceEquals(i.owner, owner));
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float time)
            => invokes.Add((owner, Method(owner.GetType(), methodName), Time.time + time));

        internal static void Destroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null))
                destroys.Add((obj, Time.time + t));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                    Propagate(go, false);
                foreach (var g in go.Tree().ToList())
                {
                    foreach (var c in g.components.ToList())
                        DestroyComponent(c);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.parentTransform?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                DestroyComponent(c);
            }
            else
                obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour m)
            {
                m.Disable();
                StopAll(m);
                if (m.awoken)
                    Message(m, "OnDestroy");
            }
            c.destroyed = true;
        }

        // Clones the original's hierarchy; serialized fields are copied, and references into the
        // hierarchy point at their clones.
        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var root = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(root, map);
            clone.name = root.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields(pair.Key, pair.Value, map);
            clone.transform.SetParent(parent, false);
            if (position.HasValue)
                clone.transform.position = position.Value;
            if (rotation.HasValue)
                clone.transform.eulerAngles = rotation.Value.eulerAngles;
            if (clone.activeInHierarchy && !building)
                Propagate(clone, true);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var t = (Transform)Activator.CreateInstance(source.transform.GetType());
            var go = new GameObject(source.name, t) { active = source.active, layer = source.layer };
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = t;
            foreach (var c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = go;
                if (c is Behaviour b)
                    ((Behaviour)copy).isEnabled = b.isEnabled;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var childClone = CloneTree(child.gameObject, map).transform;
                childClone.parentTransform = t;
                t.children.Add(childClone);
            }
            return go;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (var type = source.GetType(); type != null; type = type.BaseType)
                foreach (var field in type.GetFields(Members))
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.Attributes.HasFlag(FieldAttributes.NotSerialized) && !field.IsInitOnly && !field.IsLiteral)
                        field.SetValue(target, CopyValue(field.GetValue(source), map));
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var clone) ? clone : o;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                        listCopy.Add(CopyValue(item, map));
                    return listCopy;
            }
            var type = value.GetType();
            if (!type.Attributes.HasFlag(TypeAttributes.Serializable) || type.IsPrimitive || type.IsEnum || value is string || value is Delegate)
                return value;
            var copy = type.IsValueType ? value : Activator.CreateInstance(type);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
