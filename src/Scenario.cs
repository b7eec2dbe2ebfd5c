/*
 * Holds the state of one scenario, serialized as XML, and the lookup indexes built from it at
 * runtime. LoadScenario and SaveScenario move the public fields to and from a file and hash the
 * text. After loading, IsInitialized rebuilds the private dictionaries, registers counters, moving
 * stacks, close combat attacks and events with ww2t, and computes line of sight between the two
 * sides. Later changes go through paired methods such as AddCounter and RemoveCounter, QueueEvent
 * and RemoveEvent, or GetCloseCombatAttack and RemoveCloseCombatAttack. These keep the public
 * lists, their indexes where they have one, and ww2t in step. Moving stacks are kept oldest first,
 * and the query methods scan them backward up to the first stack whose move has ended.
 */
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

[System.Serializable]
public class Scenario : AbstractFact {

    public static string NATIONALITY_GERMAN = "German";
    public static string NATIONALITY_RUSSIAN = "Russian";
    public static string NATIONALITY_AMERICAN = "American";
    public static string NATIONALITY_BRITISH = "British";
	public static string NATIONALITY_KMT = "Kuomintang";
    public static string NATIONALITY_ITALIAN = "Italian";
	public static string SCENARIO_ATTACKER = "scenarioAttacker";
	public static string SCENARIO_DEFENDER = "scenarioDefender";
	public static string PHASE_NAME_SETUP = "Setup";
	public static string PHASE_NAME_RALLY = "Rally";
	public static string PHASE_NAME_PREP_FIRE = "Prep Fire";
	public static string PHASE_NAME_MOVEMENT = "Movement";
	public static string PHASE_NAME_DEFENSIVE_FIRE = "Defensive Fire";
	public static string PHASE_NAME_ADVANCING_FIRE = "Advancing Fire";
	public static string PHASE_NAME_ROUT = "Rout";
	public static string PHASE_NAME_ADVANCE = "Advance";
	public static string PHASE_NAME_CLOSE_COMBAT = "Close Combat";
	public static string[] SCENARIO_SIDES = { SCENARIO_ATTACKER, SCENARIO_DEFENDER };
	/// <summary>
	/// Each value must equal the name's position in PHASE_NAMES, so the two tables convert between
	/// phase name and number in both directions. A phase added to one must be added to the other at
	/// the same position. Example: "Movement" maps to 3, and PHASE_NAMES[3] is "Movement".
	/// </summary>
	public static Dictionary<string, int> PHASES_INDICES = new Dictionary<string, int>() {
        {   PHASE_NAME_SETUP, 0 },
        {   PHASE_NAME_RALLY, 1 },
        {   PHASE_NAME_PREP_FIRE, 2 },
        {   PHASE_NAME_MOVEMENT, 3 },
        {   PHASE_NAME_DEFENSIVE_FIRE, 4 },
        {   PHASE_NAME_ADVANCING_FIRE, 5 },
        {   PHASE_NAME_ROUT, 6 },
        {   PHASE_NAME_ADVANCE, 7 },
        {   PHASE_NAME_CLOSE_COMBAT, 8 }
    };
	public static string[] PHASE_NAMES = { PHASE_NAME_SETUP,
        PHASE_NAME_RALLY,
        PHASE_NAME_PREP_FIRE,
        PHASE_NAME_MOVEMENT,
        PHASE_NAME_DEFENSIVE_FIRE,
        PHASE_NAME_ADVANCING_FIRE,
        PHASE_NAME_ROUT,
        PHASE_NAME_ADVANCE,
        PHASE_NAME_CLOSE_COMBAT };
	// FIELD VARS
	public string name;
    public string description;
    public string descriptionVictoryConditions;
    /// <summary>
    /// The next id that AddCounter hands out. It is a public field and so is saved with the
    /// scenario, which keeps ids unique after a reload.
    /// </summary>
    public int nextCounterID;
    public int commandIndex;
    public string mapName;
    public int turn;
    public int maxTurns;
    public bool attackerHasEndedPhase;
    public bool defenderHasEndedPhase;
    public string scenarioAttacker;
    public string scenarioDefender;
    public string setupFirst;
    public string moveFirst;
    /// <summary>
    /// PassToOtherPlayer switches this between WW2T.ACTOR_ATTACKER and WW2T.ACTOR_DEFENDER.
    /// </summary>
    public string actor;
    /// <summary>
    /// GetOtherSide returns one of these two fields, and its result is used as a key into
    /// unitsByOwner. They must therefore hold the same strings as SCENARIO_ATTACKER and
    /// SCENARIO_DEFENDER, or the LOS methods throw KeyNotFoundException.
    /// </summary>
    public string attacker;
    public string defender;
    public string phaseName;
	public string phaseNumber;
	public string phaseStep;
    public int attackerFieldPromotionMMC;

    public static string PHASE_STEP_START = "start";
	public static string PHASE_STEP_DURING = "during";
	public static string PHASE_STEP_END = "end";

	public static string MULTIPLAYER_TYPE_HOTSEAT = "hotseat";
    public static string MULTIPLAYER_TYPE_LAN = "lan";
    public static string MULTIPLAYER_TYPE_WAN = "wan";

