using UnityEngine.UI;

/// <summary>
/// The dialog showing the scenario's description and victory conditions, closed by its CLOSE
/// button (ScenarioDescriptionDialogInput takes the click).
/// </summary>
public class ScenarioDescriptionDialogView : AbstractView {
	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}

	/// <summary>
	/// Fills the dialog from the scenario; without one it says so.
	/// </summary>
	public void ShowScenarioDescription(Scenario scenario) {
		transform.Find("Description").GetComponent<Text>().text = scenario != null ? scenario.description : "No scenario loaded";
		transform.Find("Victory Conditions").GetComponent<Text>().text = scenario != null ? scenario.descriptionVictoryConditions : string.Empty;
		ScenarioDescriptionDialogInput input = GetComponent<ScenarioDescriptionDialogInput>();
		transform.Find("CLOSE").GetComponent<Button>().onClick.AddListener(delegate { input.Clicked("CLOSE"); });
		transform.Find("CLOSE").GetComponent<ButtonEventHandler>().Initialize(input, "CLOSE");
	}
}
