/*
 * Handles a LAN setup dialog. The attacker and defender methods pass the matching Scenario
 * constant to the view's Select, and "OK" copies the view's playerTypeSelected into scenarioPlayer
 * before running "StartMultiplayerLAN" on the engine actor. "Cancel" and unknown items run no
 * action.
 */
using UnityEngine;

public class LANSelectInput : MonoBehaviour, InputInterface {
	InputManager iM;

	LANSelectView lanSelectView;

	#region InputInterface implementation

	public void SetInputManager (InputManager iM_) {
		this.iM = iM_;
	}

	public void OnPointerEnter(string item) {
	}

	public void OnPointerExit(string item) {
	}

	#endregion

	public void SetLANSelectView(LANSelectView lanSelectView_) {
		this.lanSelectView = lanSelectView_;
	}

	public void Clicked (string item) {
		Command c = null;

		switch (item) {
			case "OK":
                // Start Multiplayer LAN
                iM.ww2t.scenarioPlayer.attackerOrDefenderChoice = lanSelectView.playerTypeSelected;
                // Parameters, in order: an empty string, the master-or-client choice, the match
                // file name and the text "false".
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "StartMultiplayerLAN", new object[]{string.Empty, iM.ww2t.scenarioPlayer.masterOrClientChoice, iM.ww2t.scenarioPlayer.matchFileNameChoice, "false"}, true, Net.DONT_SEND_OVER_NETWORK);

                break;

			case "Cancel":
				break;
		}

		if (c != null) {
			iM.ExecuteCommand(c);
		}
	}

	public void SelectAttacker() {
		lanSelectView.Select (Scenario.SCENARIO_ATTACKER);
	}

	public void SelectDefender() {
		lanSelectView.Select (Scenario.SCENARIO_DEFENDER);
	}
}
