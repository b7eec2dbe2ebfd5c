/*
 * Checks movement rules on one 5 by 5 map that the constructor lays out with woods, an orchard, a
 * dirt road down column 2 (through woods at 2 3) and a two-level wooden building with a stairwell
 * at 3 2. Tests pick locations by hex coordinates and drop units into hexes with a helper. They
 * then ask the terrain chart, stacking limits, movement phase, bypass rule and moving stack for
 * numbers, and compare them with values worked out by hand for that layout.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules movement rests on, on a map built here: terrain costs, roads, stairwells, stacking
/// limits, the MF each unit gets, bypass geometry and the record a moving stack keeps.
/// </summary>
public class MovementTests {
	/// <summary>
	/// xUnit builds a new instance of the class for each test, so every test starts from this map
	/// with none of another test's units or changes.
	/// </summary>
	private Map map = new Map(5, 5);
	private TerrainChart chart;

	public MovementTests() {
		// Set before the terrain chart is constructed, so anything the chart's constructor reads
		// through Application.dataPath comes from the repository's data folder.
		Application.dataPath = Path.Combine(GameTest.RepositoryRoot(), "data");
		chart = new TerrainChart();
		map.GetHex(1, 2).terrain = map.terrainByID[Terrain2D.ID_WOODS];
		map.GetHex(4, 2).terrain = map.terrainByID[Terrain2D.ID_ORCHARD];
		// The road runs through every hex of column 2, from y 0 to y 4, which is the path the
		// road-cost and moving-stack tests use.
		for (int y = 0; y < 5; y++) {
			map.GetHex(2, y).roadTemplate = "dirtroad_0";
		}
		// Woods laid under the road at 2 3 let one hex cost 1 MF along the road and 2 MF when
		// entered from the side.
		map.GetHex(2, 3).terrain = map.terrainByID[Terrain2D.ID_WOODS];
		// Two levels give hex 3 2 a second location, locations[1], which the stairwell test
		// reaches from the ground level.
		map.GetHex(3, 2).building = new Building { name = "woodenbuilding", levels = 2, stairwell = true };
		// Called once, after every terrain, road and building change and before any test reads the
		// map.
		map.Refresh();
	}

	private Location At(int x, int y) {
		return map.GetHex(x, y).GetLocation();
	}

	/// <summary>
	/// Sets owner, location and hex together and adds the counter to the hex, so stacking counts
	/// it. The unit comes back so a test can place it and keep it in one statement.
	/// </summary>
	private static T Place<T>(T unit, Location location, string owner = null) where T : Unit {
		unit.owner = owner ?? Scenario.SCENARIO_ATTACKER;
		unit.location = location;
		unit.hex = location.hex;
		location.hex.AddCounter(unit);
		return unit;
	}

	[Fact]
	public void EnteringCostsTheTerrainOfTheLocationAndARoadOnlyAlongTheRoad() {
		Assert.Equal(1, chart.GetMF(At(2, 2), At(1, 1)));
		// Woods at 1 2 and the wooden building at 3 2 each cost 2, while the unaltered hex at 1 1
		// and the orchard at 4 2 cost 1.
		Assert.Equal(2, chart.GetMF(At(2, 2), At(1, 2)));
		Assert.Equal(2, chart.GetMF(At(2, 2), At(3, 2)));
		Assert.Equal(1, chart.GetMF(At(3, 2), At(4, 2)));
		// hex 2 3 is a road through woods: along the road from 2 2 it costs the road's 1 MF, from
		// the side the woods' 2
		Assert.Equal(1, chart.GetMF(At(2, 2), At(2, 3)));
		Assert.Equal(2, chart.GetMF(At(1, 2), At(2, 3)));
	}

	[Fact]
	public void TheStairwellCostsTwoUpAndOneDownAndJoinsOnlyTheLevelsOfItsHex() {
		Location ground = At(3, 2);
		Location upper = map.GetHex(3, 2).locations[1];
		// Climbing from the ground to the upper level costs 2 MF and going back down costs 1. The
		// upper level is adjacent to its own ground level but not to the next hex.
		Assert.Equal(2, chart.GetMF(ground, upper));
		Assert.Equal(1, chart.GetMF(upper, ground));
		Assert.True(ground.IsADJACENT(upper));
		Assert.False(upper.IsADJACENT(At(2, 2)));
		Assert.Equal(1, chart.GetMF("bypass"));
	}

	[Fact]
	public void ASideMayStackThreeSquadEquivalentsAndFourSMCAndPaysAnMFPerUnitOver() {
		Location location = At(2, 2);
		StackingLimit limit = location.stackingLimit;
		Place(new Squad(), location);
		Place(new Squad(), location);
		Place(new Squad(), location, Scenario.SCENARIO_DEFENDER);
		Squad third = new Squad { owner = Scenario.SCENARIO_ATTACKER };
		// The defender's squad here does not count against the attacker, so two attacker squads
		// plus a third one are exactly at the limit and overstack by 0.
		Assert.Equal(0, limit.SimulateAddCounter(third));
		Place(third, location);
		// The third squad is already in the location, so simulating it again still gives 0.
		Assert.Equal(0, limit.SimulateAddCounter(third));
		// A fourth squad is 1 over and a half squad 0.5 over, since a half squad counts as half a
		// squad equivalent.
		Assert.Equal(1, limit.SimulateAddCounter(new Squad { owner = Scenario.SCENARIO_ATTACKER }));
		Assert.Equal(0.5f, limit.SimulateAddCounter(new HalfSquad { owner = Scenario.SCENARIO_ATTACKER }));
		// Four leaders fit beside the three squads. A fifth is 1 over, and a dummy adds nothing.
		for (int i = 0; i < 4; i++) {
			Leader leader = new Leader { owner = Scenario.SCENARIO_ATTACKER };
			Assert.Equal(0, limit.SimulateAddCounter(leader));
			Place(leader, location);
		}
		Assert.Equal(1, limit.SimulateAddCounter(new Leader { owner = Scenario.SCENARIO_ATTACKER }));
		Assert.Equal(0, limit.SimulateAddCounter(new Dummy { owner = Scenario.SCENARIO_ATTACKER }));

		Location empty = At(0, 0);
		// Two squads and two half squads make 2 + 1 = 3 squad equivalents, which is not over. A
		// fifth unit, another half squad, brings the total to 3.5, which is.
		List<Unit> setup = new List<Unit> { new Squad(), new Squad(), new HalfSquad(), new HalfSquad() };
		setup.ForEach(u => u.owner = Scenario.SCENARIO_ATTACKER);
		Assert.False(empty.stackingLimit.WouldBeOverstackedWhenAdded(setup));
		setup.Add(new HalfSquad { owner = Scenario.SCENARIO_ATTACKER });
		Assert.True(empty.stackingLimit.WouldBeOverstackedWhenAdded(setup));
	}

	[Fact]
	public void UnitsGetTheirMFAllowanceWithLeaderBonusExhaustionWoundsAndPortage() {
		Squad squad = new Squad();
		// A squad gets 4 MF. The second argument set to true gives 6, and the test expects 8 once
		// the squad is exhausted.
		MovementPhase.GrantUnitMF(squad, false);
		Assert.Equal(4, squad.mf);
		MovementPhase.GrantUnitMF(squad, true);
		Assert.Equal(6, squad.mf);
		squad.isExhausted = true;
		MovementPhase.GrantUnitMF(squad, true);
		Assert.Equal(8, squad.mf);
		// With 5 PP carried, the squad gets 4 MF even with the bonus. A leader gets 6, and 3 when
		// wounded.
		Squad loaded = new Squad { pp = 5 };
		MovementPhase.GrantUnitMF(loaded, true);
		Assert.Equal(4, loaded.mf);
		Leader leader = new Leader();
		MovementPhase.GrantUnitMF(leader, true);
		Assert.Equal(6, leader.mf);
		leader.isWounded = true;
		MovementPhase.GrantUnitMF(leader, true);
		Assert.Equal(3, leader.mf);
		// A unit that has prep fired keeps the 1 MF it holds instead of getting a new allowance.
		squad.hasPrepFired = true;
		squad.mf = 1;
		MovementPhase.GrantUnitMF(squad, true);
		Assert.Equal(1, squad.mf);
	}

	[Fact]
	public void AfterABypassOnlyTheHexesAtTheFarEndOfTheHexsideMayBeEntered() {
		Hex woods = map.GetHex(1, 2);
		// from hex 2 3 (SE of the woods) along the woods' S hexside, travelling SW
		Assert.Equal(new List<Hex> { map.GetHex(1, 3), map.GetHex(0, 3) }, BypassRule.GetEnterableHexesFromBypass(null, woods, (int)Direction.S, (int)Direction.SW));
		// from hex 2 3 along the NE hexside, travelling N
		Assert.Equal(new List<Hex> { map.GetHex(2, 2), map.GetHex(1, 1) }, BypassRule.GetEnterableHexesFromBypass(null, woods, (int)Direction.NE, (int)Direction.N));
		// At the corner hex 0 0, the list for this hexside and direction holds one hex.
		Assert.Equal(new List<Hex> { map.GetHex(1, 0) }, BypassRule.GetEnterableHexesFromBypass(null, map.GetHex(0, 0), (int)Direction.SE, (int)Direction.NE));
	}

	[Fact]
	public void AMovingStackRecordsItsStepsBypassesDashesAndTheShotsAtIt() {
		MovingStack stack = new MovingStack(At(2, 4));
		Squad squad = Place(new Squad { id = 7 }, At(2, 4));
		Leader leader = Place(new Leader { id = 8 }, At(2, 4));
		stack.AddUnit(squad);
		stack.AddUnit(leader);
		// A dash from 2 4 through 2 3 to 1 3 costs 2 MF and is recorded as one step.
		stack.Dash(At(2, 4), At(2, 3), At(1, 3), 2);
		Assert.True(stack.HasDashedDuringLastMove());
		stack.FiredUponBy(leader);
		stack.FiredUponBy(leader);
		Assert.Equal(2, stack.GetShotsFiredByDefender(leader));
		// After an ordinary move, the dash flag and the count of shots fired at the stack both
		// reset.
		stack.Move(At(1, 3), 1);
		Assert.False(stack.HasDashedDuringLastMove());
		Assert.Equal(0, stack.GetShotsFiredByDefender(leader));
		stack.Bypass(At(1, 2), (int)Direction.S, (int)Direction.SW, 1);
		Assert.True(stack.HasBypassedDuringLastMove());
		Assert.Equal((int)Direction.S, stack.GetDirectionOfLastBypassedHexSide());
		Assert.Equal((int)Direction.SW, stack.GetDirectionOfLastBypass());
		// After a bypass, the last location is the bypassed hex 1 2.
		Assert.Equal(At(1, 2), stack.GetLastLocation());
		stack.Move(At(0, 3), 1);
		Assert.False(stack.HasBypassedDuringLastMove());
		// One entry per action: the dash 2, the move 1, the bypass 1 and the last move 1.
		Assert.Equal(new List<float> { 2, 1, 1, 1 }, stack.mfSpent);
		// Five IDs for the start and four locations visited. Each equals x + 5 × y of its hex: 2 4
		// gives 22, 2 3 gives 17, 1 3 gives 16, 1 2 gives 11 and 0 3 gives 15.
		Assert.Equal(new List<int> { 22, 17, 16, 11, 15 }, stack.locationIDs);

		squad.isRemoved = true;
		// Units marked removed drop out of the stack, and unitIDs follow the units that remain.
		stack.SyncUnits(stack.GetUnits());
		Assert.Equal(new List<Unit> { leader }, stack.GetUnits());
		Assert.Equal(new List<int> { 8 }, stack.unitIDs);
		leader.mfSpent = 3;
		stack.PlaceSmoke(At(0, 3), 1);
		// The expected 3 is the leader's mfSpent set just above, not the 1 passed to PlaceSmoke.
		Assert.Equal(3, stack.smokePlacedMF);
	}
}
