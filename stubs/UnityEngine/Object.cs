// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, MonoBehaviour,
// ScriptableObject): instance IDs, the Unity null rules, components and their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each Object enters live under a new negative ID, which SetAssetId can swap for a stable one.
    /// A null or destroyed Object converts to false and compares equal to null. A GameObject's
    /// first component is its transform. Instantiate clones inside Engine.Build, so the copies wake
    /// only after their fields are set.
    /// </summary>
    public class Object
    {
        internal static readonly Dictionary<int, Object> live = new Dictionary<int, Object>();
        private static int lastRuntimeId;
        private static long lastSerial;

        internal readonly long serial = ++lastSerial;
        internal int instanceID;
        internal bool destroyed;

        public string name { get; set; }

        public Object()
        {
            instanceID = --lastRuntimeId;
            live[instanceID] = this;
        }

        public int GetInstanceID()
        {
            return instanceID;
        }

        /// <summary>
        /// Gives an asset the ID that it has on every run.
        /// </summary>
        internal void SetAssetId(int id)
        {
            live.Remove(instanceID);
            instanceID = id;
            live[id] = this;
        }

        internal static IEnumerable<T> Live<T>()
        {
            return live.Values.OfType<T>().OrderBy(o => ((Object)(object)o).serial);
        }

        public static implicit operator bool(Object obj)
        {
            return !(obj is null) && !obj.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a;
            bool bNull = !b;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && !this;
        }

        public override int GetHashCode()
        {
            return instanceID;
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        /// <summary>
        /// The live objects of T in the loaded scenes, not assets.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Live<T>().Where(o => o && (o is Component c ? c.gameObject.inScene : !(o is GameObject go) || go.inScene)).ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Copies a GameObject with its children and components, field values copied.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject copy = null;
            // Anything but a GameObject makes this cast throw, unlike Unity, which also clones a
            // component or ScriptableObject.
            Engine.Build(() => copy = Clone((GameObject)(Object)original, null));
            copy.name = original.name + "(Clone)";
            return (T)(Object)copy;
        }

        private static GameObject Clone(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name);
            copy.transform.SetParent(parent, false);
            foreach (Component component in original.components)
            {
                Component target = component is Transform ? copy.transform : copy.AddComponent(component.GetType());
                foreach (FieldInfo field in Serialization.Fields(component.GetType(), typeof(Component)))
                    field.SetValue(target, field.GetValue(component));
            }
            foreach (Transform child in original.transform.children)
                Clone(child.gameObject, copy.transform);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        internal bool isAsset;

        public GameObject(string name)
        {
            this.name = name;
            // A RectTransform, unlike Unity, where a new GameObject gets a plain Transform.
            AddComponent(typeof(RectTransform));
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        /// <summary>
        /// False for a prefab (an asset) and everything under it.
        /// </summary>
        internal bool inScene
        {
            get { return !transform.root.gameObject.isAsset; }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds the [RequireComponent] types first, then runs Awake and OnEnable at once (or when the
        /// scene being built is complete).
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(required.m_Type0.IsInstanceOfType))
                    AddComponent(required.m_Type0);
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            Serialization.FillDefaults(component);
            Engine.Added(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>(components.OfType<T>());
            foreach (Transform child in transform.children)
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        /// <summary>
        /// The first GameObject in the loaded scenes with this name.
        /// </summary>
        public static GameObject Find(string name)
        {
            return FindObjectsOfType<GameObject>().FirstOrDefault(go => go.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Runs the body at once up to its first yield.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = Create(type);
            // Only OnEnable runs, unlike Unity, which calls Awake first.
            Engine.Call(instance, "OnEnable");
            return instance;
        }

        /// <summary>
        /// An instance whose OnEnable has not run yet: asset loading fills its fields first.
        /// </summary>
        internal static ScriptableObject Create(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type);
            Serialization.FillDefaults(instance);
            return instance;
        }
    }
}
