using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Fire combat: the infantry fire table, the checks and covered arcs at their boundaries, on the
/// shipped scenario village-house.xml (Russian squad 2 in location 13 and half squad 4 with leader
/// 6 in location 38, both in the house of hex 3 2; German squad 9 with leader 12 (9-1) in
/// location 22, hex 2 4).
/// </summary>
public class FireTests : GameTest {
	private WW2T ww2t {
		get { return scene.game.ww2t; }
	}

	private Unit Counter(int id) {
		return (Unit)ww2t.scenario.GetCounterByID(id);
	}

	private string Line(string start) {
		foreach (string line in scene.Show().Split('\n')) {
			if (line.StartsWith(start)) {
				return line.Trim();
			}
		}
		return null;
	}

	private void As(string nationality) {
		if (!Line("Panel InfoBar").Contains("| Player " + nationality + " |")) {
			scene.Key(KeyCode.Tab);
		}
	}

	/// <summary>
	/// Runs frames until the screen shows the text. The sniper rules enable their buttons from
	/// worker threads, one per selection change, whose answers may come in any order: the
	/// location is selected again until the last answer is the right one.
	/// </summary>
	private void WaitFor(string text) {
		for (int i = 0; i < 200 && !scene.Show().Contains(text); i++) {
			scene.Frames(1);
			Thread.Sleep(10);
			if (i % 20 == 19) {
				scene.Type("SelectLocation 0");
			}
		}
		Assert.Contains(text, scene.Show());
	}

	private void Click(string nationality, string label) {
		As(nationality);
		Assert.True(scene.Click(label));
		scene.Frames(1);
	}

	/// <summary>
	/// Plays the shipped match match1.xml through setup (both snipers placed in hex 0 0; the
	/// Russians concealed in the house if asked) and the rally phase into prep fire, the German at
	/// the screen.
	/// </summary>
	private void PlayToPrepFire(bool concealRussians = false) {
		scene.Click("Play Match");
		scene.Click("Hotseat");
		scene.Click("match1.xml");
		scene.Frames(1);
		Click("Russian", "End Inspection");
		Click("German", "End Inspection");
		if (concealRussians) {
			As("Russian");
			scene.Type("SelectPlayerCountersNew 3 2");
			Click("Russian", "(Un-)Conceal Unit");
		}
		Click("Russian", "Commit Setup");
		Click("German", "Commit Setup");
		foreach (string sniper in new string[] { "Russian 14", "German 13" }) {
			As(sniper.Split(' ')[0]);
			scene.Type("SelectCounter " + sniper.Split(' ')[1]);
			scene.Type("SelectHex 0 0");
			WaitFor("[Place Sniper] |");
			scene.Click("Place Sniper");
			WaitFor("[Commit Sniper]\n");
			scene.Click("Commit Sniper");
		}
		foreach (string side in new string[] { "German", "Russian", "German", "Russian" }) {
			Click(side, "End Phase");
		}
		As("German");
		Assert.Contains("| Phase Prep Fire |", Line("Panel InfoBar"));
		Log();
	}

	/// <summary>
	/// Selects the counters and then the target hex, sets the dice and clicks the fire button.
	/// </summary>
	private void Fire(string button, string hex, int[] dice, params int[] counters) {
		scene.Type("DeselectAll");
		foreach (int id in counters) {
			scene.Type("SelectCounter " + id);
		}
		scene.Type("SelectHex " + hex);
		UnityEngine.Random.seed = SeedFor(dice);
		Assert.True(scene.Click(button));
		scene.Frames(1);
	}

	private string LastEvent() {
		string last = null;
		foreach (string line in scene.Show().Split('\n')) {
			if (line.StartsWith("Event")) {
				last = line;
			}
		}
		return last;
	}

