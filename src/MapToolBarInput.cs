/*
 * Maps toolbar item names and the H, V and F hotkeys to the same display requests, and forwards
 * hover events to the toolbar view. Update skips the hotkeys while the console input field is both
 * selected and focused, so typing those letters in the console does not trigger them. Each hotkey
 * passes the same item name that Clicked handles for its button.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapToolBarInput : MonoBehaviour, InputInterface {
	InputManager iM;

	MapToolBarView mV;

	#region InputInterface implementation

	public void SetInputManager(InputManager iM_) {
		this.iM = iM_;
	}

	public void SetMapToolBarView(MapToolBarView mV_) {
		this.mV = mV_;
	}


	void Update () {
		// Either condition failing lets hotkeys through; only one of H, V or F is handled per
		// frame, in that order.
		if (EventSystem.current.currentSelectedGameObject != iM.consoleInput.inputField.gameObject || !iM.consoleInput.inputField.isFocused) {
			if (Input.GetKeyDown(KeyCode.H)) {
				iM.ww2t.game.vM.Display("ShowHideCounters", "Show/Hide Counters [H]");
			} else if (Input.GetKeyDown(KeyCode.V)) {
				iM.ww2t.game.vM.Display("ShowHideVictoryConditions", "Show/Hide Objectives [V]");
			} else if (Input.GetKeyDown(KeyCode.F)) {
				iM.ww2t.game.vM.Display("WatchOpponent", "Watch opponent [F]");
			}
		}
	}

	public void Clicked (string item) {
		Command c = null;

		switch (item) {
			case "Show/Hide Counters [H]":
				iM.ww2t.game.vM.Display("ShowHideCounters", item);
				break;

			case "Show/Hide Objectives [V]":
				iM.ww2t.game.vM.Display("ShowHideVictoryConditions", item);
				break;

			case "Watch opponent [F]":
				iM.ww2t.game.vM.Display("WatchOpponent", item);
				break;

			case "Show Scenario Description":
				iM.ww2t.game.vM.CreateScenarioDescriptionDialog();
				break;
		}

		if (c != null) {
			iM.ExecuteCommand(c);
		}

		// Runs after every click, including "Show Scenario Description" and unknown items.
		iM.ww2t.game.vM.Display("HideTooltip", null);
	}

	public void OnPointerEnter(string item) {
		mV.ShowMapToolBarTooltip (item);
	}

	public void OnPointerExit(string item) {
		iM.ww2t.game.vM.Display("HideTooltip", null);
	}

	#endregion
}
