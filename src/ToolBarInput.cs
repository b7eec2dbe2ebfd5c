/*
 * Turns toolbar input into named commands for the game object reached through the input manager.
 * Keyboard shortcuts are polled every frame in Update, while hovering and clicking arrive as calls
 * that carry the button's label text. Hovering a gameplay button sends a matching AskCan query
 * with the label as its only argument and keeps it off the network. Leaving a button hides the
 * tooltip, and clicking sends the command itself. Gameplay commands go out as the current GUI
 * actor, while editor, menu and session commands go out as the engine actor. SetInputManager has
 * to run before the first frame or pointer call, since every path reads through that reference.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

/// <summary>
/// A MonoBehaviour, so Unity calls Update once per frame while the component is enabled. The
/// pointer and click methods take a plain label string, so each button's label must match a case
/// string here exactly, including spaces, punctuation and capitals, or the call falls through and
/// does nothing.
/// </summary>
public class ToolBarInput : MonoBehaviour, InputInterface {

    /// <summary>
    /// The only route to the game: every command, query and display call goes through iM.ww2t, and
    /// the console focus check reads iM.consoleInput. It stays null until SetInputManager runs.
    /// </summary>
    private InputManager iM;
    /// <summary>
    /// Holds false and is passed as the fourth argument of Do on hover queries and a few local-only
    /// clicks. The Escape shortcut passes the same false as a literal, while the setup area
    /// commands pass true.
    /// </summary>
    private static bool DONT_LOG = false;

    /// <summary>
    /// Must be called before the component's first Update or any pointer call, because those
    /// dereference iM directly.
    /// </summary>
    public void SetInputManager(InputManager iM_) {
        iM = iM_;
    }

    public void SetToolBarView(ToolBarView toolBarView_) {
        
    }

    /// <summary>
    /// Each key is tested separately with GetKeyDown, which is true only in the frame the key goes
    /// down. Holding a key therefore fires once, and pressing P and Space in the same frame
    /// triggers both.
    /// </summary>
    private void Update() {
        
        // Shortcuts are skipped while the console's input field has focus, so typing P, space, Tab
        // or Escape into the console doesn't also pass, dismiss or deselect. Any other selected
        // object, or none at all, lets them through.
        if (EventSystem.current.currentSelectedGameObject != iM.consoleInput.inputField.gameObject) {
            // Passing by key works only while a scenario is being played; in the other modes P
            // does nothing.
            if (Input.GetKeyDown(KeyCode.P) && iM.ww2t.ww2tmode == WW2TMode.Scenario) { // PASS
                // In hotseat play the GUI actor can differ from the scenario's acting side, and
                // then P passes on behalf of the other player. Example: hotseat with guiActor X
                // and scenario.actor Y sends PassOtherPlayer. In any other multiplayer choice, or
                // when the two actors match, plain Pass is sent.
                if (iM.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT && iM.ww2t.guiActor != iM.ww2t.scenario.actor) {
                    iM.ww2t.Do(iM.ww2t.guiActor, "PassOtherPlayer");
                } else {
                    iM.ww2t.Do(iM.ww2t.guiActor, "Pass");    
                }
            }
            // Space isn't limited to scenario mode. It asks the view manager to drop the topmost
            // event display and passes no arguments.
            if (Input.GetKeyDown(KeyCode.Space)) {
                iM.ww2t.game.vM.Display("RemoveTopMostEvent", null);
            }
            // Switching the controlled player needs both players on this machine, so Tab works
            // only in scenario mode with hotseat chosen.
            if (Input.GetKeyDown(KeyCode.Tab) && iM.ww2t.ww2tmode == WW2TMode.Scenario && iM.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT) {
                iM.ww2t.Do(iM.ww2t.guiActor, "SwitchPlayer");
            }
            // Escape clears the selection in every mode. This call spells out null arguments and
            // false for the flag that DONT_LOG supplies elsewhere.
            if (Input.GetKeyDown(KeyCode.Escape)) {
                iM.ww2t.Do(iM.ww2t.guiActor, "DeselectAll", null, false);
            }
        }
    }

    /// <summary>
    /// For gameplay labels this sends an AskCan query named after the action, with the label itself
    /// as the only argument, so the receiver can answer for that exact button. Every query passes
    /// DONT_LOG and Net.DONT_SEND_OVER_NETWORK, so a hover stays on this machine. Labels without a
    /// case, such as the session buttons or Add Unit, Remove Counter and Assign SW, send nothing.
    /// </summary>
    public void OnPointerEnter(string item) {
        switch (item) {
            // Pass and Pass other Player get separate queries, so each button is judged on its
            // own.
            case "Pass":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanPass", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Pass other Player":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanPassOtherPlayer", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;

            // Both editor buttons have cases but send nothing on hover, which has the same effect
            // as an unlisted label.
            case "Edit Map":
                break;
            case "Edit Scenario":
                break;
            case "Setup Assign Support Weapon":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanSetupAssignSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Setup Unit":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanSetupUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "(Un-)Conceal Unit":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanConcealUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Create Dummy Unit":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanCreateDummyUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Remove Dummy Unit":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanRemoveDummyUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "End Inspection":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanEndInspection", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Commit Setup":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanCommitSetup", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Commit Sniper":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanCommitSniperPlacement", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Place Sniper":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanPlaceSniper", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Forfeit & Place Sniper":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanForfeitAndPlaceSniper", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Target Sniper":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanTargetSniper", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Check Sniper":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanCheckSniper", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            // The label and the query name differ here: Skip Check asks AskCanDontCheckSniper,
            // matching DontCheckSniper on click.
            case "Skip Check":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanDontCheckSniper", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;          
            case "Move":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanMove", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Minimum Move":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanMinimumMove", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Assault Move":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanAssaultMove", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Bypass":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanBypass", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Double Time":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanDoubleTime", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Drop Support Weapon":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanDropSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Recover Support Weapon":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanRecoverSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Place Demolition Charge":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanPlaceDC", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Repair Support Weapon":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanRepairSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Search":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanSearch", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Perform Search":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanPerformSearch", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Mop Up Building":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanMopUp", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;

            case "Self Rally":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanSelfRally", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Deploy Squad":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanDeploySquad", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Recombine Half Squad":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanRecombineHalfSquad", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Rally":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanRally", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Rout":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanRout", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            // Crawl and Break map to names that don't repeat the label, LowCrawl and
            // VoluntaryBreak. The click handler uses the same pairing.
            case "Crawl":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanLowCrawl", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Break":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanVoluntaryBreak", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Defensive First Fire":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanFirstFire", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Final Fire":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanFinalFire", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Transfer Support Weapon":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanTransferSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Prep Fire":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanPrepFire", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Opportunity Fire":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanOpportunityFire", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Advance Fire":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanAdvanceFire", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Resolve Placed Demolition Charge":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanResolvePlacedDC", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Throw Demolition Charge":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanThrowDC", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Advance":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanAdvance", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Close Combat":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanCloseCombat", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            // Lock Leader is asked about as LockCCSMC, and clicking sends the _UI variant of that
            // name.
            case "Lock Leader":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanLockCCSMC", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Withdraw from Melee":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanWithdrawFromMelee", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Withdraw from Ambush":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanWithdrawFromAmbush", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Reveal Unit":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanRevealUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Skip Reveal":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanDontRevealUnit", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            // Both turn buttons send the same AskCanTurnCA query, and only the label argument
            // tells them apart. For example, hovering Turn CA <- sends AskCanTurnCA with "Turn CA
            // <-". The click handler passes cw or ccw instead.
            case "Turn CA ->":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanTurnCA", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Turn CA <-":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanTurnCA", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Commit CA":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanCommitCA", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Abandon Support Weapon":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanAbandonSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Place Smoke":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanPlaceSmoke", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Disassemble Support Weapon":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanDisassembleSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Reassemble Support Weapon":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanReassembleSW", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            // Street Dash is asked about as AskCanDash, matching the Dash command sent on click.
            case "Street Dash":
                iM.ww2t.Do(iM.ww2t.guiActor, "AskCanDash", new object[] { item }, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
        }
    }

    /// <summary>
    /// Ignores which label was left and always asks the view manager to hide the tooltip, so any
    /// tooltip raised by a hover query disappears on exit.
    /// </summary>
    public void OnPointerExit(string item) {
        iM.ww2t.game.vM.Display("HideTooltip");
    }

    /// <summary>
    /// Maps the label to one command and sends it. Engine-level work such as opening editors,
    /// editing the map, starting a session or quitting acts as WW2T.ACTOR_ENGINE. Gameplay actions
    /// act as the GUI actor through the short Do overload, except the few that pass DONT_LOG and
    /// Net.DONT_SEND_OVER_NETWORK. An unmatched label sends nothing, but the tooltip is still
    /// hidden at the end.
    /// </summary>
    public void Clicked(string item) {

        Command c = null;
         
        switch (item) {
            // The button always sends Pass, even in hotseat. Only the P shortcut and the separate
            // Pass other Player button choose PassOtherPlayer.
            case "Pass":
                iM.ww2t.Do(iM.ww2t.guiActor, "Pass");
                break;
            case "Pass other Player":
                iM.ww2t.Do(iM.ww2t.guiActor, "PassOtherPlayer");
                break;
            // Every engine-level case from here to Exit Play, apart from Exit Game, acts as
            // WW2T.ACTOR_ENGINE rather than the GUI actor.
            case "Edit Map":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "OpenMapEditor");
                break;
            case "Exit Map Editor":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "CloseMapEditor");
                break;
            case "Edit Scenario":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "OpenScenarioEditor");
                break;
            case "Exit Scenario Editor":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "CloseScenarioEditor");
                break;
            case "Close Scenario":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "CloseScenario");
                break;
            case "Select Scenario":
                // Selecting a scenario or a map is kept local with DONT_LOG and
                // Net.DONT_SEND_OVER_NETWORK, unlike Save and Close, which use the short overload.
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "SelectScenario", null, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Save Scenario":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "SaveScenario");
                break;
            case "Add Setup Area":
                // The setup area commands pass true where hover queries pass false, but they still
                // stay off the network.
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "AddSetupArea", null, true, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Remove Setup Area":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "RemoveSetupArea", null, true, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Assign Setup Cond":
                // Arguments travel as strings, even numeric ones, so each command's receiver must
                // parse them. The same holds for New Map, Add Road and Add Building below.
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "AssignSetupCondition", new object[] { "0", "0" }, true, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Select Map":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "SelectMap", null, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Close Map":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "CloseMap");
                break;
            case "Save Map":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "SaveMap");
                break;
            case "New Map":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "NewMap", new object[] { "5" , "5" });
                break;
            case "Add Road":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "AddRoad", new object[] { "dirtroad_0", "0" });
                break;
            case "Add Building":
                // Four string arguments in a fixed order within one array, so reordering them
                // changes what the command receives.
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "AddBuilding", new object[] { "woodenbuilding", "woodenbuilding_0", "0.5", "0.0" });
                break;
            case "Add Wood":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "AddWood");
                break;
            case "Set Terrain":
                // Without a terrain named, the hex steps to the next hex terrain.
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "SetTerrain");
                break;
            case "Rotate":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "RotateTerrainDefault");
                break;   
            case "Remove Location":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "RemoveLocation");
                break;
            case "Remove Terrain":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "RemoveTerrain");
                break;
            // Application.Quit closes a built player but is ignored inside the Unity Editor, so
            // there this button appears to do nothing.
            case "Exit Game":
                Application.Quit();
                break;
            case "Play Match":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "OpenScenarioPlayer");
                break;
            case "Hotseat":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "PlayHotseat");
                break;
            case "LAN (Host)":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "PlayLANMaster");
                break;
            // LAN (Host) sends its own PlayLANMaster command, but the client button calls
            // StartMultiplayerLAN directly with four positional string arguments, two of them
            // empty.
            case "LAN (Client)":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "StartMultiplayerLAN", new object[] { string.Empty, "client", string.Empty, "false" });
                break;
            case "Online":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "PlayOnline");
                break;
            case "Exit Play":
                iM.ww2t.Do(WW2T.ACTOR_ENGINE, "ExitPlay");
                break;
            // From here on, gameplay commands go out as the GUI actor. Most command names are the
            // label with spaces removed or words shortened, so Setup Assign Support Weapon becomes
            // SetupAssignSW.
            case "Setup Assign Support Weapon":
                iM.ww2t.Do(iM.ww2t.guiActor, "SetupAssignSW");
                break;
            case "Setup Unit":
                iM.ww2t.Do(iM.ww2t.guiActor, "SetupUnit");
                break;
            case "(Un-)Conceal Unit":
                iM.ww2t.Do(iM.ww2t.guiActor, "ConcealUnit");
                break;
            case "Create Dummy Unit":
                iM.ww2t.Do(iM.ww2t.guiActor, "CreateDummyUnit");
                break;
            case "Remove Dummy Unit":
                iM.ww2t.Do(iM.ww2t.guiActor, "RemoveDummyUnit");
                break;
            case "End Inspection":
                iM.ww2t.Do(iM.ww2t.guiActor, "EndInspection");
                break;
            case "Commit Setup":
                iM.ww2t.Do(iM.ww2t.guiActor, "CommitSetup");
                break;
            case "Commit Sniper":
                iM.ww2t.Do(iM.ww2t.guiActor, "CommitSniperPlacement");
                break;
            case "Place Sniper":
                iM.ww2t.Do(iM.ww2t.guiActor, "PlaceSniper");
                break;
            case "Forfeit & Place Sniper":
                iM.ww2t.Do(iM.ww2t.guiActor, "ForfeitAndPlaceSniper");
                break;
            case "Target Sniper":
                iM.ww2t.Do(iM.ww2t.guiActor, "TargetSniper");
                break;
            case "Check Sniper":
                iM.ww2t.Do(iM.ww2t.guiActor, "CheckSniper");
                break;
            case "Skip Check":
                iM.ww2t.Do(iM.ww2t.guiActor, "DontCheckSniper");
                break;
            case "Reveal Unit":
                iM.ww2t.Do(iM.ww2t.guiActor, "RevealUnit");
                break;
            case "Skip Reveal":
                iM.ww2t.Do(iM.ww2t.guiActor, "DontRevealUnit");
                break;
            case "Move":
                iM.ww2t.Do(iM.ww2t.guiActor, "Move");
                break;
            case "Minimum Move":
                iM.ww2t.Do(iM.ww2t.guiActor, "MinimumMove");
                break;
            case "Assault Move":
                iM.ww2t.Do(iM.ww2t.guiActor, "AssaultMove");
                break;
            case "Bypass":
                iM.ww2t.Do(iM.ww2t.guiActor, "Bypass");
                break;
            case "Double Time":
                iM.ww2t.Do(iM.ww2t.guiActor, "DoubleTime");
                break;
            case "Drop Support Weapon":
                iM.ww2t.Do(iM.ww2t.guiActor, "DropSW");
                break;
            case "Recover Support Weapon":
                iM.ww2t.Do(iM.ww2t.guiActor, "RecoverSW");
                break;
            case "Place Demolition Charge":
                iM.ww2t.Do(iM.ww2t.guiActor, "PlaceDC");
                break;
            case "Throw Demolition Charge":
                iM.ww2t.Do(iM.ww2t.guiActor, "ThrowDC");
                break;
            case "Repair Support Weapon":
                iM.ww2t.Do(iM.ww2t.guiActor, "RepairSW");
                break;
            case "Transfer Support Weapon":
                iM.ww2t.Do(iM.ww2t.guiActor, "TransferSW");
                break;
            case "Search":
                iM.ww2t.Do(iM.ww2t.guiActor, "Search");
                break;
            case "Perform Search":
                iM.ww2t.Do(iM.ww2t.guiActor, "PerformSearch");
                break;
            case "Mop Up Building":
                iM.ww2t.Do(iM.ww2t.guiActor, "MopUp");
                break;
            case "Prep Fire":
                iM.ww2t.Do(iM.ww2t.guiActor, "PrepFire");
                break;
            case "Advance Fire":
                iM.ww2t.Do(iM.ww2t.guiActor, "AdvanceFire");
                break;
            case "Resolve Placed Demolition Charge":
                iM.ww2t.Do(iM.ww2t.guiActor, "ResolvePlacedDC");
                break;
            case "Opportunity Fire":
                iM.ww2t.Do(iM.ww2t.guiActor, "OpportunityFire");
                break;
            case "Defensive First Fire":
                iM.ww2t.Do(iM.ww2t.guiActor, "FirstFire");
                break;
            case "Advance":
                iM.ww2t.Do(iM.ww2t.guiActor, "Advance");
                break;
            case "Final Fire":
                iM.ww2t.Do(iM.ww2t.guiActor, "FinalFire");
                break;
            case "Self Rally":
                iM.ww2t.Do(iM.ww2t.guiActor, "SelfRally");
                break;
            case "Rally":
                iM.ww2t.Do(iM.ww2t.guiActor, "Rally");
                break;
            case "Deploy Squad":
                iM.ww2t.Do(iM.ww2t.guiActor, "DeploySquad");
                break;
            case "Recombine Half Squad":
                iM.ww2t.Do(iM.ww2t.guiActor, "RecombineHalfSquad");
                break;
            case "Rout":
                iM.ww2t.Do(iM.ww2t.guiActor, "Rout");
                break;
            case "Crawl":
                iM.ww2t.Do(iM.ww2t.guiActor, "LowCrawl");
                break;
            case "Break":
                iM.ww2t.Do(iM.ww2t.guiActor, "VoluntaryBreak");
                break;
            // Close Combat and Lock Leader send _UI variants locally, with DONT_LOG and
            // Net.DONT_SEND_OVER_NETWORK, while every other gameplay click here uses the short
            // overload.
            case "Close Combat":
                iM.ww2t.Do(iM.ww2t.guiActor, "CloseCombat_UI", null, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Lock Leader":
                iM.ww2t.Do(iM.ww2t.guiActor, "LockCCSMC_UI", null, DONT_LOG, Net.DONT_SEND_OVER_NETWORK);
                break;
            case "Withdraw from Melee":
                iM.ww2t.Do(iM.ww2t.guiActor, "WithdrawFromMelee");
                break;
            case "Withdraw from Ambush":
                iM.ww2t.Do(iM.ww2t.guiActor, "WithdrawFromAmbush");
                break;
            // Add Unit, Remove Counter and Assign SW act as the GUI actor but have no hover query,
            // so hovering them sends nothing.
            case "Add Unit":
                iM.ww2t.Do(iM.ww2t.guiActor, "AddUnit");
                break;
            case "Remove Counter":
                iM.ww2t.Do(iM.ww2t.guiActor, "RemoveCounter");
                break;
            case "Assign SW":
                iM.ww2t.Do(iM.ww2t.guiActor, "AssignSW");
                break;
            // The direction is passed as the argument: cw for Turn CA -> and ccw for Turn CA <-.
            case "Turn CA ->":
                iM.ww2t.Do(iM.ww2t.guiActor, "TurnCA", new object[] { "cw" });
                break;
            case "Turn CA <-":
                iM.ww2t.Do(iM.ww2t.guiActor, "TurnCA", new object[] { "ccw" });
                break;
            case "Commit CA":
                iM.ww2t.Do(iM.ww2t.guiActor, "CommitCA");
                break;
            case "Abandon Support Weapon":
                iM.ww2t.Do(iM.ww2t.guiActor, "AbandonSW");
                break;
            case "Place Smoke":
                iM.ww2t.Do(iM.ww2t.guiActor, "PlaceSmoke");
                break;
            case "Disassemble Support Weapon":
                iM.ww2t.Do(iM.ww2t.guiActor, "DisassembleSW");
                break;
            case "Reassemble Support Weapon":
                iM.ww2t.Do(iM.ww2t.guiActor, "ReassembleSW");
                break;
            case "Street Dash":
                iM.ww2t.Do(iM.ww2t.guiActor, "Dash");
                break;
        }
        
        //
        // Finally executing the just clicked command.
        //
        if (c != null) {
            iM.ExecuteCommand(c);
        }
        // Runs for every label, matched or not, so a tooltip raised by the hover query is cleared
        // after any click.
        iM.ww2t.game.vM.Display("HideTooltip");
    } 
}
