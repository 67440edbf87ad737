// Stand-in for UnityEngine.GameObject: active state, tags, layers, components and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal bool isAsset;
        internal bool fillOnAwake;
        internal bool isBlank;
        internal Scene sceneOf;
        Transform trans;

        /// <summary>
        /// A bare field here, so any value is kept; Unity's layer property takes only 0 to 31 and
        /// logs an error for other values.
        /// </summary>
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (var type in components) AddComponent(type);
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            trans = (Transform)Host.NewComponent(this, rect ? typeof(RectTransform) : typeof(Transform));
            Host.Register(this);
        }

        public Transform transform => trans;

        public GameObject gameObject => this;

        public bool activeSelf => selfActive;

        public bool activeInHierarchy => !destroyed && selfActive && (trans.parent == null || trans.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => Host.SetActive(this, value);

        public bool CompareTag(string value) => tag == value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            // Unity swaps a plain Transform for a RectTransform here; this stub throws instead, so
            // such objects must list RectTransform among the constructor's types.
            if (componentType == typeof(RectTransform)) return trans as RectTransform ?? throw new ArgumentException(name + " has a Transform; make it with a RectTransform");
            var component = Host.NewComponent(this, componentType);
            Host.Added(component);
            return component;
        }

        internal IEnumerable<Component> Live => components.Where(c => !c.destroyed);

        public T GetComponent<T>() => Live.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => Live.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => Live.OfType<T>().ToArray();

        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(Live.OfType<T>()); }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in trans.children.ToList())
                foreach (var go in child.gameObject.SelfAndDescendants(includeInactive)) yield return go;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) =>
            SelfAndDescendants(includeInactive).SelectMany(g => g.Live.OfType<T>()).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            SelfAndDescendants(includeInactive).SelectMany(g => g.Live.OfType<T>()).ToArray();

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            SelfAndDescendants(includeInactive).SelectMany(g => g.Live).Where(type.IsInstanceOfType).ToArray();

        internal IEnumerable<GameObject> SelfAndAncestors()
        {
            for (var t = trans; t != null; t = t.parent) yield return t.gameObject;
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive) =>
            SelfAndAncestors().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.Live.OfType<T>()).FirstOrDefault();

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in Live.OfType<MonoBehaviour>().ToList())
                received |= Messages.Send(c, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