    public int sanAttacker;
    public int sanDefender;
    public List<string> players;
    public List<int> infantriesAttemptedRally;
    public List<int> infantriesAttemptedDeploy;
    public List<int> infantriesAttemptedRecombine;
    public List<KeyPair> infantryRecoveryAttempts;
    public List<KeyPair> infantrySWRepairAttempts;
    public List<MovingStack> movingStacks;
    public List<FireGroup> fireGroups;
    public List<CloseCombatAttack> closeCombatAttacks;
    public AVictoryConditionBool victoryCondition;

    // LISTS
    public List<Counter> counters;
    public List<Unit> unitsKIA;
    public List<SupportWeapon> supportWeaponsDestroyed;
    public List<LocControl> locationControl;
    public List<WW2TEvent> eventQueue;

    public List<int> buildingsMoppedUp;
    

    /// <summary>
    /// XmlSerializer writes only public members, so none of these dictionaries is saved. They are
    /// created in the constructor or in IsInitialized and filled from the public lists.
    /// </summary>
    private Dictionary<string, string> nationalityBySide;
    private Dictionary<int, Unit> unitsKIAByID;
    private Dictionary<int, Counter> countersByID;
    private Dictionary<string, List<Unit>> unitsByOwner;
    private Dictionary<int, CloseCombatAttack> closeCombatAttacksByLocation;
    private Dictionary<int, LocControl> locationControlByLocationID;
    private Dictionary<string, Sniper> sniperByOwner;
    /// <summary>
    /// Maps each live unit to the enemy units it has LOS to. The entries are kept symmetric: when A
    /// lists B, B lists A.
    /// </summary>
    private Dictionary<Unit, List<Unit>> losBetweenUnits;
    /// <summary>
    /// Keyed by ordered unit pair. The value is true when the LOS has a hindrance DRM above zero.
    /// The presence of a key is what HasUnitLOSToUnit treats as LOS.
    /// </summary>
    private Dictionary<UnitKeyPair, bool> losBetweenUnitsHindrance;


    /// <summary>
    /// XmlSerializer calls this parameterless constructor before it fills fields, so saved data
    /// replaces these defaults. movingStacks, closeCombatAttacks and eventQueue are not created
    /// here, and IsInitialized iterates them, so they must come from the loaded data.
    /// </summary>
    public Scenario() : base() {
        if (counters == null) {
            counters = new List<Counter>();
            countersByID = new Dictionary<int, Counter>();
            unitsByOwner = new Dictionary<string, List<Unit>>();
            unitsKIA = new List<Unit>();
            supportWeaponsDestroyed = new List<SupportWeapon>();
            locationControl = new List<LocControl>();
            infantriesAttemptedRally = new List<int>();
            infantriesAttemptedDeploy = new List<int>();
            infantriesAttemptedRecombine = new List<int>();
            infantryRecoveryAttempts = new List<KeyPair>();
            infantrySWRepairAttempts = new List<KeyPair>();
            buildingsMoppedUp = new List<int>();
            attackerFieldPromotionMMC = Counter.NONE;
            nextCounterID = 0;
            commandIndex = 0;

        }
    }

