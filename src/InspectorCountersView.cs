using System.Collections.Generic;

/// <summary>
/// The counters inspector: the inspected player counters in rows and columns, with a tab for each
/// side (InspectorCountersInput sends the clicks).
/// </summary>
public class InspectorCountersView : AbstractView {
	/// <summary>
	/// The counter id shown in each cell, keyed by KeyPair(row, column).
	/// </summary>
	public Dictionary<KeyPair, int> counterRowsColsToID = new Dictionary<KeyPair, int>();

	/// <summary>
	/// Shows the counters, or nothing for an empty list.
	/// </summary>
	public void InspectCounters(List<PlayerCounter> playerCounters) {
		throw new System.NotImplementedException();
	}

	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}
}
