/*
 * Grants extra movement factors to each selected unit of the attacking side and exhausts those
 * units in return. Test refuses other sides and an empty selection. It also refuses any unit that
 * is offboard outside its setup turn, exhausted now or before, done moving, has prep fired or
 * bounding fired, is broken, or is a wounded SMC. The first failing unit sets the tooltip. The
 * selection Test stores in units is what Command_DoubleTime processes after rerunning Test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DoubleTimeRule : AbstractPhaseRule {

	private List<Unit> units;

	public DoubleTimeRule(Phase phase_) : base(phase_) {
		priority = 150;
	}

	public override void IsInitialized() {
		base.IsInitialized();
	}

	public override bool Test_UI(string actor) {
		bool canDo_ = Test(actor);
		if (canDo_) {
			vM.Display("EnableButton", "Double Time");
			tooltip = "Extend MF with Double Time";
		} else {
			vM.Display("DisableButton", "Double Time");
		}
		return canDo_;
	}

	public override bool Test(string actor) {
		canDo = base.Test(actor);
		// Unlike the later checks, this one is not guarded by canDo, so its tooltip replaces the
		// base tooltip for any non-attacker.
		if (actor != ww2t.scenario.attacker) {
			tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_PLAYER;
			canDo = false;
		}
		if (canDo && ww2t.selection.GetUnits(actor, actor).Count == 0) {
			tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_SELECTION;
			canDo = false;
		}
		if (canDo) {
			units = ww2t.selection.GetUnits(actor, actor);
			foreach (Unit unit in units) {
				// Offboard units qualify only during their setup turn.
				if (unit.IsOffboard() && !unit.IsSetupTurn()) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
					canDo = false;
					break;
				}
				if (unit.wasExhausted) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_WAS_EXHAUSTED;
					canDo = false;
					break;
				}
				if (unit.hasMoveEnded) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
					canDo = false;
					break;
				}
				if (unit.isExhausted) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_EXHAUSTED;
					canDo = false;
					break;
				}
				if (unit.hasPrepFired) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
					canDo = false;
					break;
				}
				if (unit.isBoundingFire) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE;
					canDo = false;
					break;
				}
				if (unit.Is(typeof(Infantry))) {
					Infantry infantryUnit = (Infantry)unit;
					if (infantryUnit.isBroken) {
						tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_BROKEN;
						canDo = false;
						break;
					}
					if (infantryUnit.Is(typeof(SMC))) {
						SMC smcUnit = (SMC)infantryUnit;
						if (smcUnit.isWounded) {
							tooltip = Tooltip.TOOLTIP_MOVEMENT_DOUBLE_TIME_WOUNDED;
							canDo = false;
							break;
						}
						
					}
				}
			}
		}
		return canDo;
	}

	public void Command_DoubleTime(string actor) {
		if (Test(actor)) {
			// units is non-empty here because Test refuses an empty selection, so the notice is
			// anchored at the first unit.
			ViewEvent viewEvent = new ViewEvent(units[0].location);
			viewEvent.AddLine();
			viewEvent.AddValue("Double Time");
			viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
			viewEvent.AddLine();
			string unitsString = string.Empty;
			foreach (Unit unit in units) {
				unitsString += "#" + unit.id + " ";
				// A unit that has spent any MF gets +1, and an unspent one gets +2: mfSpent 0
				// gives +2, while mfSpent 1.5 gives +1.
				if(unit.mfSpent > 0f) {
					unit.mf += 1f;
					vM.Log("Double Time granted to Unit " + unit.id + ", MF +1");
				} else {
					unit.mf += 2f;
					vM.Log("Double Time granted to Unit " + unit.id + ", MF +2");
				}
				unit.Exhaust();
				unit.Refresh();
			}
			viewEvent.AddValue("Units " + unitsString);
			ww2t.game.vM.Display("ShowEvent", viewEvent);
			phase.Test_UI(ww2t.guiActor);
		} else {
			Log();
		}
	}

	public void Command_AskCanDoubleTime(string actor, string item) {
		ShowTooltip(actor, item);
	}

}