    /// <summary>
    /// Must run once after loading. countersByID and unitsByOwner come from the constructor, so a
    /// second call throws on their duplicate keys. SetMap runs first because the location control
    /// step below looks up locations on the loaded map.
    /// </summary>
    public override void IsInitialized() {
        base.IsInitialized();
        SetMap(mapName);
        nationalityBySide = new Dictionary<string, string>();
        nationalityBySide.Add(SCENARIO_ATTACKER, scenarioAttacker);
        nationalityBySide.Add(SCENARIO_DEFENDER, scenarioDefender);
        sniperByOwner = new Dictionary<string, Sniper>();
        unitsByOwner.Add(SCENARIO_ATTACKER, new List<Unit>());
        unitsByOwner.Add(SCENARIO_DEFENDER, new List<Unit>());
        losBetweenUnits = new Dictionary<Unit, List<Unit>>();
        losBetweenUnitsHindrance = new Dictionary<UnitKeyPair, bool>();

        // Counters are registered with ww2t by kind: map counters first, then units and snipers,
        // then everything else. The order of the list itself does not matter. A duplicate id
        // throws ArgumentException from Dictionary.Add.
        if (counters.Count > 0) {
            foreach (Counter counter in counters) {
                if (counter.Is(typeof(MapCounter))) {
                    countersByID.Add(counter.id, counter);
                    ww2t.Add(counter);
                }
            }
            foreach (Counter counter in counters) {
                if (counter.Is(typeof(Unit))) {
                    Unit unit = (Unit)counter;
                    // A unit whose owner is neither SCENARIO_ATTACKER nor SCENARIO_DEFENDER throws
                    // KeyNotFoundException here.
                    unitsByOwner[unit.owner].Add(unit);
                    countersByID.Add(counter.id, counter);
                    ww2t.Add(counter);
                }
                else if (counter.Is(typeof(Sniper))) {
                    Sniper sniper = (Sniper)counter;
                    sniperByOwner.Add(sniper.owner, sniper);
                    countersByID.Add(counter.id, counter);
                    ww2t.Add(counter);
                }
            }
            foreach (Counter counter in counters) {
                if (!counter.Is(typeof(Unit)) && !counter.Is(typeof(Sniper)) && !counter.Is(typeof(MapCounter))) {
                    countersByID.Add(counter.id, counter);
                    ww2t.Add(counter);
                }
            }
        }
        // Each side's pass fills losBetweenUnits for its own units. It also adds hindrance keys
        // ordered as (own unit, enemy), so together the two calls cover both directions of every
        // pair.
        GatherLOSBetweenUnits(SCENARIO_ATTACKER);
        GatherLOSBetweenUnits(SCENARIO_DEFENDER);
        unitsKIAByID = new Dictionary<int, Unit>();
        foreach (Unit unit in unitsKIA) {
            unitsKIAByID.Add(unit.id, unit);
        }
        foreach (MovingStack movingStack in movingStacks) {
            ww2t.Add(movingStack);
            // must check for stacking violations after loading from xml, because every unit is automatically added to current moving stack at creation, moving stack is there only after some units stacked properly
            movingStack.Refresh();
        }
        closeCombatAttacksByLocation = new Dictionary<int, CloseCombatAttack>();
        foreach (CloseCombatAttack closeCombatAttack in closeCombatAttacks) {
            closeCombatAttacksByLocation.Add(closeCombatAttack.locationID, closeCombatAttack);
            ww2t.Add(closeCombatAttack);
        }
        ww2t.selection.IsInitialized();
        // An empty list is made when the saved data had no fire groups.
        if (fireGroups == null) {
            ResetFireGroups();
        }
        locationControlByLocationID = new Dictionary<int, LocControl>();
        // Control is reapplied to the map locations, because only the LocControl entries were
        // saved.
        foreach (LocControl lC in locationControl) {
            locationControlByLocationID.Add(lC.loc, lC);
            ww2t.map.GetLocationByID(lC.loc).SetControl(lC.side, lC.byDummyUnit);
        }
        foreach (WW2TEvent e in eventQueue) {
            ww2t.Add(e);
        }
    }

    /// <summary>
    /// Each loop iterates an array copy, because removal may shrink the list being walked.
    /// RemoveEvent in particular removes from eventQueue.
    /// </summary>
    public override void Remove() {
        foreach (Counter counter in counters.ToArray()) {
            ww2t.Remove(counter);
        }
        foreach (MovingStack movingStack in movingStacks.ToArray()) {
            ww2t.Remove(movingStack);
        }
        foreach (CloseCombatAttack closeCombatAttack in closeCombatAttacks.ToArray()) {
            ww2t.Remove(closeCombatAttack);
        }
        foreach (WW2TEvent e in eventQueue.ToArray()) {
            RemoveEvent (e);
        }
        if (ww2t.map != null) {
            ww2t.Remove(ww2t.map);
        }
    }

    /// <summary>
    /// For every unit of the given side, this tests LOS to every enemy unit and records the ones in
    /// sight. The hindrance flag is true when hindranceDRM &gt; 0. For example, a DRM of 2 gives
    /// true and a DRM of 0 gives false. losBetweenUnits.Add throws if the unit already has an
    /// entry.
    /// </summary>
    private void GatherLOSBetweenUnits(string side) {
        foreach (Unit unit in unitsByOwner[side]) {
            List< Unit> visibleUnits = new List<Unit>();
            foreach (Unit enemyUnit in unitsByOwner[GetOtherSide(side)]) {
                LineOfSight los = new LineOfSight(ww2t, unit.location, enemyUnit.location);
                if (los.hasLOS) {
                    visibleUnits.Add(enemyUnit);
                    UnitKeyPair unitKeyPair = new UnitKeyPair(unit, enemyUnit);
                    if (!losBetweenUnitsHindrance.ContainsKey(unitKeyPair)) {
                        losBetweenUnitsHindrance.Add(unitKeyPair, los.hindranceDRM > 0);
                    }
                }
            }
            losBetweenUnits.Add(unit, visibleUnits);
        }
    }

	/// <summary>
	/// Any actor value other than WW2T.ACTOR_ATTACKER becomes ACTOR_ATTACKER. The current phase is
	/// refreshed after the switch.
	/// </summary>
	public void PassToOtherPlayer(string actor) {
		if (ww2t.scenario.actor == WW2T.ACTOR_ATTACKER) {
			ww2t.scenario.actor = WW2T.ACTOR_DEFENDER;
		}
		else {
			ww2t.scenario.actor = WW2T.ACTOR_ATTACKER;
		}
		ww2t.scenarioPlayer.GetCurrentPhase().Refresh();
	}

	/// <summary>
	/// Only SCENARIO_ATTACKER and SCENARIO_DEFENDER are keys. Any other input throws
	/// KeyNotFoundException.
	/// </summary>
	public string GetNationalityBySide(string attackerOrDefender){
		return nationalityBySide[attackerOrDefender];
	}

