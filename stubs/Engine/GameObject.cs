// Stand-in for the Unity engine: GameObject (components, activation, tags, layers, messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private Transform ownTransform;
        internal bool isActiveSelf = true;
        private int layerIndex;
        internal bool keptOnLoad;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            Runtime.Register(this);
            if (withTransform)
            {
                Attach(new Transform());
            }
        }

        public Transform transform => ownTransform;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => isActiveSelf;
        public bool activeInHierarchy => isActiveSelf && (ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy);

        public int layer
        {
            get { return layerIndex; }
            set
            {
                if (value < 0 || value > 31)
                {
                    Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                    return;
                }
                layerIndex = value;
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public void SetActive(bool value)
        {
            if (isActiveSelf == value) return;
            bool was = activeInHierarchy;
            isActiveSelf = value;
            Runtime.ActiveChanged(this, was);
        }

        // Adds without messages; used while building the object (clone, constructor).
        internal void Attach(Component component)
        {
            component.go = this;
            if (component is Transform t)
            {
                ownTransform = t;
                components.Insert(0, t);
            }
            else
            {
                components.Add(component);
            }
            Runtime.Register(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in require.Types)
                {
                    if (GetComponent(required) == null) AddComponent(required);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            if (component is RectTransform rect)
            {
                rect.CopyPlaceFrom(ownTransform);
                components.Remove(ownTransform);
                Runtime.Unregister(ownTransform);
                ownTransform.destroyed = true;
            }
            Attach(component);
            Runtime.Added(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                if (!behaviour.destroyed) received |= Messages.Send(behaviour, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public static GameObject Find(string name)
        {
            var path = name.TrimStart('/');
            foreach (var go in Runtime.SceneOrder())
            {
                if (!go.activeInHierarchy) continue;
                var full = StandIn.Driver.PathOf(go);
                if (name.StartsWith("/") ? full == path : full == path || full.EndsWith("/" + path)) return go;
            }
            return null;
        }
    }
}
