/*
 * Lets the attacking side move a selected stack into an adjacent location by spending all of each
 * unit's movement factors (MF), whatever the terrain would cost. Test checks the actor, the
 * selection and each unit, and caches the target, origin, moving units, defender units and
 * concealment flags in fields. Command_MinimumMove re-runs Test and then acts only on those cached
 * fields. It resolves entry into a location with concealed defenders and leaves every moved unit
 * pinned, exhausted and done moving. It then runs concealment checks and queues residual firepower
 * and MF expenditure events, using the static event helpers on MovementRule.
 */
using UnityEngine;
using System.Collections.Generic;

public class MinimumMovementRule : AbstractPhaseRule
{

    /// <summary>
    /// Largest MF charged to any unit in the last minimum move. It is reset to 0 at the start of
    /// each command and raised with Mathf.Max, so units with 4 and 6 MF leave it at 6.
    /// </summary>
    public float mfCost;

    /// <summary>
    /// This field and the six after it are written by Test and read by Command_MinimumMove. They
    /// only describe the current selection right after a passing Test.
    /// </summary>
    private Location location;
    private Location originLocation;
    private List<Unit> movingUnits;
    private List<Unit> defenderUnits;
    private MovingStackQuery movingStackQuery;
    /// <summary>
    /// Set to true once any defender unit in the target location is concealed.
    /// </summary>
    private bool locationContainsConcealedUnit;
    /// <summary>
    /// Starts true and is cleared by any concealed non-Dummy defender. It is therefore also true
    /// when the target holds no defenders, so it only matters when locationContainsConcealedUnit is
    /// set.
    /// </summary>
    private bool locationContainsDummyStack;

    public MinimumMovementRule(Phase phase_) : base(phase_)
    {
        // Uses the same priority value, 150, as MovementRule.
        priority = 150; // oFi = 160 : MMR = 150, MR = 150 : BR = 140, SCR = 140 : PFR = 110, EFR = 110 : APR = 90 
    }

    /// <summary>
    /// Adds nothing to the base initialization.
    /// </summary>
    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    /// <summary>
    /// Runs Test and enables or disables the "Minimum Move" button. On failure the tooltip keeps
    /// the reason Test stored.
    /// </summary>
    public override bool Test_UI(string actor)
    {
        bool canPass = Test(actor);
        if (canPass)
        {
            vM.Display("EnableButton", new object[] { "Minimum Move" });
            tooltip = "Minimum Move infantry for MF cost all";
        } else
        {
            vM.Display("DisableButton", new object[] { "Minimum Move" });
        }
        return canPass;
    }

    public override bool Test(string actor)
    {
        // The base result seeds canDo, and every later check can only clear it.
        canDo = base.Test(actor);

        // This check runs even when base.Test already failed, so for a non-attacker the
        // movement-player tooltip replaces any earlier one.
        if (actor != ww2t.scenario.attacker)
        {
            tooltip = Tooltip.TOOLTIP_MOVEMENT_PLAYER;
            canDo = false;
        }

        if (canDo)
        {
            // Needs at least one of the actor's own counters selected and exactly one selected
            // location, which becomes the target.
            if (ww2t.selection.GetPlayerCounters(actor, actor).Count == 0 || ww2t.selection.GetLocations(actor).Count != 1)
            {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_HEX_AND_STACK;
                canDo = false;
            }
        }

        if (canDo)
        {
            location = ww2t.selection.GetLocations(actor)[0];
            List<PlayerCounter> playerCounters = ww2t.selection.GetPlayerCounters(actor, actor);

            // Reset on every Test so that counters left over from an earlier selection are not
            // carried into this one.
            movingUnits = new List<Unit>();
            originLocation = null;

            foreach (PlayerCounter pc in playerCounters)
            {
                // Offboard counters may only take part on the setup turn.
                if (pc.IsOffboard() && !pc.IsSetupTurn()) // hot seat
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_OFFBOARD;
                    canDo = false;
                    break;
                }

                // The first counter fixes the origin, which must be adjacent to the target. Every
                // later counter must share that origin, so counters picked from two different
                // hexes fail with the one-location tooltip.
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

                // Support weapons are never added to movingUnits. They only have to be possessed
                // to pass.
                if (pc.Is(typeof(SupportWeapon)))
                {
                    SupportWeapon supportWeapon = (SupportWeapon)pc;
                    if (!supportWeapon.isPossessed)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_SW_UNPOSSESSED;
                        canDo = false;
                        break;
                    }
                } else if (pc.Is(typeof(Unit)))
                {
                    Unit unit = (Unit)pc;
                    
                    // Each unit check stops the loop at the first failure, so the tooltip reports
                    // only the first problem in selection order.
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

                    // A minimum move is only allowed for units that have not yet spent any MF.
                    if (unit.mfSpent > 0)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_ALREADY_SPENT_MF;
                        canDo = false;
                        break;
                    }

                    // Requires at least 1 MF, so a unit with 0.5 MF is rejected.
                    if (unit.mf < 1)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_UNIT_NEEDS_ONE_MF;
                        canDo = false;
                        break;
                    }

