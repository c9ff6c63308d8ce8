/// <summary>
/// Trida reprezentujici randomove generovanou frakci
/// </summary>
public class RandomFaction : Faction {

	/// <summary>
	/// Internally it holds NEUTRAL, so type-based lookups treat it as neutral.
	/// </summary>
	public RandomFaction() {
		_type = Enum.NEUTRAL;
	}

	public override string GetName() {
		return "random";
	}

	public static Faction Create(string factionName) {
		// The comparison ignores case; any other name goes to the string-based Faction
		// constructor.
		if (factionName.ToLower() == "random") {
			return new RandomFaction();
		}
		return new Faction(factionName);
	}
}
