// no phase
public class SendMessageRule : AbstractRule
{

    /// <summary>
    /// These strings match the suffixes of Command_SendMessage and Command_M.
    /// </summary>
    public static string SEND_MESSAGE = "SendMessage";
    public static string SEND_MESSAGE_M = "M";

    public SendMessageRule()
    {
        priority = 160;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        return Test(actor);
    }

    /// <summary>
    /// Messages are allowed only in scenario mode and not in hotseat play; a failure leaves its
    /// reason in tooltip.
    /// </summary>
    public override bool Test(string actor)
    {
        canDo = true;
        if (ww2t.ww2tmode != WW2TMode.Scenario)
        {
            tooltip = Tooltip.TOOLTIP_NOT_IN_SCENARIO_MODE;
            canDo = false;
        }
        if (canDo && ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT)
        {
            tooltip = Tooltip.TOOLTIP_PASS_IS_HOTSEAT;
            canDo = false;
        }
        return canDo;
    }

    /// <summary>
    /// A short alias that passes straight through to Command_SendMessage.
    /// </summary>
    public void Command_M(string actor, string message)
    {
        Command_SendMessage(actor, message);
    }

    public void Command_SendMessage(string actor, string message)
    {
        if (Test(actor))
        {
            string type = "You said: ";
            // The prefix depends on whether the sender is the local GUI actor.
            if (actor != ww2t.guiActor)
            {
                type = "Other Player said: ";
            }
            vM.Log(type + message, Game.LOG_TYPE_MESSAGE);
        }
        else
        {
            // On failure, the refusal reason is logged as an error instead of the message.
            vM.Log(tooltip, Game.LOG_TYPE_ERROR);
        }
    }

}
