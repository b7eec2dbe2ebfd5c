/*
 * Builds the info bar as child objects of this view: text labels, then a spacer, then, in scenario
 * phases, buttons. The set shown depends on the current mode or scenario phase. Each Enable*
 * method first calls Clear, which destroys every tracked label and button and the spacer, and then
 * instantiates prefabs in that order, so the sibling order on the bar follows the call order.
 * Labels and buttons are kept in dictionaries keyed by their constant names, which SetLabel,
 * SwitchPlayer, DisableButton, EnableButton and ShowToolBarTooltip look up later. SetInfoBarInput
 * must run before any of these, because it creates both dictionaries and supplies the receiver of
 * button clicks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InfoBarView : AbstractView
{
    public GameObject infoBarTextPrefab;
    public GameObject infoBarButtonPrefab;
    public GameObject uiSpacerPrefab;

    /// <summary>
    /// Each button name has three roles: the button's caption, its key in buttons, and the string
    /// passed to infoBarInput.Clicked. Renaming one changes what the click handler receives.
    /// </summary>
    public const string BUTTON_SWITCH_PLAYER = "Switch Player";
    public const string BUTTON_END_PHASE = "End Phase";
    public const string BUTTON_EXIT_PLAY = "Exit Play";

    /// <summary>
    /// Never passed to SetLabel, so the version label keeps this key text as its caption. AddLabels
    /// writes the key as the caption first.
    /// </summary>
    public const string TEXT_VERSION = "WW2T\nv0.1.58a";
    public const string TEXT_MODE = "Mode";
    public const string TEXT_MATCH = "Match";
    public const string TEXT_SCENARIO = "Scenario";
    public const string TEXT_TURN = "Turn";
    public const string TEXT_PHASE = "Phase";
    public const string TEXT_ATTACKER = "Attacker";
    public const string TEXT_DEFENDER = "Defender";
    public const string TEXT_VICTORY = "Attacker wins";
    public const string TEXT_PLAYER = "Player";

    /// <summary>
    /// Receives every button click, both through the onClick listener and through each button's
    /// ButtonEventHandler. It is set in SetInfoBarInput.
    /// </summary>
    private InfoBarInput infoBarInput;

    private Image tooltip;
    private Text tooltipText;
    private Image backgroundImage;

    /// <summary>
    /// All three background tints share an alpha of 0.4, so the panel behind the bar stays partly
    /// visible. ShowActivePlayerColor picks among them.
    /// </summary>
    private static Color COLOR_ACTIVE_PLAYER = new Color(Color.green.r, Color.green.g, Color.green.b, 0.4f);
    private static Color COLOR_INACTIVE_PLAYER = new Color(Color.red.r, Color.red.g, Color.red.b, 0.4f);
    private static Color COLOR_NON_SCENARIO = new Color(Color.white.r, Color.white.g, Color.white.b, 0.4f);

    /// <summary>
    /// Keyed by the TEXT_* constants. A key is present only if the last AddLabels call included it,
    /// so the indexer throws for any other key.
    /// </summary>
    private Dictionary<string, Text> labels;
    /// <summary>
    /// Keyed by the BUTTON_* constants. It is empty in the non-scenario menus, so DisableButton,
    /// EnableButton and ShowToolBarTooltip do nothing there.
    /// </summary>
    private Dictionary<string, Button> buttons;
    /// <summary>
    /// Holds only the most recent spacer. Clear destroys it before the next one is made.
    /// </summary>
    private GameObject spacer;

    /// <summary>
    /// The array order is the order in which the labels are parented, and so the order they take on
    /// the bar.
    /// </summary>
    private static string[] ITEMS_MAIN = {
        TEXT_VERSION,
        TEXT_MODE,
        TEXT_SCENARIO,
        TEXT_PHASE
    };

    private static string[] ITEMS_SCENARIO = {
        TEXT_VERSION,
        TEXT_MODE,
        TEXT_MATCH,
        TEXT_SCENARIO,
        TEXT_TURN,
        TEXT_PHASE,
        TEXT_ATTACKER,
        TEXT_DEFENDER,
        TEXT_VICTORY,
        TEXT_PLAYER
    };

    /// <summary>
    /// There is one array per phase and side. Each EnableScenario*Menu picks between its pair by
    /// whether actor equals scenario.attacker. All of them currently list the same three names in
    /// the same order.
    /// </summary>
    private static string[] BUTTONS_PHASE_SETUP_ATTACKER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_SETUP_DEFENDER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_RALLY_ATTACKER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_RALLY_DEFENDER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_PREP_FIRE_ATTACKER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_PREP_FIRE_DEFENDER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_MOVEMENT_ATTACKER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_MOVEMENT_DEFENDER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_DEFENSIVE_FIRE_ATTACKER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_DEFENSIVE_FIRE_DEFENDER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_ADVANCING_FIRE_ATTACKER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_ADVANCING_FIRE_DEFENDER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_ROUT_ATTACKER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_ROUT_DEFENDER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_ADVANCE_ATTACKER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_ADVANCE_DEFENDER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_CLOSE_COMBAT_ATTACKER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    private static string[] BUTTONS_PHASE_CLOSE_COMBAT_DEFENDER = {
        BUTTON_EXIT_PLAY,
        BUTTON_SWITCH_PLAYER,
        BUTTON_END_PHASE
    };

    /// <summary>
    /// GameObject.Find with a path only locates active objects. If the tooltip or the panel is
    /// missing or inactive when Awake runs, GetComponent is called on null and throws.
    /// </summary>
    void Awake()
    {
        tooltip = GameObject.Find("Canvas/Tooltip").GetComponent<Image>();
        // The tooltip's caption is the first Text found on the tooltip object or its children.
        tooltipText = tooltip.gameObject.GetComponentInChildren<Text>();
        backgroundImage = GameObject.Find("Canvas/Layout/Panel InfoBar").GetComponent<Image>();
    }

    /// <summary>
    /// This must be called before any Enable* method or Clear, because both dictionaries start out
    /// null until this assignment.
    /// </summary>
    public void SetInfoBarInput(InfoBarInput iI)
    {
        infoBarInput = iI;

        this.labels = new Dictionary<string, Text>();
        this.buttons = new Dictionary<string, Button>();
    }

    public void EnableMainMenu()
    {
        // Clear runs before AddLabels. Dictionary.Add throws on a key that is already present, so
        // leftover labels from the previous menu would make AddLabels fail.
        this.Clear();
        // Only the main menu calls SetActive(false) on these three objects; the other non-scenario
        // menus leave them as they are.
        vM.fileInspector.SetActive(false);
        vM.webService.SetActive(false);
        vM.createMatch.SetActive(false);

        this.AddLabels(ITEMS_MAIN);

        SetLabel(TEXT_MODE, "Mode\nMenu", Color.white);
        // Scenario and Phase are blanked rather than left out, so the four main-menu slots stay in
        // place with only Mode showing text.
        SetLabel(TEXT_SCENARIO, string.Empty, Color.white);
        SetLabel(TEXT_PHASE, string.Empty, Color.white);

        this.AddSpacer();
    }

    public void EnableScenarioPlayerMenu()
    {
        this.Clear();
        this.AddLabels(ITEMS_MAIN);

        SetLabel(TEXT_MODE, "Mode\nScenario Player", Color.white);
        SetLabel(TEXT_SCENARIO, string.Empty, Color.white);
        SetLabel(TEXT_PHASE, string.Empty, Color.white);

        this.AddSpacer();
    }

    public void EnableScenarioEditorMenu()
    {
        this.Clear();
        this.AddLabels(ITEMS_MAIN);

        SetLabel(TEXT_MODE, "Mode\nScenario Editor", Color.white);
        SetLabel(TEXT_SCENARIO, string.Empty, Color.white);
        SetLabel(TEXT_PHASE, string.Empty, Color.white);

        this.AddSpacer();
    }

    public void EnableMapEditorMenu()
    {
        this.Clear();
        this.AddLabels(ITEMS_MAIN);

        SetLabel(TEXT_MODE, "Mode\nMap Editor", Color.white);
        SetLabel(TEXT_SCENARIO, string.Empty, Color.white);
        SetLabel(TEXT_PHASE, string.Empty, Color.white);

        this.AddSpacer();
    }

    /// <summary>
    /// Rebuilds the full scenario bar from ITEMS_SCENARIO; every key passed to SetLabel below must be
    /// in that array or the indexer throws.
    /// </summary>
    void SetScenarioLabels()
    {
        this.Clear();
        this.AddLabels(ITEMS_SCENARIO);

        SetLabel(TEXT_MODE, "Mode\nScenario", Color.white);
        // The remaining labels are read from the scenario each time the bar is rebuilt, so any
        // change to turn, phase or sides shows only after the next EnableScenario*Menu call.
        SetLabel(TEXT_MATCH, "Match\n" + vM.game.ww2t.match.name, Color.white);
        SetLabel(TEXT_SCENARIO, "Scenario\n" + vM.game.ww2t.scenario.name, Color.white);
        // scenario.turn is shown plus one. For example, turn 2 with maxTurns 6 reads "Turn\n3 of
        // 6".
        SetLabel(TEXT_TURN, "Turn\n" + (vM.game.ww2t.scenario.turn + 1) + " of " + vM.game.ww2t.scenario.maxTurns, Color.white);
        SetLabel(TEXT_PHASE, "Phase\n" + vM.game.ww2t.scenario.phaseName, Color.white);
        // The SAN value follows which side string the attacker holds, not the attacker role. If
        // scenario.attacker equals Scenario.SCENARIO_ATTACKER, sanAttacker is shown; otherwise
        // sanDefender is shown.
        SetLabel(TEXT_ATTACKER, "Attacker\n" + vM.game.ww2t.scenario.GetNationalityBySide(vM.game.ww2t.scenario.attacker) + " {SAN " + (vM.game.ww2t.scenario.attacker == Scenario.SCENARIO_ATTACKER ? vM.game.ww2t.scenario.sanAttacker : vM.game.ww2t.scenario.sanDefender) + "}", Color.white);
        // This mirrors the attacker line. A defender whose side string equals
        // Scenario.SCENARIO_DEFENDER shows sanDefender; any other value shows sanAttacker.
        SetLabel(TEXT_DEFENDER, "Defender\n" + vM.game.ww2t.scenario.GetNationalityBySide(vM.game.ww2t.scenario.defender) + " {SAN " + (vM.game.ww2t.scenario.defender == Scenario.SCENARIO_DEFENDER ? vM.game.ww2t.scenario.sanDefender : vM.game.ww2t.scenario.sanAttacker) + "}", Color.white);
        // The victory condition is tested on every rebuild, and the label reports only Yes or No.
        bool conditionMet = vM.game.ww2t.scenario.victoryCondition.Test(vM.game.ww2t);
        SetLabel(TEXT_VICTORY, "Attacker wins\n" + (conditionMet ? "Yes" : "No"), Color.white);
        SetLabel(TEXT_PLAYER, "Player\n" + vM.game.ww2t.scenario.GetNationalityBySide(vM.game.ww2t.guiActor), Color.white);
    }

    public void EnableScenarioSetupMenu(string actor)
    {
        SetScenarioLabels();
        // The spacer is added after the labels and before the buttons, so it separates the two
        // groups on the bar.
        this.AddSpacer();

        // Any actor other than scenario.attacker takes the defender branch, including a value that
        // matches neither side.
        if(actor == vM.game.ww2t.scenario.attacker)
        {
            this.AddButtons(BUTTONS_PHASE_SETUP_ATTACKER);
            // Each button is named to vM.Display with "DisableButton" right after it is created.
            // The names match the keys in buttons that DisableButton and EnableButton look up.
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
        else
        {
            this.AddButtons(BUTTONS_PHASE_SETUP_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
    }

    public void EnableScenarioRallyMenu(string actor)
    {
        SetScenarioLabels();
        this.AddSpacer();

        if (actor == vM.game.ww2t.scenario.attacker)
        {
            this.AddButtons(BUTTONS_PHASE_RALLY_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
        else
        {
            this.AddButtons(BUTTONS_PHASE_RALLY_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
    }

    public void EnableScenarioPrepFireMenu(string actor)
    {
        SetScenarioLabels();
        this.AddSpacer();

        if (actor == vM.game.ww2t.scenario.attacker)
        {
            this.AddButtons(BUTTONS_PHASE_PREP_FIRE_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
        else
        {
            this.AddButtons(BUTTONS_PHASE_PREP_FIRE_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
    }

    public void EnableScenarioMovementMenu(string actor)
    {
        SetScenarioLabels();
        this.AddSpacer();

        if (actor == vM.game.ww2t.scenario.attacker)
        {
            this.AddButtons(BUTTONS_PHASE_MOVEMENT_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
        else
        {
            this.AddButtons(BUTTONS_PHASE_MOVEMENT_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
    }

    public void EnableScenarioDefensiveFireMenu(string actor)
    {
        SetScenarioLabels();
        this.AddSpacer();

        if (actor == vM.game.ww2t.scenario.attacker)
        {
            this.AddButtons(BUTTONS_PHASE_DEFENSIVE_FIRE_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
        else
        {
            this.AddButtons(BUTTONS_PHASE_DEFENSIVE_FIRE_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
    }

    public void EnableScenarioAdvancingFireMenu(string actor)
    {
        SetScenarioLabels();
        this.AddSpacer();

        if (actor == vM.game.ww2t.scenario.attacker)
        {
            this.AddButtons(BUTTONS_PHASE_ADVANCING_FIRE_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
        else
        {
            this.AddButtons(BUTTONS_PHASE_ADVANCING_FIRE_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
    }

    public void EnableScenarioRoutMenu(string actor)
    {
        SetScenarioLabels();
        this.AddSpacer();

        if (actor == vM.game.ww2t.scenario.attacker)
        {
            this.AddButtons(BUTTONS_PHASE_ROUT_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
        else
        {
            this.AddButtons(BUTTONS_PHASE_ROUT_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
    }

    public void EnableScenarioAdvanceMenu(string actor)
    {
        SetScenarioLabels();
        this.AddSpacer();

        if (actor == vM.game.ww2t.scenario.attacker)
        {
            this.AddButtons(BUTTONS_PHASE_ADVANCE_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
        else
        {
            this.AddButtons(BUTTONS_PHASE_ADVANCE_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
    }

    public void EnableScenarioCloseCombatMenu(string actor)
    {
        SetScenarioLabels();
        this.AddSpacer();

        if (actor == vM.game.ww2t.scenario.attacker)
        {
            this.AddButtons(BUTTONS_PHASE_CLOSE_COMBAT_ATTACKER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
        else
        {
            this.AddButtons(BUTTONS_PHASE_CLOSE_COMBAT_DEFENDER);
            vM.Display("DisableButton", BUTTON_SWITCH_PLAYER);
            vM.Display("DisableButton", BUTTON_END_PHASE);
            vM.Display("DisableButton", BUTTON_EXIT_PLAY);
        }
    }

    /// <summary>
    /// Only the Player caption is rewritten, so the rest of the bar and its buttons are kept. The
    /// Player label exists only after SetScenarioLabels; in a main menu the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public void SwitchPlayer()
    {
        labels[TEXT_PLAYER].text = "Player\n" + vM.game.ww2t.scenario.GetNationalityBySide(vM.game.ww2t.guiActor);
    }

    private void AddSpacer()
    {
        this.spacer = Instantiate(uiSpacerPrefab);
        // Passing false for worldPositionStays keeps the prefab's local position, rotation and
        // scale under the new parent, rather than converting its world placement.
        this.spacer.transform.SetParent(this.transform, false);
    }

    private void AddLabels(string[] items)
    {
        foreach (string item in items)
        {
            GameObject go = Instantiate(infoBarTextPrefab);
            Text text = go.GetComponent<Text>();
            // The lookup key is the constant, and the same constant is also written as the initial
            // caption below. SetLabel overwrites that caption for every key except the version.
            this.labels.Add(item, text);
            go.transform.SetParent(this.transform, false);
            go.GetComponent<Text>().text = item;
        }
    }

    private void Clear()
    {
        // Unity's Destroy takes effect at the end of the frame, so old objects can remain briefly
        // beside the new ones. The dictionaries are cleared at once, though, so the next Add calls
        // succeed.
        foreach(KeyValuePair<string, Text> kvp in this.labels)
        {
            Destroy(kvp.Value.gameObject);
        }
        this.labels.Clear();

        foreach(KeyValuePair<string, Button> kvp in this.buttons)
        {
            Destroy(kvp.Value.gameObject);
        }
        this.buttons.Clear();

        Destroy(this.spacer);
    }

    void SetLabel(string item, string text, Color color)
    {
        // This throws KeyNotFoundException for a key that the last AddLabels call did not include.
        this.labels[item].text = text;
        this.labels[item].color = color;
    }

    private void AddButtons(string[] items)
    {
        foreach (string item in items)
        {
            // The prefab must carry a Button and a ButtonEventHandler, and a Text on itself or a
            // child; otherwise a GetComponent call returns null and the next line that uses it
            // throws.
            GameObject go = Instantiate(infoBarButtonPrefab);
            Button button = go.GetComponent<Button>();
            this.buttons.Add(item, button);
            go.transform.SetParent(this.transform, false);
            go.GetComponentInChildren<Text>().text = item;
            // The lambda below captures label, so each button reports its own name to
            // infoBarInput.Clicked.
            string label = item;
            button.onClick.AddListener(() => { infoBarInput.Clicked(label); });
            // The handler is given the same input object and name as the click listener, so both
            // routes refer to the same button name.
            go.GetComponent<ButtonEventHandler>().Initialize(infoBarInput, label);
        }
    }

    public void DisableButton(string item)
    {
        // Unknown names are ignored. Callers can therefore disable a button that the current menu
        // never created without a failure.
        if(this.buttons.ContainsKey(item))
        {
            this.buttons[item].interactable = false;
        }
    }

    public void EnableButton(string item)
    {
        if (this.buttons.ContainsKey(item))
        {
            this.buttons[item].interactable = true;
        }
    }

    public void ShowToolBarTooltip(string text, string item)
    {
        // If the name is not a current button, the tooltip keeps its previous position, visibility
        // and text.
        if (this.buttons.ContainsKey(item))
        {
            // GetWorldCorners fills the four corners in the order bottom-left, top-left,
            // top-right, bottom-right. Index 2 is therefore the button's top-right corner, and the
            // tooltip's pivot is placed there.
            Vector3[] v = new Vector3[4];

            this.buttons[item].GetComponent<RectTransform>().GetWorldCorners(v);

            this.tooltip.GetComponent<RectTransform>().position = v[2];

            this.tooltip.enabled = true;
            this.tooltipText.text = text;
        }
    }

    public void HideTooltip()
    {
        this.tooltip.enabled = false;
        this.tooltipText.text = string.Empty;
    }

    /// <summary>
    /// This overload hides the tooltip after waitTime seconds. It runs only when started with
    /// StartCoroutine.
    /// </summary>
    IEnumerator HideTooltip(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        this.tooltip.enabled = false;
        this.tooltipText.text = string.Empty;
    }

    public void ShowActivePlayerColor()
    {
        // Outside scenario mode the bar is always tinted white, whatever the actor state.
        if(vM.game.ww2t.ww2tmode == WW2TMode.Scenario)
        {
            bool ended = false;

            // Ended is set only when the GUI actor is the attacker or the defender and that side
            // has already ended the phase. An actor matching neither side never counts as ended.
            if(vM.game.ww2t.guiActor == vM.game.ww2t.scenario.attacker && vM.game.ww2t.scenario.attackerHasEndedPhase)
            {
                ended = true;
            }
            else if(vM.game.ww2t.guiActor == vM.game.ww2t.scenario.defender && vM.game.ww2t.scenario.defenderHasEndedPhase)
            {
                ended = true;
            }

            if(!ended)
            {
                // The bar turns green when the scenario's acting side is the GUI actor, or is
                // ACTOR_BOTH. For example, with ACTOR_BOTH acting and a GUI actor that has not
                // ended the phase, the bar is green; once that side ends the phase, it turns red.
                if(vM.game.ww2t.scenario.actor == vM.game.ww2t.guiActor || vM.game.ww2t.scenario.actor == WW2T.ACTOR_BOTH)
                {
                    this.backgroundImage.color = COLOR_ACTIVE_PLAYER;
                }
                else
                {
                    this.backgroundImage.color = COLOR_INACTIVE_PLAYER;
                }
            }
            else
            {
                this.backgroundImage.color = COLOR_INACTIVE_PLAYER;
            }
        }
        else
        {
            this.backgroundImage.color = COLOR_NON_SCENARIO;
        }
    }

    public override void Log(string output)
    {

    }

    public override void Log(string output, int logType)
    {

    }
}
