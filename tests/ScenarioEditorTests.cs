/*
 * Exercises the scenario editor through clicks and typed commands, then checks the rendered hex
 * and inspector lines and the log. OpenVillageHouse loads the shipped scenario for most tests.
 * Line returns a rendered line by its start, and Hash pulls the hash from a saved or loaded log
 * message, so save-and-reload round trips can be compared. Several tests save over
 * village-house.xml and reload it to show that edits persist.
 */
using System.IO;
using Xunit;

/// <summary>
/// The scenario editor and the inspectors, on the shipped scenario village-house.xml: Russians
/// (counters 2 to 6) in the house of hex 3 2 (locations 13 and 38) with setup area 0, Germans
/// (counters 7 to 12) in hexes 3 4 and 2 4 with setup area 1.
/// </summary>
public class ScenarioEditorTests : GameTest {
	private void OpenVillageHouse() {
		scene.Click("Edit Scenario");
		scene.Click("Select Scenario");
		scene.Click("village-house.xml");
	}

	/// <summary>
	/// Returns null when no line starts with start, which the closed-scenario check relies on.
	/// </summary>
	private string Line(string start) {
		foreach (string line in scene.Show().Split('\n')) {
			if (line.StartsWith(start)) {
				return line.Trim();
			}
		}
		return null;
	}

	/// <summary>
	/// Takes the last space-separated word of the first log line, among those Log returns, that
	/// begins "log: Scenario &lt;verb&gt; with Hash ", or null when no line does.
	/// </summary>
	private string Hash(string verb) {
		foreach (string line in Log()) {
			if (line.StartsWith("log: Scenario " + verb + " with Hash ")) {
				return line.Substring(line.LastIndexOf(' ') + 1);
			}
		}
		return null;
	}

	[Fact]
	public void EditScenarioOpensTheEditorAndExitLeavesIt() {
		Assert.True(scene.Click("Edit Scenario"));
		Assert.Contains("Panel ToolBar: [Exit Scenario Editor] | [Select Scenario]", scene.Show());
		Assert.True(scene.Click("Exit Scenario Editor"));
		Assert.Contains("log: Scenario Editor closed", Log());
		Assert.Contains("Panel ToolBar: [Exit Game] | [Play Match] | [Edit Map] | [Edit Scenario]", scene.Show());
	}

	[Fact]
	public void TheShippedScenarioShowsItsCountersAndSavesWithTheHashItLoadedWith() {
		scene.Click("Edit Scenario");
		Assert.True(scene.Click("Select Scenario"));
		Assert.Contains("File Inspector: [village-house.xml]", scene.Show());
		Assert.True(scene.Click("village-house.xml"));
		string loaded = Hash("loaded");
		Assert.Equal("Hex 3 4: open, Squad 7 scenarioAttacker, Flamethrower 8 scenarioAttacker", Line("Hex 3 4"));
		Assert.Contains("Squad 2 scenarioDefender, HalfSquad 4 scenarioDefender level 1", Line("Hex 3 2"));
		Assert.True(scene.Click("Save Scenario"));
		// Saving unchanged content gives the hash it was loaded with; Save As to copy.xml gives it
		// too and writes the same text.
		Assert.Equal(loaded, Hash("saved"));
		scene.Type("SaveScenarioAs copy.xml");
		Assert.Equal(loaded, Hash("saved"));
		Assert.Equal(File.ReadAllText(Path.Combine(data, "scenarios", "copy.xml")), File.ReadAllText(Path.Combine(data, "scenarios", "village-house.xml")));
		Assert.True(scene.Click("Close Scenario"));
		// Closing the scenario leaves no hex lines at all.
		Assert.Null(Line("Hex "));
		Assert.Contains("Panel ToolBar: [Exit Scenario Editor] | [Select Scenario]", scene.Show());
	}

