/*
 * Moves a selected stack from one location into an adjacent location. Each unit is charged the
 * terrain MF plus any over-stacking cost, and the stack as a whole is charged the highest of
 * these. Test checks the selection and each unit, computes mfCost for the tooltip, and caches the
 * target, origin, moving units, defender units and concealment flags. It also enforces how
 * unfinished bypass and dash stacks may continue. Command_Move re-runs Test and then resolves
 * entry into a concealed-enemy location. It moves and, after a dash, ends the units' moves, then
 * runs concealment checks and queues events. Its static Show*Event helpers build the ViewEvents,
 * which MinimumMovementRule also uses.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovementRule : AbstractPhaseRule
{

    /// <summary>
    /// Test sets this to the highest per-unit entry cost for the tooltip. Command_Move resets it to
    /// 0 and recomputes it with the same maximum.
    /// </summary>
    public float mfCost;

    /// <summary>
    /// This field and the six after it are written by Test and read by Command_Move. They only
    /// describe the current selection right after a passing Test.
    /// </summary>
    private Location location;
    private Location originLocation;
    private List<Unit> movingUnits;
    private List<Unit> defenderUnits;
    private MovingStackQuery movingStackQuery;
    private bool locationContainsConcealedUnit;
    /// <summary>
    /// Starts true and is cleared by any concealed non-Dummy defender. It only matters when
    /// locationContainsConcealedUnit is true.
    /// </summary>
    private bool locationContainsDummyStack;

    public MovementRule(Phase phase_) : base(phase_)
    {
        priority = 150; // oFi = 160 : MMR = 150, MR = 150 : BR = 140, SCR = 140 : PFR = 110, EFR = 110 : APR = 90 
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        bool canPass = Test(actor);
        if (canPass)
        {
            vM.Display("EnableButton", new object[] { "Move" });
            // mfCost holds the highest cost of the units Test checked, which the move charges.
            tooltip = "Move infantry for MF cost " + mfCost;
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Move" });
        }
        return canPass;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        // Unlike MinimumMovementRule, the actor check here only runs when base.Test passed, so an
        // earlier tooltip is kept.
        if (canDo && actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_MOVEMENT_PLAYER;
            canDo = false;
        }

        if (canDo)
        {
            // Needs at least one of the actor's own counters selected and exactly one selected
            // location, the target.
            if (ww2t.selection.GetPlayerCounters(actor, actor).Count == 0 || ww2t.selection.GetLocations(actor).Count != 1)
            {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_AND_STACK;
                canDo = false;
            }
        }

        if (canDo)
        {
            location = ww2t.selection.GetLocations(actor) [0];
            List<PlayerCounter> playerCounters = ww2t.selection.GetPlayerCounters(actor, actor);

            movingUnits = new List<Unit>();
            // Reset per Test so that the maximum covers only this selection.
            mfCost = 0;
            originLocation = null;

            foreach (PlayerCounter pc in playerCounters)
            {
                if (pc.IsOffboard() && !pc.IsSetupTurn()) // hot seat
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
                    canDo = false;
                    break;
                }

                // The first counter fixes an origin adjacent to the target, and every later
                // counter must come from that same origin.
                if (originLocation == null)
                {
                    originLocation = pc.location;

                    if (!originLocation.IsADJACENT(location))
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_ADJACENT;
                        canDo = false;
                        break;
                    }
                } else if (originLocation != pc.location)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_UNITS_FROM_ONE_LOCATION;
                    canDo = false;
                    break;
                }

                // Support weapons are not added to movingUnits or costed. They only have to be
                // possessed.
                if (pc.Is(typeof(SupportWeapon)))
                {
                    SupportWeapon supportWeapon = (SupportWeapon)pc;
                    if (!supportWeapon.isPossessed)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_DESELECT_UNPOSSESSED_SUPPORT_WEAPON;
                        canDo = false;
                        break;
                    }
                } else if (pc.Is(typeof(Unit)))
                {
                    Unit unit = (Unit)pc;
                    
                    if (unit.hasMoveEnded)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_MOVE_ENDED;
                        canDo = false;
                        break;
                    }

                    if (unit.isPinned)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PINNED;
                        canDo = false;
                        break;
                    }

                    if (unit.hasPrepFired)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_PREP_FIRED;
                        canDo = false;
                        break;
                    }

                    if (unit.isBoundingFire)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BOUNDING_FIRE;
                        canDo = false;
                        break;
                    }

                    StackingLimit stackingLimit = location.stackingLimit; // might increment the entry cost
                    // SimulateAddCounter gives the extra entry cost that the target's stacking
                    // limit would charge for adding this unit.
                    float overStackEntryCost = stackingLimit.SimulateAddCounter(unit);

                    if (unit.Is(typeof(Infantry)))
                    {
                        Infantry infantry = (Infantry)unit;

                        if (infantry.isBroken)
                        {
                            tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_BROKEN;
                            canDo = false;
                            break;
                        }
                        else if (infantry.isTemporarilyImmobilized)
                        {
                            tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_TI;
                            canDo = false;
                            break;
                        }
                    }

                    // Terrain MF from the unit's own location into the target, plus over-stacking.
                    // For example, 2 terrain plus 1 over-stack gives 3, so a unit with 2 MF fails
                    // and the tooltip shows "MF: 3".
                    float unitMFCost = ww2t.terrainChart.GetMF(unit.location, location) + overStackEntryCost;
                    if (unit.mf < unitMFCost) 
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_NOT_ENOUGH_MF + " MF: " + unitMFCost;
                        canDo = false;
                        break;
                    }
                    // The stack's cost is the largest unit cost. Units costing 2 and 3 give 3.
                    mfCost = Mathf.Max(unitMFCost, mfCost);

                    movingUnits.Add(unit);
                }
            }

            // A selection of only support weapons leaves no units and fails here.
            if (canDo && movingUnits.Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_MOVEABLE_UNIT;
                canDo = false;
            }
    
            if (canDo)
            {
                // Any unconcealed defender in the target blocks the move. Concealed defenders only
                // set the flags used by Command_Move.
                defenderUnits = location.GetUnits(ww2t.scenario.defender);
                
                locationContainsConcealedUnit = false;
                locationContainsDummyStack = true;
                foreach (Unit unit in defenderUnits)
                {
                    if (unit.IsConcealed())
                    {
                        locationContainsConcealedUnit = true;

                        if (!unit.Is(typeof(Dummy))) { locationContainsDummyStack = false;  }
                    } else
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_ENEMY_UNITS_IN_LOCATION;
                        canDo = false;
                        break;
                    }
                }
            }

            if (canDo)
            {
                // QueryMovingStack compares the units with existing moving stacks, and a mix of
                // new and old units is refused.
                movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);

                if (movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW; // no splitting and joining!
                    canDo = false;
                } else {


                    // While a bypass is unfinished, no new stack may move. An existing stack that
                    // bypassed in its last move can go on only as a whole stack, or as a sub-stack
                    // that leaves behind only units unable to move. It must also enter a hex that
                    // BypassRule lists as enterable. An existing stack that did not bypass is not
                    // restricted here.
                    MovingStack lastUnfinishedBypassStack = ww2t.scenario.GetLastUnfinishedBypassStack();
                    if (lastUnfinishedBypassStack != null)
                    {
                        if (movingStackQuery.containsNewUnit)
                        {
                            tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
                            canDo = false;
                        } else
                        {
                            if (movingStackQuery.movingStack.HasBypassedDuringLastMove())
                            {
                                if (movingStackQuery.isSubStack && !movingStackQuery.isSubStackButOnlyWithoutUnitsIncapableOfMovement)
                                {
                                    tooltip = Tooltip.TOOLTIP_BYPASS_STACK_SPLIT;
                                    canDo = false;
                                }
                                else
                                {
                                    // Enterable hexes come from the unfinished bypass stack's last
                                    // location hex, the direction of its last bypassed hex side
                                    // and the direction of its last bypass.
                                    List<Hex> enterableHexes = BypassRule.GetEnterableHexesFromBypass(ww2t, lastUnfinishedBypassStack.GetLastLocation().hex, lastUnfinishedBypassStack.GetDirectionOfLastBypassedHexSide(), lastUnfinishedBypassStack.GetDirectionOfLastBypass());
                                    if (!enterableHexes.Contains(location.hex))
                                    {
                                        tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_ENTERABLE_HEXES;
                                        canDo = false;
                                    }
                                }

                            }
                        }
                    } else
                    {
                        // Dash restrictions are checked only when no bypass is unfinished. They
                        // mirror the bypass rules, but the target must match the location id
                        // stored in dashLocations.
                        MovingStack lastUnfinishedDashStack = ww2t.scenario.GetLastUnfinishedDashStack();
                        if (lastUnfinishedDashStack != null)
                        {
                            if (movingStackQuery.containsNewUnit)
                            {
                                tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
                                canDo = false;
                            } else
                            {
                                if (movingStackQuery.movingStack.HasDashedDuringLastMove())
                                {
                                    if (movingStackQuery.isSubStack && !movingStackQuery.isSubStackButOnlyWithoutUnitsIncapableOfMovement)
                                    {
                                        tooltip = Tooltip.TOOLTIP_DASH_STACK_SPLIT;
                                        canDo = false;
                                    } else if (movingStackQuery.movingStack.dashLocations[2] != location.id) {
                                        tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_ENTERABLE_LOC;
                                        canDo = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return canDo;
    }

    public void Command_Move(string actor)
    {
        // Re-running Test refreshes the cached fields from the current selection before they are
        // used.
        if (Test(actor))
        {
            mfCost = 0;

            float entryCost = 0;
            // The moving stack is reused or created from the query result, the units and the
            // origin.
            MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, originLocation);
            
            bool movingStackIsDummyStack = false;
            bool removeDummyUnits = false;
            bool returnMovingStackToOriginLocation = false;
            bool presentMovingStackUnitRemoveFromPlay = false;

            Location targetLocation = location;

            // Leaving the board takes precedence over concealment handling, and those units are
            // removed from play in the loop.
            if (!originLocation.hex.IsOffboard() && targetLocation.hex.IsOffboard()) // entering offboard
            {
                presentMovingStackUnitRemoveFromPlay = true;
            }
            else if (locationContainsConcealedUnit ) // most common event
            {
                // A moving dummy stack is revealed. Otherwise an all-Dummy defender stack is
                // removed, and any real concealed defender forces the stack back to its origin.
                if (movingStack.IsDummyStack()) // which one is the dumMMest?
                {
                    movingStackIsDummyStack = true; // moving dummy stack
                } 
                else if (this.locationContainsDummyStack)
                {
                    removeDummyUnits = true; // remove dummy stack at location
                }
                else
                {
                    returnMovingStackToOriginLocation = true;  // force return
                    targetLocation = originLocation;
                }
            } 

            // A stack that dashed in its last move has every unit's move ended in the loop.
            bool movedDuringDashPhase = movingStack.HasDashedDuringLastMove();

            foreach (var unit in movingStack.GetUnits())
            {                              
                // The cost is recomputed against the entered location rather than targetLocation,
                // so a stack forced back is still charged the cost of the location it tried to
                // enter.
                StackingLimit stackingLimit = location.stackingLimit;
                float overStackEntryCost = stackingLimit.SimulateAddCounter(unit);
                entryCost = ww2t.terrainChart.GetMF(unit.location, location) + overStackEntryCost;

                // The unit moves first, and only then is it removed from play or unconcealed.
                unit.Move(entryCost, targetLocation);
                if (presentMovingStackUnitRemoveFromPlay)
                {
                    unit.RemoveFromPlay();
                }
                else if (movingStackIsDummyStack)
                {
                    unit.Unconceal(); // white flag, you are known to enemy player
                }

                if (movedDuringDashPhase)
                {
                    unit.EndMove();
                    unit.Refresh();
                }

                // The stack is charged the largest per-unit entry cost.
                mfCost = Mathf.Max(entryCost, mfCost);                
            }

            // The stack records the step with the stack-wide cost, and its unit list is then
            // re-synced.
            movingStack.Move(targetLocation, mfCost);
            movingStack.SyncUnits(movingStack.GetUnits());

            // The offboard and moving-dummy cases show one event each and skip the concealment
            // checks and queued events.
            if (presentMovingStackUnitRemoveFromPlay)
            {
                ShowMovedOffboardEvent(ww2t, actor, originLocation, targetLocation); // view messages
            }
            else if (movingStackIsDummyStack)
            {
                ShowEnteredEnemyOccupiedLocationEvent(ww2t, actor, originLocation, targetLocation);
            }
            else
            {
                if (removeDummyUnits)
                {
                    // Unconcealing the defenders in the entered location removes the dummy stack
                    // found there.
                    foreach (Unit unit in defenderUnits)
                    {
                        unit.Unconceal();
                    }
                    ShowDummyStackRemovedEvent(ww2t, ww2t.scenario.defender, location);
                }
                else if (returnMovingStackToOriginLocation)
                {
                    ShowForcedBackEvent(ww2t, actor, targetLocation, movingStack.GetUnits());
                }

                // Concealment loss and reveal requests run after the move, and the stack is synced
                // again afterwards.
                ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
                concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(movingStack.GetUnits());
                concealmentCheck.RequestRevealEvent(movingStack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));
                movingStack.SyncUnits(movingStack.GetUnits());

                // Event 
                ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, targetLocation));
                // Blocking MF expenditure event labelled "Move", carrying the origin, the final
                // location and the stack's cost.
                ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Move", originLocation, targetLocation, mfCost));
            }

            // clean up
            ww2t.inspection.InspectPlayerCountersNew(targetLocation.hex);
            // Clears the location selection and re-evaluates the phase's UI for the GUI actor.
            ww2t.selection.DeselectAllLocations(actor);
            phase.Test_UI(ww2t.guiActor);
        } else
        {
            // Test failed, so the stored tooltip reason is logged.
            Log();
        }
    }

    /// <summary>
    /// Shows the tooltip holding the reason from the last Test.
    /// </summary>
    public void Command_AskCanMove(string actor, string item)
    {
        ShowTooltip(actor, item);
    }

    /// <summary>
    /// Shows the forced-back event at the location the stack ended in. Every unit returned by
    /// dice.RandomSelectUnits loses concealment and is listed by id.
    /// </summary>
    public static void ShowForcedBackEvent(WW2T ww2t, string actor, Location targetLocation, List<Unit> units)
    {
        ViewEvent viewEvent = new ViewEvent(targetLocation);
        viewEvent.AddLine();
        viewEvent.AddValue("Moving Stack forced back", Color.red);
        viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
        viewEvent.AddLine();
        viewEvent.AddValue("Tried to enter enemy occupied location");
        viewEvent.AddLine();

        viewEvent.AddValue("Unit(s) that lose concealment ");
        foreach (Unit unit in ww2t.dice.RandomSelectUnits(units))
        {
            unit.Unconceal();
            viewEvent.AddValue("#" + unit.id + " ");
        }
        viewEvent.AddLine();

        ww2t.game.vM.Display("ShowEvent", new object[] { viewEvent });
    }

	/// <summary>
	/// Event anchored on the origin location. The target is reported by hex x, y and location id.
	/// </summary>
	public static void ShowMovedOffboardEvent(WW2T ww2t, string actor, Location location, Location targetLocation)
	{
		ViewEvent viewEvent = new ViewEvent(location);
		viewEvent.AddLine();
		viewEvent.AddValue("Move to Offbard location", Color.red);
		viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
		viewEvent.AddLine();
		viewEvent.AddValue("Unit(s) removed from play");
		viewEvent.AddLine();
		viewEvent.AddValue("Hex " + targetLocation.hex.x + "," + targetLocation.hex.y + " Loc #" + targetLocation.id);
		ww2t.game.vM.Display("ShowEvent", new object[] { viewEvent });
	}

	/// <summary>
	/// Reports a moving dummy stack revealed on entering an occupied location. It is anchored on
	/// the origin, with the target given by hex and location id.
	/// </summary>
	public static void ShowEnteredEnemyOccupiedLocationEvent(WW2T ww2t, string actor, Location location, Location targetLocation)
	{
		ViewEvent viewEvent = new ViewEvent(location);
		viewEvent.AddLine();
		viewEvent.AddValue("Dummy stack removed", Color.red);
		viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
		viewEvent.AddLine();
		viewEvent.AddValue("Entered enemy occupied location");
		viewEvent.AddLine();
		viewEvent.AddValue("Hex " + targetLocation.hex.x + "," + targetLocation.hex.y + " Loc #" + targetLocation.id);
		ww2t.game.vM.Display("ShowEvent", new object[] { viewEvent });
	}

    /// <summary>
    /// The movement rules pass the defender side here, so the nationality shown is that of the side
    /// whose dummies were removed.
    /// </summary>
    public static void ShowDummyStackRemovedEvent(WW2T ww2t, string actor, Location location)
    {
        ViewEvent viewEvent = new ViewEvent(location);
        viewEvent.AddLine();
        viewEvent.AddValue("Enemy Dummy stack removed", Color.red);
        viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(actor), Color.blue);
        viewEvent.AddLine();
        viewEvent.AddValue("Enemy entered location");
        ww2t.game.vM.Display("ShowEvent", new object[] { viewEvent });
    }

}
