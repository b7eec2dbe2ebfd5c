/*
 * A full multi-man squad that can be placed from a capability entry, merged from two half squads,
 * split into two half squads by Deploy, or reduced to one half squad by casualty reduction. The
 * merge constructor copies status from the first half squad only and takes combat values from the
 * capability for Squad. Its IsInitialized then copies the first half's history and, if asked, the
 * support weapons of both halves, before dropping both references. Split and reduction build two
 * HalfSquads through their copy constructor. In casualty reduction one of them is eliminated at
 * once, and the squad itself leaves the scenario.
 */
using System.Collections.Generic;

public class Squad : MMC
{
    /// <summary>
    /// Source half squads, held only between the merge constructor and IsInitialized.
    /// </summary>
    HalfSquad copiedFromHalfSquad1;
    HalfSquad copiedFromHalfSquad2;
    bool copyWithSupportWeapons = false;

    public Squad() : base() { }

    // player initiated creation
    public Squad(string nationality_, string owner_, MMCCapability cap, int locationID_)
    {
        nationality = nationality_;
        setupCondition = SetupCondition.DEFAULT();
        owner = owner_;
        this.clazz = cap.clazz;
        this.variant = cap.variant;
        this.fp = cap.fp;
        this.range = cap.range;
        this.morale = cap.morale;
        this.assaultFire = cap.assaultFire;
        this.sprayingFire = cap.sprayingFire;
        this.elr = cap.elr;
        this.brokenMorale = cap.brokenMorale;
        this.smokePlacementExponent = cap.smokePlacementExponent;
        this.bpv = cap.bpv;
        this.locationID = locationID_;
    }

    public Squad(HalfSquad halfSquad1, HalfSquad halfSquad2, MMCCapability cap, bool copyWithSupportWeapons_)
    {
        copiedFromHalfSquad1 = halfSquad1;
        copiedFromHalfSquad2 = halfSquad2;
        copyWithSupportWeapons = copyWithSupportWeapons_;

        // PlayerCounter
        nationality = halfSquad1.nationality;
        setupCondition = halfSquad1.setupCondition;
        owner = halfSquad1.owner;

        // Unit
        this.clazz = halfSquad1.clazz;
        this.locationID = halfSquad1.locationID;
        this.mfLeaderBonus = halfSquad1.mfLeaderBonus;
        this.mfLeaderPPBonus = halfSquad1.mfLeaderPPBonus;
        this.mfLeaderBonusSaved = halfSquad1.mfLeaderBonusSaved;
        this.mfLeaderPPBonusSaved = halfSquad1.mfLeaderPPBonusSaved;
        this.mf = halfSquad1.mf;
        this.mfSpent = halfSquad1.mfSpent;
        this.mfRoadBonus = halfSquad1.mfRoadBonus;
        this.mfRoadBonusSpent = halfSquad1.mfRoadBonusSpent;
        this.isPinned = halfSquad1.isPinned;
        this.canSelfRally = halfSquad1.canSelfRally;
        this.isDesperationMorale = halfSquad1.isDesperationMorale;
        this.isBroken = halfSquad1.isBroken;
        this.hasMoveEnded = halfSquad1.hasMoveEnded;
        this.hasAdvanced = halfSquad1.hasAdvanced;
        this.hasPrepFired = halfSquad1.hasPrepFired;
        this.hasFirstFired = halfSquad1.hasFirstFired;
        this.hasFinalFired = halfSquad1.hasFinalFired;
        this.hasMoved = halfSquad1.hasMoved;
        this.hasAssaultMoved = halfSquad1.hasAssaultMoved;
        this.isExhausted = halfSquad1.isExhausted;
        this.wasExhausted = halfSquad1.wasExhausted;
        this.isBoundingFire = halfSquad1.isBoundingFire;
        this.isKIA = halfSquad1.isKIA;
        this.mustRout = halfSquad1.mustRout;
        this.canRout = halfSquad1.canRout;
        this.mustCC = halfSquad1.mustCC;
        this.isInMelee = halfSquad1.isInMelee;
        this.isWithdrawingFromMelee = halfSquad1.isWithdrawingFromMelee;
        this.withdrawToLocation = halfSquad1.withdrawToLocation;
        this.hasFired = halfSquad1.hasFired;
        this.isConcealed = halfSquad1.isConcealed;
        this.isConcealedDuringSetup = halfSquad1.isConcealedDuringSetup;
        this.isHidden = halfSquad1.isHidden;

        // Combat values come from cap, which Recombine looks up for the Squad type.
        this.variant = cap.variant;
        this.fp = cap.fp;
        this.range = cap.range;
        this.morale = cap.morale;
        this.assaultFire = cap.assaultFire;
        this.sprayingFire = cap.sprayingFire;
        this.elr = cap.elr;
        this.brokenMorale = cap.brokenMorale;
        this.smokePlacementExponent = cap.smokePlacementExponent;
        this.bpv = cap.bpv;
    }

