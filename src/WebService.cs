/// <summary>
/// The match web service client (ww2t.webService): sessions, users, online matches and the
/// applications to join them. Its Command_WS[Action] handlers take the actions of the web service
/// menus; they run locally only.
/// </summary>
public class WebService : AbstractFact {
	public static int MATCH_RATED = 1;
	public static int MATCH_NOT_RATED = 0;

	/// <summary>
	/// Resumes the session of a user already logged in, if any.
	/// </summary>
	public void Command_WSSession(string actor) {
		throw new System.NotImplementedException();
	}

	public void Command_WSLogin(string actor, string userName, string password) {
		throw new System.NotImplementedException();
	}

	public void Command_WSRegister(string actor, string userName, string password, string email) {
		throw new System.NotImplementedException();
	}

	public void Command_WSLogout(string actor) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Lists the "new" matches open to applications or "my" matches.
	/// </summary>
	public void Command_WSListMatches(string actor, string list) {
		throw new System.NotImplementedException();
	}

	public void Command_WSShowMatch(string actor, string matchID) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// rated is MATCH_RATED or MATCH_NOT_RATED; role is the side the host plays.
	/// </summary>
	public void Command_WSCreateMatch(string actor, string scenarioName, string rated, string role) {
		throw new System.NotImplementedException();
	}

	public void Command_WSDeleteMatch(string actor, string matchID) {
		throw new System.NotImplementedException();
	}

	public void Command_WSApplyMatch(string actor, string matchID) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Lists the applications to one of the user's matches.
	/// </summary>
	public void Command_WSMatchApplications(string actor, string matchID) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Lists the user's own applications.
	/// </summary>
	public void Command_WSListApplications(string actor) {
		throw new System.NotImplementedException();
	}

	public void Command_WSShowApplication(string actor, string applicationID) {
		throw new System.NotImplementedException();
	}

	public void Command_WSAcceptApplication(string actor, string applicationID) {
		throw new System.NotImplementedException();
	}

	public void Command_WSDenyApplication(string actor, string applicationID) {
		throw new System.NotImplementedException();
	}

	public void Command_WSRevokeApplication(string actor, string applicationID) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Starts the match as host from its last save, or its last autosave when fromAutosave is
	/// "true".
	/// </summary>
	public void Command_WSHostMatch(string actor, string matchID, string fromAutosave) {
		throw new System.NotImplementedException();
	}

	public void Command_WSJoinMatch(string actor, string matchID) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Reports the match finished to the web service.
	/// </summary>
	public void FinishMatch(string matchName) {
		throw new System.NotImplementedException();
	}
}
