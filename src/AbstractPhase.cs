using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A phase of the player turn. It owns its rules, tests whether a side may end it, shows its menu on
/// Refresh, and after each selection retests its rules so the buttons follow. Only the current phase
/// acts on the commands all phases receive.
/// </summary>
public abstract class AbstractPhase : AbstractFact, Phase {
	public static string TOOLTIP_PHASE_ALREADY_ENDED = "You have already ended this phase";
	public static string TOOLTIP_CANNOT_END_PHASE = "Only the other player can end this phase";

	protected List<Rule> rules;
	protected bool canEndPhase;
	protected string tooltipEndPhase;

	public AbstractPhase() {
		rules = new List<Rule>();
	}

	public override void Remove() {
		foreach (Rule rule in rules) {
			ww2t.Remove(rule);
		}
	}

	public abstract void StartPhase();

	public abstract void EndPhase();

	public abstract void EndPhaseCommand(string actor);

	/// <summary>
	/// Enables End Phase for a side that may end the phase now.
	/// </summary>
	public virtual void Test_UI(string actor) {
		if (TestCanEndPhase(actor)) {
			vM.Display("EnableButton", "End Phase");
			tooltipEndPhase = "End Phase";
		}
		else {
			vM.Display("DisableButton", "End Phase");
		}
	}

	public virtual bool TestCanEndPhase(string actor) {
		canEndPhase = true;
		if (ww2t.scenarioPlayer.GetCurrentPhase() != this) {
			tooltipEndPhase = Tooltip.TOOLTIP_PHASE;
			canEndPhase = false;
		}
		else if (ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady) {
			tooltipEndPhase = Tooltip.TOOLTIP_ON_HOLD_TILL_OTHER_PLAYER_JOINS;
			canEndPhase = false;
		}
		else if ((ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) && !ww2t.game.net.isConnected) {
			tooltipEndPhase = Tooltip.TOOLTIP_NETWORK_CONNECTION_LOST;
			canEndPhase = false;
		}
		else if (ww2t.scenarioPlayer.GetBlockingEvent() != null) {
			tooltipEndPhase = Tooltip.TOOLTIP_EVENT_BLOCKING;
			canEndPhase = false;
		}
		return canEndPhase;
	}

	/// <summary>
	/// The phase's menu comes from the override; while an event blocks, its menu replaces it (for
	/// the player now at the screen). This retests the buttons of the phase and of the scenario
	/// player for that player and shows whose turn it is.
	/// </summary>
	public virtual void Refresh() {
		if (ww2t.scenarioPlayer.GetBlockingEvent() != null) {
			ww2t.scenarioPlayer.GetBlockingEvent().Block();
		}
		Test_UI(ww2t.guiActor);
		ww2t.scenarioPlayer.Test();
		vM.Display("ShowActivePlayerColor", null);
	}

	public void AddRule(Rule rule) {
		rules.Add(rule);
		ww2t.Add(rule);
	}

	public void RemoveRule(Rule rule) {
		rules.Remove(rule);
		ww2t.Remove(rule);
	}

	public void Command_AskCanEndPhase(string actor, string item) {
		if (ww2t.scenarioPlayer.GetCurrentPhase() == this) {
			vM.Display("ShowToolBarTooltip", tooltipEndPhase, item);
		}
	}

	public virtual void Command_SelectCounter(string actor, string id) {
		Retest(actor);
	}

	public virtual void Command_SelectHex(string actor, string x_, string y_) {
		Retest(actor);
	}

	public virtual void Command_SelectHexAdd(string actor, string x_, string y_) {
		Retest(actor);
	}

	public virtual void Command_SelectLocation(string actor, string id_) {
		Retest(actor);
	}

	public virtual void Command_SelectPlayerCountersAdd(string actor, string x_, string y_) {
		Retest(actor);
	}

	public virtual void Command_SelectPlayerCountersNew(string actor, string x_, string y_) {
		Retest(actor);
	}

	// The other selections: the buttons follow them too.

	public void Command_SelectHexSide(string actor, string x_, string y_, string direction_) {
		Retest(actor);
	}

	public void Command_SelectHexSideAdd(string actor, string x_, string y_, string direction_) {
		Retest(actor);
	}

	public void Command_SelectHexVertex(string actor, string x_, string y_, string direction_) {
		Retest(actor);
	}

	public void Command_SelectHexVertexAdd(string actor, string x_, string y_, string direction_) {
		Retest(actor);
	}

	public void Command_SelectLocationAdd(string actor, string id_) {
		Command_SelectLocation(actor, id_);
	}

	public void Command_SelectSetupArea(string actor, string id_) {
		Retest(actor);
	}

	public void Command_DeselectAll(string actor) {
		Retest(actor);
	}

	private void Retest(string actor) {
		if (ww2t.scenarioPlayer.GetCurrentPhase() == this) {
			Test_UI(actor);
		}
	}
}
