/*
 * Tests LAN play by driving the game through menus and typed commands. One test runs a lone client
 * in the test's own scene, one checks that a stopped host gives its port back, and the others
 * start two real game programs through `ip netns exec` and talk to them over redirected standard
 * input and output. Lan builds the namespaces and both Program instances. Start then walks the
 * host through its menu up to "Master started" before the client is sent anything. After that,
 * each test alternates Send and Expect on the two programs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

/// <summary>
/// LAN play. A client without a host runs in the test's own program; a host and a client are two
/// programs of example/, started as the README says, in the two network namespaces of
/// example/lan-netns.sh, which the test makes and removes.
/// </summary>
public class LanTests : GameTest {
	/// <summary>
	/// Shared by every Lan in the test process and raised with Interlocked, so that two Lans made
	/// at the same time still get different namespace names.
	/// </summary>
	private static int lans;

	/// <summary>
	/// example/'s program in a network namespace, on its own data folder, worked through its
	/// standard input and output.
	/// </summary>
	private class Program : IDisposable {
		private Process process;
		/// <summary>
		/// Filled by the two data handlers on reader threads and drained by Expect on the test
		/// thread; BlockingCollection lets TryTake wait until a line is added.
		/// </summary>
		private BlockingCollection<string> lines = new BlockingCollection<string>();
		/// <summary>
		/// Every line Expect has taken so far, across all its calls, kept only for the failure
		/// message.
		/// </summary>
		private List<string> output = new List<string>();

		public Program(string ns, string data) {
			ProcessStartInfo start = new ProcessStartInfo("ip") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
			// The started program is `ip`, which runs `dotnet` on the assembly holding Scene
			// inside the namespace, with the data folder as its one argument; ArgumentList passes
			// each item as a separate argument, so no quoting is needed.
			foreach (string arg in new string[] { "netns", "exec", ns, "dotnet", typeof(Scene).Assembly.Location, data }) {
				start.ArgumentList.Add(arg);
			}
			process = Process.Start(start);
			// Handlers are attached before BeginOutputReadLine and BeginErrorReadLine start the
			// reading, so no early line is lost. A null Data marks the end of a stream and is
			// skipped. Error lines go into the same queue with a "stderr: " prefix, so they show
			// in failure messages and can be matched by Expect.
			process.OutputDataReceived += (sender, e) => { if (e.Data != null) lines.Add(e.Data); };
			process.ErrorDataReceived += (sender, e) => { if (e.Data != null) lines.Add("stderr: " + e.Data); };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
		}

		public void Send(string line) {
			// Flushed at once so the program has the command before Send returns and the test goes
			// on to Expect.
			process.StandardInput.WriteLine(line);
			process.StandardInput.Flush();
		}

		/// <summary>
		/// Reads the output up to the next line holding the text (10 seconds at most).
		/// </summary>
		public string Expect(string text) {
			string line;
			// The 10000 ms limit applies to each single wait in TryTake and restarts with every
			// line taken, so a program that keeps printing unrelated lines keeps Expect going.
			// Lines that do not match are consumed, so a later Expect can't find them.
			while (lines.TryTake(out line, 10000)) {
				output.Add(line);
				if (line.Contains(text)) {
					return line;
				}
			}
			// Lists every line this Program has given out so far, which shows how far the
			// conversation got before it stalled.
			throw new Xunit.Sdk.XunitException("No \"" + text + "\" in the output:\n" + string.Join("\n", output));
		}

		public void Dispose() {
			// Kill(true) also ends the child processes of `ip`, including the dotnet game;
			// WaitForExit comes before Dispose so the process is gone when the namespaces are
			// removed.
			process.Kill(true);
			process.WaitForExit();
			process.Dispose();
		}
	}

	/// <summary>
	/// Makes the two namespaces, and in them a host and a client on copies of the data folder.
	/// </summary>
	private class Lan : IDisposable {
		public Program host, client;
		/// <summary>
		/// For example, process id 1234567 and the third Lan give "ww2t34567x3"; the programs then
		/// run in "ww2t34567x3-host" and "ww2t34567x3-client".
		/// </summary>
		private string name = "ww2t" + Environment.ProcessId % 100000 + "x" + Interlocked.Increment(ref lans);
		private string clientData;

		public Lan(string data) {
			// Namespaces come first because both programs are started inside them; the client's
			// data is a copy of the host's folder taken before either program runs, so both start
			// from the same files.
			Netns("up");
			clientData = data + "-client";
			Copy(data, clientData);
			host = new Program(name + "-host", data);
			client = new Program(name + "-client", clientData);
		}

		/// <summary>
		/// The host hosts match1.xml as the side given, and the client joins.
		/// </summary>
		public void Start(string side) {
			// All host clicks are written in one go; the program reads its input in order, so each
			// click runs after the one before.
			host.Send("click Play Match");
			host.Send("click LAN (Host)");
			host.Send("click match1.xml");
			host.Send("click " + side);
			host.Send("click OK");
			// The client gets its clicks only after the host logs that the master started, so it
			// looks for a host that is already up.
			host.Expect("log: Master started");
			client.Send("click Play Match");
			client.Send("click LAN (Client)");
		}

		private void Netns(string verb) {
			ProcessStartInfo start = new ProcessStartInfo("bash") { RedirectStandardError = true };
			start.ArgumentList.Add(Path.Combine(RepositoryRoot(), "example", "lan-netns.sh"));
			start.ArgumentList.Add(verb);
			start.ArgumentList.Add(name);
			Process netns = Process.Start(start);
			// Standard error is read to its end before WaitForExit, so the script can't block on a
			// full pipe while the test waits for it to exit.
			string error = netns.StandardError.ReadToEnd();
			netns.WaitForExit();
			Assert.True(netns.ExitCode == 0, "example/lan-netns.sh " + verb + " failed (ip netns must be permitted): " + error);
		}

		public void Dispose() {
			// The programs are killed before the namespaces go down; the finally still removes the
			// namespaces and the client's folder when killing throws.
			try {
				host.Dispose();
				client.Dispose();
			}
			finally {
				Netns("down");
				Directory.Delete(clientData, true);
			}
		}
	}

	[Fact]
	public void AClientThatFindsNoHostKeepsWaiting() {
		scene.Click("Play Match");
		scene.Click("LAN (Client)");
		// 75 frames with a 20 ms sleep each give the client at least 1.5 seconds to find a host
		// that does not exist.
		for (int i = 0; i < 75; i++) {
			scene.Frames(1);
			Thread.Sleep(20);
		}
		// Equal on the whole log: the client must have logged these three lines and nothing else,
		// so no connection and no error.
		Assert.Equal(new List<string> { "log: engine > OpenScenarioPlayer", "log: engine > StartMultiplayerLAN  client  false", "log: Waiting for master to start game..." }, Log());
		Assert.Contains("Panel InfoBar: WW2T v0.1.58a | Mode Scenario Player", scene.Show());
	}

	[Fact]
	public void AHostThatStopsBeforeAClientJoinsFreesItsPort() {
		scene.Click("Play Match");
		scene.Click("LAN (Host)");
		scene.Click("match1.xml");
		scene.Click("OK");
		scene.Click("Exit Play");
		Assert.Contains("log: Network stopped", Log());
		// TcpListener.Start throws a SocketException if the port is still bound, which fails the
		// test; Stop frees it again for later tests.
		TcpListener port = new TcpListener(IPAddress.Any, Net.GAME_PORT);
		port.Start();
		port.Stop();
	}

	[Fact]
	public void HostAndClientFindEachOtherAndStartTheSameMatchEachAsItsOwnSide() {
		scene.Click("Play Match");
		scene.Click("LAN (Host)");
		scene.Click("match1.xml");
		// Checked in the test's own scene before the Lan exists: the side select of the host menu
		// opens on match1.xml and Cancel closes it.
		Assert.Contains("LAN Select: Side Attacker | [Attacker] | [Defender] | [OK] | [Cancel]", scene.Show());
		scene.Click("Cancel");
		Assert.DoesNotContain("LAN Select", scene.Show());
		using (Lan lan = new Lan(data)) {
			// the client, which holds no copy of the match, looks at the host's menu first
			File.Delete(Path.Combine(data + "-client", "matches", "match1.xml"));
			lan.client.Send("click Play Match");
			lan.client.Send("click LAN (Host)");
			lan.Start("Defender");
			lan.host.Expect("log: Master initialized");
			lan.host.Expect("log: Waiting for other player to join ...");
			lan.client.Expect("log: Waiting for master to start game...");
			lan.client.Expect("log: Connected to Master");
			lan.host.Expect("log: Other player connected, setting up scenario ...");
			// Expect returns the whole line, so Equal holds only when both sides log the same
			// hash, although the client's own match1.xml was deleted.
			string hash = lan.host.Expect("log: Scenario loaded with Hash ");
			Assert.Equal(hash, lan.client.Expect("log: Scenario loaded with Hash "));
			lan.client.Expect("log: Both players ready to play");
			lan.host.Expect("log: Both players ready to play");
			lan.host.Send("show");
			lan.client.Send("show");
			// Both info bars match up to "Player ": the host chose Defender and plays the
			// Russians, the client the Germans, and Switch Player is off on both.
			string match = "Panel InfoBar: WW2T v0.1.58a | Mode Scenario | Match match1.xml | Scenario village-house.xml | Turn 1 of 3 | Phase Setup | "
				+ "Attacker German {SAN 2} | Defender Russian {SAN 3} | Attacker wins No | Player ";
			Assert.Equal(match + "Russian | [Exit Play] | [Switch Player] (off) | [End Phase] (off)", lan.host.Expect("Panel InfoBar"));
			Assert.Equal(match + "German | [Exit Play] | [Switch Player] (off) | [End Phase] (off)", lan.client.Expect("Panel InfoBar"));
			// Only the host gets the End Inspection tool, as the Russians inspect first.
			Assert.Equal("Panel ToolBar: [End Inspection]", lan.host.Expect("Panel ToolBar"));
		}
	}

	[Fact]
	public void ActionsReachTheOtherSideSavesCompareHashesAndALostConnectionRefusesActions() {
		using (Lan lan = new Lan(data)) {
			// The host is the Attacker, the Germans, so the client's End Inspection appears in the
			// host's log under scenarioDefender.
			lan.Start("Attacker");
			lan.host.Expect("log: Both players ready to play");
			lan.client.Send("click End Inspection");
			lan.host.Expect("log: scenarioDefender > EndInspection");
			lan.host.Send("show");
			lan.host.Expect("Event: Inspection finished by Russian");
			// SaveMatch is typed on the host only; the client logs it as the attacker's command
			// and both sides log that the hash was verified.
			lan.host.Send("type SaveMatch");
			lan.host.Expect("log: Scenario hash verified");
			lan.client.Expect("log: scenarioAttacker > SaveMatch");
			lan.client.Expect("log: Scenario hash verified");
			// After the client quits, the host refuses its own actions both through the button's
			// tooltip and through a typed command.
			lan.client.Send("quit");
			lan.host.Expect("log: Client with IP 10.22.0.2 disconnected");
			lan.host.Send("hover End Inspection");
			Assert.Equal("tooltip: The network connection is lost", lan.host.Expect("tooltip:"));
			lan.host.Send("type EndInspection");
			lan.host.Expect("log (error): The network connection is lost");
		}
	}

	[Fact]
	public void AfterTheOtherSideEndsThePhaseEndPhaseIsOnForThisSide() {
		using (Lan lan = new Lan(data)) {
			// a typed command of the host (the Russians) or the client, done on both
			void Act(Program program, string command) {
				// The host plays Defender in this test, so its commands are logged under
				// scenarioDefender and the client's under scenarioAttacker. Waiting for the line
				// on both programs keeps the next command from being sent before both sides
				// applied this one.
				string line = (program == lan.host ? "scenarioDefender > " : "scenarioAttacker > ") + command;
				program.Send("type " + command);
				lan.host.Expect(line);
				lan.client.Expect(line);
			}
			lan.Start("Defender");
			lan.host.Expect("log: Both players ready to play");
			Act(lan.host, "EndInspection");
			Act(lan.client, "EndInspection");
			Act(lan.host, "CommitSetup");
			Act(lan.client, "CommitSetup");
			foreach (Program program in new Program[] { lan.host, lan.client }) {
				// Counter 14 is the Russian sniper, 13 the German one; both are placed in hex 0 0.
				Act(program, "SelectCounter " + (program == lan.host ? 14 : 13));
				Act(program, "SelectHex 0 0");
				Act(program, "PlaceSniper");
				program.Expect("log: Sniper placed");
				Act(program, "CommitSniperPlacement");
			}
			// The client, the German attacker, ends Setup first; after that only the host has End
			// Phase on, and its click starts the Rally Phase on both programs.
			lan.client.Send("click End Phase");
			lan.host.Expect("log: Setup finished by scenarioAttacker");
			lan.host.Send("show");
			Assert.EndsWith("| [End Phase]", lan.host.Expect("Panel InfoBar"));
			lan.client.Send("show");
			Assert.EndsWith("| [End Phase] (off)", lan.client.Expect("Panel InfoBar"));
			lan.host.Send("click End Phase");
			lan.host.Expect("log: Rally Phase started");
			lan.client.Expect("log: Rally Phase started");
		}
	}

	[Fact]
	public void AMessageReachesTheOtherSideWithAllItsWords() {
		using (Lan lan = new Lan(data)) {
			lan.Start("Defender");
			lan.host.Expect("log: Both players ready to play");
			// The whole text after "M" must arrive, not just its first word.
			lan.host.Send("type M attack at dawn");
			Assert.Equal("log (message): Other Player said: attack at dawn", lan.client.Expect("said: "));
		}
	}
}
