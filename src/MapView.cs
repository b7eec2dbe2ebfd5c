using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The view of the map: its camera, the cursors on hexes, hexsides, vertices and counters, and
/// what is drawn over the map (counters, objectives, lines of sight, rout paths).
/// </summary>
public class MapView : AbstractView {
	public Camera mapCamera;
	/// <summary>
	/// Whether the counters show; MapInput hit-tests them only then.
	/// </summary>
	public bool areCountersVisible = true;

	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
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
		throw new NotImplementedException();
	}

	public void HideHexCursorPosition() {
		throw new NotImplementedException();
	}

	public void ShowHexSideCursor(HexSide hexSide) {
		throw new NotImplementedException();
	}

	public void HideHexSideCursor() {
		throw new NotImplementedException();
	}

	public void ShowHexVertexCursor(HexVertex hexVertex) {
		throw new NotImplementedException();
	}

	public void HideHexVertexCursor() {
		throw new NotImplementedException();
	}

	public void ShowCounterCursor(Counter counter) {
		throw new NotImplementedException();
	}

	public void HideCounterCursor() {
		throw new NotImplementedException();
	}

	public void ShowHideCounters(string item) {
		throw new NotImplementedException();
	}

	public void ShowHideVictoryConditions(string item) {
		throw new NotImplementedException();
	}

	/// <summary>
	/// Switches following the opponent's moves with the camera on or off; item is the label of
	/// the button that shows it.
	/// </summary>
	public void WatchOpponent(string item) {
		throw new NotImplementedException();
	}

	public void WatchOpponentOff(string item) {
		throw new NotImplementedException();
	}

	public void ClearLineOfSights() {
		throw new NotImplementedException();
	}

	public void RefreshRoutPaths(Dictionary<int, List<Location>> paths) {
		throw new NotImplementedException();
	}
}
