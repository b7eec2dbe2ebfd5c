/*
 * Tests hotseat play of match1.xml: the menus, creating and saving matches, the order of phases
 * across turns, the event panel, selections, and commands refused in hotseat. Both sides share one
 * screen. As presses Tab to put the wanted side at it, and the helpers read the player, phase and
 * turn from the info bar's line of the shown text. PlaceSniper, SetUp and HalfTurn chain these
 * steps into whole phases, and PlaceSniper waits with WaitFor and Settle between its steps so that
 * answers from worker threads have been shown.
 */
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Hotseat play of the shipped match match1.xml (village-house.xml: Germans attack, Russians set up
/// first; the German sniper is counter 13 in hex 0 0, the Russian one 14 in hex 1 0).
/// </summary>
public class MatchTests : GameTest {
	private string Line(string start) {
		// Returns null when no line starts with the text, for example when the side at the screen
		// has no tool bar.
		foreach (string line in scene.Show().Split('\n')) {
			if (line.StartsWith(start)) {
				return line.Trim();
			}
		}
		return null;
	}

	/// <summary>
	/// The info bar's value after the label ("Player" gives "German").
	/// </summary>
	private string InfoBar(string label) {
		// For the label "Attacker", the item "Attacker German {SAN 2}" gives "German {SAN 2}", and
		// "Turn" gives "1 of 3". If no info bar is shown, Line returns null and Split throws.
		foreach (string item in Line("Panel InfoBar").Split(" | ")) {
			if (item.StartsWith(label + " ")) {
				return item.Substring(label.Length + 1);
			}
		}
		return null;
	}

	/// <summary>
	/// Runs frames until the screen shows the text: some rules test on a worker thread.
	/// </summary>
	private void WaitFor(string text) {
		// Waits at most 400 frames with 5 ms sleeps each. It returns without an error when the
		// text never shows, leaving the next click or assert to fail.
		for (int i = 0; i < 400 && !scene.Show().Contains(text); i++) {
			scene.Frames(1);
			Thread.Sleep(5);
		}
	}

	private void As(string nationality) {
		// Assumes Tab switches to the other side, which works with the two sides of these matches.
		if (InfoBar("Player") != nationality) {
			scene.Key(KeyCode.Tab);
		}
	}

	private void EndPhase(string nationality) {
		As(nationality);
		// Click returns false when no such button is there, and that fails the test here.
		Assert.True(scene.Click("End Phase"));
	}

	private void PlayShippedMatch() {
		scene.Click("Play Match");
		scene.Click("Hotseat");
		scene.Click("match1.xml");
		scene.Frames(1);
	}

	/// <summary>
	/// Runs frames for a while, so that the worker threads of the sniper rule's earlier tests have
	/// shown their answers: two tests in flight may show their answers in either order.
	/// </summary>
	private void Settle() {
		for (int i = 0; i < 20; i++) {
			scene.Frames(1);
			Thread.Sleep(5);
		}
	}

	private void PlaceSniper(string nationality, int id) {
		As(nationality);
		Settle();
		// Settle runs before each step so that an answer still coming from the step before shows
		// before the next one starts.
		scene.Type("SelectCounter " + id);
		Settle();
		scene.Type("SelectHex 0 0");
		// "[Place Sniper] |" matches only the button in its on form, since a button that is off
		// shows " (off)" after its label. "[Commit Sniper]\n" likewise needs the button to be on
		// and last in its line.
		WaitFor("[Place Sniper] |");
		scene.Click("Place Sniper");
		WaitFor("[Commit Sniper]\n");
		Settle();
		scene.Click("Commit Sniper");
		scene.Frames(1);
	}

	/// <summary>
	/// Both sides inspect, commit their setup (the Russians may first make a dummy in the house)
	/// and place their snipers; then both end the setup phase.
	/// </summary>
	private void SetUp(bool russianDummy) {
		// The Russians inspect first, as the event panel test shows, then the Germans.
		As("Russian");
		scene.Click("End Inspection");
		scene.Frames(1);
		As("German");
		scene.Click("End Inspection");
		scene.Frames(1);
		As("Russian");
		// Hex 3 2 is the house, so a Russian dummy made here starts there before the setup is
		// committed.
		if (russianDummy) {
			scene.Type("SelectHex 3 2");
			scene.Click("Create Dummy Unit");
		}
		scene.Click("Commit Setup");
		scene.Frames(1);
		As("German");
		scene.Click("Commit Setup");
		scene.Frames(1);
		PlaceSniper("Russian", 14);
		PlaceSniper("German", 13);
		// The Germans, the attackers, end Setup first and the Russians after them; the next phase
		// is Rally.
		EndPhase("German");
		EndPhase("Russian");
	}

	/// <summary>
	/// Ends the phases from Rally to Close Combat, each by the side or sides that end it.
	/// </summary>
	private void HalfTurn() {
		// The first word drops the "{SAN n}" part, for example "German" from "German {SAN 2}".
		string a = InfoBar("Attacker").Split(' ')[0], d = InfoBar("Defender").Split(' ')[0];
		// Eleven ends in this order bring the game from Rally back to Rally with the other side
		// attacking, as the test into turn two checks after one call.
		foreach (string side in new string[] { a, d, a, a, d, a, a, d, a, a, d }) {
			EndPhase(side);
		}
	}

	private string LastHash() {
		string hash = null;
		// Keeps the last word of the last such line, for example "abc" from "log: Scenario loaded
		// with Hash abc"; null if no line has a hash.
		foreach (string line in Log()) {
			if (line.Contains(" with Hash ")) {
				hash = line.Substring(line.LastIndexOf(' ') + 1);
			}
		}
		return hash;
	}

	[Fact]
	public void HotseatListsTheMatchesAndCreateMatchMakesOneThatStartsAtTheStoredPhase() {
		scene.Click("Play Match");
		scene.Click("Hotseat");
		Assert.Contains("File Inspector: [match1.xml] | [Create Match]", scene.Show());
		Assert.True(scene.Click("Create Match"));
		Assert.Contains("Create Match: <match2.xml> | Scenario village-house.xml, side Attacker | [village-house.xml] | [Attacker] | [Defender] | [OK]", scene.Show());
		scene.Click("Defender");
		scene.Click("OK");
		// The new match is logged as an engine command with the scenario and the side the dialog
		// chose.
		Assert.Contains("log: engine > CreateMatch match2.xml village-house.xml scenarioDefender", Log());
		Assert.DoesNotContain("Create Match:", scene.Show());
		Assert.True(scene.Click("match2.xml"));
		scene.Frames(1);
		Assert.Equal("Panel InfoBar: WW2T v0.1.58a | Mode Scenario | Match match2.xml | Scenario village-house.xml | Turn 1 of 3 | Phase Setup | "
			+ "Attacker German {SAN 2} | Defender Russian {SAN 3} | Attacker wins No | Player German | [Exit Play] | [Switch Player] | [End Phase] (off)", Line("Panel InfoBar"));
		// the Russians inspect first: the German at the screen has no menu
		Assert.Null(Line("Panel ToolBar"));
		scene.Key(KeyCode.Tab);
		Assert.Equal("Russian", InfoBar("Player"));
		Assert.Equal("Panel ToolBar: [End Inspection]", Line("Panel ToolBar"));
	}

	[Fact]
	public void SaveMatchExitAndPlayAgainResumeTheSameFromTheLastSaveAndFromTheAutosave() {
		scene.Type("OpenScenarioPlayer");
		scene.Type("PlayHotseat");
		scene.Type("CreateMatch m.xml village-house.xml scenarioAttacker");
		// The "false" of Play starts from the match file itself; the "true" below starts from the
		// autosave.
		scene.Type("Play m.xml false");
		scene.Frames(1);
		SetUp(false);
		EndPhase("German");
		EndPhase("Russian");
		Assert.Contains("log: Prep Fire Phase started", Log());
		// only the side acting may save
		scene.Type("SaveMatch");
		// After the last EndPhase the Russian is at the screen while the Germans act in Prep Fire,
		// so this save is refused.
		Assert.Contains("log (error): Only active player can SaveMatch", Log());
		As("German");
		scene.Type("SaveMatch");
		string saved = LastHash();
		scene.Type("ExitPlay");
		scene.Type("OpenScenarioPlayer");
		scene.Type("PlayHotseat");
		scene.Type("Play m.xml true");
		// the autosave is from the phase's start, which runs again
		Assert.Contains("log: Prep Fire Phase started", Log());
		Assert.Equal("Prep Fire", InfoBar("Phase"));
		scene.Type("SaveMatchAs copy.xml");
		// The copy saved from the autosave state has the same hash as the German's save.
		Assert.Equal(saved, LastHash());
		scene.Type("ExitPlay");
		scene.Click("Play Match");
		scene.Click("Hotseat");
		Assert.Contains("File Inspector: [copy.xml] | [m.xml] | [match1.xml] | [Create Match]", scene.Show());
		scene.Click("m.xml");
		Assert.Equal(saved, LastHash());
		Assert.Equal("Prep Fire", InfoBar("Phase"));
		Assert.Equal("German", InfoBar("Player"));
	}

	[Fact]
	public void EndPhaseAndSwitchPlayerRunTheNinePhasesForBothSidesIntoTurnTwo() {
		PlayShippedMatch();
		SetUp(false);
		EndPhase("German");
		EndPhase("Russian");
		Assert.Equal("Prep Fire", InfoBar("Phase"));
		As("Russian");
		Assert.Null(Line("Panel ToolBar"));
		// In Prep Fire only the attacker acts, so the Russian at the screen sees End Phase refused
		// by its tooltip and, when typed, by an error.
		Assert.Equal("Wait, the other player is acting", scene.Hover("End Phase"));
		scene.Type("EndPhase");
		Assert.Contains("log (error): Wait, the other player is acting", Log());
		// After Tab the German has the tool bar, with every Prep Fire tool off while nothing is
		// selected.
		scene.Key(KeyCode.Tab);
		Assert.Equal("End Phase", scene.Hover("End Phase"));
		Assert.Equal("Panel ToolBar: [Prep Fire] (off) | [Opportunity Fire] (off) | [Throw Demolition Charge] (off) | [Mop Up Building] (off) | "
			+ "[Disassemble Support Weapon] (off) | [Reassemble Support Weapon] (off)", Line("Panel ToolBar"));
		EndPhase("German");
		EndPhase("German");
		Assert.Equal("Defensive Fire", InfoBar("Phase"));
		Assert.Equal("Only the other player can end this phase", scene.Hover("End Phase"));
		// From Defensive Fire on, these ends lead to Rally with the Russians now attacking, still
		// in turn 1.
		foreach (string side in new string[] { "Russian", "German", "German", "Russian", "German", "German", "Russian" }) {
			EndPhase(side);
		}
		Assert.Equal("Rally", InfoBar("Phase"));
		Assert.Equal("1 of 3", InfoBar("Turn"));
		Assert.Equal("Russian {SAN 3}", InfoBar("Attacker"));
		// One half turn with the Russians attacking makes it turn 2, with the Germans attacking
		// again.
		HalfTurn();
		Assert.Equal("2 of 3", InfoBar("Turn"));
		Assert.Equal("German {SAN 2}", InfoBar("Attacker"));
		Assert.Equal("Rally", InfoBar("Phase"));
	}

	[Fact]
	public void PlayingTheLastTurnOutEndsTheScenarioWithTheVictoryResultInTheLog() {
		PlayShippedMatch();
		SetUp(true);
		// Six half turns are three full turns, so turn 3 of 3 is played out and the scenario ends.
		for (int i = 0; i < 6; i++) {
			HalfTurn();
		}
		Assert.Equal("3 of 3", InfoBar("Turn"));
		Log();
		Assert.Contains("log: Dummy Counter #15, Loc #13  removed from Play", log);
		// With the Russian dummy in the house, the log shows it removed from play and the attacker
		// losing.
		Assert.Contains("log: Scenaro ended, Scenario attacker lost", log);
	}

	[Fact]
	public void TheEventPanelShowsEventsAndABlockingOneHoldsThePhaseUntilAnswered() {
		PlayShippedMatch();
		// A red event blocks the phase: End Phase is refused until the Russians end their
		// inspection.
		Assert.Contains("Event (red): Inspect Scenario OB by Russian | End Inspection to continue", scene.Show());
		Assert.Equal("Resolve the pending event first", scene.Hover("End Phase"));
		As("Russian");
		scene.Click("End Inspection");
		scene.Frames(1);
		string screen = scene.Show();
		Assert.Contains("Event: Inspection finished by Russian | \nEvent (red): Inspect Scenario OB by German | End Inspection to continue", screen);
		// Space takes the German's pending inspection event off the panel, while the Russian's
		// finished event stays.
		scene.Key(KeyCode.Space);
		Assert.DoesNotContain("Inspect Scenario OB by German", scene.Show());
		Assert.Contains("Event: Inspection finished by Russian", scene.Show());
	}

	[Fact]
	public void SelectionsGoThroughTheCurrentPhaseAndEscapeDeselects() {
		PlayShippedMatch();
		As("Russian");
		scene.Click("End Inspection");
		scene.Frames(1);
		As("German");
		scene.Click("End Inspection");
		scene.Frames(1);
		As("Russian");
		scene.Type("SelectHex 3 2");
		Assert.Contains("[Create Dummy Unit] |", Line("Panel ToolBar"));
		scene.Key(KeyCode.Escape);
		Assert.Contains("[Create Dummy Unit] (off)", Line("Panel ToolBar"));
		scene.Click("Commit Setup");
		scene.Frames(1);
		As("German");
		scene.Click("Commit Setup");
		scene.Frames(1);
		As("Russian");
		// Hex 1 0 holds the Russian sniper, so selecting the side's new counters there and then
		// hex 0 0 turns Place Sniper on.
		scene.Type("SelectPlayerCountersNew 1 0");
		scene.Type("SelectHex 0 0");
		WaitFor("[Place Sniper] |");
		Assert.Contains("[Place Sniper] |", Line("Panel ToolBar"));
	}

	[Fact]
	public void SendMessageIsRefusedInHotseatAndExitPlayLeavesTheMatch() {
		PlayShippedMatch();
		scene.Type("M hello");
		scene.Type("SendMessage hello");
		// Both the short M and SendMessage must each be refused once, for exactly two errors.
		Assert.Equal(2, Log().FindAll(line => line == "log (error): Not possible in hotseat play").Count);
		scene.Type("InspectHex 3 2");
		scene.Type("InspectPlayerCountersNew 3 2");
		// The two inspectors opened just before must be gone after Exit Play, as must the event
		// panel.
		Assert.True(scene.Click("Exit Play"));
		string screen = scene.Show();
		Assert.Contains("Panel ToolBar: [Exit Game] | [Play Match] | [Edit Map] | [Edit Scenario]", screen);
		Assert.DoesNotContain("Event", screen);
		Assert.DoesNotContain("Inspector", screen);
	}
}
