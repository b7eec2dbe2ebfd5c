using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The online menus (Canvas/Web Service): login, registration, the user's menu, match creation,
/// the match and application lists and the match or application shown, whose id the menu's
/// buttons send. Each menu is a child panel with a Title text, shown one at a time; the lists and
/// the lines of the item shown are made in the panel's child List.
/// </summary>
public class WebServiceView : AbstractView {
	public static string MENU_LOGIN = "Login";
	public static string MENU_REGISTRATION = "Registration";
	public static string MENU_USER = "User";
	public static string MENU_CREATE_MATCH = "Create Online Match";
	public static string MENU_MATCHES = "Matches";
	public static string MENU_MATCH = "Match";
	public static string MENU_APPLICATIONS = "Applications";
	public static string MENU_APPLICATION = "Application";
	/// <summary>
	/// The web service's match and application status values, by number.
	/// </summary>
	private static string[] MATCH_STATUS = { "open", "accepted", "finished" };
	private static string[] APPLICATION_STATUS = { "pending", "accepted", "denied" };

	public GameObject buttonPrefab;
	public GameObject textPrefab;
	public JSONMatch matchShown;
	public JSONApplication applicationShown;

	public override void Log(string output) {
	}

	public override void Log(string output, int logType) {
	}

	/// <summary>
	/// The first menu: log in or register.
	/// </summary>
	public void EnableWebServiceMenu() {
		Show(MENU_LOGIN, "Login");
	}

	public void EnableWebServiceRegisterMenu() {
		Show(MENU_REGISTRATION, "Register New User");
	}

	public void EnableWebServiceCreateMatchMenu() {
		Show(MENU_CREATE_MATCH, "Create Match");
		GetComponent<WebServiceInput>().ResetCreateMatchInput();
	}

	/// <summary>
	/// The menu of a logged-in user.
	/// </summary>
	public void UserAuthenticated() {
		Show(MENU_USER, "User " + vM.game.ww2t.webService.userName);
	}

	public void ShowMatches(string title, List<JSONMatch> matches) {
		Transform list = Show(MENU_MATCHES, title);
		WebServiceInput input = GetComponent<WebServiceInput>();
		foreach (JSONMatch match in matches) {
			int id = match.id;
			AddButton(list, "Match " + id, delegate { input.SelectMatch(id); });
			AddText(list, match.scenario + ", host " + match.hostUserName + ", " + MATCH_STATUS[match.status]);
		}
	}

	/// <summary>
	/// Shows the match with the buttons the user may use on it now.
	/// </summary>
	public void ShowMatch(JSONMatch match) {
		matchShown = match;
		Transform list = Show(MENU_MATCH, "Match " + match.id);
		string user = vM.game.ww2t.webService.userName, status = MATCH_STATUS[match.status];
		bool host = match.hostUserName == user;
		AddText(list, "Scenario " + match.scenario + ", " + (match.isRated == WebService.MATCH_RATED ? "rated" : "not rated"));
		AddText(list, "Host " + match.hostUserName + ", guest " + (match.guestUserName ?? "none") + ", " + status);
		AddText(list, "Created " + match.dateCreated + ", last save " + (match.lastSave ?? "none") + ", last autosave " + (match.lastAutoSave ?? "none"));
		Enable("Delete Match", host);
		Enable("Apply to Match", !host && status == "open");
		Enable("List Applications", host);
		Enable("Host Match (last Save)", host && status == "accepted");
		Enable("Host Match (last Autosave)", host && status == "accepted" && match.lastAutoSave != null);
		Enable("Join Match", match.guestUserName == user && status == "accepted");
	}

	public void ShowApplications(string title, List<JSONApplication> applications) {
		Transform list = Show(MENU_APPLICATIONS, title);
		WebServiceInput input = GetComponent<WebServiceInput>();
		foreach (JSONApplication application in applications) {
			int id = application.id;
			AddButton(list, "Application " + id, delegate { input.SelectApplication(id); });
			AddText(list, "Match " + application.match + " " + application.scenarioName + ", by " + application.userName + ", " + APPLICATION_STATUS[application.status]);
		}
	}

	/// <summary>
	/// Shows the application: the match's host may accept or deny it, the applicant revoke it,
	/// while it is pending.
	/// </summary>
	public void ShowApplication(JSONApplication application) {
		applicationShown = application;
		Transform list = Show(MENU_APPLICATION, "Application " + application.id);
		string status = APPLICATION_STATUS[application.status];
		bool mine = application.userName == vM.game.ww2t.webService.userName;
		AddText(list, "Match " + application.match + " " + application.scenarioName);
		AddText(list, "By " + application.userName + ", " + status + ", made " + application.dateCreated);
		Enable("Accept Application", !mine && status == "pending");
		Enable("Deny Application", !mine && status == "pending");
		Enable("Revoke Application", mine && status == "pending");
	}

	/// <summary>
	/// Shows the menu alone with its title; gives its List, emptied.
	/// </summary>
	private Transform Show(string menu, string title) {
		foreach (Transform panel in transform) {
			panel.gameObject.SetActive(panel.name == menu);
		}
		Transform shown = transform.Find(menu);
		shown.Find("Title").GetComponent<Text>().text = title;
		Transform list = shown.Find("List");
		if (list != null) {
			foreach (Transform child in list) {
				Destroy(child.gameObject);
			}
		}
		return list;
	}

	private void AddButton(Transform list, string label, UnityEngine.Events.UnityAction clicked) {
		GameObject button = Instantiate(buttonPrefab);
		button.transform.SetParent(list, false);
		button.GetComponentInChildren<Text>().text = label;
		button.GetComponent<Button>().onClick.AddListener(clicked);
		button.GetComponent<ButtonEventHandler>().Initialize(GetComponent<WebServiceInput>(), label);
	}

	private void AddText(Transform list, string text) {
		GameObject line = Instantiate(textPrefab);
		line.transform.SetParent(list, false);
		line.GetComponent<Text>().text = text;
	}

	private void Enable(string label, bool on) {
		foreach (Button button in GetComponentsInChildren<Button>(false)) {
			if (button.GetComponentInChildren<Text>().text == label) {
				button.interactable = on;
			}
		}
	}
}