    public override void IsInitialized()
    {
        base.IsInitialized();

        // The merge constructor sets both references together, so testing the first one is enough
        // to know that the merge copy is pending.
        if (copiedFromHalfSquad1 != null) {
            terrainsPassed = new List<int>(copiedFromHalfSquad1.terrainsPassed);
            locationsPassed = new List<int>(copiedFromHalfSquad1.locationsPassed);

            if (copyWithSupportWeapons) {
                SupportWeapon[] weapons = copiedFromHalfSquad1.supportWeapons.ToArray();

                for (int i = 0; i < weapons.Length; i++) {
                    weapons[i].TransferFromInfantryToInfantry(this);
                }

                // The second half's weapons follow, so the squad ends up with the weapons of both
                // halves.
                weapons = copiedFromHalfSquad2.supportWeapons.ToArray();
                
                for (int i = 0; i < weapons.Length; i++) {
                    weapons[i].TransferFromInfantryToInfantry(this);
                }
            }
            // Both references are cleared, so the transfer happens only once.
            copiedFromHalfSquad1 = null;
            copiedFromHalfSquad2 = null;
        }
    }

    public override int GetSorting()
    {
        if (IsConcealed()) {
            // Concealed squads sort 2000 lower.
            return base.GetSorting() - 2000;
        } else {
            return base.GetSorting();
        }
    }

    public override int GetSizeNumber()
    {
        return 3;
    }

    public override float GetIPC()
    {
        // Portage capacity 3, the largest of the infantry types.
        return 3;
    }

    public override Infantry CasualtyReduction(bool fromCasualtyMC)
    {
        // rid of Squad to make the two half squads
        // half squad with HW get their stats from squad
        Unconceal();
        MMCCapability capab = ww2t.nationalCapabilitiesChart.GetMMCCapability(nationality, clazz, typeof(HalfSquad).ToString(), variant);
        HalfSquad halfSquadWithoutHW = new HalfSquad(this, capab, HalfSquad.COPY_WITHOUT_SUPPORT_WEAPONS);
        // Both halves share the same capability. Only the one built with the weapon flag takes the
        // support weapons, in its own IsInitialized.
        HalfSquad halfSquadWithHW = new HalfSquad(this, capab, HalfSquad.COPY_WITH_SUPPORT_WEAPONS);

        // Both halves are registered first, so KillInAction on the weapon-less half records it as
        // KIA and removes a counter the scenario knows about.
        ww2t.scenario.AddCounter(halfSquadWithoutHW);
        ww2t.scenario.AddCounter(halfSquadWithHW);

        halfSquadWithoutHW.KillInAction();
        vM.Log("Squad reduced to Half Squad by CR");

        ww2t.selection.DeselectCounterOnRemove(this);
        ww2t.scenario.RemoveCounter(this);

        // The surviving half is returned, and MoraleCheck then breaks it or marks it with
        // desperation morale.
        return halfSquadWithHW;
    }

    public List<HalfSquad> Deploy()
    {
        List<HalfSquad> halfSquads = new List<HalfSquad>();
        // half squad with HW get their stats from squad
        MMCCapability capab = ww2t.nationalCapabilitiesChart.GetMMCCapability(nationality, clazz, typeof(HalfSquad).ToString(), variant);
        // Unlike casualty reduction there is no Unconceal, so concealment carries over. The first
        // half in the returned list is the one holding the weapons.
        HalfSquad halfSquadWithHW = new HalfSquad(this, capab, HalfSquad.COPY_WITH_SUPPORT_WEAPONS);
        HalfSquad halfSquadWithoutHW = new HalfSquad(this, capab, HalfSquad.COPY_WITHOUT_SUPPORT_WEAPONS);


        ww2t.scenario.AddCounter(halfSquadWithHW);
        ww2t.scenario.AddCounter(halfSquadWithoutHW);

        halfSquads.Add(halfSquadWithHW);
        halfSquads.Add(halfSquadWithoutHW);

        ww2t.selection.DeselectCounterOnRemove(this);
        ww2t.scenario.RemoveCounter(this);
        return halfSquads;
    }
}