	/// <summary>
	/// The side acting saves the match; texts are replaced in its saved scenario file, and it is
	/// played again from there.
	/// </summary>
	private void SaveEditAndPlay(string nationality, params string[] replacements) {
		As(nationality);
		scene.Type("SaveMatch");
		scene.Type("ExitPlay");
		string file = Path.Combine(data, "scenarios", "save-match1.xml");
		string xml = File.ReadAllText(file);
		for (int i = 0; i < replacements.Length; i += 2) {
			xml = xml.Replace(replacements[i], replacements[i + 1]);
		}
		File.WriteAllText(file, xml);
		scene.Type("OpenScenarioPlayer");
		scene.Type("PlayHotseat");
		scene.Type("Play match1.xml false");
		scene.Frames(1);
		As("German");
		Log();
	}

	/// <summary>
	/// In the movement phase, moves the selected German counters to the hex; the Russian lets the
	/// move go.
	/// </summary>
	private void Move(string hex, params int[] counters) {
		As("German");
		scene.Type("DeselectAll");
		foreach (int id in counters) {
			scene.Type("SelectCounter " + id);
		}
		scene.Type("SelectHex " + hex);
		Assert.True(scene.Click("Move"));
		scene.Frames(1);
		Click("Russian", "Pass");
	}

	private void OpenVillageHouse() {
		scene.Click("Edit Scenario");
		scene.Click("Select Scenario");
		scene.Click("village-house.xml");
	}

	/// <summary>
	/// A seed whose first dice are the given ones.
	/// </summary>
	public static int SeedFor(params int[] dice) {
		for (int seed = 0; ; seed++) {
			System.Random random = new System.Random(seed);
			if (System.Array.TrueForAll(dice, d => random.Next(1, 7) == d)) {
				return seed;
			}
		}
	}

	[Fact]
	public void PrepFireByASquadWithItsLeaderAndLMGShowsTheRollModifiersAndResultAndTheFiredCannotFireAgain() {
		PlayToPrepFire();
		scene.Type("SelectCounter 9");
		scene.Type("SelectCounter 10");
		scene.Type("SelectCounter 12");
		Assert.Equal("Select the location to fire at", scene.Hover("Prep Fire"));
		scene.Type("SelectHex 3 2");
		Assert.Equal("Prep Fire: 7 FP (column 6) at Loc #13, DRM Leadership -1, TEM +2 = +1", scene.Hover("Prep Fire"));
		Fire("Prep Fire", "3 2", new int[] { 1, 1 }, 9, 10, 12);
		Assert.StartsWith("Event: Prep Fire German | Firing Squad #9, LightMachineGun #10, Leader #12 directing | DR 1+1 = 2 | "
			+ "Loc #13: 7 FP, column 6, DRM Leadership -1, TEM +2 = +1 | Final DR 3: K/2 | Squad #2 reduced to HalfSquad #16 | HalfSquad #16 MC ", LastEvent());
		Assert.Contains("HalfSquad 16 scenarioDefender", Line("Hex 3 2"));
		Assert.DoesNotContain("Squad 2 ", Line("Hex 3 2"));
		// the LMG kept its rate of fire (first die 1), the squad has fired
		Assert.Contains("log: Support Weapon # 10 retains multiple rate of fire", Log());
		Assert.Equal(Tooltip.TOOLTIP_ATTACKER_UNIT_HAS_PREP_FIRED, scene.Hover("Prep Fire"));
		scene.Type("SelectCounter 9");
		Assert.StartsWith("Prep Fire: 3 FP (column 2) at Loc #13", scene.Hover("Prep Fire"));
	}

