/*
 * Tests moving and handling support weapons in hotseat play, each test on its own scenario edited
 * in memory. The constructor loads village-house.xml into an XDocument and moves the Russians
 * away; each test then edits counters with Set and Copy before calling Play. Play writes the
 * document as scenarios/test.xml, makes test-match.xml from it and starts it at the named phase.
 * Results are read from the shown text: the counters inspector through Inspected, the last event
 * through LastEvent, and tooltips through Hover. UnityEngine.Random.seed is set before a click
 * that rolls, so the dice shown in the events are fixed.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Moving and handling support weapons in hotseat matches of the shipped scenario, started from a
/// copy of it whose stored phase and counters are as each test needs them (village-house.xml: the
/// Germans' squad 9 with leader 12, LMG 10 and DC 11 in the road hex 2 4 (location 22), squad 7
/// with flamethrower 8 in hex 3 4 (23); the Russians' squad 2 with HMG 3 in the house's ground
/// level (13), half squad 4 with MMG 5 and leader 6 on its upper level (38)).
/// </summary>
public class MovementPlayTests : GameTest {
	/// <summary>
	/// Edits count only if made before Play, which is when the document is written out.
	/// </summary>
	private XDocument scenario;

	public MovementPlayTests() {
		// xUnit makes a new instance for each test, so every test starts from the shipped file
		// plus the move below; data is already set because a base class constructor runs first.
		scenario = XDocument.Load(Path.Combine(data, "scenarios", "village-house.xml"));
		// the Russians wait far from the house, in hex 4 0
		foreach (int id in new int[] { 2, 3, 4, 5, 6 }) {
			Set(id, "locationID", "4");
		}
	}

	private XElement Counter(int id) {
		// First throws if no counter has the id; the int cast parses the text of the counter's id
		// element.
		return scenario.Root.Element("counters").Elements("Counter").First(c => (int)c.Element("id") == id);
	}

	private void Set(int id, string field, string value) {
		// Replaces the text of the named child, so Set throws if the counter has no such field.
		Counter(id).Element(field).Value = value;
	}

	/// <summary>
	/// Adds a copy of the counter under a new id.
	/// </summary>
	private void Copy(int id, int newID) {
		// The XElement copy constructor copies the counter deeply, including its location, owner
		// and possession fields, so only the id differs from the original.
		XElement copy = new XElement(Counter(id));
		copy.Element("id").Value = newID.ToString();
		scenario.Root.Element("counters").Add(copy);
		// For example, Copy(7, 20) and then Copy(7, 21) leave nextCounterID at 22.
		scenario.Root.Element("nextCounterID").Value = (newID + 1).ToString();
	}

	/// <summary>
	/// Plays the edited scenario from the start of the phase, the Germans attacking and at the
	/// screen.
	/// </summary>
	private void Play(string phase) {
		scenario.Root.Element("phaseName").Value = phase;
		// Whatever side the stored file names, the Germans act first.
		scenario.Root.Element("actor").Value = Scenario.SCENARIO_ATTACKER;
		scenario.Save(Path.Combine(data, "scenarios", "test.xml"));
		scene.Type("OpenScenarioPlayer");
		scene.Type("PlayHotseat");
		scene.Type("CreateMatch test-match.xml test.xml scenarioAttacker");
		// "false" starts the match from its file, not from an autosave.
		scene.Type("Play test-match.xml false");
		scene.Frames(1);
	}

	/// <summary>
	/// Does the action of the button, then lets the defender pass on the moving stack it made.
	/// </summary>
	private void ClickAndPass(string button) {
		Assert.True(scene.Click(button));
		// A frame runs between the move and the pass, so the defender's pass finds the move's
		// event.
		scene.Frames(1);
		Assert.True(scene.Click("Pass other Player"));
	}

	private string Line(string start) {
		// Unlike HexLine in the map tests, the line is not trimmed; null if no line starts with
		// the text.
		return scene.Show().Split('\n').FirstOrDefault(l => l.StartsWith(start));
	}

	/// <summary>
	/// The values the counters inspector shows for the counter.
	/// </summary>
	private string Inspected(int id) {
		string[] items = Line("Panel Inspector Counters").Split(" | ");
		// For "Location 38 | [Counter 9] | German Squad 1 4-6-7 MF 0 left" it returns the item
		// after "[Counter 9]". If the counter is not listed, IndexOf gives -1 and the first item
		// is returned.
		return items[Array.IndexOf(items, "[Counter " + id + "]") + 1];
	}

	private string LastEvent() {
		// Last throws if no event line is shown.
		return scene.Show().Split('\n').Last(l => l.StartsWith("Event")).Trim();
	}

	[Fact]
	public void ASquadWithItsLeaderMovesAlongTheRoadIntoTheHouseAndUpItsStairwellUntilItsMFAreSpent() {
		Play("Movement");
		// This selects all the Germans in hex 2 4: squad 9, leader 12, the LMG and the DC.
		scene.Type("SelectPlayerCountersNew 2 4");
		scene.Type("InspectPlayerCountersNew 2 4");
		scene.Type("SelectHex 2 3");
		scene.Type("InspectPlayerCountersNew 2 4");
		// 4 MF, 2 for moving with the leader, 1 for staying on the road, also when selected again
		Assert.Contains("German Squad 1 4-6-7 MF 7 left", Inspected(9));
		scene.Type("SelectPlayerCountersNew 2 4");
		scene.Type("InspectPlayerCountersNew 2 4");
		Assert.Contains("German Squad 1 4-6-7 MF 7 left", Inspected(9));
		Assert.Equal("Move infantry for MF cost 1", scene.Hover("Move"));
		// In these events the ground location of hex x y has id x + 5y, for example hex 2 3 is
		// #17.
		ClickAndPass("Move");
		Assert.Contains("Event (red): Move German | From/to Hex (Loc#) 2,4 (#22) to 2,3 (#17) | 1 MF spent | Units  #9  #12", scene.Show());
		Assert.Contains("MF 6 left", Inspected(9));
		scene.Type("SelectHex 2 2");
		ClickAndPass("Move");
		Assert.Contains("MF 5 left", Inspected(12));
		// leaving the road loses the road bonus; the house costs 2
		scene.Type("SelectHex 3 2");
		ClickAndPass("Move");
		// From 5 MF: 1 lost with the road bonus and 2 for the house leave 2.
		Assert.Contains("MF 2 left", Inspected(9));
		scene.Type("SelectLocation 38");
		Assert.Equal("Move infantry for MF cost 2", scene.Hover("Move"));
		// The stairwell up costs the last 2 MF, so the whole stack now stands on level 1 of hex 3
		// 2 with 0 MF.
		ClickAndPass("Move");
		Assert.Contains("Location 38 | [Counter 9] | German Squad 1 4-6-7 MF 0 left", Line("Panel Inspector Counters"));
		Assert.Contains("Hex 3 2: open, woodenbuilding_0 scale 0.5, level 1, stairwell, objective controlled by scenarioAttacker, objective level 1 controlled by scenarioAttacker, SetupArea 0, Squad 9 scenarioAttacker level 1, LightMachineGun 10 scenarioAttacker level 1, DemolitionCharge 11 scenarioAttacker level 1, Leader 12 scenarioAttacker level 1", scene.Show());
		// going down costs 1 MF, which they no longer have
		scene.Type("SelectLocation 13");
		Assert.Equal("Not enough MF to enter this location. MF: 1", scene.Hover("Move"));
		Log();
		scene.Type("Move");
		Assert.Contains("log (error): Not enough MF to enter this location. MF: 1", Log());
	}

	[Fact]
	public void APassByTheSideThatIsNotActingIsRefusedWithItsTooltip() {
		Play("Movement");
		scene.Type("SelectPlayerCountersNew 2 4");
		scene.Type("SelectHex 2 3");
		Assert.True(scene.Click("Move"));
		scene.Frames(1);
		Log();
		// the move's event hands the turn to the defender, so the German at the screen may not pass
		scene.Type("Pass");
		Assert.Contains("log (error): Wait, the other player is acting", Log());
		// The button of the other side's pass is accepted, and Move is back on the German's tool
		// bar.
		Assert.True(scene.Click("Pass other Player"));
		Assert.Contains("[Move]", Line("Panel ToolBar"));
	}

	[Fact]
	public void AMoveIntoALocationItWouldOverstackCostsAnMFMoreAndIsRefusedWithoutIt() {
		// three German squads already stand on the house's ground level
		Set(7, "locationID", "13");
		Set(8, "locationID", "13");
		// With squad 7 and its two copies on location 13, another squad there would overstack it.
		Copy(7, 20);
		Copy(7, 21);
		Play("Movement");
		// Only squad 9 is selected, without its leader.
		scene.Type("SelectCounter 9");
		scene.Type("SelectHex 2 3");
		ClickAndPass("Move");
		scene.Type("SelectHex 2 2");
		ClickAndPass("Move");
		scene.Type("SelectHex 3 2");
		scene.Type("InspectPlayerCountersNew 2 2");
		Assert.Contains("MF 2 left", Inspected(9));
		// The house costs 2 MF and overstacking 1 more, 3 in all, against the 2 the squad has
		// left.
		Assert.Equal("Not enough MF to enter this location. MF: 3", scene.Hover("Move"));
		scene.Type("SelectHex 1 2");
		// Woods in hex 1 2 cost 2 MF with no overstack, which the squad's 2 MF cover.
		Assert.Equal("Move infantry for MF cost 2", scene.Hover("Move"));
	}

	[Fact]
	public void DoubleTimeAssaultMoveAndMinimumMoveEachChangeTheMFAndStateOfTheirUnits() {
		Play("Movement");
		scene.Type("SelectCounter 7");
		Assert.Equal("Extend MF with Double Time", scene.Hover("Double Time"));
		// Double Time makes squad 7 CX at once, as its own event without a move.
		Assert.True(scene.Click("Double Time"));
		Assert.Equal("Event: Double Time German | Units #7", LastEvent());
		scene.Type("InspectPlayerCountersNew 3 4");
		Assert.Contains("German Squad E 5-4-8 CX MF 6 left", Inspected(7));
		Assert.Equal("CX units cannot double time", scene.Hover("Double Time"));
		scene.Type("SelectHex 3 3");
		Assert.Equal("Assault Move Infantry for MF", scene.Hover("Assault Move"));
		// The assault move spends 1 MF and ends the move of the CX squad.
		ClickAndPass("Assault Move");
		Assert.Contains("Event (red): Assault Move German | From/to Hex (Loc#) 3,4 (#23) to 3,3 (#18) | 1 MF spent | Units  #7", scene.Show());
		Assert.Contains("CX move ended", Inspected(7));
		scene.Type("DeselectAll");
		scene.Type("SelectPlayerCountersNew 2 4");
		scene.Type("SelectHex 2 3");
		Assert.Equal("Minimum Move infantry for MF cost all", scene.Hover("Minimum Move"));
		ClickAndPass("Minimum Move");
		// A minimum move spends all 7 MF the stack had and leaves the squad pinned, CX and with
		// its move ended.
		Assert.Contains("Minimum Move German | From/to Hex (Loc#) 2,4 (#22) to 2,3 (#17) | 7 MF spent | Units  #9  #12", scene.Show());
		Assert.Contains("German Squad 1 4-6-7 pinned CX move ended", Inspected(9));
		scene.Type("SelectHex 2 2");
		Assert.Equal("This unit has already ended its move", scene.Hover("Move"));
	}

	[Fact]
	public void AStreetDashCrossesTheRoadAndMustEndInTheLocationBeyondIt() {
		Play("Movement");
		scene.Type("SelectCounter 7");
		// Hex 2 4 is the road next to squad 7, so a dash needs the hex two hexes away as well.
		scene.Type("SelectHex 2 4");
		Assert.Equal("Select one adjacent road location and the location two hexes away", scene.Hover("Street Dash"));
		scene.Type("SelectHexAdd 1 4");
		Assert.Equal("Dash across the street at full MF cost", scene.Hover("Street Dash"));
		ClickAndPass("Street Dash");
		Assert.Contains("Event (red): Street Dash German | From/to Hex (Loc#) 3,4 (#23) to 2,4 (#22) | 1 MF spent | Units  #7", scene.Show());
		scene.Type("SelectHex 2 3");
		// After the dash only its target, hex 1 4, may be entered.
		Assert.Equal("A dashing stack must move on to its dash target location", scene.Hover("Move"));
		scene.Type("SelectHex 1 4");
		ClickAndPass("Move");
		Assert.Contains("Location 21 | [Counter 7] | German Squad E 5-4-8 move ended", Line("Panel Inspector Counters"));
	}

	[Fact]
	public void ABypassAlongAHexsideOfTheWoodsLeadsOnlyIntoTheHexesAtItsFarEnd() {
		Play("Movement");
		scene.Type("SelectPlayerCountersNew 2 4");
		scene.Type("SelectHex 2 3");
		ClickAndPass("Move");
		// the woods' N hexside does not touch hex 2 3
		scene.Type("SelectHexSide 1 2 0");
		Assert.Equal("Select a location adjacent to the moving units", scene.Hover("Bypass"));
		// Hexside 3 of the woods hex 1 2 touches hex 2 3, where the stack stands.
		scene.Type("SelectHexSide 1 2 3");
		Assert.Equal("Bypass the obstacle hex along the selected hexside for MF cost 1", scene.Hover("Bypass"));
		// The bypass costs 1 MF, taking the stack from 6 to 5.
		ClickAndPass("Bypass");
		Assert.Contains("Event (red): Bypass German | From/to Hex (Loc#) 2,3 (#17) to 1,2 (#11) | 1 MF spent | Units  #9  #12", scene.Show());
		Assert.Contains("MF 5 left", Inspected(9));
		Assert.Equal("Finish the bypass move of the last moving stack first", scene.Hover("End Phase"));
		scene.Type("SelectHex 2 2");
		// Hex 2 2 is not at the far end of the bypassed hexside, so it is refused, while hex 0 3
		// is accepted below.
		Assert.Equal("After bypass the stack can only enter the hexes next to the bypassed hexside", scene.Hover("Move"));
		scene.Type("SelectHex 0 3");
		ClickAndPass("Move");
		// Location 15 is hex 0 3; the step there cost 2 MF, from 5 to 3.
		Assert.Contains("Location 15 | [Counter 9] | German Squad 1 4-6-7 MF 3 left", Line("Panel Inspector Counters"));
	}

	[Fact]
	public void PlaceSmokeSpendsMFAndOnALowRollPutsSmokeInTheAdjacentLocation() {
		Play("Movement");
		scene.Type("SelectCounter 7");
		scene.Type("SelectHex 3 3");
		Assert.Equal("Attempt to place Smoke grenade on dr<=3", scene.Hover("Place Smoke"));
		// the die rolls 2
		UnityEngine.Random.seed = 1;
		Assert.True(scene.Click("Place Smoke"));
		Assert.Equal("Event: Place Smoke German | Throwing MMC #7 in Loc #23 | Original dr 2 Succeeded", LastEvent());
		// A roll of 2 is within the dr <= 3 of the tooltip, so smoke lands in hex 3 3 as a new
		// counter.
		Assert.Contains("Hex 3 3: open, SmokeGrenade 13", scene.Show());
		scene.Frames(1);
		Assert.True(scene.Click("Pass other Player"));
		// After the pass the smoke attempt stays spent: squad 7 has 2 MF left and can't place
		// smoke again.
		Assert.Contains("MF 2 left", Inspected(7));
		Assert.Equal("This unit has already placed smoke", scene.Hover("Place Smoke"));
	}

	[Fact]
	public void SearchRevealsTheConcealedEnemyInTheSearchedHexAndRollsForSearchCasualties() {
		foreach (int id in new int[] { 9, 10, 11, 12 }) {
			Set(id, "locationID", "12");
		}
		// The Russian squad 2 and its HMG stand, concealed, on the house's ground level in hex 3
		// 2, next to the Germans in hex 2 2.
		Set(2, "locationID", "13");
		Set(3, "locationID", "13");
		Set(2, "isConcealed", "true");
		Play("Movement");
		scene.Type("SelectPlayerCountersNew 2 2");
		Assert.Equal("Search for hidden Units, ends move, becomes TI, drm -2", scene.Hover("Search"));
		// the dice roll 2, 1: a search dr of 2 - 2, then a search casualty dr of 1 - 1
		UnityEngine.Random.seed = 1;
		Assert.True(scene.Click("Search"));
		scene.Frames(1);
		// The search dr 2 with its drm -2 gives 0, which allows 6 hexes to be searched besides the
		// occupied one; searching makes squad 9 TI.
		Assert.Equal("Event (red): Search for concealed Units (1 MF) German | dr 2 + -2 (drm) = 0 | Searchable Hexes: 6 + occupied Hex | Units  #9  #12", LastEvent());
		Assert.Contains("German Squad 1 4-6-7 TI MF 5 left", Inspected(9));
		Assert.Equal("Select adjacent hexes to search, at most 6", scene.Hover("Perform Search"));
		// Hex 3 2 is next to hex 2 2, so selecting it turns Perform Search on.
		scene.Type("SelectHex 3 2");
		Assert.Equal("Perform search to reveal concealed Units", scene.Hover("Perform Search"));
		Assert.True(scene.Click("Perform Search"));
		Assert.Contains("log: Concealed enemy Unit #2 revealed due to Search", Log());
		Assert.Contains("Event: Search Casualty dr Russian | dr 1 + -1 (drm) = 0 | Units CR  #12", scene.Show());
		Assert.Contains("Event (red): Search (MF spent) German | From/to Hex (Loc#) 2,2 (#12) to 2,2 (#12) | 1 MF spent | Units  #9  #12", LastEvent());
		Assert.True(scene.Click("Pass other Player"));
		scene.Type("InspectPlayerCountersNew 3 2");
		scene.Type("InspectCountersDefender");
		// After the search, the inspector lists the Russian squad without concealment.
		Assert.Contains("Russian Squad 1 4-4-7, setup", Inspected(2));
	}

	[Fact]
	public void AStackEnteringTheLocationOfAnEnemyDummyRevealsItAndTheDummyLeavesPlay() {
		// a Russian dummy in hex 2 3, on the road north of the Germans
		Copy(6, 13);
		// The xsi:type attribute names the counter's class when the file is read, so the copied
		// leader is read as a Dummy.
		Counter(13).Attribute(XName.Get("type", "http://www.w3.org/2001/XMLSchema-instance")).Value = "Dummy";
		Set(13, "locationID", "17");
		Set(13, "isConcealed", "true");
		Play("Movement");
		Assert.Contains("concealed scenarioDefender", Line("Hex 2 3"));
		scene.Type("SelectPlayerCountersNew 2 4");
		scene.Type("SelectHex 2 3");
		// Entering hex 2 3 reveals the concealed dummy, which leaves play, so the hex line no
		// longer shows a Russian counter.
		ClickAndPass("Move");
		Assert.Contains("Event: Enemy Dummy stack removed Russian | Enemy entered location", scene.Show());
		Assert.DoesNotContain("scenarioDefender", Line("Hex 2 3"));
	}

	[Fact]
	public void MopUpKillsTheBrokenEnemyAndTakesTheBuildingLeavingTheMopperTI() {
		foreach (int id in new int[] { 9, 10, 11, 12 }) {
			Set(id, "locationID", "38");
		}
		Set(2, "locationID", "13");
		Set(3, "locationID", "13");
		Set(2, "isBroken", "true");
		Play("Prep Fire");
		// Selecting the leader and then the squad selects both, and a leader can't mop up.
		scene.Type("SelectCounter 12");
		scene.Type("SelectCounter 9");
		Assert.Equal("Only MMC can mop up", scene.Hover("Mop Up Building"));
		// A second SelectCounter of the same id deselects it, leaving squad 9 alone.
		scene.Type("SelectCounter 12");
		Assert.Equal("Mop Up building, becomes TI", scene.Hover("Mop Up Building"));
		Assert.True(scene.Click("Mop Up Building"));
		Assert.Contains("log: Removed broken enemy Unit # 2", Log());
		Assert.Equal("Event: Mop Up building German | Building # 113 under control", LastEvent());
		Assert.Equal("This building has already been mopped up", scene.Hover("Mop Up Building"));
		scene.Type("InspectPlayerCountersNew 3 2");
		Assert.Contains("German Squad 1 4-6-7 TI, setup", Inspected(9));
		Assert.Contains("Hex 3 2: open, woodenbuilding_0 scale 0.5, level 1, stairwell, objective controlled by scenarioAttacker, objective level 1 controlled by scenarioAttacker, SetupArea 0, Squad 9", scene.Show());
	}

	[Fact]
	public void ADemolitionChargeThrownInDefensiveFirstFireThenAttacksTheThrowersLocation() {
		// Russian squad 2 holds a demolition charge in the house's ground level
		foreach (int id in new int[] { 2, 3 }) {
			Set(id, "locationID", "13");
		}
		// The copied DC is given to the Russians and put in the hands of squad 2 on location 13.
		Copy(11, 13);
		Set(13, "owner", Scenario.SCENARIO_DEFENDER);
		Set(13, "nationality", "Russian");
		Set(13, "locationID", "13");
		Set(13, "isPossessedByInfantryID", "2");
		Play("Movement");
		scene.Type("SelectPlayerCountersNew 2 4");
		scene.Type("SelectHex 2 3");
		Assert.True(scene.Click("Move"));
		scene.Frames(1);
		// The move's event hands the turn to the Russians; Tab puts them at the screen to throw.
		scene.Key(KeyCode.Tab);
		scene.Type("SelectCounter 13");
		scene.Type("SelectHex 2 3");
		// the dice roll 2, 1: no dud
		UnityEngine.Random.seed = 1;
		Assert.True(scene.Click("Throw Demolition Charge"));
		// The charge attacks location 13, where it was thrown from, with DRM +3 for a thrown DC
		// and +2 TEM, +5 in all.
		Assert.Contains("| Loc #13: 30 FP, column 30, DRM Thrown DC +3, TEM +2 = +5 |", scene.Show());
	}

	[Fact]
	public void ASquadDropsItsLMGAndRecoversIt() {
		Play("Movement");
		// the Russians' squad and HMG are not the German's to drop, nor is a weapon alone
		scene.Type("SelectCounter 2");
		scene.Type("SelectCounter 3");
		Assert.Equal("Select one unit and a SW it possesses", scene.Hover("Drop Support Weapon"));
		scene.Type("DeselectAll");
		// A weapon alone is refused: dropping needs the weapon and the unit holding it.
		scene.Type("SelectCounter 10");
		Assert.Equal("Select a SW and the unit possessing it", scene.Hover("Drop Support Weapon"));
		// This deselects the LMG again, and squad 9 alone is refused too.
		scene.Type("SelectCounter 10");
		scene.Type("SelectCounter 9");
		Assert.Equal("Select a SW and the unit possessing it", scene.Hover("Drop Support Weapon"));
		scene.Type("SelectCounter 10");
		Assert.Equal("Drop SW", scene.Hover("Drop Support Weapon"));
		Assert.True(scene.Click("Drop Support Weapon"));
		Assert.Contains("log: SW dropped, is no longer in possession", Log());
		scene.Type("InspectPlayerCountersNew 2 4");
		Assert.Contains("German LightMachineGun 3-8 ROF 1, setup", Inspected(10));
		Assert.Equal("Recover with dr < 6 with DRM 0, MF 1 in Movement Phase", scene.Hover("Recover Support Weapon"));
		// the die rolls 2
		UnityEngine.Random.seed = 1;
		// A roll of 2 is below 6, so the recovery succeeds; it then costs 1 MF as a second event.
		Assert.True(scene.Click("Recover Support Weapon"));
		Assert.Equal("Event: Recover SW German | Squad #9  dr 2 +0 DRM =  2 | Successfully recovered SW # 10", LastEvent());
		scene.Frames(1);
		Assert.Contains("Event (red): Recover SW (MF spent) German", LastEvent());
		Assert.True(scene.Click("Pass other Player"));
		Assert.Contains("German LightMachineGun 3-8 ROF 1 held by counter 9", Inspected(10));
		Assert.Contains("MF 3 left", Inspected(9));
		Assert.Equal("Only unpossessed SW can be recovered", scene.Hover("Recover Support Weapon"));
	}

	[Fact]
	public void InTheRallyPhaseASquadRepairsItsLMGAndTransfersItToTheOtherSquad() {
		// Squad 7 moves to location 22 so that two squads stand together for the transfer.
		Set(7, "locationID", "22");
		Set(8, "locationID", "22");
		Set(10, "isMalfunctioned", "true");
		Play("Rally");
		scene.Type("SelectCounter 9");
		scene.Type("SelectCounter 10");
		scene.Type("InspectPlayerCountersNew 2 4");
		Assert.Contains("German LightMachineGun 3-8 ROF 1 held by counter 9 malfunctioned", Inspected(10));
		Assert.Equal("Repair SW with dr <= Repair Number", scene.Hover("Repair Support Weapon"));
		// the die rolls 1, the LMG's repair number
		UnityEngine.Random.seed = 14;
		Assert.True(scene.Click("Repair Support Weapon"));
		Assert.Contains("log: Support Weapon # 10 repaired successfully", Log());
		// The repaired LMG is no longer malfunctioned, so Repair has nothing left to act on.
		Assert.Equal("Select a malfunctioned SW to repair", scene.Hover("Repair Support Weapon"));
		Assert.Equal("Select exactly two infantry units and one SW", scene.Hover("Transfer Support Weapon"));
		// With squads 9 and 7 and LMG 10 selected there are exactly two infantry units and one
		// weapon.
		scene.Type("SelectCounter 7");
		Assert.Equal("Transfer SW between the units", scene.Hover("Transfer Support Weapon"));
		Assert.True(scene.Click("Transfer Support Weapon"));
		Assert.Contains("log: SW has been transfered", Log());
		scene.Type("InspectPlayerCountersNew 2 4");
		Assert.Contains("German LightMachineGun 3-8 ROF 1 held by counter 7, setup", Inspected(10));
	}

	[Fact]
	public void InThePrepFirePhaseASquadDisassemblesAGermanMMGAndReassemblesIt() {
		// The Russian MMG is made German and put in the hands of squad 9 in hex 2 4.
		Set(5, "nationality", "German");
		Set(5, "owner", Scenario.SCENARIO_ATTACKER);
		Set(5, "locationID", "22");
		Set(5, "isPossessedByInfantryID", "9");
		Play("Prep Fire");
		scene.Type("SelectCounter 9");
		scene.Type("SelectCounter 10");
		Assert.Equal("Only an MMG or HMG can be dismantled", scene.Hover("Disassemble Support Weapon"));
		// Deselecting the LMG and adding MMG 5 turns Disassemble on, while Reassemble is still
		// refused.
		scene.Type("SelectCounter 10");
		scene.Type("SelectCounter 5");
		Assert.Equal("This SW is not dismantled", scene.Hover("Reassemble Support Weapon"));
		Assert.True(scene.Click("Disassemble Support Weapon"));
		scene.Type("InspectPlayerCountersNew 2 4");
		Assert.Contains("held by counter 9 dismantled", Inspected(5));
		Assert.Equal("Reassemble Support Weapon", scene.Hover("Reassemble Support Weapon"));
		Assert.True(scene.Click("Reassemble Support Weapon"));
		scene.Type("InspectPlayerCountersNew 2 4");
		Assert.Contains("German MediumMachineGun 4-10 ROF 2 held by counter 9, setup", Inspected(5));
	}

	[Fact]
	public void ABrokenHalfSquadOverItsPortageAbandonsSupportWeaponsThroughItsEvent() {
		// a saved rout phase in which half squad 4, broken and carrying the MMG and the HMG, routed
		Set(4, "isBroken", "true");
		Set(3, "isPossessedByInfantryID", "4");
		// The phase is stored as running, and a blocking abandon event for half squad 4 is queued
		// in the form the file stores events in.
		scenario.Root.Element("phaseStep").Value = Scenario.PHASE_STEP_DURING;
		XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
		scenario.Root.Element("eventQueue").Add(new XElement("WW2TEvent", new XAttribute(xsi + "type", "WW2TAbandonSWEvent"),
			new XElement("isBlocking", "true"), new XElement("previousActor", Scenario.SCENARIO_DEFENDER), new XElement("hasBeenDisplayed", "false"), new XElement("infantryID", "4")));
		Play("Rout");
		scene.Frames(1);
		scene.Key(KeyCode.Tab);
		Assert.Equal("Event (red): Abandon Support Weapon Russian | Infantry # 4 in Loc #4 carries too many PP | The abandoned SW must cover all PP above the unit's portage limit", LastEvent());
		// 9 PP, 7 over the half squad's 2: the HMG's 5 are not enough
		scene.Type("SelectCounter 3");
		Assert.Equal("The abandoned SW must cover all PP above the unit's portage limit", scene.Hover("Abandon Support Weapon"));
		// With the MMG added to the HMG both weapons are selected, and together they cover the
		// excess.
		scene.Type("SelectCounter 5");
		Assert.Equal("Abandon SW", scene.Hover("Abandon Support Weapon"));
		Assert.True(scene.Click("Abandon Support Weapon"));
		Assert.Equal("Event: SW(s) abandoned in Loc#4 Russian | # 3  # 5", LastEvent());
		scene.Frames(1);
		// Once the abandon event is answered, the Rout tools show, all off while nothing is
		// selected.
		Assert.Contains("Panel ToolBar: [Rout] (off) | [Crawl] (off) | [Break] (off)", scene.Show());
		scene.Type("InspectPlayerCountersNew 4 0");
		scene.Type("InspectCountersDefender");
		// Both abandoned weapons are left in the half squad's location, held by no counter.
		Assert.Contains("Russian MediumMachineGun 4-10 ROF 2, setup", Inspected(5));
		Assert.Contains("Russian HeavyMachineGun 6-12 ROF 2, setup", Inspected(3));
	}
}