	public string GetOtherSide(string side) { // returns the defender for the attacker, and the attacker for any other side
		return side == ww2t.scenario.attacker ? ww2t.scenario.defender : ww2t.scenario.attacker;
    }

    /// <summary>
    /// An unknown id raises KeyNotFoundException. It is caught and passed to Game.DefNull, and null
    /// is returned.
    /// </summary>
    public Counter GetCounterByID(int id) {
        Counter c = null;
        try {
            c = countersByID[id];
        }
        catch (Exception ex) {
            Game.DefNull(ex);
        }
        return c;
    }

    /// <summary>
    /// Live counters are searched first, then the KIA index. If the id belongs to a live counter
    /// that is not a Unit, the cast throws and the catch returns null.
    /// </summary>
    public Unit GetUnitKIAOrNotByID(int id) {
        Unit u = null;
        try {
            u = (Unit)GetCounterByID(id);
            if (u == null) {
                u = unitsKIAByID[id];
            }
        }
        catch (Exception ex) {
            Game.DefNull(ex);
        }
        return u;
    }

    // returns null if unit is not KIA
    public Unit GetUnitKIAByID(int id) {
        Unit u = null;
        try {
            u = unitsKIAByID[id];
        }
        catch (Exception ex) {
            Game.DefNull(ex);
        }
        return u;
    }

	/// <summary>
	/// The live list is returned, so changes a caller makes to it change the index itself.
	/// </summary>
	public List<Unit> GetUnits(string owner) {
        return unitsByOwner[owner];
    }

	public Sniper GetSniper(string owner){
		return sniperByOwner.ContainsKey(owner) ? sniperByOwner[owner] : null;
	}

    public void ResetFireGroups () {
		this.fireGroups = new List<FireGroup>();
	}

	public void AddFireGroup(FireGroup fG){
		this.fireGroups.Add(fG);
	}
	
	/// <summary>
	/// Finds the first existing fire group that shares any leader id with nFG. With no such group,
	/// nFG is flagged as new and the result is true. Otherwise the result is true only when all of
	/// nFG's unit and support weapon ids are in that group. Example: with existing unitIDs {3,5,7},
	/// new unitIDs {3,5} give true and {3,9} give false.
	/// </summary>
	public bool IsLeaderDirectingSameOrNewFireGroup(FireGroup nFG){
		bool isSameFireGroupCorrect = true;
		FireGroup fG = null;
		foreach (FireGroup f in this.fireGroups){
			foreach (int id in nFG.leaderIDs){
				if (f.leaderIDs.Contains(id)){
					fG = f;
					break;
				}
			}
			if (fG != null){
				break;
			}
		}
		if (fG == null){
			nFG.isNewFireGroup = true;
		}
		else {
			foreach (int id in nFG.unitIDs){
				if (!fG.unitIDs.Contains(id)){
					isSameFireGroupCorrect = false;
					break;
				}
			}
			if (isSameFireGroupCorrect){
				foreach(int id in nFG.swIDs){
					if (!fG.swIDs.Contains(id)){
						isSameFireGroupCorrect = false;
						break;
					}
				}
			}
		}
		return isSameFireGroupCorrect;
	}
	
	/// <summary>
	/// Each old stack is unregistered from ww2t and cleared before the list is replaced. The null
	/// check covers the first call, when no list exists yet.
	/// </summary>
	public void ResetMovingStacks () {
        if (this.movingStacks != null) {
            foreach (MovingStack movingStack in this.movingStacks) {
                ww2t.Remove(movingStack);
                movingStack.Clear();
            }
        }
        this.movingStacks = new List<MovingStack>();
	}	
	
	/// <summary>
	/// With a new unit, every unfinished stack's move is ended and a fresh stack is started. A
	/// sub-stack is split off its stack. Otherwise the found stack is reused as is.
	/// </summary>
	public MovingStack GetMovingStack(MovingStackQuery movingStackQuery, List<Unit> movingUnits, Location originLocationMove) {
		MovingStack movingStack;
		if (movingStackQuery.containsNewUnit) {
			ww2t.scenario.EndMovesOfAllPreviousMovingStacks();
			movingStack = ww2t.scenario.CreateNewMovingStack(movingUnits, originLocationMove);
		}
		else if (movingStackQuery.isSubStack) {
			movingStack = ww2t.scenario.SplitMovingStack(movingStackQuery.movingStack, movingUnits, originLocationMove);
		}
		else {
			movingStack = movingStackQuery.movingStack;
		}
		return movingStack;
	}

