// no phase
public class SwitchPlayerRule : AbstractRule
{

    public SwitchPlayerRule()
    {
        priority = 160;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        bool everything_is_ok = Test(actor);
        if (everything_is_ok)
        {
            vM.Display("EnableButton", "Switch Player");
            tooltip = "Switch Player [TAB]";
        }
        else
        {
            vM.Display("DisableButton", "Switch Player");
        }
        return everything_is_ok;
    }

    /// <summary>
    /// Allowed only in scenario mode and only in hotseat play, the reverse of the hotseat condition
    /// in SendMessageRule.
    /// </summary>
    public override bool Test(string actor)
    {
        canDo = true;
        if (ww2t.ww2tmode != WW2TMode.Scenario)
        {
            tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
            canDo = false;
        }
        if (canDo && ww2t.scenarioPlayer.multiPlayerChoice != Scenario.MULTIPLAYER_TYPE_HOTSEAT)
        {
            tooltip = Tooltip.TOOLTIP_NOT_HOTSEAT;
            canDo = false;
        }
        return canDo;
    }

    public void Command_SwitchPlayer(string actor)
    {
        if (Test(actor))
        {
            // The GUI side flips to the other side; every step below redraws for the new viewer.
            ww2t.guiActor = ww2t.scenario.GetOtherSide(ww2t.guiActor);

            // The phase is refreshed before the scenario player's Test sets the buttons, and both
            // run before the view switch.
            ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
            ww2t.scenarioPlayer.Test(); // set all buttons according of new guiActor
            ww2t.inspection.Clear();
            vM.Display("SwitchPlayer", null); // otherwise the map is not redrawn of the old guiActor and the player can view the hidden units
            // Every counter is redrawn after the switch, from the new guiActor's side.
            foreach (Counter counter in ww2t.scenario.counters)
            {
                counter.Refresh();
            }
        }
        else
        {
            vM.Log(tooltip, Game.LOG_TYPE_ERROR);
        }
    }

    public void Command_AskCanSwitchPlayer(string actor, string item)
    {
        // Shows the stored tooltip directly, which is whatever the last Test left there.
        vM.Display("ShowToolBarTooltip", new object[] { tooltip, item });
    }

}
