// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour):
// components on game objects, the message order, activation, Instantiate and Destroy. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        internal bool m_Destroyed;
        private string m_Name = "";
        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = Cloner.Clone(go, map);
            copy.name = go.name + "(Clone)";
            Host.Wake(copy);
            return map[original];
        }
        public static void Destroy(Object obj)
        {
            if (obj != null) Host.s_ToDestroy.Add(obj);
        }
        public static T FindObjectOfType<T>() where T : Object
        {
            // Only MonoBehaviours are searched, so an Image or a Transform is never found here,
            // and one on an inactive object is returned, while Unity searches every component type
            // and skips inactive objects.
            foreach (var b in Host.s_Behaviours) if (b is T t && !b.m_Destroyed && !b.gameObject.m_Asset) return t;
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Asset;
        public RectTransform transform { get; private set; }
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            Host.s_Roots.Add(transform);
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_Asset = asset;
            transform = new RectTransform();
            transform.m_GameObject = this;
            m_Components.Add(transform);
        }

        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !m_Asset && !m_Destroyed && m_ActiveSelf && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            var before = Host.ActiveBehaviours(this);
            m_ActiveSelf = value;
            if (m_Asset) return;
            if (value) Host.Wake(this);
            else foreach (var b in before) Host.Disable(b);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!rc.m_Type.IsAbstract && GetComponent(rc.m_Type) == null) AddComponent(rc.m_Type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb) Host.s_Behaviours.Add(mb);
            if (activeInHierarchy && c is Behaviour b) Host.Activate(b);
            return c;
        }

        public T GetComponent<T>() => transform.GetComponent<T>();
        public Component GetComponent(Type type) => transform.GetComponent(type);
        public T[] GetComponents<T>() => transform.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => transform.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => transform.SendMessage(methodName, null, options);
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public RectTransform transform => m_GameObject.transform;
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag => m_GameObject.tag;

        public Component GetComponent(Type type)
        {
            foreach (var c in m_GameObject.m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (var c in m_GameObject.m_Components) if (c is T t && !c.m_Destroyed) return t;
            return default(T);
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_GameObject.m_Components) if (c is T t && !c.m_Destroyed) list.Add(t);
            return list.ToArray();
        }
        // the object itself first, then its children depth first; inactive ones only when asked, as Unity
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transform, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.m_ActiveSelf) return;
            foreach (var c in t.gameObject.m_Components) if (c is T x && !c.m_Destroyed) list.Add(x);
            foreach (var child in t.m_Children.ToArray()) Collect(child, list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.m_Parent)
            {
                var c = t.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        // like Unity: every MonoBehaviour on the object with a method of that name, taking no parameter or one
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in m_GameObject.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                var m = Host.FindMethod(c.GetType(), methodName);
                if (m == null) continue;
                received = true;
                var ps = m.GetParameters();
                // The message goes to components of an inactive object too, which Unity skips.
                m.Invoke(c, ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!m_GameObject.activeInHierarchy || !(this is MonoBehaviour mb) || !mb.m_Awoken) return;
                if (value) Host.Call(mb, "OnEnable");
                else Host.Disable(mb, true);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_OnEnabled;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            m_Coroutines.Add(co);
            // There is no check that the object is active: Unity refuses to start a coroutine on
            // an inactive object and logs an error, while here it starts and runs its first step.
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.m_Stopped = true;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in m_Coroutines) if (co.m_Root == routine) co.m_Stopped = true;
        }
        public void StopAllCoroutines()
        {
            foreach (var co in m_Coroutines) co.m_Stopped = true;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type;
        public RequireComponent(Type type) { m_Type = type; }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
