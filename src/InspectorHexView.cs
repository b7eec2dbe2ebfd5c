using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hex inspector: a button for each location of the inspected hex with its terrain, level and
/// the side controlling it, and the setup areas it lies in, each with a show and a select button
/// (InspectorHexInput sends the clicks). A shown setup area lists its locations and concealment
/// points.
/// </summary>
public class InspectorHexView : InspectorView {
	/// <summary>
	/// The location id shown in each column.
	/// </summary>
	public Dictionary<int, int> locationColsToID = new Dictionary<int, int>();

	private Hex hex;
	private List<int> shownSetupAreas = new List<int>();

	/// <summary>
	/// Shows the hex's locations, or nothing for null.
	/// </summary>
	public void InspectHex(Hex hex_) {
		hex = hex_;
		foreach (Transform child in transform) {
			Destroy(child.gameObject);
		}
		locationColsToID.Clear();
		if (hex == null) {
			return;
		}
		InspectorHexInput input = GetComponent<InspectorHexInput>();
		AddText("Hex " + hex.x + " " + hex.y);
		List<int> ids = new List<int>();
		foreach (Location location in hex.locations) {
			int col = locationColsToID.Count;
			locationColsToID.Add(col, location.id);
			ids.Add(location.id);
			AddButton("Location " + location.id, input).onClick.AddListener(delegate { input.Clicked(col); });
			AddText(location.terrain.name + " level " + location.level + (location.control != null ? " controlled by " + location.control : string.Empty));
		}
		// the map editor has no scenario, so no setup areas
		if (vM.game.ww2t.scenario == null) {
			return;
		}
		foreach (Counter counter in vM.game.ww2t.scenario.counters) {
			if (counter.Is(typeof(SetupArea)) && ((SetupArea)counter).locationIDs.Exists(ids.Contains)) {
				SetupArea setupArea = (SetupArea)counter;
				AddText("Setup Area " + setupArea.id + (shownSetupAreas.Contains(setupArea.id) ? ": locations " + string.Join(" ", setupArea.locationIDs) + ", concealment points " + setupArea.concealmentPoints : string.Empty));
				AddButton("Show Setup Area " + setupArea.id, input).onClick.AddListener(delegate { input.ClickedSetupAreaShow(setupArea.id); });
				AddButton("Select Setup Area " + setupArea.id, input).onClick.AddListener(delegate { input.ClickedSetupAreaSelect(setupArea.id); });
			}
		}
	}

	/// <summary>
	/// Shows or hides the setup area's locations and concealment points.
	/// </summary>
	public void ShowHideSetupArea(int setupAreaID) {
		if (!shownSetupAreas.Remove(setupAreaID)) {
			shownSetupAreas.Add(setupAreaID);
		}
		InspectHex(hex);
	}
}
