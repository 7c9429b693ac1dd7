using System;
using UnityEngine;

/// <summary>
/// The quests: each quest type's specs and strings, the minor quests' creation chances, the
/// deliveries' parameters, rewards, the map marks, the quest pirates and quest combats.
/// </summary>
[System.Serializable]
public partial class QuestsSpecsDB
{
	/// <summary>
	/// Main, MainQuest and Story are three names of the main story's quests.
	/// </summary>
	public enum QuestType
	{
		Main = 0,
		MainQuest = 0,
		Story = 0,
		Delivery = 2,
		Hunting,
		Sailing,
		Science,
		Crafting,
		WhalingArea,
		Shipwreck,
		LegendaryCreature,
		Trivial
	}

	public enum QuestCategoryType
	{
		Main = 0,
		Side,
		Minor
	}

	public enum QuestStringType
	{
		Title = 0,
		Description
	}

	public enum QuestAcceptType
	{
		DoesNotMatter = 0,
		NotCompleted,
		Completed,
		CompletedAlternative,
		Abandoned,
		NotRewarded,
		Rewarded
	}

	/// <summary>
	/// The name some callers give to QuestAcceptType.
	/// </summary>
	public static class AcceptType
	{
		public const QuestAcceptType DoesNotMatter = QuestAcceptType.DoesNotMatter;
	}

	public enum QuestStatusType
	{
		Invisible = 0,
		Available,
		Going,
		Success,
		Fail,
		Completed
	}

	public enum QuestReadType
	{
		New = 0,
		Updated,
		Read
	}

	public enum QuestRewardType
	{
		Money = 0,
		Prestige,
		XP
	}

	public enum QuestPrerequisiteType
	{
		Level = 0,
		Prestige,
		Cargo
	}

	public int PrerequisiteLevelDiffLegendaryCreature;
	public float ShipwreckShipThickness;
	public float ShipOnQuestDistanceThreshold;
	public string RachelShipwreckName;
	public int DiabolitoPatrolID;
	public int AbandonQuestPrestigeBonus;
	public QuestSpec[] Specs;
	public QuestCreationParams[] MinorQuestsCreationParams;
	public DeliveriesQuestsParams DeliveriesParams;
	public QuestSpecParams[] SpecParams;
	public QuestMark[] Marks;
	public QuestPirate[] QuestPirates;
	public QuestCombat[] QuestCombats;
}