	[Fact]
	public void DefensiveFirstFireHitsTheMovingStackLeavesResidualFirepowerAndSetsTheHMGsCoveredArc() {
		PlayToPrepFire(true);
		Click("German", "End Phase");
		scene.Type("SelectCounter 7");
		scene.Type("SelectCounter 8");
		scene.Type("SelectHex 3 3");
		scene.Click("Move");
		As("Russian");
		Assert.Equal("Select the units or SW to fire on the moving stack", scene.Hover("Defensive First Fire"));
		Fire("Defensive First Fire", "3 3", new int[] { 1, 2 }, 2, 3);
		Assert.Equal("Event: Defensive First Fire Russian | Firing Squad #2, HeavyMachineGun #3 | DR 1+2 = 3 | Loc #18: 20 FP, column 20, DRM TEM +0 = +0 | Final DR 3: 2KIA | Squad #7 eliminated", LastEvent());
		Assert.EndsWith("Flamethrower 8 scenarioAttacker, ResidualFirepower 15", Line("Hex 3 3"));
		Assert.Equal(Tooltip.TOOLTIP_FIRST_FIRE_NO_UNITS_LEFT, scene.Hover("Defensive First Fire"));
		// the squad that fired lost its concealment, the units upstairs keep theirs
		As("German");
		Assert.Contains("concealed scenarioDefender, concealed scenarioDefender, Squad 2 scenarioDefender,", Line("Hex 3 2"));
		// the HMG kept its rate of fire in the building: its covered arc is set over the target
		Click("Russian", "Pass");
		Assert.Equal("Event (red): Set Covered Arc German | Support Weapon # 3 in Loc #13 | So it covers the target Locations(s)  #18", LastEvent());
		Click("German", "Commit CA");
		Assert.Equal("Event: Covered Arc Set German | Support Weapon # 3 in Loc #13", LastEvent());
		// the residual firepower attacks the next stack there: its DR 2 activates the German sniper
		Fire("Move", "3 3", new int[] { 1, 1 }, 9, 10, 11, 12);
		Assert.Contains("log: DR 2 in Loc #18 equals the SAN 2: the German sniper is activated", Log());
	}

	[Fact]
	public void ASupportWeaponFirstFiresOnceForEachMFTheStackSpends() {
		PlayToPrepFire();
		Click("German", "End Phase");
		scene.Type("SelectPlayerCountersNew 2 4");
		scene.Type("SelectHex 2 3");
		scene.Click("Move");
		As("Russian");
		// the HMG keeps its rate of fire (first die 1), but the stack spent 1 MF
		Fire("Defensive First Fire", "2 3", new int[] { 1, 6 }, 3);
		scene.Type("DeselectAll");
		scene.Type("SelectCounter 3");
		Assert.Equal(Tooltip.TOOLTIP_DEFENSIVE_FIRST_FIRE_NOT_ENOUGH_MF, scene.Hover("Defensive First Fire"));
	}

	[Fact]
	public void FinalFireNeedsLineOfSightAndHalvesAtLongRangeAndOpportunityFireFiresWholeButCowersInAdvancingFire() {
		PlayToPrepFire();
		scene.Type("SelectCounter 7");
		Click("German", "Opportunity Fire");
		Click("German", "End Phase");
		Move("1 3", 9, 10, 11, 12);
		Move("0 3", 9, 10, 11, 12);
		Click("German", "End Phase");
		As("Russian");
		scene.Type("SelectCounter 2");
		scene.Type("SelectHex 0 3");
		Assert.Equal("The target is out of line of sight", scene.Hover("Final Fire"));
		// from the upper level over the woods; the half squad's 2 FP at range 3, beyond its normal range 2
		Fire("Final Fire", "0 3", new int[] { 5, 6 }, 4, 6);
		Assert.Equal("Event: Final Fire Russian | Firing HalfSquad #4, Leader #6 directing | DR 5+6 = 11 | Loc #15: 1 FP, column 1, DRM Leadership +0, TEM +0 = +0 | Final DR 11: -", LastEvent());
		// the MMG keeps its rate of fire in the house: its owner commits its covered arc and fires on
		Fire("Final Fire", "0 3", new int[] { 2, 6 }, 5);
		Assert.Equal("Event (red): Set Covered Arc Russian | Support Weapon # 5 in Loc #38 | So it covers the target Locations(s)  #15", LastEvent());
		Click("Russian", "Commit CA");
		Assert.Equal("Final Fire: 4 FP (column 4) at Loc #15, DRM TEM +0 = +0", scene.Hover("Final Fire"));
		Click("Russian", "End Phase");
		As("German");
		Fire("Advance Fire", "3 2", new int[] { 2, 2 }, 7);
		Assert.Equal("Event: Advancing Fire German | Firing Squad #7 | DR 2+2 = 4, cowers one column | Loc #13: 5 FP, column 2, DRM TEM +2 = +2 | Final DR 6: -", LastEvent());
	}

