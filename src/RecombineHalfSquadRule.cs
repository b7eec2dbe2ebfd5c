/*
 * Merges two selected half squads into one squad under a single Good Order leader. Test rebuilds
 * halfSquads and leader from the current selection on every call. It rejects offboard units, a
 * second leader, units not in Good Order, units already in the scenario's recombine list, and half
 * squads whose clazz or variant differs from the first one seen. Test_UI uses Test to enable or
 * disable the button, and Command_RecombineHalfSquad reruns Test before acting, so it only merges
 * on a passing check. After the merge, the squad and leader ids are recorded and both units go
 * through the concealment check.
 */
using System.Collections.Generic;
using System;

public class RecombineHalfSquadRule : AbstractPhaseRule
{
    /// <summary>
    /// Filled by Test in selection order; Command merges index 0 with index 1, so it depends on
    /// Test having confirmed exactly two entries.
    /// </summary>
    List<HalfSquad> halfSquads;
    Leader leader;

    public RecombineHalfSquadRule(Phase phase_)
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
            vM.Display("EnableButton", new object[] { "Recombine Half Squad" });
            tooltip = "Recombine Half Squads as their sole action";

        }
        else
        {
            vM.Display("DisableButton", new object[] { "Recombine Half Squad" });
        }

        return canDo;
    }

    public override bool Test(string actor)
    {
        canDo = base.Test(actor);

        // Reset before anything else so a failed or earlier check leaves no units from a previous
        // selection behind.
        halfSquads = new List<HalfSquad>();
        leader = null;

        if (canDo)
        {
            // Stays empty until the first half squad is read. Each later half squad must match
            // both values: if the first sets clazz A, a second with clazz B fails with the clazz
            // tooltip.
            string halfSquadClazz = string.Empty;
            string halfSquadVariant = string.Empty;

            // R 200 A Recombine Leader engages in no other activity the whole turn except observation activity right after the Advancing Fire Phase (but not after Defensive Fire). 
            // If a Personaldn is split by a failed Infantry Fire Phase Good Order DR, this is allowed after that Fire fizzles. 
            foreach (Unit unit in ww2t.selection.GetUnits(actor, actor))
            {
                if (unit.IsOffboard())
                {
                    tooltip = Tooltip.TOOLTIP_OFFBOARD;
                    canDo = false;
                    break;
                }

                if (canDo)
                {
                    // Units that are not Infantry, or Infantry that is neither Leader nor
                    // HalfSquad, pass this loop unchecked. The count check below rejects them
                    // because the selection must hold exactly three units.
                    if (unit.Is(typeof(Infantry)))
                    {
                        if (unit.Is(typeof(Leader)))
                        {
                            if (leader != null)
                            {
                                tooltip = Tooltip.TOOLTIP_RALLY_ONLY_ONE_LEADER;
                                canDo = false;
                                break;
                            }

                            leader = (Leader)unit;

                            if (!leader.IsInGoodOrder())
                            {
                                tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_LEADER_GOOD_ORDER;
                                canDo = false;
                                break;
                            }

                            // The ids here are added by Command after a successful merge, so a
                            // leader used once can't lead another recombine.
                            if (ww2t.scenario.infantriesAttemptedRecombine.Contains(leader.id))
                            {
                                tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_ONLY_ONCE;
                                canDo = false;
                                break;
                            }

                        }
                        else if (unit.Is(typeof(HalfSquad)))
                        {
                            HalfSquad halfSquad = (HalfSquad)unit;

                            if (!halfSquad.IsInGoodOrder())
                            {
                                tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_SQUAD_GOOD_ORDER;
                                canDo = false;
                                break;
                            }

                            if (ww2t.scenario.infantriesAttemptedRecombine.Contains(halfSquad.id))
                            {
                                tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_ONLY_ONCE;
                                canDo = false;
                                break;
                            }

                            if (halfSquadClazz == string.Empty)
                            {
                                halfSquadClazz = halfSquad.clazz;
                                halfSquadVariant = halfSquad.variant;
                            }
                            else if (halfSquad.clazz != halfSquadClazz || halfSquad.variant != halfSquadVariant)
                            {
                                tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_CLAZZ;
                                canDo = false;
                                break;
                            }

                            halfSquads.Add(halfSquad);
                        }
                    }
                }
            }
        }

        // must be one leader and two half squads
        if (canDo)
        {
            // Counting the whole selection catches extra units the loop let through. A leader, two
            // half squads and a squad give a count of 4 and fail here.
            if (ww2t.selection.GetUnits(actor, actor).Count != 3 || halfSquads.Count != 2 || leader == null)
            {
                tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_SELECT;
                canDo = false;
            }
        }

        // all half squads occupy the same Location as the leader
        if (canDo)
        {
            // The half squads are not compared with each other; each matching the leader's
            // location means they all share one.
            foreach (HalfSquad halfSquad in halfSquads)
            {
                if (halfSquad.location != leader.location)
                {
                    tooltip = Tooltip.TOOLTIP_RECOMBINE_HALF_SQUAD_LOCATION;
                    canDo = false;
                    break;
                }
            }
        }
        return canDo;
    }

    public void Command_RecombineHalfSquad(string actor)
    {
        if (Test(actor))
        {
            // Called on the first half squad with the second as the argument; the returned squad
            // is the unit logged and recorded below.
            Squad squad = halfSquads[0].Recombine(halfSquads[1]);

            vM.Log("Half Squads recombined into Squad # " + squad.id);

            // SSR
            ww2t.scenario.infantriesAttemptedRecombine.Add(squad.id);
            // Recording the new squad's id, not the half squads' ids, marks the merged unit. The
            // leader's id makes Test refuse this leader afterwards.
            ww2t.scenario.infantriesAttemptedRecombine.Add(leader.id);


            ConcealmentCheck concealmentCheck = new ConcealmentCheck(ww2t);

            // mark the leader too as in my opinion he was still seen
            List<Unit> revealedByFireUnits = new List<Unit>();
            // Leader and squad both go into the loss check and the reveal request aimed at the
            // other side.
            revealedByFireUnits.Add(leader);
            revealedByFireUnits.Add(squad);

            // destroyed check - for FPF unidentified targets
            concealmentCheck.CheckLossWhileInLOSOfGoodOrderEnemyGroundUnit(revealedByFireUnits, true, false);

            concealmentCheck.RequestRevealEvent(revealedByFireUnits, actor, ww2t.scenario.GetOtherSide(actor));

            // Called on the phase after the merge so its UI reflects the changed units.
            phase.Test_UI(ww2t.guiActor);
        }
        else
        {
            Log();
        }
    }

    public void Command_AskCanRecombineHalfSquad(string actor, string item)
    {
        // The tooltip shown is whatever text the most recent Test or Test_UI left in the tooltip
        // field.
        ShowTooltip(actor, item);
    }
}
