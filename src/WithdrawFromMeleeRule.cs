/// <summary>
/// Lets units locked in melee withdraw from it into an adjacent location.
/// </summary>
public class WithdrawFromMeleeRule : AbstractPhaseRule {
	public WithdrawFromMeleeRule(Phase phase_) : base(phase_) {
		priority = 100;
	}

	/// <summary>
	/// Until the withdrawal test is written, the button stays disabled.
	/// </summary>
	public override bool Test_UI(string actor) {
		vM.Display("DisableButton", "Withdraw from Melee");
		return false;
	}

	public override bool Test(string actor) {
		throw new System.NotImplementedException();
	}

	public void Command_WithdrawFromMelee(string actor) {
		throw new System.NotImplementedException();
	}

	public void Command_AskCanWithdrawFromMelee(string actor, string item) {
		ShowTooltip(actor, item);
	}
}
