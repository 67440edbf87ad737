// Stand-in for UnityEngine.UI.InputField: keeps its text and its end-of-edit event (the input script
// cannot type, so nothing ends an edit).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable, StandIn.IShown
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text { get => m_Text; set => m_Text = value ?? ""; }

        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

        string StandIn.IShown.Shown => IsInteractable() ? text : text + " (not interactable)";
    }
}
