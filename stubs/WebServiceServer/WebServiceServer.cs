// Stand-in for the online game's match web service, the server WebService calls: users with passwords
// and sessions, matches (scenario, rating, host side, status, last save and last autosave), and the
// applications to join them. Plain HTTP on the address the settings file names (key webservice): one
// POST a request, the action the last part of the path, its fields a form, the session a cookie; the
// reply is the JSON of JSONResult, "ok" with a payload or "error" with the reason. Kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Web;

public class WebServiceServer {
	public const int MATCH_OPEN = 0, MATCH_ACCEPTED = 1, MATCH_FINISHED = 2;
	public const int APPLICATION_PENDING = 0, APPLICATION_ACCEPTED = 1, APPLICATION_DENIED = 2;

	class User {
		public int id;
		public string name, passwordHash, email;
	}

	class Match {
		public int id, status, isRated;
		public string scenario, hostRole, roomID, dateCreated, lastSave, lastSaveDate, lastAutoSave, lastAutoSaveDate;
		public User host, guest;
	}

	class Application {
		public int id, status;
		public string dateCreated;
		public Match match;
		public User user;
	}

	private readonly HttpListener listener = new HttpListener();
	private readonly List<User> users = new List<User>();
	private readonly Dictionary<string, User> sessions = new Dictionary<string, User>();
	private readonly List<Match> matches = new List<Match>();
	private readonly List<Application> applications = new List<Application>();
	private int lastMatchID, lastApplicationID;

	/// <summary>
	/// Serves on the address of the settings file given (default data/settings.cfg) until killed.
	/// </summary>
	public static void Main(string[] args) {
		string address = Setting(args.Length > 0 ? args[0] : "data/settings.cfg", "webservice");
		WebServiceServer server = new WebServiceServer(address);
		Console.WriteLine("Web service on " + address);
		server.Run();
	}

	/// <summary>
	/// The value of the last "key = value" line of the settings file with that key, as the game reads it.
	/// </summary>
	private static string Setting(string file, string key) {
		string value = null;
		foreach (string line in File.ReadAllLines(file)) {
			string[] pair = line.Split('=', 2);
			value = pair.Length == 2 && pair[0].Trim() == key ? pair[1].Trim() : value;
		}
		return value;
	}

	public WebServiceServer(string address) {
		listener.Prefixes.Add(address);
		listener.Start();
	}

	/// <summary>
	/// Answers the requests one after the other until Stop.
	/// </summary>
	public void Run() {
		try {
			while (true) {
				Answer(listener.GetContext());
			}
		}
		catch (HttpListenerException) {
		}
		catch (ObjectDisposedException) {
		}
	}

	public void Stop() {
		listener.Close();
	}

	private void Answer(HttpListenerContext context) {
		NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
		Cookie cookie = context.Request.Cookies["session"];
		string session = cookie != null && sessions.ContainsKey(cookie.Value) ? cookie.Value : null;
		string action = context.Request.Url.Segments.Last();
		object reply;
		try {
			reply = new { result = "ok", payload = Do(action, form, session, context.Response) };
		}
		catch (InvalidOperationException e) {
			reply = new { result = "error", payload = (object)e.Message };
			Console.WriteLine(action + " refused: " + e.Message);
		}
		context.Response.ContentType = "application/json";
		context.Response.OutputStream.Write(JsonSerializer.SerializeToUtf8Bytes(reply));
		context.Response.Close();
	}