	/// <summary>
	/// The German squad 9 with its leader, LMG and DC moves next to the house, into hex 2 3; the
	/// defensive fire phase passes without fire, into advancing fire.
	/// </summary>
	private void MoveNextToTheHouse(bool placeDC) {
		Click("German", "End Phase");
		Move("2 3", 9, 10, 11, 12);
		if (placeDC) {
			As("German");
			scene.Type("DeselectAll");
			scene.Type("SelectCounter 11");
			scene.Type("SelectHex 3 2");
			Click("German", "Place Demolition Charge");
			Click("Russian", "Pass");
		}
		Click("German", "End Phase");
		Click("Russian", "End Phase");
		As("German");
	}

	[Fact]
	public void ADemolitionChargePlacedInMovementIsResolvedInAdvancingFire() {
		PlayToPrepFire();
		MoveNextToTheHouse(true);
		Assert.Contains("DemolitionCharge 11 scenarioAttacker", Line("Hex 3 2"));
		scene.Type("SelectCounter 9");
		Assert.Equal(Tooltip.TOOLTIP_ADV_FIRE_DC_NOT_OPERABLY_PLACED, scene.Hover("Resolve Placed Demolition Charge"));
		Fire("Resolve Placed Demolition Charge", "3 2", new int[] { 3, 3 }, 11);
		Assert.StartsWith("Event: Placed DC German | Firing DemolitionCharge #11 | DR 3+3 = 6 | Loc #13: 30 FP, column 30, DRM TEM +2 = +2 | Final DR 8: 4MC | Squad #2 MC ", LastEvent());
		Assert.DoesNotContain("DemolitionCharge", Line("Hex 3 2"));
		// point blank and halved in advancing fire: 4 FP
		scene.Type("SelectCounter 9");
		Assert.StartsWith("Advancing Fire: 4 FP (column 4) at Loc #13", scene.Hover("Advance Fire"));
	}

	[Fact]
	public void AThrownDemolitionChargeAttacksItsTargetAndThenTheThrowersLocation() {
		PlayToPrepFire();
		MoveNextToTheHouse(false);
		// a charge once tested in the hands of a CX unit brings no CX to this thrower
		SaveEditAndPlay("German", "<ownerWasCX>false</ownerWasCX>", "<ownerWasCX>true</ownerWasCX>");
		Fire("Throw Demolition Charge", "3 2", new int[] { 1, 1, 1, 1, 2, 6 }, 11);
		string screen = scene.Show();
		Assert.Contains("Event: Thrown DC German | Firing DemolitionCharge #11 | DR 1+1 = 2 | Loc #13: 30 FP, column 30, DRM TEM +2 = +2 | Final DR 4: 2KIA | Squad #2 eliminated", screen);
		Assert.Contains("Event: Thrown DC German | Firing DemolitionCharge #11 | DR ", screen.Substring(screen.IndexOf("Squad #2 eliminated")));
		Assert.Contains("Loc #17: 30 FP, column 30, DRM Thrown DC +3, TEM +0 = +3", screen);
		Assert.DoesNotContain("DemolitionCharge", Line("Hex 2 3"));
		// the second attack's DR 3, the Russian SAN, activates the Russian sniper
		Assert.Equal("Event (red): Sniper activated Russian | Sniper dr 6 against German", LastEvent());
		Click("Russian", "Target Sniper");
		Click("German", "Skip Check");
		Assert.Equal(Tooltip.TOOLTIP_THROW_DC_SELECT_HEX_AND_LOCATION, scene.Hover("Throw Demolition Charge"));
	}

