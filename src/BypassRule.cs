using System.Collections.Generic;

/// <summary>
/// Bypass movement: a stack moves along a hexside of an obstacle hex instead of entering it, and
/// may then only enter the hexes next to the bypassed hexside.
/// </summary>
public class BypassRule : AbstractPhaseRule {
	public BypassRule(Phase phase_) : base(phase_) {
		priority = 140;
	}

	/// <summary>
	/// Until the bypass test is written, the button stays disabled.
	/// </summary>
	public override bool Test_UI(string actor) {
		vM.Display("DisableButton", "Bypass");
		return false;
	}

	public override bool Test(string actor) {
		throw new System.NotImplementedException();
	}

	public void Command_Bypass(string actor) {
		throw new System.NotImplementedException();
	}

	public void Command_AskCanBypass(string actor, string item) {
		ShowTooltip(actor, item);
	}

	/// <summary>
	/// The hexes a stack that bypassed in hex along the hexside in hexSideDirection, travelling in
	/// bypassDirection, may enter next (MovingStack.GetDirectionOfLastBypassedHexSide and
	/// GetDirectionOfLastBypass).
	/// </summary>
	public static List<Hex> GetEnterableHexesFromBypass(WW2T ww2t, Hex hex, int hexSideDirection, int bypassDirection) {
		throw new System.NotImplementedException();
	}
}
