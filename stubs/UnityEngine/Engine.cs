// Plain stand-in for Unity's player loop (lifecycle, coroutines, destroy, instantiate, scenes), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host's handle on the stand-in engine: the build list, prefab assets, the frame loop and the mouse.
    /// </summary>
    public static class EngineHost
    {
        public static void Reset() => Engine.Reset();
        public static void AddScene(string name, Action build) => Engine.scenes.Add((name, build));

        public static GameObject Prefab(string name, params Type[] components)
        {
            var prefab = new GameObject(name, components);
            prefab.asset = true;
            return prefab;
        }

        public static void Step() => Engine.Step();

        public static void Run(float seconds)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds / Engine.dt); i++)
                Engine.Step();
        }

        public static void SetMouse(Vector2 position, bool pressed)
        {
            Input.mousePosition = position;
            Input.pressed = pressed;
        }
    }

    internal static class Engine
    {
        internal const float dt = 1f / 30f;
        internal static double now;
        internal static int frame;
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> all = new List<Component>();
        private static readonly List<Component> pending = new List<Component>();
        private static readonly List<Object> doomed = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(int index, bool single, AsyncOperation op)> loads = new List<(int, bool, AsyncOperation)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static int _suspended;
        private static bool _wasPressed;

        internal static void Reset()
        {
            // Play ends as in Unity: every live object is destroyed (OnDestroy) before the world is emptied.
            foreach (var go in objects.Where(o => o.transform.parent is null).ToList())
                DestroyNow(go);
            foreach (var go in objects)
                go.destroyed = true;
            foreach (var c in all.Concat(pending))
                c.destroyed = true;
            objects.Clear();
            all.Clear();
            pending.Clear();
            doomed.Clear();
            coroutines.Clear();
            loads.Clear();
            scenes.Clear();
            now = 0;
            frame = 0;
            _suspended = 0;
            // PlayerPrefs are cleared on every reset, whereas Unity keeps them stored between play
            // sessions.
            PlayerPrefs.values.Clear();
            EngineHost.SetMouse(Vector2.zero, false);
            TweenEngine.Reset();
        }

        internal static IEnumerable<Component> Live() => all.Where(c => !c.destroyed && c.awoken && c.gameObject.activeInHierarchy);

        internal static Component Attach(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            all.Add(c);
            pending.Add(c);
            if (_suspended == 0 && go.transform != null)
                AwakePending();
            return c;
        }

        private static void AwakePending()
        {
            for (int i = 0; i < pending.Count; i++)
            {
                var c = pending[i];
                if (!c.destroyed && !c.gameObject.IsAsset && !c.gameObject.activeInHierarchy)
                    continue;
                pending.RemoveAt(i--);
                if (!c.destroyed && !c.gameObject.IsAsset)
                    Wake(c);
            }
        }

        private static void Wake(Component c)
        {
            c.awoken = true;
            Call(c, "Awake");
            if (!(c is Behaviour b) || b.enabled)
                Call(c, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            if (_suspended > 0 || go.IsAsset || !go.activeInHierarchy)
                return;
            foreach (var c in go.GetComponentsInChildren<Component>().Where(c => c.awoken))
                Call(c, "OnEnable");
            AwakePending();
        }

        private static void Call(Component c, string name)
        {
            var key = (c.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = c.GetType(); method == null && t != null && t != typeof(Component); t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        private static void LogException(Exception e)
        {
            var trace = (e.StackTrace ?? "").Split('\n').Take(2).Select(l => l.Trim());
            // Unity logs the exception itself with its full stack trace; here it becomes one error
            // line that carries only the first two trace lines.
            Debug.LogError($"{e.GetType().Name}: {e.Message} {string.Join(" ", trace)}");
        }

        private static void Dispatch(string name)
        {
            foreach (var c in Live().ToList())
            {
                if (c.destroyed || c is Behaviour b && !b.enabled || !c.gameObject.activeInHierarchy)
                    continue;
                if (name == "Start" ? c.started : !c.started)
                    continue;
                c.started = true;
                Call(c, name);
            }
        }

        internal static void Step()
        {
            frame++;
            now += dt;
            Input.down = Input.pressed && !_wasPressed;
            _wasPressed = Input.pressed;

            foreach (var load in loads.ToList())
            {
                loads.Remove(load);
                if (load.single)
                    foreach (var go in objects.Where(o => !o.destroyed && !o.asset && o.transform.parent is null).ToList())
                        DestroyNow(go);
                Build(load.index);
                load.op.isDone = true;
            }

            Dispatch("Start");
            // FixedUpdate runs once per step on the same 1/30 s tick as Update, whereas Unity runs
            // it on its own fixed timestep, zero or more times per frame.
            Dispatch("FixedUpdate");
            TweenEngine.Update(dt, true);
            foreach (var rb in Live().OfType<Rigidbody>().ToList())
                rb.Simulate(dt);
            Dispatch("Update");
            foreach (var co in coroutines.ToList())
                if (co.owner && co.owner.gameObject.activeInHierarchy && Ready(co))
                    Advance(co);
            coroutines.RemoveAll(co => co.done || !co.owner);
            TweenEngine.Update(dt, false);
            Dispatch("LateUpdate");
            for (int i = 0; i < doomed.Count; i++)
                DestroyNow(doomed[i]);
            doomed.Clear();
            all.RemoveAll(c => c.destroyed);
            objects.RemoveAll(o => o.destroyed);
            Input.down = false;
        }

        private static void Build(int index)
        {
            _suspended++;
            try
            {
                scenes[index].build();
            }
            finally
            {
                _suspended--;
            }
            AwakePending();
        }

        internal static AsyncOperation QueueLoad(int index, bool single)
        {
            var op = new AsyncOperation();
            loads.Add((index, single, op));
            return op;
        }

        internal static void Destroy(Object obj)
        {
            if (obj)
                doomed.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform)
                    DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList())
                    DestroyNow(c);
                go.transform.SetParent(null, false);
            }
            else if (obj is Component c)
            {
                // Only OnDestroy is sent; Unity sends OnDisable to an enabled behaviour first, and
                // this stub never sends OnDisable at all.
                if (c.awoken)
                    Call(c, "OnDestroy");
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Advance(co);
            if (!co.done)
                coroutines.Add(co);
            return co;
        }

        private static bool Ready(Coroutine co)
        {
            if (frame < co.readyFrame)
                return false;
            try
            {
                // A yielded Coroutine or AsyncOperation falls to the last case and resumes on the
                // next frame, while Unity waits until that coroutine or operation finishes.
                return co.wait switch
                {
                    WaitForSeconds _ => now >= co.resumeAt - 1e-6,
                    WaitUntil until => until.predicate(),
                    _ => true
                };
            }
            catch (Exception e)
            {
                LogException(e);
                co.done = true;
                return false;
            }
        }

        private static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    break;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = top.Current;
                co.readyFrame = frame + 1;
                if (co.wait is WaitForSeconds w)
                    co.resumeAt = now + w.seconds;
                return;
            }
            co.done = true;
        }

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            _suspended++;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                    CopyFields(pair.Key, pair.Value, map);
                if (parent)
                    copy.transform.SetParent(parent, !position.HasValue);
                if (position.HasValue)
                {
                    copy.transform.position = position.Value;
                    copy.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                _suspended--;
            }
            if (_suspended == 0)
                AwakePending();
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform.GetType()) { layer = source.layer, active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            CopyTransform(source.transform, go.transform);
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
                map[c] = Attach(go, c.GetType());
            foreach (Transform child in source.transform)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        private static void CopyTransform(Transform from, Transform to)
        {
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform a && to is RectTransform b)
            {
                b.anchoredPosition = a.anchoredPosition;
                b.sizeDelta = a.sizeDelta;
                b.anchorMin = a.anchorMin;
                b.anchorMax = a.anchorMax;
                b.pivot = a.pivot;
            }
        }

        /// <summary>
        /// Fields holding plain class instances, dictionaries or other collections that are not
        /// List&lt;&gt; are copied by reference, so the clone and the original share them; Unity
        /// duplicates serializable class fields and skips types it cannot serialize.
        /// </summary>
        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var copy = (Array)array.Clone();
                    if (array.Rank == 1)
                        for (int i = 0; i < array.Length; i++)
                            copy.SetValue(Remap(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        newList.Add(Remap(item, map));
                    return newList;
                default:
                    return value;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double resumeAt;
        internal int readyFrame;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Only completion is exposed; Unity's AsyncOperation also has progress,
        /// allowSceneActivation and a completed event.
        /// </summary>
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Engine.scenes.Count;

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            Engine.QueueLoad(Engine.scenes.FindIndex(s => s.name == sceneName), mode == LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex) => Engine.QueueLoad(sceneBuildIndex, true);
    }

    public static class SceneUtility
    {
        /// <summary>
        /// Always builds the path under Assets/Scenes from the registered name, whereas Unity
        /// returns the scene's real asset path from the build settings.
        /// </summary>
        public static string GetScenePathByBuildIndex(int buildIndex) => "Assets/Scenes/" + Engine.scenes[buildIndex].name + ".unity";
    }
}
