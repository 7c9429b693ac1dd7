/// <summary>
/// An auxiliar class to calculate the average chance to obtain a certain die face.
/// </summary>
public class DiceChance
{
	/// <summary>
	/// The dice to resolve
	/// </summary>
	public NewCombatDice Dice;

	/// <summary>
	/// The dice face that is the prerequisite for this chance (The die face that the one being calculated depends on).
	/// </summary>
	public NewCombatDiceFace Prerequisite;

	/// <summary>
	/// The chance to resolve the "Dice" with one specific face.
	/// </summary>
	public float Chance;
}
