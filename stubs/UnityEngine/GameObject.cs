// Stand-in for the Unity engine: a scene object with its transform and components.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool kept;

        public Transform transform { get; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T());
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        public static GameObject Find(string name)
        {
            // Checks only the object's own flag; Unity's Find also skips objects under an inactive
            // parent.
            return Engine.Objects.FirstOrDefault(o => o.active && o.name == name);
        }

        // A live copy: the same children by name, each component anew with its public fields copied.
        internal GameObject Clone(Transform parent)
        {
            var copy = new GameObject(parent == null ? name + "(Clone)" : name);
            copy.active = active;
            copy.transform.parent = parent;
            copy.transform.position = transform.position;
            copy.transform.localScale = transform.localScale;
            foreach (var component in components.Where(c => !(c is Transform)))
            {
                var type = component.GetType();
                var added = copy.Add((Component)Activator.CreateInstance(type));
                // Only public fields are copied, and references stay unchanged; Unity also copies
                // serialized private fields and points references inside the copied hierarchy at
                // the copies.
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    field.SetValue(added, field.GetValue(component));
            }
            foreach (var child in transform.children)
                child.gameObject.Clone(copy.transform);
            return copy;
        }

        private Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }
}
