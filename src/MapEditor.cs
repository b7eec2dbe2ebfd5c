using System;

/// <summary>
/// The map editor, open while WW2T is in MapEditor mode: it takes the editor's actions (new,
/// select, save and close a map, add and remove terrain) and shows its menu.
/// </summary>
public class MapEditor : AbstractFact {
	public override void IsInitialized() {
		vM.Display("EnableMapEditorMenu", null);
	}

	public override void Remove() {
		if (ww2t.map != null) {
			ww2t.Remove(ww2t.map);
			ww2t.map = null;
		}
	}

	public void Command_NewMap(string actor, string x, string y) {
		throw new NotImplementedException();
	}

	public void Command_SelectMap(string actor) {
		throw new NotImplementedException();
	}

	public void Command_CloseMap(string actor) {
		throw new NotImplementedException();
	}

	public void Command_SaveMap(string actor) {
		throw new NotImplementedException();
	}

	public void Command_AddBuilding(string actor, string name, string templateID, string value1, string value2) {
		throw new NotImplementedException();
	}

	public void Command_AddRoad(string actor, string templateID, string value) {
		throw new NotImplementedException();
	}

	public void Command_RotateTerrainDefault(string actor) {
		throw new NotImplementedException();
	}

	public void Command_RemoveLocation(string actor) {
		throw new NotImplementedException();
	}

	public void Command_RemoveTerrain(string actor) {
		throw new NotImplementedException();
	}
}