	[Fact]
	public void ARollOfTheEnemySANActivatesItsSniperWhichAttacksAndTheAttackedSideChecksForIt() {
		PlayToPrepFire();
		// the Russian squad's morale check rolls 2, the German SAN; the sniper's dr is 1
		Fire("Prep Fire", "3 2", new int[] { 2, 3, 1, 1, 1 }, 9, 10, 12);
		Assert.Equal("Event (red): Sniper activated German | Sniper dr 1 against Russian", LastEvent());
		As("German");
		Assert.Equal("Panel ToolBar: [Forfeit & Place Sniper] (off) | [Target Sniper]", Line("Panel ToolBar"));
		UnityEngine.Random.seed = 6;
		Assert.True(scene.Click("Target Sniper"));
		scene.Frames(1);
		Assert.Contains("log: Sniper moved to Hex 3,2", Log());
		Assert.Contains("Event: Sniper Attack Result German | ", scene.Show());
		Assert.StartsWith("Event (red): Sniper Check Russian | Units in Loc #", LastEvent());
		As("Russian");
		Assert.Equal("Look for the Sniper: dr 1 kills it, 2 pins it", scene.Hover("Check Sniper"));
		UnityEngine.Random.seed = SeedFor(1);
		Click("Russian", "Check Sniper");
		Assert.Contains("Event: Sniper Check Russian | dr 1: Sniper killed, SAN -1", scene.Show());
		Assert.Contains("| Attacker German {SAN 1} |", Line("Panel InfoBar"));
	}

	[Fact]
	public void AConcealedUnitSeenOnlyByConcealedEnemiesLetsThemRevealOneToUnconcealIt() {
		PlayToPrepFire();
		SaveEditAndPlay("German", "<isConcealed>false</isConcealed>", "<isConcealed>true</isConcealed>");
		scene.Type("SelectCounter 7");
		Click("German", "Opportunity Fire");
		Assert.Equal("Event (red): Reveal Unit temp. Russian | To unconceal Enemy Unit # 7 in Loc #23 | Units  #2  #4  #6", LastEvent());
		// saved and played again, the event still names the unit in play
		SaveEditAndPlay("Russian");
		As("Russian");
		Assert.Equal("Panel ToolBar: [Skip Reveal] | [Reveal Unit] (off)", Line("Panel ToolBar"));
		scene.Type("SelectCounter 2");
		Click("Russian", "Reveal Unit");
		Assert.Equal("Event: Unit revealed temp. by Russian | Location #13 | MMC #2 Class 1 4-4-7 | SW #3 HeavyMachineGun 6-12", LastEvent());
		scene.Type("InspectPlayerCountersNew 3 4");
		scene.Click("Inspect Attacker");
		Assert.Contains("German Squad E 5-4-8,", Line("Panel Inspector Counters"));
	}

	[Fact]
	public void TheFireTableTakesTheColumnNotAboveTheFirepowerAndClampsTheFinalDR() {
		InfantryFireTable ift = InfantryFireTable.LoadChart(scene.game.vM);
		Assert.Equal(0, ift.GetColumn(0.5f, 0));
		Assert.Equal(1, ift.GetColumn(1, 0));
		Assert.Equal(2, ift.GetColumn(3.9f, 0));
		Assert.Equal(6, ift.GetColumn(7, 0));
		Assert.Equal(36, ift.GetColumn(100, 0));
		Assert.Equal(4, ift.GetColumn(7, 1));
		Assert.Equal(0, ift.GetColumn(1, 1));
		Assert.Equal("1KIA", ift.GetResult(1, -3));
		Assert.Equal("PTC", ift.GetResult(1, 4));
		Assert.Equal("-", ift.GetResult(1, 5));
		Assert.Equal("K/2", ift.GetResult(6, 3));
		Assert.Equal("PTC", ift.GetResult(36, 14));
		Assert.Equal("-", ift.GetResult(36, 15));
		Assert.Equal("-", ift.GetResult(0, 0));
	}

