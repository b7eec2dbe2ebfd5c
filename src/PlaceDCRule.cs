/*
 * Lets the attacker have an infantry unit place a possessed demolition charge into one selected
 * adjacent location. Test checks the selection, each selected support weapon and the possessing
 * unit's movement state. It prices the move from the terrain chart plus the stacking penalty and
 * caches the location, charge, unit and moving-stack query. Command_PlaceDC relies on that cached
 * state, so Test must succeed right before it. The command spends movement for the moving stack
 * and marks the charge for placement along with its owner's status. It then runs concealment
 * checks, queues a residual-firepower event and an MF-expenditure event, and refreshes the phase
 * UI.
 */
using System.Collections.Generic;

public class PlaceDCRule : AbstractPhaseRule {

	/// <summary>
	/// MF cost of the last checked placement, shown in the enabled tooltip; Command_PlaceDC resets
	/// it and keeps the highest cost spent by any unit of the moving stack.
	/// </summary>
	public float mfCost;

	private Location location;
	private Infantry placingInfantry;
	private List<Unit> movingUnits;
	private DemolitionCharge dc;
	private MovingStackQuery movingStackQuery;

	public PlaceDCRule (Phase phase_) : base (phase_) {
		priority = 150;
	}

	public override void IsInitialized () {
		base.IsInitialized ();
	}

	public override bool Test_UI (string actor) {
		bool canDo = Test (actor);
		if (canDo) {
			vM.Display ("EnableButton", "Place Demolition Charge");		
			tooltip = "Place DC for MF " + mfCost;
		} else {
			vM.Display ("DisableButton", "Place Demolition Charge");
		}
		return canDo;
	}

