using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays the part of the Unity editor and player: builds the scene the editor would hold (the canvas
/// with its views and inputs, the prefabs they instantiate, and the Game prefab), runs frames, and
/// works the screen as a user would: clicking and pointing at buttons, pressing keys, typing into the
/// console field, and reading what the screen shows.
/// </summary>
public class Scene {
	public Game game;

	private GameObject canvas;
	private HashSet<Text> printedLogLines = new HashSet<Text>();

	public Scene(string dataPath) {
		Application.dataPath = dataPath;
		new GameObject("EventSystem", typeof(EventSystem));

		canvas = new GameObject("Canvas");
		GameObject tooltip = Child(canvas, "Tooltip", typeof(Image));
		tooltip.GetComponent<Image>().enabled = false;
		Child(tooltip, "Text", typeof(Text));
		GameObject layout = Child(canvas, "Layout");

		GameObject infoBar = Child(layout, "Panel InfoBar", typeof(Image), typeof(InfoBarView), typeof(InfoBarInput));
		InfoBarView infoBarView = infoBar.GetComponent<InfoBarView>();
		infoBarView.infoBarTextPrefab = TextPrefab("InfoBar Text");
		infoBarView.infoBarButtonPrefab = ButtonPrefab("InfoBar Button");
		infoBarView.uiSpacerPrefab = GameObject.CreatePrefab("Spacer");

		GameObject toolBar = Child(layout, "Panel ToolBar", typeof(ToolBarView), typeof(ToolBarInput));
		toolBar.GetComponent<ToolBarView>().toolBarButtonPrefab = ButtonPrefab("ToolBar Button");
		GameObject mapToolBar = Child(layout, "Panel MapToolBar", typeof(MapToolBarView), typeof(MapToolBarInput));
		mapToolBar.GetComponent<MapToolBarView>().buttonPrefab = ButtonPrefab("MapToolBar Button");
		mapToolBar.SetActive(false);
		Child(canvas, "Map View", typeof(MapView)).GetComponent<MapView>().mapCamera = new GameObject("Map Camera", typeof(Camera)).GetComponent<Camera>();

		GameObject console = Child(layout, "Panel Console", typeof(ConsoleView));
		console.GetComponent<ConsoleView>().logTextPrefab = TextPrefab("Log Text");
		Child(layout, "Console Input", typeof(InputField), typeof(ConsoleInputNew));

		InspectorHexView inspectorHexView = Child(layout, "Panel Inspector Hex", typeof(InspectorHexView), typeof(InspectorHexInput)).GetComponent<InspectorHexView>();
		inspectorHexView.textPrefab = TextPrefab("Inspector Text");
		inspectorHexView.buttonPrefab = ButtonPrefab("Inspector Button");
		InspectorCountersView inspectorCountersView = Child(layout, "Panel Inspector Counters", typeof(InspectorCountersView), typeof(InspectorCountersInput)).GetComponent<InspectorCountersView>();
		inspectorCountersView.textPrefab = inspectorHexView.textPrefab;
		inspectorCountersView.buttonPrefab = inspectorHexView.buttonPrefab;

		Menu("File Inspector", typeof(FileInspectorView), typeof(FileInspectorInput)).GetComponent<FileInspectorView>().fileButtonPrefab = ButtonPrefab("File Button");
		Menu("Create Match", typeof(CreateMatchView), typeof(CreateMatchInput)).GetComponent<CreateMatchView>().buttonPrefab = ButtonPrefab("Create Match Button");
		Menu("Panel Event", typeof(EventView)).GetComponent<EventView>().eventTextPrefab = TextPrefab("Event Text");
		CloseCombatInspectorView closeCombatInspectorView = Menu("Close Combat Inspector", typeof(CloseCombatInspectorView), typeof(CloseCombatInspectorInput)).GetComponent<CloseCombatInspectorView>();
		closeCombatInspectorView.textPrefab = inspectorHexView.textPrefab;
		closeCombatInspectorView.buttonPrefab = inspectorHexView.buttonPrefab;
		WebServiceMenu();
		LANSelect();

		// Net's Awake runs before Game's, which initializes it.
		GameObject gamePrefab = GameObject.CreatePrefab("Game", typeof(Net), typeof(GameInput), typeof(Game));
		gamePrefab.GetComponent<Net>().unityNetSyncPrefab = GameObject.CreatePrefab("UnityNetSync", typeof(NetworkView), typeof(UnityNetSync));
		gamePrefab.GetComponent<Game>().scenarioDescriptionDialogPrefab = DialogPrefab();
		GameObject photonNetSync = GameObject.CreatePrefab("PhotonNetSync", typeof(PhotonView), typeof(PhotonNetSync));
		gamePrefab.GetComponent<Net>().photonNetSyncPrefab = PhotonNetwork.PrefabCache[photonNetSync.name] = photonNetSync;
		game = UnityEngine.Object.Instantiate(gamePrefab).GetComponent<Game>();
		// the Photon server settings the Unity editor keeps, here from the settings file
		string[] photonServer = Game.CONFIG["photonserver"].Split(':');
		PhotonNetwork.PhotonServerSettings.ServerAddress = photonServer[0];
		PhotonNetwork.PhotonServerSettings.ServerPort = int.Parse(photonServer[1]);
		EngineLoop.RunFrame();
	}

	private static GameObject Child(GameObject parent, string name, params Type[] components) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		foreach (Type type in components) {
			go.AddComponent(type);
		}
		return go;
	}

	private GameObject Menu(string name, params Type[] components) {
		GameObject menu = Child(canvas, name, components);
		menu.SetActive(false);
		return menu;
	}

	/// <summary>
	/// The LAN dialog: the side chosen, Attacker and Defender choose, OK and Cancel close it.
	/// </summary>
	private void LANSelect() {
		GameObject dialog = Menu("LAN Select", typeof(LANSelectView), typeof(LANSelectInput));
		LANSelectInput input = dialog.GetComponent<LANSelectInput>();
		dialog.GetComponent<LANSelectView>().sideText = Child(dialog, "Side", typeof(Text)).GetComponent<Text>();
		DialogButton(dialog, input, "Attacker", input.SelectAttacker);
		DialogButton(dialog, input, "Defender", input.SelectDefender);
		DialogButton(dialog, input, "OK", delegate { input.Clicked("OK"); dialog.SetActive(false); });
		DialogButton(dialog, input, "Cancel", delegate { input.Clicked("Cancel"); dialog.SetActive(false); });
	}

	private static void DialogButton(GameObject dialog, InputInterface input, string label, UnityEngine.Events.UnityAction action) {
		GameObject button = Child(dialog, label, typeof(Image), typeof(Button), typeof(ButtonEventHandler));
		Child(button, "Text", typeof(Text)).GetComponent<Text>().text = label;
		button.GetComponent<Button>().onClick.AddListener(action);
		button.GetComponent<ButtonEventHandler>().Initialize(input, label);
	}

	/// <summary>
	/// The web service menu, left active for Game.Awake to find its fields by name (the main menu
	/// hides it): a panel per menu with its Title, fields and buttons, a List where the view adds
	/// lines. A button sends its label to WebServiceInput, the Cancel buttons with the trailing
	/// spaces that tell their menus apart.
	/// </summary>
	private void WebServiceMenu() {
		GameObject menu = Child(canvas, "Web Service", typeof(WebServiceView), typeof(WebServiceInput));
		WebServiceInput input = menu.GetComponent<WebServiceInput>();
		menu.GetComponent<WebServiceView>().buttonPrefab = ButtonPrefab("Web Service Button");
		menu.GetComponent<WebServiceView>().textPrefab = TextPrefab("Web Service Text");
		GameObject panel = Panel(menu, WebServiceView.MENU_LOGIN, false);
		AddField(panel, "Login Input User Name", "User name");
		AddField(panel, "Login Input Password", "Password");
		Buttons(panel, input, "Login", "Register New User", "Cancel ");
		panel = Panel(menu, WebServiceView.MENU_REGISTRATION, false);
		AddField(panel, "Registration Input User Name", "User name");
		AddField(panel, "Registration Input Password", "Password");
		AddField(panel, "Registration Input Email", "Email");
		Buttons(panel, input, "Register", "Cancel  ");
		Buttons(Panel(menu, WebServiceView.MENU_USER, false), input, "New Matches", "My Matches", "Create Match", "My Applications", "Logout", "Cancel ");
		panel = Panel(menu, WebServiceView.MENU_CREATE_MATCH, false);
		AddField(panel, "Create Match Input Scenario", string.Empty);
		Buttons(panel, input, "Select Scenario");
		MenuButton(panel, "Create Match Rated Yes", "Rated Yes", input, input.CreateMatchSelectRatedYes);
		MenuButton(panel, "Create Match Rated No", "Rated No", input, input.CreateMatchSelectRatedNo);
		MenuButton(panel, "Create Match Role Attacker", "Attacker", input, input.CreateMatchSelectAttacker);
		MenuButton(panel, "Create Match Role Defender", "Defender", input, input.CreateMatchSelectDefender);
		Buttons(panel, input, "Save Match", "Cancel   ");
		Buttons(Panel(menu, WebServiceView.MENU_MATCHES, true), input, "Cancel    ");
		Buttons(Panel(menu, WebServiceView.MENU_MATCH, true), input, "Delete Match", "Apply to Match", "List Applications", "Host Match (last Save)", "Host Match (last Autosave)", "Join Match", "Cancel     ");
		Buttons(Panel(menu, WebServiceView.MENU_APPLICATIONS, true), input, "Cancel      ");
		Buttons(Panel(menu, WebServiceView.MENU_APPLICATION, true), input, "Accept Application", "Deny Application", "Revoke Application", "Cancel      ");
	}

	private static GameObject Panel(GameObject menu, string name, bool list) {
		GameObject panel = Child(menu, name);
		Child(panel, "Title", typeof(Text));
		if (list) {
			Child(panel, "List");
		}
		return panel;
	}

	private static void AddField(GameObject panel, string name, string text) {
		Child(panel, name, typeof(InputField)).GetComponent<InputField>().text = text;
	}

	private static void Buttons(GameObject panel, WebServiceInput input, params string[] items) {
		foreach (string item in items) {
			MenuButton(panel, item, item.TrimEnd(), input, delegate { input.Clicked(item); });
		}
	}

	private static void MenuButton(GameObject panel, string name, string label, InputInterface input, UnityEngine.Events.UnityAction clicked) {
		GameObject button = Child(panel, name, typeof(Image), typeof(Button), typeof(ButtonEventHandler));
		Child(button, "Text", typeof(Text)).GetComponent<Text>().text = label;
		button.GetComponent<Button>().onClick.AddListener(clicked);
		button.GetComponent<ButtonEventHandler>().Initialize(input, name);
	}

	private static GameObject DialogPrefab() {
		GameObject prefab = GameObject.CreatePrefab("Scenario Description Dialog", typeof(Image), typeof(ScenarioDescriptionDialogView), typeof(ScenarioDescriptionDialogInput));
		Child(prefab, "Description", typeof(Text));
		Child(prefab, "Victory Conditions", typeof(Text));
		GameObject close = Child(prefab, "CLOSE", typeof(Image), typeof(Button), typeof(ButtonEventHandler));
		Child(close, "Text", typeof(Text)).GetComponent<Text>().text = "CLOSE";
		return prefab;
	}

	private static GameObject TextPrefab(string name) {
		return GameObject.CreatePrefab(name, typeof(Text));
	}

	private static GameObject ButtonPrefab(string name) {
		GameObject prefab = GameObject.CreatePrefab(name, typeof(Image), typeof(Button), typeof(ButtonEventHandler));
		Child(prefab, "Text", typeof(Text));
		return prefab;
	}

	public void Frames(int n) {
		for (int i = 0; i < n; i++) {
			EngineLoop.RunFrame();
		}
	}

	/// <summary>
	/// The first active button, in screen order, whose label is the given text; null when there is none.
	/// </summary>
	public Button FindButton(string label) {
		foreach (GameObject root in Roots()) {
			foreach (Button button in root.GetComponentsInChildren<Button>(false)) {
				if (Label(button) == label) {
					return button;
				}
			}
		}
		return null;
	}

	private static string Label(Button button) {
		Text text = button.GetComponentInChildren<Text>();
		return text != null ? text.text : button.name;
	}

	/// <summary>
	/// Clicks the button with that label and runs a frame; returns false when there is no such active
	/// button. A disabled button does nothing, as on screen.
	/// </summary>
	public bool Click(string label) {
		Button button = FindButton(label);
		if (button == null) {
			return false;
		}
		button.OnPointerClick(new PointerEventData(EventSystem.current));
		EngineLoop.RunFrame();
		return true;
	}

	/// <summary>
	/// Points at the button with that label, then leaves it after showing what hovering shows.
	/// </summary>
	public string Hover(string label) {
		Button button = FindButton(label);
		if (button == null) {
			return null;
		}
		ButtonEventHandler handler = button.GetComponent<ButtonEventHandler>();
		handler.OnPointerEnter(new PointerEventData(EventSystem.current));
		EngineLoop.RunFrame();
		string tooltip = Tooltip();
		handler.OnPointerExit(new PointerEventData(EventSystem.current));
		return tooltip;
	}

	/// <summary>
	/// The tooltip's text while it is shown, else null.
	/// </summary>
	public string Tooltip() {
		Transform tooltip = canvas.transform.Find("Tooltip");
		return tooltip.GetComponent<Image>().enabled ? tooltip.GetComponentInChildren<Text>().text : null;
	}

	/// <summary>
	/// Holds the key down for one frame, then runs the frame in which it is let go.
	/// </summary>
	public void Key(KeyCode key) {
		Input.PressKey(key);
		EngineLoop.RunFrame();
		EngineLoop.RunFrame();
	}

	/// <summary>
	/// Types a line into the console field and presses Enter.
	/// </summary>
	public void Type(string line) {
		InputField field = canvas.transform.Find("Layout/Console Input").GetComponent<InputField>();
		field.ActivateInputField();
		field.text = line;
		field.DeactivateInputField();
		EventSystem.current.SetSelectedGameObject(null);
		EngineLoop.RunFrame();
	}

	/// <summary>
	/// Types the text into the active input field of that name; false when there is none.
	/// </summary>
	public bool Field(string name, string text) {
		GameObject field = GameObject.Find(name);
		if (field == null || field.GetComponent<InputField>() == null) {
			return false;
		}
		field.GetComponent<InputField>().text = text;
		EngineLoop.RunFrame();
		return true;
	}

	/// <summary>
	/// Log lines that appeared since the last call, errors marked.
	/// </summary>
	public List<string> NewLogLines() {
		List<string> lines = new List<string>();
		foreach (Text text in canvas.transform.Find("Layout/Panel Console").GetComponentsInChildren<Text>(false)) {
			if (printedLogLines.Add(text)) {
				lines.Add((text.color == Color.red ? "log (error): " : text.color == Color.yellow ? "log (message): " : "log: ") + text.text);
			}
		}
		return lines;
	}

	/// <summary>
	/// What the screen shows, one line a panel: its texts, and its buttons in brackets ("(off)" when
	/// disabled). The log is left out, since it is printed as it comes.
	/// </summary>
	public string Show() {
		StringBuilder screen = new StringBuilder();
		foreach (GameObject root in Roots()) {
			foreach (Transform panel in Panels(root.transform)) {
				if (panel.GetComponent<EventView>() != null) {
					ShowEvents(panel, screen);
					continue;
				}
				List<string> items = new List<string>();
				Items(panel, items);
				if (items.Count > 0) {
					screen.AppendLine(panel.name + ": " + string.Join(" | ", items));
				}
			}
		}
		ShowMap(screen);
		return screen.ToString();
	}

	/// <summary>
	/// While a map is shown: where the camera is, and one line per hex with what is drawn on it
	/// (terrain, markers, counters, cursors), rotation (clockwise) and scale when not plain.
	/// </summary>
	private static void ShowMap(StringBuilder screen) {
		GameObject map = GameObject.Find("/Map");
		if (map == null) {
			return;
		}
		Camera camera = GameObject.Find("/Map Camera").GetComponent<Camera>();
		screen.AppendLine("Map Camera: " + Number(camera.transform.position.x) + " " + Number(camera.transform.position.y) + ", size " + Number(camera.orthographicSize));
		foreach (Transform hex in map.transform) {
			if (!hex.name.StartsWith("Hex ")) {
				continue;
			}
			List<string> items = new List<string>();
			foreach (SpriteRenderer sprite in hex.GetComponentsInChildren<SpriteRenderer>(false)) {
				Transform t = sprite.transform;
				float clockwise = (360 - t.localEulerAngles.z) % 360;
				items.Add(t.name + (clockwise != 0 ? " rotated " + Number(clockwise) + "°" : string.Empty) + (t.localScale.x != 1 ? " scale " + Number(t.localScale.x) : string.Empty));
			}
			screen.AppendLine(hex.name + ": " + string.Join(", ", items));
		}
	}

	/// <summary>
	/// One line an event on the event panel, the newest last: its lines, " | " between them, and
	/// "(red)" for an event waiting for an answer.
	/// </summary>
	private static void ShowEvents(Transform panel, StringBuilder screen) {
		foreach (Transform shown in panel) {
			List<string> lines = new List<string>();
			foreach (Transform line in shown) {
				List<string> values = new List<string>();
				foreach (Text text in line.GetComponentsInChildren<Text>(false)) {
					values.Add(text.text);
				}
				lines.Add(string.Join(" ", values));
			}
			screen.AppendLine("Event" + (shown.GetComponent<Image>().color == Color.red ? " (red)" : string.Empty) + ": " + string.Join(" | ", lines));
		}
	}

	private static string Number(float f) {
		return f.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture);
	}

	private static List<GameObject> Roots() {
		List<GameObject> roots = new List<GameObject>();
		foreach (string name in new string[] { "/Canvas" }) {
			GameObject root = GameObject.Find(name);
			if (root != null) {
				roots.Add(root);
			}
		}
		return roots;
	}

	private static IEnumerable<Transform> Panels(Transform root) {
		foreach (Transform child in root) {
			if (!child.gameObject.activeInHierarchy || child.name == "Panel Console") {
				continue;
			}
			if (child.name == "Layout") {
				foreach (Transform panel in Panels(child)) {
					yield return panel;
				}
			}
			else {
				yield return child;
			}
		}
	}

	private static void Items(Transform t, List<string> items) {
		if (!t.gameObject.activeInHierarchy) {
			return;
		}
		Button button = t.GetComponent<Button>();
		if (button != null) {
			items.Add("[" + Label(button) + "]" + (button.interactable ? string.Empty : " (off)"));
			return;
		}
		Image image = t.GetComponent<Image>();
		if (image != null && !image.enabled) {
			return;
		}
		Text text = t.GetComponent<Text>();
		if (text != null && text.text != string.Empty) {
			items.Add(text.text.Replace("\n", " "));
		}
		InputField field = t.GetComponent<InputField>();
		if (field != null) {
			items.Add("<" + field.text + ">");
		}
		foreach (Transform child in t) {
			Items(child, items);
		}
	}
}
