// Stand-in for Unity's UI (UnityEngine.UI) and its events (UnityEngine.Events): not Unity. Only the
// members the scripts, the example host and the tests call; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;

        protected override void Cloned()
        {
            onClick = new ButtonClickedEvent();
        }
    }

    /// <summary>Its text also shows in its child Text, as Unity's text component does.</summary>
    public class InputField : Behaviour
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string value = string.Empty;
        public SubmitEvent onEndEdit = new SubmitEvent();

        public string text
        {
            get { return value; }
            set
            {
                this.value = value;
                // The shown text goes to a child named exactly Text, and a missing one throws;
                // Unity's InputField writes to its assigned text component wherever it is.
                transform.Find("Text").GetComponent<Text>().text = value;
            }
        }

        protected override void Cloned()
        {
            onEndEdit = new SubmitEvent();
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
