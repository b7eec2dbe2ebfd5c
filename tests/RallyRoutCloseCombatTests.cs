/*
 * Drives hotseat matches through the scene's clicks and typed commands, then asserts on the
 * rendered text and the log. Each test first has Play rewrite the scenario with the phase, the
 * acting side and counter fields, and Play then starts the match. Dice must come after Play and
 * before the click whose rolls it fixes. As, Line and WaitFor read the InfoBar and hex lines,
 * switch the active player, and poll for results that appear only after later frames. RussianRouts
 * and CloseCombat hold the setups shared by the rout and close combat tests, and Submit sends one
 * side's close combat for location 13.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Rally, rout, advance and close combat in hotseat play of the shipped match match1.xml, started at
/// the phase a test needs from the copy of village-house.xml it starts from, edited first (the phase,
/// and fields of counters such as locationID or isBroken). Russians: squad 2 (HMG 3) in the house's
/// ground location 13 (hex 3 2), half squad 4 and leader 6 upstairs; Germans: squad 7 (FT 8) in 23
/// (hex 3 4), squad 9 (LMG 10, DC 11) with leader 12 (9-1) in 22 (hex 2 4). The dice are set by
/// seeding UnityEngine.Random once the match has started.
/// </summary>
public class RallyRoutCloseCombatTests : GameTest {
	/// <summary>
	/// Plays the match from the phase's start with the counters changed: "7 locationID=13 isBroken=true".
	/// </summary>
	private void Play(string phase, params string[] counters) {
		// The scenario is rewritten in place in the test data folder before the match is started
		// from it.
		string file = Path.Combine(data, "scenarios", "village-house.xml");
		XElement scenario = XDocument.Load(file).Root;
		scenario.Element("phaseName").Value = phase;
		// The actor is always set to the scenario attacker, so each test begins with the Germans
		// to act, and tests that need the Russians switch with As.
		scenario.Element("actor").Value = Scenario.SCENARIO_ATTACKER;
		foreach (string counter in counters) {
			// A spec such as "7 locationID=22 isBroken=true" splits on spaces into the id "7" and
			// the field=value pairs, so a value cannot contain a space.
			string[] fields = counter.Split(' ');
			// First throws if no counter has that id, and each named field must already exist as a
			// child element, since Element returns null otherwise and reading Value then throws.
			XElement c = scenario.Element("counters").Elements().First(e => e.Element("id").Value == fields[0]);
			foreach (string field in fields.Skip(1)) {
				// Each pair is split on '=' and only the text between the first and second '=' is
				// kept as the value.
				c.Element(field.Split('=')[0]).Value = field.Split('=')[1];
			}
		}
		// The file must be saved before the clicks below, which start the match.
		scenario.Document.Save(file);
		scene.Click("Play Match");
		scene.Click("Hotseat");
		scene.Click("match1.xml");
	}

	/// <summary>
	/// Seeds the dice so that the next dice rolled show these pips (0: any).
	/// </summary>
	private static void Dice(params int[] pips) {
		// Searches seeds upward from 0, replaying the first draws of UnityEngine.Random.Range(1,
		// 7) for each seed; that call returns 1 to 6. A seed is kept once every nonzero pip
		// matches in order. For Dice(2, 3), the first draw must be 2 and the second 3; a 0 still
		// uses up one draw but accepts any value.
		int seed = 0;
		while (true) {
			UnityEngine.Random.seed = seed;
			if (pips.All(p => UnityEngine.Random.Range(1, 7) == p || p == 0)) {
				break;
			}
			seed++;
		}
		// Reseeding with the found seed rewinds the generator, so the game's next draws repeat the
		// ones just checked instead of following them.
		UnityEngine.Random.seed = seed;
	}

	private string Line(string start) {
		// Returns the first rendered line that starts with start, trimmed, or null when no line
		// does.
		return scene.Show().Split('\n').FirstOrDefault(line => line.StartsWith(start))?.Trim();
	}

	private void As(string nationality) {
		// The InfoBar names the player in control; when that is not the one wanted, Tab is pressed
		// once, so the tests rely on a single press reaching the other of the two sides.
		if (!Line("Panel InfoBar").Contains("| Player " + nationality + " |")) {
			scene.Key(KeyCode.Tab);
		}
	}

	/// <summary>
	/// Runs frames until the condition holds: some rules test and act on a worker thread.
	/// </summary>
	private void WaitFor(Func<bool> condition) {
		// Gives up without failing after 400 frames with a 5 ms sleep each, about 2 s of sleeping,
		// so the assertion after a WaitFor is what reports a timeout.
		for (int i = 0; i < 400 && !condition(); i++) {
			scene.Frames(1);
			Thread.Sleep(5);
		}
	}

	private void WaitFor(string text) {
		// The text may appear anywhere on the rendered screen, not in one particular line.
		WaitFor(() => scene.Show().Contains(text));
	}

	[Fact]
	public void ABrokenSquadRalliesUnderItsLeaderAndAnotherFailsOnAHighRoll() {
		// Squad 7 and its flamethrower join squad 9 and leader 12 in location 22, with both squads
		// broken, so the leader can rally both in one attempt.
		Play("Rally", "7 locationID=22 isBroken=true", "8 locationID=22", "9 isBroken=true");
		scene.Type("SelectCounter 12");
		// With only the leader selected, the hover names what is missing, and typing Rally anyway
		// logs the same text as an error.
		Assert.Equal("Select one Good Order leader and the broken units to rally", scene.Hover("Rally"));
		scene.Type("Rally");
		Assert.Contains("log (error): Select one Good Order leader and the broken units to rally", Log());
		scene.Type("SelectCounter 9");
		scene.Type("SelectCounter 7");
		Assert.Equal("Rally Unit(s) with DRM -1 and possibly DM DRM per unit", scene.Hover("Rally"));
		// The rolls are 2 and 3 for squad 9 and 5 and 6 for squad 7: 5 - 1 = 4 is within morale 8
		// and rallies, while 11 - 1 = 10 exceeds morale 9 and fails.
		Dice(2, 3, 5, 6);
		scene.Click("Rally");
		Assert.Contains("Event: Rally German | Squad #9  Morale 8 DR 5 -1 DRM =  4 | Squad #7  Morale 9 DR 11 -1 DRM =  10 | Rallied 1 Failed 1 CR 0", scene.Show());
		// one attempt a phase
		scene.Type("SelectCounter 9");
		Assert.Equal("This unit has already attempted to rally", scene.Hover("Rally"));
	}

	[Fact]
	public void ABrokenSquadWithoutLeaderSelfRalliesAndAnOriginalTwoPromotesALeader() {
		// Squad 7 stays broken in location 23 with no leader, while squad 9 and its two support
		// weapons move to 21, so squad 7 is the only squad in its location.
		Play("Rally", "7 isBroken=true", "9 locationID=21 isBroken=true", "10 locationID=21", "11 locationID=21");
		scene.Type("SelectCounter 9");
		scene.Type("SelectCounter 7");
		Assert.Equal("Select the broken unit to self rally", scene.Hover("Self Rally"));
		// Selecting 9 a second time leaves only squad 7 selected, as the hover and the event for
		// squad 7 show.
		scene.Type("SelectCounter 9");
		Assert.Equal("Self Rally selected Unit with DRM 1", scene.Hover("Self Rally"));
		// Both dice show 1: the roll is 2, the +1 DRM makes it 3, and the original 2 also creates
		// leader 13, the next free counter id, with squad 7.
		Dice(1, 1);
		scene.Click("Self Rally");
		scene.Frames(1);
		string screen = scene.Show();
		Assert.Contains("Event: Self Rally German | Squad #7  Morale 9 DR 2 +1 DRM =  3 | Self Rallied 1 Failed 0 CR 0\nEvent: Field Promotion German | Leader #13 7-0 joins Unit #7", screen);
		// The new leader stands in hex 3 4, the hex of location 23, listed after the squad and its
		// flamethrower.
		Assert.Contains("Squad 7 scenarioAttacker, Flamethrower 8 scenarioAttacker, Leader 13 scenarioAttacker", Line("Hex 3 4"));
		scene.Type("SelectCounter 7");
		scene.Type("SelectCounter 9");
		// With a promotion already made in this phase, the hover refuses another.
		Assert.Equal("A field promotion has already been made", scene.Hover("Self Rally"));
	}

	[Fact]
	public void AnOriginalTwelveOnSelfRallyShowsTheRollAndCRWhenItsWoundKillsTheLeader() {
		// Only leader 12 is moved to location 21 and broken; hex 1 4 is where the test later looks
		// for him.
		Play("Rally", "12 locationID=21 isBroken=true");
		scene.Type("SelectCounter 12");
		// 6, 6 for the self rally, 6 for the wound
		Dice(6, 6, 6);
		Assert.True(scene.Click("Self Rally"));
		// The leader's morale lies between the two checked fragments, so the test pins the 12 + 1
		// = 13 total and the casualty reduction without fixing the morale value.
		Assert.Contains("Event: Self Rally German | Leader #12  Morale ", scene.Show());
		Assert.Contains(" DR 12 +1 DRM =  13 | Self Rallied 0 Failed 0 CR 1", scene.Show());
		// The wound eliminates the leader, so he is no longer listed in hex 1 4.
		Assert.DoesNotContain("Leader 12", Line("Hex 1 4"));
	}

	[Fact]
	public void ASquadDeploysIntoHalfSquadsUnderItsLeaderAndTheyRecombine() {
		// Squad 7 and its flamethrower join leader 12 in location 22 so that the leader can lower
		// the deploy roll.
		Play("Rally", "7 locationID=22", "8 locationID=22");
		scene.Type("SelectCounter 7");
		Assert.Equal("Select one squad and one leader", scene.Hover("Deploy Squad"));
		scene.Type("SelectCounter 12");
		Assert.Equal("Deploy Squad with NTC and DRM -1", scene.Hover("Deploy Squad"));
		// 3 and 4 give the original 7, and the leader's -1 gives the final 6, which is reported as
		// a success.
		Dice(3, 4);
		scene.Click("Deploy Squad");
		Assert.Contains("Event: Deploy Squad #7 German | Original/Final DR 7/6 Success", scene.Show());
		// The two half squads receive the next free ids, 13 and 14, and the recombined squad later
		// receives 15.
		Assert.Contains("HalfSquad 13 scenarioAttacker, HalfSquad 14 scenarioAttacker", Line("Hex 2 4"));
		scene.Type("SelectCounter 13");
		scene.Type("SelectCounter 14");
		Assert.Equal("Recombine Half Squads as their sole action", scene.Hover("Recombine Half Squad"));
		scene.Click("Recombine Half Squad");
		Assert.Contains("log: Half Squads recombined into Squad # 15", Log());
		Assert.Contains("Squad 15 scenarioAttacker", Line("Hex 2 4"));
		// the leader has had his one recombination too
		scene.Type("DeselectAll");
		scene.Type("SelectCounter 12");
		Assert.Equal("This unit has already attempted to recombine", scene.Hover("Recombine Half Squad"));
	}

	/// <summary>
	/// The Russian squad 2, broken in hex 3 3 next to the German squad 7, must rout; the house next
	/// to it is its target.
	/// </summary>
	private void RussianRouts() {
		// Squad 2 and its HMG are put broken in location 18, hex 3 3, next to squad 7, and one End
		// Phase is clicked before control is taken as the Russian player.
		Play("Rout", "2 locationID=18 isBroken=true", "3 locationID=18");
		scene.Click("End Phase");
		As("Russian");
		scene.Type("SelectCounter 2");
		// The rout path shows only after later frames, so selecting the squad is followed by
		// polling until its first step is drawn.
		WaitFor("rout path step 1");
	}

	[Fact]
	public void ABrokenUnitNextToTheEnemyRoutsToTheBuildingAlongTheShownPath() {
		RussianRouts();
		// Hex 3 2 is both the rout target and the first step of the path.
		Assert.Contains("stairwell, target, rout path step 1,", Line("Hex 3 2"));
		scene.Type("SelectHex 3 2");
		// The Rout button is waited for before it is hovered, since it appears only after the
		// selected hex has been checked.
		WaitFor("[Rout] |");
		Assert.Equal("Rout Unit", scene.Hover("Rout"));
		scene.Click("Rout");
		WaitFor(() => Line("Hex 3 2").Contains("Squad 2 scenarioDefender"));
		// The HMG stays behind in hex 3 3, and the log states that the squad abandons it for lack
		// of IPC.
		Assert.Equal("Hex 3 3: open, HeavyMachineGun 3 scenarioDefender", Line("Hex 3 3"));
		Assert.Contains("log: Infantry #2 abandones SW # 3 due to lack of IPC", Log());
	}

	[Fact]
	public void RoutRefusesLocationsNextToTheEnemyOffThePathNotAdjacentAndUnitsThatNeedNotRout() {
		RussianRouts();
		// Each selection breaks a different rule in turn: a location next to a known enemy, one
		// off the rout path, one not adjacent, and then leader 6, which is not a unit that can or
		// must rout.
		scene.Type("SelectHex 2 3");
		Assert.Equal("Routing units cannot move closer to or next to a known enemy unit", scene.Hover("Rout"));
		scene.Type("SelectHex 4 3");
		Assert.Equal("Select a location on a valid rout path", scene.Hover("Rout"));
		scene.Type("SelectHex 0 0");
		Assert.Equal("Select a location adjacent to the routing units", scene.Hover("Rout"));
		scene.Type("SelectCounter 2");
		scene.Type("SelectCounter 6");
		Assert.Equal("Select only units that can or must rout", scene.Hover("Rout"));
	}

	[Fact]
	public void ABrokenUnitInSightOfAnEnemyBeyondItsNormalRangeNeedNotRout() {
		// squad 7 (normal range 4) is six hexes away in hex 3 4
		Play("Rout", "2 locationID=0 isBroken=true", "3 locationID=0");
		// After the German End Phase and then the Russian one, the broken squad is still in hex 0
		// 0, so the phase ended without forcing it to rout.
		scene.Click("End Phase");
		As("Russian");
		scene.Click("End Phase");
		Assert.Contains("Squad 2 scenarioDefender", Line("Hex 0 0"));
	}

	[Fact]
	public void ABrokenUnitThatAMovingEnemyComesToSeeMustRout() {
		// Squad 2 starts broken in location 9 with its HMG, and the Germans move during the
		// movement phase until the squad is in their sight.
		Play("Movement", "2 locationID=9 isBroken=true", "3 locationID=9");
		foreach (string move in new string[] { "2 4 to 2 3", "2 3 to 2 2" }) {
			// Each move string is sliced by position: for "2 4 to 2 3", Substring(0, 3) gives the
			// start hex "2 4" and Substring(7) the target "2 3", so hex numbers must be single
			// digits.
			scene.Type("SelectPlayerCountersNew " + move.Substring(0, 3));
			scene.Type("SelectHex " + move.Substring(7));
			scene.Click("Move");
			scene.Frames(1);
			// After each move, the other player's chance to act is passed before the next move is
			// made.
			scene.Click("Pass other Player");
		}
		// Each End Phase is made by the side named, and together they bring play to the point
		// where the Russians act with the seen squad.
		foreach (string side in new string[] { "German", "Russian", "German", "German" }) {
			As(side);
			scene.Click("End Phase");
		}
		As("Russian");
		scene.Type("SelectCounter 2");
		// The assertion repeats the awaited text because WaitFor returns without failing when it
		// times out.
		WaitFor("rout path step 1");
		Assert.Contains("rout path step 1", scene.Show());
	}

	[Fact]
	public void ABrokenUnitLowCrawlsOneLocationAndCannotRoutOnAfterIt() {
		RussianRouts();
		scene.Type("SelectHex 3 2");
		// Crawl is waited for just like Rout, since it is offered only after the target hex has
		// been checked.
		WaitFor("[Crawl] |");
		Assert.Equal("Low Crawl Unit", scene.Hover("Crawl"));
		scene.Click("Crawl");
		WaitFor(() => Line("Hex 3 2").Contains("Squad 2 scenarioDefender"));
		// After the crawl, the same hex selection is refused for rout, so the squad cannot move
		// on.
		scene.Type("SelectHex 3 2");
		Assert.Equal("Select only units that can or must rout", scene.Hover("Rout"));
	}

	[Fact]
	public void AGoodOrderUnitBreaksVoluntarily() {
		// No counters are changed, so every German unit starts in Good Order and the hover first
		// asks for a selection.
		Play("Rout");
		Assert.Equal("Select the units to break voluntarily", scene.Hover("Break"));
		scene.Type("SelectCounter 7");
		Assert.Equal("Voluntary break Unit to allow for Rout", scene.Hover("Break"));
		scene.Click("Break");
		Assert.Contains("log: Infantry # 7 breaks", Log());
		// Squad 7, now broken and still selected, no longer qualifies for a voluntary break.
		Assert.Equal("Select only unbroken infantry units", scene.Hover("Break"));
	}

	[Fact]
	public void ASquadAdvancesIntoTheEnemyLocationAndASupportWeaponIsTransferred() {
		// Squad 7 and its flamethrower start in hex 3 3, next to the Russians in hex 3 2.
		Play("Advance", "7 locationID=18", "8 locationID=18");
		scene.Type("SelectCounter 7");
		Assert.Equal("Select the units to advance and one target location", scene.Hover("Advance"));
		scene.Type("SelectHex 3 2");
		Assert.Equal("Advance Unit (even into enemy Location)", scene.Hover("Advance"));
		scene.Click("Advance");
		// The advancing counters are listed last in hex 3 2, after every Russian counter there.
		Assert.EndsWith("Squad 2 scenarioDefender, HalfSquad 4 scenarioDefender level 1, Leader 6 scenarioDefender level 1, HeavyMachineGun 3 scenarioDefender, "
			+ "MediumMachineGun 5 scenarioDefender level 1, Squad 7 scenarioAttacker, Flamethrower 8 scenarioAttacker", Line("Hex 3 2"));
		// the Russian squad still there keeps the location
		scene.Type("InspectHex 3 2");
		Assert.Contains("| [Location 13] | woodenbuilding level 0 controlled by scenarioDefender |", Line("Panel Inspector Hex"));
		scene.Type("SelectHex 3 3");
		// A second advance by squad 7, still selected, is refused.
		Assert.Equal("This unit has already advanced this phase", scene.Hover("Advance"));
		scene.Key(KeyCode.Escape);
		scene.Type("SelectCounter 9");
		scene.Type("SelectCounter 12");
		// Squad 9 and leader 12 share location 22; the transfer also needs the SW, and once LMG 10
		// is selected it moves from the squad to the leader.
		Assert.Equal("Select exactly two infantry units and one SW", scene.Hover("Transfer Support Weapon"));
		scene.Type("SelectCounter 10");
		Assert.Equal("Transfer SW between the units", scene.Hover("Transfer Support Weapon"));
		scene.Click("Transfer Support Weapon");
		Assert.Contains("log: SW has been transfered", Log());
		scene.Type("InspectPlayerCountersNew 2 4");
		Assert.Contains("[Counter 10] | German LightMachineGun 3-8 ROF 1 held by counter 12", Line("Panel Inspector Counters"));
	}

	/// <summary>
	/// Ends the advance phase with the counters changed (German ones moved into the house's ground
	/// location) and the dice seeded, and opens the close combat inspector there once the close
	/// combat is set up (the Russians there have no SMC to lock).
	/// </summary>
	private void CloseCombat(int[] dice, params string[] counters) {
		// Dice are seeded after Play and before End Phase, so the first rolls made after the
		// advance phase, the ambush drs, take the first pips.
		Play("Advance", counters);
		Dice(dice);
		scene.Click("End Phase");
		scene.Type("SelectHex 3 2");
		// Both waits cover work the game finishes in later frames: first the button for the
		// location, then the inspector showing the Russian SMC lock.
		WaitFor("[Close Combat] |");
		scene.Click("Close Combat");
		WaitFor("Russian SMC locked");
	}

	private void Submit(string nationality) {
		As(nationality);
		// 13 is the house's ground location where every close combat here takes place; a round is
		// resolved only after both sides have submitted.
		scene.Type("CloseCombat 13");
	}

	[Fact]
	public void CloseCombatResolvesWithTheGroupsEachSideArrangedInTheInspector() {
		// Pips 3 and 3 are the ambush drs, 2 and 4 are squad 9's attack, and 6 and 6 are squad 2's
		// attack.
		CloseCombat(new int[] { 3, 3, 2, 4, 6, 6 }, "7 locationID=13", "8 locationID=13", "9 locationID=13", "10 locationID=13", "11 locationID=13", "12 locationID=13");
		WaitFor("Qualified for ambush");
		// German 3 - 1 = 2 against Russian 3 + 0 = 3 qualifies nobody for ambush.
		Assert.Contains("Event: Ambush Advance into Woods/Building CC | German dr 3 -1 DRM =  2 | Russian dr 3 +0 DRM =  3 | Qualified for ambush Nobody", scene.Show());
		Assert.Equal("Open the Close Combat Inspector of the selected location", scene.Hover("Close Combat"));
		Assert.Equal("Close Combat Inspector: Close Combat in Location #13 | German SMC not locked, Russian SMC locked | Group 0 | [Unit #7] | German Squad 5-4-8 | "
			+ "[Unit #9] | German Squad 4-6-7 | [Unit #12] | German Leader 9-1 | [Group 0 attacks] | vs | [Unit #2] | Russian Squad 4-4-7 | [To Group 0] | [To New Group] | "
			+ "[Submit Close Combat] | [Close Inspector]", Line("Close Combat Inspector"));
		// the leader fights with squad 7; once the leaders are locked squad 9 alone attacks squad 2
		scene.Click("Unit #12");
		scene.Click("Unit #7");
		scene.Click("Unit #9");
		scene.Click("To New Group");
		// The error comes only from the regrouping: leader 12 is still placed with squad 7, as the
		// later inspector line shows.
		Assert.Contains("log (error): Both sides must lock their SMC before other units can be regrouped", Log());
		Assert.Equal("Lock SMC status", scene.Hover("Lock Leader"));
		scene.Click("Lock Leader");
		scene.Click("Unit #2");
		scene.Click("To New Group");
		scene.Click("Unit #9");
		scene.Click("To Group 1");
		// Clicking group 0's attack button switches it to holds, so only group 1 attacks.
		scene.Click("Group 0 attacks");
		Assert.Equal("Close Combat Inspector: Close Combat in Location #13 | German SMC locked, Russian SMC locked | Group 0 | [Unit #7] | German Squad 5-4-8 | "
			+ "[Unit #12] | German Leader 9-1 with #7 | [Group 0 holds] | vs | [To Group 0] | Group 1 | [Unit #9] | German Squad 4-6-7 | [Group 1 attacks] | vs | "
			+ "[Unit #2] | Russian Squad 4-4-7 | [To Group 1] | [To New Group] | [Submit Close Combat] | [Close Inspector]", Line("Close Combat Inspector"));
		scene.Click("Submit Close Combat");
		// After the German submit, the inspector marks it submitted and, seen by the Russians,
		// lists the Russian unit first in group 0.
		As("Russian");
		Assert.Contains("Close Combat in Location #13 | German SMC locked submitted, Russian SMC locked | Group 0 | [Unit #2] |", Line("Close Combat Inspector"));
		scene.Click("Submit Close Combat");
		// Squad 9's 2 + 4 = 6 equals kill number 6 and eliminates squad 2, while squad 2's 6 + 6 =
		// 12 is far above its kill number 4.
		Assert.Contains("Event: Close Combat Location #13 | German Group 1 #9 FP 4 vs #2 FP 4 kill 6 DR 6 +0 DRM = 6 Eliminated | "
			+ "Russian Group 0 #2 FP 4 vs #7 #9 #12 FP 10 kill 4 DR 12 +0 DRM = 12 No effect | Close Combat over", scene.Show());
		// The plain End Phase hover shows the close combat is over.
		Assert.Equal("End Phase", scene.Hover("End Phase"));
	}


	[Fact]
	public void AnMMCOutsideTheCloseCombatAndAGroupRowThatDoesNotExistAreRefused() {
		CloseCombat(new int[] { 3, 3 }, "7 locationID=13", "8 locationID=13", "12 locationID=13");
		// Squad 9 was left in location 22, so assigning leader 12 to it in location 13 is refused.
		scene.Type("AssignSMCToCCMMC 13 12 9");
		Assert.Contains("log (error): This unit is not part of this close combat", Log());
		// Only group 0 exists, so both group 1 and group -1 are refused, each logging the same
		// error once.
		scene.Type("SwitchCCAttackMode 3 2 center 1");
		scene.Type("SwitchCCAttackMode 3 2 center -1");
		Assert.Equal(2, Log().Count(line => line == "log (error): This close combat group does not exist"));
	}

	[Fact]
	public void TheAmbushingSideStrikesFirstAndOneAboveTheKillNumberReducesTheUnitWhoseRemainsStrikeBack() {
		// The pips are 1 and 6 for the ambush drs, 4 and 4 for squad 7's attack, one draw left
		// open by the 0, and 6 and 6 for the Russian half squad's attack.
		CloseCombat(new int[] { 1, 6, 4, 4, 0, 6, 6 }, "7 locationID=13", "8 locationID=13");
		WaitFor("Qualified for ambush German");
		Submit("German");
		Submit("Russian");
		// Kill 6 for 5 against 4 matches CloseCombatRule.KillNumber(5, 4). 4 + 4 - 1 = 7 is one
		// above it and reduces squad 2 to half squad 14, which attacks with 6 + 6 + 1 = 13.
		Assert.Contains("Event: Close Combat Location #13 | German Group 0 #7 FP 5 vs #2 FP 4 kill 6 DR 8 -1 DRM = 7 Casualty Reduction of Unit #2 | "
			+ "Russian Group 0 #14 FP 2 vs #7 FP 5 kill 4 DR 12 +1 DRM = 13 No effect | Melee continues", scene.Show());
		// the half squad left of the squad keeps the location
		scene.Type("InspectHex 3 2");
		Assert.Contains("| [Location 13] | woodenbuilding level 0 controlled by scenarioDefender |", Line("Panel Inspector Hex"));
		// ambush was the first round's: the Germans can no longer withdraw from it
		As("German");
		scene.Type("SelectHexAdd 3 3");
		Assert.Equal("Only the side with ambush status can withdraw", scene.Hover("Withdraw from Ambush"));
	}

	[Fact]
	public void CloseCombatOddsCountAsTheNextLowerRowOfTheTableAndBelowOneToEightKillNothing() {
		// 5 against 4 is 1.25 to 1 and keeps the 1 to 1 value 6, while 6 against 4 is exactly 3 to
		// 2 and rises to 7.
		Assert.Equal(6, CloseCombatRule.KillNumber(4, 4));
		Assert.Equal(6, CloseCombatRule.KillNumber(5, 4));
		Assert.Equal(7, CloseCombatRule.KillNumber(6, 4));
		Assert.Equal(5, CloseCombatRule.KillNumber(3, 4));
		// 1 to 8 still kills on 1, 1 to 9 returns 0, and 30 to 1 returns 13.
		Assert.Equal(1, CloseCombatRule.KillNumber(1, 8));
		Assert.Equal(0, CloseCombatRule.KillNumber(1, 9));
		Assert.Equal(13, CloseCombatRule.KillNumber(30, 1));
	}

	[Fact]
	public void AMeleeGoesOnIntoTheNextTurnWithoutAmbush() {
		// Ambush drs 3 and 3 give nobody ambush, and two rolls of 12 leave both squads in melee.
		CloseCombat(new int[] { 3, 3, 6, 6, 6, 6 }, "7 locationID=13", "8 locationID=13");
		WaitFor("Qualified for ambush Nobody");
		Submit("German");
		Submit("Russian");
		Assert.Contains("No effect | Melee continues", scene.Show());
		// The eleven End Phase clicks, each by the side named, run through the rest of the turn to
		// the next turn's close combat phase, where the Russians attack.
		foreach (string side in new string[] { "German", "Russian", "Russian", "German", "Russian", "Russian", "German", "Russian", "Russian", "German", "Russian" }) {
			As(side);
			scene.Click("End Phase");
		}
		Assert.Contains("log: Close Combat Phase started", Log());
		Assert.Contains("| Phase Close Combat | Attacker Russian", Line("Panel InfoBar"));
		scene.Type("SelectHex 3 2");
		WaitFor("[Close Combat] |");
		scene.Click("Close Combat");
		WaitFor("German Squad 5-4-8 in melee");
		Assert.Contains("Group 0 | [Unit #2] | Russian Squad 4-4-7 in melee | [Group 0 attacks] | vs | [Unit #7] | German Squad 5-4-8 in melee |", Line("Close Combat Inspector"));
		// A melee carried into a new turn gets no new ambush roll.
		Assert.DoesNotContain("Qualified for ambush", scene.Show());
	}

	[Fact]
	public void UnitsWithdrawFromMeleeAfterTheCloseCombatWithoutAttacking() {
		// Squads 2 and 7 start in melee, and only the Russian attack is rolled, with 6 and 6.
		CloseCombat(new int[] { 6, 6 }, "2 isInMelee=true", "7 locationID=13 isInMelee=true", "8 locationID=13");
		scene.Type("SelectCounter 7");
		// With squad 7 selected, the hover asks for a location adjacent to the close combat, which
		// hex 3 3 then is.
		Assert.Equal("Withdrawal must be to a location adjacent to the close combat", scene.Hover("Withdraw from Melee"));
		scene.Type("SelectHex 3 3");
		Assert.Equal("Withdraw the selected units from Melee into the selected location", scene.Hover("Withdraw from Melee"));
		scene.Click("Withdraw from Melee");
		Assert.Contains("Event: Withdraw from Melee German | Unit #7 to hex 3,3 after Close Combat", scene.Show());
		Submit("German");
		Submit("Russian");
		// Squad 2 attacks the withdrawn squad 7 with a -2 DRM: 12 - 2 = 10 is above kill number 5,
		// and squad 7 stays in hex 3 3.
		Assert.Contains("Event: Close Combat Location #13 | Russian Group 0 #2 FP 4 vs #7 FP 5 kill 5 DR 12 -2 DRM = 10 No effect | Close Combat over", scene.Show());
		Assert.Equal("Hex 3 3: open, Squad 7 scenarioAttacker, Flamethrower 8 scenarioAttacker", Line("Hex 3 3"));
	}

	[Fact]
	public void TheSideThatWinsTheAmbushRollMayWithdrawFromTheCloseCombat() {
		// German dr 1 against Russian dr 6 gives the Germans ambush.
		CloseCombat(new int[] { 1, 6 }, "7 locationID=13", "8 locationID=13");
		WaitFor("Qualified for ambush");
		Assert.Contains("Event: Ambush Advance into Woods/Building CC | German dr 1 +0 DRM =  1 | Russian dr 6 +0 DRM =  6 | Qualified for ambush German", scene.Show());
		// SelectHexAdd adds hex 3 3 to hex 3 2, which CloseCombat already selected.
		scene.Type("SelectHexAdd 3 3");
		Assert.Equal("Withdraw immediately into ADJACENT location", scene.Hover("Withdraw from Ambush"));
		As("Russian");
		scene.Type("SelectHex 3 2");
		scene.Type("SelectHexAdd 3 3");
		Assert.Equal("Only the side with ambush status can withdraw", scene.Hover("Withdraw from Ambush"));
		As("German");
		scene.Click("Withdraw from Ambush");
		Assert.Contains("Event: Withdraw from Ambush German | To hex 3,3", scene.Show());
		Assert.Equal("Hex 3 3: open, Squad 7 scenarioAttacker, Flamethrower 8 scenarioAttacker", Line("Hex 3 3"));
		// With the Germans gone, the close combat ends and the phase can end.
		Assert.Equal("End Phase", scene.Hover("End Phase"));
	}

	[Fact]
	public void TheGroupsLocksAndAttackModesOfACloseCombatSurviveASave() {
		CloseCombat(new int[] { 3, 3 }, "7 locationID=13", "8 locationID=13", "9 locationID=13", "10 locationID=13", "11 locationID=13", "12 locationID=13");
		// Leader 12 is put with squad 7 and locked; squad 9 then forms group 1, which starts
		// holding and is switched to attacks by the click, as the recorded line shows.
		scene.Click("Unit #12");
		scene.Click("Unit #7");
		scene.Click("Lock Leader");
		scene.Click("Unit #9");
		scene.Click("To New Group");
		scene.Click("Group 1 holds");
		string inspector = Line("Close Combat Inspector");
		Assert.Contains("[Unit #12] | German Leader 9-1 with #7 | [Group 0 attacks] | vs | [Unit #2] | Russian Squad 4-4-7 | [To Group 0] | Group 1 | [Unit #9] | German Squad 4-6-7 | [Group 1 attacks]", inspector);
		// The match is saved, left and reopened from match1.xml, and the reopened inspector must
		// match the recorded line exactly.
		scene.Type("SaveMatch");
		scene.Type("ExitPlay");
		scene.Click("Play Match");
		scene.Click("Hotseat");
		scene.Click("match1.xml");
		scene.Type("SelectHex 3 2");
		scene.Click("Close Combat");
		Assert.Equal(inspector, Line("Close Combat Inspector"));
	}
}
