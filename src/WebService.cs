using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The match web service client (ww2t.webService): sessions, users, online matches and the
/// applications to join them. Its Command_WS[Action] handlers take the actions of the web service
/// menus; they run locally only. Each posts its fields to the service (Game.CONFIG's webservice
/// address + the action) and shows the JSONResult's payload, or logs the reason it was refused.
/// </summary>
public class WebService : AbstractFact {
	public static int MATCH_RATED = 1;
	public static int MATCH_NOT_RATED = 0;
	private static string CONFIG_WEB_SERVICE = "webservice";

	/// <summary>
	/// The user logged in, null when none.
	/// </summary>
	public string userName;
	// keeps the session cookie the service gives at login
	private HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

	/// <summary>
	/// Posts the fields (name, value, name, value ...); the payload, or null when refused.
	/// </summary>
	private JToken Request(string action, params string[] fields) {
		Dictionary<string, string> form = new Dictionary<string, string>();
		for (int i = 0; i < fields.Length; i += 2) {
			form[fields[i]] = fields[i + 1];
		}
		HttpResponseMessage response = client.Send(new HttpRequestMessage(HttpMethod.Post, Game.CONFIG[CONFIG_WEB_SERVICE] + action) { Content = new FormUrlEncodedContent(form) });
		JSONResult result = JsonConvert.DeserializeObject<JSONResult>(response.Content.ReadAsStringAsync().Result);
		if (result.result != "ok") {
			vM.Log(action + " refused: " + result.payload, Game.LOG_TYPE_ERROR);
			return null;
		}
		return result.payload as JToken ?? new JValue(result.payload);
	}

	/// <summary>
	/// Resumes the session of a user already logged in, if any.
	/// </summary>
	public void Command_WSSession(string actor) {
		JToken user = Request("session");
		if (user != null && (string)user != string.Empty) {
			LoggedIn((string)user);
		}
	}

	public void Command_WSLogin(string actor, string userName, string password) {
		JToken user = Request("login", "userName", userName, "password", password);
		if (user != null) {
			LoggedIn((string)user);
		}
	}

	private void LoggedIn(string user) {
		userName = user;
		vM.Log("Logged in as " + userName);
		vM.Display("UserAuthenticated", null);
	}

	public void Command_WSRegister(string actor, string userName, string password, string email) {
		if (Request("register", "userName", userName, "password", password, "email", email) != null) {
			vM.Log("User " + userName + " registered, please log in");
			vM.Display("EnableWebServiceMenu", null);
		}
	}

	public void Command_WSLogout(string actor) {
		if (Request("logout") != null) {
			vM.Log("User " + userName + " logged out");
			userName = null;
			vM.Display("EnableWebServiceMenu", null);
		}
	}

	/// <summary>
	/// Lists the "new" matches open to applications or "my" matches.
	/// </summary>
	public void Command_WSListMatches(string actor, string list) {
		JToken matches = Request("listmatches", "list", list);
		if (matches != null) {
			vM.Display("ShowMatches", list == "new" ? "New Matches" : "My Matches", matches.ToObject<List<JSONMatch>>());
		}
	}

	public void Command_WSShowMatch(string actor, string matchID) {
		JToken match = Request("showmatch", "id", matchID);
		if (match != null) {
			vM.Display("ShowMatch", match.ToObject<JSONMatch>());
		}
	}

