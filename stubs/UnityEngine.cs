// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI): a plain tree of game objects and
// components, with no rendering, layout or events beyond a button's click. It holds only what the
// plug-in, the example and the tests use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        // Copies the original's game object, with its components' values and its children, under
        // parent, and returns the copy's component.
        public static T Instantiate<T>(T original, Transform parent) where T : Component
        {
            GameObject copy = original.gameObject.Copy();
            // The copy keeps the original's name and runs no Awake, whereas Unity names its clone
            // with a (Clone) suffix and wakes the clone's components.
            copy.transform.SetParent(parent, false);
            return (T)copy.components[original.gameObject.components.IndexOf(original)];
        }

        /// <summary>
        /// Removes the component and runs its OnDestroy at once, whereas Unity defers destruction
        /// to the end of the frame.
        /// </summary>
        public static void Destroy(Component component)
        {
            component.gameObject.components.Remove(component);
            component.SendMessage("OnDestroy");
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        private GameObject()
        {
        }

        // Every game object has a Transform, a RectTransform when one is asked for.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            foreach (Type type in components.Contains(typeof(RectTransform)) ? components : components.Prepend(typeof(Transform)))
            {
                AddComponent(type);
            }
        }

        public bool activeSelf { get; private set; } = true;

        public Transform transform => GetComponent<Transform>();

        public void SetActive(bool value)
        {
            // Only the flag changes, whereas Unity also runs OnEnable or OnDisable on the object's
            // behaviours.
            activeSelf = value;
        }

        // Runs the component's Awake, as the engine does when a component is added.
        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            component.SendMessage("Awake");
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        // This object and its children, depth first in sibling order.
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Walk<T>(includeInactive).ToArray();

        private IEnumerable<T> Walk<T>(bool includeInactive)
        {
            if (!includeInactive && !activeSelf)
            {
                return Enumerable.Empty<T>();
            }
            return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.Walk<T>(includeInactive)));
        }

        internal GameObject Copy()
        {
            GameObject copy = new GameObject { name = name, activeSelf = activeSelf };
            foreach (Component component in components)
            {
                copy.components.Add(component.CopyTo(copy));
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal void SendMessage(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }

        internal virtual Component CopyTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        /// <summary>
        /// worldPositionStays is ignored, whereas Unity, when it is true, adjusts the position so
        /// the object keeps its place in the world.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }

        public int GetSiblingIndex() => parent.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            parent.children.Remove(this);
            parent.children.Insert(Math.Min(index, parent.children.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(parent.children.Count);

        internal override Component CopyTo(GameObject owner)
        {
            Transform copy = (Transform)base.CopyTo(owner);
            copy.parent = null;
            copy.children = new List<Transform>();
            foreach (Transform child in children)
            {
                child.gameObject.Copy().transform.SetParent(copy, false);
            }
            return copy;
        }
    }

    // Anchors are not resolved against the parent: the rect is as large as sizeDelta.
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchoredPosition;
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public Vector2 pivot;
        public Vector2 sizeDelta;
        public Vector2 offsetMin;
        public Vector2 offsetMax;

        public Rect rect => new Rect(sizeDelta.x, sizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            sizeDelta = axis == Axis.Vertical ? new Vector2(sizeDelta.x, size) : new Vector2(size, sizeDelta.y);
        }
    }

    public record struct Rect(float width, float height);

    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => new Vector2(0f, 0f);

        public static Vector2 one => new Vector2(1f, 1f);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    }

    public record struct Color(float r, float g, float b, float a);
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color;
        public bool raycastTarget = true;
    }

    public sealed class Image : Graphic
    {
    }

    public class LayoutGroup : MonoBehaviour
    {
    }

    public sealed class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;

        // The copy keeps the original's listeners, but adding to one no longer adds to the other.
        internal override Component CopyTo(GameObject owner)
        {
            Button copy = (Button)base.CopyTo(owner);
            // Unity's clone keeps only listeners saved with the object, not ones added by
            // AddListener; this copy keeps those too.
            copy.onClick = new ButtonClickedEvent { _listeners = onClick._listeners };
            return copy;
        }

        public sealed class ButtonClickedEvent
        {
            internal Action _listeners;

            public void AddListener(Action call)
            {
                _listeners += call;
            }

            public void Invoke()
            {
                _listeners?.Invoke();
            }
        }
    }
}
