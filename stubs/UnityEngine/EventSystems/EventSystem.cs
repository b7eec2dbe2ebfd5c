// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, pointer handler interfaces, event data): selection state only, no pointer input.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems {
    public class EventSystem : MonoBehaviour {
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();
        private GameObject selected;

        /// <summary>The first enabled EventSystem (set when one gets OnEnable).</summary>
        public static EventSystem current {
            get { return enabledSystems.Count > 0 ? enabledSystems[0] : null; }
            set {
                if (value != null && enabledSystems.Remove(value)) {
                    enabledSystems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject {
            get { return selected; }
        }

        /// <summary>Selects a GameObject (or none); an InputField losing the selection is deactivated (as Unity).</summary>
        public void SetSelectedGameObject(GameObject selected) {
            GameObject previous = this.selected;
            if (previous == selected) {
                return;
            }
            this.selected = selected;
            InputField field = previous != null ? previous.GetComponent<InputField>() : null;
            if (field != null) {
                field.DeactivateInputField();
            }
        }

        /// <summary>The stand-in has no user interface under the pointer: always false.</summary>
        public bool IsPointerOverGameObject() {
            return false;
        }

        private void OnEnable() {
            enabledSystems.Add(this);
        }

        private void OnDisable() {
            enabledSystems.Remove(this);
        }
    }

    public class BaseEventData {
        private readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem) {
            this.eventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) {
        }
    }

    public interface IPointerEnterHandler {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler {
        void OnPointerClick(PointerEventData eventData);
    }
}
