// Stand-in for the Unity engine (Unity is not on this machine): scene objects, components and
// their copies, found and destroyed as Unity does it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; } = "";

        internal virtual bool IsGone => destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aGone = a is null || a.IsGone, bGone = b is null || b.IsGone;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = GameObject.Copy(original, copies);
            copy.name = original.name + "(Clone)";
            foreach (var pair in copies)
                if (pair.Key is Component source) CopyFields(source, (Component)pair.Value, copies);
            copy.transform.SetParent(parent);
            if (copy.activeInHierarchy) Host.Toggle(copy, true);
            return copy;
        }

        // Copies the serialized fields (public or SerializeField); references into the copied tree
        // point at the copies.
        static void CopyFields(Component source, Component copy, Dictionary<Object, Object> copies)
        {
            for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                    {
                        object value = field.GetValue(source);
                        // A list, array or other non-Object value ends up shared between source
                        // and copy, whereas Unity's serialization gives the clone its own copy.
                        field.SetValue(copy, value is Object o && copies.TryGetValue(o, out Object inside) ? inside : value);
                    }
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) => Host.doomed.Add((GameObject)obj);

        public static T FindObjectOfType<T>() where T : Object =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
                if (!components.Any(required.type.IsInstanceOfType)) AddComponent(required.type);
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy && component is MonoBehaviour behaviour) Host.Wake(behaviour);
            return component;
        }

        // Awake, OnEnable and OnDisable run at once, inside this call.
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Host.Toggle(this, !was);
        }

        // Calls the public method on every script of this object, converting a typed string argument;
        // returns what the method returns.
        public object SendMessage(string methodName, object value = null)
        {
            object result = null;
            bool received = false;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                // Only public methods are found here, while Unity's SendMessage also reaches
                // non-public ones. Unity's returns nothing and passes the argument unconverted.
                MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
                if (method == null) continue;
                received = true;
                ParameterInfo[] parameters = method.GetParameters();
                object argument = value is string text && parameters.Length > 0 && parameters[0].ParameterType != typeof(string)
                    ? Convert.ChangeType(text, parameters[0].ParameterType, CultureInfo.InvariantCulture) : value;
                result = method.Invoke(method.IsStatic ? null : behaviour, parameters.Length == 0 ? null : new[] { argument }) ?? result;
            }
            if (!received) Debug.Log("SendMessage " + methodName + " has no receiver on " + name + "!");
            return result;
        }

        // Finds an active object by name.
        public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        internal static GameObject Copy(GameObject source, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name) { activeSelf = source.activeSelf };
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.components.Skip(1))
            {
                var added = (Component)Activator.CreateInstance(component.GetType());
                added.gameObject = copy;
                copy.components.Add(added);
                copies[component] = added;
            }
            foreach (Transform child in source.transform.children) Copy(child.gameObject, copies).transform.SetParent(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool IsGone => gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localEulerAngles;

        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Only direct children are compared by name, so a path such as "a/b" finds nothing.
        /// Unity's Transform.Find walks such paths.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            localEulerAngles = new Vector3(localEulerAngles.x + xAngle, localEulerAngles.y + yAngle, localEulerAngles.z + zAngle);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: changing it sends no OnEnable or OnDisable, unlike Unity's enabled
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }
}
