/*
 * Checks and records a player's request to pull units out of melee into one neighbouring location.
 * Test runs a chain of checks on the current selection, and each failure sets canDo to false with
 * a tooltip that explains it. Test also fills withdrawingUnits and targetLocation for the command
 * to use, and Test_UI mirrors the result on the button. Command_WithdrawFromMelee reruns Test
 * before acting, then flags every withdrawing unit with its destination and shows a summary event.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets units locked in melee withdraw from it into an adjacent location free of enemy units: they
/// do not attack in the close combat, attacks on them get -2, and the survivors move out once it
/// is resolved (CloseCombatRule).
/// </summary>
public class WithdrawFromMeleeRule : AbstractPhaseRule {
	/// <summary>
	/// Refilled from the selection by every Test call, even one that fails, so it only describes a
	/// valid withdrawal right after Test returned true.
	/// </summary>
	private List<Unit> withdrawingUnits;
	/// <summary>
	/// Set only once the unit checks pass, so after a failing Test it can still hold a location
	/// from an earlier selection.
	/// </summary>
	private Location targetLocation;

	public WithdrawFromMeleeRule(Phase phase_) : base(phase_) {
		priority = 100;
	}

	public override bool Test_UI(string actor) {
		bool ok = Test(actor);
		if (ok) {
			vM.Display("EnableButton", "Withdraw from Melee");
			tooltip = "Withdraw the selected units from Melee into the selected location";
		}
		else {
			vM.Display("DisableButton", "Withdraw from Melee");
		}
		return ok;
	}

	public override bool Test(string actor) {
		canDo = base.Test(actor);
		withdrawingUnits = ww2t.selection.GetUnits(actor, actor);
		// Exactly one location must be selected: none, or two or more, both fail. An empty unit
		// list is rejected here, before withdrawingUnits[0] is read below.
		if (canDo && (withdrawingUnits.Count == 0 || ww2t.selection.GetLocations(actor).Count != 1)) {
			tooltip = "Select your units in Melee and the location to withdraw to";
			canDo = false;
		}
		if (canDo) {
			foreach (Unit unit in withdrawingUnits) {
				// Every unit is compared with the first one, so all of them must share a single
				// location that holds a close combat attack.
				if (!unit.isInMelee || unit.location != withdrawingUnits[0].location || !ww2t.scenario.IsCloseCombatAttackLocation(unit.location)) {
					tooltip = "Only units in Melee in one close combat location can withdraw";
					canDo = false;
					break;
				}
				if (unit.isPinned) {
					tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_PINNED;
					canDo = false;
					break;
				}
			}
		}
		if (canDo) {
			CloseCombatAttack ccA = ww2t.scenario.GetCloseCombatAttack(withdrawingUnits[0].location);
			targetLocation = ww2t.selection.GetLocations(actor)[0];
			if (ccA.isResolved) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED;
				canDo = false;
			}
			else if (actor == ww2t.scenario.attacker ? ccA.isSubmittedByAttacker : ccA.isSubmittedByDefender) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
				canDo = false;
			}
			else if (!ccA.location.IsADJACENT(targetLocation)) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_ADJACENT;
				canDo = false;
			}
			else if (targetLocation.GetUnits(ww2t.scenario.GetOtherSide(actor)).Count > 0) {
				tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_AMBUSH_WITHDRAWEL_ENEMY;
				canDo = false;
			}
		}
		return canDo;
	}

	public void Command_WithdrawFromMelee(string actor) {
		// Running Test again here refreshes withdrawingUnits and targetLocation from the current
		// selection instead of relying on an earlier button state.
		if (Test(actor)) {
			ViewEvent viewEvent = new ViewEvent(targetLocation);
			viewEvent.AddLine();
			viewEvent.AddValue("Withdraw from Melee", Color.black);
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();
			foreach (Unit unit in withdrawingUnits) {
				unit.isWithdrawingFromMelee = true;
				unit.withdrawToLocation = targetLocation.id;
				unit.Refresh();
				viewEvent.AddValue("Unit #" + unit.id, Color.black);
			}
			viewEvent.AddValue("to hex " + targetLocation.hex.x + "," + targetLocation.hex.y + " after Close Combat", Color.black);
			vM.Display("ShowEvent", viewEvent);
			phase.Test_UI(ww2t.guiActor);
		}
		else {
			Log();
		}
	}

	public void Command_AskCanWithdrawFromMelee(string actor, string item) {
		ShowTooltip(actor, item);
	}
}
