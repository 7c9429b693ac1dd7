using System;

// One reward of a quest: an amount of money, prestige or captain's XP.
[Serializable]
public class QuestReward
{
	public QuestsSpecsDB.QuestRewardType Reward;
	public int Amount;
}
