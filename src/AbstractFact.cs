using System;
using System.Xml.Serialization;

/// <summary>
/// Anything WW2T keeps track of: rules, phases, events, counters, the scenario, the map. WW2T.Add
/// hands it the game and the view manager and calls IsInitialized; WW2T.Remove calls Remove. Its
/// Command_[Action] methods are what WW2T.Do reaches.
/// </summary>
public abstract class AbstractFact {
	[XmlIgnore]
	public WW2T ww2t;
	[XmlIgnore]
	public ViewManager vM;
	/// <summary>
	/// Facts with a higher priority get a command first.
	/// </summary>
	[XmlIgnore]
	public int priority;

	public virtual void IsInitialized() {
	}

	public virtual void Remove() {
	}

	public bool Is(Type type) {
		return type.IsInstanceOfType(this);
	}
}
