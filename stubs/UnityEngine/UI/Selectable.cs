// Stand-in for Unity's UnityEngine.UI.Selectable, Button and InputField: plain state and events, no rendering or typing.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class Selectable : MonoBehaviour {
        private bool isInteractable = true;

        public bool interactable {
            get { return isInteractable; }
            set { isInteractable = value; }
        }
    }

    public class Button : Selectable, IPointerClickHandler {
        public class ButtonClickedEvent : UnityEvent {
        }

        private ButtonClickedEvent clickedEvent = new ButtonClickedEvent();

        public ButtonClickedEvent onClick {
            get { return clickedEvent; }
            set { clickedEvent = value; }
        }

        /// <summary>A click: raises onClick when the button is active, enabled and interactable (as Unity).</summary>
        public virtual void OnPointerClick(PointerEventData eventData) {
            if (enabled && gameObject.activeInHierarchy && interactable) {
                clickedEvent.Invoke();
            }
        }
    }

    public class InputField : Selectable {
        public class SubmitEvent : UnityEvent<string> {
        }


        private string textValue = string.Empty;
        private bool allowInput;
        private SubmitEvent endEditEvent = new SubmitEvent();

        public string text {
            get { return textValue; }
            set { textValue = value ?? string.Empty; }
        }

        /// <summary>True while activated and selected in the current EventSystem.</summary>
        public bool isFocused {
            get {
                EventSystem system = EventSystem.current;
                return allowInput && system != null && system.currentSelectedGameObject == gameObject;
            }
        }

        public SubmitEvent onEndEdit {
            get { return endEditEvent; }
            set { endEditEvent = value; }
        }

        /// <summary>Selects this field in the current EventSystem and focuses it.</summary>
        public void ActivateInputField() {
            if (!enabled || !gameObject.activeInHierarchy || !interactable) {
                return;
            }
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject) {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
            allowInput = true;
        }

        /// <summary>Ends editing: unfocuses and raises onEndEdit (as Unity).</summary>
        public void DeactivateInputField() {
            if (!allowInput) {
                return;
            }
            allowInput = false;
            endEditEvent.Invoke(textValue);
        }
    }
}
