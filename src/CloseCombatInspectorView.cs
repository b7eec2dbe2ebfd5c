/// <summary>
/// The close combat inspector (Canvas/Close Combat Inspector): the groups of both sides in one
/// close combat location, their attack modes and SMC assignments.
/// </summary>
public class CloseCombatInspectorView : AbstractView {
	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}

	/// <summary>
	/// Shows the close combat attack of location again after a change.
	/// </summary>
	public void RefreshCCView(Location location) {
		throw new System.NotImplementedException();
	}
}
