/*
 * Data goes from an in-memory scenario through the XML save and load code and back to disk.
 * SaveScenario writes a.xml and returns a string through its ref argument. LoadScenario reads that
 * file back, also returning a string through ref. Saving the loaded object as b.xml then shows
 * whether loading restored every field the saver writes. Objects and the view manager are shared
 * across all three calls.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

/// <summary>
/// The XML form of a scenario: one holding every kind of counter is saved, loaded and saved again,
/// and both files and hashes are the same.
/// </summary>
public class ScenarioXmlTests {
	[Fact]
	public void SaveLoadSaveGivesTheSameFileAndHash() {
		// Each run gets its own temporary directory, so runs never read each other's files.
		string dir = Directory.CreateTempSubdirectory("ww2t-xml-").FullName;
		Scenario scenario = new Scenario();
		scenario.name = "all";
		// the lists a scenario file holds, empty
		scenario.players = new List<string>();
		scenario.movingStacks = new List<MovingStack>();
		scenario.fireGroups = new List<FireGroup>();
		scenario.closeCombatAttacks = new List<CloseCombatAttack>();
		scenario.eventQueue = new List<WW2TEvent>();
		scenario.victoryCondition = new LocationControlVictoryCondition();
		((LocationControlVictoryCondition)scenario.victoryCondition).locationIDs.Add(7);
		SetupArea setupArea = new SetupArea();
		setupArea.locationIDs.Add(3);
		// Location 3 is listed both as set-up and as holding concealed units, so both lists are
		// filled.
		setupArea.locationsWithConcealedUnits.Add(3);
		setupArea.concealmentPoints = 2;
		MMCCapability mmc = new MMCCapability { clazz = "1", variant = "4-6-7", fp = 4, range = 6, morale = 7, brokenMorale = 8 };
		SWCapability sw = new SWCapability { fp = 3, range = 8, rateOfFire = 1, repairNumber = 1, pp = 1, ppDismantled = 1 };
		Squad squad = new Squad("German", Scenario.SCENARIO_ATTACKER, mmc, 3);
		squad.setupCondition = new SetupCondition(1, 2, 0);
		LightMachineGun lmg = new LightMachineGun("German", Scenario.SCENARIO_ATTACKER, sw, 3);
		lmg.isPossessed = true;
		// The value 1 matches the squad's id set by the loop below, since the squad is second in
		// the counter list.
		lmg.isPossessedByInfantryID = 1;
		lmg.coveredArc = new CoveredArc();
		Sniper sniper = new Sniper();
		sniper.owner = Scenario.SCENARIO_DEFENDER;
		sniper.setupCondition = SetupCondition.DEFAULT();
		scenario.counters.AddRange(new Counter[] { setupArea, squad, lmg, sniper,
			new HalfSquad("Russian", Scenario.SCENARIO_DEFENDER, mmc, 4),
			new Leader("Russian", Scenario.SCENARIO_DEFENDER, new SMCCapability { morale = 8, brokenMorale = 8, leadershipDRM = -1 }, 4),
			new MediumMachineGun("Russian", Scenario.SCENARIO_DEFENDER, sw, 4), new HeavyMachineGun("Russian", Scenario.SCENARIO_DEFENDER, sw, 4),
			new Flamethrower("German", Scenario.SCENARIO_ATTACKER, sw, 3), new DemolitionCharge("German", Scenario.SCENARIO_ATTACKER, sw, 3),
			new Dummy("German", Scenario.SCENARIO_ATTACKER, 3, SetupCondition.DEFAULT()), new SmokeGrenade(5), new ResidualFirepower(5, 2) });
		// Ids follow list position: SetupArea 0, Squad 1, LightMachineGun 2, Sniper 3, through
		// ResidualFirepower 12.
		for (int i = 0; i < scenario.counters.Count; i++) {
			scenario.counters[i].id = i;
			// as Infantry.IsInitialized leaves it
			if (scenario.counters[i].Is(typeof(Infantry))) {
				((Infantry)scenario.counters[i]).supportWeaponsUsed = new List<int>();
			}
		}
		ViewManager vM = new ViewManager(null);
		string saved = string.Empty, loaded = string.Empty, savedAgain = string.Empty;
		Scenario.SaveScenario(scenario, dir, "a.xml", vM, ref saved);
		// The loaded scenario is saved without rerunning the id loop, so ids in b.xml come only
		// from what loading restored.
		Scenario.SaveScenario(Scenario.LoadScenario("a.xml", vM, ref loaded, dir), dir, "b.xml", vM, ref savedAgain);
		string xml = File.ReadAllText(Path.Combine(dir, "a.xml"));
		string xmlAgain = File.ReadAllText(Path.Combine(dir, "b.xml"));
		// The directory is deleted before any assert, so a failing assert does not leave it
		// behind.
		Directory.Delete(dir, true);
		Assert.Equal(xml, xmlAgain);
		Assert.Equal(saved, loaded);
		// The strings from the first save, the load and the second save must all be equal.
		Assert.Equal(saved, savedAgain);
		foreach (string type in new string[] { "SetupArea", "Squad", "HalfSquad", "Leader", "Dummy", "Sniper", "LightMachineGun", "MediumMachineGun",
			"HeavyMachineGun", "Flamethrower", "DemolitionCharge", "SmokeGrenade", "ResidualFirepower", "LocationControlVictoryCondition" }) {
			// A counter written under its base type would lack its own xsi:type name and fail
			// here.
			Assert.Contains("xsi:type=\"" + type + "\"", xml);
		}
	}
}
