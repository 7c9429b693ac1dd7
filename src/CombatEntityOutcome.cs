/// <summary>
/// Pairs a combat entity with one outcome kind and an integer bonus, and formats them as one debug
/// line.
/// </summary>
public class CombatEntityOutcome {
	public enum OutcomeType {
		XPUp,
		LevelUp,
		MoraleUp,
		MoraleDown,
		PrestigeUp,
		PrestigeDown,
		Dead
	}

	public OutcomeType Outcome;
	public CombatEntity Entity;
	public int Bonus;

	public string GetDebugText() {
		return "Entity " + Entity.name + " has " + Outcome.ToString () + " with bonus " + Bonus;
	}
}
