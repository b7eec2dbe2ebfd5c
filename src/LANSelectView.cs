using UnityEngine.UI;

/// <summary>
/// The LAN dialog ("Canvas/LAN Select") where the host picks the side to play; OK reads the choice
/// back from playerTypeSelected.
/// </summary>
public class LANSelectView : AbstractView {
	/// <summary>
	/// Scenario.SCENARIO_ATTACKER or SCENARIO_DEFENDER.
	/// </summary>
	public string playerTypeSelected;
	public Text sideText;

	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}

	/// <summary>
	/// Opens the dialog with the attacker chosen.
	/// </summary>
	public void EnableLANSelectMenu() {
		gameObject.SetActive(true);
		Select(Scenario.SCENARIO_ATTACKER);
	}

	public void Select(string playerType) {
		playerTypeSelected = playerType;
		sideText.text = "Side " + (playerType == Scenario.SCENARIO_ATTACKER ? "Attacker" : "Defender");
	}
}
