/// <summary>
/// The chart of each nationality's counters: the printed values of its squads, half squads,
/// leaders and support weapons, by class, type and variant. Type names are the counter classes'
/// names (typeof(Squad).ToString() ...).
/// </summary>
public class NationalCapabilitiesChart {
	public MMCCapability GetMMCCapability(string nationality, string clazz, string type, string variant) {
		throw new System.NotImplementedException();
	}

	public SMCCapability GetSMCCapability(string nationality, string type, string morale, string leadershipDRM) {
		throw new System.NotImplementedException();
	}

	public SWCapability GetSWCapability(string nationality, string type, string variant) {
		throw new System.NotImplementedException();
	}
}