	/// <summary>
	/// Scans unfinished stacks from newest to oldest. A stack that holds a unit not in unitsMoving
	/// is skipped, and the older stacks are tried. Example: stack {A,B,C} with moving {A,B} and C
	/// pinned gives isSubStack true and isSubStackButOnlyWithoutUnitsIncapableOfMovement true. If C
	/// can move, the second flag is false. Moving {A,B,C} returns the stack with isSubStack false.
	/// When no stack matches, containsNewUnit stays true and movingStack stays null.
	/// </summary>
	public MovingStackQuery QueryMovingStack(List<Unit> unitsMoving) {
		MovingStackQuery movingStackQuery = new MovingStackQuery();
		movingStackQuery.containsNewUnit = true;
		for (int i = movingStacks.Count ; i > 0 ; i--) {
			MovingStack movingStack = movingStacks[i-1];
			if (movingStack.hasMoveEnded) {
				break;
			}
			movingStackQuery.containsNewUnit = false;
			List<Unit> movingStackUnits = movingStack.GetUnits();
			foreach (Unit unitMoving in unitsMoving) {
				if (!movingStackUnits.Contains(unitMoving)) {
					movingStackQuery.containsNewUnit = true;
				}
				else if (movingStackUnits.Contains(unitMoving)) {
					movingStackQuery.containsOldUnit = true;
				}
			}
			if (!movingStackQuery.containsNewUnit) { // if moving stack contains no new unit - no need to create new moving stack, original stack will be transferred
                foreach (Unit movingStackUnit in movingStackUnits) {
					// The flag stays true only while every unit left behind so far is pinned,
					// broken, KIA or removed. The first capable unit left behind sets it false and
					// ends the loop.
					movingStackQuery.isSubStackButOnlyWithoutUnitsIncapableOfMovement = true;
					if (!unitsMoving.Contains(movingStackUnit)) {
						movingStackQuery.movingStack = movingStack;
						movingStackQuery.isSubStack = true;
                        if (!movingStackUnit.isPinned 
                            && !movingStackUnit.isBroken 
                            && !movingStackUnit.isKIA 
                            && !movingStackUnit.isRemoved) {
							movingStackQuery.isSubStackButOnlyWithoutUnitsIncapableOfMovement = false;
							break;
						}
					}
				}
			}
			if (!movingStackQuery.containsNewUnit && !movingStackQuery.isSubStack) {
				movingStackQuery.movingStack = movingStack;
			}
			if (movingStackQuery.movingStack != null) {
				break;
			}
			else {
				movingStackQuery.containsNewUnit = true;
			}
		}
		return movingStackQuery;
	}

	/// <summary>
	/// The first ended stack met is treated as the boundary, so older stacks are never visited.
	/// </summary>
	public void EndMovesOfAllPreviousMovingStacks() {
		for (int i = movingStacks.Count ; i > 0 ; i--) {
			MovingStack movingStack = movingStacks[i-1];
			if (movingStack.hasMoveEnded) {
				break;
			}
			movingStack.EndMove();
		}
	}

    /// <summary>
    /// The stack is appended, which makes it the newest one for the backward scans.
    /// </summary>
    public MovingStack CreateNewMovingStack(List<Unit> unitsMoving, Location originLocation) {
        MovingStack newMovingStack = new MovingStack(originLocation);
        movingStacks.Add(newMovingStack);
        ww2t.Add(newMovingStack);
        foreach (Unit unit in unitsMoving) {
            newMovingStack.AddUnit(unit);
        }
        return newMovingStack;
    }

    /// <summary>
    /// The new stack starts with the original's dash, bypass, MF and smoke values, so both parts
    /// share the movement made so far.
    /// </summary>
    public MovingStack SplitMovingStack(MovingStack splitMovingStack, List<Unit> unitsMoving, Location originLocation) {
		MovingStack newMovingStack = new MovingStack(originLocation);
		newMovingStack.dashLocations = splitMovingStack.dashLocations;
		newMovingStack.bypassDirections = splitMovingStack.bypassDirections;
        newMovingStack.bypassedHexSides = splitMovingStack.bypassedHexSides;
        newMovingStack.mfSpent = splitMovingStack.mfSpent;
        newMovingStack.smokePlacedMF = splitMovingStack.smokePlacedMF;
        movingStacks.Add(newMovingStack);
		ww2t.Add(newMovingStack);
		// The loop walks an array copy, because units are removed from the original stack inside
		// it.
		foreach (Unit unit in splitMovingStack.GetUnits().ToArray()) {
			if (unitsMoving.Contains(unit)) {
				// remove unit from original moving stack
				newMovingStack.AddUnit(unit);
				splitMovingStack.RemoveUnit(unit);
			}
		}
		return newMovingStack;
	}
    
	/// <summary>
	/// Returns the newest unfinished stack that bypassed during its last move and still has a
	/// movable unit. It returns null when the scan reaches an ended stack first or runs out of
	/// stacks. GetLastUnfinishedDashStack works the same way for dashes.
	/// </summary>
	public MovingStack GetLastUnfinishedBypassStack() {
		MovingStack movingStack = null;
		for (int i = movingStacks.Count ; i > 0 ; i--) {
			MovingStack ms = movingStacks[i-1];
			if (ms.hasMoveEnded) {
				break;
			}
			if (ms.HasBypassedDuringLastMove() && ms.ContainsMoveableUnits()) {
				movingStack = ms;
				break;
			}
		}
		return movingStack;
	}

	public MovingStack GetLastUnfinishedDashStack() {
		MovingStack movingStack = null;
		for (int i = movingStacks.Count ; i > 0 ; i--) {
			MovingStack ms = movingStacks[i-1];
			if (ms.hasMoveEnded) {
				break;
			}
			if (ms.HasDashedDuringLastMove() && ms.ContainsMoveableUnits()) {
				movingStack = ms;
				break;
			}
		}
		return movingStack;
	}

