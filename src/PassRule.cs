/// <summary>
/// Passes play to the other player by freeing the rule's event once the base phase check allows the
/// actor. Test_UI shows the result on the "Pass" button and sets the enabled tooltip.
/// </summary>
public class PassRule : AbstractPhaseRule {

	public PassRule (Phase phase_, WW2TEvent ww2tEvent_) : base (phase_) {
		this.ww2tEvent = ww2tEvent_;
		this.priority = 160;
	}

    public override void IsInitialized () {
        base.IsInitialized ();
    }

	public override bool Test_UI (string actor) {
		bool canDo = Test (actor);
		if (canDo) {
			vM.Display ("EnableButton", "Pass");		
			this.tooltip = "Pass to other Player [P]";
		} else {
			vM.Display ("DisableButton", "Pass");
		}
		return canDo;
	}

	public override bool Test (string actor) {
		this.canDo = base.Test (actor);
		return this.canDo;
	}

	public void Command_Pass (string actor) {
		if (Test (actor)) {
			this.ww2tEvent.Free ();
		} else {
			this.vM.Log (this.tooltip, Game.LOG_TYPE_ERROR);                                                                   
		}
	}

	/// <summary>
	/// Shows whatever tooltip the most recent Test or Test_UI left behind.
	/// </summary>
	public void Command_AskCanPass (string actor, string item) {
		this.vM.Display ("ShowToolBarTooltip", this.tooltip, item);
	}
    
} // end-of-class PassRule