	[Fact]
	public void TypedCommandsPlaceEveryKindOfCounterAndABadLocationIsRefused() {
		OpenVillageHouse();
		// Each add command ends with the location id, here 0 in hex 0 0, and the new counters take
		// ids 13 to 21 in order.
		scene.Type("AddSquad German scenarioAttacker 2 4-4-7 0");
		scene.Type("AddHalfSquad German scenarioAttacker 1 4-6-7 0");
		scene.Type("AddMMC German scenarioAttacker C Squad 4-3-6 0");
		scene.Type("AddSMC German scenarioAttacker Leader 10 -2 0");
		scene.Type("AddLeader German scenarioAttacker 8 0 0");
		scene.Type("AddSW German scenarioAttacker Flamethrower 24-1 0");
		scene.Type("AddLightMachineGun German scenarioAttacker 3-8 0");
		scene.Type("AddMediumMachineGun German scenarioAttacker 5-12 0");
		scene.Type("AddHeavyMachineGun German scenarioAttacker 7-16 0");
		Assert.Equal("Hex 0 0: open, Squad 13 scenarioAttacker, HalfSquad 14 scenarioAttacker, Squad 15 scenarioAttacker, Leader 16 scenarioAttacker, "
			+ "Leader 17 scenarioAttacker, Flamethrower 18 scenarioAttacker, LightMachineGun 19 scenarioAttacker, MediumMachineGun 20 scenarioAttacker, "
			+ "HeavyMachineGun 21 scenarioAttacker", Line("Hex 0 0"));
		scene.Type("InspectPlayerCountersNew 0 0");
		string inspector = Line("Panel Inspector Counters");
		Assert.Contains("[Counter 14] | German HalfSquad 1 2-4-7,", inspector);
		Assert.Contains("[Counter 16] | German Leader 10-2,", inspector);
		Assert.Contains("[Counter 21] | German HeavyMachineGun 7-16 ROF 3,", inspector);
		Log();
		// Location 99 is refused with an error, and no counter 22 is created.
		scene.Type("AddSquad German scenarioAttacker 1 4-6-7 99");
		Assert.Contains("log (error): Location or hex not found", Log());
		Assert.DoesNotContain("Counter 22", scene.Show());
	}

	[Fact]
	public void ASquadGivenAnLmgAndANewSetupAreaAreBackAfterSaveCloseAndLoad() {
		OpenVillageHouse();
		// Squad 13 and LMG 14 are put in location 1, hex 1 0, and the LMG is then assigned to the
		// squad.
		scene.Type("AddSquad German scenarioAttacker 1 4-6-7 1");
		scene.Type("AddLightMachineGun German scenarioAttacker 3-8 1");
		scene.Type("SelectCounter 13");
		Assert.Contains("[Assign SW]", scene.Show());
		scene.Type("SelectCounter 14");
		Assert.True(scene.Click("Assign SW"));
		scene.Type("DeselectAll");
		scene.Type("SelectHex 1 1");
		// The setup area takes id 15, after counters 13 and 14, so areas and counters draw ids
		// from one sequence.
		Assert.True(scene.Click("Add Setup Area"));
		Assert.True(scene.Click("Save Scenario"));
		string saved = Hash("saved");
		scene.Type("CloseScenario");
		scene.Click("Select Scenario");
		scene.Click("village-house.xml");
		// Reopening after the save gives the saved hash, and both the SW holder and the new setup
		// area are read back.
		Assert.Equal(saved, Hash("loaded"));
		scene.Type("InspectPlayerCountersNew 1 0");
		Assert.Contains("[Counter 14] | German LightMachineGun 3-8 ROF 1 held by counter 13,", Line("Panel Inspector Counters"));
		scene.Type("InspectHex 1 1");
		Assert.Contains("| Setup Area 15 | [Show Setup Area 15] | [Select Setup Area 15]", Line("Panel Inspector Hex"));
	}

	[Fact]
	public void RemoveCounterRemovesTheSelectionAndRemovingWithNothingSelectedIsRefused() {
		OpenVillageHouse();
		// Both removals with nothing selected are refused: the setup area one logs an error, and
		// squad 2 stays.
		scene.Type("RemoveSetupArea");
		Assert.Contains("log (error): No SetupArea selected", Log());
		scene.Type("RemoveCounter");
		Assert.Contains("Squad 2 scenarioDefender", Line("Hex 3 2"));
		// the squad holding the HMG goes; the HMG stays where it lies
		scene.Type("SelectCounter 2");
		Assert.True(scene.Click("Remove Counter"));
		// Leader 6 is removed by id, without a selection.
		scene.Type("RemoveCounterByID 6");
		string hex = Line("Hex 3 2");
		Assert.DoesNotContain("Squad 2 ", hex);
		Assert.DoesNotContain("Leader 6 ", hex);
		Assert.Contains("HeavyMachineGun 3 scenarioDefender", hex);
		scene.Type("InspectPlayerCountersNew 3 2");
		scene.Click("Inspect Defender");
		// The HMG is listed without a holder once squad 2 is gone.
		Assert.Contains("[Counter 3] | Russian HeavyMachineGun 6-12 ROF 2, setup", Line("Panel Inspector Counters"));
		scene.Click("Save Scenario");
		scene.Type("CloseScenario");
		scene.Click("Select Scenario");
		scene.Click("village-house.xml");
		// After the save and reload, the HMG is still in hex 3 2.
		Assert.Contains("HeavyMachineGun 3 scenarioDefender", Line("Hex 3 2"));
	}

