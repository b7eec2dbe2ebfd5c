/*
 * Common state and rules for every unit counter. It tracks MF bookkeeping for a move together with
 * a record of the terrain and locations passed, plus the phase and status flags. It also handles
 * concealment and hiding, pin task checks and morale checks, breaking and rallying, elimination
 * and removal. Move spends MF and uses up leader and road bonus MF in that order. The morale
 * checks settle their outcome by calling the virtual CasualtyReduction and Break, which the
 * infantry subtypes override.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[XmlInclude(typeof(Infantry))]
[XmlInclude(typeof(Dummy))]
public class Unit : PlayerCounter
{
    /// <summary>
    /// One entry per Move step in each list. HexSidesPassed counts the entries in terrainsPassed.
    /// </summary>
    public List<int> locationsPassed = new List<int>();
    public List<int> terrainsPassed = new List<int>();

    public float mf;
    public float mfSpent;
    public float mfRoadBonus;
    public float mfRoadBonusSpent;

    public bool hasMoveEnded;
    public bool hasAdvanced;

    public bool hasPrepFired;
    public bool hasFirstFired;
    public bool hasFinalFired;
    public bool hasMoved;
    public bool hasAssaultMoved;
    public bool hasLowCrawled;

    public bool isPinned;
    public bool isExhausted;
    public bool wasExhausted;
    public bool isBoundingFire;
    public bool isKIA;
    public bool mustRout;
    public bool canRout;
    public bool canReveal;
    public bool mustCC;
    public bool isInMelee;
    public bool isWithdrawingFromMelee;
    public int withdrawToLocation;
    public bool hasFired;

    public bool isConcealed;
    public bool isConcealedDuringSetup;
    public bool isHidden;
    public bool isHiddenDuringSetup;

    /// <summary>
    /// A unit in good order is checked against morale through GetMorale; a broken unit is checked
    /// against brokenMorale directly.
    /// </summary>
    public int morale;
    public int brokenMorale;
    public bool canSelfRally; // true for Leader, radio-equipped unit, etc
    public bool isDesperationMorale;
    public bool isBroken;
    public bool isTemporarilyImmobilized;

    public Unit() : base() { }

    public override void IsInitialized()
    {
        base.IsInitialized();
    }

    public void ResetMovement()
    {
        hasMoveEnded = false;

        hasAdvanced = false;
        hasAssaultMoved = false;
        hasLowCrawled = false;

        mfSpent = 0;
        mfRoadBonusSpent = 0;
        // New lists rather than cleared ones, so a counter that copied the old lists keeps its
        // own.
        terrainsPassed = new List<int>();
        locationsPassed = new List<int>();

        MovementPhase.GrantUnitMF(this, false);
    }

    public virtual void Move(float mfCost, Location targetLocation)
    {
        mf -= mfCost;
        mfSpent += mfCost;

        // take MF through all available Leadership first
        float mfLeaderBonus = 0;

        if (Is(typeof(MMC))) {
            MMC mmc = (MMC)this;
            mfLeaderBonus = mmc.mfLeaderBonus;
        }
        // Bonus MF already consumed = bonus pool minus the MF still left. For example, with mf 6,
        // a leader bonus of 2 and a road bonus of 1, a move costing 4 leaves mf 2 and consumes 1,
        // so the leader bonus drops to 1. A cost of 6 leaves 0 and consumes 3: the leader bonus
        // goes to 0 and the remaining 1 comes off the road bonus.
        float mfLeadershipSpent = mfLeaderBonus + mfRoadBonus - mf;

        if (mfLeadershipSpent > 0) {
            if (mfLeadershipSpent <= mfLeaderBonus) {
                mfLeaderBonus -= mfLeadershipSpent;
            } else {
                mfLeadershipSpent -= mfLeaderBonus;
                mfLeaderBonus = 0;
                mfRoadBonus -= mfLeadershipSpent;
                mfRoadBonusSpent = mfLeadershipSpent;
            }
            // Write the reduced leader bonus back to the MMC field, since the local variable only
            // shadows it.
            if (Is(typeof(MMC))) {
                MMC mmc = (MMC)this;
                mmc.mfLeaderBonus = mfLeaderBonus;
            }
        }

        LocationDirection locationDirection = location.GetLocationDirectionTo(targetLocation);

        // Staying in the same hex, or moving up or down, records the terrain of the current
        // location. Any other direction is cast to Direction and records the terrain of the
        // hexside crossed.
        if (locationDirection == LocationDirection.Same ||
            locationDirection == LocationDirection.Up ||
            locationDirection == LocationDirection.Down) {
            terrainsPassed.Add(location.terrainID);
        } else {
            HexSide hexSide = hex.GetHexSideByDirection((Direction)locationDirection);
            terrainsPassed.Add(hexSide.terrainID);
        }
        // Records the location being left, before SetLocation changes it.
        locationsPassed.Add(location.id);
        hasMoved = true;
        // This is a virtual call, so the MMC override can take control of the target location
        // before LOS is updated.
        this.SetLocation(targetLocation);
    }

    public virtual void Rout(float mfCost, Location location_)
    {
        // A rout spends MF but records no history and does not set hasMoved.
        mf -= mfCost;
        mfSpent += mfCost;
        this.SetLocation(location_);
    }

    public virtual void LowCrawl(float mfCost, Location location_)
    {
        mf -= mfCost;
        mfSpent += mfCost;
        hasLowCrawled = true;
        this.SetLocation(location_);
    }

    public virtual void EndMove()
    {
        // Any MF left over is forfeited once the move ends.
        mf = 0;
        hasMoveEnded = true;
    }

    public override void SetLocation(Location location_)
    {
        base.SetLocation(location_);
        // LOS is recalculated after every position change, including routs and low crawls.
        ww2t.scenario.UpdateLOSBetweenUnits(this);
    }

    public int HexSidesPassed()
    {
        return terrainsPassed.Count;
    }

    public int HexSidesPassed(int terrain_ID)
    {
        int noOfTerrains = 0;
        for (int i = 0; i < terrainsPassed.Count; i++) {
            // Looks up each recorded terrain id in the map and counts the matches. For example, a
            // history of three steps, two of which match the id, gives 2.
            if (ww2t.map.terrainByID[terrainsPassed[i]].id == terrain_ID) {
                noOfTerrains += 1;
            }
        }
        return noOfTerrains;
    }

    public virtual bool IsInGoodOrder()
    {
        bool result = true;

        // Being broken or in melee is enough to take the unit out of good order.
        if (isInMelee || isBroken) result = false;

        return result;
    }

    public virtual bool IsConcealed()
    {
        // Concealment gained during setup counts as well, and Unconceal clears only the play-time
        // flag.
        return isConcealed | isConcealedDuringSetup;
    }

    public bool IsHidden()
    {
        return isHidden | isHiddenDuringSetup;
    }

    public void Pin()
    {
        isPinned = true;
    }

    public void Exhaust()
    {
        isExhausted = true;
    }

    public void TI()
    {
        isTemporarilyImmobilized = true;
    }

    public bool IsKnownEnemy()
    {
        // This overload ignores line of sight; the overload that takes a unit also requires LOS
        // from this unit to it.
        return !IsConcealed();
    }

    public virtual bool IsKnownEnemy(Unit toUnit)
    {
        bool result = true;
        if (IsConcealed()) {
            result = false;
        } else if (!ww2t.scenario.HasUnitLOSToUnit(this, toUnit)) {
            result = false;
        }
        return result;
    }

    public void Conceal()
    {
        isConcealed = true;
    }

    public virtual void Unconceal()
    {
        isConcealed = false;
    }

    public override void Hide()
    {
        isHidden = true;
    }

    public void HideDuringSetup()
    {
        isHiddenDuringSetup = true;
    }

    public void Unhide()
    {
        isHidden = false;
        // Both hidden flags are cleared here, unlike Unconceal, which clears only one concealment
        // flag.
        isHiddenDuringSetup = false;
    }

    public virtual int GetSizeNumber()
    {
        // Default size 3. HalfSquad returns 2 and SMC returns 1.
        return 3;
    }

    public PinTaskCheckResult PinTaskCheck(int number)
    {
        DiceRoll diceRoll = ww2t.dice.Roll(2);
        PinTaskCheckResult result = new PinTaskCheckResult(ww2t, this, diceRoll, number);

        vM.Log("Infantry # " + id + " performs Pin Task Check, original DR of " + result.originalDR + ", finalDR " + result.finalDR);

        // A broken unit that fails is left unchanged, and the result field is not set to PINNED.
        if (result.finalDR > GetMorale()) {
            if (isBroken) {
                vM.Log("Infantry # " + id + " pinned to no effect since already broken");
            } else {
                isPinned = true;
                result.result = PinTaskCheckResult.PINNED;
                vM.Log("Infantry # " + id + " pinned due to PTC");
            }
        } else {
            result.result = PinTaskCheckResult.PASSED;
            vM.Log("Infantry # " + id + " passed PTC");
        }

        // The sniper check uses the original dice sum, after the outcome has been applied.
        WW2TSniperEvent.Probe(ww2t, owner, diceRoll.sum, location);

        this.Refresh();
        return result;
    }

    public MoraleCheckResult MoraleCheck(int number)
    {
        DiceRoll diceRoll = ww2t.dice.Roll(2);

        // Rolls two dice and delegates to the overload, then probes for a sniper with the same
        // roll.
        MoraleCheckResult moraleCheckResult = this.MoraleCheck(diceRoll, number);
        WW2TSniperEvent.Probe(ww2t, owner, diceRoll.sum, location);
        return moraleCheckResult;
    }

    public MoraleCheckResult MoraleCheck(DiceRoll diceRoll, int number)
    {
        MoraleCheckResult result = new MoraleCheckResult(ww2t, this, diceRoll, number);

        vM.Log("Infantry # " + id + " performs Morale Check +" + number + ", originalDR of " + result.originalDR + ", finalDR " + result.finalDR);

        // An original 12 causes casualty reduction whatever the unit's state. If a reduced unit
        // survives, it is broken, so a reduced squad's half squad breaks and a wounded SMC breaks.
        if (diceRoll.sum == 12) {
            vM.Log("Morale Check with original DR 12 results in CR, reduced Unit becomes broken");
            result.result = MoraleCheckResult.CR;
            Infantry reducedUnit = this.CasualtyReduction(true);
            if (reducedUnit != null) {
                result.result = MoraleCheckResult.CR_BROKEN;
                reducedUnit.Break();
                result.resultingUnitOfCR = reducedUnit;
            }
        } else if (isBroken) {
            // Broken units are checked against brokenMorale with no wound modifier. For example,
            // with brokenMorale 7, a roll of 8 reduces the unit, 7 pins it and 6 passes.
            if (result.finalDR > brokenMorale) {
                vM.Log("Already broken unit failed Morale Check results in Casualty Reduction, reduced Unit becomes broken");
                Infantry reducedUnit = this.CasualtyReduction(true);
                result.result = MoraleCheckResult.CR;
                if (reducedUnit != null) {
                    result.result = MoraleCheckResult.CR_BROKEN;
                    //also broken units entering a new hex become DM !
                    reducedUnit.isDesperationMorale = true;
                    reducedUnit.Refresh(); // VASSAL: FORCE REDRAW otherwise there is no nice graphic signal for Broken
                    result.resultingUnitOfCR = reducedUnit;
                }
            } else if (result.finalDR == brokenMorale) {
                isPinned = true;
                result.result = MoraleCheckResult.PINNED;
                vM.Log("Infantry # " + id + " pinned due to MC == Morale");
            } else {
                result.result = MoraleCheckResult.PASSED;
                vM.Log("Infantry # " + id + " passed Morale Check");
            }
        } else if (result.finalDR > GetMorale()) {
            this.Break();
            result.result = MoraleCheckResult.BROKEN;
        } else if (result.finalDR == GetMorale()) {
            isPinned = true;
            result.result = MoraleCheckResult.PINNED;
            vM.Log("Infantry # " + id + " pinned due to MC == Morale");
        } else {
            result.result = MoraleCheckResult.PASSED;
            vM.Log("Infantry # " + id + " passed Morale Check");
        }

        this.Refresh();
        return result;
    }

    public virtual void Break()
    {
        // Breaking clears pinned, exhausted and assault-move state, and it reveals the unit.
        isBroken = true;
        isDesperationMorale = true;
        isPinned = false;
        isExhausted = false;
        hasAssaultMoved = false;
        Unconceal();
        vM.Log("Infantry # " + id + " breaks");
        this.Refresh();
    }

    public void DM()
    {
        isDesperationMorale = true;
        this.Refresh();
    }

    public void Rally()
    {
        isBroken = false;
        isDesperationMorale = false;
        this.Refresh();
    }

    public virtual int GetMorale()
    {
        return morale;
    }

    public virtual void KillInAction()
    {
        // The isKIA guard means that a second call does nothing, so the unit is never listed as
        // KIA twice.
        if (!isKIA) {
            isKIA = true;
            ww2t.scenario.AddUnitToKIA(this);
            ww2t.selection.DeselectCounterOnRemove(this);
            ww2t.scenario.RemoveCounter(this);

            string additionalText = String.Empty;
            if (Is(typeof(MMC))) {
                MMC mmc = (MMC)this;
                additionalText = " " + mmc.fp + "-" + mmc.range + "-" + mmc.morale;
            } else if (Is(typeof(Leader))) {
                Leader leader = (Leader)this;
                additionalText = " " + leader.morale + "-" + leader.GetLeadershipDRM();
            }

            vM.Log("Unit #" + id + "(" + this.GetType().ToString() + additionalText + ") killed in action");
        }
    }

    public virtual void RemoveFromPlay()
    {
        // Unlike KillInAction, the unit is not added to the KIA list.
        if (!isRemoved) {
            ww2t.selection.DeselectCounterOnRemove(this);
            ww2t.scenario.RemoveCounter(this);

            string additionalText = String.Empty;
            if (Is(typeof(MMC))) {
                MMC mmc = (MMC)this;
                additionalText = " " + mmc.fp + "-" + mmc.range + "-" + mmc.morale;
            } else if (Is(typeof(Leader))) {
                Leader leader = (Leader)this;
                additionalText = " " + leader.morale + "-" + leader.GetLeadershipDRM();
            }

            vM.Log("Unit #" + id + "(" + this.GetType().ToString() + additionalText + ") removed from play");
        }
    }

    public void PrepFire()
    {
        // Prep fire also ends exhaustion, which the other fire methods leave alone.
        hasPrepFired = true;
        hasFired = true;
        isExhausted = false;
    }

    public void AdvancingFire() {
        hasPrepFired = true;
        hasFired = true;
    }

    public void FinalFire() {
        hasFinalFired = true;
        hasFired = true;
    }

    public void FirstFire()
    {
        hasFirstFired = true;
        hasFired = true;
    }

    // Semantik: This is done to get "SMC.wound/MMC.eliminiert" into the inheritable type/class "Infantry". 
    // Otherwise, the code in all functions of "Unit.CasualtyRecution()-PARENT" which call "Infantry.CasualtyReduction()-Child" 
    // would convert to the type/class "Unit" after running "if(Is(Infantry))"-test, which makes Cast neccessary in
    // those functions ("SMC" becomes "Unit" and then cast again to "SMC").
    public virtual Infantry CasualtyReduction(bool fromCasualtyMC)
    {
        // The default has no surviving reduced unit. Infantry subtypes override it to wound the
        // unit, split it or eliminate it.
        return null;
    }
}
