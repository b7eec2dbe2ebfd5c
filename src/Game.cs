using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// What Unity starts: instantiated from the Game prefab as "Game(Clone)", it reads the settings,
/// makes WW2T, the view manager and the inputs, and joins them to the views of the canvas.
/// </summary>
public class Game : MonoBehaviour {
	public static int LOG_TYPE_INFO = 0;
	public static int LOG_TYPE_ERROR = 1;
	public static int LOG_TYPE_MESSAGE = 2;

	/// <summary>
	/// Layers of the map's objects, hit-tested by MapInput.
	/// </summary>
	public static int LAYER_MASK_MAP_TERRAIN = 8;
	public static int LAYER_MASK_PLAYER_COUNTER = 9;
	public static int LAYER_MASK_MAP_COLLIDER = 10;

	public static string SETTINGS_FILE = "settings.cfg";
	public static string CONFIG_DIR_MAPS = "maps";
	public static string CONFIG_DIR_SCENARIOS = "scenarios";
	public static string CONFIG_DIR_MATCHES = "matches";
	public static string CONFIG_DIR_AUTOSAVE = "autosave";
	/// <summary>
	/// The address the LAN host broadcasts its own to (UDPBroadcast).
	/// </summary>
	public static string CONFIG_LAN_BROADCAST = "lanBroadcast";
	/// <summary>
	/// The settings file's values, folders as full paths.
	/// </summary>
	public static Dictionary<string, string> CONFIG;

	public ViewManager vM;
	public WW2T ww2t;
	public Net net;
	public InputManager iM;
	/// <summary>
	/// The dialog ViewManager.CreateScenarioDescriptionDialog instantiates.
	/// </summary>
	public GameObject scenarioDescriptionDialogPrefab;

	void Awake() {
		LoadConfig();
		vM = new ViewManager(this);
		ww2t = new WW2T(this);
		net = GetComponent<Net>();
		net.Initialize(this);
		iM = new InputManager(this, GetComponent<GameInput>(), ww2t);

		Transform canvas = GameObject.Find("/Canvas").transform;
		vM.fileInspector = canvas.Find("File Inspector").gameObject;
		vM.createMatch = canvas.Find("Create Match").gameObject;
		vM.closeCombatInspector = canvas.Find("Close Combat Inspector").gameObject;
		vM.webService = canvas.Find("Web Service").gameObject;
		foreach (AbstractView view in canvas.GetComponentsInChildren<AbstractView>(true)) {
			vM.AddView(view);
		}
		foreach (InputInterface input in canvas.GetComponentsInChildren<InputInterface>(true)) {
			iM.AddInput(input);
		}
		iM.consoleInput = canvas.GetComponentInChildren<ConsoleInputNew>(true);

		ToolBarView toolBarView = canvas.GetComponentInChildren<ToolBarView>(true);
		toolBarView.SetToolBarInput(toolBarView.GetComponent<ToolBarInput>());
		toolBarView.GetComponent<ToolBarInput>().SetToolBarView(toolBarView);
		InfoBarView infoBarView = canvas.GetComponentInChildren<InfoBarView>(true);
		infoBarView.SetInfoBarInput(infoBarView.GetComponent<InfoBarInput>());
		infoBarView.GetComponent<InfoBarInput>().SetInfoBarView(infoBarView);
		MapToolBarView mapToolBarView = canvas.GetComponentInChildren<MapToolBarView>(true);
		mapToolBarView.GetComponent<MapToolBarInput>().SetMapToolBarView(mapToolBarView);
		InspectorHexView inspectorHexView = canvas.GetComponentInChildren<InspectorHexView>(true);
		inspectorHexView.GetComponent<InspectorHexInput>().SetInspectorView(inspectorHexView);
		InspectorCountersView inspectorCountersView = canvas.GetComponentInChildren<InspectorCountersView>(true);
		inspectorCountersView.GetComponent<InspectorCountersInput>().SetInspectorView(inspectorCountersView);
		// the web service menu is still active here (the main menu hides it), so its fields are found
		WebServiceView webServiceView = canvas.GetComponentInChildren<WebServiceView>(true);
		webServiceView.GetComponent<WebServiceInput>().SetWebServiceView(webServiceView);
		webServiceView.GetComponent<WebServiceInput>().SetInputFields();
		LANSelectView lanSelectView = canvas.GetComponentInChildren<LANSelectView>(true);
		lanSelectView.GetComponent<LANSelectInput>().SetLANSelectView(lanSelectView);
	}

	void Start() {
		ww2t.OpenMainMenu();
	}

	/// <summary>
	/// Shows the next queued event once no blocking event is waiting for an answer; an event that
	/// now blocks gets its buttons tested for the player at the screen.
	/// </summary>
	void Update() {
		if (ww2t.ww2tmode == WW2TMode.Scenario && ww2t.scenarioPlayer.GetBlockingEvent() == null) {
			ww2t.scenarioPlayer.CheckEventQueue();
			if (ww2t.scenarioPlayer.GetBlockingEvent() != null) {
				ww2t.scenarioPlayer.GetCurrentPhase().Test_UI(ww2t.guiActor);
			}
		}
	}

	public MapInput CreateMapInput() {
		return new GameObject("MapInput").AddComponent<MapInput>();
	}

	/// <summary>
	/// Reads "key = value" lines of the settings file in the data folder; folders are taken as
	/// relative to that folder.
	/// </summary>
	public static void LoadConfig() {
		CONFIG = new Dictionary<string, string>();
		foreach (string line in File.ReadAllLines(Path.Combine(Application.dataPath, SETTINGS_FILE))) {
			int separator = line.IndexOf('=');
			if (line.TrimStart().StartsWith("#") || separator < 0) {
				continue;
			}
			CONFIG[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
		}
		foreach (string dir in new string[] { CONFIG_DIR_MAPS, CONFIG_DIR_SCENARIOS, CONFIG_DIR_MATCHES, CONFIG_DIR_AUTOSAVE }) {
			CONFIG[dir] = Path.Combine(Application.dataPath, CONFIG[dir]);
		}
	}

	/// <summary>
	/// Marks an exception that is expected and answered with a null value.
	/// </summary>
	public static void DefNull(Exception e) {
	}

	public static int GetRandomSeed() {
		return Environment.TickCount;
	}

	public static byte[] SerializeObjectGetBytes(object o, XmlSerializer serializer) {
		using (MemoryStream stream = new MemoryStream()) {
			using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false))) {
				serializer.Serialize(writer, o);
			}
			return stream.ToArray();
		}
	}

	public static string SerializeObject(byte[] bytes) {
		return new UTF8Encoding(false).GetString(bytes);
	}

	public static object DeserializeObject(byte[] bytes, XmlSerializer serializer) {
		using (MemoryStream stream = new MemoryStream(bytes)) {
			return serializer.Deserialize(stream);
		}
	}

	public static byte[] StringToUTF8ByteArray(string s) {
		return new UTF8Encoding(false).GetBytes(s);
	}

	public static string GetMD5(byte[] bytes) {
		return Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
	}
}
