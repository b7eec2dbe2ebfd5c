/*
 * Lets the attacker mop up a building of more than one location. The selected good-order multi-man
 * counters (MMC) in one building become temporarily immobilized (TI). Dummies there are
 * unconcealed, and hidden defenders become concealed. Only if no concealed defender remains are
 * broken defenders killed and the building handed to the attacker. Test caches the MMCs, the
 * building, the qualifying defender units and the defender-controlled ground-level locations, and
 * Command_MopUp re-runs Test before using them. Building ids are recorded in
 * scenario.buildingsMoppedUp, so each building passes Test only until its first mop-up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MopUpRule : AbstractPhaseRule
{

    /// <summary>
    /// MMCs collected by Test, all standing in the same building.
    /// </summary>
    private List<MMC> mmcs;
    private Building building;
    /// <summary>
    /// Ground-level locations of the building that the defender controls, used for the distance
    /// test.
    /// </summary>
    private List<Location> defenderControlledGroundLevelLocations;
    /// <summary>
    /// Defenders in the building that are concealed, broken or hidden. Any other defender makes
    /// Test fail before it is added.
    /// </summary>
    private List<Unit> enemyUnits;

    public MopUpRule(Phase phase_) : base(phase_)
    {
        // Priority 180 in the rule ordering listed beside it.
        priority = 180; // DI Phase: 200, FI = 180, MU = 180 : SSI = 160, OF = 160 : AMR =150, FMR = 150 : BR = 140, SCR = 140 : PFR = 110, EFR = 110 : SR = 90, APR = 90 
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    /// <summary>
    /// Runs Test and toggles the "Mop Up Building" button.
    /// </summary>
    public override bool Test_UI(string actor)
    {
        bool canPass = Test(actor);
        if (canPass)
        {
            vM.Display("EnableButton", new object[] { "Mop Up Building" });
            tooltip = "Mop Up building, becomes TI";
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Mop Up Building" });
        }
        return canPass;
    }

    public override bool Test(string actor)
    {
        // The base result seeds canDo, and every later check can only clear it.
        canDo = base.Test(actor);

        if (canDo)
        {
            if (actor != ww2t.scenario.attacker)
            {
                tooltip = Tooltip.TOOLTIP_MOPUP_ACTOR;
                canDo = false;
            }
        }

        if (canDo)
        {
            // At least one of the actor's own units must be selected.
            if (ww2t.selection.GetUnits(actor, actor).Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_MOPUP_SELECT;
                canDo = false;
            }
        }

        if (canDo)
        {
            mmcs = new List<MMC>();

            building = null;
            // The checks run in order, and the first failing unit sets the tooltip and ends the
            // loop.
            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor))
            {
                if (unit.IsOffboard())
                {
                    tooltip = Tooltip.TOOLTIP_MOPUP_OFFBOARD;
                    canDo = false;
                    break;
                }

                if (unit.isPinned)
                {
                    tooltip = Tooltip.TOOLTIP_MOPUP_PINNED;
                    canDo = false;
                    break;
                }

                if (!unit.IsInGoodOrder())
                {
                    tooltip = Tooltip.TOOLTIP_MOPUP_GOOD_ORDER;
                    canDo = false;
                    break;
                }

                if (unit.hasPrepFired || unit.isBoundingFire)
                {
                    tooltip = Tooltip.TOOLTIP_MOPUP_FIRE;
                    canDo = false;
                    break;
                }
                if (!unit.Is(typeof(MMC)))
                {
                    tooltip = Tooltip.TOOLTIP_MOPUP_MMC;
                    canDo = false;
                    break;
                }

                // The unit's terrain must be a Building, and every unit must be in the same
                // Building instance. For example, two MMCs in different buildings fail with the
                // same-building tooltip.
                if (!unit.location.terrain.Is(typeof(Building)))
                {
                    tooltip = Tooltip.TOOLTIP_MOPUP_NOT_IN_BUILDING;
                    canDo = false;
                    break;
                }
                mmcs.Add((MMC)unit);

                Building candidateBuilding = (Building)unit.location.terrain;
                if (building == null)
                {
                    building = candidateBuilding;
                } else if (building != candidateBuilding) 
                { 
                    tooltip = Tooltip.TOOLTIP_MOPUP_SAME_BUILDING;
                    canDo = false;
                    break;
                }
            }
        }

        // building is non-null here, because a passing loop saw at least one unit. A building with
        // a single location is refused.
        if (canDo && building.locations.Count == 1)
        {
            tooltip = Tooltip.TOOLTIP_MOPUP_MULTI_LOC_BUILDING;
            canDo = false;
        }

        // A building already in buildingsMoppedUp is refused. Command_MopUp adds the id after each
        // mop-up.
        if (canDo && ww2t.scenario.buildingsMoppedUp.Contains(building.id))
        {
            tooltip = Tooltip.TOOLTIP_MOPUP_BUILDING_ALREADY;
            canDo = false;
        }

        // Are there enemy Troops at Building?
        if (canDo)
        {
            defenderControlledGroundLevelLocations = new List<Location>();

            enemyUnits = new List<Unit>();
            foreach (Location location in building.locations)
            {
                // A defender that is not concealed, not broken and not hidden blocks the mop-up.
                // The inner break is followed by the outer one so the scan stops completely.
                if (location.ContainsEnemyUnit(ww2t.scenario.defender))
                {
                    foreach (Unit unit in location.GetUnits(ww2t.scenario.defender))
                    {
                        if ( !unit.IsConcealed() && !unit.isBroken && !unit.IsHidden()) 
                        { 
                            tooltip = Tooltip.TOOLTIP_MOPUP_ENEMY_UNIT;
                            canDo = false;
                            break;
                        }
                        enemyUnits.Add(unit);
                    }
                    if (!canDo)
                    {
                        break;
                    }
                }
                // Control is collected for every ground-level location, whether or not defenders
                // stand there.
                if (location.IsOnGroundLevel() && location.IsControlledBy(ww2t.scenario.defender)) 
                { 
                    defenderControlledGroundLevelLocations.Add(location);
                }
            }
        }

        // Is Infantry adjacent to a location that is controlled by the enemy at ground level?
        if (canDo)
        {
            // Each MMC must be within hex distance 2 of some defender-controlled ground-level
            // location. If there are none, every MMC fails. An MMC at distance 3 from the nearest
            // one gives the distance tooltip.
            foreach (MMC mmc in mmcs)
            {
                bool successfulDistanceTest = false;
                foreach (Location location in defenderControlledGroundLevelLocations)
                {
                    if (mmc.location.hex.DistanceFrom(location.hex) <= 2) 
                    {
                        successfulDistanceTest = true;
                        break;
                    }
                }
                if (!successfulDistanceTest)
                {
                    tooltip = Tooltip.TOOLTIP_MOPUP_DISTANCE;
                    canDo = false;
                    break;
                }
            }
        }

        return canDo;
    }

    public void Command_MopUp(string actor)
    {
        if (Test(actor))
        {
            // TI the Infantry
            foreach (MMC mmc in mmcs)
            {
                // Every mopping MMC becomes TI whatever the outcome.
                mmc.TI();
                mmc.Refresh();
            }

            bool stillConcealedEnemyUnitLeft = false;
            List<Unit> brokenEnemyUnits = new List<Unit>();

            // Dummy is tested first, so dummies are unconcealed instead of counting as concealed.
            // Concealed units and hidden units, which are turned concealed here, both keep the
            // building from falling. Broken units are only gathered.
            foreach (Unit unit in enemyUnits)
            {
                if (unit.Is(typeof(Dummy)))
                {
                    unit.Unconceal();
                    vM.Log("Removed Dummy Unit # " + unit.id);
                } else if (unit.IsConcealed())
                {
                    stillConcealedEnemyUnitLeft = true;
                }
                else if (unit.IsHidden()) 
                {
                    unit.Unhide();
                    unit.Conceal();
                    unit.Refresh();
                    stillConcealedEnemyUnitLeft = true;
                    vM.Log("Hidden Unit # " + unit.id + " now concealed");
                } 
                else if (unit.isBroken) // add these for removal
                {
                    brokenEnemyUnits.Add(unit);
                }
            }

            // The event is anchored on the first MMC's location, and mmcs is non-empty after a
            // passing Test.
            ViewEvent viewEvent = new ViewEvent(mmcs[0].location);
            viewEvent.AddLine();
            viewEvent.AddValue("Mop Up building" );
            viewEvent.AddValue(ww2t.scenario.GetNationalityBySide(ww2t.scenario.attacker), Color.blue);
            viewEvent.AddLine();

            // Broken defenders are killed and control changes only when no concealed defender is
            // left. For example, one hidden unit found this time leaves the building uncaptured.
            if (!stillConcealedEnemyUnitLeft)
            {
                // Killing broken enemy units
                foreach (Unit unit in brokenEnemyUnits)
                {
                    unit.KillInAction();
                    vM.Log("Removed broken enemy Unit # " + unit.id);
                }
                
                building.SetControl(ww2t.scenario.attacker);
                viewEvent.AddValue("Building # " + building.id + " under control");
            } else
            {
                viewEvent.AddValue("Still concealed enemy Units remaining");
            }
            

            ww2t.game.vM.Display("ShowEvent", new object[] { viewEvent });

            // The id is recorded even when concealed defenders remained, so this building fails
            // every later mop-up Test.
            ww2t.scenario.buildingsMoppedUp.Add(building.id);

            // Re-evaluates the phase's UI after the change.
            phase.Test_UI(ww2t.guiActor);
        } else
        {
            // Test failed, so the stored reason is logged.
            Log();
        }

    }

    /// <summary>
    /// Shows the tooltip holding the reason from the last Test.
    /// </summary>
    public void Command_AskCanMopUp(string actor, string item)
    {
        ShowTooltip(actor, item);
    }

}
