/*
 * Handles the scenario description dialog: a "CLOSE" click calls DestroyScenarioDescriptionDialog,
 * and other items run nothing. SetView and Reset keep no state.
 */
using UnityEngine;

public class ScenarioDescriptionDialogInput : MonoBehaviour, InputInterface {
	InputManager iM;

	#region InputInterface implementation

	public void SetInputManager (InputManager iM_) {
		this.iM = iM_;
	}

	public void OnPointerEnter(string item) {
	}

	public void OnPointerExit(string item) {
	}

	#endregion

	public void SetView(ScenarioDescriptionDialogView view_) {
	}

	public void Clicked (string item) {
		Command c = null;
		switch (item) {
			case "CLOSE":
				iM.ww2t.game.vM.DestroyScenarioDescriptionDialog ();
				break;
		}

		if (c != null) {
			iM.ExecuteCommand(c);
		}
	}

	public void Reset () {
	}
}