	[Fact]
	public void SetupAreasAreAddedGivenPointsAndConditionsAndRemoved() {
		OpenVillageHouse();
		scene.Type("AddSetupArea");
		Assert.Contains("log (error): No Location(s) selected", Log());
		scene.Type("SelectHex 0 0");
		scene.Type("SelectHexAdd 1 0");
		// Hexes 0 0 and 1 0 become setup area 13, so the leader added next gets id 14.
		Assert.True(scene.Click("Add Setup Area"));
		scene.Type("AddLeader German scenarioAttacker 7 0 0");
		scene.Type("DeselectAll");
		scene.Type("SelectSetupArea 13");
		scene.Type("SetConcealmentPoints 3");
		Assert.Contains("log: Set Concealment Points of Setup Area to : 3", Log());
		scene.Type("SelectCounter 14");
		Assert.True(scene.Click("Assign Setup Cond"));
		// Assign Setup Cond gives the selected counter turn 0, phase 0 and the selected area 13.
		Assert.Contains("log: Assigned Turn, Phase, SetupArea # to PlayerCounters: 0, 0, 13", Log());
		scene.Type("InspectHex 1 0");
		Assert.Contains("| Setup Area 13 |", Line("Panel Inspector Hex"));
		scene.Type("InspectPlayerCountersNew 0 0");
		Assert.Contains("German Leader 7-0, setup turn 0 phase 0 area 13", Line("Panel Inspector Counters"));
		Assert.True(scene.Click("Remove Setup Area"));
		scene.Type("InspectHex 1 0");
		Assert.DoesNotContain("Setup Area", Line("Panel Inspector Hex"));
		scene.Type("InspectPlayerCountersNew 0 0");
		// Removing the area clears it from hex 1 0 and sets the leader's area to -1.
		Assert.Contains("German Leader 7-0, setup turn 0 phase 0 area -1", Line("Panel Inspector Counters"));
	}

	[Fact]
	public void TheInspectorsShowAHexAndAStackAndTheirClicksSelect() {
		OpenVillageHouse();
		scene.Type("InspectHex 3 2");
		// Hex 3 2 holds locations 13 and 38, at levels 0 and 1, both in setup area 0.
		Assert.Equal("Panel Inspector Hex: Hex 3 2 | [Location 13] | woodenbuilding level 0 controlled by scenarioDefender | [Location 38] "
			+ "| woodenbuilding level 1 controlled by scenarioDefender | Setup Area 0 | [Show Setup Area 0] | [Select Setup Area 0]", Line("Panel Inspector Hex"));
		Assert.True(scene.Click("Show Setup Area 0"));
		// Show lists the area's locations, including 14 from another hex, and its concealment
		// points.
		Assert.Contains("| Setup Area 0: locations 13 38 14, concealment points 2 |", Line("Panel Inspector Hex"));
		Assert.True(scene.Click("Select Setup Area 0"));
		// SetConcealmentPoints acts on the area picked by Select Setup Area.
		scene.Type("SetConcealmentPoints 1");
		Assert.Contains("log: Set Concealment Points of Setup Area to : 1", Log());
		Assert.True(scene.Click("Location 38"));
		Assert.Contains("selected level 1", Line("Hex 3 2"));
		scene.Type("InspectPlayerCountersNew 3 2");
		// The stack inspector opens on the attacker side, which has no counters in hex 3 2.
		Assert.Equal("Panel Inspector Counters: [Inspect Attacker] | [Inspect Defender] | No counters of this side", Line("Panel Inspector Counters"));
		Assert.True(scene.Click("Inspect Defender"));
		// Adding hex 3 4, where only Germans are, adds nothing to the defender view.
		scene.Type("InspectPlayerCountersAdd 3 4");
		string stack = Line("Panel Inspector Counters");
		Assert.Contains("Location 13 | [Counter 2] | Russian Squad 1 4-4-7, setup turn 0 phase 0 area 0 | [Counter 3] | Russian HeavyMachineGun 6-12 ROF 2 held by counter 2,", stack);
		Assert.Contains("Location 38 | [Counter 4] | Russian HalfSquad 1 2-2-7,", stack);
		Assert.DoesNotContain("German", stack);
		// Clicking a counter in the inspector selects it, so Remove Counter takes half squad 4.
		Assert.True(scene.Click("Counter 4"));
		Assert.True(scene.Click("Remove Counter"));
		Assert.DoesNotContain("HalfSquad 4 ", Line("Hex 3 2"));
	}
}
