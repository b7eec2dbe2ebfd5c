/// <summary>
/// The LAN dialog where a player picks the side to play; OK reads the choice back from
/// playerTypeSelected.
/// </summary>
public class LANSelectView : AbstractView {
	/// <summary>
	/// Scenario.SCENARIO_ATTACKER or SCENARIO_DEFENDER.
	/// </summary>
	public string playerTypeSelected;

	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}

	public void Select(string playerType) {
		playerTypeSelected = playerType;
	}
}
