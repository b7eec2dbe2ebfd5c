/*
 * Toggles whether one of the actor's close-combat groups attacks, at a close-combat location given
 * by hex coordinates and location type. The Test overload checks, in this order: the hex, that the
 * location is a close-combat location, that the combat is unresolved and not yet submitted by this
 * actor, and the row index. It hands the combat and row back through ref parameters.
 * Command_SwitchCCAttackMode flips isAttacking in the attacker's or defender's group list, by
 * side, and refreshes the close-combat view.
 */
using UnityEngine;

public class SwitchCCAttackModeRule : AbstractPhaseRule
{

    public SwitchCCAttackModeRule(Phase phase_) : base(phase_) {
        priority = 100;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public override bool Test_UI(string actor)
    {
        // This calls the one-argument Test, so it sets the tooltip without checking any location
        // or row.
        bool everything_is_ok = Test(actor);
        if (everything_is_ok) {
            tooltip = "Switch Attack Mode";
        }
        return everything_is_ok;
    }

    /// <summary>
    /// The row index is parsed from text. Row 0 up to the last of the actor's own groups is
    /// accepted. A parse failure gives the invalid-row tooltip instead of throwing.
    /// </summary>
    public bool Test(string actor, string x_, string y_, string locationType, string rowIx_,
                     ref CloseCombatAttack ccA, ref int rowIx)
    {
        canDo = base.Test(actor);

        Hex hex = null;
        if (canDo) {
            hex = ww2t.map.GetHex(x_, y_);
            // Coordinates that name no hex stop here.
            if (hex == null) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_INVALID_HEX;
                canDo = false;
            }
        }

        Location location = null;

        if (canDo) {
            location = hex.GetLocation(locationType);
            if (location == null
                 || !ww2t.scenario.IsCloseCombatAttackLocation(location)) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NOT_A_CC_LOCATION;
                canDo = false;
            }
        }

        if (canDo) {
            // ccA is written to the caller's variable even when a later check fails.
            ccA = ww2t.scenario.GetCloseCombatAttack(location);
            if (ccA.isResolved) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_RESOLVED;
                canDo = false;
            }
            else if (actor == ww2t.scenario.attacker
                      && ccA.isSubmittedByAttacker) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
                canDo = false;
            }
            else if (actor == ww2t.scenario.defender
                      && ccA.isSubmittedByDefender) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ALREADY_SUBMITTED;
                canDo = false;
            }
        }

        if (canDo) {
            try {
                // Non-numeric text makes int.Parse throw, which is caught below with its own
                // tooltip. Example: "2" with two groups is out of range, since valid rows are 0
                // and 1.
                rowIx = int.Parse(rowIx_);
                bool isValid = true;
                // An actor who is neither attacker nor defender passes this range check unchanged.
                if (actor == ww2t.scenario.attacker) {
                    if (rowIx < 0 || rowIx >= ccA.attackerGroupsOfAttacker.Count) {
                        isValid = false;
                    }
                }
                else if (actor == ww2t.scenario.defender) {
                    if (rowIx < 0 || rowIx >= ccA.defenderGroupsOfDefender.Count) {
                        isValid = false;
                    }
                }
                if (!isValid) {
                    tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_ROW_NOT_EXISTS;
                    canDo = false;
                }
            }
            catch (System.Exception e) {
                tooltip = Tooltip.TOOLTIP_CLOSE_COMBAT_NO_VALID_ROW_UNIT;
                canDo = false;
                Game.DefNull(e);
            }
        }

        return canDo;
    }

    public void Command_SwitchCCAttackMode(string actor, string x_, string y_, string locationType,
                                           string rowIx_)
    {
        // Defaults that Test overwrites through its ref parameters.
        int rowIx = 0;
        CloseCombatAttack ccA = null;
        if (Test(actor, x_, y_, locationType, rowIx_, ref ccA, ref rowIx)) {
            if (actor == ww2t.scenario.attacker) {
                // Flips the flag, so sending the same row twice returns it to its first state.
                ccA.attackerGroupsOfAttacker[rowIx].isAttacking
                    = !ccA.attackerGroupsOfAttacker[rowIx].isAttacking;

            } else if (actor == ww2t.scenario.defender) {
                ccA.defenderGroupsOfDefender[rowIx].isAttacking
                    = !ccA.defenderGroupsOfDefender[rowIx].isAttacking;
            }
            // The close-combat view is redrawn before the phase re-tests its rules.
            vM.Display("RefreshCCView", ccA.location);
            vM.Log("Switched Close Combat Attack Mode");
            phase.Test_UI(ww2t.guiActor);
        }
        else {
            Log();
        }
    }
}
