/*
 * Lets the attacking side drop a support weapon held by an infantry unit. Test expects the
 * selection to contain one onboard Infantry that has weapons, plus at least one of those weapons.
 * The first selected weapon in the unit's list goes into droppedSupportWeapon. Command_DropSW
 * releases that weapon from the unit after rerunning Test.
 */
using System.Collections.Generic;

public class DropSWRule : AbstractPhaseRule {

	private SupportWeapon droppedSupportWeapon;

	public DropSWRule(Phase phase_) : base(phase_) {
		priority = 180;
	}

	public override void IsInitialized() {
		base.IsInitialized();
	}

	public override bool Test_UI(string actor) {
		bool canDo_ = Test(actor);
		if (canDo_) {
			vM.Display("EnableButton", "Drop Support Weapon");
			tooltip = "Drop SW";
		} else {
			vM.Display("DisableButton", "Drop Support Weapon");
		}
		return canDo_;
	}

	public override bool Test(string actor) {
		canDo = base.Test(actor);
		if (canDo && actor != ww2t.scenario.attacker) {
			tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_ATTACKER_UNIT;
			canDo = false;
		}
		if (canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0) {
			tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW;
			canDo = false;
		}
		if (canDo) {
			List<PlayerCounter> playerCounters = ww2t.selection.GetPlayerCounters(actor, actor);
			Infantry infantry = null;
			droppedSupportWeapon = null;
			foreach (PlayerCounter playerCounter in playerCounters) {
				// Any offboard counter in the selection, whether unit or weapon, refuses the whole
				// drop.
				if (playerCounter.IsOffboard()) {
					tooltip = Tooltip.TOOLTIP_OFFBOARD;
					canDo = false;
					break;
				}
				if (canDo && playerCounter.Is(typeof(Infantry))) {
					if (infantry != null) {
						tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_UNIT_IN_POSSESSION_OF_SW;
						canDo = false;
						break;
					}
					infantry = (Infantry)playerCounter;
					if (infantry.supportWeapons.Count == 0) {
						tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_ONLY_UNITS_IN_POSSESSION_OF_SW;
						canDo = false;
						break;
					}
					// Only the first selected weapon is taken, so selecting two weapons of one
					// unit drops just one.
					foreach (SupportWeapon supportWeapon in infantry.supportWeapons) {
						if (ww2t.selection.IsPlayerCounterSelected(actor, supportWeapon)) {
							droppedSupportWeapon = supportWeapon;
							break;
						}
					}
					if (droppedSupportWeapon == null) {
						tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_A_SW_AND_ITS_POSSESSING_UNIT;
						canDo = false;
						break;
					}
				}
			}
			// Catches selections with no Infantry at all, such as a lone weapon, because the
			// search above starts only from an Infantry.
			if (canDo && droppedSupportWeapon == null) {
				tooltip = Tooltip.TOOLTIP_DROP_SW_SELECT_A_SW_AND_ITS_POSSESSING_UNIT;
				canDo = false;
			}
		}
		return canDo;
	}

	public void Command_DropSW(string actor) {
		if (Test(actor)) {
			droppedSupportWeapon.DropFromInfantry();
			vM.Log("SW dropped, is no longer in possession");
			phase.Test_UI(ww2t.guiActor);
		} else {
			Log();
		}
	}

	public void Command_AskCanDropSW(string actor, string item) {
		ShowTooltip(actor, item);
	}

}
