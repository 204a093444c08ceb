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
        /// <summary>
        /// Any string is accepted and kept as the tag here, unlike Unity, which reports an error
        /// when a tag is set that is not defined in the project's tag list.
        /// </summary>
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

        /// <summary>
        /// This stub only compares strings, so a tag that is not defined simply gives false; Unity
        /// reports an error for an undefined tag.
        /// </summary>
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

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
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

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            // This stub sends the message whether or not the object is active, unlike Unity, which
            // does not send messages to inactive objects.
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                if (!behaviour.destroyed) received |= Messages.Send(behaviour, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
