/*
 * Builds the toolbar's buttons for the current menu, game phase or event, and passes clicks on
 * them on to a ToolBarInput. Each Enable method picks one of the static name arrays, often by
 * whether the caller is the attacker or the acting side, and hands it to AddButtons. AddButtons
 * first destroys every button already shown and then creates one prefab instance per name, so
 * menus replace each other and never stack. A name string is at once the button's label, its key
 * in the buttons dictionary and the value passed to toolBarInput.Clicked. SetToolBarInput must run
 * before any Enable method, because it creates that dictionary.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public class ToolBarView : AbstractView
{
    /// <summary>
    /// Each constant's text does three jobs: it is the label drawn on the button, the key in the
    /// buttons dictionary and the value sent to toolBarInput.Clicked. Changing a text therefore
    /// changes what the input side receives. Two constants with the same text placed in one array
    /// would make AddButtons throw.
    /// </summary>
    public const string BUTTON_EXIT_GAME = "Exit Game";
    public const string BUTTON_PLAY_GAME = "Play Match";
    public const string BUTTON_EXIT_PLAYER = "Exit Play";
    public const string BUTTON_PLAY_HOTSEAT = "Hotseat";
    public const string BUTTON_PLAY_LAN_MASTER = "LAN (Host)";
    public const string BUTTON_PLAY_LAN_CLIENT = "LAN (Client)";
    public const string BUTTON_PLAY_ONLINE = "Online";
    public const string BUTTON_PASS = "Pass";
    public const string BUTTON_PASS_OTHER_PLAYER = "Pass other Player";
    public const string BUTTON_SETUP_UNIT = "Setup Unit";
    public const string BUTTON_SETUP_ASSIGN_SW = "Setup Assign Support Weapon";
    public const string BUTTON_CONCEAL_UNIT = "(Un-)Conceal Unit";
    public const string BUTTON_CREATE_DUMMY_UNIT = "Create Dummy Unit";
    public const string BUTTON_REMOVE_DUMMY_UNIT = "Remove Dummy Unit";
    public const string BUTTON_COMMIT_SETUP = "Commit Setup";
    public const string BUTTON_END_INSPECTION = "End Inspection";
    public const string BUTTON_PLACE_SNIPER = "Place Sniper";
    public const string BUTTON_COMMIT_SNIPER_PLACEMENT = "Commit Sniper";
    public const string BUTTON_MOVE = "Move";
    public const string BUTTON_MINIMUM_MOVE = "Minimum Move";
    public const string BUTTON_ASSAULT_MOVE = "Assault Move";
    public const string BUTTON_BYPASS = "Bypass";
    public const string BUTTON_DOUBLE_TIME = "Double Time";
    public const string BUTTON_DROP_SW = "Drop Support Weapon";
    public const string BUTTON_PLACE_DC = "Place Demolition Charge";
    public const string BUTTON_THROW_DC = "Throw Demolition Charge";
    public const string BUTTON_RECOVER_SW = "Recover Support Weapon";
    public const string BUTTON_TRANSFER_SW = "Transfer Support Weapon";
    public const string BUTTON_REPAIR_SW = "Repair Support Weapon";
    public const string BUTTON_SEARCH = "Search";
    public const string BUTTON_PERFORM_SEARCH = "Perform Search";
    public const string BUTTON_MOP_UP = "Mop Up Building";
    public const string BUTTON_SELF_RALLY = "Self Rally";
    public const string BUTTON_DEPLOY_SQUAD = "Deploy Squad";
    public const string BUTTON_RECOMBINE_HALF_SQUAD = "Recombine Half Squad";
    public const string BUTTON_RALLY = "Rally";
    public const string BUTTON_PREP_FIRE = "Prep Fire";
    public const string BUTTON_ROUT = "Rout";
    public const string BUTTON_LOW_CRAWL = "Crawl";
    public const string BUTTON_VOLUNTARY_BREAK = "Break";
    public const string BUTTON_ADVANCE_FIRE = "Advance Fire";
    public const string BUTTON_RESOLVE_PLACED_DC = "Resolve Placed Demolition Charge";
    public const string BUTTON_OPPORTUNITY_FIRE = "Opportunity Fire";
    public const string BUTTON_DEFENSIVE_FIRST_FIRE = "Defensive First Fire";
    public const string BUTTON_FINAL_FIRE = "Final Fire";
    public const string BUTTON_ADVANCE = "Advance";
    public const string BUTTON_CLOSE_COMBAT = "Close Combat";
    public const string BUTTON_LOCK_SMC = "Lock Leader";
    public const string BUTTON_WITHDRAW_FROM_MELEE = "Withdraw from Melee";
    public const string BUTTON_WITHDRAW_FROM_AMBUSH = "Withdraw from Ambush";
    public const string BUTTON_REVEAL_UNIT = "Reveal Unit";
    public const string BUTTON_DONT_REVEAL_UNIT = "Skip Reveal";
    public const string BUTTON_TURN_CA_CW = "Turn CA ->";
    public const string BUTTON_TURN_CA_CCW = "Turn CA <-";
    public const string BUTTON_COMMIT_CA = "Commit CA";
    public const string BUTTON_ABANDON_SW = "Abandon Support Weapon";
    public const string BUTTON_PLACE_SMOKE = "Place Smoke";
    public const string BUTTON_DISASSEMBLE_SW = "Disassemble Support Weapon";
    public const string BUTTON_REASSEMBLE_SW = "Reassemble Support Weapon";
    public const string BUTTON_FORFEIT_SNIPER = "Forfeit & Place Sniper";
    public const string BUTTON_TARGET_SNIPER = "Target Sniper";
    public const string BUTTON_CHECK_SNIPER = "Check Sniper";
    public const string BUTTON_DONT_CHECK_SNIPER = "Skip Check";
    public const string BUTTON_DASH = "Street Dash";
    public const string BUTTON_EDIT_SCENARIO = "Edit Scenario";
    public const string BUTTON_EXIT_SCENARIO_EDITOR = "Exit Scenario Editor";
    public const string BUTTON_CLOSE_SCENARIO = "Close Scenario";
    public const string BUTTON_SELECT_SCENARIO = "Select Scenario";
    public const string BUTTON_SAVE_SCENARIO = "Save Scenario";
    public const string BUTTON_REMOVE_COUNTER = "Remove Counter";
    public const string BUTTON_ADD_UNIT = "Add Unit";
    public const string BUTTON_ASSIGN_SW = "Assign SW";
    public const string BUTTON_EDIT_MAP = "Edit Map";
    public const string BUTTON_EXIT_MAP_EDITOR = "Exit Map Editor";
    public const string BUTTON_SELECT_MAP = "Select Map";
    public const string BUTTON_CLOSE_MAP = "Close Map";
    public const string BUTTON_SAVE_MAP = "Save Map";
    public const string BUTTON_NEW_MAP = "New Map";
    public const string BUTTON_SET_TERRAIN = "Set Terrain";
    public const string BUTTON_ADD_BUILDING = "Add Building";
    public const string BUTTON_ADD_ROAD = "Add Road";
    public const string BUTTON_ADD_WOOD = "Add Wood";
    public const string BUTTON_ROTATE_TERRAIN = "Rotate";
    public const string BUTTON_REMOVE_LOCATION = "Remove Location";
    public const string BUTTON_REMOVE_TERRAIN = "Remove Terrain";
    public const string BUTTON_ADD_SETUP_AREA = "Add Setup Area";
    public const string BUTTON_REMOVE_SETUP_AREA = "Remove Setup Area";
    public const string BUTTON_ASSIGN_SETUP_CONDITION = "Assign Setup Cond";

    /// <summary>
    /// Each instance of this prefab must carry a Button, a Text in its children and a
    /// ButtonEventHandler. AddButtons fetches all three without null checks.
    /// </summary>
    public GameObject toolBarButtonPrefab;
    
    /// <summary>
    /// Receives the label of every clicked button and is also handed to each button's
    /// ButtonEventHandler. It is set only through SetToolBarInput.
    /// </summary>
    private ToolBarInput toolBarInput;

    /// <summary>
    /// The Image found at "Canvas/Tooltip" in Awake. ShowToolBarTooltip moves it and turns it on.
    /// </summary>
    private Image tooltip;

    private Text tooltipText;

    /// <summary>
    /// Holds the buttons currently on the toolbar, keyed by their label. RemoveButtons clears it
    /// and AddButtons refills it, so it only holds the current menu. EnableButton, DisableButton
    /// and ShowToolBarTooltip do nothing for a name that is not a key here.
    /// </summary>
    private Dictionary<string, Button> buttons;
    
    private InputManager inputManager;


    /// <summary>
    /// Array order is the order in which buttons are created and parented, so it sets their sibling
    /// order under this transform.
    /// </summary>
    private static string[] ITEMS_MAIN = { BUTTON_EXIT_GAME, BUTTON_PLAY_GAME, BUTTON_EDIT_MAP, BUTTON_EDIT_SCENARIO };
    
    private static string[] ITEMS_SCENARIO_PLAYER = { BUTTON_EXIT_PLAYER, BUTTON_PLAY_HOTSEAT, BUTTON_PLAY_LAN_MASTER, BUTTON_PLAY_LAN_CLIENT, BUTTON_PLAY_ONLINE };

    private static string[] ITEMS_WEB_SERVICE = { BUTTON_EXIT_PLAYER };
    
    /// <summary>
    /// An empty array still goes through AddButtons, which leaves the toolbar with no buttons at
    /// all. The many empty lists below work the same way for the side that is not acting.
    /// </summary>
    private static string[] ITEMS_SCENARIO_SETUP_PHASE_ATTACKER = {};
    
    private static string[] ITEMS_SCENARIO_SETUP_PHASE_DEFENDER = {};
    
    /// <summary>
    /// The attacker's rally list has the same entries as the defender's, plus Deploy Squad and the
    /// two setup buttons.
    /// </summary>
    private static string[] ITEMS_SCENARIO_RALLY_PHASE_ATTACKER = { BUTTON_RECOVER_SW, BUTTON_TRANSFER_SW,
        BUTTON_REPAIR_SW, BUTTON_SELF_RALLY, BUTTON_RALLY, BUTTON_DEPLOY_SQUAD, BUTTON_RECOMBINE_HALF_SQUAD,
        BUTTON_SETUP_UNIT, BUTTON_SETUP_ASSIGN_SW};
    
    private static string[] ITEMS_SCENARIO_RALLY_PHASE_DEFENDER = { BUTTON_RECOVER_SW, BUTTON_TRANSFER_SW,
        BUTTON_REPAIR_SW, BUTTON_SELF_RALLY, BUTTON_RALLY, BUTTON_RECOMBINE_HALF_SQUAD};
    
    private static string[] ITEMS_SCENARIO_PREPFIRE_PHASE_ATTACKER = { BUTTON_PREP_FIRE, BUTTON_OPPORTUNITY_FIRE, BUTTON_THROW_DC, 
        BUTTON_MOP_UP, BUTTON_DISASSEMBLE_SW, BUTTON_REASSEMBLE_SW};
    
    private static string[] ITEMS_SCENARIO_PREPFIRE_PHASE_DEFENDER = {};
    
    private static string[] ITEMS_SCENARIO_MOVEMENT_PHASE_ATTACKER = { BUTTON_MOVE, BUTTON_ASSAULT_MOVE, BUTTON_BYPASS, BUTTON_MINIMUM_MOVE,
        BUTTON_DASH,  
        BUTTON_DOUBLE_TIME, BUTTON_DROP_SW, BUTTON_RECOVER_SW, BUTTON_PLACE_DC, BUTTON_SEARCH, BUTTON_PLACE_SMOKE};
    
    private static string[] ITEMS_SCENARIO_MOVEMENT_PHASE_DEFENDER = {};
    
    private static string[] ITEMS_SCENARIO_DEFENSIVE_FIRE_PHASE_ATTACKER = {};
    
    private static string[] ITEMS_SCENARIO_DEFENSIVE_FIRE_PHASE_DEFENDER = { BUTTON_FINAL_FIRE, BUTTON_THROW_DC, 
        BUTTON_DISASSEMBLE_SW, BUTTON_REASSEMBLE_SW};
    
    private static string[] ITEMS_SCENARIO_ADVANCING_FIRE_PHASE_ATTACKER = { BUTTON_ADVANCE_FIRE, 
        BUTTON_RESOLVE_PLACED_DC, BUTTON_THROW_DC };
    
    private static string[] ITEMS_SCENARIO_ADVANCING_FIRE_PHASE_DEFENDER = {};
    
    private static string[] ITEMS_SCENARIO_ROUT_PHASE_ATTACKER = { BUTTON_ROUT, BUTTON_LOW_CRAWL, BUTTON_VOLUNTARY_BREAK};
    
    private static string[] ITEMS_SCENARIO_ROUT_PHASE_DEFENDER = { BUTTON_ROUT, BUTTON_LOW_CRAWL, BUTTON_VOLUNTARY_BREAK};
    
    private static string[] ITEMS_SCENARIO_ADVANCE_PHASE_ATTACKER = { BUTTON_ADVANCE, BUTTON_TRANSFER_SW};
    
    private static string[] ITEMS_SCENARIO_ADVANCE_PHASE_DEFENDER = {};
    
    private static string[] ITEMS_SCENARIO_CLOSE_COMBAT_PHASE_ATTACKER = { BUTTON_LOCK_SMC, BUTTON_CLOSE_COMBAT, BUTTON_WITHDRAW_FROM_MELEE,
        BUTTON_WITHDRAW_FROM_AMBUSH};
    
    private static string[] ITEMS_SCENARIO_CLOSE_COMBAT_PHASE_DEFENDER = { BUTTON_LOCK_SMC, BUTTON_CLOSE_COMBAT, BUTTON_WITHDRAW_FROM_MELEE,
        BUTTON_WITHDRAW_FROM_AMBUSH};
    
    private static string[] ITEMS_MAP_EDITOR = { BUTTON_EXIT_MAP_EDITOR, BUTTON_SELECT_MAP, BUTTON_NEW_MAP };
    
    private static string[] ITEMS_MAP_EDITOR_LOADED = { BUTTON_CLOSE_MAP, BUTTON_SAVE_MAP };
    
    private static string[] ITEMS_MAP_EDITOR_SELECTION_HEX = { BUTTON_SET_TERRAIN, BUTTON_ADD_BUILDING, BUTTON_ADD_ROAD,
        BUTTON_ADD_WOOD, BUTTON_ROTATE_TERRAIN, BUTTON_REMOVE_TERRAIN };
    
    private static string[] ITEMS_SCENARIO_EDITOR = { BUTTON_EXIT_SCENARIO_EDITOR, BUTTON_SELECT_SCENARIO };
    
    private static string[] ITEMS_SCENARIO_EDITOR_LOADED = { BUTTON_CLOSE_SCENARIO, BUTTON_SAVE_SCENARIO };
    
    /// <summary>
    /// Selecting in the scenario editor replaces the whole toolbar. This list therefore carries its
    /// own exit and save entries instead of relying on the loaded menu's buttons staying visible.
    /// </summary>
    private static string[] ITEMS_SCENARIO_EDITOR_SELECTION = { BUTTON_EXIT_SCENARIO_EDITOR, BUTTON_SAVE_SCENARIO,
        BUTTON_ADD_SETUP_AREA, BUTTON_REMOVE_SETUP_AREA, BUTTON_REMOVE_COUNTER, BUTTON_ASSIGN_SW, BUTTON_ASSIGN_SETUP_CONDITION };
    
    /// <summary>
    /// Shown when EnableEventSniperMenu is called with true. Forfeit comes before Target, so it
    /// appears first.
    /// </summary>
    private static string[] ITEMS_EVENT_SNIPER_OWNER = {BUTTON_FORFEIT_SNIPER, BUTTON_TARGET_SNIPER};
    
    private static string[] ITEMS_EVENT_SNIPER_ENEMY = {};
    
    private static string[] ITEMS_EVENT_SNIPER_CHECK_OWNER = {BUTTON_DONT_CHECK_SNIPER, BUTTON_CHECK_SNIPER};
    
    private static string[] ITEMS_EVENT_SNIPER_CHECK_ENEMY = {};
    
    private static string[] ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_ACTOR = {BUTTON_PASS, BUTTON_DEFENSIVE_FIRST_FIRE, 
        BUTTON_THROW_DC};
    
    /// <summary>
    /// Used only in hotseat play, where both players share one screen. The non-acting player can
    /// then pass on the acting player's behalf through this button.
    /// </summary>
    private static string[] ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_NON_ACTOR_HOTSEAT= {BUTTON_PASS_OTHER_PLAYER};
    
    private static string[] ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_NON_ACTOR_LANWAN = {};
    
    /// <summary>
    /// Every entry here is sent to vM.Display with "DisableButton" right after creation by
    /// EnableEventSetupUnitsMenu.
    /// </summary>
    private static string[] ITEMS_EVENT_SETUP_UNITS = { BUTTON_SETUP_UNIT, BUTTON_SETUP_ASSIGN_SW, BUTTON_CONCEAL_UNIT, 
        BUTTON_CREATE_DUMMY_UNIT, BUTTON_REMOVE_DUMMY_UNIT, BUTTON_DISASSEMBLE_SW, BUTTON_REASSEMBLE_SW,
        BUTTON_COMMIT_SETUP };
    
    private static string[] ITEMS_EVENT_SETUP_UNITS_ENEMY = {};
    
    private static string[] ITEMS_EVENT_INSPECT_SCENARIO = {BUTTON_END_INSPECTION};
    
    private static string[] ITEMS_EVENT_INSPECT_SCENARIO_ENEMY = {};
    
    private static string[] ITEMS_EVENT_SETUP_SNIPER = {BUTTON_PLACE_SNIPER, BUTTON_COMMIT_SNIPER_PLACEMENT};
    
    private static string[] ITEMS_EVENT_SETUP_SNIPER_ENEMY = {};
    
    private static string[] ITEMS_EVENT_SEARCH = {BUTTON_PERFORM_SEARCH};
    
    private static string[] ITEMS_EVENT_SEARCH_ENEMY = {};
    
    private static string[] ITEMS_EVENT_REVEAL_UNIT = {BUTTON_DONT_REVEAL_UNIT, BUTTON_REVEAL_UNIT};
    
    private static string[] ITEMS_EVENT_REVEAL_UNIT_ENEMY = {};
    
    private static string[] ITEMS_EVENT_SET_SW_CA = {BUTTON_TURN_CA_CW, BUTTON_TURN_CA_CCW, BUTTON_COMMIT_CA};
    
    private static string[] ITEMS_EVENT_SET_SW_CA_ENEMY = {};
    
    private static string[] ITEMS_EVENT_ABANDON_SW = { BUTTON_ABANDON_SW };
    
    private static string[] ITEMS_EVENT_ABANDON_SW_ENEMY = { };

    
    
    /// <summary>
    /// Requires an object at the path "Canvas/Tooltip" carrying an Image, with a Text somewhere
    /// below it. GameObject.Find returns null when nothing is found, and the chained GetComponent
    /// call would then throw.
    /// </summary>
    void Awake ()
    {
        this.tooltip = GameObject.Find("Canvas/Tooltip").GetComponent<Image>();
        this.tooltipText = tooltip.gameObject.GetComponentInChildren<Text>();
    }

    /// <summary>
    /// Stores the click receiver and starts a new, empty button dictionary. Every Enable method
    /// reaches RemoveButtons, which loops over this dictionary, so calling an Enable method before
    /// this one throws a NullReferenceException.
    /// </summary>
    public void SetToolBarInput(ToolBarInput tI)
    {
        this.toolBarInput = tI;
        
        this.buttons = new Dictionary<string, Button>();
    }

    
    
    /// <summary>
    /// Shows exit, play, map editor and scenario editor, in that order. Any buttons shown before
    /// are destroyed first.
    /// </summary>
    public void EnableMainMenu()
    {
        AddButtons(ITEMS_MAIN);
    }
    
    public void EnableScenarioPlayerMenu()
    {
        AddButtons(ITEMS_SCENARIO_PLAYER);
    }
    
    public void EnableWebServiceMenu()
    {
        AddButtons(ITEMS_WEB_SERVICE);
    }
    
    /// <summary>
    /// The actor string is compared with the scenario's attacker by value. Any other value,
    /// including null, takes the defender branch. Both setup-phase arrays are empty, so AddButtons
    /// leaves no buttons whichever branch runs. The same three names are then passed to vM.Display
    /// in either branch.
    /// </summary>
    public void EnableScenarioSetupMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_SETUP_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_SETUP_UNIT);
            vM.Display("DisableButton", BUTTON_SETUP_ASSIGN_SW);
            vM.Display("DisableButton", BUTTON_PLACE_SNIPER);
        } 
        else
        {
            AddButtons(ITEMS_SCENARIO_SETUP_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_SETUP_UNIT);
            vM.Display("DisableButton", BUTTON_SETUP_ASSIGN_SW);
            vM.Display("DisableButton", BUTTON_PLACE_SNIPER);
        }
    }
    
    /// <summary>
    /// Buttons are created first and only then is each name passed to vM.Display with
    /// "DisableButton". For the attacker that is all nine names in the rally list, and for the
    /// defender all six in theirs.
    /// </summary>
    public void EnableScenarioRallyMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_RALLY_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_TRANSFER_SW);
            vM.Display("DisableButton", BUTTON_SELF_RALLY);
            vM.Display("DisableButton", BUTTON_RALLY);
            vM.Display("DisableButton", BUTTON_RECOVER_SW);
            vM.Display("DisableButton", BUTTON_REPAIR_SW);
            vM.Display("DisableButton", BUTTON_DEPLOY_SQUAD);
            vM.Display("DisableButton", BUTTON_RECOMBINE_HALF_SQUAD);
            vM.Display("DisableButton", BUTTON_SETUP_UNIT);
            vM.Display("DisableButton", BUTTON_SETUP_ASSIGN_SW);
        } 
        else
        {
            AddButtons(ITEMS_SCENARIO_RALLY_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_TRANSFER_SW);
            vM.Display("DisableButton", BUTTON_SELF_RALLY);
            vM.Display("DisableButton", BUTTON_RALLY);
            vM.Display("DisableButton", BUTTON_RECOVER_SW);
            vM.Display("DisableButton", BUTTON_REPAIR_SW);
            vM.Display("DisableButton", BUTTON_RECOMBINE_HALF_SQUAD);
        }
    }
    
    /// <summary>
    /// Only the attacker gets prep-fire buttons. The defender's array is empty, so the defender's
    /// toolbar is just cleared.
    /// </summary>
    public void EnableScenarioPrepFireMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_PREPFIRE_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_PREP_FIRE);
            vM.Display("DisableButton", BUTTON_OPPORTUNITY_FIRE);
            vM.Display("DisableButton", BUTTON_THROW_DC);
            vM.Display("DisableButton", BUTTON_MOP_UP);
            vM.Display("DisableButton", BUTTON_DISASSEMBLE_SW);
            vM.Display("DisableButton", BUTTON_REASSEMBLE_SW);
        } 
        else
        {
            AddButtons(ITEMS_SCENARIO_PREPFIRE_PHASE_DEFENDER);
        }
    }
    
    /// <summary>
    /// For the attacker, all eleven movement names are passed on to be disabled. The defender
    /// branch builds an empty toolbar and then passes Defensive First Fire and Throw DC.
    /// </summary>
    public void EnableScenarioMovementMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_MOVEMENT_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_MOVE);
            vM.Display("DisableButton", BUTTON_MINIMUM_MOVE);
            vM.Display("DisableButton", BUTTON_ASSAULT_MOVE);
            vM.Display("DisableButton", BUTTON_BYPASS);
            vM.Display("DisableButton", BUTTON_DASH);
            vM.Display("DisableButton", BUTTON_DOUBLE_TIME);
            vM.Display("DisableButton", BUTTON_DROP_SW);
            vM.Display("DisableButton", BUTTON_RECOVER_SW);
            vM.Display("DisableButton", BUTTON_PLACE_DC);
            vM.Display("DisableButton", BUTTON_SEARCH);
            vM.Display("DisableButton", BUTTON_PLACE_SMOKE);
        } 
        else
        {
            AddButtons(ITEMS_SCENARIO_MOVEMENT_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_DEFENSIVE_FIRST_FIRE);
            vM.Display("DisableButton", BUTTON_THROW_DC);
        }
    }
    
    /// <summary>
    /// This mirrors the prep-fire method, with the sides swapped. Here only the defender, the side
    /// that is not the attacker, gets the final-fire buttons.
    /// </summary>
    public void EnableScenarioDefensiveFireMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_DEFENSIVE_FIRE_PHASE_ATTACKER);
        } 
        else
        {
            AddButtons(ITEMS_SCENARIO_DEFENSIVE_FIRE_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_FINAL_FIRE);
            vM.Display("DisableButton", BUTTON_THROW_DC);
            vM.Display("DisableButton", BUTTON_DISASSEMBLE_SW);
            vM.Display("DisableButton", BUTTON_REASSEMBLE_SW);
        }
    }
    
    public void EnableScenarioAdvancingFireMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_ADVANCING_FIRE_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_ADVANCE_FIRE);
            vM.Display("DisableButton", BUTTON_RESOLVE_PLACED_DC);
            vM.Display("DisableButton", BUTTON_THROW_DC);
        }
        else
        {
            AddButtons(ITEMS_SCENARIO_ADVANCING_FIRE_PHASE_DEFENDER);
        }
    }
    
    /// <summary>
    /// Both sides get the same three rout buttons, and both branches pass the same three names on.
    /// </summary>
    public void EnableScenarioRoutMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_ROUT_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_ROUT);
            vM.Display("DisableButton", BUTTON_LOW_CRAWL);
            vM.Display("DisableButton", BUTTON_VOLUNTARY_BREAK);
        } 
        else
        {
            AddButtons(ITEMS_SCENARIO_ROUT_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_ROUT);
            vM.Display("DisableButton", BUTTON_LOW_CRAWL);
            vM.Display("DisableButton", BUTTON_VOLUNTARY_BREAK);
        }
    }
    
    public void EnableScenarioAdvanceMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_ADVANCE_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_ADVANCE);
            vM.Display("DisableButton", BUTTON_TRANSFER_SW);
        }
        else
        {
            AddButtons(ITEMS_SCENARIO_ADVANCE_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_TRANSFER_SW);
        }
    }

    /// <summary>
    /// Both sides receive the same four close-combat names, in the same order.
    /// </summary>
    public void EnableScenarioCloseCombatMenu(string actor)
    {
        if (actor == vM.game.ww2t.scenario.attacker)
        {
            AddButtons(ITEMS_SCENARIO_CLOSE_COMBAT_PHASE_ATTACKER);
            vM.Display("DisableButton", BUTTON_CLOSE_COMBAT);
            vM.Display("DisableButton", BUTTON_LOCK_SMC);
            vM.Display("DisableButton", BUTTON_WITHDRAW_FROM_MELEE);
            vM.Display("DisableButton", BUTTON_WITHDRAW_FROM_AMBUSH);
        }
        else
        {
            AddButtons(ITEMS_SCENARIO_CLOSE_COMBAT_PHASE_DEFENDER);
            vM.Display("DisableButton", BUTTON_CLOSE_COMBAT);
            vM.Display("DisableButton", BUTTON_LOCK_SMC);
            vM.Display("DisableButton", BUTTON_WITHDRAW_FROM_MELEE);
            vM.Display("DisableButton", BUTTON_WITHDRAW_FROM_AMBUSH);
        }
    }
    
    /// <summary>
    /// The flag chooses between the sniper owner's two buttons and an empty list. In the false case
    /// the toolbar is left empty, and the Pass name is sent on afterwards.
    /// </summary>
    public void EnableEventSniperMenu(bool isSniper)
    {
        if (isSniper)
        {
            AddButtons(ITEMS_EVENT_SNIPER_OWNER);
            vM.Display("DisableButton", BUTTON_FORFEIT_SNIPER);
            vM.Display("DisableButton", BUTTON_TARGET_SNIPER);
        }
        else
        {
            AddButtons(ITEMS_EVENT_SNIPER_ENEMY);
            vM.Display("DisableButton", BUTTON_PASS);
        }
    }
    
    public void EnableEventSniperCheckMenu(bool isSniper)
    {
        if (isSniper)
        {
            AddButtons(ITEMS_EVENT_SNIPER_CHECK_OWNER);
            vM.Display("DisableButton", BUTTON_DONT_CHECK_SNIPER);
            vM.Display("DisableButton", BUTTON_CHECK_SNIPER);
        }
        else
        {
            AddButtons(ITEMS_EVENT_SNIPER_CHECK_ENEMY);
        }
    }
    
    /// <summary>
    /// The flag splits the acting player from the other one. For the other player, the scenario
    /// player's multiplayer choice is checked against the hotseat constant. Any other value, such
    /// as LAN or online, goes to the empty list.
    /// </summary>
    public void EnableEventMFExpenditureInMovementPhaseMenu(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_ACTOR);
            vM.Display("DisableButton", BUTTON_PASS);
            vM.Display("DisableButton", BUTTON_DEFENSIVE_FIRST_FIRE);
            vM.Display("DisableButton", BUTTON_THROW_DC);
        }
        else
        {
            // In hotseat play both players use this machine, so the non-acting side gets a button
            // to pass for the other player. Over LAN or WAN that player's toolbar is simply
            // cleared.
            if (vM.game.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_HOTSEAT)
            {
                AddButtons(ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_NON_ACTOR_HOTSEAT);
                vM.Display("DisableButton", BUTTON_PASS_OTHER_PLAYER);
            }
            else // if LAN/WAN
            {
                AddButtons(ITEMS_EVENT_MF_EXP_IN_MOVEMENT_PHASE_NON_ACTOR_LANWAN);
            }
        }
    }

    /// <summary>
    /// The acting side gets a single End Inspection button. The other side gets an empty toolbar.
    /// </summary>
    public void EnableEventInspectScenarioOBMenu(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_INSPECT_SCENARIO);
            vM.Display("DisableButton", BUTTON_END_INSPECTION);
        }
        else
        {
            AddButtons(ITEMS_EVENT_INSPECT_SCENARIO_ENEMY);
        }
    }
    
    /// <summary>
    /// With true, all eight setup buttons are created and then each name is passed to vM.Display in
    /// array order. With false, the toolbar is cleared.
    /// </summary>
    public void EnableEventSetupUnitsMenu(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_SETUP_UNITS);
            vM.Display("DisableButton", BUTTON_SETUP_UNIT);
            vM.Display("DisableButton", BUTTON_SETUP_ASSIGN_SW);
            vM.Display("DisableButton", BUTTON_CONCEAL_UNIT);
            vM.Display("DisableButton", BUTTON_CREATE_DUMMY_UNIT);
            vM.Display("DisableButton", BUTTON_REMOVE_DUMMY_UNIT);
            vM.Display("DisableButton", BUTTON_DISASSEMBLE_SW);
            vM.Display("DisableButton", BUTTON_REASSEMBLE_SW);
            vM.Display("DisableButton", BUTTON_COMMIT_SETUP);
        }
        else
        {
            AddButtons(ITEMS_EVENT_SETUP_UNITS_ENEMY);
        }
    }
    
    public void EnableEventSetupSniperMenu(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_SETUP_SNIPER);
            vM.Display("DisableButton", BUTTON_PLACE_SNIPER);
            vM.Display("DisableButton", BUTTON_COMMIT_SNIPER_PLACEMENT);
        }
        else
        {
            AddButtons(ITEMS_EVENT_SETUP_SNIPER_ENEMY);
        }
    }
    
    public void EnableEventSearchMenu(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_SEARCH);
            vM.Display("DisableButton", BUTTON_PERFORM_SEARCH);
        }
        else
        {
            AddButtons(ITEMS_EVENT_SEARCH_ENEMY);
        }
    }
    
    public void EnableEventRevealUnit(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_REVEAL_UNIT);
            vM.Display("DisableButton", BUTTON_DONT_REVEAL_UNIT);
            vM.Display("DisableButton", BUTTON_REVEAL_UNIT);
        }
        else
        {
            AddButtons(ITEMS_EVENT_REVEAL_UNIT_ENEMY);
        }
    }
    
    /// <summary>
    /// Shows the two turn buttons and the commit button for the covered arc to the acting side
    /// only.
    /// </summary>
    public void EnableEventSetSWCoveredArc(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_SET_SW_CA);
            vM.Display("DisableButton", BUTTON_TURN_CA_CW);
            vM.Display("DisableButton", BUTTON_TURN_CA_CCW);
            vM.Display("DisableButton", BUTTON_COMMIT_CA);
        }
        else
        {
            AddButtons(ITEMS_EVENT_SET_SW_CA_ENEMY);
        }
    }
    
    public void EnableEventAbandonSW(bool isActor)
    {
        if (isActor)
        {
            AddButtons(ITEMS_EVENT_ABANDON_SW);
            vM.Display("DisableButton", BUTTON_ABANDON_SW);
        }
        else
        {
            AddButtons(ITEMS_EVENT_ABANDON_SW_ENEMY);
        }
    }
   
    
    /// <summary>
    /// The map editor methods take no actor, because they do not depend on a side. Each one still
    /// replaces whatever toolbar was shown.
    /// </summary>
    public void EnableMapEditorMenu()
    {
        AddButtons(ITEMS_MAP_EDITOR);
    }
    
    public void EnableMapEditorLoadedMenu()
    {
        AddButtons(ITEMS_MAP_EDITOR_LOADED);
    }
    
    /// <summary>
    /// This list has no close or save entries. Selecting a hex therefore replaces the loaded-map
    /// buttons with the terrain tools.
    /// </summary>
    public void EnableMapEditorSelectionHexMenu()
    {
        AddButtons(ITEMS_MAP_EDITOR_SELECTION_HEX);
    }

    public void EnableScenarioEditorMenu()
    {
        AddButtons(ITEMS_SCENARIO_EDITOR);
    }
    
    public void EnableScenarioEditorLoadedMenu()
    {
        AddButtons(ITEMS_SCENARIO_EDITOR_LOADED);
    }
    
    public void EnableScenarioEditorSelectionMenu()
    {
        AddButtons(ITEMS_SCENARIO_EDITOR_SELECTION);
    }
    
    

    /// <summary>
    /// Clears the current toolbar, then creates one button per name in array order. Each button's
    /// caption is set to the name, and a click listener is added that sends that name to
    /// toolBarInput.Clicked. A name appearing twice in one array makes Dictionary.Add throw.
    /// Buttons created before the throw stay on screen and in the dictionary. An empty array just
    /// leaves the toolbar empty.
    /// </summary>
    private void AddButtons(string[] items)
    {
        RemoveButtons();
        foreach (string item in items)
        {
            GameObject button = Instantiate(toolBarButtonPrefab);
            Button b = button.GetComponent<Button>();
            // The button is registered before its setup is finished. If a later step throws,
            // RemoveButtons will still find and destroy this button.
            buttons.Add(item, b);
            // Passing false keeps the prefab's local position, rotation and scale under the
            // toolbar, instead of keeping its world placement.
            button.transform.SetParent(this.transform, false);
            button.GetComponentInChildren<Text>().text = item;
            // Each delegate captures its own copy of the name. That way every button reports its
            // own label rather than a shared variable.
            string label = item;
            b.onClick.AddListener(delegate
            {
                toolBarInput.Clicked(label);
            });

            // The same receiver and label also go to the button's ButtonEventHandler, so whatever
            // that component reports refers to the same name as the click listener.
            button.GetComponent<ButtonEventHandler>().Initialize(toolBarInput, label);
        }
    }

    /// <summary>
    /// Destroying every tracked button object and then clearing the dictionary lets AddButtons add
    /// the same names again right away. Unity defers Destroy to the end of the frame, but the keys
    /// are already gone.
    /// </summary>
    private void RemoveButtons()
    {
        // The loop only touches the buttons stored in this dictionary. Other children of the
        // toolbar transform are left as they are.
        foreach (KeyValuePair<string, Button> item in this.buttons)
        {
            Destroy(item.Value.gameObject);
        }
        this.buttons.Clear();
    }

    /// <summary>
    /// Places the tooltip at the named button's top-right corner and shows the given text.
    /// GetWorldCorners fills the four corners in the order bottom-left, top-left, top-right,
    /// bottom-right, so v[2] is the top-right one. For a name with no button on the toolbar,
    /// nothing changes, including a tooltip already visible.
    /// </summary>
    public void ShowToolBarTooltip(string text, string item)
    {
        if (buttons.ContainsKey(item))
        {
            Vector3[] v = new Vector3[4];
            buttons[item].GetComponent<RectTransform>().GetWorldCorners(v);
            // This sets the tooltip's pivot point to the corner. Where its body ends up therefore
            // depends on the pivot set on that RectTransform.
            tooltip.GetComponent<RectTransform>().position = v[2];
            tooltip.enabled = true;
            tooltipText.text = text;
        }
    }
    
    /// <summary>
    /// Greys out the named button by clearing interactable, which also stops its onClick from
    /// firing. Names not on the current toolbar are ignored. Because AddButtons always creates new
    /// buttons, a disabled state does not carry over to the next menu.
    /// </summary>
    public void DisableButton(string item)
    {
        if (buttons.ContainsKey(item))
        {
            buttons[item].interactable = false;
        }
    }
    
    /// <summary>
    /// Reverses DisableButton for a button on the current toolbar. Unknown names are ignored, so
    /// calling this before the matching Enable menu has built its buttons has no effect.
    /// </summary>
    public void EnableButton(string item)
    {
        if (buttons.ContainsKey(item))
        {
            buttons[item].interactable = true;
        }
    }
    
    /// <summary>
    /// This override has an empty body, so log text sent to this view is dropped.
    /// </summary>
    public override void Log(string output)
    {
    }
    
    /// <summary>
    /// This overload also has an empty body, so the output is dropped whatever the logType.
    /// </summary>
    public override void Log(string output, int logType)
    {
    }
}
