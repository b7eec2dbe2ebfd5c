using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The file inspector's input: a click on a file sends the action of the list shown
/// (LoadMap, LoadScenario, Play ...) with the file name and the list's other parameters.
/// </summary>
public class FileInspectorInput : MonoBehaviour, InputInterface {
	public static string CREATE_MATCH = "Create Match";

	InputManager iM;
	string action;
	string[] parameters;

	public void SetInputManager(InputManager iM_) {
		iM = iM_;
	}

	public void SetAction(string action_, string[] parameters_) {
		action = action_;
		parameters = parameters_;
	}

	/// <summary>
	/// In LAN play the match picked is only chosen: the LAN dialog opens to pick the side.
	/// </summary>
	public void Clicked(string file) {
		if (action == "Play" && iM.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN) {
			iM.ww2t.scenarioPlayer.matchFileNameChoice = file;
			iM.ww2t.game.vM.Display("EnableLANSelectMenu", null);
			return;
		}
		List<object> words = new List<object> { file };
		words.AddRange(parameters);
		iM.ww2t.Do(WW2T.ACTOR_ENGINE, action, words.ToArray());
	}

	/// <summary>
	/// The match list's Create Match button: opens the create-match menu in its place.
	/// </summary>
	public void CreateMatch() {
		iM.ww2t.scenarioPlayer.CreateMatch();
	}

	public void OnPointerEnter(string item) {
	}

	public void OnPointerExit(string item) {
	}
}
