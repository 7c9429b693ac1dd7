using UnityEngine;

[System.Serializable]
public class CombatEnemyActorSpec : CombatActorSpec {
	public int Level;
	public CombatAbilitySpec.AbilityType Ability;
	public CombatAttackDiceFace[] BaseDiceSides;
	public int[] LevelsToUnlockSides; // Level to unlock side 1, 2, 3

	// For debug purposes, to have a specified amount of hp when testing special actors like kraken
	public int HPMax;

	public CombatAI.TargetChoiceType Round1TargetChoice;
	public CombatAI.TargetChoiceType Round1PlusTargetChoice;
	public CombatAI.GroupBehaviourType GroupBehaviour;
	public CombatAI.DefenseChoiceType DefenseTargetChoice;
	public CombatAI.SpecialRuleType SpecialRule;

	/// <summary>
	/// Returns how many entries of LevelsToUnlockSides the level has reached, stopping at the first
	/// one it is below. With thresholds {2, 5, 9}, level 1 gives 0, level 5 gives 2 and level 9 or
	/// more gives 3. The thresholds are expected to be in ascending order.
	/// </summary>
	public int GetDicePointsFromLevel( int level ) {
		for ( int i = 0; i < LevelsToUnlockSides.Length; i++ ) {
			if ( level < LevelsToUnlockSides[ i ] ) {
				return i;
			}
		}
		return LevelsToUnlockSides.Length;
	}

}
