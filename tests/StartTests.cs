/*
 * GameTest supplies a scene that the tests click, type actions into and render as text, checking
 * the main menu and scenario player toolbars. The last test runs Program.Main on console input
 * instead.
 */
using System;
using System.IO;
using Xunit;

public class StartTests : GameTest {
	[Fact]
	public void StartShowsTheMainMenuWithVersionAndMode() {
		string screen = scene.Show();
		Assert.Contains("Panel InfoBar: WW2T v0.1.58a | Mode Menu", screen);
		Assert.Contains("Panel ToolBar: [Exit Game] | [Play Match] | [Edit Map] | [Edit Scenario]", screen);
	}

	[Fact]
	public void PlayMatchOpensTheScenarioPlayerAndExitPlayReturns() {
		Assert.True(scene.Click("Play Match"));
		string screen = scene.Show();
		Assert.Contains("Mode Scenario Player", screen);
		Assert.Contains("Panel ToolBar: [Exit Play] | [Hotseat] | [LAN (Host)] | [LAN (Client)] | [Online]", screen);
		Assert.True(scene.Click("Exit Play"));
		Assert.Contains("Panel ToolBar: [Exit Game] | [Play Match] | [Edit Map] | [Edit Scenario]", scene.Show());
	}

	[Fact]
	public void TypedActionsDoWhatButtonsDoAndAnUnknownOneIsAnError() {
		scene.Type("OpenScenarioPlayer");
		Assert.Contains("[Hotseat]", scene.Show());
		// The two trailing words are counted as parameters, as the logged error shows.
		scene.Type("NoSuchAction 1 2");
		Assert.Contains("log (error): No handler takes NoSuchAction with 2 parameter(s)", Log());
		// no match is played yet
		scene.Type("EndPhase");
		scene.Type("ExitPlay");
		Assert.Contains("[Play Match]", scene.Show());
	}

	[Fact]
	public void ExitGameEndsTheProgramWithExitCodeZero() {
		UnityEngine.EngineLoop.Reset();
		TextReader stdin = Console.In;
		TextWriter stdout = Console.Out;
		try {
			// Output from show after the click would contain a toolbar, so its absence shows the
			// program ended on Exit Game.
			Console.SetIn(new StringReader("click Exit Game\nshow\n"));
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			Assert.Equal(0, Program.Main(new string[] { data }));
			Assert.DoesNotContain("Panel ToolBar", output.ToString());
		}
		finally {
			Console.SetIn(stdin);
			Console.SetOut(stdout);
		}
	}
}
