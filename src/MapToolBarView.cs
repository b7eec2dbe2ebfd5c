using System;

/// <summary>
/// The tool bar over the map: show or hide counters and objectives, watch the opponent, show the
/// scenario description.
/// </summary>
public class MapToolBarView : AbstractView {
	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}

	public void ShowMapToolBarTooltip(string item) {
		throw new NotImplementedException();
	}
}
