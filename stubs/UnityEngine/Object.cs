// Engine stand-in (not Unity): objects, components and behaviours with Unity's lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type type) { m_Type0 = type; }
    }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ImageEffectOpaque : Attribute { }

    public class Object
    {
        string objectName = "";
        internal bool destroyed;
        public HideFlags hideFlags;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) && !Alive(b)) return true;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && !Alive(this); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// Destroys at the end of the frame (at once between frames).
        public static void Destroy(Object obj)
        {
            if (!Alive(obj)) return;
            if (Engine.inFrame) Engine.destroyQueue.Add(obj);
            else DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!Alive(obj)) return;
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null)
            {
                foreach (Transform child in go.transform.Children()) DestroyImmediate(child.gameObject);
                foreach (Component comp in go.components.ToArray()) if (!(comp is Transform)) DestroyImmediate(comp);
                if (go.transform.parent) go.transform.parent.children.Remove(go.transform);
                go.transform.destroyed = true;
                Engine.objects.Remove(go);
            }
            else if (c != null)
            {
                // Unlike Unity, which refuses with an error to destroy a Transform component, this
                // stub removes a Transform passed here from its object like any other component.
                Behaviour b = c as Behaviour;
                if (b is MonoBehaviour && b.enabled && c.gameObject.activeInHierarchy && b.awoken) Engine.Send((MonoBehaviour)b, "OnDisable");
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) { mb.StopAllCoroutines(); if (mb.awoken) Engine.Send(mb, "OnDestroy"); }
                c.gameObject.components.Remove(c);
                Engine.components.Remove(c);
            }
            obj.destroyed = true;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Component comp = original as Component;
            GameObject source = comp != null ? comp.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = source.CloneHierarchy(map);
            foreach (Object o in map.Values)
            {
                Component c = o as Component;
                if (c == null) continue;
                foreach (FieldInfo f in Engine.AllFields(c.GetType()))
                {
                    Object v = f.GetValue(c) as Object;
                    Object mapped;
                    if (v != null && map.TryGetValue(v, out mapped)) f.SetValue(c, mapped);
                }
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.name = source.name + "(Clone)";
            Engine.Activate(clone);
            return comp != null ? map[comp] : clone;
        }

        public static Object Instantiate(Object original)
        {
            Transform t = original is Component ? ((Component)original).transform : ((GameObject)original).transform;
            return Instantiate(original, t.position, t.rotation);
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        /// Every live object of the type on an active object; the array's type is type[].
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (Component c in Engine.components.ToArray())
                if (type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) found.Add(c);
            if (type.IsAssignableFrom(typeof(GameObject)))
                foreach (GameObject g in Engine.objects) if (g.activeInHierarchy) found.Add(g);
            Array a = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
            return (Object[])a;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }

        public Camera camera { get { return go.camera; } }
        public Animation animation { get { return go.animation; } }
        public AudioSource audio { get { return go.audio; } }
        public Light light { get { return go.light; } }
        public Renderer renderer { get { return go.renderer; } }
        public Rigidbody rigidbody { get { return go.rigidbody; } }
        public Collider collider { get { return go.collider; } }
        public ParticleEmitter particleEmitter { get { return go.GetComponent<ParticleEmitter>(); } }

        internal virtual void CopyFrom(Component other) { }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour && awoken && !destroyed && go.activeInHierarchy) Engine.Send((MonoBehaviour)this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, value);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
            return Engine.StartCoroutine(this, e, methodName);
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.methodName == methodName) c.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) c.Stop();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        Transform ownTransform;

        /// <summary>
        /// Any string can be set here, unlike Unity, whose tag setter throws for a tag that is not
        /// defined.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.objects.Add(this);
            ownTransform = new Transform();
            Attach(ownTransform);
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            if (register) Engine.objects.Add(this);
        }

        public Transform transform { get { return ownTransform; } }

        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get { return activeSelfFlag && !destroyed && (ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy); }
        }
        /// Unity 4's deprecated flag: reads as active in the hierarchy, sets this object alone.
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            List<Component> before = Engine.LiveBehaviours(this);
            activeSelfFlag = value;
            if (value) Engine.Activate(this);
            else Engine.Deactivated(before);
        }

        /// Sets this object and every child object.
        public void SetActiveRecursively(bool state)
        {
            List<Component> before = Engine.LiveBehaviours(this);
            SetRecursively(state);
            if (state) Engine.Activate(this);
            else Engine.Deactivated(before);
        }
        void SetRecursively(bool state)
        {
            activeSelfFlag = state;
            foreach (Transform c in ownTransform.Children()) c.gameObject.SetRecursively(state);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform) ownTransform = (Transform)c;
            components.Add(c);
            Engine.components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            Attach(c);
            // Required components are added after this one, so that two which require each other are added once.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() where T : Component
        {
            List<T> r = new List<T>();
            foreach (Component c in components) if (c is T && !c.destroyed) r.Add((T)c);
            return r.ToArray();
        }
        public T GetComponentInChildren<T>() where T : Component
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : null;
        }
        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> r = new List<T>();
            Collect(r, includeInactive);
            return r.ToArray();
        }
        void Collect<T>(List<T> r, bool includeInactive) where T : Component
        {
            if (!includeInactive && !activeInHierarchy) return;
            r.AddRange(GetComponents<T>());
            foreach (Transform c in ownTransform.Children()) c.gameObject.Collect(r, includeInactive);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        /// Calls the method on every behaviour of this object that has it; no receiver logs an error, as in Unity.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed && Engine.Send((MonoBehaviour)c, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            // Only each object's own name is compared, so a path containing '/' finds nothing
            // here, unlike Unity, which also accepts a hierarchy path.
            foreach (GameObject g in Engine.objects) if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }
        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            foreach (GameObject g in Engine.objects) if (g.tag == tag && g.activeInHierarchy) return g;
            return null;
        }

        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        internal GameObject CloneHierarchy(Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(name, true);
            clone.tag = tag;
            clone.layer = layer;
            clone.activeSelfFlag = activeSelfFlag;
            map[this] = clone;
            foreach (Component c in components)
            {
                Component copy = Engine.CloneComponent(c);
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in ownTransform.Children())
            {
                GameObject cc = child.gameObject.CloneHierarchy(map);
                cc.transform.parentTransform = clone.transform;
                clone.transform.children.Add(cc.transform);
            }
            return clone;
        }
    }
}
