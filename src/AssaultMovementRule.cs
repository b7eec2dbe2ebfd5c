/*
 * Validates and carries out an assault move: the selected units leave one location and move into a
 * single adjacent location. Test checks the selection and the state of every counter. It also
 * scans the target location for defenders and rules out mixed old and new stacks or an unfinished
 * bypass or dash stack. It stores the location, the moving units, the defender units, the stack
 * query and two concealment flags in fields. Command_AssaultMove re-runs Test and uses those
 * fields to choose one of four outcomes: moving offboard, a moving dummy stack, defenders that are
 * all dummies, or being forced back. It then moves each unit, charges the stack the highest cost
 * paid by any unit, and queues the follow-up events.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssaultMovementRule : AbstractPhaseRule 
{
	/// <summary>
	/// Set by Command_AssaultMove to the largest per-unit cost of the last move, including the
	/// stacking cost.
	/// </summary>
	public float mfCost;
	private Location location;
	private Location originLocation;
	/// <summary>
	/// Holds only units from the selection; support weapons are checked for possession but never
	/// added here.
	/// </summary>
	private List<Unit> movingUnits;
	private List<Unit> defenderUnits;
	private MovingStackQuery movingStackQuery;
	private bool locationContainsConcealedUnit;
	/// <summary>
	/// True only when every defender unit in the target location is a concealed Dummy. It is never
	/// consulted when there are no defenders, because locationContainsConcealedUnit then stays
	/// false.
	/// </summary>
	private bool locationContainsDummyStack;

	public AssaultMovementRule(Phase phase_) : base(phase_) { priority = 150; }
	public override void IsInitialized() { base.IsInitialized(); }

	public override bool Test_UI(string actor) {
		bool canDo = Test(actor);	
		if (canDo) {
			vM.Display("EnableButton", "Assault Move");
			tooltip = "Assault Move Infantry for MF";
		} else {
			vM.Display("DisableButton", "Assault Move");
		} 
		return canDo;
   	}

	public override bool Test(string actor) {
		canDo = base.Test(actor);

		if (canDo && actor != ww2t.scenario.attacker) {
			tooltip = Tooltip.TOOLTIP_MOVEMENT_PLAYER;
			canDo = false;
		}

		if (canDo) {
			List<PlayerCounter> pcs;
			// Needs at least one selected own counter and exactly one selected location, which
			// becomes the destination.
			if (ww2t.selection.GetPlayerCounters(actor, actor).Count == 0 || ww2t.selection.GetLocations(actor).Count != 1) {
				tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_AND_STACK;
				canDo = false;
			} else {						
				location = ww2t.selection.GetLocations(actor)[0];
				pcs = ww2t.selection.GetPlayerCounters(actor, actor);

				movingUnits = new List<Unit>();
				originLocation = null;
				// set originLocation and movingUnits
				foreach (PlayerCounter pc in pcs) {
					// Offboard counters may still move during the setup turn.
					if (pc.IsOffboard() && !pc.IsSetupTurn()) {
						tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
						canDo = false;
						break;
					} else {
						// The first counter fixes the origin and the adjacency check. Every later
						// counter must share that same location object.
						if (originLocation == null) {
							originLocation = pc.location;					
							if (!originLocation.IsADJACENT(location)) {
								tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_ADJACENT;
								canDo = false;
								break;
							}
						} else {
							if (originLocation != pc.location) {
								tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION;
								canDo = false;
								break;
							}
						}						
						if (pc.Is(typeof(SupportWeapon))) {
							SupportWeapon sw = (SupportWeapon)pc;
							if (!sw.isPossessed) {
								tooltip = Tooltip.TOOLTIP_MOVEMENT_SW_UNPOSSESSED;
								canDo = false;
								break;
							}
						} else if (pc.Is(typeof(Unit))) {
							Unit unit = (Unit)pc;
							if (unit.hasMoveEnded) {
								tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
								canDo = false;
								break;
							}
							if (unit.isPinned) {
								tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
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
								Infantry infantry = (Infantry)unit;
								if (infantry.isBroken) {
									tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BROKEN;
									canDo = false;
									break;	
								}
								if (infantry.isTemporarilyImmobilized) {
									tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_TI;
									canDo = false;
									break;	
								}
							}
							// Any movement factor already spent this phase rules the unit out, so
							// an assault move must be the unit's whole move.
							if (unit.mfSpent > 0.0f) {
								tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_ALREADY_SPENT_MF;
								canDo = false;
								break;	
							}
							movingUnits.Add(unit);
						}
					}
				}
				
				if (canDo && movingUnits.Count == 0) {
					tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_MOVEABLE_UNIT;
					canDo = false;
				}

				// look for defending units
				if (canDo) {
					defenderUnits = location.GetUnits(ww2t.scenario.defender);
					locationContainsConcealedUnit = false;
					locationContainsDummyStack = true; // must be true for the next check to work
					// An unconcealed defender blocks entry outright. Concealed defenders only set
					// the flags that the command uses to pick an outcome.
					foreach (Unit unit in defenderUnits) {
						if (unit.IsConcealed()) {
							locationContainsConcealedUnit = true;
							if (!unit.Is(typeof(Dummy))) {
								locationContainsDummyStack = false;
							}
						} else {
							tooltip = Tooltip.TOOLTIP_MOVEMENT_ENEMY_UNITS_IN_LOCATION;
							canDo = false;
							break;
						}
					}
				}

				if (canDo) {
					movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);
					// A stack may not mix units flagged as new and as old by the scenario's
					// moving-stack query.
					if (movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit) {
						tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW;
						canDo = false;
					} else {
						MovingStack bypassStack = ww2t.scenario.GetLastUnfinishedBypassStack();
						if (bypassStack != null) {
							tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
							canDo = false;
						} else {
							MovingStack dashStack = ww2t.scenario.GetLastUnfinishedDashStack();
							if (dashStack != null) {
								tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
								canDo = false;
							}
						}
					}
				}
			}
		}
		return canDo;
	}

	public void Command_AssaultMove(string actor) {		
		if (Test(actor)) {
			mfCost = 0.0f;
			float terrainCost = 0.0f;			
			
			MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, originLocation);

			bool showStackOfNOTracks = false;
			bool removeDummyUnits = false;
			bool showStackOfTracksForcedBack = false;
			bool showMovedOffboard = false;

			// Starts as the selected location and is switched to the origin only in the
			// forced-back case, so units then stay where they were.
			Location actualLocation = location;
			// Moving offboard takes precedence over every concealment outcome.
			if (!originLocation.hex.IsOffboard() && actualLocation.hex.IsOffboard()) {
				showMovedOffboard = true;
			} else if (locationContainsConcealedUnit) {
				if (movingStack.IsDummyStack()) {
					showStackOfNOTracks = true;
				} else if (locationContainsDummyStack) {
					removeDummyUnits = true;
				} else {
					showStackOfTracksForcedBack = true;
					actualLocation = originLocation;
				}
			}

			foreach (Unit unit in movingStack.GetUnits()) {
				StackingLimit stackingLimit = location.stackingLimit;
				// The cost is measured against the selected location even when the units are
				// forced back. It is terrain MF plus the simulated stacking cost.
				float cost = stackingLimit.SimulateAddCounter(unit);
				terrainCost = ww2t.terrainChart.GetMF(unit.location, location) + cost;
				unit.Move(terrainCost, actualLocation);
				if (showMovedOffboard) {
					unit.RemoveFromPlay();
				} else if (showStackOfNOTracks) {
					unit.Unconceal();
				}
				unit.hasAssaultMoved = true;
				unit.EndMove();
				unit.Refresh();
				// The stack is charged the largest unit cost. For example, units paying 2 and 3.5
				// MF leave mfCost at 3.5.
				mfCost = Mathf.Max(terrainCost, mfCost);
			}

			movingStack.AssaultMove(actualLocation, mfCost);
			// Called again after concealment changes further down so that the stack stays in step
			// with its units.
			movingStack.SyncUnits(movingStack.GetUnits());

			if (showMovedOffboard) {			
				MovementRule.ShowMovedOffboardEvent(ww2t, actor, originLocation, actualLocation);

			} else if (showStackOfNOTracks) {
				MovementRule.ShowEnteredEnemyOccupiedLocationEvent(ww2t, actor, originLocation, actualLocation);
			} else {
				if (removeDummyUnits) {
					foreach (Unit unit in defenderUnits) {
						unit.Unconceal();
					}
					MovementRule.ShowDummyStackRemovedEvent(ww2t, ww2t.scenario.defender, location);
				} else if (showStackOfTracksForcedBack) {
					MovementRule.ShowForcedBackEvent(ww2t, actor, actualLocation, movingStack.GetUnits());
				}

				// Concealment loss is checked only when the final location is open ground for
				// movement.
				if (actualLocation.hex.IsOpenGroundForMovement()) {
					ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
					concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(movingStack.GetUnits(), true, true);
					concealmentCheck.RequestRevealEvent(movingStack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));
					movingStack.SyncUnits(movingStack.GetUnits());
				}

				ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, actualLocation));
				ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Assault Move", originLocation, actualLocation, mfCost));
			}
			// Runs in every outcome, including the offboard and dummy-stack branches that queue no
			// residual-fire or MF events.
			ww2t.inspection.InspectPlayerCountersNew(actualLocation.hex);
			ww2t.selection.DeselectAllLocations(actor);
			phase.Test_UI(ww2t.guiActor);
		}
		else {
			Log();
		}
	}

	public void Command_AskCanAssaultMove(string actor, string item) { ShowTooltip(actor, item); }
}
