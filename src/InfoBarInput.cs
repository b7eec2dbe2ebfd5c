/*
 * Turns clicks and hovers on named items into ww2t.Do actions. A click on "Exit Play", "Switch
 * Player" or "End Phase" runs the matching action, and hovering one runs an "AskCan..." action
 * with the item name as its only parameter. SetInputManager must run before any handler, since
 * each one reaches ww2t through iM.
 */
using UnityEngine;

public class InfoBarInput : MonoBehaviour, InputInterface {
	InputManager iM;

	#region InputInterface implementation

	/// <summary>
	/// Passed as the fourth Do argument by the hover actions only; being static, it is shared by
	/// every instance.
	/// </summary>
	static bool DONT_LOG = false;

	public void SetInputManager (InputManager iM_) {
		this.iM = iM_;
	}

	public void SetInfoBarView (InfoBarView iV) {
	}

	public void Clicked (string item) {
		Command c = null;

		switch (item) {
			case "Exit Play":
				iM.ww2t.Do (iM.ww2t.guiActor, "ExitPlay", null, true, Net.DONT_SEND_OVER_NETWORK);
				break;

			case "Switch Player":
				// Unlike the other two items, this one goes to WW2T.ACTOR_ENGINE rather than the
				// GUI actor, with no network argument.
				iM.ww2t.Do (WW2T.ACTOR_ENGINE, "SwitchPlayer", null, false);
				break;

			case "End Phase":
				iM.ww2t.Do (iM.ww2t.guiActor, "EndPhase", null);
				break;
		}

		if (c != null) {
			iM.ExecuteCommand(c);
		}

		// Runs after every click, matched item or not.
		iM.ww2t.game.vM.Display("HideTooltip", null);
	}

	public void OnPointerEnter(string item) {
		switch (item) {
			case "Exit Play":
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanExitGame", new object[]{item}, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
				break;

			case "End Phase":
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanEndPhase", new object[]{item}, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
				break;

			case "Switch Player":
				iM.ww2t.Do (iM.ww2t.guiActor, "AskCanSwitchPlayer", new object[]{item}, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
				break;
		}
	}

	public void OnPointerExit(string item) {
		iM.ww2t.game.vM.Display("HideTooltip", null);
	}
	#endregion
}