	public override bool Test (string actor) {
		canDo = base.Test (actor);
		if (canDo && actor != ww2t.scenario.attacker) {
			tooltip = Tooltip.TOOLTIP_PLACE_DC;
			canDo = false;
		}
		if (canDo) {
			// At least one own counter and exactly one location must be selected.
			if (ww2t.selection.GetPlayerCounters (actor, actor).Count == 0 || ww2t.selection.GetLocations (actor).Count != 1) {		
				tooltip = Tooltip.TOOLTIP_PLACE_DC_SELECT_HEX_AND_LOCATION;
				canDo = false;
			}
		}
		if (canDo) {
			location = ww2t.selection.GetLocations (actor)[0];
			// Cached state is reset so a refusal later in the loop cannot leave an earlier charge
			// or unit behind.
			mfCost = 0;
			dc = null;
			placingInfantry = null;
			List<SupportWeapon> supportWeapons = ww2t.selection.GetSupportWeapons (actor, actor);
			foreach (SupportWeapon supportWeapon in supportWeapons) {
				// An offboard weapon outside the setup turn refuses the placement even when it is
				// not a charge.
				if (supportWeapon.IsOffboard () && !supportWeapon.IsSetupTurn ()) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
					canDo = false;
					break;
				}
				if (supportWeapon.Is (typeof(DemolitionCharge))) {
					dc = (DemolitionCharge) supportWeapon;
					if (!dc.isPossessed) {
						tooltip = Tooltip.TOOLTIP_PLACE_DC_UNPOSSESSED;
						canDo = false;
						break;
					}
				} else {
					// Non-charge weapons are skipped. If several charges are selected, each is
					// checked and the last one to pass stays in dc.
					continue;
				}
				if (dc.isIntendedToPlace) {
					tooltip = Tooltip.TOOLTIP_PLACE_DC_ALREADY;
					canDo = false;
					break;
				}
				// The possessing unit, not the selection, is the one that must be adjacent to the
				// target and still free to move.
				placingInfantry = dc.isPossessedByInfantry;
				if (!placingInfantry.location.IsADJACENT (location)) {
					tooltip = Tooltip.TOOLTIP_PLACE_DC_ADJACENT;
					canDo = false;
					break;
				}
				if (placingInfantry.hasMoveEnded) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
					canDo = false;
					break;
				}
				if (placingInfantry.isPinned) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
					canDo = false;
					break;
				}
				if (placingInfantry.isTemporarilyImmobilized) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_TI;
					canDo = false;
					break;
				}
				if (placingInfantry.hasPrepFired) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
					canDo = false;
					break;
				}
				if (placingInfantry.isBoundingFire) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE;
					canDo = false;
					break;
				}
				if (placingInfantry.isBroken) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BROKEN;
					canDo = false;
					break;
				}                
				StackingLimit stackingLimit = location.stackingLimit;
 				float stackingPenalty = stackingLimit.SimulateAddCounter (placingInfantry);
				// Example: terrain cost 2 into the target plus a stacking penalty of 1 gives 3, so
				// the unit needs at least 3 MF left.
				mfCost = ww2t.terrainChart.GetMF (placingInfantry.location, location) + stackingPenalty;
				if (placingInfantry.mf < mfCost) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_NOT_ENOUGH_MF + " MF: " + mfCost;
					canDo = false;
					break;
				}
			}
			if (canDo) {
				// Reached when the selection held no demolition charge, since dc and
				// placingInfantry are then still null.
				if (dc == null || placingInfantry == null) {
				 	tooltip = Tooltip.TOOLTIP_PLACE_DC_SELECT_HEX_AND_LOCATION;
					canDo = false;
				}
			}
			if (canDo) {
				movingUnits = new List<Unit> ();
				movingUnits.Add (placingInfantry);
				// The query covers only the placing unit. Placement is refused while an earlier
				// bypass or dash stack is still unfinished.
				movingStackQuery = ww2t.scenario.QueryMovingStack (movingUnits);
				MovingStack unfinishedBypassStack = ww2t.scenario.GetLastUnfinishedBypassStack ();
				if (unfinishedBypassStack != null) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
					canDo = false;
				} else {
					MovingStack unfinishedDashStack = ww2t.scenario.GetLastUnfinishedDashStack ();
					if (unfinishedDashStack != null) {
						tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
						canDo = false;
					}
				}
			}
		}
		return canDo;
	}

	public void Command_PlaceDC (string actor) {
		if (Test (actor)) {
			mfCost = 0;
			float movementPointsSpend = 0;
			// Cost is recomputed for each unit of the stack; units spend MF but are moved to
			// placingInfantry.location, so none enters the target.
			MovingStack movingStack = ww2t.scenario.GetMovingStack (movingStackQuery, movingUnits, placingInfantry.location);
			foreach (Unit unit in movingStack.GetUnits ()) {
				StackingLimit stackingLimit = location.stackingLimit;
	 			float stackingPenalty = stackingLimit.SimulateAddCounter (unit);
				movementPointsSpend = ww2t.terrainChart.GetMF (unit.location, location) + stackingPenalty;
				unit.Move (movementPointsSpend, placingInfantry.location);
	 			unit.Refresh ();
				mfCost = UnityEngine.Mathf.Max (movementPointsSpend, mfCost);
			}
			// The charge records its target location and the owner's state at placement:
			// exhausted, elite MMC, or of a different nationality than the charge.
			dc.placedLocation = location.id;
			dc.isIntendedToPlace = true;
			if (placingInfantry.isExhausted) {
				dc.ownerWasCX = true;
			}
			if (dc.isPossessedByInfantry.Is (typeof(MMC))) {
				MMC tmpMMC = (MMC) dc.isPossessedByInfantry;
				if (tmpMMC.clazz == MMC.CLAZZ_ELITE) {
					dc.ownerWasElite = true;
				}
			}
			if (dc.isPossessedByInfantry.nationality != dc.nationality) {
				dc.dcWasCaptured = true;
			}
			dc.Refresh ();
			movingStack.PlaceDC (placingInfantry.location, location, mfCost);
			ww2t.inspection.InspectPlayerCountersNew (location.hex);
			ww2t.selection.DeselectAllLocations (actor);

			ConcealmentCheck concealmentCheck = new ConcealmentCheck (ww2t);
			concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit (movingStack.GetUnits (), true, false);  
			concealmentCheck.RequestRevealEvent (movingStack.GetUnits (), actor, ww2t.scenario.GetOtherSide (actor));
			// The residual-firepower event is non-blocking at the target; the MF-expenditure event
			// blocks and carries the highest cost spent.
			ww2t.scenario.QueueEvent (new WW2TResidualFirepowerEvent (WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, location));
			ww2t.scenario.QueueEvent (new WW2TMFExpenditureInMovementPhaseEvent (WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Place DC (MF spent)", placingInfantry.location, location, mfCost));
			phase.Test_UI (ww2t.guiActor);
		} else {
			Log ();
		}
	}

	public void Command_AskCanPlaceDC (string actor, string item) {
		ShowTooltip (actor, item);
	}

} // end-of-class PlaceDCRule
