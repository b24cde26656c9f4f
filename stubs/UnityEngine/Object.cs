// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Transform, Behaviour, MonoBehaviour): a plain object tree driven by the frame loop in Engine.cs.
// Not the engine: no serialization, no native side, only what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// Unity's instance IDs are unique among live objects. RuntimeHelpers.GetHashCode can give
        /// two objects the same number, so this ID, and GetHashCode built on it, may collide.
        /// </summary>
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static implicit operator bool(Object o) { return Alive(o); }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool la = Alive(a), lb = Alive(b);
            if (!la || !lb) return !la && !lb;
            return false;
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
        public override int GetHashCode() { return GetInstanceID(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        public static Object Instantiate(Object original) { return Engine.Clone(original); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Engine.Clone(original);
            Transform t = copy is GameObject g ? g.transform : copy is Component c ? c.transform : null;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (Alive(obj)) Engine.ScheduleDestroy(obj, Time.time + t); }
        public static void DestroyImmediate(Object obj) { if (Alive(obj)) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity accepts only a root GameObject here and logs a warning for any other. This
            // stub instead marks the root of whatever hierarchy it is given.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.Live())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World, Self }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool keepOnLoad;
        internal bool asset;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            asset = Engine.BuildingAsset;
            AddComponentInternal(typeof(Transform));
            Engine.Register(this);
        }

        internal GameObject(bool raw) { asset = Engine.BuildingAsset; }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.activeFlag) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeFlag) return;
            bool wasActive = activeInHierarchy;
            activeFlag = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive) Engine.ActiveChanged(this, isActive);
        }

        internal Component AddComponentInternal(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            return c;
        }

        public Component AddComponent(Type type)
        {
            Component c = AddComponentInternal(type);
            Engine.Added(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && Alive(c)); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && Alive(c)).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && Alive(c)).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            Collect(this, type, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents(type));
            foreach (Transform child in go.transform.children.ToList()) Collect(child.gameObject, type, includeInactive, found);
        }

        /// <summary>
        /// Unity's GetComponentInParent skips inactive GameObjects unless includeInactive is
        /// passed. This loop checks every ancestor whether active or not.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in components.ToList())
                if (c is MonoBehaviour && Alive(c)) received |= Engine.Call(c, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (MonoBehaviour c in GetComponentsInChildren<MonoBehaviour>()) received |= Engine.Call(c, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in Engine.Live().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    Transform t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Live().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        /// <summary>Kept for the scripts that hide it with their own member of that name.</summary>
        public ParticleSystem particleSystem { get { return owner.GetComponent<ParticleSystem>(); } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        internal bool awoken, started, enableSent;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return enabledFlag && owner.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this); }

        public void Invoke(string methodName, float time) { Engine.Schedule(this, methodName, time); }
        public void CancelInvoke() { Engine.CancelInvoke(this); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = owner.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasActive != owner.activeInHierarchy) Engine.ActiveChanged(owner, !wasActive);
        }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Transform root { get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
        public bool IsChildOf(Transform other) { for (Transform t = this; t != null; t = t.parentTransform) if (t == other) return true; return false; }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part && Alive(c));
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>Maps a local point to the world as TransformPoint does: the axes' images, then the position.</summary>
        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Vector3 p = position;
                return new Matrix4x4(TransformPoint(Vector3.right) - p, TransformPoint(Vector3.up) - p, TransformPoint(Vector3.forward) - p, new Vector4(p.x, p.y, p.z, 1f));
            }
        }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public void Translate(Vector3 translation) { position += rotation * translation; }

        public void Rotate(Vector3 eulers) { Rotate(eulers.x, eulers.y, eulers.z, Space.Self); }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(x, y, z);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    /// <summary>
    /// This attribute and the two after it drop their text. Unity's versions keep it for the editor
    /// (menuItem, tooltip, componentMenu).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
