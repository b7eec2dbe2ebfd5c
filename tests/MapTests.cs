/*
 * Tests the map editor, map loading and saving, selection by command and by pointer, the map
 * toolbar and line of sight, mostly on the shipped village.map. Each test drives the scene with
 * clicks, typed commands and keys. It reads the results either from the text scene.Show() returns,
 * which has one "Hex x y:" line per hex, or from the game's objects through ww2t. PlaceScenario
 * sets a Scenario object straight into the game, so counters and objectives appear on the map
 * without a match being played.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MapTests : GameTest {
	/// <summary>
	/// Read again on every use, so it follows whatever game object the scene holds at the time.
	/// </summary>
	private WW2T ww2t {
		get { return scene.game.ww2t; }
	}

	private void OpenVillage() {
		scene.Click("Edit Map");
		scene.Click("Select Map");
		scene.Click("village.map");
	}

	private string HexLine(int x, int y) {
		// The prefix ends with ':', so "Hex 1 1:" does not match "Hex 1 10:". Trim also drops a
		// trailing '\r'. Returns null when no map is shown.
		foreach (string line in scene.Show().Split('\n')) {
			if (line.StartsWith("Hex " + x + " " + y + ":")) {
				return line.Trim();
			}
		}
		return null;
	}

	/// <summary>
	/// Puts the pointer on the named object of the map and runs a frame, holding the keys given.
	/// </summary>
	private void Point(string path, params KeyCode[] keys) {
		Camera camera = GameObject.Find("/Map Camera").GetComponent<Camera>();
		Vector3 world = GameObject.Find("/Map/" + path).transform.position - camera.transform.position;
		// An orthographic camera shows 2 * orthographicSize world units over Screen.height pixels.
		// For example, a height of 600 and a size of 300 give 1 pixel per unit.
		float pixelsPerUnit = Screen.height / (2 * camera.orthographicSize);
		// The camera's position is the centre of the screen. So an object 50 units right of it, at
		// 1 pixel per unit, is put at Screen.width / 2 + 50.
		Input.mousePosition = new Vector3(Screen.width / 2f + world.x * pixelsPerUnit, Screen.height / 2f + world.y * pixelsPerUnit, 0);
		foreach (KeyCode key in keys) {
			Input.PressKey(key);
		}
		scene.Frames(2);
	}

	/// <summary>
	/// A scenario as the scenario editor would hold it, with smoke in location 12 (hex 2 2) and
	/// the building's locations as its objectives.
	/// </summary>
	private void PlaceScenario() {
		// Location 13 is the house's ground level, the one the village tests reach by stairwell
		// from the upper level 38.
		Scenario scenario = new Scenario { description = "A village", descriptionVictoryConditions = "Take the building" };
		LocationControlVictoryCondition condition = new LocationControlVictoryCondition();
		condition.locationIDs.Add(13);
		scenario.victoryCondition = condition;
		// Linked both ways, and a frame is run so that the map shows the scenario's counters and
		// objectives.
		scenario.ww2t = ww2t;
		ww2t.scenario = scenario;
		scenario.AddCounter(new SmokeGrenade(12));
		scene.Frames(1);
	}

	[Fact]
	public void EditMapOpensTheMapEditorAndExitReturnsToTheMainMenu() {
		Assert.True(scene.Click("Edit Map"));
		Assert.Contains("Panel ToolBar: [Exit Map Editor] | [Select Map] | [New Map]", scene.Show());
		Assert.True(scene.Click("Exit Map Editor"));
		Assert.Contains("Panel ToolBar: [Exit Game] | [Play Match] | [Edit Map] | [Edit Scenario]", scene.Show());
	}

	[Fact]
	public void NewMapWithABuildingIsSavedClosedAndLoadedAgain() {
		scene.Click("Edit Map");
		Assert.True(scene.Click("New Map"));
		// Each hex line after a newline adds one piece to the split, so 25 pieces past the first
		// mean 25 hexes, 0 to 4 in both x and y.
		Assert.Equal(25, scene.Show().Split("\nHex ").Length - 1);
		scene.Type("SelectHex 2 2");
		Assert.True(scene.Click("Add Building"));
		scene.Type("SelectHex 2 2");
		Assert.True(scene.Click("Add Building"));
		Assert.True(scene.Click("Save Map"));
		Assert.Contains("log: Map saved as map1.map", Log());
		Assert.True(scene.Click("Close Map"));
		Assert.DoesNotContain("Hex ", scene.Show());
		Assert.True(scene.Click("Select Map"));
		Assert.Contains("File Inspector: [map1.map] | [village.map]", scene.Show());
		Assert.True(scene.Click("map1.map"));
		string screen = scene.Show();
		// Replace removes '\r' so the "\n" in the expected text matches either line ending; the
		// "\n" also checks that nothing follows on that hex's line.
		Assert.Contains("Hex 2 2: open, woodenbuilding_0 scale 0.5, level 1, stairwell\n", screen.Replace("\r", ""));
		Assert.Contains("Hex 4 4: open\n", screen.Replace("\r", ""));
		Assert.DoesNotContain("File Inspector", screen);
		// On this new map, location 37 is the upper level of hex 2 2, and its stairwell leads down
		// to 12, the hex's ground level.
		Assert.Equal(1, ww2t.map.GetLocationByID(37).level);
		Assert.Equal(12, ww2t.map.GetLocationByID(37).GetStairwellDownLocation().id);
	}

	[Fact]
	public void AMapThatCannotBeReadIsRefusedWithItsReason() {
		// The file stops in the middle of its first tag; loading it must log an error with the
		// file's name and leave the editor without an open map.
		File.WriteAllText(Path.Combine(data, "maps", "broken.map"), "<map dimX=\"5\"");
		scene.Click("Edit Map");
		scene.Type("LoadMap broken.map");
		Assert.Contains(Log(), line => line.StartsWith("log (error): Could not load map broken.map"));
		Assert.Contains("Panel ToolBar: [Exit Map Editor] | [Select Map] | [New Map]", scene.Show());
	}

	[Fact]
	public void VillageMapHoldsItsTerrainLocationsAndAdjacency() {
		OpenVillage();
		Assert.Equal("Hex 2 1: open, dirtroad_0", HexLine(2, 1));
		Assert.Equal("Hex 1 2: woods", HexLine(1, 2));
		Assert.Equal("Hex 4 2: orchard", HexLine(4, 2));
		// In these tests the ground location of hex x y has the id x + 5y: 12 is hex 2 2 (road)
		// and 13 is hex 3 2 (the house); 38 is the house's upper level.
		Location road = ww2t.map.GetLocationByID(12);
		Location ground = ww2t.map.GetLocationByID(13);
		Location upper = ww2t.map.GetLocationByID(38);
		Assert.True(road.terrain.Is(typeof(Road)));
		Assert.Equal(Terrain2D.ID_ROAD, road.hex.GetHexSideByDirection(Direction.S).terrainID);
		Assert.Equal(Terrain2D.ID_OPEN_GROUND, road.hex.GetHexSideByDirection(Direction.NE).terrainID);
		Assert.Same(upper, ground.GetStairwellUpLocation());
		// The ground level touches both the upper level and the road, but the upper level does not
		// touch the road: levels connect only within the building.
		Assert.True(ground.IsADJACENT(upper) && ground.IsADJACENT(road) && !upper.IsADJACENT(road));
		Assert.Equal(2, ((Building)upper.terrain).locations.Count);
		// The cost depends on the order of its arguments, 2 for road to house and 1 for house to
		// road.
		Assert.Equal(2f, ww2t.terrainChart.GetMF(road, ground));
		Assert.Equal(1f, ww2t.terrainChart.GetMF(ground, road));
		Assert.True(ww2t.terrainChart.IsConcealment(ww2t.map.GetLocationByID(11)));
		Assert.False(ww2t.terrainChart.IsConcealment(road));
		Assert.True(ground.hex.HasOpenGroundHexSide() && !ground.hex.IsOpenGroundForMovement());
	}

	[Fact]
	public void HexEditsChangeTheSelectedHexAndAreRefusedWithoutOne() {
		scene.Click("Edit Map");
		scene.Click("New Map");
		// With no hex selected the edit is refused and the hex stays bare.
		scene.Type("AddRoad dirtroad_0 0");
		Assert.Contains("log (error): Select a hex of the map first", Log());
		Assert.Equal("Hex 1 1: open", HexLine(1, 1));
		scene.Type("SelectHex 1 1");
		scene.Click("Rotate");
		Assert.Contains("log (error): Hex 1 1 has no road or building to rotate", Log());
		scene.Click("Add Road");
		// The toolbar no longer shows the hex tools after Add Road, so the edit ends the
		// selection; this is why every later edit selects the hex again first.
		Assert.Contains("Panel ToolBar: [Close Map] | [Save Map]", scene.Show());
		scene.Type("SelectHex 1 1");
		scene.Click("Rotate");
		// One Rotate turns the road by 60°, and its road hexside moves to NE.
		Assert.Equal("Hex 1 1: open, dirtroad_0 rotated 60°", HexLine(1, 1));
		Assert.Equal(Terrain2D.ID_ROAD, ww2t.map.GetHex(1, 1).GetHexSideByDirection(Direction.NE).terrainID);
		scene.Type("SelectHex 1 1");
		scene.Click("Add Building");
		scene.Type("SelectHex 1 1");
		scene.Click("Add Building");
		scene.Type("SelectHex 1 1");
		// The second Add Building made the upper level, and the first RemoveLocation takes it away
		// again; the ground level can't be removed that way, only with Remove Terrain.
		scene.Type("RemoveLocation");
		Assert.Equal("Hex 1 1: open, dirtroad_0 rotated 60°, woodenbuilding_0 scale 0.5", HexLine(1, 1));
		scene.Type("SelectHex 1 1");
		scene.Type("RemoveLocation");
		Assert.Contains("log (error): Hex 1 1 has only its ground level location", Log());
		scene.Click("Remove Terrain");
		Assert.Equal("Hex 1 1: open", HexLine(1, 1));
	}

	[Fact]
	public void AddWoodAndSetTerrainSetTheHexTerrainThatSaveMapKeeps() {
		scene.Click("Edit Map");
		scene.Click("New Map");
		scene.Type("AddWood");
		Assert.Contains("log (error): Select a hex of the map first", Log());
		scene.Type("SelectHex 1 1");
		Assert.True(scene.Click("Add Wood"));
		scene.Type("SelectHex 3 3");
		Assert.True(scene.Click("Set Terrain"));
		scene.Type("SelectHex 3 3");
		Assert.True(scene.Click("Set Terrain"));
		scene.Type("SelectHex 0 0");
		// An unknown terrain name is refused with an error, while "offboard" is accepted and
		// survives the save and reload below.
		scene.Type("SetTerrain swamp");
		Assert.Contains("log (error): Unknown hex terrain swamp", Log());
		scene.Type("SetTerrain offboard");
		scene.Click("Save Map");
		scene.Click("Close Map");
		scene.Type("LoadMap map1.map");
		Assert.Equal("Hex 1 1: woods", HexLine(1, 1));
		Assert.Equal("Hex 3 3: orchard", HexLine(3, 3));
		Assert.Equal("Hex 0 0: offboard", HexLine(0, 0));
	}

	[Fact]
	public void SelectingMarksHexesSidesVerticesAndLocationsAndEscapeClearsThem() {
		OpenVillage();
		scene.Type("SelectHex 0 0");
		// The Add forms extend the selection instead of replacing it, and the hex line then marks
		// the selected hex and its selected level 1.
		scene.Type("SelectHexAdd 3 2");
		scene.Type("SelectLocationAdd 38");
		Assert.Contains("[Add Building]", scene.Show());
		Assert.Equal("Hex 0 0: open, selected", HexLine(0, 0));
		Assert.Equal("Hex 3 2: open, woodenbuilding_0 scale 0.5, level 1, stairwell, selected, selected level 1", HexLine(3, 2));
		// The last number picks the hexside or vertex: hexside 0 is N and 1 is NE, vertex 3 is S
		// and 4 is SW.
		scene.Type("SelectHexSide 4 4 0");
		scene.Type("SelectHexSideAdd 4 4 1");
		// The plain SelectHexVertex 4 3 3 below replaces this vertex 2, so only S and SW are left
		// marked.
		scene.Type("SelectHexVertex 4 3 2");
		scene.Type("SelectHexVertex 4 3 3");
		scene.Type("SelectHexVertexAdd 4 3 4");
		Assert.Equal("Hex 4 4: open, selected hexside N, selected hexside NE", HexLine(4, 4));
		Assert.Equal("Hex 4 3: open, selected vertex S, selected vertex SW", HexLine(4, 3));
		scene.Type("SelectHex 0 0");
		Assert.Equal("Hex 0 0: open", HexLine(0, 0));
		scene.Key(KeyCode.Escape);
		Assert.DoesNotContain("selected", scene.Show());
		Assert.Contains("Panel ToolBar: [Close Map] | [Save Map]", scene.Show());
	}

	[Fact]
	public void ThePointerMovesTheCursorsAndClicksSelect() {
		OpenVillage();
		PlaceScenario();
		// Pointing without keys only moves the cursor; the hex, hexside or vertex under the
		// pointer gets its own kind of cursor.
		Point("Hex 1 1");
		Assert.Equal("Hex 1 1: open, hex cursor", HexLine(1, 1));
		Point("Hex 1 1/Hexside NW");
		Assert.Equal("Hex 1 1: open, hexside cursor NW", HexLine(1, 1));
		Point("Hex 1 1/Vertex NW", KeyCode.Mouse0);
		Assert.Equal("Hex 1 1: open, selected vertex NW, vertex cursor NW", HexLine(1, 1));
		Point("Hex 0 0", KeyCode.Mouse0);
		// With LeftShift held the click adds hex 0 4 to the selection, so hex 0 0 stays selected.
		Point("Hex 0 4", KeyCode.Mouse0, KeyCode.LeftShift);
		Assert.Equal("Hex 0 0: open, selected", HexLine(0, 0));
		Assert.Equal("Hex 0 4: open, selected, hex cursor", HexLine(0, 4));
		Point("Hex 2 2");
		// Hex 2 2 holds the smoke from PlaceScenario, so pointing there puts a counter cursor on
		// it.
		Assert.Equal("Hex 2 2: open, dirtroad_0, SmokeGrenade 0, counter cursor SmokeGrenade 0", HexLine(2, 2));
	}

	[Fact]
	public void TheMapToolBarHidesCountersAndObjectivesAndWatchesTheOpponent() {
		OpenVillage();
		PlaceScenario();
		Assert.Contains("Panel MapToolBar: [Show/Hide Counters [H]] | [Show/Hide Objectives [V]] | [Watch opponent [F]] | [Show Scenario Description]", scene.Show());
		Assert.Equal("Shows or hides the counters on the map", scene.Hover("Show/Hide Counters [H]"));
		Assert.Equal("Hex 2 2: open, dirtroad_0, SmokeGrenade 0", HexLine(2, 2));
		Assert.Equal("Hex 3 2: open, woodenbuilding_0 scale 0.5, level 1, stairwell, objective", HexLine(3, 2));
		// The H key and a click on the V button each toggle one layer; the counter and the
		// objective vanish from the hex lines.
		scene.Key(KeyCode.H);
		scene.Click("Show/Hide Objectives [V]");
		Assert.Equal("Hex 2 2: open, dirtroad_0", HexLine(2, 2));
		Assert.Equal("Hex 3 2: open, woodenbuilding_0 scale 0.5, level 1, stairwell", HexLine(3, 2));
		scene.Key(KeyCode.F);
		// A network command is a tab-separated string of side, command and arguments. While
		// watching, the defender's selection moves the map camera.
		ww2t.ParseNetworkCommandString(Scenario.SCENARIO_DEFENDER + "\tSelectHex\t4\t4");
		scene.Frames(1);
		Assert.Contains("Map Camera: 300 -346.4, size 273.2", scene.Show());
		scene.Key(KeyCode.D);
		ww2t.ParseNetworkCommandString(Scenario.SCENARIO_DEFENDER + "\tSelectHex\t0\t0");
		scene.Frames(1);
		Assert.Contains("Map Camera: 306.8 -346.4, size 273.2", scene.Show());
		scene.Key(KeyCode.Escape);
		Assert.True(scene.Click("Close Map"));
		Assert.DoesNotContain("MapToolBar", scene.Show());
	}

	[Fact]
	public void TheScenarioDescriptionDialogShowsTheScenarioOrThatThereIsNone() {
		OpenVillage();
		Assert.True(scene.Click("Show Scenario Description"));
		// With no scenario in the game the dialog says so; after PlaceScenario it shows the
		// scenario's description and its victory conditions.
		Assert.Contains("Scenario Description Dialog: No scenario loaded | [CLOSE]", scene.Show());
		Assert.True(scene.Click("CLOSE"));
		Assert.DoesNotContain("Scenario Description Dialog", scene.Show());
		PlaceScenario();
		scene.Click("Show Scenario Description");
		Assert.Contains("Scenario Description Dialog: A village | Take the building | [CLOSE]", scene.Show());
	}

	private LineOfSight LOS(int from, int to) {
		// Both ends are looked up by location id on the map that is open at the time.
		return new LineOfSight(ww2t, ww2t.map.GetLocationByID(from), ww2t.map.GetLocationByID(to));
	}

	[Fact]
	public void LineOfSightIsClearOverOpenGroundAlongAWoodsHexsideAndInTheSameHex() {
		OpenVillage();
		// Location 0 is hex 0 0 and 20 is hex 0 4, with only open ground between them, so there is
		// no hindrance. Location 10 is hex 0 2 and 12 is hex 2 2, with the line passing along the
		// woods of hex 1 2.
		Assert.True(LOS(0, 20).hasLOS);
		Assert.Equal(0, LOS(0, 20).hindranceDRM);
		Assert.True(LOS(10, 12).hasLOS);
		Assert.True(LOS(13, 38).hasLOS);
	}

	[Fact]
	public void LineOfSightIsBlockedByWoodsAndBuildingsUnlessSeenFromAnUpperLevel() {
		OpenVillage();
		// The line from 1 to 21 (hex 1 0 to hex 1 4) crosses the woods of hex 1 2, and the line
		// from 3 to 23 (hex 3 0 to hex 3 4) crosses the house in hex 3 2. The ground level 13
		// can't see hex 0 2, while the upper level 38 sees it in both directions.
		Assert.False(LOS(1, 21).hasLOS);
		Assert.False(LOS(3, 23).hasLOS);
		Assert.False(LOS(13, 10).hasLOS);
		Assert.True(LOS(38, 10).hasLOS);
		Assert.True(LOS(10, 38).hasLOS);
	}

	[Fact]
	public void LineOfSightThroughAnOrchardIsHindered() {
		OpenVillage();
		// The line from 4 to 24 (hex 4 0 to hex 4 4) passes the orchard of hex 4 2, which hinders
		// but does not block it, for a DRM of 1.
		LineOfSight los = LOS(4, 24);
		Assert.True(los.hasLOS);
		Assert.Equal(1, los.hindranceDRM);
	}
}
