/// <summary>
/// Resolves the close combat of a location once both sides have arranged their groups in the
/// close combat inspector.
/// </summary>
public class CloseCombatRule : AbstractPhaseRule {
	public CloseCombatRule(Phase phase_) : base(phase_) {
		priority = 100;
	}

	/// <summary>
	/// Until the close combat test is written, the button stays disabled.
	/// </summary>
	public override bool Test_UI(string actor) {
		vM.Display("DisableButton", "Close Combat");
		return false;
	}

	public override bool Test(string actor) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// The toolbar's Close Combat button: opens the close combat inspector on this screen.
	/// </summary>
	public void Command_CloseCombat_UI(string actor) {
		throw new System.NotImplementedException();
	}

	public void Command_CloseCombat(string actor, string locationID) {
		throw new System.NotImplementedException();
	}

	public void Command_AskCanCloseCombat(string actor, string item) {
		ShowTooltip(actor, item);
	}
}
