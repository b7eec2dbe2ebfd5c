using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The view of the map: while a map is shown it is the scene root "Map" with one object per hex
/// ("Hex x y", a collider on the terrain layer), six hexside and six vertex colliders in each,
/// and on each hex the sprites of what is drawn there: its terrain pieces (a blank sprite named
/// after the template), building levels and stairwell, the selection, targets, objectives and
/// the counters (with colliders on the counter layer). Every frame it redraws the hexes whose
/// drawing changed. It also holds the camera, the hex, hexside, vertex and counter cursors that
/// MapInput moves, and starts MapInput.
/// </summary>
public class MapView : AbstractView {
	/// <summary>
	/// Centre to corner of a hex in world units; hexes are flat topped, north up.
	/// </summary>
	public static float HEX_RADIUS = 50;

	public Camera mapCamera;
	/// <summary>
	/// Whether the counters show; MapInput hit-tests them only then.
	/// </summary>
	public bool areCountersVisible = true;
	/// <summary>
	/// Whether the objectives of the scenario's victory condition show.
	/// </summary>
	public bool areObjectivesVisible = true;
	/// <summary>
	/// Whether the camera follows the hex the opponent selects.
	/// </summary>
	public bool isWatchingOpponent;
	/// <summary>
	/// The setup areas whose locations are marked.
	/// </summary>
	private List<SetupArea> shownSetupAreas = new List<SetupArea>();

