/*
 * Lets the attacker try to throw a smoke grenade with one selected MMC into its own location or a
 * nearby one. Test checks the unit, the target location and the MF left, and caches the unit,
 * target, distance flags and moving-stack query. Command_PlaceSmoke relies on those fields, so
 * Test must succeed just before it. The command spends 1 or 2 MF and rolls one die; on success it
 * places or refreshes a smoke grenade, which may roll back into the thrower's location when thrown
 * upward. Whatever the roll, it then runs concealment checks, queues residual-firepower and
 * MF-expenditure events and refreshes the phase UI.
 */
using System.Collections.Generic;

public class PlaceSmokeRule : AbstractPhaseRule {

	/// <summary>
	/// Holds only the placing MMC; used for the moving-stack query.
	/// </summary>
	private List<Unit> movingUnits;
	private MMC placingMMC;
	private MovingStackQuery movingStackQuery;
	private Location targetLocation;
	/// <summary>
	/// isAdjacent and isSameLocation are set by Test and pick a cost of 2 or 1 MF.
	/// </summary>
	private bool isAdjacent;
	private bool isSameLocation;

    public PlaceSmokeRule (Phase phase_) : base (phase_) {
        this.priority = 180;
    }

    public override void IsInitialized () {
        base.IsInitialized ();
    }

	public override bool Test_UI (string actor) {
		bool canDo = Test (actor);
		if (canDo) {
			vM.Display ("EnableButton", "Place Smoke");		
			// placingMMC is only non-null here because Test just succeeded.
			tooltip = "Attempt to place Smoke grenade on dr<=" + placingMMC.smokePlacementExponent;
		} else {
			vM.Display ("DisableButton", "Place Smoke");
		}
		return canDo;
	}

