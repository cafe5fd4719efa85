// Stand-in for Unity's UI (namespace UnityEngine.UI): the members of Text, Button and Toggle that the game
// and the example use; nothing is drawn.
using System;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Button : Component
    {
        public bool interactable = true;
        public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private Action listeners;

            public void AddListener(Action call) { listeners += call; }
            public void Invoke() { if (listeners != null) listeners(); }
        }
    }

    public class Toggle : Component
    {
        private bool value;
        public readonly ToggleEvent onValueChanged = new ToggleEvent();

        // Setting a new value tells the listeners.
        public bool isOn
        {
            get { return value; }
            set
            {
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }

        public class ToggleEvent
        {
            private Action<bool> listeners;

            public void AddListener(Action<bool> call) { listeners += call; }
            public void Invoke(bool value) { if (listeners != null) listeners(value); }
        }
    }
}
