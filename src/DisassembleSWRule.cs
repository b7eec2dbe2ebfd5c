/*
 * Checks and performs the dismantling of a medium or heavy machine gun by the one Good Order
 * infantry unit that holds it. Test walks the acting side's selection and keeps exactly one
 * Infantry and one SupportWeapon in the infantry and sw fields. It refuses duplicates, other
 * weapon types, Russian weapons, and weapons already dismantled or not held by that unit. In Prep
 * Fire or Defensive Fire it also refuses units at their usage limit or offboard.
 * Command_DisassembleSW reruns Test so those fields match the current selection before it changes
 * the weapon.
 */
using System;

public class DisassembleSWRule : AbstractPhaseRule {

	private SupportWeapon sw;
	private Infantry infantry;
	private WW2TSetupUnitsEvent setupUnitsEvent;

	public DisassembleSWRule(Phase phase_) : this(phase_, null) { }
	public DisassembleSWRule(Phase phase_, WW2TEvent ww2tEvent_) : base(phase_) {
		priority = 180;
		if (ww2tEvent_ != null) {
			// Any event passed in must be a WW2TSetupUnitsEvent, or the cast throws; it is kept
			// for IsAnyEventBlocking.
			setupUnitsEvent = (WW2TSetupUnitsEvent)ww2tEvent_;
		}
	}

	public override void IsInitialized() {
		base.IsInitialized();
	}

	public override bool IsAnyEventBlocking() {
		// While the blocking event is the setup event this rule was built with, the rule stays
		// usable; otherwise the base check decides.
		if (setupUnitsEvent != null && ww2t.scenarioPlayer.GetBlockingEvent() == setupUnitsEvent) {
			return false;
		}
		return base.IsAnyEventBlocking();
	}

	public override bool Test_UI(string actor) {
		bool canDo_ = Test(actor);
		if (canDo_) {
			vM.Display("EnableButton", "Disassemble Support Weapon");
			tooltip = "Disassemble Support Weapon";
		} else {
			vM.Display("DisableButton", "Disassemble Support Weapon");
		}
		return canDo_;
	}

	public override bool Test(string actor) {
		canDo = base.Test(actor);
		if (canDo) {
			// Cleared on each pass so a failed or partial selection never keeps an earlier pass's
			// weapon or unit.
			sw = null;
			infantry = null;
			foreach (PlayerCounter playerCounter in ww2t.selection.GetPlayerCounters(actor, actor)) {
				if (playerCounter.Is(typeof(Infantry))) {
					if (infantry != null) {
						tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_SELECT;
						canDo = false;
						break;
					}
					infantry = (Infantry)playerCounter;
					if (!infantry.IsInGoodOrder()) {
						tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_GOOD_ORDER;
						canDo = false;
						break;
					}
				} else if (playerCounter.Is(typeof(SupportWeapon))) {
					if (sw != null) {
						tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_SELECT;
						canDo = false;
						break;
					}
					sw = (SupportWeapon)playerCounter;
					if (!sw.Is(typeof(MediumMachineGun)) && !sw.Is(typeof(HeavyMachineGun))) {
						tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_TYPE;
						canDo = false;
						break;
					}
					if (sw.nationality == Scenario.NATIONALITY_RUSSIAN) {
						tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_NATIONALITY;
						canDo = false;
						break;
					}
					if (sw.isDismantled) {
						tooltip = Tooltip.TOOLTIP_DISASSEMBLE_ALREADY;
						canDo = false;
						break;
					}
				}
			}
			if (canDo) {
				if (infantry == null || sw == null) {
					tooltip = Tooltip.TOOLTIP_DISASSEMBLE_SW_SELECT;
					canDo = false;
				}
			}
			if (canDo && !infantry.supportWeapons.Contains(sw)) {
				tooltip = Tooltip.TOOLTIP_DISASSEMBLE_POSESSION;
				canDo = false;
			}
			if (canDo) {
				if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_PREP_FIRE || ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE) {
					int numOfSupportWeaponsUsed = infantry.supportWeaponsUsed.Count;
					// && binds tighter than ||, so each unit type is paired with its own limit: a
					// Squad with two weapons used is refused, while one with one used passes.
					if (infantry.Is(typeof(SMC)) && numOfSupportWeaponsUsed == 1 || infantry.Is(typeof(HalfSquad)) && numOfSupportWeaponsUsed == 1 || infantry.Is(typeof(Squad)) && numOfSupportWeaponsUsed == 2) {
						tooltip = Tooltip.TOOLTIP_DISASSEMBLE_USAGE_COUNT;
						canDo = false;
					}
					if (canDo && infantry.IsOffboard()) {
						tooltip = Tooltip.TOOLTIP_OFFBOARD;
						canDo = false;
					}
				}
			}
		}
		return canDo;
	}

	public void Command_DisassembleSW(string actor) {
		if (Test(actor)) {
			infantry.RemoveSupportWeapon(sw);
			sw.isDismantled = true;
			infantry.AddSupportWeapon(sw);
			sw.Refresh();
			if (ww2t.scenario.phaseName == Scenario.PHASE_NAME_PREP_FIRE || ww2t.scenario.phaseName == Scenario.PHASE_NAME_DEFENSIVE_FIRE) {
				// In the fire phases the dismantling counts as a use, which the limit check in
				// Test reads.
				infantry.UseSupportWeapon(sw);
			}
			phase.Test_UI(ww2t.guiActor);
		} else {
			Log();
		}
	}

	public void Command_AskCanDisassembleSW(string actor, string item) {
		ShowTooltip(actor, item);
	}

}