	/// <summary>
	/// rated is MATCH_RATED or MATCH_NOT_RATED; role is the side the host plays. The scenario file
	/// is the match's first save.
	/// </summary>
	public void Command_WSCreateMatch(string actor, string scenarioName, string rated, string role) {
		string save = File.ReadAllText(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_SCENARIOS], scenarioName));
		Done(Request("creatematch", "scenario", scenarioName, "rated", rated, "role", role, "lastSave", save), "Match {0} created");
	}

	public void Command_WSDeleteMatch(string actor, string matchID) {
		Done(Request("deletematch", "id", matchID), "Match {0} deleted");
	}

	public void Command_WSApplyMatch(string actor, string matchID) {
		Done(Request("applymatch", "id", matchID), "Application {0} made");
	}

	/// <summary>
	/// Logs what was done (the payload in place of {0}) and goes back to the user's menu.
	/// </summary>
	private void Done(JToken payload, string done) {
		if (payload != null) {
			vM.Log(string.Format(done, payload));
			vM.Display("UserAuthenticated", null);
		}
	}

	/// <summary>
	/// Lists the applications to one of the user's matches.
	/// </summary>
	public void Command_WSMatchApplications(string actor, string matchID) {
		ShowApplications(Request("matchapplications", "id", matchID), "Applications to Match " + matchID);
	}

	/// <summary>
	/// Lists the user's own applications.
	/// </summary>
	public void Command_WSListApplications(string actor) {
		ShowApplications(Request("listapplications"), "My Applications");
	}

	private void ShowApplications(JToken applications, string title) {
		if (applications != null) {
			vM.Display("ShowApplications", title, applications.ToObject<List<JSONApplication>>());
		}
	}

	public void Command_WSShowApplication(string actor, string applicationID) {
		JToken application = Request("showapplication", "id", applicationID);
		if (application != null) {
			vM.Display("ShowApplication", application.ToObject<JSONApplication>());
		}
	}

	public void Command_WSAcceptApplication(string actor, string applicationID) {
		Done(Request("acceptapplication", "id", applicationID), "Application {0} accepted");
	}

	public void Command_WSDenyApplication(string actor, string applicationID) {
		Done(Request("denyapplication", "id", applicationID), "Application {0} denied");
	}

	public void Command_WSRevokeApplication(string actor, string applicationID) {
		Done(Request("revokeapplication", "id", applicationID), "Application {0} revoked");
	}

	/// <summary>
	/// Starts the match as host from its last save, or its last autosave when fromAutosave is
	/// "true": in the match's room, once the guest is in.
	/// </summary>
	public void Command_WSHostMatch(string actor, string matchID, string fromAutosave) {
		JToken match = Request("hostmatch", "id", matchID);
		if (match != null) {
			ww2t.scenarioPlayer.masterOrClientChoice = ScenarioPlayer.MULTIPLAYER_ROLE_MASTER;
			ww2t.scenarioPlayer.fromAutosaveChoice = fromAutosave == "true";
			ww2t.game.net.CreatePhotonRoom(OpenMatch(match.ToObject<JSONOpenJoinMatch>()));
		}
	}

	public void Command_WSJoinMatch(string actor, string matchID) {
		JToken match = Request("joinmatch", "id", matchID);
		if (match != null) {
			ww2t.scenarioPlayer.masterOrClientChoice = ScenarioPlayer.MULTIPLAYER_ROLE_CLIENT;
			ww2t.game.net.JoinPhotonRoom(OpenMatch(match.ToObject<JSONOpenJoinMatch>()));
		}
	}

	/// <summary>
	/// Writes the match's saves as the scenario files the scenario player loads (the match named
	/// by its id), takes the host's side and gives the match's room.
	/// </summary>
	private string OpenMatch(JSONOpenJoinMatch match) {
		ScenarioPlayer scenarioPlayer = ww2t.scenarioPlayer;
		scenarioPlayer.matchFileNameChoice = match.id;
		scenarioPlayer.scenarioFileNameChoice = Match.SAVE_PREFIX + match.id;
		scenarioPlayer.attackerOrDefenderChoice = match.hostRole;
		scenarioPlayer.wanMatchLastSave = Download(match.lastSave, Game.CONFIG_DIR_SCENARIOS, scenarioPlayer.scenarioFileNameChoice);
		scenarioPlayer.wanMatchLastAutoSave = Download(match.lastAutoSave, Game.CONFIG_DIR_AUTOSAVE, scenarioPlayer.scenarioFileNameChoice);
		vM.Log("Opening match " + match.id + " of " + match.scenario);
		return match.roomID;
	}

	private static string Download(string save, string folder, string file) {
		if (save == null) {
			return null;
		}
		File.WriteAllText(Path.Combine(Game.CONFIG[folder], file), save);
		return file;
	}

	/// <summary>
	/// Keeps the host's last save and last autosave of the match on the web service.
	/// </summary>
	public void SaveMatch(Match match) {
		Request("savematch", "id", match.name, "lastSave", Upload(match.lastSave, Game.CONFIG_DIR_SCENARIOS), "lastAutoSave", Upload(match.lastAutosave, Game.CONFIG_DIR_AUTOSAVE));
	}

	private static string Upload(string file, string folder) {
		return file != null ? File.ReadAllText(Path.Combine(Game.CONFIG[folder], file)) : null;
	}

	/// <summary>
	/// Reports the match finished to the web service.
	/// </summary>
	public void FinishMatch(string matchName) {
		if (Request("finishmatch", "id", matchName) != null) {
			vM.Log("Match " + matchName + " finished");
		}
	}
}
