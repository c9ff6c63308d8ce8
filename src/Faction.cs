/*
 * Represents a faction as one value of a fixed enum. It maps names to the enum, and the enum to
 * lower-case names, localized titles, spell circles and town-name lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trida reprezentujici konkretni frakci
/// </summary>
public class Faction {
	public enum Enum {
		NEUTRAL = 0,
		HUMANS = 1,
		ELVES = 2,
		ORCS = 3,
		UNDEAD = 4,
		DWARFS = 5
	}

	// Typ frakce:
	protected Enum _type;

	/// <summary>
	/// Names are matched ignoring case. Any unknown name, including "neutral", gives NEUTRAL.
	/// </summary>
	public Faction(string faction) {
		if (String.Equals(faction, "humans", StringComparison.CurrentCultureIgnoreCase)) {
			_type = Enum.HUMANS;
		} else if (String.Equals(faction, "elves", StringComparison.CurrentCultureIgnoreCase)) {
			_type = Enum.ELVES;
		} else if (String.Equals(faction, "orcs", StringComparison.CurrentCultureIgnoreCase)) {
			_type = Enum.ORCS;
		} else if (String.Equals(faction, "undead", StringComparison.CurrentCultureIgnoreCase)) {
			_type = Enum.UNDEAD;
		} else if (String.Equals(faction, "dwarfs", StringComparison.CurrentCultureIgnoreCase)) {
			_type = Enum.DWARFS;
		} else {
			_type = Enum.NEUTRAL;
		}
	}

	public Faction(Enum type) {
		_type = type;
	}

	protected Faction() {
	}

	public static string GetRandomFaction() {
		// Range with integers excludes the upper bound, so only 2 to 5 occur: elves, orcs, undead
		// or dwarfs. The lower-case result fits the string constructor.
		return ((Enum) UnityEngine.Random.Range(2, 6)).ToString().ToLower();
	}

	public Enum Get() {
		return _type;
	}

	public virtual string GetName() {
		return _type.ToString().ToLower();
	}

	public string GetTitle() {
		// ELVES gives the key "$FACTION_ELVES".
		return Localization.Get("$FACTION_" + this._type.ToString());
	}

	/// <summary>
	/// Undead and orcs use Dark, elves and dwarfs use Light, and the rest use Magic.
	/// </summary>
	public MagicAbility.Circle GetSpellCircle() {
		if (_type == Enum.UNDEAD) { // Undeads dark
			return MagicAbility.Circle.Dark;
		} else if (_type == Enum.ORCS) {
			return MagicAbility.Circle.Dark;
		} else if (_type == Enum.ELVES) {
			return MagicAbility.Circle.Light;
		} else if (_type == Enum.DWARFS) {
			return MagicAbility.Circle.Light;
		} else {
			return MagicAbility.Circle.Magic;
		}
	}

	public static List<string> GetTownNames(Enum type) {
		if (type == Enum.UNDEAD) {
			return new List<string> {"Necropolis", "Cursepost", "Grimyard", "Crowshire", "Scorchhollow"};
		} else if (type == Enum.ELVES) {
			return new List<string> {"Sunpeak", "Timberdale", "Southwood", "Bearshire", "Greenshore"};
		} else if (type == Enum.ORCS) {
			return new List<string> {"Arbraz", "Krelkal", "Ragrolur", "Vrozgod", "Agakh", "Khoghuhm"};
		} else if (type == Enum.DWARFS) {
			return new List<string> {"Namboldir", "Thorim", "Dightorm", "Ginborim", "Dhulwihr", "Hammerhelm", "Thanboramm"};
		}
		// Humans and neutral get an empty list.
		return new List<string>{};
	}

}
