/*
 * Checks and performs the attacker's advance of one stack into an adjacent location. Test
 * validates the selection unit by unit and stores the destination, the shared origin and the units
 * that may move in fields. Command_Advance re-runs Test and then moves the resulting moving stack.
 * It exhausts units whose cost reaches 4 MF, removes from play units that leave the board, and
 * reveals dummies or concealment afterwards. The phase GUI is refreshed at the end.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdvanceRule : AbstractPhaseRule {
	public float mfCost;

	private Location location;
	private Location originLocation;
	private List<Unit> advancingUnits;

	public AdvanceRule(Phase phase_) : base (phase_)
	{
		priority = 110;
	}

	public override void IsInitialized () {
		base.IsInitialized ();
	}

	public override bool Test_UI(string actor) {
		bool canDo = Test (actor);
		if (canDo) {
			vM.Display ("EnableButton", new object[]{"Advance"});
			tooltip = "Advance Unit (even into enemy Location)";
		} else {
			vM.Display ("DisableButton", new object[]{ "Advance" });
		}
		return canDo;
	}

	public override bool Test(string actor)
	{
		canDo = base.Test (actor);

		// Advancing is reserved to the attacker, whichever side the base checks allowed.
		if ( actor != ww2t.scenario.attacker )
		{
			tooltip = Tooltip.TOOLTIP_ACTIVE_PLAYER;
			canDo = false;
		}

		// test unit selection
		if ( canDo && (ww2t.selection.GetPlayerCounters(actor, actor).Count == 0 || ww2t.selection.GetLocations(actor).Count != 1) )
		{
			tooltip = Tooltip.TOOLTIP_ADVANCE_SELECT_HEX_AND_STACK;
			canDo = false;
		}

		// All selected counters must come from a single origin adjacent to the one selected
		// destination, and the first counter fixes that origin.
		if (canDo) {
			location = ww2t.selection.GetLocations (actor) [0];
			List<PlayerCounter> playerCounters = ww2t.selection.GetPlayerCounters (actor, actor);
			mfCost = 0;
			originLocation = null;
			advancingUnits = new List<Unit>();
			foreach (PlayerCounter unit in playerCounters) {
				if (unit.IsOffboard () && ! unit.IsSetupTurn()) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
					canDo = false;
					break;
				}
				if (originLocation == null) {
					originLocation = unit.location;
					if ( ! originLocation.IsADJACENT (location) ) {
						tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_ADJACENT;
						canDo = false;
						break;
					}
				} else if (originLocation != unit.location) {
					tooltip = Tooltip.TOOLTIP_ADVANCE_SELECT_UNITS_FROM_ONE_LOCATION;
					canDo = false;
					break;
				}

				// Support weapons only need to be possessed and are never added to advancingUnits.
				// Counters that are neither weapons nor units are skipped.
				if (unit.Is (typeof(SupportWeapon))) { // SW handling is manual (choose wisely)
					SupportWeapon sw = (SupportWeapon)unit;
					if (!sw.isPossessed) {
						tooltip = Tooltip.TOOLTIP_ADVANCE_SW_UNPOSSESSED;
						canDo = false;
						break;
					}
				} else if (unit.Is (typeof(Unit))) {
					Unit mover = (Unit)unit;
					if (mover.hasAdvanced) {
						tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_ALREADY_ADVANCED;
						canDo = false;
						break;
					}
					if (mover.isPinned) {
						tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_PINNED;
						canDo = false;
						break;
					}

					// check stackingLimit of the destination _before_ removing stacking penalty of the origin
					StackingLimit stackingLimit = location.stackingLimit;
					float stackingPenalty = stackingLimit.SimulateAddCounter (mover);

					if (mover.Is (typeof(Infantry))) {
						Infantry infantry = (Infantry)mover;

						// broken
						if (infantry.isBroken) {
							tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_BROKEN;
							canDo = false;
							break;
						}

						// immobilized
						if (infantry.isTemporarilyImmobilized) {
							tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_TI;
							canDo = false;
							break;
						}

					}

					// Cost is terrain MF plus the stacking penalty. For example, 3 + 1 = 4, which
					// refuses an already exhausted unit. After the loop, mfCost keeps the last
					// unit's cost.
					mfCost = (ww2t.terrainChart.GetMF (mover.location, location) + stackingPenalty);
					if (mfCost >= 4f && mover.isExhausted) {
						tooltip = Tooltip.TOOLTIP_ADVANCE_UNIT_CX;
						canDo = false;
						break;
					}

					// all tests passed for this unit? Add it to the list of moving units
					advancingUnits.Add (mover);
				}
			}
			// A selection made only of weapons leaves no mover and is refused.
			if (canDo && advancingUnits.Count == 0) {
				tooltip = Tooltip.TOOLTIP_ADVANCE_SELECT_MOVEABLE_UNIT;
				canDo = false;
			}

		}
		return canDo;
	}

	public void Command_Advance(string actor) {
		if (Test (actor)) {

			// Costs are recomputed for each unit here, and mfCost becomes the highest of them, so
			// units costing 2 and 4 advance the stack at 4.
			mfCost = 0f;
			float unitMfCost = 0f;
			MovingStackQuery msQuery = ww2t.scenario.QueryMovingStack (advancingUnits);
			MovingStack movingStack = ww2t.scenario.GetMovingStack (msQuery, advancingUnits, originLocation);

			// all units in moving stack units are the same stacking. Check if leaving location is offboard and if can retreat offboard now
			bool isLeavingOffboard = false;
			// Only a move from an onboard origin to an offboard destination counts as leaving the
			// board.
			if (!originLocation.hex.IsOffboard () && location.hex.IsOffboard ()) {
				isLeavingOffboard = true;
			}

			// all units in moving stack are the same stacking. OK even if advancingUnits is a layout of multiple different locations.
			foreach (Unit mover in movingStack.GetUnits()) {
				StackingLimit stackingLimit = location.stackingLimit;
				float stackingPenalty = stackingLimit.SimulateAddCounter (mover);

				unitMfCost = (ww2t.terrainChart.GetMF (mover.location, location) + stackingPenalty);
				mover.hasAdvanced = true;
				if (unitMfCost >= 4f) {
					mover.Exhaust ();
				}
				mover.Move (unitMfCost, location);

				// special offboard process remove from play not barred
				if (isLeavingOffboard) {
					mover.RemoveFromPlay ();
				}

				mfCost = Mathf.Max (unitMfCost, mfCost);
			}
			movingStack.Advance (location, mfCost);
			movingStack.SyncUnits(movingStack.GetUnits());

			// show camouflaged Dummy revealed to player
			if (isLeavingOffboard) {
				MovementRule.ShowMovedOffboardEvent (ww2t, actor, originLocation, location);
			} else {
				// Any defender dummy in the destination is unconcealed, and a single event is
				// shown if at least one was found.
				bool isDummyPresent = false;
				foreach (Unit unit in location.GetUnits(ww2t.scenario.defender)) {
					if (unit.Is (typeof(Dummy))) {
						unit.Unconceal ();
						isDummyPresent = true;
					}
				}
				if (isDummyPresent) {
					MovementRule.ShowDummyStackRemovedEvent (ww2t, ww2t.scenario.defender, location);					
				}
			}

			// remove concealment for movement
			if (location.hex.IsOpenGroundForMovement ()) {
				ConcealmentCheck lossCheck = new ConcealmentCheck (ww2t);
				lossCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit (movingStack.GetUnits (), true, true);
				lossCheck.RequestRevealEvent (movingStack.GetUnits (), actor, ww2t.scenario.GetOtherSide (actor));
				movingStack.SyncUnits (movingStack.GetUnits ());
			}

			ww2t.inspection.InspectPlayerCountersNew(location.hex);
			ww2t.selection.DeselectAllLocations(actor);
			phase.Test_UI (ww2t.guiActor); // back to the phase we are in
		} else {
			Log ();
		}
	}

	public void Command_AskCanAdvance(string actor, string item) {
		ShowTooltip(actor, item);
	}

}