	[Fact]
	public void AMoraleCheckPinsAtTheMoraleBreaksAboveAndAnOriginalTwelveReduces() {
		OpenVillageHouse();
		List<Unit> squad = new List<Unit> { Counter(2) };
		Assert.Equal(0, new MoraleCheck(new DiceRoll(new int[] { 3, 3 }), squad, 0).unitsPinned);
		Assert.Equal(1, new MoraleCheck(new DiceRoll(new int[] { 3, 3 }), squad, 1).unitsPinned);
		MoraleCheck broken = new MoraleCheck(new DiceRoll(new int[] { 4, 4 }), squad, 0);
		Assert.Equal(1, broken.unitsBroken);
		Assert.Equal("Squad #2 MC 8+0 = 8: broken", broken.results[0]);
		MoraleCheck reduced = new MoraleCheck(new DiceRoll(new int[] { 6, 6 }), squad, -3);
		Assert.Equal(1, reduced.unitsReduced);
		Assert.True(squad[0].isRemoved);
		Assert.Contains(ww2t.scenario.GetUnits(Scenario.SCENARIO_DEFENDER), u => u.Is(typeof(HalfSquad)) && u.location.id == 13 && u.isBroken);
	}

	[Fact]
	public void LeadersCheckFirstAndOnlyAGoodOrderLeaderHelpsTheOthers() {
		OpenVillageHouse();
		UnityEngine.Random.seed = SeedFor(3, 4);
		Assert.Equal(0, new MoraleCheck(new List<Unit> { Counter(9) }, 0, true).unitsPinned);
		UnityEngine.Random.seed = SeedFor(3, 4);
		Assert.Equal(1, new MoraleCheck(new List<Unit> { Counter(9) }, 0, false).unitsPinned);
		UnityEngine.Random.seed = SeedFor(6, 5, 3, 4);
		MoraleCheck check = new MoraleCheck(new List<Unit> { Counter(9), Counter(12) }, 0, true);
		Assert.Equal(new string[] { "Leader #12 MC 11+0 = 11: broken", "Squad #9 MC 7+0 = 7: pinned" }, check.results);
		// the PTC tests the final DR against the morale
		UnityEngine.Random.seed = SeedFor(4, 4);
		Assert.Equal(new string[] { "Squad #9 PTC 8-1 = 7: passed" }, new PinTaskCheck(new List<Unit> { Counter(9) }, -1, true).results);
	}

	[Fact]
	public void ACoveredArcHoldsTheWedgeOfItsHexsideAndUpOrDownInItsOwnHex() {
		OpenVillageHouse();
		Map map = ww2t.map;
		CoveredArc up = new CoveredArc(map.GetLocationByID(13), new List<Location> { map.GetLocationByID(38) });
		Assert.Equal(CADirection.Up, up.direction);
		// hex 3 0 lies straight north of hex 3 2, hex 4 1 on the hexspine between N and NE
		Assert.Equal(new CADirection[] { CADirection.N, CADirection.NE }, new CoveredArc(map.GetLocationByID(13), new List<Location> { map.GetHex(4, 1).GetLocation() }).validDirections);
		CoveredArc arc = new CoveredArc(map.GetLocationByID(13), new List<Location> { map.GetHex(3, 0).GetLocation(), map.GetHex(4, 1).GetLocation() });
		Assert.Equal(CADirection.N, arc.direction);
		Assert.True(arc.isValid);
		arc.Turn("cw");
		Assert.Equal(CADirection.NE, arc.direction);
		Assert.False(arc.isValid);
		arc.Turn("ccw");
		Assert.True(arc.isValid);
	}
}
