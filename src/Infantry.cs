/*
 * Adds support-weapon carrying to Unit. It keeps a runtime list of carried weapons with a running
 * PP total, a serialized list of the ids of weapons used, and the GetIPC portage capacity that
 * subclasses override. The Move, Rout and LowCrawl overrides first run the base step and then
 * relocate every carried weapon to the same location. Elimination drops the weapons, while removal
 * from play takes them out of the scenario as well. Refresh cascades to every carried weapon.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[XmlInclude(typeof(MMC))]
[XmlInclude(typeof(SMC))]
public class Infantry : Unit
{
    /// <summary>
    /// The weapon list is not serialized and is rebuilt empty on every IsInitialized. It holds only
    /// weapons attached after initialization.
    /// </summary>
    [XmlIgnore]
    public List<SupportWeapon> supportWeapons;
    public List<int> supportWeaponsUsed;

    public bool hasLostInherentFirepower;
    /// <summary>
    /// Running sum kept up to date by AddSupportWeapon and RemoveSupportWeapon. It matches the list
    /// only if the list is changed through those two methods.
    /// </summary>
    public float pp; // all support weapon pp's

    public Infantry() : base() { }

    public override void IsInitialized()
    {
        base.IsInitialized();

        // The total and the list are reset together, so the sum starts out agreeing with the empty
        // list.
        pp = 0;
        supportWeapons = new List<SupportWeapon>();

        // A deserialized list of used weapons is kept; a new list is created only when none
        // exists.
        if (supportWeaponsUsed == null) {
            supportWeaponsUsed = new List<int>();
        }
    }

    public override void Remove()
    {
        base.Remove();
    }

    public override void Move(float mfCost, Location targetLocation)
    {
        base.Move(mfCost, targetLocation);

        // move all supporting weapons to target location as well
        foreach (SupportWeapon sw in supportWeapons) {
            // Only an ordinary move marks the weapons as moved. Rout and LowCrawl relocate them
            // without setting hasMoved.
            sw.hasMoved = true;
            sw.SetLocation(targetLocation);
        }
    }

    public override void Rout(float mfCost, Location location_)
    {
        base.Rout(mfCost, location_);

        // move all supporting weapons to target location as well
        foreach (SupportWeapon sw in supportWeapons) {
            sw.SetLocation(location_);
        }
    }

    public override void LowCrawl(float mfCost, Location location_)
    {
        base.LowCrawl(mfCost, location_);

        // move all supporting weapons to target location as well
        foreach (SupportWeapon sw in supportWeapons) {
            sw.SetLocation(location_);
        }
    }

    public override void Break()
    {
        isTemporarilyImmobilized = false;
        base.Break();
    }

    public void AddSupportWeapon(SupportWeapon sw)
    {
        supportWeapons.Add(sw);
        // The total grows by each weapon's PP. For example, adding a weapon with PP 3 to an empty
        // unit gives pp 3.
        pp += sw.GetPP();
    }

    public void RemoveSupportWeapon(SupportWeapon sw)
    {
        supportWeapons.Remove(sw);
        pp -= sw.GetPP();
    }

    public List<SupportWeapon> GetFunctioningSupportWeapons()
    {
        List<SupportWeapon> functioningSW = new List<SupportWeapon>();

        foreach (SupportWeapon sw in supportWeapons) {
            // Destroyed weapons, and weapons without firepower, are left out.
            if (!sw.isDestroyed && sw.HasFirepower()) {
                functioningSW.Add(sw);
            }
        }
        return functioningSW;
    }

    public override void KillInAction()
    {
        // Works on a snapshot array, and the weapons are dropped before base.KillInAction removes
        // the unit itself.
        foreach (SupportWeapon sw in supportWeapons.ToArray()) {
            sw.DropFromInfantry();
        }
        base.KillInAction();
    }

    public override void RemoveFromPlay()
    {
        // Unlike KillInAction, this removes the carried weapons from the scenario rather than
        // dropping them.
        foreach (SupportWeapon sw in supportWeapons.ToArray()) {
            ww2t.selection.DeselectCounterOnRemove(sw);
            ww2t.scenario.RemoveCounter(sw);
        }
        base.RemoveFromPlay();
    }

    public void LoseInherentFirepower()
    {
        hasLostInherentFirepower = true;
        vM.Log("Infantry # " + id + " lost inherent Firepower for the remainder of the turn");
    }

    public void UseSupportWeapon(SupportWeapon sw)
    {
        // Each weapon id is recorded once, and Refresh runs only when the list actually changes.
        if (!supportWeaponsUsed.Contains(sw.id)) {
            supportWeaponsUsed.Add(sw.id);
            Refresh();
        }
    }

    public virtual float GetIPC()
    {
        // The base type has no capacity. An unwounded SMC returns 1, a half squad 2 and a squad 3.
        return 0;
    }

    public float GetPPMFMalus()
    {
        // For example, an exhausted squad carrying PP 5 has 5 - 1 - 3 = 1 PP over its capacity.
        // The same squad fresh with PP 2 gives 2 - 3, which is clamped to 0.
        float ipc = GetIPC();
        float allowedPP = pp;
        if (isExhausted) {
            allowedPP -= 1;
        }
        return Mathf.Max(allowedPP - ipc, 0);
    }

    public override void Refresh()
    {
        base.Refresh();

        // The null check covers a Refresh that arrives before IsInitialized has created the list.
        if (supportWeapons != null) {
            foreach (SupportWeapon sw in supportWeapons) {
                sw.Refresh();
            }
        }
    }
}
