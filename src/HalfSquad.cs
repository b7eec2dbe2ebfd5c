/*
 * A half-size infantry counter, built either from a capability entry during player setup or from
 * an existing Squad when that squad is split or reduced. The copy constructor only records the
 * source squad, copies its location, movement and status flags, and takes its combat values from
 * the capability passed in. The passed-terrain history and any support weapons are taken over
 * later in IsInitialized, which then drops the source reference. Recombine goes the other way: it
 * builds one Squad from two half squads and takes both halves out of the scenario. Casualty
 * reduction eliminates a half squad outright.
 */
using System.Collections.Generic;

public class HalfSquad : MMC
{
    /// <summary>
    /// Source squad, held only between the copy constructor and IsInitialized; while it is
    /// non-null, the deferred copy of history and weapons is still pending.
    /// </summary>
    Squad copiedFromSquad;
    bool copyWithSupportWeapons = false;

    /// <summary>
    /// Named values for the bool argument of the copy constructor, so that callers read as intent
    /// rather than a bare true or false.
    /// </summary>
    public static bool COPY_WITH_SUPPORT_WEAPONS = true;
    public static bool COPY_WITHOUT_SUPPORT_WEAPONS = false;

    public HalfSquad() : base() { }

    // player initiated creation
    public HalfSquad(string nationality_, string owner_, MMCCapability cap, int locationID_)
    {
        nationality = nationality_;
        setupCondition = SetupCondition.DEFAULT();
        owner = owner_;
        // Combat values come only from the capability entry, so a newly placed counter starts with
        // that profile and not with any other counter's state.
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

    public HalfSquad(Squad squad, MMCCapability cap, bool copyWithSupportWeapons_)
    {
        copiedFromSquad = squad;
        copyWithSupportWeapons = copyWithSupportWeapons_;

        // PlayerCounter
        nationality = squad.nationality;
        setupCondition = squad.setupCondition;
        owner = squad.owner;
        
        // Unit
        this.clazz = squad.clazz;
        // Location, MF already spent and every phase flag carry over, so a split in the middle of
        // a phase keeps the squad's progress. For example, a squad that has spent 2 MF yields half
        // squads whose mfSpent is 2.
        this.locationID = squad.locationID;
        this.mfLeaderBonus = squad.mfLeaderBonus;
        this.mfLeaderPPBonus = squad.mfLeaderPPBonus;
        this.mfLeaderBonusSaved = squad.mfLeaderBonusSaved;
        this.mfLeaderPPBonusSaved = squad.mfLeaderPPBonusSaved;
        this.mf = squad.mf;
        this.mfSpent = squad.mfSpent;
        this.mfRoadBonus = squad.mfRoadBonus;
        this.mfRoadBonusSpent = squad.mfRoadBonusSpent;
        this.isPinned = squad.isPinned;
        this.canSelfRally = squad.canSelfRally;
        this.isDesperationMorale = squad.isDesperationMorale;
        this.isBroken = squad.isBroken;
        this.hasMoveEnded = squad.hasMoveEnded;
        this.hasAdvanced = squad.hasAdvanced;
        this.hasPrepFired = squad.hasPrepFired;
        this.hasFirstFired = squad.hasFirstFired;
        this.hasFinalFired = squad.hasFinalFired;
        this.hasMoved = squad.hasMoved;
        this.hasAssaultMoved = squad.hasAssaultMoved;
        this.isExhausted = squad.isExhausted;
        this.wasExhausted = squad.wasExhausted;
        this.isBoundingFire = squad.isBoundingFire;
        this.isKIA = squad.isKIA;
        this.mustRout = squad.mustRout;
        this.canRout = squad.canRout;
        this.mustCC = squad.mustCC;
        this.isInMelee = squad.isInMelee;
        this.isWithdrawingFromMelee = squad.isWithdrawingFromMelee;
        this.withdrawToLocation = squad.withdrawToLocation;
        this.hasFired = squad.hasFired;
        this.isConcealed = squad.isConcealed;
        this.isConcealedDuringSetup = squad.isConcealedDuringSetup;
        this.isHidden = squad.isHidden;

        // MMC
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

        // This copy has to run after base.IsInitialized, because Infantry.IsInitialized resets
        // supportWeapons to an empty list and pp to 0. Weapons transferred before that call would
        // be wiped.
        if (copiedFromSquad != null) {
            // Fresh lists, so that later moves of the half squad never append to the source
            // squad's history.
            terrainsPassed = new List<int>(copiedFromSquad.terrainsPassed);
            locationsPassed = new List<int>(copiedFromSquad.locationsPassed);

            if (copyWithSupportWeapons) {
                // The loop walks a snapshot array, so it is unaffected if a transfer alters the
                // squad's own list.
                SupportWeapon[] weapons = copiedFromSquad.supportWeapons.ToArray();

                for (int i = 0; i < weapons.Length; i++) {
                    weapons[i].TransferFromInfantryToInfantry(this);
                }
            }
            // Clearing the reference makes the copy happen once, even if IsInitialized is called
            // again.
            copiedFromSquad = null;
        }
    }

    public override int GetSizeNumber()
    {
        // Size 2 sits between an SMC (1) and a Squad (3).
        return 2;
    }

    public override void KillInAction()
    {
        base.KillInAction();
    }

    public override Infantry CasualtyReduction(bool fromCasualtyMC)
    {
        // overrides the default implementation (which would reduce the half squad to a half-half squad) with KIA
        KillInAction();
        // Returning null tells MoraleCheck that no reduced unit survives, so its result stays CR
        // rather than CR_BROKEN.
        vM.Log("Half Squad killed by CR");
        return null;
    }

    public override int GetSorting()
    {
        // Concealed half squads sort 1000 lower. Squads use 2000 and SMCs use 4000.
        if (IsConcealed()) {
            return base.GetSorting() - 1000;
        } else {
            return base.GetSorting();
        }
    }

    public override float GetIPC()
    {
        // Inherent portage capacity. GetPPMFMalus subtracts it from the PP being carried.
        return 2.0f;
    }

    public Squad Recombine(HalfSquad otherHalfSquad)
    {
        // oldHalfSquad is half squad before Deployment, thus copy stats from him
        MMCCapability capab = ww2t.nationalCapabilitiesChart.GetMMCCapability(nationality, clazz, typeof(Squad).ToString(), variant);
        // The new squad copies its status from this half squad, the first argument, and later
        // takes the weapons of both halves. It keeps references to both halves, so the removals
        // below do not stop that transfer.
        Squad newSquad = new Squad(this, otherHalfSquad, capab, COPY_WITH_SUPPORT_WEAPONS);
        ww2t.scenario.AddCounter(newSquad);

        ww2t.selection.DeselectCounterOnRemove(this);
        ww2t.selection.DeselectCounterOnRemove(otherHalfSquad);
        ww2t.scenario.RemoveCounter(this);
        ww2t.scenario.RemoveCounter(otherHalfSquad);

        return newSquad;
    }
}
