// Stand-in for the Unity engine (not Unity itself): objects, GameObjects, components and the
// transform hierarchy, with Unity's deferred Destroy and its null comparison of destroyed objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string _name;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        /// <summary>Marks the object; it goes when the frame loop ends the current phase.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) FrameLoop.pendingDestroy.Add(obj);
        }

        /// <summary>
        /// The copy keeps the original's name, and no Awake is called on its behaviours. Unity does
        /// otherwise on both: it appends "(Clone)" to the name and calls Awake on the active copy's
        /// behaviours.
        /// </summary>
        public static GameObject Instantiate(GameObject original) => original.Clone(null);

        /// <summary>
        /// Components on inactive GameObjects are found here too, unlike Unity's FindObjectOfType,
        /// which skips inactive objects. Destroyed ones are still left out, because the comparison
        /// goes through Object's null check.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Component =>
            GameObject.all.Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

        /// <summary>Destroys the object now: a GameObject with its children and components.</summary>
        internal virtual void DestroyNow() => destroyed = true;
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool _active = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Attach(new Transform());
            all.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes here. Unity calls Awake when an object that was added to while
        /// inactive becomes active, but this stub never does. A behaviour added to an inactive
        /// object therefore never gets Awake.
        /// </summary>
        public void SetActive(bool value) => _active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = Attach(new T());
            if (component is MonoBehaviour behaviour && activeInHierarchy) behaviour.Call("Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        private T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) FrameLoop.behaviours.Add(behaviour);
            if (component is BoxCollider box) Physics.colliders.Add(box);
            return component;
        }

        internal GameObject Clone(Transform parent)
        {
            var copy = new GameObject(name) { _active = _active };
            copy.transform.parent = parent;
            var t = copy.transform;
            t.localPosition = transform.localPosition;
            t.localRotation = transform.localRotation;
            t.localScale = transform.localScale;
            foreach (var c in components.Skip(1)) copy.Attach(c.Copy());
            foreach (Transform child in transform) child.gameObject.Clone(t);
            return copy;
        }

        /// <summary>
        /// No OnDestroy message is sent to the behaviours, unlike Unity, which calls it when they
        /// are destroyed.
        /// </summary>
        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform) child.gameObject.DestroyNow();
            transform.parent = null;
            foreach (var c in components) c.destroyed = true;
            destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        /// <summary>This object's and all its descendants', depth first, inactive ones included.</summary>
        public T[] GetComponentsInChildren<T>() where T : Component => Descend<T>(transform).ToArray();

        private static IEnumerable<T> Descend<T>(Transform t) where T : Component =>
            t.gameObject.components.OfType<T>().Concat(t.children.SelectMany(c => Descend<T>(c)));

        /// <summary>A copy for a cloned GameObject: the same field values, a new owner.</summary>
        internal Component Copy()
        {
            var copy = (Component)MemberwiseClone();
            if (copy is MonoBehaviour behaviour) behaviour.started = false;
            return copy;
        }

        internal override void DestroyNow()
        {
            gameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        internal Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        /// <summary>Setting it keeps the world position, rotation and scale, as Unity's setter does.</summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                var (p, r, s) = (position, rotation, lossyScale);
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
                position = p;
                rotation = r;
                localScale = _parent == null ? s : Vector3.Divide(s, _parent.lossyScale);
            }
        }

        internal Vector3 TransformPoint(Vector3 local)
        {
            var inParent = localPosition + localRotation * Vector3.Scale(localScale, local);
            return _parent == null ? inParent : _parent.TransformPoint(inParent);
        }

        internal Vector3 InverseTransformPoint(Vector3 world)
        {
            var inParent = _parent == null ? world : _parent.InverseTransformPoint(world);
            return Vector3.Divide(Quaternion.Inverse(localRotation) * (inParent - localPosition), localScale);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool started;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            coroutine.Step();
            return coroutine;
        }

        /// <summary>Calls the message method of this name, private ones too, if the script has it.</summary>
        internal object Call(string message)
        {
            var key = (GetType(), message);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
