using System.Collections.Generic;

/// <summary>
/// What each side has selected on the map and in the inspectors: hexes, hex sides, hex vertices,
/// locations, player counters and a setup area. The scenario defender has one selection; every
/// other actor (scenario attacker, engine, both) works in the other. Its priority puts its
/// Command_Select handlers before those of the editors and phases, which read the new selection.
/// </summary>
public class Selection : AbstractFact {
	private Dictionary<string, List<Hex>> hexes;
	private Dictionary<string, List<HexSide>> hexSides;
	private Dictionary<string, List<HexVertex>> hexVertices;
	private Dictionary<string, List<Location>> locations;
	private Dictionary<string, List<PlayerCounter>> playerCounters;
	private Dictionary<string, SetupArea> setupAreas;

	public Selection() {
		priority = 300;
	}

	/// <summary>
	/// Starts both selections empty; a scenario calls it again when it is loaded.
	/// </summary>
	public override void IsInitialized() {
		base.IsInitialized();
		hexes = new Dictionary<string, List<Hex>>();
		hexSides = new Dictionary<string, List<HexSide>>();
		hexVertices = new Dictionary<string, List<HexVertex>>();
		locations = new Dictionary<string, List<Location>>();
		playerCounters = new Dictionary<string, List<PlayerCounter>>();
		setupAreas = new Dictionary<string, SetupArea>();
		foreach (string side in Scenario.SCENARIO_SIDES) {
			hexes.Add(side, new List<Hex>());
			hexSides.Add(side, new List<HexSide>());
			hexVertices.Add(side, new List<HexVertex>());
			locations.Add(side, new List<Location>());
			playerCounters.Add(side, new List<PlayerCounter>());
			setupAreas.Add(side, null);
		}
	}

	/// <summary>
	/// The selection the actor works in.
	/// </summary>
	private static string Side(string actor) {
		return actor == Scenario.SCENARIO_DEFENDER ? Scenario.SCENARIO_DEFENDER : Scenario.SCENARIO_ATTACKER;
	}

	// COMMANDS

	/// <summary>
	/// Selects the hex and its location instead of what was selected, or deselects the hexes and
	/// locations when the hex was selected already.
	/// </summary>
	public void Command_SelectHex(string actor, string x_, string y_) {
		string side = Side(actor);
		Hex hex = ww2t.map.GetHex(int.Parse(x_), int.Parse(y_));
		bool wasSelected = hexes[side].Contains(hex);
		DeselectAllLocations(actor);
		if (!wasSelected) {
			AddHex(side, hex);
		}
	}

	/// <summary>
	/// Adds the hex and its location to the selection, or takes them out if they were in it.
	/// </summary>
	public void Command_SelectHexAdd(string actor, string x_, string y_) {
		string side = Side(actor);
		Hex hex = ww2t.map.GetHex(int.Parse(x_), int.Parse(y_));
		if (hexes[side].Contains(hex)) {
			hexes[side].Remove(hex);
			locations[side].RemoveAll(l => l.hex == hex);
		}
		else {
			AddHex(side, hex);
		}
	}

	/// <summary>
	/// Selects the hex side instead of the selected ones, or deselects them when it was selected
	/// already. The direction is the int value of the side's Direction.
	/// </summary>
	public void Command_SelectHexSide(string actor, string x_, string y_, string direction_) {
		string side = Side(actor);
		HexSide hexSide = ww2t.map.GetHex(int.Parse(x_), int.Parse(y_)).GetHexSideByDirection((Direction)int.Parse(direction_));
		bool wasSelected = hexSides[side].Contains(hexSide);
		hexSides[side].Clear();
		if (!wasSelected) {
			hexSides[side].Add(hexSide);
		}
	}

	public void Command_SelectHexSideAdd(string actor, string x_, string y_, string direction_) {
		string side = Side(actor);
		HexSide hexSide = ww2t.map.GetHex(int.Parse(x_), int.Parse(y_)).GetHexSideByDirection((Direction)int.Parse(direction_));
		if (!hexSides[side].Remove(hexSide)) {
			hexSides[side].Add(hexSide);
		}
	}

