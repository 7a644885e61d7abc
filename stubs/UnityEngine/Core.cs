// Plain stand-in for Unity's UnityEngine (objects, game objects, components), written for this project: only the members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Engine.Clone(original, parent, position, rotation);
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live().OfType<T>().ToArray();
        public static T FindObjectOfType<T>() where T : Object => Engine.Live().OfType<T>().FirstOrDefault();
    }

    public class Sprite : Object
    {
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        internal bool active = true;
        public int layer;

        public Transform transform { get; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = (Transform)Engine.Attach(this, components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsAsset => transform.root.gameObject.asset;

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            // Turning an object off only clears the flag here, while Unity also calls OnDisable on
            // its active scripts and those of its children.
            if (value)
                Engine.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.Attach(this, type);
        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
                return new T[0];
            return GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so setting it calls no OnEnable or OnDisable, unlike Unity's
        /// enabled property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// This only constructs the object, even through a non-public constructor. Unity's
        /// CreateInstance also calls Awake and OnEnable on the new instance.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public enum Space
    {
        Self
    }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent => _parent;
        public Transform root => _parent is null ? this : _parent.root;
        public int childCount => children.Count;
        public Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent is null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            return Divide(local, lossyScale);
        }

        private static Vector3 Divide(Vector3 v, Vector3 s) =>
            new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(parent, _parent))
                return;
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            if (!worldPositionStays)
                return;
            position = pos;
            rotation = rot;
            localScale = parent is null ? scale : Divide(scale, parent.lossyScale);
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var direction = worldPosition - position;
            if (direction.sqrMagnitude > 1e-12f)
                rotation = Quaternion.LookRotation(direction, worldUp);
        }

        public void Rotate(Vector3 eulers, Space relativeTo) => localRotation = localRotation * Quaternion.Euler(eulers);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    }
}
