using System.Collections.Generic;
using System;

public class RallyRule : AbstractPhaseRule
{
    /// <summary>
    /// Filled in by Test and used by Command_Rally; the sum of the leader's leadership DRM and any
    /// terrain modifier.
    /// </summary>
    int rallyDRM;
    List<Infantry> infantriesToRally;
    Leader leaderThatRallies;
    Location rallyLocation;

    public RallyRule(Phase phase_)
        : base(phase_)
    {
        priority = 170;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        bool canDo = Test(actor);
        if (canDo)
        {
            vM.Display("EnableButton", new object[] { "Rally" });
            // Only the shared DRM is shown; the +4 for desperation morale is applied per unit when
            // the roll is made.
            tooltip = "Rally Unit(s) with DRM " + rallyDRM + " and possibly DM DRM per unit";      
        }
        else
        {
            vM.Display("DisableButton", new object[] { "Rally" });
        }

        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);
        
        // Reset on every call so nothing from an earlier selection leaks into the rally.
        infantriesToRally = new List<Infantry>();
        leaderThatRallies = null;
        rallyLocation = null;
        rallyDRM = 0;

        if (canDo)
        {
            if (ww2t.selection.GetPlayerCounters(actor, actor).Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_RALLY_SELECT;
                canDo = false;
            }
        }

        // R 180 Infantry eligible to Rally includes Good OrderInfantry, Good Order Leaders and 
        // any Infantry (or Leaders) currently eligible to Prep Fire
        // It is possible that none of the units currently eligible to Prep Fire may actually Prep Fire hence they are allowed to rally
        if (canDo)
        {
            foreach (PlayerCounter pc in ww2t.selection.GetPlayerCounters(actor, actor))
            {
                if (pc.IsOffboard())
                {
                    tooltip = Tooltip.TOOLTIP_OFFBOARD;
                    canDo = false;
                    break;
                }

                if (canDo)
                {
                    if (pc.Is(typeof(Infantry)))
                    {
                        if (pc.Is(typeof(Leader)))
                        {
                            Leader leader = (Leader)pc;

                            if (!leader.IsInGoodOrder())
                            {
                                tooltip = Tooltip.TOOLTIP_RALLY_LEADER_GOOD_ORDER;
                                canDo = false;
                                break;
                            }

                            // The first leader found sets the DRM and the location, and a second
                            // leader fails the test.
                            if (leaderThatRallies == null)
                            {
                                leaderThatRallies = leader;

                                // R 177 Infantry that Rally together are in the same Location as the leader 
                                // and gain the Leadership Modifier of one of the Leaders if present rule (but not a generic Leader not declared a leader?)
                                rallyDRM += leaderThatRallies.GetLeadershipDRM();

                                // The location is taken from whichever selected counter comes
                                // first; every later counter has to match it.
                                if (rallyLocation == null)
                                {
                                    rallyLocation = leaderThatRallies.location;
                                }
                                else
                                {
                                    if (rallyLocation != leaderThatRallies.location)
                                    {
                                        tooltip = Tooltip.TOOLTIP_RALLY_SAME_LOCATION;
                                        // No break here, so the loop goes on and a later failure
                                        // can overwrite this tooltip.
                                        canDo = false;
                                    }
                                }
                            }
                            else
                            {
                                // R 177 Infantry that Rally together are in the same Location as the leader and gain the 
                                // Leadership Modifier of one of the Leaders if present (not all).
                                tooltip = Tooltip.TOOLTIP_RALLY_ONLY_ONE_LEADER;
                                canDo = false;
                                break;
                            }
                        }
                        else
                        {
                            Infantry infantry = (Infantry)pc;

                            // Only broken non-leader infantry can be rallied; a selected
                            // good-order non-leader fails the whole selection.
                            if (infantry.isBroken)
                            {
                                // nevertheless if already done during enemy rally phase, this could still be true, so look for leader id in attmepted rally
                                // in scenario - applies to all.
                                if (ww2t.scenario.infantriesAttemptedRally.Contains(infantry.id))
                                {
                                    // R 179 Infantry (always Broken) that are Leaderless are only allowed one attempt to Rally
                                    tooltip = Tooltip.TOOLTIP_RALLY_ONLY_ONCE;
                                    canDo = false;
                                    break;
                                }

                                infantriesToRally.Add(infantry);
                                if (rallyLocation == null)
                                {
                                    rallyLocation = infantry.location;
                                }
                                else
                                {
                                    if (rallyLocation != infantry.location)
                                    {
                                        tooltip = Tooltip.TOOLTIP_RALLY_SAME_LOCATION;
                                        canDo = false;
                                    }
                                }
                            }
                            else
                            {
                                tooltip = Tooltip.TOOLTIP_RALLY_ONLY_BROKEN;
                                canDo = false;
                                break;
                            }
                        }
                    }
                }
            }
        }