	/// <summary>
	/// Selects the vertex of the hex in the direction (the int value of the vertex's direction).
	/// </summary>
	public void Command_SelectHexVertex(string actor, string x_, string y_, string direction_) {
		string side = Side(actor);
		HexVertex hexVertex = ww2t.map.GetHex(int.Parse(x_), int.Parse(y_)).hexVertices[int.Parse(direction_)];
		bool wasSelected = hexVertices[side].Contains(hexVertex);
		hexVertices[side].Clear();
		if (!wasSelected) {
			hexVertices[side].Add(hexVertex);
		}
	}

	public void Command_SelectHexVertexAdd(string actor, string x_, string y_, string direction_) {
		string side = Side(actor);
		HexVertex hexVertex = ww2t.map.GetHex(int.Parse(x_), int.Parse(y_)).hexVertices[int.Parse(direction_)];
		if (!hexVertices[side].Remove(hexVertex)) {
			hexVertices[side].Add(hexVertex);
		}
	}

	/// <summary>
	/// Selects the location (and its hex) instead of the selected ones.
	/// </summary>
	public void Command_SelectLocation(string actor, string id_) {
		string side = Side(actor);
		Location location_ = ww2t.map.GetLocationByID(int.Parse(id_));
		DeselectAllLocations(actor);
		AddLocation(side, location_);
	}

	/// <summary>
	/// Adds the location (and its hex) to the selection, or takes it out if it was in it.
	/// </summary>
	public void Command_SelectLocationAdd(string actor, string id_) {
		string side = Side(actor);
		Location location_ = ww2t.map.GetLocationByID(int.Parse(id_));
		if (locations[side].Remove(location_)) {
			if (!locations[side].Exists(l => l.hex == location_.hex)) {
				hexes[side].Remove(location_.hex);
			}
		}
		else {
			AddLocation(side, location_);
		}
	}

	/// <summary>
	/// Adds the player counter to the selection, or takes it out if it was in it.
	/// </summary>
	public void Command_SelectCounter(string actor, string id_) {
		string side = Side(actor);
		PlayerCounter pc = (PlayerCounter)ww2t.GetCounterByID(int.Parse(id_));
		if (!playerCounters[side].Remove(pc)) {
			playerCounters[side].Add(pc);
		}
	}

	/// <summary>
	/// Selects the player counters of the hex instead of the selected ones.
	/// </summary>
	public void Command_SelectPlayerCountersNew(string actor, string x_, string y_) {
		playerCounters[Side(actor)].Clear();
		Command_SelectPlayerCountersAdd(actor, x_, y_);
	}

	/// <summary>
	/// Adds the player counters of the hex to the selected ones.
	/// </summary>
	public void Command_SelectPlayerCountersAdd(string actor, string x_, string y_) {
		string side = Side(actor);
		foreach (PlayerCounter pc in ww2t.map.GetHex(int.Parse(x_), int.Parse(y_)).GetPlayerCounters()) {
			if (!playerCounters[side].Contains(pc)) {
				playerCounters[side].Add(pc);
			}
		}
	}

	/// <summary>
	/// Selects the setup area, or deselects it if it was the selected one.
	/// </summary>
	public void Command_SelectSetupArea(string actor, string id_) {
		string side = Side(actor);
		SetupArea setupArea = (SetupArea)ww2t.scenario.GetCounterByID(int.Parse(id_));
		setupAreas[side] = setupAreas[side] == setupArea ? null : setupArea;
	}

	public void Command_DeselectAll(string actor) {
		Deselect(Side(actor));
	}

	// CHANGES

	/// <summary>
	/// Empties both selections.
	/// </summary>
	public void DeselectAll() {
		foreach (string side in Scenario.SCENARIO_SIDES) {
			Deselect(side);
		}
	}

	/// <summary>
	/// Deselects the actor's locations and the hexes they are in.
	/// </summary>
	public void DeselectAllLocations(string actor) {
		string side = Side(actor);
		locations[side].Clear();
		hexes[side].Clear();
	}

	public void DeselectAllPlayerCounters(string actor) {
		playerCounters[Side(actor)].Clear();
	}

	/// <summary>
	/// Takes a counter that leaves play out of both selections.
	/// </summary>
	public void DeselectCounterOnRemove(PlayerCounter pc) {
		foreach (string side in Scenario.SCENARIO_SIDES) {
			playerCounters[side].Remove(pc);
		}
	}

	private void Deselect(string side) {
		hexes[side].Clear();
		hexSides[side].Clear();
		hexVertices[side].Clear();
		locations[side].Clear();
		playerCounters[side].Clear();
		setupAreas[side] = null;
	}

