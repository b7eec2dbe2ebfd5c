/*
 * Builds and runs a Final Fire attack by the defender against attacking units. Test creates a
 * FireAttack and lets it collect targets. It then fills a new FireGroup, first with the selected
 * support weapons and then with the defender's selected units, vetting each before adding it. A
 * group that passes TestValidity has its TEM determined. Command_FinalFire reruns Test so
 * fireAttack and fireGroup match the selection, then executes the attack. Afterwards it marks the
 * firers, records weapon use, malfunctions and rate of fire, strips inherent firepower, may store
 * the group, shows the event and sets covered arcs.
 */
using System.Collections.Generic;

public class FinalFireRule : AbstractPhaseRule {

	private FireAttack fireAttack;
	private FireGroup fireGroup;
	/// <summary>
	/// Reset to a single space on each Test and passed by ref to FireGroup.AddUnit; nothing else in
	/// this class reads it.
	/// </summary>
	private string hint;

	public FinalFireRule(Phase phase_) : base(phase_) {
		priority = 140;
	}

	public override void IsInitialized() {
		base.IsInitialized();
	}

	public override bool Test_UI(string actor) {
		bool canDo_ = Test(actor);
		if (canDo_) {
			vM.Display("EnableButton", "Final Fire");
			// Test has just succeeded, so fireAttack and fireGroup hold this selection's attack.
			tooltip = fireAttack.GetFireAttackTooltip(fireGroup);
		} else {
			vM.Display("DisableButton", "Final Fire");
		}
		return canDo_;
	}

	public override bool Test(string actor) {
		canDo = base.Test(actor);
		hint = " ";
		// Not guarded by canDo, so any non-defender gets this tooltip even when the base check
		// failed first.
		if (actor != ww2t.scenario.defender) {
			tooltip = Tooltip.TOOLTIP_FINAL_FIRE_PLAYER;
			canDo = false;
		}
		if (canDo && ww2t.selection.GetPlayerCounters(actor, actor).Count == 0) {
			tooltip = Tooltip.TOOLTIP_FINAL_FIRE_ATTACKING_UNITS_AND_UNITS_TO_ATTACK;
			canDo = false;
		}
		if (canDo) {
			fireAttack = new FireAttack(ww2t, FireAttackType.FinalFire);
			fireAttack.SetupAttackedUnitsAndLocations(actor, ww2t.scenario.attacker, ref canDo, ref tooltip);
		}
		if (canDo) {
			fireGroup = new FireGroup(ww2t, ww2t.scenario.phaseName);
			// support weapons
			List<SupportWeapon> supportWeapons = ww2t.selection.GetSupportWeapons(actor, actor);
			foreach (SupportWeapon supportWeapon in supportWeapons) {
				if (!supportWeapon.isPossessed) {
					tooltip = Tooltip.TOOLTIP_ADVANCE_SW_UNPOSSESSED;
					canDo = false;
					break;
				}
				if (supportWeapon.hasFinalFired) {
					tooltip = Tooltip.TOOLTIP_FINAL_FIRE_DEFENDER_UNIT_HAS_FINAL_FIRED;
					canDo = false;
					break;
				}
				if (supportWeapon.isMalfunctioned) {
					tooltip = Tooltip.TOOLTIP_FINAL_FIRE_SW_MALFUNCTIONED;
					canDo = false;
					break;
				}
				// The weapon's holder is checked with the lighter test below, which skips the
				// final-fired and Dummy checks that selected units get.
				if (!InfantryIsCapableOfFiringSW(supportWeapon.isPossessedByInfantry, ref tooltip)) {
					canDo = false;
					break;
				}
				if (supportWeapon.Is(typeof(DemolitionCharge))) {
					tooltip = Tooltip.TOOLTIP_DC_FIRE_ATTACK;
					canDo = false;
					break;
				}
				fireGroup.AddSupportWeapon(supportWeapon, ref canDo, ref tooltip, fireAttack);
				if (!canDo) {
					break;
				}
			}
			if (canDo) {
				// units
				List<Unit> units = ww2t.selection.GetUnits(actor, ww2t.scenario.defender);
				foreach (Unit unit in units) {
					if (unit.Is(typeof(Infantry))) {
						Infantry infantryUnit = (Infantry)unit;
						if (!InfantryIsCapableOfFiring(infantryUnit, ref tooltip)) {
							canDo = false;
							break;
						}
					}
					fireGroup.AddUnit(unit, ref canDo, ref tooltip, ref hint, fireAttack);
					if (!canDo) {
						break;
					}
				}
			}
			// The group needs at least one entry in mmcs or sws to count as an attack.
			if (canDo && fireGroup.mmcs.Count == 0 && fireGroup.sws.Count == 0) {
				tooltip = Tooltip.TOOLTIP_FINAL_FIRE_SELECT_DEFENDER_UNITS;
				canDo = false;
			}
		}
		if (canDo) {
			fireGroup.TestValidity(ref canDo, ref tooltip, fireAttack);
		}
		if (canDo) {
			fireAttack.DetermineTEM(fireGroup);
		}
		return canDo;
	}