	/// <summary>
	/// Null when the list is null or empty. The stack returned may already have ended its move.
	/// </summary>
	public MovingStack GetLastMovingStack() {
		MovingStack movingStack = null;
		if (movingStacks != null && movingStacks.Count > 0) {
			movingStack = movingStacks[movingStacks.Count - 1];
		}
		return movingStack;
	}

	/// <summary>
	/// The attack is removed from the list, from the location index and from ww2t.
	/// </summary>
	public void RemoveCloseCombatAttack(CloseCombatAttack ccA){
        closeCombatAttacks.Remove(ccA);
        closeCombatAttacksByLocation.Remove(ccA.location.id);
        ww2t.Remove(ccA);
	}

    /// <summary>
    /// Every attack is unregistered from ww2t, and then both the list and the index are replaced by
    /// empty ones.
    /// </summary>
    public void ResetCloseCombatAttacks() {
		foreach (CloseCombatAttack closeCombatAttack in this.closeCombatAttacks) {
            ww2t.Remove(closeCombatAttack);
        }
        closeCombatAttacks = new List<CloseCombatAttack>();
        closeCombatAttacksByLocation = new Dictionary<int, CloseCombatAttack>();
	}

	// takes care to create new ccA if it does not already exist
	public CloseCombatAttack GetCloseCombatAttack (Location l) {
		CloseCombatAttack ccA = null;
		if (closeCombatAttacksByLocation.ContainsKey(l.id)) {
            ccA = closeCombatAttacksByLocation[l.id];
		}
		else {
			// At most one attack exists per location id. A new one is registered in the list, the
			// index and ww2t together.
			ccA = new CloseCombatAttack(l);
			closeCombatAttacks.Add(ccA);
			closeCombatAttacksByLocation.Add(l.id, ccA);
            ww2t.Add(ccA);
		}
		return ccA;
	}
	
	public bool IsCloseCombatAttackLocation (Location l){
		if (closeCombatAttacksByLocation.ContainsKey(l.id)) {
			return true;
		}
		// ELSE
		return false;
	}

    /// <summary>
    /// The list is created on first use. The same player can be added twice.
    /// </summary>
    public void AddPlayer(string player) {
        if (players == null) {
            players = new List<string>();
        }
        players.Add(player);
    }

    /// <summary>
    /// The owner is indexed first, so a second sniper for the same owner throws before it gets an
    /// id or joins the counters.
    /// </summary>
    public void AddSniper(Sniper s) {
        sniperByOwner.Add(s.owner, s);
        AddCounter(s);
    }

    /// <summary>
    /// Ids come from the persistent counter. For example, with nextCounterID at 12 the counter gets
    /// id 12 and the next one gets 13. Units also join their owner's list and the LOS tables.
    /// AddUnitToLOS needs the dictionaries that IsInitialized creates.
    /// </summary>
    public void AddCounter(Counter c) {
        c.id = nextCounterID;
        nextCounterID++;
        counters.Add(c);
        countersByID.Add(c.id, c);
        ww2t.Add(c);
        if (c.Is(typeof(Unit))) {
            Unit unit = (Unit)c;
            unitsByOwner[unit.owner].Add(unit);
            AddUnitToLOS(unit);
        }
    }

    /// <summary>
    /// The counter is taken off its hex and out of every index, then unregistered from ww2t last.
    /// Removing a unit also removes its LOS entries and may pass control of its location to the
    /// other side.
    /// </summary>
    public void RemoveCounter(Counter c) {
        c.hex.RemoveCounter(c);
        counters.Remove(c);
        countersByID.Remove(c.id);
        if (c.Is(typeof(Unit))) {
            Unit unit = (Unit)c;
            unitsByOwner[unit.owner].Remove(unit);
            RemoveUnitFromLOS(unit);
            string otherSide = ww2t.scenario.GetOtherSide(unit.owner);
            // Control changes only when ContainsEnemyUnit is true for otherSide and false for the
            // unit's own side.
            if (unit.location.ContainsEnemyUnit(otherSide) && !unit.location.ContainsEnemyUnit(unit.owner)) {
                foreach (Unit enemyUnit in unit.location.GetUnits(otherSide)) {
                    if (enemyUnit.Is(typeof(MMC))) {
                        MMC enemyMMC = (MMC)enemyUnit;
                        if (enemyMMC.IsInGoodOrder()) {
                            unit.location.SetControl(otherSide, false);
                            break;
                        }
                    }
                    else if (enemyUnit.Is(typeof(Dummy))) {
                        // A dummy sets control by dummy but does not stop the loop. A later MMC in
                        // good order still overrides it. Example: with units [Dummy, MMC in good
                        // order], control ends with byDummyUnit false.
                        unit.location.SetControl(otherSide, true);
                    }
                }
            }
        }
        ww2t.Remove(c);
    }

    /// <summary>
    /// The unit is added to both the saved KIA list and its id index. It is not taken out of the
    /// live counters here.
    /// </summary>
    public void AddUnitToKIA(Unit u) {
        unitsKIA.Add(u);
        unitsKIAByID.Add(u.id, u);
    }

