/*
 * Runs online play end to end. Each test starts local web service and room servers on loopback,
 * then drives the host in-process through Program.Step and the scene's frames, and drives the
 * guest as a separate dotnet process fed through its standard input. Checks read only screen text
 * from scene.Show() and log lines, so helpers pull the web service menu line and info bar items
 * out of that text. Replies cross the network, so helpers poll: they step the host's frames and
 * sleep until an expected line, log entry or enabled button shows, giving up after a fixed number
 * of rounds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Online play. Each test runs the stand-in web service and Photon room server in the test's own
/// process, on free ports added to the data folder's settings (the last value of a key counts); the
/// test's program plays one user (the host), and the other (the guest) is example/'s program as a
/// process of its own on a copy of the data folder, worked through its standard input and output.
/// </summary>
public class OnlineTests : GameTest, IDisposable {
	private WebServiceServer webService;
	private PhotonServer photonServer;
	private Process guest;
	private string guestData;
	/// <summary>
	/// The guest's output event handler fills this collection from another thread, and GuestExpects
	/// drains it on the test thread. guestOutput keeps every drained line so a failure can print
	/// all of them.
	/// </summary>
	private BlockingCollection<string> guestLines = new BlockingCollection<string>();
	private List<string> guestOutput = new List<string>();

	public OnlineTests() {
		string webServiceAddress = "http://127.0.0.1:" + FreePort() + "/", photonServerAddress = "127.0.0.1:" + FreePort();
		// The addresses are written before the Scene is built and before the guest's copy of the
		// folder is made, so the host and the guest read the same server addresses.
		File.AppendAllText(Path.Combine(data, "settings.cfg"), "webservice = " + webServiceAddress + "\nphotonserver = " + photonServerAddress + "\n");
		webService = new WebServiceServer(webServiceAddress);
		photonServer = new PhotonServer(photonServerAddress);
		// Background threads do not keep the test process alive if a server's Run never returns.
		new Thread(webService.Run) { IsBackground = true }.Start();
		new Thread(photonServer.Run) { IsBackground = true }.Start();
		EngineLoop.Reset();
		// The engine loop is reset first, and then a new scene is built over the data folder that
		// now holds the server addresses.
		scene = new Scene(data);
	}

	/// <summary>
	/// Hides the base Dispose. Kill(true) ends the guest's whole process tree, and the wait comes
	/// before its data copy is deleted. The servers stop only after the host has disconnected, and
	/// the base cleanup runs last.
	/// </summary>
	public new void Dispose() {
		if (guest != null) {
			guest.Kill(true);
			guest.WaitForExit();
			Directory.Delete(guestData, true);
		}
		if (PhotonNetwork.connected) {
			PhotonNetwork.Disconnect();
		}
		webService.Stop();
		photonServer.Stop();
		base.Dispose();
	}

	private static int FreePort() {
		// Port 0 asks the operating system for any free loopback port. The number is read back,
		// and the listener is stopped so a server can bind it.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// <summary>
	/// Input lines for the test's own program.
	/// </summary>
	private void Host(params string[] lines) {
		foreach (string line in lines) {
			// Each line runs synchronously on the test thread, and nothing here waits for network
			// replies.
			Program.Step(scene, line);
		}
	}

	/// <summary>
	/// Input lines for the guest's program, which starts with the first.
	/// </summary>
	private void Guest(params string[] lines) {
		if (guest == null) {
			// The guest works on its own copy of the host's data folder, named with a "-guest"
			// suffix, so the two programs do not share files.
			guestData = data + "-guest";
			Copy(data, guestData);
			// Starts the assembly that holds Scene under dotnet, with the guest's data folder as
			// its argument.
			ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
			start.ArgumentList.Add(typeof(Scene).Assembly.Location);
			start.ArgumentList.Add(guestData);
			guest = Process.Start(start);
			// The handler is attached before asynchronous reading starts. A null Data marks the
			// end of the stream and is skipped.
			guest.OutputDataReceived += (sender, e) => { if (e.Data != null) guestLines.Add(e.Data); };
			guest.BeginOutputReadLine();
		}
		foreach (string line in lines) {
			guest.StandardInput.WriteLine(line);
		}
		// Flushing hands the lines to the guest at once instead of leaving them buffered.
		guest.StandardInput.Flush();
	}

	/// <summary>
	/// Reads the guest's output up to the next line holding the text, running the host's frames
	/// meanwhile (20 seconds at most).
	/// </summary>
	private string GuestExpects(string text) {
		string line;
		// Returns as soon as one line matches. Later lines stay queued for the next call, while
		// every line read is kept for the failure message.
		for (int i = 0; i < 2000; i++) {
			while (guestLines.TryTake(out line)) {
				guestOutput.Add(line);
				if (line.Contains(text)) {
					return line;
				}
			}
			// Frames keep running on the host while it waits, so the host answers the network
			// messages the guest is waiting on.
			scene.Frames(1);
			Thread.Sleep(10);
		}
		throw new Xunit.Sdk.XunitException("No \"" + text + "\" in the guest's output:\n" + string.Join("\n", guestOutput));
	}

	/// <summary>
	/// Runs the host's frames until it logs the line.
	/// </summary>
	private void HostLogs(string line) {
		// Each round re-reads the host's log. If 2000 rounds pass without the line, the assertion
		// fails the test.
		for (int i = 0; i < 2000 && !Log().Contains(line); i++) {
			scene.Frames(1);
			Thread.Sleep(10);
		}
		Assert.Contains(line, log);
	}

	/// <summary>
	/// From the scenario player's menu or the login menu: registers the user (password "secret")
	/// and logs in.
	/// </summary>
	private static string[] Register(string user) {
		// The same name and password fill registration and then login. The email is the user name
		// followed by @example.org.
		return new string[] { "click Online", "click Register New User", "field Registration Input User Name " + user,
			"field Registration Input Password secret", "field Registration Input Email " + user + "@example.org", "click Register",
			"field Login Input User Name " + user, "field Login Input Password secret", "click Login" };
	}

	/// <summary>
	/// rated and role are button labels passed straight through, such as "Rated Yes" or "Rated No"
	/// and "Attacker" or "Defender".
	/// </summary>
	private static string[] CreateMatch(string scenario, string rated, string role) {
		return new string[] { "click Create Match", "click Select Scenario", "click " + scenario, "click " + rated, "click " + role, "click Save Match" };
	}

	/// <summary>
	/// Input lines for the host's play, and "as NATIONALITY" to switch to that side in hotseat play;
	/// a click waits for its button to be enabled (some rules test on a worker thread, the other
	/// side's actions come over the network).
	/// </summary>
	private void Play(params string[] lines) {
		foreach (string line in lines) {
			// Tab is pressed once, and only when the info bar shows a player other than the one
			// named.
			if (line.StartsWith("as ") && InfoBar("Player") != line.Substring(3)) {
				scene.Key(KeyCode.Tab);
			}
			// The wait matches the bracketed label only when it is not followed by " (off)". For
			// example, "click End Phase" matches "[End Phase]" but not "[End Phase] (off)". After
			// 400 rounds of 5 ms the click is sent anyway.
			for (int i = 0; line.StartsWith("click ") && i < 400 && !Regex.IsMatch(scene.Show(), Regex.Escape("[" + line.Substring(6) + "]") + "(?! \\(off\\))"); i++) {
				scene.Frames(1);
				Thread.Sleep(5);
			}
			// "as" lines only switch sides and are never passed to the program.
			if (!line.StartsWith("as ")) {
				Host(line);
			}
		}
	}

	/// <summary>
	/// The web service menu's line on the screen, null while it is hidden.
	/// </summary>
	private string Menu() {
		foreach (string line in scene.Show().Split('\n')) {
			if (line.StartsWith("Web Service: ")) {
				return line.Substring("Web Service: ".Length).Trim();
			}
		}
		return null;
	}

	private string InfoBar(string label) {
		foreach (string line in scene.Show().Split('\n')) {
			// For a screen line "Panel InfoBar: … | Player German | …", InfoBar("Player") returns
			// "German".
			foreach (string item in line.Split(" | ")) {
				if (line.StartsWith("Panel InfoBar: ") && item.StartsWith(label + " ")) {
					return item.Substring(label.Length + 1);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// alice (the host) makes a rated match of the scenario as Attacker, bob (the guest) applies,
	/// alice accepts and hosts it, bob joins, and both start it in the match's room.
	/// </summary>
	private void MeetInTheMatchRoom(string scenario) {
		// The steps have to run in this order: the match must exist before the guest applies, and
		// the application must be accepted before the host hosts the match and the guest joins.
		Host("click Play Match");
		Host(Register("alice"));
		Host(CreateMatch(scenario, "Rated Yes", "Attacker"));
		Guest("click Play Match");
		Guest(Register("bob"));
		Guest("click New Matches", "show", "click Match 1", "click Apply to Match");
		Assert.Equal("Web Service: New Matches | [Match 1] | " + scenario + ", host alice, open | [Cancel]", GuestExpects("Web Service: New Matches"));
		// Waiting for the guest's confirmation means the application has reached the web service
		// before the host lists applications.
		GuestExpects("log: Application 1 made");
		Host("click My Matches", "click Match 1", "click List Applications");
		Assert.Equal("Applications to Match 1 | [Application 1] | Match 1 " + scenario + ", by bob, pending | [Cancel]", Menu());
		Host("click Application 1", "click Accept Application", "click My Matches", "click Match 1", "click Host Match (last Save)");
		Guest("click My Matches", "click Match 1", "click Join Match");
		GuestExpects("log: Joined room, waiting for other player to connect ...");
		GuestExpects("log: Both players ready to play");
		// Both sides must log that they are ready before either one plays.
		HostLogs("log: Both players ready to play");
		// the first event of the match shows in the next frames
		Guest("frames 10");
		scene.Frames(10);
	}

	[Fact]
	public void OnlineOpensTheLoginWhereUsersRegisterLogInAndOutAndAWrongPasswordIsRefused() {
		Host("click Play Match", "click Online");
		Assert.Equal("Login | <User name> | <Password> | [Login] | [Register New User] | [Cancel]", Menu());
		Host("click Login");
		// Clicking Login with empty fields sends no login command. Log() returns only lines logged
		// since its last call, as the two exact lists in this test show.
		Assert.Equal(new List<string> { "log: engine > OpenScenarioPlayer", "log: engine > PlayOnline", "log: engine > WSSession" }, Log());
		Host(Register("alice"));
		Assert.Contains("log: User alice registered, please log in", Log());
		Assert.Equal("User alice | [New Matches] | [My Matches] | [Create Match] | [My Applications] | [Logout] | [Cancel]", Menu());
		// The registration fields still hold the previous name, so registering again is refused as
		// taken.
		Host("click Logout", "click Register New User", "click Register");
		Assert.Contains("log (error): register refused: User name alice is taken", Log());
		Host("click Cancel", "field Login Input Password wrong", "click Login");
		Assert.Contains("log (error): login refused: Wrong password for user alice", Log());
		Assert.StartsWith("Login |", Menu());
		// After Cancel, choosing Online again logs the user back in through the session without
		// typing the password, which accounts for the second "Logged in" line.
		Host("field Login Input Password secret", "click Login", "click Cancel", "click Online");
		Assert.Equal(new List<string> { "log: engine > WSLogin alice secret", "log: Logged in as alice", "log: engine > PlayOnline", "log: engine > WSSession", "log: Logged in as alice" }, Log());
		Assert.StartsWith("User alice |", Menu());
	}

	[Fact]
	public void CreateMatchListsItInMyMatchesAndOthersSeeItInNewMatchesApplyAndTheHostDeletesOne() {
		Host("click Play Match");
		Host(Register("alice"));
		Host("click Create Match", "click Select Scenario");
		Assert.Contains("File Inspector: [village-house.xml]", scene.Show());
		Host("click village-house.xml", "click Rated Yes", "click Defender");
		// A button that has already been chosen shows as (off).
		Assert.Equal("Create Match | <village-house.xml> | [Select Scenario] | [Rated Yes] (off) | [Rated No] | [Attacker] | [Defender] (off) | [Save Match] | [Cancel]", Menu());
		Host("click Save Match");
		Host(CreateMatch("village-house.xml", "Rated No", "Attacker"));
		// The rated choice is sent as 1 or 0, and the role as scenarioDefender or
		// scenarioAttacker.
		Assert.Equal(new List<string> { "log: engine > WSCreateMatch village-house.xml 1 scenarioDefender", "log: Match 1 created", "log: engine > WSCreateMatch village-house.xml 0 scenarioAttacker", "log: Match 2 created" }, Log().FindAll(l => l.Contains("Match")));
		Host("click My Matches");
		Assert.Equal("My Matches | [Match 1] | village-house.xml, host alice, open | [Match 2] | village-house.xml, host alice, open | [Cancel]", Menu());
		Host("click Match 1");
		// For the user's own open match, Apply is off, and so are Host and Join, since no
		// application has been accepted yet.
		Assert.Matches(@"^Match 1 \| Scenario village-house.xml, rated \| Host alice, guest none, open \| Created [-0-9: ]+, last save [-0-9: ]+, last autosave none \| "
			+ @"\[Delete Match\] \| \[Apply to Match\] \(off\) \| \[List Applications\] \| \[Host Match \(last Save\)\] \(off\) \| \[Host Match \(last Autosave\)\] \(off\) \| \[Join Match\] \(off\) \| \[Cancel\]$", Menu());
		Host("click Cancel", "click Logout");
		Host(Register("bob"));
		// A second application by the same user to Match 2 is refused.
		Host("click New Matches", "click Match 2", "click Apply to Match", "click New Matches", "click Match 2", "click Apply to Match");
		Assert.Contains("log: Application 1 made", Log());
		Assert.Contains("log (error): applymatch refused: You have applied to match 2", log);
		// Only the user name is changed, because the password field still holds "secret" from the
		// previous login.
		Host("click Cancel", "click Logout", "field Login Input User Name alice", "click Login", "click My Matches", "click Match 2", "click Delete Match", "click My Matches");
		Assert.Contains("log: Match 2 deleted", Log());
		Assert.Equal("My Matches | [Match 1] | village-house.xml, host alice, open | [Cancel]", Menu());
	}

	[Fact]
	public void TheHostListsTheApplicationsToAMatchDeniesOneAndAcceptsOneAndApplicantsRevokeTheirs() {
		Host("click Play Match");
		Host(Register("alice"));
		Host(CreateMatch("village-house.xml", "Rated No", "Attacker"));
		Host(CreateMatch("village-house.xml", "Rated No", "Attacker"));
		Host("click Logout");
		Host(Register("bob"));
		Host("click New Matches", "click Match 1", "click Apply to Match", "click New Matches", "click Match 2", "click Apply to Match", "click My Applications");
		Assert.Equal("My Applications | [Application 1] | Match 1 village-house.xml, by bob, pending | [Application 2] | Match 2 village-house.xml, by bob, pending | [Cancel]", Menu());
		Host("click Application 2");
		// The applicant's own application offers only Revoke.
		Assert.EndsWith("[Accept Application] (off) | [Deny Application] (off) | [Revoke Application] | [Cancel]", Menu());
		Host("click Revoke Application", "click Logout");
		Host(Register("carol"));
		Host("click New Matches", "click Match 1", "click Apply to Match", "click Logout", "field Login Input User Name alice", "click Login");
		Host("click My Matches", "click Match 1", "click List Applications");
		// Application numbers keep counting across matches and revocations, so the third
		// application, on Match 1, is number 3.
		Assert.Equal("Applications to Match 1 | [Application 1] | Match 1 village-house.xml, by bob, pending | [Application 3] | Match 1 village-house.xml, by carol, pending | [Cancel]", Menu());
		Host("click Application 3", "click Deny Application", "click My Matches", "click Match 1", "click List Applications", "click Application 1");
		Assert.Matches(@"^Application 1 \| Match 1 village-house.xml \| By bob, pending, made [-0-9: ]+ \| \[Accept Application\] \| \[Deny Application\] \| \[Revoke Application\] \(off\) \| \[Cancel\]$", Menu());
		Host("click Accept Application", "click My Matches", "click Match 1");
		Assert.Equal(new List<string> { "log: Application 1 made", "log: Application 2 made", "log: Application 2 revoked", "log: Application 3 made", "log: Application 3 denied", "log: Application 1 accepted" },
			Log().FindAll(l => l.StartsWith("log: Application")));
		Assert.Contains("Host alice, guest bob, accepted", Menu());
		// Once an application is accepted, hosting from the last save is enabled. Hosting from the
		// last autosave stays off because there is no autosave yet.
		Assert.Contains("[Host Match (last Save)] | [Host Match (last Autosave)] (off)", Menu());
		Host("click Cancel", "click Logout", "field Login Input User Name bob", "click Login", "click My Applications");
		Assert.Equal("My Applications | [Application 1] | Match 1 village-house.xml, by bob, accepted | [Cancel]", Menu());
	}

	[Fact]
	public void HostAndGuestMeetInTheMatchRoomAndPlayItAsOverTheLan() {
		MeetInTheMatchRoom("village-house.xml");
		// The host created the match as Attacker and plays German, while the guest plays Russian.
		// Both sides loaded the scenario with the same hash.
		Assert.Equal("German", InfoBar("Player"));
		Assert.Equal(log.Find(l => l.StartsWith("log: Scenario loaded with Hash ")), guestOutput.Find(l => l.StartsWith("log: Scenario loaded with Hash ")));
		Guest("show");
		Assert.Contains("| Player Russian |", GuestExpects("Panel InfoBar"));
		Guest("click End Inspection");
		// The guest's action reaches the host as a command from scenarioDefender.
		HostLogs("log: scenarioDefender > EndInspection");
		Play("click End Inspection");
		Assert.Contains("Event: Inspection finished by Russian", scene.Show());
		GuestExpects("log: scenarioAttacker > EndInspection");
		Guest("frames 10", "show");
		GuestExpects("Event (red): Set up Units by Russian | Commit Setup to continue");
		// When the host leaves play, the guest reports that the connection was lost.
		Host("click Exit Play");
		GuestExpects("log: Lost network connection to other player, please restart and reconnect");
	}

	/// <summary>
	/// The shipped match played hotseat to the Advance phase of the last half turn, saved there,
	/// is played online to its end: the host keeps the autosave of the last phase on the web
	/// service, and the match is finished there.
	/// </summary>
	[Fact]
	public void TheHostKeepsTheSavesOnTheWebServiceAndTheEndOfTheScenarioFinishesTheMatch() {
		Host("click Play Match", "click Hotseat", "click match1.xml");
		Play("as Russian", "click End Inspection", "as German", "click End Inspection", "as Russian", "click Commit Setup", "as German", "click Commit Setup",
			"as Russian", "type SelectCounter 14", "type SelectHex 0 0", "click Place Sniper", "click Commit Sniper",
			"as German", "type SelectCounter 13", "type SelectHex 0 0", "click Place Sniper", "click Commit Sniper");
		// Ends phases for up to 500 rounds until the Advance phase of turn 3 of 3 with Russian
		// attacking. When End Phase is off, Tab hands the turn to the other side.
		for (int i = 0; i < 500 && (InfoBar("Turn") != "3 of 3" || !InfoBar("Attacker").StartsWith("Russian") || InfoBar("Phase") != "Advance"); i++) {
			Play(scene.Show().Contains("[End Phase] (off)") ? "key Tab" : "click End Phase");
		}
		// The saved game is offered in the next step as save-match1.xml.
		Play("as Russian", "type SaveMatch", "click Exit Play");
		MeetInTheMatchRoom("save-match1.xml");
		Assert.Equal("Advance", InfoBar("Phase"));
		Guest("click End Phase");
		HostLogs("log: scenarioDefender > EndPhase");
		// Ending Advance leads to Close Combat, and the host's own End Phase after that finishes
		// the match on the web service.
		Assert.Equal("Close Combat", InfoBar("Phase"));
		Guest("click End Phase");
		HostLogs("log: scenarioDefender > EndPhase");
		Host("click End Phase");
		HostLogs("log: Match 1 finished");
		Host("click Exit Play", "click Play Match", "click Online", "click My Matches", "click Match 1");
		// Once the match is played online to its end, it shows as finished with an autosave time.
		Assert.Matches(@"Host alice, guest bob, finished \| Created [-0-9: ]+, last save [-0-9: ]+, last autosave [-0-9: ]+ \|", Menu());
	}

	[Fact]
	public void EachCancelGoesBackToTheMenuItsLabelLeadsTo() {
		Host("click Play Match", "click Online", "click Register New User", "click Cancel");
		Assert.StartsWith("Login |", Menu());
		Host("click Cancel");
		Assert.Null(Menu());
		Assert.Contains("Panel ToolBar: [Exit Play] | [Hotseat] | [LAN (Host)] | [LAN (Client)] | [Online]", scene.Show());
		Host(Register("alice"));
		Host(CreateMatch("village-house.xml", "Rated No", "Attacker"));
		// Each of these menus, opened from the user menu, is not the user menu itself, and its
		// Cancel leads back to it. A final Cancel hides the web service menu.
		foreach (string[] menu in new string[][] { new string[] { "click Create Match" }, new string[] { "click My Matches" },
			new string[] { "click My Matches", "click Match 1" }, new string[] { "click My Applications" },
			new string[] { "click My Matches", "click Match 1", "click List Applications" } }) {
			Host(menu);
			Assert.DoesNotMatch("^User ", Menu());
			Host("click Cancel");
			Assert.StartsWith("User alice |", Menu());
		}
		Host("click Cancel");
		Assert.Null(Menu());
	}
}
