/*
 * Implements the scenario editor as a fact registered with ww2t, where each Command_ method
 * carries out one editor action on ww2t.scenario. Each action reads the current choice from
 * ww2t.selection and reports back through vM. A scenario must first be loaded by
 * Command_LoadScenario, because the counter, setup-area and save commands dereference
 * ww2t.scenario; closing or removing the editor detaches it from ww2t and sets it to null. Adding
 * a counter funnels through Command_AddMMC, Command_AddSMC or Command_AddSW, which parse a
 * location ID, look up a capability in the national capabilities chart and build the counter whose
 * type name matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScenarioEditor : AbstractFact {

    /// <summary>
    /// Stores the shared WW2T context and a priority of 25, where ScenarioPlayer uses 200.
    /// </summary>
    public ScenarioEditor(WW2T ww2t_) {
        this.ww2t = ww2t_;
        this.priority = 25;
    }

    public override void IsInitialized() {
        base.IsInitialized();
        // GUI input is handed to the engine actor rather than to either side, the close-combat
        // inspector is hidden and the editor's base menu is shown.
        ww2t.guiActor = WW2T.ACTOR_ENGINE;
        vM.closeCombatInspector.SetActive(false);
        vM.Display("EnableScenarioEditorMenu", null);
        vM.Log("Scenario Editor opened");
    }

    public override void Remove() {
        // Detaches the loaded scenario from ww2t and clears the reference; unlike
        // Command_CloseScenario it does not redisplay the editor menu.
        ww2t.Remove(ww2t.scenario);
        ww2t.scenario = null;
        vM.Log("Scenario Editor closed");
    }

    public void Command_CloseScenario(string actor) {
        // The scenario is removed from ww2t while the field still holds it, and only then cleared;
        // the base menu then replaces the loaded-scenario menu.
        ww2t.Remove(ww2t.scenario);
        ww2t.scenario = null;
		vM.Display("EnableScenarioEditorMenu", null);
    }

    public void Command_SelectScenario(string actor) {
        // Opens the file inspector with a load menu over the configured scenarios directory.
        vM.fileInspector.SetActive(true);
        vM.Display("EnableScenarioLoadMenu", Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
    }

    public void Command_LoadScenario(string actor, string filename) {
        // The MD5 that LoadScenario fills in through ref is not used by the editor.
        String md5 = String.Empty;
        Scenario scenario = Scenario.LoadScenario(filename, vM, ref md5, Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
        // On a failed load nothing changes: ww2t.scenario keeps its previous value and the file
        // inspector stays open.
        if (scenario != null) {
            ww2t.scenario = scenario;
            ww2t.Add(ww2t.scenario);
            vM.fileInspector.SetActive(false);
            vM.Display("EnableScenarioEditorLoadedMenu", null);
        }
    }

    public void Command_SaveScenario(string actor) {
        String md5 = String.Empty;
        // Writes back under ww2t.scenario.name in the scenarios directory, whereas
        // Command_SaveScenarioAs takes the file name from the caller.
        Scenario.SaveScenario(ww2t.scenario, Game.CONFIG[Game.CONFIG_DIR_SCENARIOS], ww2t.scenario.name, vM, ref md5);
    }

    public void Command_SaveScenarioAs(string actor, string filename) {
        String md5 = String.Empty;
        Scenario.SaveScenario(ww2t.scenario, Game.CONFIG[Game.CONFIG_DIR_SCENARIOS], filename, vM, ref md5);
    }

    public void Command_AddSetupArea(string actor) {
        // A setup area is built only when an attacker hex is selected, and its locations come from
        // the actor's current selection.
        if (ww2t.selection.IsAttackerHexSelected()) {
            SetupArea counter = new SetupArea(ww2t.selection.GetLocations(actor));
            ww2t.scenario.AddCounter(counter);
        }
        else {
            vM.Log("No Location(s) selected", Game.LOG_TYPE_ERROR);
        }
    }

    public void Command_RemoveSetupArea(string actor) {
        SetupArea sa = ww2t.selection.GetSetupArea(actor);
        if (sa != null) {
            ww2t.scenario.RemoveCounter(sa);
            // Every PlayerCounter tied to the removed area's id falls back to the default setup
            // condition and is refreshed, so no counter keeps an id whose area is gone. For
            // example, removing area 3 resets counters with setupAreaID 3 and leaves those with 4
            // untouched.
            foreach (Counter counter in ww2t.scenario.counters) {
                if (counter.Is(typeof(PlayerCounter))) {
                    PlayerCounter pc = (PlayerCounter)counter;
                    if (pc.setupCondition.setupAreaID == sa.id) {
                        pc.setupCondition = SetupCondition.DEFAULT();
                        pc.Refresh();
                    }
                }
            }
        }
        else {
            vM.Log("No SetupArea selected", Game.LOG_TYPE_ERROR);
        }
    }

    public void Command_SetConcealmentPoints(string actor, string points_) {
        SetupArea sa = ww2t.selection.GetSetupArea(actor);
        if (sa != null) {
            // int.Parse throws on text such as "two", so a bad entry leaves the area's points
            // unchanged.
            int points = int.Parse(points_);
            sa.concealmentPoints = points;
            sa.Refresh();
            vM.Log("Set Concealment Points of Setup Area to : " + points);
        }
        else {
            vM.Log("Select a Setup Area", Game.LOG_TYPE_ERROR);
        }
    }

    // First, select an SetupArea, then select a counter, then:
    public void Command_AssignSetupCondition(string actor, string turn, string phase) {
        SetupArea sa = ww2t.selection.GetSetupArea(actor);
        // The same selected area's id, turn and phase are written onto each selected
        // PlayerCounter, so every one of them ends up with an identical setup condition.
        if (sa != null && ww2t.selection.GetPlayerCounters(actor).Count > 0) {
            // turn and phase are parsed first, so a bad string throws before any counter changes.
            int turnNumber = int.Parse(turn);
            int phaseNumber = int.Parse(phase);
            foreach (PlayerCounter pc in ww2t.selection.GetPlayerCounters(actor)) {
                pc.setupCondition.setupAreaID = sa.id;
                pc.setupCondition.turn = turnNumber;
                pc.setupCondition.phase = phaseNumber;
            }
            vM.Log("Assigned Turn, Phase, SetupArea # to PlayerCounters: " + turn + ", " + phase + ", " + sa.id);
        }
        else {
            vM.Log("No SetupArea or Player Counter(s) selected", Game.LOG_TYPE_ERROR);
        }
    }
    /*
     *  All of the Add Counter commands take a Location ID.
     *  If ID matches a Location, then counter is added to that Location
     */
    public void Command_AddMMC(string actor, string nationality_, string owner_, string clazz_, string type, string variant_, string locationID_) {
        // A non-numeric ID throws here; a numeric ID with no matching location is only logged.
        int locationID = int.Parse(locationID_);
        Location loc = ww2t.map.GetLocationByID(locationID);
        if (loc != null) {
            MMCCapability capability = ww2t.nationalCapabilitiesChart.GetMMCCapability(nationality_, clazz_, type, variant_);
            Infantry mmc = null;
            // type is compared with the full type name from typeof(...).ToString(), which the
            // Squad and HalfSquad wrappers below supply; any other string builds no counter, yet
            // the inspection view is still refreshed.
            if (type == typeof(Squad).ToString()) {
                mmc = new Squad(nationality_, owner_, capability, locationID);
            }
            else if (type == typeof(HalfSquad).ToString()) {
                mmc = new HalfSquad(nationality_, owner_, capability, locationID);
            }
            if (mmc != null) {
                ww2t.scenario.AddCounter(mmc);
            }
            ww2t.inspection.Refresh();
        }
        else {
            vM.Log("Location or hex not found", Game.LOG_TYPE_ERROR);
        }
    }

    /// <summary>
    /// The wrappers fix the MMC type name to Squad or HalfSquad, so callers cannot pass a type that
    /// Command_AddMMC would ignore.
    /// </summary>
    public void Command_AddSquad(string actor, string nationality_, string owner_, string clazz_, string variant_, string locationID_) {
        Command_AddMMC(actor, nationality_, owner_, clazz_, typeof(Squad).ToString(), variant_, locationID_);
    }

    public void Command_AddHalfSquad(string actor, string nationality_, string owner_, string clazz_, string variant_, string locationID_) {
        Command_AddMMC(actor, nationality_, owner_, clazz_, typeof(HalfSquad).ToString(), variant_, locationID_);
    }

    public void Command_AddSMC(string actor, string nationality_, string owner_, string type, string morale_, string leadershipDRM_, string locationID_) {
        int locationID = int.Parse(locationID_);
        Location loc = ww2t.map.GetLocationByID(locationID);
        if (loc != null) {
            // The morale and leadership DRM strings go to the chart unparsed, so their meaning is
            // settled by GetSMCCapability.
            SMCCapability capability = ww2t.nationalCapabilitiesChart.GetSMCCapability(nationality_, type, morale_, leadershipDRM_);
            SMC smc = null;
            // Leader is the only SMC type built; any other type name leaves smc null and adds
            // nothing.
            if (type == typeof(Leader).ToString()) {
                smc = new Leader(nationality_, owner_, capability, locationID);
            }
            if (smc != null) {
                ww2t.scenario.AddCounter(smc);
            }
            ww2t.inspection.Refresh();
        }
        else {
            vM.Log("Location or hex not found", Game.LOG_TYPE_ERROR);
        }
    }

    public void Command_AddLeader(string actor, string nationality_, string owner_, string morale_, string leadershipDRM_, string locationID_) {
        Command_AddSMC(actor, nationality_, owner_, typeof(Leader).ToString(), morale_, leadershipDRM_, locationID_);
    }

    public void Command_AddSW(string actor, string nationality_, string owner_, string type, string variant_, string locationID_) {
        int locationID = int.Parse(locationID_);
        Location loc = ww2t.map.GetLocationByID(locationID);
        if (loc != null) {
            SWCapability capability = ww2t.nationalCapabilitiesChart.GetSWCapability(nationality_, type, variant_);
            SupportWeapon sw = null;
            // Five support weapon types are recognised; Flamethrower and DemolitionCharge are
            // reached by calling Command_AddSW with their type name, and the machine guns also
            // through the wrappers below.
            if (type == typeof(LightMachineGun).ToString()) {
                sw = new LightMachineGun(nationality_, owner_, capability, locationID);
            }
            else if (type == typeof(MediumMachineGun).ToString()) {
                sw = new MediumMachineGun(nationality_, owner_, capability, locationID);
            }
            else if (type == typeof(HeavyMachineGun).ToString()) {
                sw = new HeavyMachineGun(nationality_, owner_, capability, locationID);
            }
            else if (type == typeof(Flamethrower).ToString()) {
                sw = new Flamethrower(nationality_, owner_, capability, locationID);
            }
            else if (type == typeof(DemolitionCharge).ToString()) {
                sw = new DemolitionCharge(nationality_, owner_, capability, locationID);
            }
            if (sw != null) {
                ww2t.scenario.AddCounter(sw);
            }
            ww2t.inspection.Refresh();
        }
        else {
            vM.Log("Location or hex not found", Game.LOG_TYPE_ERROR);
        }
    }

    public void Command_AddLightMachineGun(string actor, string nationality_, string owner_, string variant_, string locationID_) {
        Command_AddSW(actor, nationality_, owner_, typeof(LightMachineGun).ToString(), variant_, locationID_);
    }

    public void Command_AddMediumMachineGun(string actor, string nationality_, string owner_, string variant_, string locationID_) {
        Command_AddSW(actor, nationality_, owner_, typeof(MediumMachineGun).ToString(), variant_, locationID_);
    }

    public void Command_AddHeavyMachineGun(string actor, string nationality_, string owner_, string variant_, string locationID_) {
        Command_AddSW(actor, nationality_, owner_, typeof(HeavyMachineGun).ToString(), variant_, locationID_);
    }

    public void Command_AssignSW(string actor) {
        // Exactly two counters must be selected. If they are one SupportWeapon and one Infantry,
        // the weapon is recovered by that infantry and then placed at its location; two weapons or
        // two infantry leave sw or inf null, so nothing is assigned.
        if (ww2t.selection.GetPlayerCounters(actor).Count == 2) {
            SupportWeapon sw = null;
            Infantry inf = null;
            foreach (PlayerCounter c in ww2t.selection.GetPlayerCounters(actor)) {
                if (c.Is(typeof(SupportWeapon))) {
                    sw = (SupportWeapon)c;
                }
                else if (c.Is(typeof(Infantry))) {
                    inf = (Infantry)c;
                }
            }
            if (sw != null && inf != null) {
                sw.RecoverByInfantry(inf);
                sw.SetLocation(inf.location);
            }
            ww2t.inspection.Refresh();
        }
    }

    public void Command_RemoveCounterByID(string actor, int counterID) {
        // An ID with no matching counter is ignored without a log entry.
        Counter counter = ww2t.scenario.GetCounterByID(counterID);
        if (counter != null) {
            ww2t.scenario.RemoveCounter(counter);
        }
    }

    public void Command_RemoveCounter(string actor) {
        // The selection is copied with ToArray so that the loop is not disturbed if deselecting or
        // removing changes the selection list; each counter is deselected before it leaves the
        // scenario.
        foreach (PlayerCounter c in ww2t.selection.GetPlayerCounters(actor).ToArray()) {
            c.Deselect(actor);
            ww2t.scenario.RemoveCounter(c);
        }
        ww2t.inspection.Refresh();
    }

    public void Command_SelectHex(string actor, string x_, string y_) {
        // The menu choice reads the attacker side's selection whatever the actor: a selected
        // attacker hex shows the selection menu, and the base menu returns only when no attacker
        // counters are selected either. Counters selected without a hex leave the menu as it is.
        if (ww2t.selection.IsAttackerHexSelected()) {
            vM.Display("EnableScenarioEditorSelectionMenu", null);
        }
        else if (ww2t.selection.GetPlayerCounters(ww2t.scenario.attacker).Count == 0) {
            vM.Display("EnableScenarioEditorMenu", null);
        }
    }

    public void Command_SelectCounter(string actor, string id_) {
        // Mirrors Command_SelectHex with the checks swapped: selected attacker counters show the
        // selection menu, and the base menu returns only when no attacker hex is selected either.
        if (ww2t.selection.GetPlayerCounters(ww2t.scenario.attacker).Count > 0) {
            vM.Display("EnableScenarioEditorSelectionMenu", null);
        } else if (!ww2t.selection.IsAttackerHexSelected()) {
            vM.Display("EnableScenarioEditorMenu", null);
        }
    }
}
