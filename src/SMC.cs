/*
 * Single-man counter. It handles wounding and reports morale 1 lower while wounded. Its size
 * number is 1, and its portage capacity is 1, dropping to 0 once wounded. Casualty reduction
 * wounds the counter and ignores whether it came from a morale check.
 */
using System.Xml.Serialization;
using UnityEngine;

[XmlInclude(typeof(Leader))]
public class SMC : Infantry
{
    public bool isWounded;

    public SMC() : base() { }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public Infantry Wound()
    {
        // The counter is revealed before the wound roll.
        Unconceal();
        // roll the DR
        int originalDR = ww2t.dice.Roll(1).sum;
        int finalDR = originalDR;
        // A wounded SMC adds 1 to the roll, so a roll of 4 wounds an unwounded SMC but kills one
        // that is already wounded.
        if (isWounded) finalDR++;
        vM.Log("SMC #" + id + " is wounded with original/final DR " + originalDR + "/" + finalDR);

        if (finalDR > 4) {
            KillInAction();
            return null;
        }

        if (isWounded) {
            vM.Log("SMC #" + id + " was wounded already, nothing happens");
        } else {
            isWounded = true;
            vM.Log("SMC #" + id + " becomes wounded");
        }

        // Returning this tells MoraleCheck that the counter survived, so MoraleCheck then breaks
        // or marks it.
        return this;
    }

    public override Infantry CasualtyReduction(bool fromCasualtyMC)
    {
        return this.Wound();
    }

    public override int GetMorale()
    {
        if (isWounded) {
            // For example, morale 8 while wounded is checked as 7.
            return morale - 1;
        } else {
            return morale;
        }
    }

    public override int GetSizeNumber()
    {
        return 1;
    }

    public override int GetSorting()
    {
        if (IsConcealed()) {
            // Concealed SMCs sort 4000 lower.
            return base.GetSorting() - 4000;
        } else {
            return base.GetSorting();
        }
    }

    public override float GetIPC()
    {
        if (isWounded) {
            return 0;
        } else {
            return 1;
        }
    }
}