                    movingUnits.Add(unit);
                }
            }

            // A selection made up only of support weapons reaches this point with no units and
            // fails here.
            if (canDo && movingUnits.Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_MOVEMENT_SELECT_MOVEABLE_UNIT;
                canDo = false;
            }
    
            if (canDo)
            {
                // Any unconcealed defender in the target blocks the move. A lone concealed Dummy
                // sets both flags true. A concealed Dummy plus a concealed non-Dummy unit leaves
                // the dummy flag false.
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
                // new and old units is refused. After that the move is blocked while any bypass or
                // dash stack is unfinished. Bypass is checked first, so its tooltip wins when both
                // are unfinished.
                movingStackQuery = ww2t.scenario.QueryMovingStack(movingUnits);

                if (movingStackQuery.containsNewUnit && movingStackQuery.containsOldUnit)
                {
                    tooltip = Tooltip.TOOLTIP_MOVEMENT_STACK_OLD_AND_NEW; // no splitting and joining!
                    canDo = false;
                } else
                {
                    MovingStack lastUnfinishedBypassStack = ww2t.scenario.GetLastUnfinishedBypassStack();
                    if (lastUnfinishedBypassStack != null)
                    {
                        tooltip = Tooltip.TOOLTIP_MOVEMENT_BYPASS_NOT_ENDED;
                        canDo = false;
                    } else
                    {
                        MovingStack lastUnfinishedDashStack = ww2t.scenario.GetLastUnfinishedDashStack();
                        if (lastUnfinishedDashStack != null)
                        {
                            tooltip = Tooltip.TOOLTIP_MOVEMENT_DASH_NOT_ENDED;
                            canDo = false;
                        }
                    }
                }
            }
        }

        return canDo;
    }

    /// <summary>
    /// Executes the minimum move chosen by the current selection, or logs the failure reason.
    /// </summary>
    public void Command_MinimumMove(string actor)
    {
        // Re-running Test refreshes every cached field from the current selection before the
        // command reads them.
        if (Test(actor))
        {
            mfCost = 0;

            float entryCost = 0;
            // The moving stack is either reused or created from the query result, the units and
            // the origin.
            MovingStack movingStack = ww2t.scenario.GetMovingStack(movingStackQuery, movingUnits, originLocation);
            
            bool movingStackIsDummyStack = false;
            // Set only in the branch where the moving stack is not itself a dummy.
            bool removeDummyUnits = false;
            bool returnMovingStackToOriginLocation = false;
            bool presentMovingStackUnitRemoveFromPlay = false;

            // The target can be swapped back to the origin below, while location keeps the entered
            // location for the dummy-removal event.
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

            // Every unit is charged its full mf, whatever the terrain.
            foreach (var unit in movingStack.GetUnits())
            {                              
                // A minimum move spends all the unit's MF, whatever the terrain.
                entryCost = unit.mf;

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

                // Pinned, exhausted and hasMoveEnded, so a later Test rejects these units with the
                // move-ended or pinned tooltip.
                unit.Pin();
                unit.Exhaust();
                unit.hasMoveEnded = true;

                unit.Refresh();              

                // The stack is charged the largest per-unit cost. Units with 3 and 5 MF give 5.
                mfCost = Mathf.Max(entryCost, mfCost);                
            }

            // The stack records the step with the stack-wide cost, and then its unit list is
            // re-synced.
            movingStack.Move(targetLocation, mfCost);
            movingStack.SyncUnits(movingStack.GetUnits());

            // The offboard and moving-dummy cases each show one event and skip the concealment
            // checks and queued events.
            if (presentMovingStackUnitRemoveFromPlay)
            {
                MovementRule.ShowMovedOffboardEvent(ww2t, actor, originLocation, targetLocation); // view messages
            }
            else if (movingStackIsDummyStack)
            {
                MovementRule.ShowEnteredEnemyOccupiedLocationEvent(ww2t, actor, originLocation, targetLocation);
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
                    MovementRule.ShowDummyStackRemovedEvent(ww2t, ww2t.scenario.defender, location);
                }
                else if (returnMovingStackToOriginLocation)
                {
                    MovementRule.ShowForcedBackEvent(ww2t, actor, targetLocation, movingStack.GetUnits());
                }

                // Concealment loss and reveal requests run after the move. The stack is synced
                // again so that it reflects any unit changes.
                ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);
                concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(movingStack.GetUnits());
                concealmentCheck.RequestRevealEvent(movingStack.GetUnits(), actor, ww2t.scenario.GetOtherSide(actor));
                movingStack.SyncUnits(movingStack.GetUnits());

                // Event 
                ww2t.scenario.QueueEvent(new WW2TResidualFirepowerEvent(WW2TEvent.NON_BLOCKING, ww2t.scenario.attacker, targetLocation));
                // Blocking MF expenditure event labelled "Minimum Move". When the stack was forced
                // back, origin and target are the same location.
                ww2t.scenario.QueueEvent(new WW2TMFExpenditureInMovementPhaseEvent(WW2TEvent.BLOCKING, ww2t.scenario.attacker, "Minimum Move", originLocation, targetLocation, mfCost));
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
    /// Shows the tooltip, which holds the reason from the last Test or Test_UI run.
    /// </summary>
    public void Command_AskCanMinimumMove(string actor, string item)
    {
        ShowTooltip(actor, item);
    }

}
