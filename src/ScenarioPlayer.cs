/*
 * Runs a match. It loads the match in one of three ways (hotseat, LAN as master or client, or
 * online) and starts play only when the loaded scenario's MD5 equals the expected one. It then
 * drives the turn through an ordered list of phase objects. IsInitialized registers rules, the
 * fire table and the concealment helper with ww2t; StartGamePlay creates the phases and resumes at
 * the scenario's stored phase; NextPhase advances through them, swapping sides after the last
 * phase and ending the scenario after the final turn. Saves and autosaves feed a two-sided check
 * comparing the local scenario MD5 with the other player's.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScenarioPlayer : AbstractFact {
    public static string MULTIPLAYER_ROLE_MASTER = "master";
    public static string MULTIPLAYER_ROLE_CLIENT = "client";
    /// <summary>
    /// MD5 of the loaded scenario, filled through ref by the match and scenario load and save
    /// calls, and compared in StartMatchInternal and the hash check.
    /// </summary>
    public string scenarioMD5;
	public string matchFileNameChoice;
	public string scenarioFileNameChoice;
    public string wanMatchLastSave;
    public string wanMatchLastAutoSave;
	public string attackerOrDefenderChoice;
	public string multiPlayerChoice;
	public string masterOrClientChoice;
	/// <summary>
	/// Recorded for the LAN master, and only when StartServer succeeds.
	/// </summary>
	public bool fromAutosaveChoice;
	public bool onHoldTillOtherPlayerIsReady;
	/// <summary>
	/// False after a failed start or a failed hash comparison; true once a start passes the hash
	/// test or both hashes agree.
	/// </summary>
	public bool isScenarioHashInSync;
	public InfantryFireTable ift;
	public ConcealmentLossGain concealmentLossGain;
	public SetupPhase setupPhase;
	public RallyPhase rally;
	public PrepFirePhase prepFirePhase;
	public MovementPhase infantryMovement;
	public DefensiveFirePhase defensiveFire;
	public AdvancingFirePhase advancingFirePhase;
	public RoutPhase rout;
	public AdvancePhase advance;
	public CloseCombatPhase closeCombat;
	/// <summary>
	/// Phases in play order; currentPhase indexes this list and must line up with
	/// Scenario.PHASE_NAMES and Scenario.PHASES_INDICES.
	/// </summary>
	private List<Phase> phases;
	private int currentPhase;
	/// <summary>
	/// Event currently holding up play, set by CheckEventQueue and cleared by UnblockEvent.
	/// </summary>
	private WW2TEvent blockingEvent;
	private List<Rule> rules;
    /// <summary>
    /// The two halves of a pending hash comparison; an empty string means that side's hash has not
    /// arrived yet in the current round.
    /// </summary>
    private string myScenarioMD5ToVerify = string.Empty;
    private string otherScenarioMD5ToVerify = string.Empty;

	public ScenarioPlayer(WW2T ww2t_) {
		this.ww2t = ww2t_;
		this.priority = 200;
	}

	public override void IsInitialized() {
		base.IsInitialized();
        attackerOrDefenderChoice = String.Empty;
        matchFileNameChoice = String.Empty;
        // The rules are kept in a list so that Remove and Test can reach each one later.
        rules = new List<Rule>();
		rules.Add(new ExitPlayRule());
		rules.Add(new SwitchPlayerRule());
		rules.Add(new SendMessageRule());
		foreach (Rule r in rules) {
			ww2t.Add(r);
		}
		ift = InfantryFireTable.LoadChart(vM);
		ww2t.Add(ift);
		concealmentLossGain = new ConcealmentLossGain();
		ww2t.Add(concealmentLossGain);
		// phases starts empty and is filled only by StartGamePlay, so GetCurrentPhase returns null
		// until then.
		phases = new List<Phase>();
		vM.Display("EnableScenarioPlayerMenu", null);
	}

	public override void Remove() {
		foreach (Phase p in phases) {
			ww2t.Remove(p);
		}
		foreach (Rule r in rules) {
			ww2t.Remove(r);
		}
		ww2t.Remove(ww2t.match);
		ww2t.Remove(ift);
		ww2t.Remove(concealmentLossGain);
		// The fire table is detached from ww2t before its chart is unloaded.
		ift.UnloadChart();
	}

	public void Test() {
		// Runs each rule's UI test for the current GUI actor; it is called at the end of
		// StartGamePlay and StartPhase, after the phase has been started and refreshed.
		foreach (Rule r in rules) {
			r.Test_UI(ww2t.guiActor);
		}
	}

	public void CheckEventQueue() {
		WW2TEvent e;
		// Only the head of the queue is handled per call, because of the break. A non-blocking
		// event is shown once, removed and freed. A blocking event stays at the head, so each
		// later call blocks it again until UnblockEvent removes it.
		WW2TEvent[] eventQueue = ww2t.scenario.GetEventQueue().ToArray();
		for (int i=0; i < eventQueue.Length; i++) {
			e = eventQueue[i];
			if (!e.hasBeenDisplayed) {
				e.Display();
			}
			if (e.isBlocking) {
				blockingEvent = e;
				e.Block();
			}
			else {
				ww2t.scenario.RemoveEvent(e);
				e.Free();
			}
			break;
		}
	}

	public void UnblockEvent(WW2TEvent e) {
		// Clearing blockingEvent and dropping the event from the queue lets the next
		// CheckEventQueue call move on to the following event.
		blockingEvent = null;
		ww2t.scenario.RemoveEvent(e);
	}

	public WW2TEvent GetBlockingEvent() {
		return blockingEvent;
	}

	public void StartMatch(bool fromAutosave) {
		Match match;
		// Online matches are rebuilt from the chosen match and scenario names, get the stored last
		// save names and load the scenario from the autosave or scenarios directory; other types
		// load the match file. Because scenarioMD5 is also passed as the expected hash, this path
		// always passes the hash comparison.
		if (multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) {
			match = new Match(matchFileNameChoice, scenarioFileNameChoice, attackerOrDefenderChoice, false);
            match.lastSave = wanMatchLastSave;
            match.lastAutosave = wanMatchLastAutoSave;
			match.scenario = Scenario.LoadScenario(scenarioFileNameChoice, vM, ref scenarioMD5, fromAutosave ? Game.CONFIG[Game.CONFIG_DIR_AUTOSAVE] : Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
		}
		else {
			match = Match.Load(vM, matchFileNameChoice, ref scenarioMD5, fromAutosave);
		}
		StartMatchInternal(Game.GetRandomSeed(), match, scenarioMD5);
	}

	
	/// <summary>
	/// Takes the random seed and expected hash from the caller. Hotseat and the LAN master load the
	/// saved match; any other role builds a Match from the chosen scenario file and, online, copies
	/// the stored last save names.
	/// </summary>
	public void StartMatch(int randomSeed, string scenarioMD5_, bool fromAutosave) {
		Match match;
		if (multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT) {
			match = Match.Load(vM, matchFileNameChoice, ref scenarioMD5, fromAutosave);
		}
		else if (masterOrClientChoice == MULTIPLAYER_ROLE_MASTER) {
			match = Match.Load(vM, matchFileNameChoice, ref scenarioMD5, fromAutosave);
		}
		else { // client loading match
			match = new Match(matchFileNameChoice, scenarioFileNameChoice, attackerOrDefenderChoice, true);
			match.scenario = Scenario.LoadScenario(scenarioFileNameChoice, vM, ref scenarioMD5, fromAutosave ? Game.CONFIG[Game.CONFIG_DIR_AUTOSAVE] : Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
			if (multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) {
				match.lastSave = wanMatchLastSave;
				match.lastAutosave = wanMatchLastAutoSave;
			}
		}
		StartMatchInternal(randomSeed, match, scenarioMD5_);
	}

	private void StartMatchInternal(int randomSeed, Match match, string scenarioMD5_) {
        isScenarioHashInSync = true;
        // Compares the hash filled in by this side's load with the expected one; a mismatch logs
        // an error and play does not start. A null scenario also returns without starting play.
        if (scenarioMD5 != scenarioMD5_) {
            Debug.Log(scenarioMD5 + " - " + scenarioMD5_);
            isScenarioHashInSync = false;
            vM.Log("Scenarios not the same, check that both players have loaded the same Scenario", Game.LOG_TYPE_ERROR);
        }
        else if (match.scenario != null) {
			// Seeding UnityEngine.Random from the given seed makes two sides that start with the
			// same seed draw the same random sequence from here on.
			UnityEngine.Random.seed = randomSeed;
            ww2t.match = match;
            ww2t.Add(match);
            // Hotseat always plays from the attacker's seat, and StartGamePlay copies that choice
            // into ww2t.guiActor.
            if (multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT) {
				attackerOrDefenderChoice = Scenario.SCENARIO_ATTACKER;
				onHoldTillOtherPlayerIsReady = false;
			}
			else if (masterOrClientChoice == MULTIPLAYER_ROLE_MASTER) {
				match.hostRole = attackerOrDefenderChoice;
			}
            
            StartGamePlay();
            // The pending hash halves are cleared after play starts, so the first save of the
            // match begins a fresh comparison.
            otherScenarioMD5ToVerify = string.Empty;
            myScenarioMD5ToVerify = string.Empty;
        }
    }

    public void Command_PlayHotseat(string actor) {
        // These menu commands act only while ww2tmode is ScenarioPlayer, that is, before
        // StartGamePlay has switched it to Scenario.
        if (ww2t.ww2tmode == WW2TMode.ScenarioPlayer) {
            multiPlayerChoice = Scenario.MULTIPLAYER_TYPE_HOTSEAT;
            vM.fileInspector.SetActive(true);
            vM.Display("EnableMatchLoadMenu", Game.CONFIG[Game.CONFIG_DIR_MATCHES]);
        }
	}

	public void Command_PlayLANMaster(string actor) {
        if (ww2t.ww2tmode == WW2TMode.ScenarioPlayer) {
            masterOrClientChoice = MULTIPLAYER_ROLE_MASTER;
            multiPlayerChoice = Scenario.MULTIPLAYER_TYPE_LAN;
            vM.fileInspector.SetActive(true);
            vM.Display("EnableMatchLoadMenu", Game.CONFIG[Game.CONFIG_DIR_MATCHES]);
		}
	}

	public void Command_PlayOnline(string actor) {
        if (ww2t.ww2tmode == WW2TMode.ScenarioPlayer) {
            multiPlayerChoice = Scenario.MULTIPLAYER_TYPE_WAN;
            vM.webService.SetActive(true);
            vM.Display("EnableWebServiceMenu", null);
            // Dispatches a WSSession command through ww2t as the engine actor, flagged not to be
            // sent over the network.
            ww2t.Do(WW2T.ACTOR_ENGINE, "WSSession", null, true, Net.DONT_SEND_OVER_NETWORK);
        }
    }

	public void Command_CreateMatch(string actor, string matchName, string scenarioName, string role) {
		Match match = new Match(matchName, scenarioName, role);
        // The new match is saved at once, then the load menu over the matches directory is shown
        // again.
        Match.SaveAs(match, match.name, vM, ref scenarioMD5);
		vM.fileInspector.SetActive(true);
		vM.Display("EnableMatchLoadMenu", Game.CONFIG[Game.CONFIG_DIR_MATCHES]);
	}

	public void CreateMatch() {
		vM.fileInspector.SetActive(false);
		vM.createMatch.SetActive(true);
		vM.Display("EnableCreateMatchMenu", null);
	}

	public void Command_Play(string actor, string filename, string fromAutosave) {
        matchFileNameChoice = filename;
        // Only the exact string "true" selects the autosave; "True" or "1" load the regular match
        // file.
        StartMatch(fromAutosave == "true" ? true : false);
	}

	public void Command_StartMultiplayerHotseat(string actor, string filename, string fromAutosave) {
		matchFileNameChoice = filename;
		StartMatch(fromAutosave == "true" ? true : false);
	}

	public void Command_StartMultiplayerLAN(string actor, string password, string masterOrClient, string filename, string fromAutosave) {
		if (masterOrClient == MULTIPLAYER_ROLE_MASTER) {
            // The master broadcasts its IP and records the autosave choice only if StartServer
            // succeeds; a client starts listening with the password. The file name and role are
            // stored in every case, including an unrecognised role.
            if (ww2t.game.net.StartServer(password)) {
                ww2t.game.net.StartBroadcastingIP();
                fromAutosaveChoice = fromAutosave == "true" ? true : false;
            }
		}
		else if (masterOrClient == MULTIPLAYER_ROLE_CLIENT) {
            ww2t.game.net.StartReceivingIP(password);
		}
		else {
			vM.Log("Choose master or client", Game.LOG_TYPE_ERROR);
		}
		matchFileNameChoice = filename;
		masterOrClientChoice = masterOrClient;
	}

	public void StartGamePlay() {
		// Switching ww2tmode to Scenario ends the pre-match menu commands and lets the save
		// commands pass their mode check.
		ww2t.ww2tmode = WW2TMode.Scenario;
		vM.fileInspector.SetActive(false);
		vM.createMatch.SetActive(false);
		vM.closeCombatInspector.SetActive(false);
        vM.webService.SetActive(false);
        ww2t.guiActor = attackerOrDefenderChoice;

        // Phases are created in play order; their positions must match Scenario.PHASES_INDICES,
        // because currentPhase comes from that table and indexes this list.
        setupPhase = new SetupPhase();
        ww2t.Add(setupPhase);
        phases.Add(setupPhase);
		rally = new RallyPhase();
		ww2t.Add(rally);
		phases.Add(rally);
		prepFirePhase = new PrepFirePhase();
		ww2t.Add(prepFirePhase);
		phases.Add(prepFirePhase);
		infantryMovement = new MovementPhase();
		ww2t.Add(infantryMovement);
		phases.Add(infantryMovement);
		defensiveFire = new DefensiveFirePhase();
		ww2t.Add(defensiveFire);
		phases.Add(defensiveFire);
		advancingFirePhase = new AdvancingFirePhase();
		ww2t.Add(advancingFirePhase);
		phases.Add(advancingFirePhase);
		rout = new RoutPhase();
		ww2t.Add(rout);
		phases.Add(rout);
		advance = new AdvancePhase();
		ww2t.Add(advance);
		phases.Add(advance);
		closeCombat = new CloseCombatPhase();
		ww2t.Add(closeCombat);
		phases.Add(closeCombat);

		// A match saved mid-phase resumes without rerunning StartPhase, and only a phase saved at
		// its start step is started again. In either case the phase and every counter are
		// refreshed.
		currentPhase = Scenario.PHASES_INDICES[ww2t.scenario.phaseName];
		if (ww2t.scenario.phaseStep == Scenario.PHASE_STEP_START) {
			phases[currentPhase].StartPhase();
		}
		phases[currentPhase].Refresh();
        foreach (Counter c in ww2t.scenario.counters) {
            c.Refresh();
        }
        vM.Display("ShowActivePlayerColor", null);
        vM.Display("ShowEventPanel", null);
		Test();
	}

	public Phase GetCurrentPhase() {
		Phase p = null;
		// Before StartGamePlay the list is empty, so the index lookup throws; the exception is
		// handed to Game.DefNull and null is returned.
		try {
			p = phases[currentPhase];
		}
		catch (Exception e) {
			Game.DefNull(e);
		}
		return p;
	}

	/// <summary>
	/// End Phase goes to the current phase alone: the phase it starts must not take it too. Before
	/// play starts there is none to take it.
	/// </summary>
	public void Command_EndPhase(string actor) {
		Phase phase = GetCurrentPhase();
		if (phase != null) {
			phase.EndPhaseCommand(actor);
		}
	}

	public void NextPhase() {
		// Both end-of-phase flags and the selection are reset before any phase change.
		ww2t.scenario.attackerHasEndedPhase = false;
        ww2t.scenario.defenderHasEndedPhase = false;
        ww2t.selection.DeselectAll();
        vM.Display("ResetEvents", null);
        // After the last phase the sides swap. If the scenario attacker was attacking, the
        // defender side now plays its half of the same turn from Rally. Otherwise the sides swap
        // back and the turn ends; with maxTurns 5, finishing this half while turn is 4 ends the
        // scenario instead of moving to turn 5.
        if (currentPhase == Scenario.PHASES_INDICES.Count-1) {
			if (ww2t.scenario.attacker == Scenario.SCENARIO_ATTACKER) {
				ww2t.scenario.attacker = Scenario.SCENARIO_DEFENDER;
				ww2t.scenario.defender = Scenario.SCENARIO_ATTACKER;
				EndLastPhase();
				StartPhase();
			}
			else {
				ww2t.scenario.attacker = Scenario.SCENARIO_ATTACKER;
				ww2t.scenario.defender = Scenario.SCENARIO_DEFENDER;
                if (ww2t.scenario.turn == ww2t.scenario.maxTurns - 1) {
                    EndScenario();
                }
                else {
                    EndLastPhase();
                    EndTurn();
                    StartPhase();
                }
			}
		}
		else {
			currentPhase++;
			StartPhase();
		}
	}

	private void StartPhase() {
		// The phase name and start step are written to the scenario before autosaving, so the
		// saved match reopens at the start of this phase and StartGamePlay then reruns its
		// StartPhase.
		ww2t.scenario.phaseName = Scenario.PHASE_NAMES[currentPhase];
		ww2t.scenario.phaseStep = Scenario.PHASE_STEP_START;
		AutoSaveMatch(WW2T.ACTOR_ENGINE);
		phases[currentPhase].StartPhase();
		phases[currentPhase].Refresh();
		Test();
	}

	private void EndLastPhase() {
		// Resets the index to the Rally phase rather than the head of the list, so later player
		// turns skip the setup phase that precedes it.
		currentPhase = Scenario.PHASES_INDICES[Scenario.PHASE_NAME_RALLY];
	}

	private void EndTurn() {
		ww2t.scenario.turn++;
	}

    private void EndScenario() {
        // Remove Dummy Counter before end of Scenario
        foreach (Unit unit in ww2t.scenario.GetUnits(ww2t.scenario.attacker).ToArray()) {
            if (unit.Is(typeof(Dummy))) {
                vM.Log("Dummy Counter #"+unit.id + ", Loc #" + unit.location.id + " removed from Play");
                ww2t.scenario.RemoveCounter(unit);
            }
        }
        foreach (Unit unit in ww2t.scenario.GetUnits(ww2t.scenario.defender).ToArray()) {
            if (unit.Is(typeof(Dummy))) {
                vM.Log("Dummy Counter #" + unit.id + ", Loc #" + unit.location.id + "  removed from Play");
                ww2t.scenario.RemoveCounter(unit);
            }
        }
        // Remove Dummy Control markers before end of Scenario
        foreach (KeyValuePair<int, LocControl> kv in ww2t.scenario.GetLocationControlList()) {
            if (kv.Value.byDummyUnit) {
                kv.Value.RemoveDummyControl(ww2t);
            }
        }
        // With the actor set to the engine, neither player passes the active-actor check in
        // Command_SaveMatch afterwards.
        vM.Log("Scenaro ended, Scenario attacker " + (ww2t.scenario.victoryCondition.Test(ww2t) ? "won" : "lost"));
        ww2t.scenario.actor = WW2T.ACTOR_ENGINE;

        // Only online matches that are not transient are reported as finished to the web service.
        if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN && !ww2t.match.isTransient) {
            ww2t.webService.FinishMatch(ww2t.match.name);
        }
	}

	public void Command_SaveMatch(string actor) {
        // Only the active actor may save, either side while both act.
        if (ww2t.ww2tmode == WW2TMode.Scenario && (actor == ww2t.scenario.actor || ww2t.scenario.actor == WW2T.ACTOR_BOTH)) {
            // The save overwrites the match file with the autosave flag false, where AutoSaveMatch
            // passes true, and then begins the hash check.
            Match.Save(ww2t.match, vM, ref scenarioMD5, false);
            VerifyScenarioHash();
        }
		else {
			vM.Log("Only active player can SaveMatch", Game.LOG_TYPE_ERROR);
		}
	}

	public void Command_SaveMatchAs(string actor, string filename) {
        // Online matches refuse SaveAs whatever the actor.
        if (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN) {
            vM.Log("Cannot SaveAs an online match", Game.LOG_TYPE_ERROR);
        }
        else if (ww2t.ww2tmode == WW2TMode.Scenario && (actor == ww2t.scenario.actor || ww2t.scenario.actor == WW2T.ACTOR_BOTH)) {
			Match.SaveAs(ww2t.match, filename, vM, ref scenarioMD5);
            VerifyScenarioHash();
        } 
		else {
			vM.Log("Only active player can SaveMatch", Game.LOG_TYPE_ERROR);
		}
	}

	public void AutoSaveMatch(string actor) {
		// Runs from StartPhase at each phase start, without any actor check, and also begins the
		// hash check.
		Match.Save(ww2t.match, vM, ref scenarioMD5, true);
        VerifyScenarioHash();
    }

    private void VerifyScenarioHash() {
        // Only networked matches in play check hashes. The local MD5 from the save is stored,
        // compared with any hash already received, and then sent to the other side through
        // netSync.
        if (ww2t.ww2tmode == WW2TMode.Scenario &&
            (ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_LAN ||
            ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN)) {
            myScenarioMD5ToVerify = scenarioMD5;
            VerifyScenarioHash(otherScenarioMD5ToVerify);
            ww2t.game.net.netSync.SendScenarioHash();
        }
    }

    public void VerifyScenarioHash(string scenarioMD5_) {
        otherScenarioMD5ToVerify = scenarioMD5_;
        // A comparison happens only once both halves are present, whichever arrives first, and
        // both are cleared afterwards so each save starts a new round. For example, if the other
        // side's hash arrives before this side saves, the save completes the pair and compares at
        // once.
        if (myScenarioMD5ToVerify != string.Empty && otherScenarioMD5ToVerify != string.Empty) {
            if (myScenarioMD5ToVerify == otherScenarioMD5ToVerify) {
                isScenarioHashInSync = true;
                vM.Log("Scenario hash verified");
            }
            else {
                isScenarioHashInSync = false;
                GetCurrentPhase().Refresh();
                vM.Log("Scenario hash is not the same!", Game.LOG_TYPE_ERROR);
            }
            otherScenarioMD5ToVerify = string.Empty;
            myScenarioMD5ToVerify = string.Empty;
        }
    }

	public void Log(string output) {
		vM.Log(output);
	}

}