    public void SupportWeaponDestroy (SupportWeapon sw) {
        supportWeaponsDestroyed.Add(sw);
    }
    
    /// <summary>
    /// IsInitialized calls this on load. The loaded map replaces ww2t.map and is registered with
    /// ww2t.
    /// </summary>
    public void SetMap(string filename) {
        mapName = filename;
        ww2t.map = Map.LoadMap(filename, vM);
        ww2t.Add(ww2t.map);
    }

    /// <summary>
    /// The XML text has its line breaks normalized to "\n" before it is written and hashed.
    /// LoadScenario normalizes the same way, so a reload yields the same hash. The hash is returned
    /// through scenarioMD5.
    /// </summary>
    public static void SaveScenario (Scenario scenario_, string path, string filename, ViewManager vM, ref string scenarioMD5) {
        vM.Log("Saving scenario...");
        byte[] bytes = Game.SerializeObjectGetBytes(scenario_, new XmlSerializer(typeof(Scenario)));
        string rawXmlData = Game.SerializeObject(bytes);
        rawXmlData = rawXmlData.Replace(Environment.NewLine, "\n");
		using (StreamWriter sw = new StreamWriter(Path.Combine(path, filename))) {
			sw.Write(rawXmlData);
		}
        scenarioMD5 = Game.GetMD5(Game.StringToUTF8ByteArray(rawXmlData));
        vM.Log("Scenario saved with Hash " + scenarioMD5);
    }

 	/// <summary>
 	/// Returns null on any failure. In that case scenarioMD5 keeps its old value when the failure
 	/// comes before hashing. The result has only the serialized fields; IsInitialized still has to
 	/// build its indexes.
 	/// </summary>
 	public static Scenario LoadScenario (string filename, ViewManager vM, ref string scenarioMD5, string path) {
        Scenario scenario = null;
        try {
            vM.Log("Loading scenario...");
			string rawXmlData;
			using (StreamReader sr = new StreamReader(Path.Combine(path, filename))) {
				rawXmlData = sr.ReadToEnd();
			}
            // Both replacements make text saved on any platform hash the same as the normalized
            // text SaveScenario hashed.
            rawXmlData = rawXmlData.Replace(Environment.NewLine, "\n");
            rawXmlData = rawXmlData.Replace("\r\n", "\n");
            byte[] bytes = Game.StringToUTF8ByteArray(rawXmlData);
			scenario = (Scenario)Game.DeserializeObject(bytes, new XmlSerializer(typeof(Scenario)));
            scenarioMD5 = Game.GetMD5(bytes);
            vM.Log("Scenario loaded with Hash " + scenarioMD5);
        }
        catch (Exception ex) {
            Debug.Log("e " + ex);
            Game.DefNull(ex);
            vM.Log("Could not find/load scenario " + filename + " " + path);
        }
        return scenario;
	}

	public void SetLocationControl(int locationID, string side, bool byDummyUnit) {
        // Does nothing before IsInitialized has built the index.
        if (locationControlByLocationID != null) {
            if (locationControlByLocationID.ContainsKey(locationID)) {
                locationControlByLocationID[locationID].SetControl(side, byDummyUnit);
            }
            else {
                // A new entry goes into both the saved list and the index, so it is kept on save
                // and restored by IsInitialized.
                LocControl lC = new LocControl(locationID, side);
                lC.byDummyUnit = byDummyUnit;
				this.locationControl.Add(lC);
				this.locationControlByLocationID.Add(locationID, lC);
			}
		}
	}

    /// <summary>
    /// The queue is created on first use. The event is appended at the end and registered with
    /// ww2t.
    /// </summary>
    public void QueueEvent(WW2TEvent e) {
        if (eventQueue == null) {
            eventQueue = new List<WW2TEvent>();
        }
        eventQueue.Add(e);
        ww2t.Add(e);
    }

    public void QueueEventAfter(WW2TEvent e, WW2TEvent afterEvent) {
        if (eventQueue == null) {
            eventQueue = new List<WW2TEvent>();
        }
        // IndexOf returns -1 when afterEvent is absent, so e is then inserted at the front.
        // Example: inserting after b in [a,b,c] uses index 2 and gives [a,b,e,c].
        eventQueue.Insert(eventQueue.IndexOf(afterEvent) + 1, e);
        ww2t.Add(e);
    }

    public void QueueEventFirst(WW2TEvent e) {
        if (eventQueue == null) {
            eventQueue = new List<WW2TEvent>();
        }
        eventQueue.Insert(0, e);
        ww2t.Add(e);
    }

    /// <summary>
    /// The event is taken out of the saved queue and unregistered from ww2t.
    /// </summary>
    public void RemoveEvent(WW2TEvent e) {
        eventQueue.Remove(e);
        ww2t.Remove(e);
    }

    // NULL CHECKED
    public List<WW2TEvent> GetEventQueue() {
        if (eventQueue == null) {
            eventQueue = new List<WW2TEvent>();
        }
        return eventQueue;
    }