	public override bool Test (string actor) {
		canDo = base.Test (actor);
		if (canDo && actor != ww2t.scenario.attacker) {
			tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_ACTOR;
			canDo = false;
		}
		// Exactly one unit must be selected. A single non-MMC unit leaves placingMMC null and is
		// refused after the loop.
		if (canDo && ww2t.selection.GetUnits (actor, actor).Count != 1) {
			tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_SELECT;
			canDo = false;
		}
		if (canDo) {
			placingMMC = null; 
			movingUnits = new List<Unit> ();
			foreach (Unit unit in ww2t.selection.GetUnits (actor, actor)) {
				if (unit.Is (typeof(MMC))) {
					MMC mmc = (MMC) unit;
					// An exponent of 0 marks a unit that cannot place smoke.
					if (mmc.smokePlacementExponent == 0) {
						tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_CAPABILITY;
						canDo = false;
						break;
					}
					if (unit.IsOffboard ()) {
						tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_OFFBOARD;
						canDo = false;
						break;
					}
					if (unit.isPinned) {
						tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_PINNED;
						canDo = false;
						break;
					}
					if (!unit.IsInGoodOrder ()) {
						tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_GOOD_ORDER;
						canDo = false;
						break;
					}
					if (unit.hasMoveEnded) {
						tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_MF;
						canDo = false;
						break;
					}
					if (unit.hasPrepFired || unit.isBoundingFire) {
						tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_FIRE;
						canDo = false;
						break;
					}
					if (mmc.hasPlacedSmoke) {
						tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_HAS_PLACED;
						canDo = false;
						break;
					}
					placingMMC = mmc;
					movingUnits.Add (placingMMC);
				}
			}
			if (canDo && placingMMC == null) {
				tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_SELECT;
				canDo = false;
			}
		}
		if (canDo && ww2t.selection.GetLocations (actor).Count != 1) {
			tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_SELECT_LOC;
			canDo = false;
		}
		if (canDo) {
			isSameLocation = false;
			isAdjacent = false;
			// The target comes from GetAttackerLocation, not from the actor's location list
			// checked just above.
			targetLocation = ww2t.selection.GetAttackerLocation ();
			if (placingMMC.location == targetLocation) {
				isSameLocation = true;
			} else if (placingMMC.location.IsADJACENT (targetLocation)) {
				isAdjacent = true;
			} else if (placingMMC.hex == targetLocation.hex && placingMMC.location.terrain.Is (typeof (Building)) 
					   && placingMMC.location.hex.HasOpenGroundHexSide () && (placingMMC.location.level - targetLocation.level) == 1) {
				isAdjacent = true;		
			} else {
				tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_LOC;
				canDo = false;
			}
		}
		if (canDo) {
			// Throwing into the unit's own location needs at least 1 MF; throwing elsewhere needs
			// 2.
			if (isSameLocation && placingMMC.mf < 1) {
				tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_MF_LEFT;
				canDo = false;
			} else if (isAdjacent && placingMMC.mf < 2) {
				tooltip = Tooltip.TOOLTIP_PLACE_SMOKE_MF_LEFT;
				canDo = false;
			}
		}
		if (canDo) {	       
		    movingStackQuery = ww2t.scenario.QueryMovingStack (movingUnits);
			// A stack query that mixes new and old units is refused, as are open bypass or dash
			// stacks.
			if (movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit) {
				tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
				canDo = false;
			} else {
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
               
	public void Command_PlaceSmoke (string actor) {
		if (Test (actor)) {
			MovingStack movingStack = ww2t.scenario.GetMovingStack (movingStackQuery, movingUnits, placingMMC.location);
			float movementPointsSpend = isSameLocation ? 1 : 2;
			Location smokeLocation = targetLocation;
			// The unit spends MF but stays in its own location, and the moving stack records the
			// same spend there.
			placingMMC.PlaceSmokeGrenade (movementPointsSpend, placingMMC.location);
			placingMMC.Refresh ();
			movingStack.PlaceSmoke (placingMMC.location, movementPointsSpend);
			movingStack.SyncUnits (movingStack.GetUnits ());
			ViewEvent viewEvent = new ViewEvent (placingMMC.location);
			viewEvent.AddLine ();
			viewEvent.AddValue ("Place Smoke", UnityEngine.Color.black);
			viewEvent.AddValue (this.ww2t.scenario.GetNationalityBySide (actor), UnityEngine.Color.blue);
			viewEvent.AddLine ();
			viewEvent.AddValue ("Throwing MMC #" + placingMMC.id + " in Loc #" + placingMMC.location.id);
			viewEvent.AddLine ();
			DiceRoll placementRoll = ww2t.dice.Roll (1);
		    int placementDr = placementRoll.sum;
			viewEvent.AddValue ("Original dr " + placementDr);
		    // A 6 always fails and ends the unit's move. Otherwise the roll succeeds when it is at
		    // or under the exponent. Example: with exponent 2, rolls of 1–2 succeed, and 3–5 fail
		    // but the unit can keep moving.
		    if (placementDr == 6) {
				viewEvent.AddValue ("Failed, Movement ended");
				placingMMC.EndMove ();
			} else if (placementDr <= placingMMC.smokePlacementExponent) { 
				viewEvent.AddValue ("Succeeded");
		        // When thrown to a higher level, a second die of 4–6 drops the smoke into the
		        // thrower's own location instead.
		        if (targetLocation.level > placingMMC.location.level) {
		            DiceRoll diceRoll = ww2t.dice.Roll (1);
		            int sum = diceRoll.sum;
		            if (sum > 3) {
						smokeLocation = placingMMC.location;
						viewEvent.AddLine ();
						viewEvent.AddValue ("Rolled back into Location #" + placingMMC.location.id);
					}
		        }
				// An existing grenade is reset to strength 3 rather than adding a second counter.
				if (smokeLocation.GetSmokeGrenade () != null) {
					smokeLocation.GetSmokeGrenade ().strength = 3;
					smokeLocation.GetSmokeGrenade ().Refresh ();
				} else {
					SmokeGrenade smokeGrenade = new SmokeGrenade (smokeLocation.id); 
					ww2t.scenario.AddCounter (smokeGrenade);
				}
			} else {
				viewEvent.AddValue ("Failed");
		    }			
			this.ww2t.game.vM.Display ("ShowEvent", viewEvent);
			// These checks and events follow success and failure alike, since MF was spent either
			// way.
			ConcealmentCheck concealmentCheck = new ConcealmentCheck (ww2t);
			concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit (movingStack.GetUnits (), true, false);  
			concealmentCheck.RequestRevealEvent (movingStack.GetUnits (), actor, ww2t.scenario.GetOtherSide (actor));
			ww2t.scenario.QueueEvent (new WW2TResidualFirepowerEvent (WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, placingMMC.location));
            ww2t.scenario.QueueEvent (new WW2TMFExpenditureInMovementPhaseEvent (WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Place Smoke (MF spent)", placingMMC.location, placingMMC.location, movementPointsSpend));
			ww2t.inspection.InspectPlayerCountersNew (placingMMC.location.hex);
			ww2t.selection.DeselectAllLocations (actor);
			phase.Test_UI (ww2t.guiActor);
		} else {
			Log ();
		}
	}

	public void Command_AskCanPlaceSmoke (string actor, string item) {
		ShowTooltip (actor, item);
	}

} // end-of-class PlaceSmokeRule
