// A plain stand-in for Unity's engine API, written for these scripts: objects, game objects,
// components, messages and the script attributes. Not Unity's code: it does what the scripts need.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class Object
    {
        // Every live object, in creation order.
        internal static readonly List<Object> live = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        internal bool destroyed;
        private string objectName = "";

        public Object() { live.Add(this); }

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj, float t = 0)
        {
            if (obj) pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj) obj.OnDestroyed();
        }

        internal virtual void OnDestroyed() { Forget(); }

        internal void Forget()
        {
            destroyed = true;
            live.Remove(this);
        }

        // Destroys what is due at the end of the frame.
        internal static void DestroyDue()
        {
            var due = pendingDestroys.Where(p => p.Value <= Time.time).ToList();
            pendingDestroys.RemoveAll(p => p.Value <= Time.time);
            foreach (var p in due) DestroyImmediate(p.Key);
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = live.Where(o => type.IsInstanceOfType(o) && !(o is Component && !((Component)o).gameObject.active)).ToList();
            var array = (Object[])Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) array[i] = found[i];
            return array;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject clone = source.Clone(null, map);
            // The clone is always made active, unlike Unity, where cloning an inactive object
            // gives an inactive clone.
            clone.active = true;
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            // References into the original hierarchy now point at the clone's parts.
            foreach (Object o in map.Values)
                for (Type t = o.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Only fields holding a single Object are redirected; references kept in
                        // arrays or lists still point into the original hierarchy, unlike Unity,
                        // which remaps those too.
                        Object value = f.GetValue(o) as Object;
                        if (!ReferenceEquals(value, null) && map.ContainsKey(value)) f.SetValue(o, map[value]);
                    }
            return map[original];
        }

        internal Object CloneMember()
        {
            var copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            live.Add(copy);
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return (ScriptableObject)Activator.CreateInstance(type, true);
            var instance = (ScriptableObject)RuntimeHelpers.GetUninitializedObject(type);
            instance.name = "";
            live.Add(instance);
            return instance;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool isActive = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)components[0]; } }

        // This object only, as in Unity 3.
        public bool active
        {
            get { return isActive && !destroyed; }
            // Turning an object off sends no OnDisable here, unlike Unity, which sends it to each
            // enabled script; turning it on sends OnEnable only to scripts already awoken and
            // enabled.
            set
            {
                bool wasActive = isActive;
                isActive = value;
                if (value && !wasActive)
                    foreach (Component c in components.ToArray())
                        if (c is MonoBehaviour && ((MonoBehaviour)c).awoken && ((MonoBehaviour)c).enabled) Engine.Send((MonoBehaviour)c, "OnEnable");
            }
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Serialization.FillEmpty(c);
            components.Add(c);
            // No Awake or OnEnable runs inside AddComponent here, unlike Unity, which calls them
            // on a new script of an active object before AddComponent returns; the script is only
            // added to Engine.behaviours.
            if (c is MonoBehaviour) Engine.behaviours.Add((MonoBehaviour)c);
            return c;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && c); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && c); }

        public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            Collect(type, includeInactive, found);
            return found.ToArray();
        }

        private void Collect(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !active) return;
            found.AddRange(components.Where(c => type.IsInstanceOfType(c) && c));
            foreach (Transform child in transform.children) child.gameObject.Collect(type, includeInactive, found);
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public HingeJoint hingeJoint { get { return GetComponent<HingeJoint>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        // Calls the method on every script of this object, disabled ones too.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && c) received |= Engine.Send((MonoBehaviour)c, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

        /// <summary>
        /// The options argument is never used: each level is sent with DontRequireReceiver, so no
        /// error is logged when nothing receives the message, unlike Unity with RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (Transform t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        // Finds an active object by name, or walks a path with '/' down from a root.
        public static GameObject Find(string name)
        {
            // A leading '/' leaves an empty first part that matches no root, so '/Name' finds
            // nothing here, while Unity reads it as the root named Name.
            if (name.Contains("/"))
            {
                string[] parts = name.Split('/');
                Transform t = live.OfType<Transform>().FirstOrDefault(x => x.parent == null && x.name == parts[0] && x.gameObject.active);
                for (int i = 1; t != null && i < parts.Length; i++) t = t.FindChild(parts[i]);
                return t != null && t.gameObject.active ? t.gameObject : null;
            }
            return live.OfType<GameObject>().FirstOrDefault(g => g.name == name && g.active);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return live.OfType<GameObject>().Where(g => g.tag == tag && g.active).ToArray();
        }

        internal GameObject Clone(Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name.EndsWith("(Clone)") || parent != null ? name : name + "(Clone)");
            clone.tag = tag;
            clone.layer = layer;
            clone.isActive = isActive;
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.parent = parent;
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localRotation = transform.localRotation;
            clone.transform.localScale = transform.localScale;
            foreach (Component c in components.Skip(1))
            {
                // MemberwiseClone copies every field, private unserialized ones too, and leaves
                // arrays, lists and other reference fields shared with the original, unlike Unity,
                // which copies only serialized data and gives the clone its own arrays and lists.
                var copy = (Component)c.CloneMember();
                copy.gameObject = clone;
                clone.components.Add(copy);
                if (copy is MonoBehaviour)
                {
                    ((MonoBehaviour)copy).awoken = ((MonoBehaviour)copy).started = false;
                    Engine.behaviours.Add((MonoBehaviour)copy);
                }
                map[c] = copy;
            }
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Clone(clone.transform, map);
            return clone;
        }

        internal override void OnDestroyed()
        {
            transform.parent = null;
            foreach (Transform child in transform.children.ToArray()) DestroyImmediate(child.gameObject);
            foreach (Component c in components) c.Forget();
            base.OnDestroyed();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool CompareTag(string t) { return gameObject.CompareTag(t); }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
        public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentsInChildren(type, includeInactive); }

        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
        public AudioSource audio { get { return gameObject.audio; } }
        public Light light { get { return gameObject.light; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public Collider collider { get { return gameObject.collider; } }
        public Animation animation { get { return gameObject.animation; } }
        public HingeJoint hingeJoint { get { return gameObject.hingeJoint; } }
        public GUIText guiText { get { return gameObject.guiText; } }

        public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.SendMessage(methodName, value, options);
        }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { gameObject.SendMessageUpwards(methodName, null, options); }

        internal override void OnDestroyed()
        {
            if (gameObject != null) gameObject.components.Remove(this);
            base.OnDestroyed();
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            // Disabling sends no OnDisable here, unlike Unity; enabling sends OnEnable only to a
            // script already awoken on an active object.
            set
            {
                bool was = isEnabled;
                isEnabled = value;
                var mb = this as MonoBehaviour;
                if (value && !was && mb != null && mb.awoken && gameObject.active) Engine.Send(mb, "OnEnable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(System.Collections.IEnumerator routine) { return Engine.Start(this, routine, null); }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = Engine.Find(GetType(), methodName, value);
            return Engine.Start(this, (System.Collections.IEnumerator)Engine.Invoke(this, m, value), methodName);
        }

        public void StopCoroutine(string methodName) { Engine.coroutines.RemoveAll(c => c.owner == this && c.name == methodName); }
        public void StopAllCoroutines() { Engine.coroutines.RemoveAll(c => c.owner == this); }
    }

    // Gives a new component's serialized fields the empty values a loaded scene gives them.
    internal static class Serialization
    {
        public static void FillEmpty(object target)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(target) != null) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(target, "");
                    else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && !ft.IsGenericType && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        object value = Activator.CreateInstance(ft);
                        FillEmpty(value);
                        f.SetValue(target, value);
                    }
                }
        }
    }
}
