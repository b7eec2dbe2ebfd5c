/*
 * Turns clicks in the web service menus into one of two things: a menu switch through vM.Display,
 * or a WS-prefixed engine action through iM.ww2t.Do. SetInputManager, SetInputFields and
 * SetWebServiceView must all run before clicks arrive, since Clicked and the select methods use
 * them. Match and application buttons take their id from whatever webServiceView currently shows.
 * The create-match role and rating live in two fields that paired buttons set and CreateMatch
 * sends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WebServiceInput : MonoBehaviour, InputInterface
{

	private InputManager iM;
	private WebServiceView webServiceView;

	// Web Services input
	private InputField inputFieldLoginUserName;
	private InputField inputFieldLoginPassword;
	private InputField inputFieldRegistrationUserName;
	private InputField inputFieldRegistrationPassword;
	private InputField inputFieldRegistrationEmail;
	public InputField inputFieldCreateMatchScenario;
	private Button buttonCreateMatchRatedYes;
	private Button buttonCreateMatchRatedNo;
	private Button buttonCreateMatchRoleAttacker;
	private Button buttonCreateMatchRoleDefender;
	/// <summary>
	/// Holds WebService.MATCH_RATED or MATCH_NOT_RATED; WSCreateMatch receives its ToString form.
	/// </summary>
	private int createMatchRated;
	/// <summary>
	/// Set only by the select methods, so ResetCreateMatchInput or a select must run before Save
	/// Match.
	/// </summary>
	private string createMatchRole;

	public void SetInputManager (InputManager iM_)
	{
		iM = iM_;
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so the menus holding these fields must be
	/// active when this runs. Each name must match a scene object exactly.
	/// </summary>
	public void SetInputFields ()
	{ // Web Services input fields
		inputFieldLoginUserName = GameObject.Find ("Login Input User Name").GetComponent<InputField> ();
		inputFieldLoginPassword = GameObject.Find ("Login Input Password").GetComponent<InputField> ();
		inputFieldRegistrationUserName = GameObject.Find ("Registration Input User Name").GetComponent<InputField> ();
		inputFieldRegistrationPassword = GameObject.Find ("Registration Input Password").GetComponent<InputField> ();
		inputFieldRegistrationEmail = GameObject.Find ("Registration Input Email").GetComponent<InputField> ();
		inputFieldCreateMatchScenario = GameObject.Find ("Create Match Input Scenario").GetComponent<InputField> ();
		buttonCreateMatchRatedYes = GameObject.Find ("Create Match Rated Yes").GetComponent<Button> ();
		buttonCreateMatchRatedNo = GameObject.Find ("Create Match Rated No").GetComponent<Button> ();
		buttonCreateMatchRoleAttacker = GameObject.Find ("Create Match Role Attacker").GetComponent<Button> ();
		buttonCreateMatchRoleDefender = GameObject.Find ("Create Match Role Defender").GetComponent<Button> ();
	}
	
	/// <summary>
	/// Required by InputInterface; this input does nothing on hover or per frame.
	/// </summary>
	public void OnPointerEnter (string item)
	{
	}

	public void OnPointerExit (string item)
	{
	}

	public void SetWebServiceView (WebServiceView webServiceView_)
	{
		webServiceView = webServiceView_;
	}

	/// <summary>
	/// The id travels as a string, like every id passed to ww2t.Do here.
	/// </summary>
	public void SelectMatch (int matchID)
	{
		iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSShowMatch", new object[]{ matchID.ToString () }, true, Net.DONT_SEND_OVER_NETWORK);
	}

	public void SelectApplication (int applicationID)
	{
		iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSShowApplication", new object[]{ applicationID.ToString () }, true, Net.DONT_SEND_OVER_NETWORK);
	}

	/// <summary>
	/// Defaults are the SCENARIO_ATTACKER role and not rated.
	/// </summary>
	public void ResetCreateMatchInput ()
	{
		CreateMatchSelectAttacker ();
		CreateMatchSelectRatedNo ();
	}

	/// <summary>
	/// Each choice pair disables the selected button and enables the other. The disabled button
	/// therefore shows the current choice and cannot be picked twice.
	/// </summary>
	public void CreateMatchSelectAttacker ()
	{
		createMatchRole = Scenario.SCENARIO_ATTACKER;
		buttonCreateMatchRoleAttacker.interactable = false;
		buttonCreateMatchRoleDefender.interactable = true;
	}

	public void CreateMatchSelectDefender ()
	{
		createMatchRole = Scenario.SCENARIO_DEFENDER;
		buttonCreateMatchRoleAttacker.interactable = true;
		buttonCreateMatchRoleDefender.interactable = false;
	}

	public void CreateMatchSelectRatedYes ()
	{
		createMatchRated = WebService.MATCH_RATED;
		buttonCreateMatchRatedNo.interactable = true;
		buttonCreateMatchRatedYes.interactable = false;
	}

	public void CreateMatchSelectRatedNo ()
	{
		createMatchRated = WebService.MATCH_NOT_RATED;
		buttonCreateMatchRatedNo.interactable = false;
		buttonCreateMatchRatedYes.interactable = true;
	}

	/// <summary>
	/// item is the clicked button's label. The Cancel buttons differ only by one to six trailing
	/// spaces, so each must keep its exact padding to reach its case.
	/// </summary>
	public void Clicked (string item)
	{
		Command command = null;
		switch (item) {

		// One space: leaves the web service panel for the scenario player menu.
		case "Cancel ":
			iM.ww2t.game.vM.Display ("EnableScenarioPlayerMenu", null);
			iM.ww2t.game.vM.webService.SetActive (false);
			break;
			
		// Two spaces: returns to the web service start menu.
		case "Cancel  ":
			iM.ww2t.game.vM.Display ("EnableWebServiceMenu", null);
			break;
			
		case "Login":
			Login ();
			break;

		case "Logout":
			iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSLogout", null, true, Net.DONT_SEND_OVER_NETWORK);
			break;

		case "Register":
			Register ();
			break;

		case "Register New User":
			iM.ww2t.game.vM.Display ("EnableWebServiceRegisterMenu", null);
			break;
		
		case "New Matches":
			iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSListMatches", new object[]{ "new" }, true, Net.DONT_SEND_OVER_NETWORK);
			break;

		case "My Matches":
			iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSListMatches", new object[]{ "my" }, true, Net.DONT_SEND_OVER_NETWORK);
			break;

		case "Create Match":
			iM.ww2t.game.vM.Display ("EnableWebServiceCreateMatchMenu", null);
			break;

		// Three to six spaces all return to the authenticated user's view.
		case "Cancel   ":
			iM.ww2t.game.vM.Display ("UserAuthenticated", null);
			break;

		case "Save Match":
			CreateMatch ();
			break;

		// Opens the file inspector on the scenarios directory, so Game.CONFIG must hold
		// CONFIG_DIR_SCENARIOS.
		case "Select Scenario":
			iM.ww2t.game.vM.fileInspector.SetActive (true);
			iM.ww2t.game.vM.Display ("EnableScenarioSelectMenu", new System.Object[] {
				Game.CONFIG [Game.CONFIG_DIR_SCENARIOS]
			});
			break;
			
		case "Cancel    ":
			iM.ww2t.game.vM.Display ("UserAuthenticated", null);
			break;

		case "Delete Match":
			// Reads webServiceView.matchShown, so a match must have been shown first.
			iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSDeleteMatch", new object[]{ webServiceView.matchShown.id.ToString () }, true, Net.DONT_SEND_OVER_NETWORK);
			break;

		case "Apply to Match":
			iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSApplyMatch", new object[]{ webServiceView.matchShown.id.ToString () }, true, Net.DONT_SEND_OVER_NETWORK);
			break;

		case "List Applications":
			iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSMatchApplications", new object[]{ webServiceView.matchShown.id.ToString () }, false, Net.DONT_SEND_OVER_NETWORK);
			break;

		case "My Applications":
			iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSListApplications", null, false, Net.DONT_SEND_OVER_NETWORK);
			break;

		case "Cancel     ":
			iM.ww2t.game.vM.Display ("UserAuthenticated", null);
			break;

		case "Host Match (last Save)":
			// The second argument picks the last save ("false") or the last autosave ("true"). The
			// panel is hidden as the match takes over.
			iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSHostMatch", new object[]{ webServiceView.matchShown.id.ToString (), "false" }, true, Net.DONT_SEND_OVER_NETWORK);
			iM.ww2t.game.vM.webService.SetActive (false);
			break;

		case "Host Match (last Autosave)":
			iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSHostMatch", new object[]{ webServiceView.matchShown.id.ToString (), "true" }, true, Net.DONT_SEND_OVER_NETWORK);
			iM.ww2t.game.vM.webService.SetActive (false);
			break;

		case "Join Match":
			iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSJoinMatch", new object[]{ webServiceView.matchShown.id.ToString () }, true, Net.DONT_SEND_OVER_NETWORK);
			iM.ww2t.game.vM.webService.SetActive (false);
			break;

		case "Cancel      ":
			iM.ww2t.game.vM.Display ("UserAuthenticated", null);
			break;

		case "Revoke Application":
			// Application actions read webServiceView.applicationShown, so an application must
			// have been shown first.
			iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSRevokeApplication", new object[]{ webServiceView.applicationShown.id.ToString () }, true, Net.DONT_SEND_OVER_NETWORK);
			break;

		case "Accept Application":
			iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSAcceptApplication", new object[]{ webServiceView.applicationShown.id.ToString () }, true, Net.DONT_SEND_OVER_NETWORK);
			break;

		case "Deny Application":
			iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSDenyApplication", new object[]{ webServiceView.applicationShown.id.ToString () }, true, Net.DONT_SEND_OVER_NETWORK);
			break;

		}
		if (command != null) { // Execute Action
			iM.ExecuteCommand (command);
		}
	}

	public void CaptureInput ()
	{
	}

	/// <summary>
	/// Sends only if neither field still holds its placeholder text; a password of "Password", for
	/// example, sends nothing. Values are trimmed after the check.
	/// </summary>
	private void Login ()
	{
		if (inputFieldLoginUserName.text != "User name" && inputFieldLoginPassword.text != "Password") {
			iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSLogin", new object[]{ inputFieldLoginUserName.text.Trim (), inputFieldLoginPassword.text.Trim () }, true, Net.DONT_SEND_OVER_NETWORK);
		}
	}
	
	private void Register ()
	{
		// Applies the same placeholder check to all three fields.
		if (inputFieldRegistrationUserName.text != "User name" && inputFieldRegistrationPassword.text != "Password" && inputFieldRegistrationEmail.text != "Email") {
			iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSRegister", new object[]{ inputFieldRegistrationUserName.text.Trim (), inputFieldRegistrationPassword.text.Trim (), inputFieldRegistrationEmail.text.Trim () }, true, Net.DONT_SEND_OVER_NETWORK);
		}
	}

	private void CreateMatch ()
	{
		// An empty scenario field sends nothing. Otherwise the rating goes as its number string
		// and the role as the select methods left it.
		if (inputFieldCreateMatchScenario.text != string.Empty) {
			iM.ww2t.Do (WW2T.ACTOR_ENGINE, "WSCreateMatch", new object[]{ inputFieldCreateMatchScenario.text.Trim (), createMatchRated.ToString (), createMatchRole.Trim () }, true, Net.DONT_SEND_OVER_NETWORK);
		}
	}
}
