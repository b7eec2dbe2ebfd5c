/// <summary>
/// Lets a player pass on behalf of the scenario's current actor. Test starts from the base phase
/// check, which it overrides only when the refusal is the active-player tooltip, and then refuses
/// the scenario's own actor. Test_UI enables or disables the button, and Command_PassOtherPlayer
/// frees the held event or logs the tooltip.
/// </summary>
public class PassOtherPlayerRule : AbstractPhaseRule {

	public PassOtherPlayerRule (Phase phase_, WW2TEvent ww2tEvent_) : base (phase_) {
		this.ww2tEvent = ww2tEvent_;
		this.priority = 160;
	}

    public override void IsInitialized () {
        base.IsInitialized ();
    }

	public override bool Test_UI (string actor) {
		bool canDo = Test (actor);
		if (canDo) {
			vM.Display ("EnableButton", "Pass other Player");		
			this.tooltip = "Pass FOR other Player [P]";
		} else {
			vM.Display ("DisableButton", "Pass other Player");
		}
		return canDo;
	}

	public override bool Test (string actor) {
		this.canDo = base.Test (actor);
		// Only the active-player refusal is overridden, so any other base refusal still blocks the
		// pass.
		if (!this.canDo && this.tooltip == Tooltip.TOOLTIP_ACTIVE_PLAYER) {
			this.canDo = true;
		}
		// The scenario's own actor is refused here; that actor uses the plain pass instead.
		if (this.canDo && actor == this.ww2t.scenario.actor) {
			this.tooltip = Tooltip.TOOLTIP_PASS_IS_NOT_ACTOR;
			this.canDo = false;
		}
		return this.canDo;
	}

	public void Command_PassOtherPlayer (string actor) {
		if (Test (actor)) {
			this.ww2tEvent.Free ();
		} else {
			this.vM.Log (this.tooltip, Game.LOG_TYPE_ERROR);                                                                   
		}
	}

	public void Command_AskCanPassOtherPlayer (string actor, string item) {
		this.vM.Display ("ShowToolBarTooltip", this.tooltip, item);
	}

} // end-of-class PassOtherPlayerRule
