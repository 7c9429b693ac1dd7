/*
 * Holds the sprites, colors, button captions and icon lists that the jobs/quest UI reads, all
 * assigned on the serialized component and reached through the Singleton base. The three
 * serializable classes pair one quest, prerequisite or reward enum value with its icons and text
 * patterns. The singleton keeps lists of them so that UI code can pick the entry for a given type.
 * There is no logic here, only data.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class QuestGUIElements
{
    public QuestsSpecsDB.QuestType Quest;

    public Sprite Icon;

    public string DurationStringPattern;
}

[System.Serializable]
public class PrerequisiteGUIElements
{
    public QuestsSpecsDB.QuestPrerequisiteType Prerequisite;

    public Sprite Icon;
}

[System.Serializable]
public class RewardGUIElements
{
    public QuestsSpecsDB.QuestRewardType Reward;
    public Sprite Icon;
    public Sprite IconCompleted;
    public string TextEffectFormat;
}

public class JobsGUISingleton : Singleton<JobsGUISingleton> 
{
    public Sprite OneQuestBackground;
    public Sprite TwoQuestsBackground;
    /// <summary>
    /// The entries are matched by their enum field, so each type that is shown needs an entry in
    /// its list.
    /// </summary>
    public List<QuestGUIElements> QuestElements;
    public List<PrerequisiteGUIElements> PrerequisiteElements;
    public List<RewardGUIElements> RewardElements;
    public Sprite BigNumberBack;
    public int MinRewardDigitsForBigNumberBack;
    public Sprite SmallNumberBackActive;
    public Sprite SmallNumberBackInactive;
    public Color NumberActive;
    public Color NumberInactive;
    public Sprite AcceptBackActive;
    public Sprite AcceptBackInactive;
    public Sprite AcceptBackDisabled;
    public string AcceptButtonText;
    public string AcceptedButtonText;
    public string OngoingButtonText;
    public string RewardButtonText;
    public string RewardedButtonText;
    public string FailButtonText;
    public string PrerequisitesTitle;
    public Color ActiveButtonColor;
    public Color InactiveButtonColor;
    public Color DisabledButtonColor;

    public Sprite PrerequisiteMetStatusIcon;
    public Sprite PrerequisiteUnmetStatusIcon;
    public Sprite QuestOngoingStatusIcon;
    public Sprite QuestCompletedStatusIcon;
    public Sprite QuestAbandonedStatusIcon;

    public Sprite AbandonBackActive;
    public Sprite AbandonBackInactive;
    public string AbandonText;

    /// <summary>
    /// A protected constructor stops outside code from creating instances with new, so access goes
    /// through the Singleton base.
    /// </summary>
    protected JobsGUISingleton() {}	
}
