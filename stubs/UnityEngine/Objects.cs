// Engine stand-in (not the engine): the object model. GameObjects hold components and a transform
// hierarchy; Instantiate clones a whole hierarchy with its components' fields, re-pointing
// references inside the clone; a destroyed object compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public static Object Instantiate(Object original)
        {
            GameObject source = GameObjectOf(original);
            return Instantiate(original, source.transform.position, source.transform.rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = GameObjectOf(original);
            var map = new Dictionary<Object, Object>();
            GameObject clone = source.CloneInto(null, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Value is Component) Remap((Component)pair.Value, map);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.AwakeAll(map.Values.OfType<MonoBehaviour>());
            return original is GameObject ? (Object)clone : map[original];
        }

        private static GameObject GameObjectOf(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            return original as GameObject ?? ((Component)original).gameObject;
        }

        private static void Remap(Component clone, Dictionary<Object, Object> map)
        {
            for (Type type = clone.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(clone);
                    Object target;
                    if (value is Object && map.TryGetValue((Object)value, out target))
                    {
                        field.SetValue(clone, target);
                    }
                    else if (value is Object[])
                    {
                        var array = (Array)((Array)value).Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            var item = array.GetValue(i) as Object;
                            if (item is not null && map.TryGetValue(item, out target)) array.SetValue(target, i);
                        }
                        field.SetValue(clone, array);
                    }
                }
            }
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            // The delay t is ignored, and the object is queued for destruction at once. Unity
            // waits t seconds before destroying it.
            if (obj is not null) Engine.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is never read, so a prefab template is destroyed like any
            // scene object. Unity refuses to destroy an asset unless that flag is true.
            if (obj is null || obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null) go.DestroyNow();
            else if (obj is Component) ((Component)obj).DestroyNow();
            else obj.destroyed = true;
        }

        /// <summary>
        /// The body is empty, so scene loading is not affected. Unity keeps the target alive across
        /// scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is discarded, so AddComponent never adds the required component. Unity adds it
        /// along with the component that requires it.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class HideInInspector : Attribute
    {
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class UnassignedReferenceException : Exception
    {
        public UnassignedReferenceException(string message) : base(message) { }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        internal bool isPrefab;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            AddComponentInternal(typeof(Transform));
            Engine.Register(this);
        }

        public Transform transform { get { return (Transform)_components[0]; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public bool activeSelf { get; private set; }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelf) return false;
                return true;
            }
        }

        /// <summary>Part of a live scene: not destroyed and not under a prefab template.</summary>
        internal bool IsLive
        {
            get
            {
                if (destroyed) return false;
                Transform root = transform;
                while (root.parent != null) root = root.parent;
                return !root.gameObject.isPrefab;
            }
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) Engine.AwakeAll(GetComponentsInChildren<MonoBehaviour>());
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component component = AddComponentInternal(type);
            if (component is MonoBehaviour) Engine.AwakeAll(new[] { (MonoBehaviour)component });
            return component;
        }

        private Component AddComponentInternal(Type type)
        {
            // As the engine does, a component without a parameterless constructor is still made.
            var component = type.GetConstructor(Type.EmptyTypes) != null
                ? (Component)Activator.CreateInstance(type)
                : (Component)RuntimeHelpers.GetUninitializedObject(type);
            Attach(component);
            return component;
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            _components.Add(component);
            Engine.Register(component);
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in _components)
                if (c is T && !c.destroyed) return c as T;
            return null;
        }

        public T[] GetComponents<T>() where T : class { return Components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() where T : class
        {
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return null;
        }

        internal List<T> GetComponentsInChildren<T>() where T : class
        {
            var result = _components.Where(c => !c.destroyed).OfType<T>().ToList();
            foreach (Transform child in transform) result.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return result;
        }

        internal IEnumerable<Component> Components { get { return _components.Where(c => !c.destroyed); } }

        internal void RemoveComponent(Component component) { _components.Remove(component); }

        public static GameObject Find(string name)
        {
            return Engine.GameObjects.FirstOrDefault(go => go.name == name && go.IsLive && go.activeInHierarchy);
        }

        /// <summary>Calls the method of that name on every MonoBehaviour of this object, as the engine does.</summary>
        public void SendMessage(string methodName, object value)
        {
            // When no behaviour has a matching method, nothing is called and nothing is reported.
            // Unity's default SendMessage logs an error when the message finds no receiver.
            foreach (MonoBehaviour behaviour in Components.OfType<MonoBehaviour>().ToList())
            {
                MethodInfo method = behaviour.GetType()
                    .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (value == null ? 0 : 1)
                        && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
                if (method != null) Engine.Invoke(behaviour, method, value == null ? null : new[] { value });
            }
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        internal GameObject CloneInto(Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name) { layer = layer, activeSelf = activeSelf };
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.SetParentLocal(parent);
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localRotation = transform.localRotation;
            clone.transform.localScale = transform.localScale;
            foreach (Component component in Components.Skip(1))
            {
                Component copy = component.Copy();
                clone.Attach(copy);
                map[component] = copy;
            }
            foreach (Transform child in transform) child.gameObject.CloneInto(clone.transform, map);
            return clone;
        }

        internal void DestroyNow()
        {
            foreach (Transform child in transform.Cast<Transform>().ToList()) child.gameObject.DestroyNow();
            foreach (Component component in _components) component.destroyed = true;
            transform.SetParentLocal(null);
            destroyed = true;
            Engine.Unregister(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }

        /// <summary>
        /// MemberwiseClone copies every field, private and non-serialized ones included, and
        /// reference fields stay shared with the original. Only Object[] arrays are copied again,
        /// in Remap. Unity's Instantiate copies serialized fields and gives lists and arrays their
        /// own copies.
        /// </summary>
        internal virtual Component Copy() { return (Component)MemberwiseClone(); }

        internal void DestroyNow()
        {
            destroyed = true;
            gameObject.RemoveComponent(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool disabled;

        /// <summary>
        /// Only the flag flips here. Unity also calls OnEnable or OnDisable when the enabled state
        /// changes.
        /// </summary>
        public bool enabled { get { return !disabled; } set { disabled = !value; } }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal int startFrame;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal override Component Copy()
        {
            var copy = (MonoBehaviour)base.Copy();
            copy.awoken = copy.started = false;
            return copy;
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
    }
}
