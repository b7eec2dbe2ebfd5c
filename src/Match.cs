using System.Xml.Serialization;

/// <summary>
/// A match being played: its name, the scenario it plays and the side of its host. Added to WW2T,
/// it makes its scenario the current one.
/// </summary>
public class Match : AbstractFact {
	public string name;
	public string scenarioName;
	public string scenarioFileName;
	/// <summary>
	/// The side the player who created or hosts the match plays.
	/// </summary>
	public string hostRole;
	/// <summary>
	/// A transient match is built for one session (online, or the LAN client) and not kept.
	/// </summary>
	public bool isTransient;
	public string lastSave;
	public string lastAutosave;
	[XmlIgnore]
	public Scenario scenario;

	public Match() {
	}

	public Match(string name_, string scenarioName_, string role_) {
		name = name_;
		scenarioName = scenarioName_;
		hostRole = role_;
		isTransient = false;
	}

	public Match(string name_, string scenarioFileName_, string role_, bool isTransient_) {
		name = name_;
		scenarioFileName = scenarioFileName_;
		hostRole = role_;
		isTransient = isTransient_;
	}

	public override void IsInitialized() {
		base.IsInitialized();
		ww2t.scenario = scenario;
		ww2t.Add(scenario);
	}

	public override void Remove() {
		ww2t.Remove(scenario);
	}

	/// <summary>
	/// Reads the match file and its scenario (from the autosave folder when asked).
	/// </summary>
	public static Match Load(ViewManager vM, string filename, ref string scenarioMD5, bool fromAutosave) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Writes the match and its scenario, to the autosave folder when autosave is set.
	/// </summary>
	public static void Save(Match match, ViewManager vM, ref string scenarioMD5, bool autosave) {
		throw new System.NotImplementedException();
	}

	public static void SaveAs(Match match, string filename, ViewManager vM, ref string scenarioMD5) {
		throw new System.NotImplementedException();
	}
}
