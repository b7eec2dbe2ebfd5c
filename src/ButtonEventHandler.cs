using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tells a button's input when the pointer enters or leaves the button, with the button's label.
/// </summary>
public class ButtonEventHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	InputInterface input;
	string item;

	public void Initialize(InputInterface input_, string item_) {
		input = input_;
		item = item_;
	}

	public void OnPointerEnter(PointerEventData eventData) {
		input.OnPointerEnter(item);
	}

	public void OnPointerExit(PointerEventData eventData) {
		input.OnPointerExit(item);
	}
}
