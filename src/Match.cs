using System.IO;
using System.Xml.Serialization;

/// <summary>
/// A match being played: its name, the scenario it plays and the side of its host. Added to WW2T,
/// it makes its scenario the current one. Its file in the matches folder (named as the match) is
/// its XML; the state of its scenario is saved as a scenario file named SAVE_PREFIX + its name, in
/// the scenarios folder (its last save) and in the autosave folder (its last autosave).
/// </summary>
public class Match : AbstractFact {
	public static string SAVE_PREFIX = "save-";

	public string name;
	/// <summary>
	/// Both hold the file name of the scenario the match plays, as the other player of a network
	/// game loads it: a new match's scenario file, and once loaded the file it was loaded from.
	/// </summary>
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
		scenarioName = scenarioFileName_;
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
		Match match = (Match)Game.DeserializeObject(File.ReadAllBytes(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MATCHES], filename)), new XmlSerializer(typeof(Match)));
		match.scenarioName = fromAutosave ? match.lastAutosave : match.lastSave;
		match.scenarioFileName = match.scenarioName;
		match.scenario = Scenario.LoadScenario(match.scenarioFileName, vM, ref scenarioMD5, Game.CONFIG[fromAutosave ? Game.CONFIG_DIR_AUTOSAVE : Game.CONFIG_DIR_SCENARIOS]);
		return match;
	}

	/// <summary>
	/// Writes the match and its scenario, to the autosave folder when autosave is set.
	/// </summary>
	public static void Save(Match match, ViewManager vM, ref string scenarioMD5, bool autosave) {
		string file = SAVE_PREFIX + match.name;
		Scenario.SaveScenario(match.scenario, Game.CONFIG[autosave ? Game.CONFIG_DIR_AUTOSAVE : Game.CONFIG_DIR_SCENARIOS], file, vM, ref scenarioMD5);
		if (autosave) {
			match.lastAutosave = file;
			Write(match);
		}
		else {
			match.lastSave = file;
			Write(match);
			vM.Log("Match " + match.name + " saved");
		}
	}

	/// <summary>
	/// Saves the match under a new name; a new match (no scenario loaded yet) is written with its
	/// scenario file as its last save.
	/// </summary>
	public static void SaveAs(Match match, string filename, ViewManager vM, ref string scenarioMD5) {
		match.name = filename;
		if (match.scenario != null) {
			Save(match, vM, ref scenarioMD5, false);
		}
		else {
			match.lastSave = match.scenarioName;
			Write(match);
			vM.Log("Match " + match.name + " saved");
		}
	}

	/// <summary>
	/// Writes the match file; a transient match is not kept, and the web service keeps an online
	/// match's saves.
	/// </summary>
	private static void Write(Match match) {
		if (!match.isTransient && match.ww2t != null && match.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) {
			match.ww2t.webService.SaveMatch(match);
		}
		else if (!match.isTransient) {
			File.WriteAllBytes(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MATCHES], match.name), Game.SerializeObjectGetBytes(match, new XmlSerializer(typeof(Match))));
		}
	}
}
