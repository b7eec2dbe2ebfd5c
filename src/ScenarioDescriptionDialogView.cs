/// <summary>
/// The dialog showing the scenario's description, closed by its CLOSE button.
/// </summary>
public class ScenarioDescriptionDialogView : AbstractView {
	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}
}
