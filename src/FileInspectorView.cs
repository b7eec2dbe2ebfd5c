/// <summary>
/// The file inspector, the menu object vM.fileInspector ("Canvas/File Inspector"): it lists the
/// files of a folder to load or select one.
/// </summary>
public class FileInspectorView : AbstractView {
	/// <summary>
	/// Lists the scenarios of the folder for the scenario editor to load.
	/// </summary>
	public void EnableScenarioLoadMenu(string folder) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Lists the matches of the folder for the scenario player to load.
	/// </summary>
	public void EnableMatchLoadMenu(string folder) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Lists the scenarios of the folder to pick one for a new online match.
	/// </summary>
	public void EnableScenarioSelectMenu(string folder) {
		throw new System.NotImplementedException();
	}

	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}
}
