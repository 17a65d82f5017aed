// Stand-in for the Unity engine (UnityEngine): Object (with Unity's null), GameObject, Component,
// Behaviour, Transform, RectTransform and the script attributes. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }

    /// <summary>AddComponent adds the listed components first when the object lacks them.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] m_Types;

        public RequireComponent(Type requiredComponent) => m_Types = new[] { requiredComponent };

        public RequireComponent(Type requiredComponent, Type requiredComponent2) => m_Types = new[] { requiredComponent, requiredComponent2 };

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
            => m_Types = new[] { requiredComponent, requiredComponent2, requiredComponent3 };
    }

    /// <summary>Base of all the engine holds. A destroyed object equals null with == and is false as a bool.</summary>
    public class Object
    {
        static int s_NextId;
        int m_InstanceId = ++s_NextId;
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name
        {
            get => m_Name;
            set => m_Name = value;
        }

        public int GetInstanceID() => m_InstanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => m_InstanceId;
        public override bool Equals(object other) => (other == null || other is Object) && this == other as Object;
        internal static bool IsAlive(Object o) => o is not null && !o.m_Destroyed;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => IsAlive(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = IsAlive(a), aliveB = IsAlive(b);
            return aliveA && aliveB ? ReferenceEquals(a, b) : aliveA == aliveB;
        }

        /// <summary>Destroys the object at the end of the current frame (of the next Tick outside one).</summary>
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsAlive(obj))
                EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsAlive(obj))
                obj.DestroyNow();
        }

        internal virtual void DestroyNow() => m_Destroyed = true;

        /// <summary>The first match on an object active in the hierarchy, in creation order.</summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Live())
                if (type.IsInstanceOfType(o))
                    return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in Live())
                if (o is T t)
                    found.Add(t);
            return found.ToArray();
        }

        /// <summary>The objects active in the hierarchy and their components, in creation order.</summary>
        static IEnumerable<Object> Live()
        {
            foreach (GameObject go in EngineLoop.s_Objects)
            {
                if (!go.activeInHierarchy)
                    continue;
                yield return go;
                foreach (Component c in go.m_Components)
                    yield return c;
            }
        }

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Cloner.Clone(original, null, true, position, rotation);

        /// <summary>A copy of an asset (anything but a GameObject or Component).</summary>
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceId = ++s_NextId;
            copy.m_Name = m_Name + "(Clone)";
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        readonly Transform m_Transform;

        /// <summary>
        /// Any string is kept here; Unity throws when a tag that is not defined in the project's
        /// tag list is set.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// No range check is made in this stub; Unity logs an error when a layer outside 0 to 31 is
        /// set.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object", false)
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        /// <summary>With RectTransform among the types, the object's transform is a RectTransform.</summary>
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t))
                    AddComponent(t);
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            m_Transform = rectTransform ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineLoop.s_Objects.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        public bool activeSelf => m_ActiveSelf;
        public bool CompareTag(string tag) => this.tag == tag;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t is not null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf)
                        return false;
                return !m_Destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value)
                return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy)
                EngineLoop.ActivationChanged(this, !was);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t)
                    return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in m_Components)
                if (c is T t)
                    found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>This object and its descendants, depth first; inactive ones only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(m_Transform, includeInactive, found);
            return found.ToArray();
        }

        static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.m_GameObject.activeInHierarchy)
                return;
            found.AddRange(t.m_GameObject.GetComponents<T>());
            foreach (Transform child in t.m_Children)
                CollectInChildren(child, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects on the way up are searched too in this stub; Unity's
            // GetComponentInParent without includeInactive skips components on inactive objects.
            for (Transform t = m_Transform; t is not null; t = t.m_Parent)
            {
                T found = t.m_GameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>On an object active in the hierarchy the new script's Awake and OnEnable run at once.</summary>
        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed || typeof(Transform).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent failed: cannot add " + componentType.Name + " to " + name);
                return null;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type required in rc.m_Types)
                    if (required != null && GetComponent(required) == null)
                        AddComponent(required);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (activeInHierarchy)
                c.OnGameObjectActivated();
            return c;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour b)
                EngineLoop.s_Behaviours.Add(b);
        }

        /// <summary>The first object with this name that is active in the hierarchy.</summary>
        public static GameObject Find(string name)
        {
            // Names are compared whole in this stub; Unity reads a name containing '/' as a path
            // through the hierarchy.
            foreach (GameObject go in EngineLoop.s_Objects)
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => EngineLoop.SendMessage(this, methodName, value, options);

        public void SendMessage(string methodName, SendMessageOptions options) => EngineLoop.SendMessage(this, methodName, null, options);

        /// <summary>OnDisable, then OnDestroy, for this object and its children; then it leaves its parent.</summary>
        internal override void DestroyNow()
        {
            if (m_Destroyed)
                return;
            List<GameObject> all = new List<GameObject>();
            CollectSubtree(this, all);
            if (activeInHierarchy)
            {
                m_ActiveSelf = false;
                EngineLoop.ActivationChanged(this, false);
            }
            foreach (GameObject go in all)
                foreach (Component c in go.m_Components.ToArray())
                    c.OnDestroying();
            m_Transform.m_Parent?.m_Children.Remove(m_Transform);
            m_Transform.m_Parent = null;
            foreach (GameObject go in all)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components)
                    c.m_Destroyed = true;
            }
        }

        static void CollectSubtree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                CollectSubtree(child.m_GameObject, all);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;

        public string tag
        {
            get => m_GameObject.tag;
            set => m_GameObject.tag = value;
        }

        public override string name
        {
            get => m_GameObject is null ? base.name : m_GameObject.name;
            set => m_GameObject.name = value;
        }

        public bool CompareTag(string tag) => m_GameObject.tag == tag;
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => EngineLoop.SendMessage(m_GameObject, methodName, value, options);

        public void SendMessage(string methodName, SendMessageOptions options) => EngineLoop.SendMessage(m_GameObject, methodName, null, options);

        /// <summary>Engine hook: the object became active in the hierarchy (or this was added to an active one).</summary>
        internal virtual void OnGameObjectActivated()
        {
        }

        /// <summary>Engine hook: the object stopped being active in the hierarchy (or this is being destroyed).</summary>
        internal virtual void OnGameObjectDeactivated()
        {
        }

        /// <summary>Engine hook: this is about to be destroyed.</summary>
        internal virtual void OnDestroying()
        {
        }

        /// <summary>
        /// Nothing checks RequireComponent here; Unity logs an error and keeps a component that
        /// another component on the same object requires.
        /// </summary>
        internal override void DestroyNow()
        {
            if (this is Transform)
            {
                Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
                return;
            }
            if (m_GameObject.activeInHierarchy)
                OnGameObjectDeactivated();
            OnDestroying();
            m_GameObject.m_Components.Remove(this);
            m_Destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        bool m_Enabled = true;

        public bool isActiveAndEnabled => m_Enabled && m_GameObject is not null && m_GameObject.activeInHierarchy;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                OnEnabledChanged();
            }
        }

        internal virtual void OnEnabledChanged()
        {
        }
    }

    /// <summary>Placement, local and in the world (the parent's composed with the local), and the hierarchy.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 lossyScale => m_Parent is null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        /// <summary>Enumerates a snapshot of the children, so they may be moved meanwhile.</summary>
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        public Vector3 position
        {
            get => m_Parent is null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent is null ? localRotation : m_Parent.rotation * localRotation;
            set => localRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Transform parent
        {
            get => m_Parent;
            // Unity logs a warning when this setter is used on a RectTransform, suggesting
            // SetParent with worldPositionStays false; this stub gives none.
            set => SetParent(value, true);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>
        /// Moves this under p (null: a scene root); worldPositionStays keeps the world position,
        /// rotation and scale. The scripts hear of a change of activity.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == null)
                p = null;
            if (ReferenceEquals(p, m_Parent))
                return;
            for (Transform t = p; t is not null; t = t.m_Parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("SetParent: " + name + " cannot become a child of itself or of its own child.");
                    return;
                }
            }
            bool was = m_GameObject.activeInHierarchy;
            Vector3 worldPos = position, worldScale = lossyScale;
            Quaternion worldRot = rotation;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 s = p is null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(worldScale.x, s.x), Div(worldScale.y, s.y), Div(worldScale.z, s.z));
            }
            if (was != m_GameObject.activeInHierarchy)
                EngineLoop.ActivationChanged(m_GameObject, !was);
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        /// <summary>A direct child by name, or a path of names ("a/b"); inactive children count.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                current = current.m_Children.Find(c => c.name == part);
                if (current is null)
                    return null;
            }
            return current;
        }
    }

    /// <summary>A UI transform: a size, and a rect centred on its pivot.</summary>
    public sealed class RectTransform : Transform
    {
        internal RectTransform()
        {
        }

        [field: SerializeField] public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>
        /// Unity derives rect from the anchors, the pivot and the parent's size; here it is always
        /// sizeDelta centred on the origin, which matches Unity only for a centre pivot with
        /// anchors that meet at one point.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y);
    }
}
