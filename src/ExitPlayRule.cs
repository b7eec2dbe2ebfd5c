/// <summary>
/// Closes the scenario player from the toolbar. Unlike the phase rules, it derives from
/// AbstractRule, and Test ignores the actor, passing only while ww2tmode is Scenario or
/// ScenarioPlayer. The command deactivates the close combat inspector before closing the player,
/// and otherwise logs the tooltip as an error.
/// </summary>
public class ExitPlayRule : AbstractRule {

	public ExitPlayRule() {
		priority = 160;
	}

	public override void IsInitialized() {
		base.IsInitialized();
	}

	public override bool Test_UI(string actor) {
		bool canDo_ = Test(actor);
		if (canDo_) {
			vM.Display("EnableButton", "Exit Play");
			tooltip = "Exit Play";
		} else {
			vM.Display("DisableButton", "Exit Play");
		}
		return canDo_;
	}

	public override bool Test(string actor) {
		canDo = true;
		if (ww2t.ww2tmode != WW2TMode.Scenario && ww2t.ww2tmode != WW2TMode.ScenarioPlayer) {
			tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
			canDo = false;
		}
		return canDo;
	}

	public void Command_ExitPlay(string actor) {
		if (Test(actor)) {
			vM.Log("Exiting Player...");
			vM.closeCombatInspector.SetActive(false);
			ww2t.CloseScenarioPlayer();
		} else {
			vM.Log(tooltip, Game.LOG_TYPE_ERROR);
		}
	}

	public void Command_AskCanExitGame(string actor, string item) {
		vM.Display("ShowToolBarTooltip", tooltip, item);
	}

}