	/// <summary>
	/// Checks run in order and the first match sets the tooltip, so a non-Leader that has final
	/// fired and is also broken reports final fired.
	/// </summary>
	private bool InfantryIsCapableOfFiring(Infantry infantry, ref string tooltip) {
		bool canDo = true;
		if (infantry.hasFinalFired && !infantry.Is(typeof(Leader))) {
			// a Leader can have moved+advanced+final fire
			tooltip = Tooltip.TOOLTIP_FINAL_FIRE_DEFENDER_UNIT_HAS_FINAL_FIRED;
			canDo = false;
		} else if (!infantry.IsInGoodOrder()) {
			tooltip = Tooltip.TOOLTIP_FINAL_FIRE_ATTACKING_UNIT_NOT_IN_GOOD_ORDER;
			canDo = false;
		} else if (infantry.IsOffboard()) {
			// unit has not entered the map
			tooltip = Tooltip.TOOLTIP_OFFBOARD;
			canDo = false;
		} else if (infantry.isTemporarilyImmobilized) {
			tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
			canDo = false;
		} else if (infantry.Is(typeof(Dummy))) {
			// a dummy can not fire
			tooltip = Tooltip.TOOLTIP_FIRE_UNIT_DUMMY;
			canDo = false;
		}
		return canDo;
	}

	private bool InfantryIsCapableOfFiringSW(Infantry infantry, ref string tooltip) {
		bool canDo = true;
		if (!infantry.IsInGoodOrder()) {
			tooltip = Tooltip.TOOLTIP_ADV_FIRE_ATTACKER_UNIT_NOT_IN_GOOD_ORDER;
			canDo = false;
		} else if (infantry.IsOffboard()) {
			// unit has not entered the map
			tooltip = Tooltip.TOOLTIP_OFFBOARD;
			canDo = false;
		} else if (infantry.isTemporarilyImmobilized) {
			tooltip = Tooltip.TOOLTIP_FIRE_UNIT_TI;
			canDo = false;
		}
		return canDo;
	}

	public void Command_FinalFire(string actor) {
		if (Test(actor)) {
			// log, dice roll with modifier
			fireAttack.Execute(fireGroup);
			// units
			foreach (Unit unit in fireGroup.mmcs) {
				unit.FinalFire();
				unit.Refresh();
			}
			foreach (Leader leaderUnit in fireGroup.leaders) {
				leaderUnit.FinalFire();
				leaderUnit.Refresh();
			}
			List<SupportWeapon> swsToCheckForSWCoveredArc = new List<SupportWeapon>();
			foreach (SupportWeapon supportWeapon in fireGroup.sws) {
				// Every weapon in the group is recorded as used by its holder before its
				// malfunction check.
				supportWeapon.isPossessedByInfantry.UseSupportWeapon(supportWeapon);
				// malfunctioned?
				fireAttack.CheckForMalfunctionedSupportWeapon(supportWeapon);
				// (final) SW firing action
				if (fireAttack.diceRoll.result[0] > supportWeapon.rateOfFire || supportWeapon.hasFirstFired || fireAttack.IsUnitToBeMarkedWithFireCounterDueToCowering(supportWeapon.isPossessedByInfantry)) {
					supportWeapon.hasFinalFired = true;
					supportWeapon.Refresh();
				} else {
					// Only machine guns that keep rate of fire in woods or buildings are queued
					// for a covered arc.
					if (supportWeapon.location.terrain.Is(typeof(Wood)) || supportWeapon.location.terrain.Is(typeof(Building))) {
						if (supportWeapon.Is(typeof(MediumMachineGun)) || supportWeapon.Is(typeof(HeavyMachineGun))) {
							swsToCheckForSWCoveredArc.Add(supportWeapon);
						}
					}
					vM.Log("Support Weapon # " + supportWeapon.id + " retains multiple rate of fire");
				}
			}
			// random select malfunctioned support weapons
			fireAttack.RandomSelectMalfunctionedSupportWeapons();
			foreach (Infantry infantry in fireGroup.infantryLosingInherentFirepower) {
				// final firing SMC/MMC loses inherent firepower
				infantry.LoseInherentFirepower();
			}
			// add fireGroup
			if (fireGroup.isDirectedByLeader && fireGroup.isNewFireGroup) {
				ww2t.scenario.AddFireGroup(fireGroup);
			}
			// show event
			fireAttack.ShowEvent(fireGroup, ww2t.scenario.defender);
			// sw covered arc
			foreach (SupportWeapon supportWeapon in swsToCheckForSWCoveredArc) {
				// Malfunctioned weapons and weapons that already have an arc are left alone; the
				// new arc comes from the attack's target locations.
				if (!supportWeapon.isMalfunctioned && !supportWeapon.HasCoveredArc()) {
					supportWeapon.SetSWCoveredArc(fireAttack.fireAttackTarget.fireAttackTargetLocations);
					// Up and Down need no direction choice, so only other directions queue an
					// event for the defender, whose weapon it is.
					if (supportWeapon.coveredArc.direction != CADirection.Up && supportWeapon.coveredArc.direction != CADirection.Down) {
						ww2t.scenario.QueueEvent(new WW2TSetSWCoveredArcEvent(WW2TEvent.BLOCKING, ww2t.scenario.defender, supportWeapon, fireAttack.fireAttackTarget.fireAttackTargetLocations));
					}
				}
			}
			// Re-tests the phase for the GUI actor after the attack.
			phase.Test_UI(ww2t.guiActor);
		} else {
			Log();
		}
	}

	public void Command_AskCanFinalFire(string actor, string item) {
		ShowTooltip(actor, item);
	}

}
