using UnityEngine;

/// <summary>
/// The Create Match menu's input: a click on a scenario or a side chooses it, OK makes the match
/// (CreateMatch NAME SCENARIO SIDE).
/// </summary>
public class CreateMatchInput : MonoBehaviour, InputInterface {
	InputManager iM;

	public void SetInputManager(InputManager iM_) {
		iM = iM_;
	}

	public void Clicked(string item) {
		CreateMatchView view = GetComponent<CreateMatchView>();
		if (item == CreateMatchView.BUTTON_OK) {
			iM.ww2t.Do(WW2T.ACTOR_ENGINE, "CreateMatch", view.matchName.text, view.scenario, view.role);
		}
		else if (item == CreateMatchView.BUTTON_ATTACKER) {
			view.Choose(view.scenario, Scenario.SCENARIO_ATTACKER);
		}
		else if (item == CreateMatchView.BUTTON_DEFENDER) {
			view.Choose(view.scenario, Scenario.SCENARIO_DEFENDER);
		}
		else {
			view.Choose(item, view.role);
		}
	}

	public void OnPointerEnter(string item) {
	}

	public void OnPointerExit(string item) {
	}
}
