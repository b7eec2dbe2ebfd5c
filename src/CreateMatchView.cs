using UnityEngine;

/// <summary>
/// The Create Match menu ("Canvas/Create Match"), opened from the match list to make a new match
/// (the CreateMatch action: match name, scenario, side).
/// </summary>
public class CreateMatchView : AbstractView {
	public void EnableCreateMatchMenu() {
		gameObject.SetActive(true);
	}

	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}
}
