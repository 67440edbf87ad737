// Stand-in for UnityEngine.Component and Behaviour: the owner's transform, tags and component lookups;
// a Behaviour's enabled state sends OnEnable and OnDisable through StandIn.Host.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;
        /// <summary>Serialized references the scene leaves empty on purpose: never filled with blanks.</summary>
        internal HashSet<string> emptyFields;

        public GameObject gameObject => owner;

        public Transform transform => owner?.transform;

        public override string name { get => owner != null ? owner.name : base.name; set { if (owner != null) owner.name = value; } }

        public string tag { get => owner.tag; set => owner.tag = value; }

        public bool CompareTag(string value) => owner.CompareTag(value);

        public T GetComponent<T>() => owner.GetComponent<T>();

        public void GetComponents<T>(List<T> results) => owner.GetComponents(results);

        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => owner.GetComponentsInChildren(type, includeInactive);

        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        /// <summary>Called by the host once, when the component first comes alive in an active object.</summary>
        internal virtual void OnAwakeInternal() { }

        /// <summary>Called by the host when the component is destroyed.</summary>
        internal virtual void OnDestroyInternal() { }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        internal bool live;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (value) Host.Activate(this); else Host.Deactivate(this);
            }
        }

        public bool isActiveAndEnabled => live;
    }
}