	private Map map;
	private GameObject mapRoot;
	private Dictionary<Hex, GameObject> hexObjects = new Dictionary<Hex, GameObject>();
	private Dictionary<Hex, string> drawings = new Dictionary<Hex, string>();
	private Dictionary<Hex, List<GameObject>> drawnObjects = new Dictionary<Hex, List<GameObject>>();
	private GameObject hexCursor;
	private GameObject hexSideCursor;
	private GameObject hexVertexCursor;
	private GameObject counterCursor;
	private Dictionary<Location, int> routSteps = new Dictionary<Location, int>();

	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}

	public void ShowMap(Map map_) {
		map = map_;
		mapRoot = new GameObject("Map");
		foreach (Hex hex in map.hexagons) {
			GameObject hexObject = Collider(mapRoot, "Hex " + hex.x + " " + hex.y, Centre(hex), Game.LAYER_MASK_MAP_TERRAIN, HEX_RADIUS * Mathf.Sqrt(3) / 2);
			hexObject.AddComponent<TerrainLinecastIdentifier>().location = hex.GetLocation();
			hexObjects.Add(hex, hexObject);
			drawnObjects.Add(hex, new List<GameObject>());
			foreach (HexSide hexSide in hex.hexSides) {
				TerrainLinecastIdentifier identifier = Collider(hexObject, "Hexside " + hexSide.direction, SideOffset(hexSide.direction), Game.LAYER_MASK_MAP_COLLIDER, HEX_RADIUS / 4).AddComponent<TerrainLinecastIdentifier>();
				identifier.type = TerrainLinecastIdentifierType.HexSide;
				identifier.hexSide = hexSide;
			}
			foreach (HexVertex hexVertex in hex.hexVertices) {
				TerrainLinecastIdentifier identifier = Collider(hexObject, "Vertex " + hexVertex.direction, VertexOffset(hexVertex.direction), Game.LAYER_MASK_MAP_COLLIDER, HEX_RADIUS / 5).AddComponent<TerrainLinecastIdentifier>();
				identifier.type = TerrainLinecastIdentifierType.HexVertex;
				identifier.hexVertex = hexVertex;
			}
		}
		hexCursor = Cursor("hex cursor");
		hexSideCursor = Cursor("hexside cursor");
		hexVertexCursor = Cursor("vertex cursor");
		counterCursor = Cursor("counter cursor");
		Vector3 corner = Centre(map.GetHex(map.dimX - 1, map.dimY - 1));
		mapCamera.transform.position = new Vector3(corner.x / 2, corner.y / 2, -10);
		mapCamera.orthographicSize = Mathf.Max(-corner.y, corner.x * Screen.height / Screen.width) / 2 + HEX_RADIUS * 2;
		vM.game.iM.CreateMapInput().SetMapAndView(map, this);
	}

	public void HideMap() {
		Destroy(mapRoot);
		vM.game.iM.DestroyMapInput();
		map = null;
		hexObjects.Clear();
		drawings.Clear();
		drawnObjects.Clear();
		shownSetupAreas.Clear();
	}

	/// <summary>
	/// Redraws the hexes whose drawing changed, and follows the opponent's selected hex.
	/// </summary>
	void Update() {
		if (map == null) {
			return;
		}
		WW2T ww2t = vM.game.ww2t;
		foreach (Hex hex in map.hexagons) {
			List<Tuple<string, Vector3, int, float, Counter>> items = Drawing(ww2t, hex);
			string drawing = string.Join("|", items);
			string shown;
			if (drawings.TryGetValue(hex, out shown) && shown == drawing) {
				continue;
			}
			drawings[hex] = drawing;
			foreach (GameObject drawn in drawnObjects[hex]) {
				Destroy(drawn);
			}
			drawnObjects[hex].Clear();
			foreach (Tuple<string, Vector3, int, float, Counter> item in items) {
				GameObject drawn = Sprite(hexObjects[hex], item.Item1, item.Item1, item.Item2);
				drawn.transform.localEulerAngles = new Vector3(0, 0, -item.Item3);
				drawn.transform.localScale = Vector3.one * item.Item4;
				if (item.Item5 != null) {
					drawn.layer = Game.LAYER_MASK_PLAYER_COUNTER;
					drawn.AddComponent<BoxCollider2D>().size = Vector2.one * HEX_RADIUS;
					drawn.AddComponent<CounterRaycastIdentifier>().counterID = item.Item5.id;
				}
				drawnObjects[hex].Add(drawn);
			}
		}
		Hex watched = ww2t.selection.GetHex(ww2t.guiActor == WW2T.ACTOR_DEFENDER ? WW2T.ACTOR_ATTACKER : WW2T.ACTOR_DEFENDER);
		if (isWatchingOpponent && watched != null) {
			mapCamera.transform.position = Centre(watched) + new Vector3(0, 0, mapCamera.transform.position.z);
		}
	}

	/// <summary>
	/// What is drawn on the hex, in order: name (of the object and its sprite), offset from the
	/// hex centre, clockwise rotation, scale, and the counter of a counter's sprite.
	/// </summary>
	private List<Tuple<string, Vector3, int, float, Counter>> Drawing(WW2T ww2t, Hex hex) {
		List<Tuple<string, Vector3, int, float, Counter>> items = new List<Tuple<string, Vector3, int, float, Counter>>();
		items.Add(Tuple.Create(hex.terrain.name, Vector3.zero, 0, 1f, (Counter)null));
		if (hex.roadTemplate != null) {
			items.Add(Tuple.Create(hex.roadTemplate, Vector3.zero, hex.roadRotation, 1f, (Counter)null));
		}
		if (hex.building != null) {
			items.Add(Tuple.Create(hex.building.template, Vector3.zero, hex.building.rotation, hex.building.scale, (Counter)null));
			for (int level = 1; level < hex.building.levels; level++) {
				items.Add(Tuple.Create("level " + level, Vector3.zero, 0, 1f, (Counter)null));
			}
			if (hex.building.stairwell) {
				items.Add(Tuple.Create("stairwell", Vector3.zero, 0, 1f, (Counter)null));
			}
		}
		if (hex.isTarget) {
			items.Add(Tuple.Create("target", Vector3.zero, 0, 1f, (Counter)null));
		}
		foreach (KeyValuePair<Location, int> routStep in routSteps) {
			if (routStep.Key.hex == hex) {
				items.Add(Tuple.Create("rout path step " + routStep.Value + Level(routStep.Key), Vector3.zero, 0, 1f, (Counter)null));
			}
		}
		Selection selection = ww2t.selection;
		foreach (Location location in selection.GetLocations(ww2t.guiActor)) {
			if (location.hex == hex) {
				items.Add(Tuple.Create("selected" + Level(location), Vector3.zero, 0, 1f, (Counter)null));
			}
		}
		foreach (HexSide hexSide in selection.GetHexSides(ww2t.guiActor)) {
			if (hexSide.hex == hex) {
				items.Add(Tuple.Create("selected hexside " + hexSide.direction, SideOffset(hexSide.direction), 0, 1f, (Counter)null));
			}
		}
		foreach (HexVertex hexVertex in selection.GetHexVertices(ww2t.guiActor)) {
			if (hexVertex.hex == hex) {
				items.Add(Tuple.Create("selected vertex " + hexVertex.direction, VertexOffset(hexVertex.direction), 0, 1f, (Counter)null));
			}
		}
		if (areObjectivesVisible && ww2t.scenario != null && ww2t.scenario.victoryCondition is LocationControlVictoryCondition) {
			foreach (Location location in hex.locations) {
				if (((LocationControlVictoryCondition)ww2t.scenario.victoryCondition).locationIDs.Contains(location.id)) {
					items.Add(Tuple.Create("objective" + Level(location) + (location.control != null ? " controlled by " + location.control : ""), Vector3.zero, 0, 1f, (Counter)null));
				}
			}
		}
		foreach (SetupArea setupArea in shownSetupAreas) {
			foreach (Location location in hex.locations) {
				if (setupArea.locationIDs.Contains(location.id)) {
					items.Add(Tuple.Create("setup area " + setupArea.id + Level(location), Vector3.zero, 0, 1f, (Counter)null));
				}
			}
		}
		if (areCountersVisible) {
			// the stack is drawn from the bottom up, in the order of the player counters' sorting
			foreach (Counter counter in hex.counters.OrderBy(c => c is PlayerCounter ? ((PlayerCounter)c).GetSorting() : 0)) {
				if (!(counter is SetupArea && ((SetupArea)counter).isHidden) && !IsHiddenFromPlayer(ww2t, counter)) {
					items.Add(Tuple.Create(IsConcealedFromPlayer(ww2t, counter) ? "concealed " + ((Unit)counter).owner : CounterName(counter), Vector3.zero, 0, 1f, counter));
				}
			}
		}
		return items;
	}

	/// <summary>
	/// In play, the player at the screen sees no hidden enemy unit, and a concealed one only as a
	/// concealment counter, nor the weapons either holds (on the map and in the counters inspector).
	/// </summary>
	public static bool IsHiddenFromPlayer(WW2T ww2t, Counter counter) {
		Infantry holder = counter is SupportWeapon ? ((SupportWeapon)counter).isPossessedByInfantry : null;
		return IsEnemyUnit(ww2t, counter) && ((Unit)counter).IsHidden() || holder != null && (IsHiddenFromPlayer(ww2t, holder) || IsConcealedFromPlayer(ww2t, holder));
	}

	public static bool IsConcealedFromPlayer(WW2T ww2t, Counter counter) {
		return IsEnemyUnit(ww2t, counter) && ((Unit)counter).IsConcealed();
	}

	private static bool IsEnemyUnit(WW2T ww2t, Counter counter) {
		return ww2t.ww2tmode == WW2TMode.Scenario && counter is Unit && ((Unit)counter).owner != ww2t.guiActor;
	}

	private static string Level(Location location) {
		return location.level > 0 ? " level " + location.level : "";
	}

	private static string CounterName(Counter counter) {
		Location location = counter is PlayerCounter ? ((PlayerCounter)counter).location : counter is MapCounter ? ((MapCounter)counter).location : null;
		return counter.GetType().Name + " " + counter.id + (counter is PlayerCounter ? " " + ((PlayerCounter)counter).owner : "") + (location != null ? Level(location) : "");
	}

	private static Vector3 Centre(Hex hex) {
		return new Vector3(hex.x * 1.5f * HEX_RADIUS, -(hex.y + 0.5f * (hex.x & 1)) * Mathf.Sqrt(3) * HEX_RADIUS, 0);
	}

	/// <summary>
	/// The middle of the hexside, from the hex centre: N is straight up, the others clockwise.
	/// </summary>
	private static Vector3 SideOffset(Direction direction) {
		return Polar(90 - 60 * (int)direction, HEX_RADIUS * Mathf.Sqrt(3) / 2);
	}

	/// <summary>
	/// The corner at the clockwise end of the hexside of the same direction.
	/// </summary>
	private static Vector3 VertexOffset(Direction direction) {
		return Polar(60 - 60 * (int)direction, HEX_RADIUS);
	}

	private static Vector3 Polar(float degrees, float radius) {
		double radians = degrees * Math.PI / 180;
		return new Vector3((float)Math.Cos(radians) * radius, (float)Math.Sin(radians) * radius, 0);
	}

	private static GameObject Collider(GameObject parent, string name, Vector3 localPosition, int layer, float radius) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = localPosition;
		go.layer = layer;
		go.AddComponent<CircleCollider2D>().radius = radius;
		return go;
	}

	/// <summary>
	/// An object with a blank sprite named after the template.
	/// </summary>
	private static GameObject Sprite(GameObject parent, string name, string template, Vector3 localPosition) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = localPosition;
		go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(template);
		return go;
	}

	private GameObject Cursor(string template) {
		GameObject cursor = Sprite(mapRoot, template, template, Vector3.zero);
		cursor.SetActive(false);
		return cursor;
	}

	/// <summary>
	/// Shows the cursor on the hex at the offset, named with what it points at.
	/// </summary>
	private void Place(GameObject cursor, string name, Hex hex, Vector3 offset) {
		cursor.name = name;
		cursor.transform.SetParent(hexObjects[hex].transform, false);
		cursor.transform.SetAsLastSibling();
		cursor.transform.localPosition = offset;
		cursor.SetActive(true);
	}

	public void MoveCamera(Vector3 move) {
		mapCamera.transform.position += move;
	}

	public void ZoomCameraKeyboard(float zoom) {
		mapCamera.orthographicSize = zoom;
	}

	public void ZoomCameraMouseWheel(float zoom) {
		mapCamera.orthographicSize = zoom;
	}

	public void SetHexCursorPosition(Hex hex) {
		Place(hexCursor, "hex cursor", hex, Vector3.zero);
	}

	public void HideHexCursorPosition() {
		hexCursor.SetActive(false);
	}

	public void ShowHexSideCursor(HexSide hexSide) {
		Place(hexSideCursor, "hexside cursor " + hexSide.direction, hexSide.hex, SideOffset(hexSide.direction));
	}

	public void HideHexSideCursor() {
		hexSideCursor.SetActive(false);
	}

	public void ShowHexVertexCursor(HexVertex hexVertex) {
		Place(hexVertexCursor, "vertex cursor " + hexVertex.direction, hexVertex.hex, VertexOffset(hexVertex.direction));
	}

	public void HideHexVertexCursor() {
		hexVertexCursor.SetActive(false);
	}

	public void ShowCounterCursor(Counter counter) {
		Place(counterCursor, "counter cursor " + CounterName(counter), counter.hex, Vector3.zero);
	}

	public void HideCounterCursor() {
		counterCursor.SetActive(false);
	}

	public void ShowHideCounters(string item) {
		areCountersVisible = !areCountersVisible;
	}

	public void ShowHideVictoryConditions(string item) {
		areObjectivesVisible = !areObjectivesVisible;
	}

	/// <summary>
	/// Marks the setup area's locations on the map, or takes the marks away when they show.
	/// </summary>
	public void ShowHideSetupArea(int setupAreaID) {
		SetupArea setupArea = (SetupArea)vM.game.ww2t.scenario.GetCounterByID(setupAreaID);
		if (!shownSetupAreas.Remove(setupArea)) {
			shownSetupAreas.Add(setupArea);
		}
	}

	/// <summary>
	/// Switches following the opponent's moves with the camera on or off; item is the label of
	/// the button that shows it.
	/// </summary>
	public void WatchOpponent(string item) {
		isWatchingOpponent = !isWatchingOpponent;
	}

	public void WatchOpponentOff(string item) {
		isWatchingOpponent = false;
	}

	/// <summary>
	/// Lines of sight are not drawn on this map, so there are none to clear when a fire phase ends.
	/// </summary>
	public void ClearLineOfSights() {
	}

	/// <summary>
	/// Keeps the cheapest rout paths to draw: every location of a path after its start shows the
	/// step it is on.
	/// </summary>
	public void RefreshRoutPaths(Dictionary<int, List<Location>> paths) {
		routSteps.Clear();
		foreach (List<Location> path in paths.Values) {
			for (int step = 1; step < path.Count; step++) {
				routSteps[path[step]] = step;
			}
		}
	}
}
