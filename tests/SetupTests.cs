/*
 * Drives hotseat matches through the setup phase by typing commands, clicking buttons and reading
 * the text that scene.Show() renders, one line per panel or hex. Play creates a match file m.xml
 * from a scenario and starts it, and PlayToRussianSetup then ends both inspections so that the
 * Russians act. From there the tests set up units, conceal them, create dummies, place snipers and
 * reach the rally phase. As switches the screen to the named side before most steps, because the
 * screen shows what that side may see. The sniper rule answers from worker threads, so Settle and
 * WaitFor run frames and sleep between steps, and some tests first edit scenario or map XML in the
 * test's own data copy.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The setup phase of hotseat matches of the shipped scenario village-house.xml: the Russians set up
/// first in setup area 0 (locations 13 and 38 of the house in hex 3 2 and the orchard 14, 2
/// concealment points), squad 2 with HMG 3 in 13, half squad 4 with MMG 5 and leader 6 in 38; the
/// Germans in area 1 (row 4, locations 20 to 24, 1 point), squad 7 with flamethrower 8 in 23, squad
/// 9 with LMG 10 and DC 11 and leader 12 in 22. The snipers are 13 (German) and 14 (Russian).
/// </summary>
public class SetupTests : GameTest {
	private string Line(string start) {
		// Returns the first screen line with this prefix, or null when there is none.
		return scene.Show().Split('\n').FirstOrDefault(l => l.StartsWith(start));
	}

	private void As(string nationality) {
		// Tab is pressed only when the info bar names another player, and one press is expected to
		// bring up the named side.
		if (!Line("Panel InfoBar").Contains("| Player " + nationality + " |")) {
			scene.Key(KeyCode.Tab);
		}
	}

	/// <summary>
	/// Runs frames until the screen or the log shows the text: the sniper rule tests and acts on
	/// a worker thread.
	/// </summary>
	private void WaitFor(string text) {
		// At most 2000 rounds of one frame and 5 ms. If the text never shows up, the method
		// returns without failing, and the caller's own assertion decides.
		for (int i = 0; i < 2000; i++) {
			Log();
			// The screen is searched for a substring, but the log list only matches a whole line,
			// so log texts must be given in full, as in "log: Sniper placed".
			if (scene.Show().Contains(text) || log.Contains(text)) {
				return;
			}
			scene.Frames(1);
			Thread.Sleep(5);
		}
	}

	/// <summary>
	/// Plays the match of the scenario file from its stored phase, the Germans hosting.
	/// </summary>
	private void Play(string scenario) {
		scene.Type("OpenScenarioPlayer");
		scene.Type("PlayHotseat");
		// The match is created with the Germans as host, and the match file is then played from
		// the phase stored in the scenario.
		scene.Type("CreateMatch m.xml " + scenario + " scenarioAttacker");
		scene.Type("Play m.xml false");
		scene.Frames(1);
	}

	/// <summary>
	/// Plays the shipped scenario up to the Russians' setup: both sides end their inspection.
	/// </summary>
	private void PlayToRussianSetup() {
		// The Russians end their inspection first; the German can only end his after that.
		Play("village-house.xml");
		As("Russian");
		scene.Click("End Inspection");
		As("German");
		scene.Click("End Inspection");
		As("Russian");
	}

	private void Commit(string nationality) {
		As(nationality);
		Assert.True(scene.Click("Commit Setup"));
	}

	/// <summary>
	/// Runs frames for a while, so that the worker threads of the sniper rule's earlier tests have
	/// shown their answers: two tests in flight may show their answers in either order.
	/// </summary>
	private void Settle() {
		for (int i = 0; i < 20; i++) {
			scene.Frames(1);
			Thread.Sleep(5);
		}
	}

	private void PlaceSniper(string nationality, int id, string hex) {
		As(nationality);
		// Settling before and after selecting the sniper lets the earlier selection's answer
		// arrive first, so a late answer cannot disable the Place Sniper button again.
		Settle();
		scene.Type("SelectCounter " + id);
		Settle();
		scene.Type("SelectHex " + hex);
		// Waits for the button to be shown enabled, after the worker thread has judged the hex.
		WaitFor("[Place Sniper] |");
		Assert.True(scene.Click("Place Sniper"));
		WaitFor("log: Sniper placed");
		Assert.Contains("log: Sniper placed", log);
		// Clearing the shared log is needed so that the next PlaceSniper does not find this
		// placement's line and go on too early.
		log.Clear();
		Settle();
		Assert.True(scene.Click("Commit Sniper"));
	}

	/// <summary>
	/// The concealment points the hex inspector shows for the setup area it shows.
	/// </summary>
	private string ConcealmentPoints() {
		string inspector = Line("Panel Inspector Hex");
		// The text after the marker, which is 19 characters long, is cut at the next space; for
		// "concealment points 2 ..." this returns "2".
		return inspector.Substring(inspector.IndexOf("concealment points ") + 19).Split(' ')[0];
	}

	/// <summary>
	/// Shows the Russians' setup area with its concealment points in the hex inspector.
	/// </summary>
	private void ShowRussianSetupArea() {
		scene.Type("InspectHex 3 2");
		// The inspector shows the concealment points only while a setup area is shown, so tests
		// call this before reading them.
		scene.Click("Show Setup Area 0");
	}

	[Fact]
	public void SetupUnitMovesTheSelectedUnitWithItsWeaponIntoALocationOfItsSetupAreaOnly() {
		PlayToRussianSetup();
		Assert.Equal("Select the counters to set up", scene.Hover("Setup Unit"));
		scene.Type("SelectCounter 2");
		Assert.Equal("Select one location to set up in", scene.Hover("Setup Unit"));
		// Hex 2 2 is in no setup area, hex 2 4 is in the German area 1, and hex 4 2, the orchard,
		// is in the Russian area 0.
		scene.Type("SelectHex 2 2");
		Assert.Equal("Select a location inside a setup area", scene.Hover("Setup Unit"));
		// Typing the command while the button is refused logs the tooltip's reason as an error and
		// moves nothing.
		scene.Type("SetupUnit");
		Assert.Contains("log (error): Select a location inside a setup area", Log());
		scene.Type("SelectHex 2 4");
		Assert.Equal("Select a location in the setup area of these units", scene.Hover("Setup Unit"));
		scene.Type("SelectHex 4 2");
		Assert.Equal("Setup Unit in designated Location", scene.Hover("Setup Unit"));
		Assert.True(scene.Click("Setup Unit"));
		Assert.Contains("log: Units changed Setup location", Log());
		// The HMG that squad 2 holds moves with it.
		Assert.Equal("Hex 4 2: orchard, selected, Squad 2 scenarioDefender, HeavyMachineGun 3 scenarioDefender", Line("Hex 4 2"));
		Assert.DoesNotContain("Squad 2", Line("Hex 3 2"));
	}

	[Fact]
	public void ShowSetupAreaMarksTheAreaAndKeepsItSelected() {
		PlayToRussianSetup();
		scene.Type("SelectCounter 2");
		scene.Type("SelectHex 4 2");
		scene.Type("InspectHex 4 2");
		scene.Click("Show Setup Area 0");
		Assert.Contains("setup area 0", Line("Hex 4 2"));
		Assert.Equal("Setup Unit in designated Location", scene.Hover("Setup Unit"));
	}

	[Fact]
	public void SetupAssignSupportWeaponGivesTheWeaponToTheOneSelectedInfantryOfItsArea() {
		PlayToRussianSetup();
		// The leader alone is refused. Adding squad 2 and MMG 5 makes two infantry units, so a
		// second SelectCounter 2 drops the squad again and leaves leader 6 with the MMG.
		scene.Type("SelectCounter 6");
		Assert.Equal("Select one infantry unit and the SW to assign to it", scene.Hover("Setup Assign Support Weapon"));
		scene.Type("SelectCounter 2");
		scene.Type("SelectCounter 5");
		Assert.Equal("Select only one infantry unit to assign SW to", scene.Hover("Setup Assign Support Weapon"));
		scene.Type("SelectCounter 2");
		Assert.True(scene.Click("Setup Assign Support Weapon"));
		Assert.Contains("log: SWs assigned", Log());
		scene.Type("InspectPlayerCountersNew 3 2");
		scene.Click("Inspect Defender");
		Assert.Contains("Russian MediumMachineGun 4-10 ROF 2 held by counter 6", Line("Panel Inspector Counters"));
		// the leader takes the MMG along when it sets up
		scene.Type("DeselectAll");
		scene.Type("SelectCounter 6");
		scene.Type("SelectHex 4 2");
		scene.Click("Setup Unit");
		Assert.Equal("Hex 4 2: orchard, selected, Leader 6 scenarioDefender, MediumMachineGun 5 scenarioDefender", Line("Hex 4 2"));
	}

	[Fact]
	public void SetupUnitIsRefusedWhenItWouldOverstackTheLocation() {
		// three more Russian squads in the orchard, given setup area 0 in the scenario editor
		scene.Click("Edit Scenario");
		scene.Click("Select Scenario");
		scene.Click("village-house.xml");
		// The new squads get ids 13 to 15 in the orchard, location 14, and each is added to the
		// selection so that setup area 0 can be assigned to all three.
		foreach (int id in new int[] { 13, 14, 15 }) {
			scene.Type("AddSquad Russian scenarioDefender 1 4-4-7 14");
			scene.Type("SelectCounter " + id);
		}
		scene.Type("SelectSetupArea 0");
		scene.Type("AssignSetupCondition 0 0");
		scene.Click("Save Scenario");
		scene.Click("Exit Scenario Editor");
		PlayToRussianSetup();
		// The half squad would join the three added squads in the orchard.
		scene.Type("SelectCounter 4");
		scene.Type("SelectHex 4 2");
		Assert.Equal("This location would be overstacked", scene.Hover("Setup Unit"));
		scene.Type("SetupUnit");
		Assert.Contains("log (error): This location would be overstacked", Log());
		Assert.DoesNotContain("HalfSquad 4", Line("Hex 4 2"));
	}

	[Fact]
	public void ConcealUnitSpendsAPointPerLocationInConcealmentTerrainAndUnconcealingTheLastEarnsItBack() {
		PlayToRussianSetup();
		ShowRussianSetupArea();
		// Both house locations, 13 and 38, hold units, so concealing them all costs one point
		// each: 2 becomes 0.
		Assert.Equal("2", ConcealmentPoints());
		Assert.Equal("Select the units to conceal", scene.Hover("(Un-)Conceal Unit"));
		scene.Type("SelectPlayerCountersNew 3 2");
		Assert.Equal("(Un-)Conceal selected Unit(s) for 1 Concealment Point per Location", scene.Hover("(Un-)Conceal Unit"));
		Assert.True(scene.Click("(Un-)Conceal Unit"));
		Assert.Equal("0", ConcealmentPoints());
		scene.Type("InspectPlayerCountersNew 3 2");
		scene.Click("Inspect Defender");
		string stack = Line("Panel Inspector Counters");
		Assert.Contains("Russian Squad 1 4-4-7 concealed", stack);
		Assert.Contains("Russian HalfSquad 1 2-2-7 concealed", stack);
		Assert.Contains("Russian Leader 8-0 concealed", stack);
		// the half squad stays concealed beside the leader: no point back, and none to pay again
		scene.Key(KeyCode.Escape);
		// SelectCounter toggles, so the stack's selection gives way to the leader alone.
		// Unconcealing him returns no point, because half squad 4 is still concealed in location
		// 38.
		scene.Type("SelectCounter 6");
		scene.Click("(Un-)Conceal Unit");
		Assert.Equal("0", ConcealmentPoints());
		// Concealing the leader again costs nothing, because his location already holds a
		// concealed unit.
		Assert.True(scene.Click("(Un-)Conceal Unit"));
		Assert.Equal("0", ConcealmentPoints());
		// Leader 6 is dropped and squad 2 selected. Unconcealing the last concealed unit in
		// location 13 earns its point back, so 0 becomes 1.
		scene.Type("SelectCounter 6");
		scene.Type("SelectCounter 2");
		scene.Click("(Un-)Conceal Unit");
		Assert.Equal("1", ConcealmentPoints());
		scene.Type("InspectPlayerCountersNew 3 2");
		Assert.DoesNotContain("Squad 1 4-4-7 concealed", Line("Panel Inspector Counters"));
		// The orchard is no concealment terrain, so once squad 2 has set up there, it cannot be
		// concealed.
		scene.Type("SelectHex 4 2");
		scene.Click("Setup Unit");
		Assert.Equal("Units can only be concealed in concealment terrain", scene.Hover("(Un-)Conceal Unit"));
		// the other side does not see the units set up hidden
		As("German");
		// During setup the other side sees no unit in the house at all.
		Assert.DoesNotContain("Squad", Line("Hex 3 2"));
	}

	[Fact]
	public void SetupUnitEarnsAConcealmentPointOnlyWhenAConcealedUnitJoinsConcealedOnes() {
		PlayToRussianSetup();
		ShowRussianSetupArea();
		scene.Type("SelectPlayerCountersNew 3 2");
		scene.Click("(Un-)Conceal Unit");
		Assert.Equal("0", ConcealmentPoints());
		// the concealed half squad leaves the concealed leader to join the concealed squad: the
		// point it costs and the point it earns cancel
		scene.Key(KeyCode.Escape);
		// Half squad 4 moves from location 38, which the concealed leader keeps, to location 13,
		// where the concealed squad already is.
		scene.Type("SelectCounter 4");
		scene.Type("SelectLocation 13");
		Assert.Equal("Setup Unit in designated Location", scene.Hover("Setup Unit"));
		Assert.True(scene.Click("Setup Unit"));
		Assert.Equal("0", ConcealmentPoints());
		// the leader, unconcealed, earns nothing joining them
		scene.Key(KeyCode.Escape);
		scene.Type("SelectCounter 6");
		// With the leader unconcealed, location 38 has no concealed unit left, and its point
		// returns: 0 becomes 1.
		scene.Click("(Un-)Conceal Unit");
		Assert.Equal("1", ConcealmentPoints());
		scene.Type("SelectLocation 13");
		Assert.True(scene.Click("Setup Unit"));
		Assert.Equal("1", ConcealmentPoints());
	}

	[Fact]
	public void CreateDummyUnitSpendsAConcealmentPointAndRemoveDummyUnitEarnsItBack() {
		PlayToRussianSetup();
		ShowRussianSetupArea();
		Assert.Equal("Select one location for the dummy", scene.Hover("Create Dummy Unit"));
		scene.Type("SelectHex 2 2");
		Assert.Equal("Select a location inside a setup area for the dummy", scene.Hover("Create Dummy Unit"));
		scene.Type("SelectLocation 38");
		Assert.Equal("Create Dummy Unit for 1 Concealment Point", scene.Hover("Create Dummy Unit"));
		// Each dummy costs one of the area's two points, and the dummies get ids 15 and 16 in
		// location 38.
		Assert.True(scene.Click("Create Dummy Unit"));
		Assert.True(scene.Click("Create Dummy Unit"));
		Assert.Equal("Not enough concealment points left in this setup area", scene.Hover("Create Dummy Unit"));
		Assert.Contains("Dummy 15 scenarioDefender level 1, Dummy 16 scenarioDefender level 1", Line("Hex 3 2"));
		Assert.Equal("0", ConcealmentPoints());
		scene.Type("InspectPlayerCountersNew 3 2");
		scene.Click("Inspect Defender");
		Assert.Contains("Russian Dummy concealed, setup turn 0 phase 0 area 0", Line("Panel Inspector Counters"));
		// A leader among the selected counters refuses the removal; a second SelectCounter 6 drops
		// him.
		scene.Type("SelectCounter 15");
		scene.Type("SelectCounter 6");
		Assert.Equal("Select only dummy units", scene.Hover("Remove Dummy Unit"));
		scene.Type("SelectCounter 6");
		Assert.Equal("Remove selected Dummy Unit(s) to regain 1 Concealment Point each", scene.Hover("Remove Dummy Unit"));
		Assert.True(scene.Click("Remove Dummy Unit"));
		Assert.DoesNotContain("Dummy 15", Line("Hex 3 2"));
		Assert.Equal("1", ConcealmentPoints());
	}

	[Fact]
	public void TheOtherSideSeesNoHiddenUnitNorItsWeaponAndConcealedUnitsOnlyAsConcealed() {
		PlayToRussianSetup();
		scene.Type("SelectCounter 2");
		scene.Type("SelectHex 4 2");
		scene.Click("Setup Unit");
		// The dummy is made in the orchard, where squad 2 has just set up, and gets id 15.
		scene.Click("Create Dummy Unit");
		As("German");
		// Before the Russian commit, the German sees nothing in the orchard, and the inspector
		// holds no counters there.
		Assert.Equal("Hex 4 2: orchard", Line("Hex 4 2"));
		scene.Type("InspectPlayerCountersNew 4 2");
		scene.Click("Inspect Defender");
		Assert.EndsWith("| No counters of this side", Line("Panel Inspector Counters"));
		Commit("Russian");
		As("German");
		// After the commit, squad 2 and the dummy both show only as concealed, and the HMG is not
		// shown.
		Assert.Equal("Hex 4 2: orchard, concealed scenarioDefender, concealed scenarioDefender", Line("Hex 4 2"));
		scene.Type("InspectPlayerCountersNew 4 2");
		Assert.EndsWith("| Location 14 | [concealed scenarioDefender] | [concealed scenarioDefender]", Line("Panel Inspector Counters"));
		As("Russian");
		Assert.Contains("Squad 2 scenarioDefender, HeavyMachineGun 3 scenarioDefender, Dummy 15 scenarioDefender", Line("Hex 4 2"));
	}

	[Fact]
	public void ControlThatADummyTakesIsSavedAsDummyControl() {
		PlayToRussianSetup();
		scene.Type("SelectHex 4 2");
		scene.Click("Create Dummy Unit");
		scene.Type("SaveMatch");
		scene.Type("ExitPlay");
		// a German leader put beside the dummy in the editor and removed leaves its location to it
		scene.Click("Edit Scenario");
		scene.Click("Select Scenario");
		scene.Click("save-m.xml");
		scene.Type("AddLeader German scenarioAttacker 9 -1 14");
		scene.Type("RemoveCounterByID 16");
		scene.Type("SaveScenarioAs dummy.xml");
		XElement control = XDocument.Load(Path.Combine(data, "scenarios", "dummy.xml")).Root.Element("locationControl").Elements().First(c => (string)c.Element("loc") == "14");
		// Location 14 is then saved as held by the defender, with byDummyUnit true.
		Assert.Equal("scenarioDefender true", (string)control.Element("side") + " " + (string)control.Element("byDummyUnit"));
	}

	[Fact]
	public void EachSideInspectsTheOtherSidesOrderOfBattleThenCommitsItsSetupInTurn() {
		Play("village-house.xml");
		As("German");
		// The Russians inspect first, so the German's command is refused while they act.
		scene.Type("EndInspection");
		Assert.Contains("log (error): Wait, the other player is acting", Log());
		As("Russian");
		scene.Type("InspectPlayerCountersNew 2 4");
		// While inspecting, the Russian sees the German squad in hex 2 4 with its type and values.
		Assert.Contains("[Counter 9] | German Squad 1 4-6-7", Line("Panel Inspector Counters"));
		Assert.Equal("End Inspection", scene.Hover("End Inspection"));
		Assert.True(scene.Click("End Inspection"));
		Assert.Contains("Event (red): Inspect Scenario OB by German | End Inspection to continue", scene.Show());
		As("German");
		Assert.True(scene.Click("End Inspection"));
		As("Russian");
		Assert.Contains("Event (red): Set up Units by Russian | Commit Setup to continue", scene.Show());
		Assert.Equal("Commit setup", scene.Hover("Commit Setup"));
		Commit("Russian");
		As("German");
		// Each commit hands the setup event to the other side, and the German commit leads on to
		// sniper placement.
		Assert.Contains("Event: Setup committed by Russian | \nEvent (red): Set up Units by German | Commit Setup to continue", scene.Show());
		Commit("German");
		Assert.Contains("Event (red): Place Sniper by Russian | Commit to continue", scene.Show());
	}

	[Fact]
	public void EachSidePlacesItsSniperOnAValidHexAndCommitsIt() {
		PlayToRussianSetup();
		Commit("Russian");
		Commit("German");
		As("Russian");
		// Committing is refused until the sniper has been placed.
		Assert.Equal("Place your sniper before committing the setup", scene.Hover("Commit Sniper"));
		scene.Type("SelectCounter 14");
		// Selecting the sniper lets the worker thread mark the hexes it may go to, among them hex
		// 4 4.
		WaitFor("Hex 4 4: open, target");
		// the Russian sniper goes near the German units, not into their hexes
		scene.Type("SelectHex 2 4");
		scene.Type("PlaceSniper");
		WaitFor("log (error): Select one valid hex for the sniper");
		Assert.Contains("log (error): Select one valid hex for the sniper", log);
		// The sniper is deselected here, so that the SelectCounter inside PlaceSniper selects it
		// again instead of dropping it.
		scene.Type("SelectCounter 14");
		PlaceSniper("Russian", 14, "4 4");
		Assert.Contains("Event (red): Place Sniper by German | Commit to continue", scene.Show());
		PlaceSniper("German", 13, "2 2");
		Assert.Equal("Hex 4 4: open, Sniper 14 scenarioDefender", Line("Hex 4 4"));
		Assert.Equal("Hex 2 2: open, dirtroad_0, selected, Sniper 13 scenarioAttacker", Line("Hex 2 2"));
		// both sides may now end the setup phase
		Assert.Equal("End Phase", scene.Hover("End Phase"));
	}

	[Fact]
	public void ASideWithoutASniperCommitsItsSniperPlacementAtOnce() {
		// with a SAN of 1 the Germans get no sniper, and the Russian one is counter 13
		XDocument scenario = XDocument.Load(Path.Combine(data, "scenarios", "village-house.xml"));
		scenario.Root.Element("sanAttacker").Value = "1";
		scenario.Save(Path.Combine(data, "scenarios", "village-house.xml"));
		PlayToRussianSetup();
		Commit("Russian");
		Commit("German");
		// The Russian sniper is counter 13 here, because the Germans have none.
		PlaceSniper("Russian", 13, "4 4");
		As("German");
		Settle();
		// The German can commit at once, without placing anything.
		Assert.True(scene.Click("Commit Sniper"));
		Assert.Equal("End Phase", scene.Hover("End Phase"));
	}

	[Fact]
	public void TheEndOfSetupHidesTheSetupAreasAndGivesEachSideTheHexesOfItsUnits() {
		PlayToRussianSetup();
		Commit("Russian");
		As("German");
		// German leader 12 sets up in location 21 of hex 1 4, inside setup area 1.
		scene.Type("SelectCounter 12");
		scene.Type("SelectHex 1 4");
		scene.Click("Setup Unit");
		scene.Type("InspectHex 1 4");
		Assert.Contains("| [Location 21] | open level 0 | Setup Area 1 |", Line("Panel Inspector Hex"));
		Commit("German");
		PlaceSniper("Russian", 14, "4 4");
		PlaceSniper("German", 13, "2 2");
		As("German");
		scene.Click("End Phase");
		As("Russian");
		scene.Click("End Phase");
		Assert.Contains("log: Rally Phase started", Log());
		// Once the rally phase starts, no setup area is shown, and location 21 is controlled by
		// the side that owns the leader.
		Assert.DoesNotContain("SetupArea", scene.Show());
		scene.Type("InspectHex 1 4");
		Assert.Contains("| [Location 21] | open level 0 controlled by scenarioAttacker |", Line("Panel Inspector Hex"));
		// the map still marks a setup area on demand
		scene.Click("Show Setup Area 1");
		Assert.Equal("Hex 0 4: open, setup area 1", Line("Hex 0 4"));
		scene.Click("Show Setup Area 1");
		Assert.Equal("Hex 0 4: open", Line("Hex 0 4"));
	}

	[Fact]
	public void InTheRallyPhaseUnitsOfALaterSetupConditionSetUpFromOffboard() {
		// hex 4 4 lies off board, where squad 7 and its flamethrower wait to enter in turn 1
		XDocument map = XDocument.Load(Path.Combine(data, "maps", "village.map"));
		// Hex 4 4 is turned into offboard terrain in the test's copy of the map.
		map.Root.Elements("hex").First(h => (string)h.Attribute("x") == "4" && (string)h.Attribute("y") == "4").SetAttributeValue("terrain", "offboard");
		map.Save(Path.Combine(data, "maps", "village.map"));
		XDocument scenario = XDocument.Load(Path.Combine(data, "scenarios", "village-house.xml"));
		foreach (XElement counter in scenario.Root.Element("counters").Elements("Counter").Where(c => (int)c.Element("id") == 7 || (int)c.Element("id") == 8)) {
			// Squad 7 and its flamethrower are moved to location 24 and given setup condition turn
			// 1, phase 1.
			counter.Element("locationID").Value = "24";
			counter.Element("setupCondition").Element("turn").Value = "1";
			counter.Element("setupCondition").Element("phase").Value = "1";
		}
		// The saved scenario starts in the rally phase with the attacker acting.
		scenario.Root.Element("phaseName").Value = "Rally";
		scenario.Root.Element("actor").Value = "scenarioAttacker";
		scenario.Save(Path.Combine(data, "scenarios", "later.xml"));
		Play("later.xml");
		As("German");
		scene.Type("SelectCounter 9");
		scene.Type("SelectHex 3 4");
		// Squad 9 is on the board already, so it is refused.
		Assert.Equal("Units already on the board cannot be set up after the setup phase", scene.Hover("Setup Unit"));
		// SelectCounter 9 again drops squad 9, leaving squad 7, which sets up in hex 3 4 together
		// with its flamethrower.
		scene.Type("SelectCounter 9");
		scene.Type("SelectCounter 7");
		Assert.True(scene.Click("Setup Unit"));
		Assert.Equal("Hex 3 4: open, selected, Squad 7 scenarioAttacker, Flamethrower 8 scenarioAttacker", Line("Hex 3 4"));
	}

	[Fact]
	public void AnMGKeepingItsRateOfFireInTheHouseGetsACoveredArcTurnedAndCommitted() {
		PlayToRussianSetup();
		Commit("Russian");
		Commit("German");
		PlaceSniper("Russian", 14, "4 4");
		PlaceSniper("German", 13, "2 2");
		// the end of setup, the Germans' half turn and the Russians' rally
		foreach (string side in new string[] { "German", "Russian", "German", "Russian", "German", "German", "Russian", "German", "German", "Russian", "German", "German", "Russian", "German", "Russian" }) {
			As(side);
			scene.Click("End Phase");
		}
		As("Russian");
		scene.Type("SelectCounter 4");
		scene.Type("SelectCounter 5");
		scene.Type("SelectHex 3 4");
		// The first die of 1 lets the MMG keep its rate of fire in the house, and that asks for
		// its covered arc.
		UnityEngine.Random.seed = FireTests.SeedFor(1, 2);
		Assert.True(scene.Click("Prep Fire"));
		Assert.Contains("Event (red): Set Covered Arc Russian | Support Weapon # 5 in Loc #38 | So it covers the target Locations(s)  #23", scene.Show());
		// Escape closes the screen panel, so the covered arc buttons can be used; turning needs
		// the SW selected again.
		scene.Key(KeyCode.Escape);
		Assert.Equal("Select the SW whose CA is to be turned", scene.Hover("Turn CA ->"));
		scene.Type("SelectCounter 5");
		Assert.Equal("Turn CA", scene.Hover("Turn CA ->"));
		// One turn with the -> button moves the arc away from the target, and the inspector marks
		// it not valid, so committing is refused.
		Assert.True(scene.Click("Turn CA ->"));
		scene.Type("InspectPlayerCountersNew 3 2");
		scene.Click("Inspect Defender");
		Assert.Contains("Russian MediumMachineGun 4-10 ROF 2 held by counter 4 covered arc SW not valid", Line("Panel Inspector Counters"));
		Assert.Equal("The CA is not valid, turn the SW to a valid CA", scene.Hover("Commit CA"));
		// Turning back with the other button brings the arc back to S, which covers the target,
		// and the commit is accepted.
		Assert.True(scene.Click("Turn CA <-"));
		scene.Type("InspectPlayerCountersNew 3 2");
		Assert.Contains("held by counter 4 covered arc S,", Line("Panel Inspector Counters"));
		Assert.True(scene.Click("Commit CA"));
		Assert.Contains("Event: Covered Arc Set Russian | Support Weapon # 5 in Loc #38", scene.Show());
	}
}