        // must be one leader and one broken unit to rally
        if (canDo)
        {
            // A rally needs exactly one good-order leader plus at least one broken unit.
            if (leaderThatRallies == null || infantriesToRally.Count == 0)
            {
                tooltip = Tooltip.TOOLTIP_RALLY_SELECT;
                canDo = false;
            }
        }


        if (canDo)
        {
            // R 176 Table 9 Conditions on the TEM
            // R 177 Infantry that Rally together are in the same Location as the leader and gain the Leadership Modifier of 
            // the highest a Leader if present.
            if (rallyLocation.terrain.Is(typeof(Building)) || rallyLocation.terrain.Is(typeof(Wood)))
            {
                // Building or wood lowers the DRM by 1; for example, a leader DRM of -1 in a wood
                // gives -2.
                rallyDRM--;
            }
        }

        return canDo;
    }

    public void Command_Rally(string actor)
    {
        if (Test(actor))
        {
            // Rally DRM for leader, terrain, FP 

			ViewEvent viewEvent = new ViewEvent(rallyLocation);
            int lineIndex = viewEvent.AddLine();
            viewEvent.AddValue(lineIndex, "Rally", UnityEngine.Color.black);
            viewEvent.AddValue(lineIndex, ww2t.scenario.GetNationalityBySide(actor), UnityEngine.Color.blue);

            int numCR = 0;
            int numRallied = 0;
            int numFail = 0;

            foreach (Infantry infantry in infantriesToRally)
            {
                lineIndex = viewEvent.AddLine();

                // Each unit rolls 2 dice on its own, while the shared DRM stays the same for all
                // of them.
                DiceRoll diceRoll = ww2t.dice.Roll(2);
                int rallyDR = diceRoll.sum;
                int dmDRM = 0;
                int result = 0;

                // original DR of 12 results in Casualty Reduction
                if (rallyDR == 12)
                {
                    vM.Log("Infantry: " + infantry.id + " Rally attempt failed with original DR of 12 which results in Casualty Reduction");

                    Infantry casualtyReduced = infantry.CasualtyReduction(false);
                    numCR++;

                    if (casualtyReduced != null)
                    {
                        // The id of the reduced unit is the one recorded, since casualty reduction
                        // may hand back another counter or null.
                        ww2t.scenario.infantriesAttemptedRally.Add(casualtyReduced.id);
                    }
                }
                else
                {
                    // R 146 MMC's in Desperation Morale that attempt to Rally DRM +4 (it is not limited by module all or french)
                    if (infantry.isDesperationMorale == true)
                    {
                        dmDRM = 4;
                    }

                    result = rallyDR + rallyDRM + dmDRM;

                    // Success when the modified roll is at most broken morale; for example, DR 7
                    // with DRM -1 gives 6, which rallies against morale 6 and fails against morale
                    // 5.
                    if (result <= infantry.brokenMorale)
                    {
                        infantry.Rally();
                        numRallied++;
                        vM.Log("Infantry: " + infantry.id + " succeeded in Rally with original DR/final DR of " + rallyDR + "/" + result);
                    }
                    else
                    {
                        numFail++;
                        vM.Log("Infantry: " + infantry.id + " Rally attempt failed with original DR/final DR of " + rallyDR + "/" + result);
                    }

                    // Each attempt is recorded, successful or not, so the same unit cannot try
                    // again.
                    ww2t.scenario.infantriesAttemptedRally.Add(infantry.id);
                }

                // Shows the sign of the combined DRM on its own, followed by its absolute value.
                viewEvent.AddValue(lineIndex, infantry.GetType().ToString() + " #" + infantry.id + "  Morale " + infantry.brokenMorale + " DR " + rallyDR + (rallyDRM + dmDRM < 0 ? " -" : " +") + Math.Abs(rallyDRM + dmDRM) + " DRM = ", UnityEngine.Color.black);
                viewEvent.AddValue(lineIndex, result.ToString(), UnityEngine.Color.black);
            }

            // display all rally die rolls
            lineIndex = viewEvent.AddLine();
            viewEvent.AddValue(lineIndex, "Rallied " + numRallied.ToString() + " Failed " + numFail.ToString() + " CR " + numCR.ToString(), UnityEngine.Color.red);
            ww2t.game.vM.Display("ShowEvent", new object[] { viewEvent });


            ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);

            List<Unit> revealedByFireUnits = new List<Unit>();
            // Only the leader is put forward for the concealment loss and reveal checks.
            revealedByFireUnits.Add(leaderThatRallies);

            // destroyed check - for FPF unidentified targets
            concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(revealedByFireUnits, true, false);

            concealmentCheck.RequestRevealEvent(revealedByFireUnits, actor, ww2t.scenario.GetOtherSide(actor));

            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
    }

    public void Command_AskCanRally(string actor, string item)
    {
        ShowTooltip(actor, item);
    }
}
