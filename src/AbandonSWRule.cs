/*
 * Checks and carries out an infantry unit dropping selected support weapons while its abandon
 * event blocks play. Test gathers the selection into sws and totals their PP, and Test_UI turns
 * that result into the button state. Command_AbandonSW re-runs Test, drops and reports each
 * weapon, and frees the event.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * Infantry abandons one or several SW
 **/
public class AbandonSWRule : AbstractPhaseRule {
	private WW2TAbandonSWEvent abandonSWEvent;
	private List<SupportWeapon> sws;

	public AbandonSWRule(Phase phase_, WW2TEvent ww2tEvent_) : base (phase_) {
		priority = 160;
		abandonSWEvent = (WW2TAbandonSWEvent)ww2tEvent_;
	}

	public override bool Test_UI(string actor) {
		bool canDo = Test (actor);
		if (canDo) {
			vM.Display ("EnableButton", new object[]{"Abandon Support Weapon"});
			tooltip = "Abandon SW";
		} else {
			vM.Display ("DisableButton", new object[]{ "Abandon Support Weapon" });
		}
		return canDo;
	}

	public override bool Test(string actor) {
		canDo = base.Test (actor);

		float totalPP = 0f;
		if (canDo) {
			sws = new List<SupportWeapon> ();
			foreach (SupportWeapon sw in ww2t.selection.GetSupportWeapons(actor, actor)) {
				// Every selected weapon must be held by the event's infantry, so one loose or
				// foreign weapon rejects the whole selection.
				if (!sw.isPossessed || sw.isPossessedByInfantry != abandonSWEvent.infantry) {

					tooltip = Tooltip.TOOLTIP_ABANDON_SW_SELECT;
					canDo = false;
					break;
				}
				sws.Add (sw);
				totalPP += sw.GetPP ();
			}
			if (sws.Count == 0) {
				tooltip = Tooltip.TOOLTIP_ABANDON_SW_SELECT;
				canDo = false;
			}
		}

		// The dropped PP must cover the infantry's malus. With a malus of 2, weapons of PP 1 and 1
		// pass, but a single PP 1 weapon fails.
		if (canDo && abandonSWEvent.infantry.GetPPMFMalus () > totalPP) {
			tooltip = Tooltip.TOOLTIP_ABANDON_SW_PP;
			canDo = false;
		}

		return canDo;
	}

	/// <summary>
	/// This inverts the base check: the rule counts as blocked unless its own event is the blocking
	/// one, so it can be used only during that event.
	/// </summary>
	public override bool IsAnyEventBlocking() {
		if(ww2t.scenarioPlayer.GetBlockingEvent () == abandonSWEvent) {
			return false;
		}
		return true;
	}

	/**
	 * Command
	 **/

	public void Command_AbandonSW(string actor) {
		if (Test (actor)) {
			// Test is re-run so sws matches the current selection, and the report uses the first
			// weapon's location.
			ViewEvent viewEvent = new ViewEvent (sws[0].location);
			viewEvent.AddLine ();
			viewEvent.AddValue("SW(s) abandoned in Loc#"+sws[0].location.id);
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine ();
			foreach (SupportWeapon sw in sws) {
				sw.DropFromInfantry ();
				viewEvent.AddValue ("# " + sw.id + " ");
			}
			ww2t.game.vM.Display ("ShowEvent", new object[] { viewEvent });

			abandonSWEvent.Free ();
		} else {
			Log ();
		}
	}

	public void Command_AskCanAbandonSW(string actor, string item) {
		ShowTooltip(actor, item);
	}
}
