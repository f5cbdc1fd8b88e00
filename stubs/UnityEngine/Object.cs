// Part of the plain Unity stand-in: Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject, Transform and RectTransform. The lifecycle and the frame loop live in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Object identity and the scene tree. Every Object gets a negative, decreasing id, and ==
    /// treats a destroyed Object as null. A GameObject holds its components with its Transform
    /// always first. Transforms link parents to children, and root objects sit in Host.s_Roots,
    /// which the lookups walk. Activating, enabling, re-parenting and adding components all hand
    /// off to Host so it can update lifecycle state.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Object
    {
        static int s_NextId;
        [NonSerialized] readonly int m_Id = --s_NextId;
        [NonSerialized] internal string m_Name = "";
        [NonSerialized] internal bool m_Dying, m_Destroyed;

        /// <summary>A component shares its GameObject's name.</summary>
        public string name
        {
            get { return this is Component c ? c.m_GameObject.m_Name : m_Name; }
            set { if (this is Component c) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        public int GetInstanceID() => m_Id;
        public override int GetHashCode() => m_Id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => o is null || o.m_Destroyed;

        // Unity's fake null: a destroyed object equals null and is false.
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);

        public static Object Instantiate(Object original) => Serialization.Clone(original, null);
        public static Object Instantiate(Object original, Transform parent) => Serialization.Clone(original, parent);
        public static T Instantiate<T>(T original) where T : Object => (T)Serialization.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Serialization.Clone(original, parent);

        /// <summary>At the end of the frame. A component goes alone; a GameObject takes its hierarchy.</summary>
        public static void Destroy(Object obj) => Host.QueueDestroy(obj);
        public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component c ? c.m_GameObject : target as GameObject;
            if (go is null)
                return;
            if (go.transform.m_Parent is null)
                go.m_KeepOnLoad = true;
            else
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
        }

        /// <summary>Components on objects active in hierarchy.</summary>
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        /// <summary>
        /// Only components are collected here, so T of GameObject or ScriptableObject gives an
        /// empty array, while Unity also returns active GameObjects and loaded ScriptableObject
        /// instances.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object => Host.s_Roots.ToArray().SelectMany(r => r.GetComponentsInChildren<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_Active = true, m_KeepOnLoad;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            Host.s_Roots.Add(this);
            foreach (var type in components)
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
        }

        /// <summary>A bare object, registered nowhere (Instantiate builds its copies with it).</summary>
        internal GameObject(string name, bool rect)
        {
            m_Name = name;
            var t = rect ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
        }

        public Transform transform => (Transform)m_Components[0];
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && !m_Dying && (transform.m_Parent is null || transform.m_Parent.m_GameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_Active == value || m_Destroyed)
                return;
            m_Active = value;
            Host.RefreshTree(transform);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
                return componentType.IsInstanceOfType(transform) ? transform : null;
            // Only m_Type0 is added here, while Unity also adds the second and third types a
            // RequireComponent names.
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null)
                    AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour b)
                Host.Refresh(b);
            return c;
        }

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => m_Components.Find(type.IsInstanceOfType);
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>This object first, then its descendants in sibling order.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.m_GameObject.activeInHierarchy)
                return;
            list.AddRange(t.m_GameObject.m_Components.OfType<T>());
            foreach (var child in t.m_Children)
                Collect(child, includeInactive, list);
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

        /// <summary>Calls the method of that name (any visibility) on every MonoBehaviour of the object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            // No activeness check is made, so the message also reaches objects deactivated with
            // SetActive, which Unity does not send to.
            bool received = false;
            foreach (var c in m_Components.ToArray())
            {
                for (var t = c.GetType(); c is MonoBehaviour && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var m = Array.Find(t.GetMethods(Host.Declared), x => x.Name == methodName && Accepts(x.GetParameters(), value));
                    if (m == null)
                        continue;
                    Host.Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
                    received = true;
                    break;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        static bool Accepts(System.Reflection.ParameterInfo[] ps, object value) =>
            ps.Length == 0 || ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value));
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
        public void SendMessage(string methodName, SendMessageOptions options) => m_GameObject.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_GameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (this is MonoBehaviour b)
                    Host.Refresh(b);
            }
        }

        /// <summary>True from just before OnEnable to just before OnDisable.</summary>
        public bool isActiveAndEnabled => this is MonoBehaviour b ? b.m_Live : m_Enabled && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken, m_Started, m_Live;

        /// <summary>Runs the routine at once up to its first yield; refused on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Host.StopCoroutines(this, routine);
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this)
                routine.m_Done = true;
        }
        public void StopAllCoroutines() => Host.StopCoroutines(this, null);

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var o = (T)Activator.CreateInstance(typeof(T), true);
            Host.Call(o, "Awake");
            Host.Call(o, "OnEnable");
            return o;
        }
    }

    /// <summary>World position and scale combine the parents'; rotation (local Euler angles) moves
    /// nothing.</summary>
    public class Transform : Component
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
        [SerializeField] Vector3 m_LocalEuler;

        public Transform parent { get => m_Parent; set => SetParent(value); }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent))
                return;
            for (var t = p; !(t is null); t = t.m_Parent)
                if (ReferenceEquals(t, this))
                    return;
            Vector3 pos = position, scale = lossyScale;
            Host.Detach(this);
            m_Parent = p;
            if (p is null)
                Host.s_Roots.Add(m_GameObject);
            else
            {
                p.m_Children.Add(this);
                m_GameObject.m_KeepOnLoad = false;
            }
            if (worldPositionStays)
            {
                position = pos;
                localScale = p is null ? scale : Vector3.Divide(scale, p.lossyScale);
            }
            Host.RefreshTree(this);
        }

        /// <summary>A direct child by name, or a path of names a/b/c; inactive ones too.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.m_Children.Find(c => c.m_GameObject.m_Name == part);
                if (t is null)
                    return null;
            }
            return t;
        }

        [field: SerializeField] public Vector3 localPosition { get; set; }
        [field: SerializeField] public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 lossyScale => m_Parent is null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);

        public Vector3 position
        {
            get => m_Parent is null ? localPosition : m_Parent.position + Vector3.Scale(m_Parent.lossyScale, localPosition);
            set => localPosition = m_Parent is null ? value : Vector3.Divide(value - m_Parent.position, m_Parent.lossyScale);
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalEuler;
            set => m_LocalEuler = new Vector3(Angle(value.x), Angle(value.y), Angle(value.z));
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => localEulerAngles = m_LocalEuler + new Vector3(xAngle, yAngle, zAngle);

        static float Angle(float a) => (a % 360f + 360f) % 360f;
    }

    /// <summary>Pivot and anchors at the centre: rect is sizeDelta (100x30 by default) around the
    /// origin, anchoredPosition is localPosition's x and y.</summary>
    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// Unity gives a new RectTransform a 100x100 size.
        /// </summary>
        [field: SerializeField] public Vector2 sizeDelta { get; set; } = new Vector2(100, 30);
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
        public Vector2 offsetMin { get => anchoredPosition - sizeDelta / 2; set => SetOffsets(value, offsetMax); }
        public Vector2 offsetMax { get => anchoredPosition + sizeDelta / 2; set => SetOffsets(offsetMin, value); }

        void SetOffsets(Vector2 min, Vector2 max)
        {
            sizeDelta = max - min;
            anchoredPosition = (min + max) / 2;
        }
    }
}
