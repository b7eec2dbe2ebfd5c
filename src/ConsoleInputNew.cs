using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The typed-command field: a line ended with Enter runs as the action of the player at the screen,
/// the same way a button does.
/// </summary>
public class ConsoleInputNew : MonoBehaviour, InputInterface {
	public InputField inputField;

	InputManager iM;

	void Awake() {
		inputField = GetComponent<InputField>();
		inputField.onEndEdit.AddListener(Submit);
	}

	public void SetInputManager(InputManager iM_) {
		iM = iM_;
	}

	public void OnPointerEnter(string item) {
	}

	public void OnPointerExit(string item) {
	}

	private void Submit(string line) {
		if (line.Trim() != string.Empty) {
			inputField.text = string.Empty;
			iM.ExecuteCommand(new Command(iM.ww2t.guiActor, line));
		}
	}

	public void Deactivate() {
		inputField.DeactivateInputField();
		if (EventSystem.current.currentSelectedGameObject == inputField.gameObject) {
			EventSystem.current.SetSelectedGameObject(null);
		}
	}
}
