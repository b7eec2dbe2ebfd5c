/// <summary>
/// The infantry fire table, the chart fire attacks are resolved on. It is a fact of the scenario
/// player, loaded when the player opens.
/// </summary>
public class InfantryFireTable : AbstractFact {
	/// <summary>
	/// The chart's data file is not read yet: the table comes without data.
	/// </summary>
	public static InfantryFireTable LoadChart(ViewManager vM) {
		return new InfantryFireTable();
	}

	/// <summary>
	/// Drops the chart's data; there is none loaded yet.
	/// </summary>
	public void UnloadChart() {
	}
}
