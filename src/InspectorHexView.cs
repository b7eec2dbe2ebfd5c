using System.Collections.Generic;

/// <summary>
/// The hex inspector: one column for each location of the inspected hex, and the setup areas it
/// lies in, each with a show and a select button (InspectorHexInput sends the clicks).
/// </summary>
public class InspectorHexView : AbstractView {
	/// <summary>
	/// The location id shown in each column.
	/// </summary>
	public Dictionary<int, int> locationColsToID = new Dictionary<int, int>();

	/// <summary>
	/// Shows the hex's locations, or nothing for null.
	/// </summary>
	public void InspectHex(Hex hex) {
		throw new System.NotImplementedException();
	}

	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}
}