	/// <summary>
	/// Does the action; a refusal throws InvalidOperationException with the reason.
	/// </summary>
	private object Do(string action, NameValueCollection form, string session, HttpListenerResponse response) {
		User user = session != null ? sessions[session] : null;
		switch (action) {
		case "session":
			return user != null ? user.name : string.Empty;
		case "register":
			Check(form["userName"] != string.Empty && form["password"] != string.Empty, "A user name and a password are needed");
			Check(FindUser(form["userName"]) == null, "User name " + form["userName"] + " is taken");
			users.Add(new User { id = users.Count + 1, name = form["userName"], passwordHash = Hash(form["password"]), email = form["email"] });
			return form["userName"];
		case "login":
			User found = FindUser(form["userName"]);
			Check(found != null, "Unknown user " + form["userName"]);
			Check(found.passwordHash == Hash(form["password"]), "Wrong password for user " + found.name);
			session = Guid.NewGuid().ToString("N");
			sessions[session] = found;
			response.SetCookie(new Cookie("session", session, "/"));
			return found.name;
		}
		Check(user != null, "Not logged in");
		Match match;
		Application application;
		switch (action) {
		case "logout":
			sessions.Remove(session);
			return user.name;
		case "listmatches":
			return matches.Where(m => form["list"] == "new" ? m.status == MATCH_OPEN && m.host != user : m.host == user || m.guest == user).Select(Json).ToList();
		case "showmatch":
			return Json(FindMatch(form["id"]));
		case "creatematch":
			match = new Match { id = ++lastMatchID, scenario = form["scenario"], isRated = int.Parse(form["rated"]), hostRole = form["role"], host = user, roomID = Guid.NewGuid().ToString("N"), dateCreated = Now() };
			Save(match, form);
			matches.Add(match);
			return match.id;
		case "deletematch":
			match = HostedMatch(form["id"], user);
			matches.Remove(match);
			applications.RemoveAll(a => a.match == match);
			return match.id;
		case "applymatch":
			match = FindMatch(form["id"]);
			Check(match.host != user, "You host match " + match.id);
			Check(match.status == MATCH_OPEN, "Match " + match.id + " is not open");
			Check(!applications.Any(a => a.match == match && a.user == user), "You have applied to match " + match.id);
			application = new Application { id = ++lastApplicationID, match = match, user = user, status = APPLICATION_PENDING, dateCreated = Now() };
			applications.Add(application);
			return application.id;
		case "matchapplications":
			match = HostedMatch(form["id"], user);
			return applications.Where(a => a.match == match).Select(Json).ToList();
		case "listapplications":
			return applications.Where(a => a.user == user).Select(Json).ToList();
		case "showapplication":
			application = FindApplication(form["id"]);
			Check(application.user == user || application.match.host == user, "Application " + application.id + " is neither yours nor to your match");
			return Json(application);
		case "acceptapplication":
			application = PendingApplication(form["id"], true, user);
			application.status = APPLICATION_ACCEPTED;
			application.match.guest = application.user;
			application.match.status = MATCH_ACCEPTED;
			foreach (Application other in applications.Where(a => a.match == application.match && a.status == APPLICATION_PENDING)) {
				other.status = APPLICATION_DENIED;
			}
			return application.id;
		case "denyapplication":
			application = PendingApplication(form["id"], true, user);
			application.status = APPLICATION_DENIED;
			return application.id;
		case "revokeapplication":
			application = PendingApplication(form["id"], false, user);
			applications.Remove(application);
			return application.id;
		case "hostmatch":
			match = HostedMatch(form["id"], user);
			Check(match.status == MATCH_ACCEPTED, "Match " + match.id + " has no guest or is finished");
			return OpenJoin(match);
		case "joinmatch":
			match = FindMatch(form["id"]);
			Check(match.guest == user && match.status == MATCH_ACCEPTED, "You are not the guest of match " + match.id + ", or it is finished");
			return OpenJoin(match);
		case "savematch":
			match = HostedMatch(form["id"], user);
			Save(match, form);
			return match.id;
		case "finishmatch":
			match = HostedMatch(form["id"], user);
			match.status = MATCH_FINISHED;
			return match.id;
		}
		throw new InvalidOperationException("Unknown action " + action);
	}

	private static void Check(bool condition, string reason) {
		if (!condition) {
			throw new InvalidOperationException(reason);
		}
	}

	private static string Hash(string password) {
		return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
	}

	private static string Now() {
		return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
	}

	private User FindUser(string name) {
		return users.Find(u => u.name == name);
	}

	private Match FindMatch(string id) {
		Match match = matches.Find(m => m.id.ToString() == id);
		Check(match != null, "No match " + id);
		return match;
	}

	private Match HostedMatch(string id, User user) {
		Match match = FindMatch(id);
		Check(match.host == user, "You do not host match " + id);
		return match;
	}

	private Application FindApplication(string id) {
		Application application = applications.Find(a => a.id.ToString() == id);
		Check(application != null, "No application " + id);
		return application;
	}

	/// <summary>
	/// A pending application that the match's host (byHost) or the applicant may answer.
	/// </summary>
	private Application PendingApplication(string id, bool byHost, User user) {
		Application application = FindApplication(id);
		Check((byHost ? application.match.host : application.user) == user, "Application " + application.id + " is not " + (byHost ? "to your match" : "yours"));
		Check(application.status == APPLICATION_PENDING, "Application " + application.id + " is not pending");
		return application;
	}

	/// <summary>
	/// Keeps the saves the form holds (scenario files' contents).
	/// </summary>
	private static void Save(Match match, NameValueCollection form) {
		if (!string.IsNullOrEmpty(form["lastSave"])) {
			match.lastSave = form["lastSave"];
			match.lastSaveDate = Now();
		}
		if (!string.IsNullOrEmpty(form["lastAutoSave"])) {
			match.lastAutoSave = form["lastAutoSave"];
			match.lastAutoSaveDate = Now();
		}
	}

	/// <summary>
	/// A match as JSONMatch, its saves by date.
	/// </summary>
	private static object Json(Match m) {
		return new { m.id, m.scenario, m.status, m.dateCreated, m.isRated, guestUserName = m.guest?.name, hostUserName = m.host.name, lastSave = m.lastSaveDate, lastAutoSave = m.lastAutoSaveDate };
	}

	private static object Json(Application a) {
		return new { a.id, match = a.match.id, a.status, a.dateCreated, userID = a.user.id, userName = a.user.name, scenarioName = a.match.scenario };
	}

	/// <summary>
	/// What the host or the guest needs to play the match, as JSONOpenJoinMatch: its room and saves.
	/// </summary>
	private static object OpenJoin(Match m) {
		return new { m.roomID, id = m.id.ToString(), m.scenario, m.lastSave, m.lastAutoSave, m.hostRole };
	}
}