	private void AddHex(string side, Hex hex) {
		hexes[side].Add(hex);
		Location location_ = hex.GetLocation();
		locations[side].Add(location_);
		setupAreas[side] = GetSetupAreaOf(location_);
	}

	private void AddLocation(string side, Location location_) {
		locations[side].Add(location_);
		if (!hexes[side].Contains(location_.hex)) {
			hexes[side].Add(location_.hex);
		}
		setupAreas[side] = GetSetupAreaOf(location_);
	}

	/// <summary>
	/// The scenario's setup area holding the location, or null; the map editor has no scenario.
	/// </summary>
	private SetupArea GetSetupAreaOf(Location location_) {
		if (ww2t.scenario != null) {
			foreach (Counter counter in ww2t.scenario.counters) {
				if (counter.Is(typeof(SetupArea)) && ((SetupArea)counter).locationIDs.Contains(location_.id)) {
					return (SetupArea)counter;
				}
			}
		}
		return null;
	}

	// QUERIES

	/// <summary>
	/// The actor's selected player counters; the list itself, so PlayerCounter.Deselect can take a
	/// counter out of it.
	/// </summary>
	public List<PlayerCounter> GetPlayerCounters(string actor) {
		return playerCounters[Side(actor)];
	}

	/// <summary>
	/// The actor's selected player counters that the owner side plays.
	/// </summary>
	public List<PlayerCounter> GetPlayerCounters(string actor, string owner) {
		return playerCounters[Side(actor)].FindAll(pc => pc.owner == owner);
	}

	public List<Unit> GetUnits(string actor, string owner) {
		List<Unit> units = new List<Unit>();
		foreach (PlayerCounter pc in GetPlayerCounters(actor, owner)) {
			if (pc.Is(typeof(Unit))) {
				units.Add((Unit)pc);
			}
		}
		return units;
	}

	public List<SupportWeapon> GetSupportWeapons(string actor, string owner) {
		List<SupportWeapon> supportWeapons = new List<SupportWeapon>();
		foreach (PlayerCounter pc in GetPlayerCounters(actor, owner)) {
			if (pc.Is(typeof(SupportWeapon))) {
				supportWeapons.Add((SupportWeapon)pc);
			}
		}
		return supportWeapons;
	}

	public bool IsPlayerCounterSelected(string actor, PlayerCounter pc) {
		return playerCounters[Side(actor)].Contains(pc);
	}

	public List<Location> GetLocations(string actor) {
		return locations[Side(actor)];
	}

	public List<HexSide> GetHexSides(string actor) {
		return hexSides[Side(actor)];
	}

	public List<HexVertex> GetHexVertices(string actor) {
		return hexVertices[Side(actor)];
	}

	/// <summary>
	/// The actor's first selected hex, or null.
	/// </summary>
	public Hex GetHex(string actor) {
		List<Hex> selected = hexes[Side(actor)];
		return selected.Count > 0 ? selected[0] : null;
	}

	public SetupArea GetSetupArea(string actor) {
		return setupAreas[Side(actor)];
	}

	public bool IsSetupAreaSelected(SetupArea setupArea, string actor) {
		return setupAreas[Side(actor)] == setupArea;
	}

	// The Attacker and Defender queries read the selection of the side that has that role in the
	// current player turn (scenario.attacker, scenario.defender).

	public bool IsAttackerHexSelected() {
		return GetHex(ww2t.scenario.attacker) != null;
	}

	public Hex GetAttackerHex() {
		return GetHex(ww2t.scenario.attacker);
	}

	/// <summary>
	/// The attacker's first selected location, or null.
	/// </summary>
	public Location GetAttackerLocation() {
		List<Location> selected = GetLocations(ww2t.scenario.attacker);
		return selected.Count > 0 ? selected[0] : null;
	}

	public bool IsDefenderHexSelected() {
		return GetHex(ww2t.scenario.defender) != null;
	}

	public Hex GetDefenderHex() {
		return GetHex(ww2t.scenario.defender);
	}

	public bool IsDefenderHexVertexSelected() {
		return hexVertices[Side(ww2t.scenario.defender)].Count > 0;
	}

	/// <summary>
	/// The defender's first selected hex vertex, or null.
	/// </summary>
	public HexVertex GetDefenderHexVertex() {
		List<HexVertex> selected = hexVertices[Side(ww2t.scenario.defender)];
		return selected.Count > 0 ? selected[0] : null;
	}
}
