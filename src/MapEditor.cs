using System.IO;

/// <summary>
/// The map editor, open while WW2T is in MapEditor mode: it takes the editor's actions (new,
/// select, load, save and close a map, change the terrain of the selected hex) and shows its
/// menu: the map menu while no map is open, the loaded map menu, the hex menu while a hex is
/// selected.
/// </summary>
public class MapEditor : AbstractFact {
	/// <summary>
	/// Rotate turns a road or building clockwise by one hexside.
	/// </summary>
	public static int ROTATION_DEFAULT = 60;
	/// <summary>
	/// The base terrains of a hex, in the order Set Terrain steps through them.
	/// </summary>
	public static string[] HEX_TERRAINS = { "open", "woods", "orchard", "offboard" };

	public override void IsInitialized() {
		vM.Display("EnableMapEditorMenu", null);
	}

	public override void Remove() {
		if (ww2t.map != null) {
			ww2t.Remove(ww2t.map);
			ww2t.map = null;
		}
		ww2t.selection.DeselectAll();
	}

	/// <summary>
	/// A new map of open ground, x columns by y rows, named mapN.map after the first N not taken
	/// in the maps folder.
	/// </summary>
	public void Command_NewMap(string actor, string x, string y) {
		Map map = new Map(int.Parse(x), int.Parse(y));
		int n = 1;
		while (File.Exists(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MAPS], "map" + n + ".map"))) {
			n++;
		}
		map.name = "map" + n + ".map";
		Open(map);
	}

	public void Command_SelectMap(string actor) {
		vM.fileInspector.SetActive(true);
		vM.Display("EnableMapLoadMenu", Game.CONFIG[Game.CONFIG_DIR_MAPS]);
	}

	public void Command_LoadMap(string actor, string filename) {
		Map map = Map.LoadMap(filename, vM);
		if (map != null) {
			vM.fileInspector.SetActive(false);
			Open(map);
		}
	}

	private void Open(Map map) {
		ww2t.map = map;
		ww2t.Add(map);
		ShowMenu(WW2T.ACTOR_ENGINE);
	}

	public void Command_CloseMap(string actor) {
		ww2t.Remove(ww2t.map);
		ww2t.map = null;
		ww2t.selection.DeselectAll();
		ShowMenu(actor);
	}

	public void Command_SaveMap(string actor) {
		ww2t.map.Save();
		vM.Log("Map saved as " + ww2t.map.name);
	}

	/// <summary>
	/// Puts a building of the kind name, drawn with the template at the scale and turned
	/// clockwise by rotation degrees, on the selected hex; on a hex that has a building already, it
	/// adds a level on top, reached by a stairwell.
	/// </summary>
	public void Command_AddBuilding(string actor, string name, string templateID, string scale, string rotation) {
		Hex hex = GetSelectedHex(actor);
		if (hex == null) {
			return;
		}
		if (hex.building == null) {
			hex.building = new Building { name = name, template = templateID, scale = float.Parse(scale, System.Globalization.CultureInfo.InvariantCulture),
				rotation = (int)float.Parse(rotation, System.Globalization.CultureInfo.InvariantCulture) };
		}
		else {
			hex.building.levels++;
			hex.building.stairwell = true;
		}
		Changed(actor, hex, "Building " + hex.building.template + " with " + hex.building.levels + " level(s)");
	}

	/// <summary>
	/// Puts a road drawn with the template, turned clockwise by rotation degrees, on the selected hex.
	/// </summary>
	public void Command_AddRoad(string actor, string templateID, string rotation) {
		Hex hex = GetSelectedHex(actor);
		if (hex == null) {
			return;
		}
		hex.roadTemplate = templateID;
		hex.roadRotation = int.Parse(rotation);
		Changed(actor, hex, "Road " + templateID);
	}

	/// <summary>
	/// Makes the selected hex woods.
	/// </summary>
	public void Command_AddWood(string actor) {
		Command_SetTerrain(actor, "woods");
	}

	/// <summary>
	/// Steps the base terrain of the selected hex to the next of HEX_TERRAINS.
	/// </summary>
	public void Command_SetTerrain(string actor) {
		Hex hex = GetSelectedHex(actor);
		if (hex != null) {
			Command_SetTerrain(actor, HEX_TERRAINS[(System.Array.IndexOf(HEX_TERRAINS, hex.terrain.name) + 1) % HEX_TERRAINS.Length]);
		}
	}

	/// <summary>
	/// Sets the base terrain of the selected hex to the one of HEX_TERRAINS named.
	/// </summary>
	public void Command_SetTerrain(string actor, string name) {
		Hex hex = GetSelectedHex(actor);
		if (hex == null) {
			return;
		}
		if (System.Array.IndexOf(HEX_TERRAINS, name) < 0) {
			vM.Log("Unknown hex terrain " + name, Game.LOG_TYPE_ERROR);
			return;
		}
		hex.terrain = ww2t.map.GetTerrain(name);
		Changed(actor, hex, "Terrain " + name);
	}

	/// <summary>
	/// Turns the road and the building of the selected hex clockwise by ROTATION_DEFAULT.
	/// </summary>
	public void Command_RotateTerrainDefault(string actor) {
		Hex hex = GetSelectedHex(actor);
		if (hex == null) {
			return;
		}
		if (hex.roadTemplate == null && hex.building == null) {
			vM.Log("Hex " + hex.x + " " + hex.y + " has no road or building to rotate", Game.LOG_TYPE_ERROR);
			return;
		}
		if (hex.roadTemplate != null) {
			hex.roadRotation = (hex.roadRotation + ROTATION_DEFAULT) % 360;
		}
		if (hex.building != null) {
			hex.building.rotation = (hex.building.rotation + ROTATION_DEFAULT) % 360;
		}
		Changed(actor, hex, "Rotated");
	}

	/// <summary>
	/// Takes the top level off the building of the selected hex.
	/// </summary>
	public void Command_RemoveLocation(string actor) {
		Hex hex = GetSelectedHex(actor);
		if (hex == null) {
			return;
		}
		if (hex.locations.Count == 1) {
			vM.Log("Hex " + hex.x + " " + hex.y + " has only its ground level location", Game.LOG_TYPE_ERROR);
			return;
		}
		ww2t.selection.GetLocations(actor).Remove(hex.locations[hex.locations.Count - 1]);
		hex.building.levels--;
		hex.building.stairwell = hex.building.levels > 1;
		Changed(actor, hex, "Location removed");
	}

	/// <summary>
	/// Takes the road and the building off the selected hex, leaving open ground.
	/// </summary>
	public void Command_RemoveTerrain(string actor) {
		Hex hex = GetSelectedHex(actor);
		if (hex == null) {
			return;
		}
		ww2t.selection.GetLocations(actor).RemoveAll(location => location.hex == hex && location.level > 0);
		hex.terrain = ww2t.map.terrainByID[Terrain2D.ID_OPEN_GROUND];
		hex.roadTemplate = null;
		hex.roadRotation = 0;
		hex.building = null;
		Changed(actor, hex, "Terrain removed");
	}

	public void Command_SelectHex(string actor, string x_, string y_) {
		ShowMenu(actor);
	}

	public void Command_SelectHexAdd(string actor, string x_, string y_) {
		ShowMenu(actor);
	}

	public void Command_SelectLocationAdd(string actor, string id_) {
		ShowMenu(actor);
	}

	public void Command_DeselectAll(string actor) {
		ShowMenu(actor);
	}

	/// <summary>
	/// The actor's selected hex; with none, logs why the action is refused and gives null.
	/// </summary>
	private Hex GetSelectedHex(string actor) {
		Hex hex = ww2t.selection.GetHex(actor);
		if (hex == null) {
			vM.Log("Select a hex of the map first", Game.LOG_TYPE_ERROR);
		}
		return hex;
	}

	/// <summary>
	/// Shows the edit, and lets the hex go, so the loaded map's menu (Save Map, Close Map) is back.
	/// </summary>
	private void Changed(string actor, Hex hex, string what) {
		ww2t.map.Refresh();
		vM.Log(what + " in hex " + hex.x + " " + hex.y);
		ww2t.selection.DeselectAllLocations(actor);
		ShowMenu(actor);
	}

	private void ShowMenu(string actor) {
		if (ww2t.map == null) {
			vM.Display("EnableMapEditorMenu", null);
		}
		else if (ww2t.selection.GetHex(actor) != null) {
			vM.Display("EnableMapEditorSelectionHexMenu", null);
		}
		else {
			vM.Display("EnableMapEditorLoadedMenu", null);
		}
	}
}
