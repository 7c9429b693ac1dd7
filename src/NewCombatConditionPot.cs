/// <summary>
/// Data for a condition pot: a named pot kind with a prerequisite and its parameter, the encounter
/// types it applies to, and a count for each listed condition.
/// </summary>
[System.Serializable]
public class ConditionInPot
{
	public NewCombatConditionSpec.ConditionType Condition;
	public int Number;
}

[System.Serializable]
public class NewCombatConditionPot
{
	public ConditionPot Pot;
	public string Name;
	//spec
	public NewCombatConditionSpec.PrerequisiteType Prerequisite;
	public int PrerequisteParameter;

	// Condition
	public EnemiesDB.EnemyType[] EncounterTypes;
	public ConditionInPot[] Conditions;

	public enum ConditionPot { Icebergs, RoughWaters, Windy, PerilousSeabed, Foggy, Stormy, Sunny, Cloudy, Rainy,DeepWaters, CoastalSea, ShipsDeck, Mainland }


}