    private void RemoveUnitFromLOS(Unit unit) {
        // The enemy side's reverse entries are updated too. The catch covers an enemy unit that
        // has no LOS entry of its own.
        foreach (Unit enemyUnit in losBetweenUnits[unit].ToArray()) {
            try {
                losBetweenUnits[enemyUnit].Remove(unit);
                // Both hindrance keys of the pair are removed.
                losBetweenUnitsHindrance.Remove(new UnitKeyPair(unit, enemyUnit));
                losBetweenUnitsHindrance.Remove(new UnitKeyPair(enemyUnit, unit));
            }
            // enemyUnit entry does not exist in LOS Dictionary
            catch (KeyNotFoundException e) {
                Game.DefNull(e);
                Debug.Log("KNF exc enemyUnit " + enemyUnit.id + " unit " + unit.id);
            }

        }
        // The unit's own entry goes last, after the reverse links were read from it.
        losBetweenUnits.Remove(unit);
    }

    /// <summary>
    /// An empty entry must exist first, because UpdateLOSBetweenUnits does nothing for a unit
    /// without one.
    /// </summary>
    private void AddUnitToLOS(Unit unit) {
        losBetweenUnits.Add(unit, new List<Unit>());
        UpdateLOSBetweenUnits(unit);
    }

    public void UpdateLOSBetweenUnits(Unit unit) {
        if (losBetweenUnits.ContainsKey(unit)) {
            List<Unit> tempVisibleUnitList = new List<Unit>();
            // Enemies seen before are rechecked first. Ones that lost LOS drop this unit from
            // their own lists. The second loop then adds any enemies newly in sight, and
            // AddLOSUnit puts this unit on their lists.
            foreach (Unit enemyUnit in losBetweenUnits[unit].ToArray()) {
                LineOfSight los = new LineOfSight(ww2t, unit.location, enemyUnit.location);
                if (los.hasLOS) {
                    AddLOSUnit(tempVisibleUnitList, unit, enemyUnit, los);
                }
                else {
                    losBetweenUnits[enemyUnit].Remove(unit);
                    losBetweenUnitsHindrance.Remove(new UnitKeyPair(unit, enemyUnit));
                    losBetweenUnitsHindrance.Remove(new UnitKeyPair(enemyUnit, unit));
                }
            }
            // Enemies already confirmed in the first loop are skipped, so each enemy is tested at
            // most once per update.
            foreach (Unit enemyUnit in unitsByOwner[GetOtherSide(unit.owner)]) {
                if (!tempVisibleUnitList.Contains(enemyUnit)) {
                    LineOfSight los = new LineOfSight(ww2t, unit.location, enemyUnit.location);
                    if (los.hasLOS) {
                        AddLOSUnit(tempVisibleUnitList, unit, enemyUnit, los);
                    }
                }
            }
            // Replaces the list entirely, so enemies that lost LOS disappear from it, as their
            // hindrance entries did above.
            losBetweenUnits[unit] = tempVisibleUnitList;
        }
    }

    /// <summary>
    /// Adds the reverse link only when it is missing, so repeated updates never duplicate it.
    /// </summary>
    private void AddLOSUnit(List<Unit> visibleUnits, Unit unit, Unit enemyUnit, LineOfSight los) {
        visibleUnits.Add(enemyUnit);
        if (!losBetweenUnits[enemyUnit].Contains(unit)) {
            losBetweenUnits[enemyUnit].Add(unit);
        }
        UnitKeyPair keyPair = new UnitKeyPair(unit, enemyUnit);
        if (losBetweenUnitsHindrance.ContainsKey(keyPair)) {
            losBetweenUnitsHindrance[keyPair] = los.hindranceDRM > 0;
        }
        else {
            losBetweenUnitsHindrance.Add(keyPair, los.hindranceDRM > 0);
        }
        // Both orderings of the pair get the same flag. For example, a hindranceDRM of 1 sets
        // (unit, enemy) and (enemy, unit) to true.
        losBetweenUnitsHindrance[new UnitKeyPair(enemyUnit, unit)] = los.hindranceDRM > 0;
    }

    /// <summary>
    /// Returns the live list. A unit not in the LOS tables throws KeyNotFoundException.
    /// </summary>
    public List<Unit> GetListOfUnitsInLOSOf(Unit u) {
        return losBetweenUnits[u];
    }

    /// <summary>
    /// Throws KeyNotFoundException for a pair without LOS, so HasUnitLOSToUnit should be checked
    /// first.
    /// </summary>
    public bool IsLOSBetweenUnitsWithHindrance(Unit a, Unit b) {
        return losBetweenUnitsHindrance[new UnitKeyPair(a, b)];
    }

    public bool HasUnitLOSToUnit(Unit a, Unit b) {
        // LOS is decided by whether a hindrance key exists; UpdateLOSBetweenUnits removes the keys
        // of a lost LOS.
        return losBetweenUnitsHindrance.ContainsKey(new UnitKeyPair(a, b));
    }

    /// <summary>
    /// Returns the live index. It is null until IsInitialized has run.
    /// </summary>
    public Dictionary<int, LocControl> GetLocationControlList() {
        return locationControlByLocationID;
    }


}
