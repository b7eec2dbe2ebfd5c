using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the event panel shows of one event: the Locations it concerns and lines of values, each
/// value a text with the colour it was given (none: the panel's default).
/// </summary>
public class ViewEvent {
	/// <summary>
	/// A text of a line and its colour, if any.
	/// </summary>
	public class Value {
		public string text;
		public Color? color;

		public Value(string text_, Color? color_) {
			text = text_;
			color = color_;
		}
	}

	public List<Location> locations;
	public List<List<Value>> lines;

	public ViewEvent() {
		locations = new List<Location>();
		lines = new List<List<Value>>();
	}

	public ViewEvent(Location location) : this() {
		locations.Add(location);
	}

	public void AddLocation(Location location) {
		locations.Add(location);
	}

	/// <summary>
	/// Starts a new line, which the values added next go to; returns its index.
	/// </summary>
	public int AddLine() {
		lines.Add(new List<Value>());
		return lines.Count - 1;
	}

	/// <summary>
	/// Adds a value to the last line. Callers pass one Color, or none for the default colour.
	/// </summary>
	public void AddValue(string text, params object[] colors) {
		AddValue(lines.Count - 1, text, colors);
	}

	public void AddValue(int line, string text, params object[] colors) {
		lines[line].Add(new Value(text, colors.Length > 0 ? (Color?)(Color)colors[0] : null));
	}
}
