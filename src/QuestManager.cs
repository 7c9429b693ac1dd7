/*
 * Routes every quest operation to a child QuestHandler, chosen as the first whose type matches and
 * whose number is -1 or equal to the quest's; Enumerable.First throws when none matches. On level
 * load it collects and initializes the handlers. In navigation levels it then applies the queued
 * accepted and rewarded quest IDs as Going and Completed, fires QUEST_CHANGED, and clears those
 * queues. It then restores handler state for the active quests. While the simulation event manager
 * is running, Update passes each active quest to its handler every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestManager : MonoBehaviour {
	public VisibilityGraphPathfinding Pathfinding;

	/// <summary>
	/// Filled in OnLevelLoaded. Because each lookup takes the first match, child order decides
	/// whether a wildcard (-1) handler or a number-specific handler wins for the same type.
	/// </summary>
	private QuestHandler[] QuestHandlers;

	private GameDB gameDB;
	/// <summary>
	/// Set only in navigation levels and cleared on unload; while it is null, no QUEST_CHANGED is
	/// fired here and Update does nothing.
	/// </summary>
	private SimulationEventManager simEventManager;
	
	/// <summary>
	/// Handlers must be initialized before any status change. Accepted IDs are applied before
	/// rewarded ones, so an ID queued in both lists is switched to Going and then to Completed.
	/// </summary>
	private void OnLevelLoaded() {
		gameDB = Singleton<LevelManager>.Instance.gameDB;
		QuestHandlers = gameObject.GetAllComponentsInChildren<QuestHandler> ();
		QuestHandlers.ToList().ForEach( h => h.Init() );

		if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation) {
			simEventManager = FindObjectOfType<SimulationEventManager> ();
			AcceptQuests();
            CompleteRewardedQuests();
        }


        // Runs for every level type, after the queued lists have been applied.
        RestoreActiveQuests ();
	}

	private void OnLevelUnloaded() {
		simEventManager = null;
	}

	/// <summary>
	/// Each active quest whose ID is queued in AcceptedQuests is moved to Going through its
	/// handler. Queued IDs with no matching active quest are dropped. Clearing the queue keeps the
	/// same IDs from being applied again on the next load.
	/// </summary>
	private void AcceptQuests() {
		List<Quest> quests = gameDB.ActiveQuests.Quests
			.Where ( q => gameDB.ActiveQuests.AcceptedQuests.Contains ( q.ID ) )
			.ToList ();

		foreach (Quest curQuest in quests) {
			QuestHandlers.First ( h => h.QuestType == curQuest.Type && (h.QuestNumber == -1 || h.QuestNumber == curQuest.Number)).ChangeQuestStatus ( curQuest,  QuestsSpecsDB.QuestStatusType.Going);   
		}

		// Fires once for the whole batch. The test reads the queue, not the matched quests, so it
		// also fires when no queued ID matched.
		if ( simEventManager != null && gameDB.ActiveQuests.AcceptedQuests.Count > 0) {
			simEventManager.Fire ( SimulationEvents.QUEST_CHANGED );
		}

		gameDB.ActiveQuests.AcceptedQuests.Clear ();
	}

    /// <summary>
    /// Same flow as AcceptQuests, for the RewardedQuests queue, moving each matched quest to
    /// Completed.
    /// </summary>
    private void CompleteRewardedQuests()
    {
        List<Quest> quests = gameDB.ActiveQuests.Quests
            .Where(q => gameDB.ActiveQuests.RewardedQuests.Contains(q.ID))
            .ToList();

        foreach (Quest curQuest in quests)
        {
            QuestHandlers.First(h => h.QuestType == curQuest.Type && (h.QuestNumber == -1 || h.QuestNumber == curQuest.Number)).ChangeQuestStatus(curQuest,  QuestsSpecsDB.QuestStatusType.Completed);
        }

        if (simEventManager != null && gameDB.ActiveQuests.RewardedQuests.Count > 0)
        {
            simEventManager.Fire(SimulationEvents.QUEST_CHANGED);
        }

        gameDB.ActiveQuests.RewardedQuests.Clear();
    }


    /// <summary>
    /// The spec is found by type alone, ignoring the quest number, and only its category is used.
    /// Going, Success and Fail quests are restored; Completed quests only when the category is
    /// Minor; any other status is skipped.
    /// </summary>
    public void RestoreActiveQuests() {
		foreach (Quest curQuest in gameDB.ActiveQuests.Quests) {
			QuestSpec spec = Singleton<LevelManager> .Instance.gameStaticDB.QuestSpecs.Specs.First ( s => s.Type == curQuest.Type );

			if (curQuest.Status == QuestsSpecsDB.QuestStatusType.Going ||
			    curQuest.Status == QuestsSpecsDB.QuestStatusType.Success ||
			    curQuest.Status == QuestsSpecsDB.QuestStatusType.Fail ||
			    (curQuest.Status == QuestsSpecsDB.QuestStatusType.Completed && spec.Category == QuestsSpecsDB.QuestCategoryType.Minor)) {
				QuestHandlers.First ( h => h.QuestType == curQuest.Type && (h.QuestNumber == -1 || h.QuestNumber == curQuest.Number)).RestoreQuestStatus ( curQuest );	
			}
		}
	}

	#region Bribes manager

	public List<QuestPrerequisite> GetPrerequisites(Quest quest) {
		return QuestHandlers.First ( h => h.QuestType == quest.Type && (h.QuestNumber == -1 || h.QuestNumber == quest.Number)).GetPrerequisites ( quest );
	}

	#endregion

	#region Quests manager

	/// <summary>
	/// The Accepted stat is recorded after the handler call.
	/// </summary>
	public void AcceptQuest(Quest quest) {
		QuestHandlers.First ( h => h.QuestType == quest.Type && (h.QuestNumber == -1 || h.QuestNumber == quest.Number)).AcceptQuest ( quest );

		Singleton<DBUtils>.Instance.Stats.AddQuestStat (QuestEventStat.QuestEventType.Accepted, quest);
	}

	public List<QuestReward> GetRewards(Quest quest) {
		return QuestHandlers.First ( h => h.QuestType == quest.Type && (h.QuestNumber == -1 || h.QuestNumber == quest.Number)).GetRewards ( quest );
	}

	public List<Vector2> GetPositions(Quest quest) {
		return QuestHandlers.First ( h => h.QuestType == quest.Type && (h.QuestNumber == -1 || h.QuestNumber == quest.Number)).GetPositions ( quest );
	}

	public bool IsVisible(Quest quest) {
		return QuestHandlers.First ( h => h.QuestType == quest.Type && (h.QuestNumber == -1 || h.QuestNumber == quest.Number)).IsVisible ( quest );
	}

	public void RemoveQuest(Quest quest) {
		QuestHandlers.First ( h => h.QuestType == quest.Type && (h.QuestNumber == -1 || h.QuestNumber == quest.Number)).RemoveQuest ( quest );

	}

	#endregion

	#region Quest management

	/// <summary>
	/// Only a Going quest is completed; any other status returns false and is left untouched.
	/// Unlike ChangeQuestStatus, no Resolved stat is recorded here.
	/// </summary>
	public bool CompleteQuest(Quest quest) {
		if (quest.Status == QuestsSpecsDB.QuestStatusType.Going) {
			QuestHandlers.First ( h => h.QuestType == quest.Type && (h.QuestNumber == -1 || h.QuestNumber == quest.Number)).ChangeQuestStatus ( quest, QuestsSpecsDB.QuestStatusType.Completed );
			return true;
		}
		return false;
	}

	/// <summary>
	/// The stat test reads quest.Status after the handler has run. Whether Resolved is recorded
	/// therefore depends on the status the handler left: it is skipped whenever that status is
	/// Success.
	/// </summary>
	public void ChangeQuestStatus(Quest quest, QuestsSpecsDB.QuestStatusType status) {
		QuestHandlers.First ( h => h.QuestType == quest.Type && (h.QuestNumber == -1 || h.QuestNumber == quest.Number)).ChangeQuestStatus ( quest, status );

		if (status == QuestsSpecsDB.QuestStatusType.Success || status == QuestsSpecsDB.QuestStatusType.Completed) {
			if(quest.Status != QuestsSpecsDB.QuestStatusType.Success)
				Singleton<DBUtils>.Instance.Stats.AddQuestStat (QuestEventStat.QuestEventType.Resolved, quest);
		}
	}

	public void ChangeQuestStep(Quest quest, int step) {
		QuestHandlers.First ( h => h.QuestType == quest.Type && (h.QuestNumber == -1 || h.QuestNumber == quest.Number)).ChangeQuestStep ( quest, step );
	}

	#endregion
	
	/// <summary>
	/// The condition order differs from the other lookups but selects the same handler. Outside
	/// navigation levels simEventManager stays null, so nothing runs.
	/// </summary>
	void Update() {
		if ( simEventManager != null && simEventManager.IsRunning() ) {
			foreach ( Quest curQuest in gameDB.ActiveQuests.Quests) {
				QuestHandlers.First ( h => h.QuestType == curQuest.Type && (h.QuestNumber == curQuest.Number || h.QuestNumber == -1)).UpdateQuest ( curQuest );
			}
		}
	}
}
