using UnityEngine;

 /**
 * Rule operated within a pahse.
 * Rules have methods for:
 * - populating the GUI (Test_UI),
 * - determining whether their conditions are met (Test),
 * - and applying a command from the player when he/she/ it decides to use this rule (Command[...]).
 * Rules can be attached to the scenario and rightly called through the web of Rules/Events, or attached to Phases, or even to other Rules, for complex assemblies.
 * If a Rule is hidden somewhere inside this bustling architecture, it must be added, at least one time, to WW2TGame. This "puts it on the counter" and guarantees a single mother Rule.
 **/
public abstract class AbstractPhaseRule : AbstractRule, Rule {
	protected Phase phase;
	/// <summary>
	/// Event this rule may run under. Any other blocking event disables the rule.
	/// </summary>
	protected WW2TEvent ww2tEvent; // blocking event

	public AbstractPhaseRule(Phase phase_) {
		phase = phase_;
	}

	public override bool Test(string actor) {
		bool canDo = true;

		// player side test
		if (actor == ww2t.scenario.attacker && ww2t.scenario.attackerHasEndedPhase) {
			canDo = false;
			tooltip = Tooltip.TOOLTIP_PHASE_ENDED;
		} else if (actor == ww2t.scenario.defender && ww2t.scenario.defenderHasEndedPhase) {
			canDo = false;
			tooltip = Tooltip.TOOLTIP_PHASE_ENDED;
		}

		// phase test
		if (canDo && ww2t.scenarioPlayer.GetCurrentPhase () != phase) {
			tooltip = Tooltip.TOOLTIP_PHASE;
			canDo = false;
		}

		// active Scenario.player test
		if (canDo && ww2t.scenario.actor != WW2T.ACTOR_BOTH && actor != ww2t.scenario.actor) {
			canDo = false;
			tooltip = Tooltip.TOOLTIP_ACTIVE_PLAYER;
		}

		if (canDo && ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady) {
			canDo = false;
			tooltip = Tooltip.TOOLTIP_ON_HOLD_TILL_OTHER_PLAYER_JOINS;
		}

		if (canDo) {
			// Network games refuse actions while disconnected, so the two clients do not diverge.
			if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN || ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) {
				if ( ! ww2t.game.net.isConnected ) {
					canDo = false;
					tooltip = Tooltip.TOOLTIP_NETWORK_CONNECTION_LOST;
				}
			}
		}

		if (IsAnyEventBlocking()) {
			tooltip = Tooltip.TOOLTIP_EVENT_BLOCKING;
			canDo = false;
		}

		return canDo;


	}

	public virtual bool IsAnyEventBlocking() {
		// The rule's own event does not block it, so the rule can resolve that event.
		if (ww2t.scenarioPlayer.GetBlockingEvent () != null && ww2t.scenarioPlayer.GetBlockingEvent () != ww2tEvent) {
			return true;
		}
		return false;
	}

	public virtual void ShowTooltip(string actor, string item) {
		// Tooltips and error logs are shown only for rules of the current phase.
		if (ww2t.scenarioPlayer.GetCurrentPhase () == phase) {
			vM.Display ("ShowToolBarTooltip", new object[] { tooltip, item });
		}
	}

	public void Log() {
		if (phase == ww2t.scenarioPlayer.GetCurrentPhase()) {
			vM.Log(tooltip, Game.LOG_TYPE_ERROR);
		}
	}
}
