/// <summary>
/// Lets the acting side decline a sniper check. Test adds nothing to the base phase check, and the
/// command frees the event passed to the constructor, or logs the current tooltip as an error when
/// the check fails.
/// </summary>
public class DontCheckSniperRule : AbstractPhaseRule {

	public DontCheckSniperRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
		ww2tEvent = ww2tEvent_;
		priority = 160;
	}

	public override void IsInitialized() {
		base.IsInitialized();
	}

	public override bool Test_UI(string actor) {
		bool canDo_ = Test(actor);
		if (canDo_) {
			vM.Display("EnableButton", "Skip Check");
			tooltip = "Skip Sniper Check";
		} else {
			vM.Display("DisableButton", "Skip Check");
		}
		return canDo_;
	}

	public override bool Test(string actor) {
		canDo = base.Test(actor);
		return canDo;
	}

	public void Command_DontCheckSniper(string actor) {
		if (Test(actor)) {
			ww2tEvent.Free();
		} else {
			vM.Log(tooltip, Game.LOG_TYPE_ERROR);
		}
	}

	public void Command_AskCanDontCheckSniper(string actor, string item) {
		vM.Display("ShowToolBarTooltip", tooltip, item);
	}

}
