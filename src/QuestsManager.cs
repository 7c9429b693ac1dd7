/*
 * Listens for the simulation's end-of-event notification while enabled and, when the active event
 * is a shipwreck, completes quests by removing them from the game database. Active quests are
 * looked up by ID in the static quest definitions, and a quest is removed when its success
 * condition matches. Both databases are cached by OnLevelLoaded, so that must run before any event
 * arrives. OnQuestChanged is called after any removal.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestsManager : MonoBehaviour
{
    public Events2Manager EventsManager;
    public SimulationEventManager simEventManager;


    GameDB gameDB;
    GameStaticDB gameStaticDB;

    private void OnEnable() {
        simEventManager.RegisterTo(OnEventHappened, SimulationEvent.EndEvent);
    }

    private void OnDisable() {
        simEventManager.UnregisterTo(OnEventHappened, SimulationEvent.EndEvent);
    }

    protected void OnLevelLoaded() {
        gameDB = LevelManager.Instance.gameDB;
        gameStaticDB = LevelManager.Instance.gameStaticDB;
    }

    void OnQuestChanged() {
    }

    void OnEventHappened() {
        if (EventsManager.ActiveEvent.SubCategory == EventSubCategory.SubCategoryType.Shipwreck) {
            OnSuccessConditionMet(QuestsInfoDB.SuccessCondition.ShipwreckEventHappened);
        }
    }

    void OnSuccessConditionMet(QuestsInfoDB.SuccessCondition condition) {
        // Matches are collected first and removed afterwards, because removing from ActiveQuests
        // inside the foreach would throw.
        List<ActiveQuest> questsToRemove = new List<ActiveQuest>();
        foreach (ActiveQuest curQuest in gameDB.Quests.ActiveQuests) {
            // First throws if no static quest has this ID, so every active quest must refer to an
            // existing definition.
            QuestInfo curQuestInfo = gameStaticDB.Quests.Quests.First(q => q.ID == curQuest.IDQuest);
            if (curQuestInfo.SuccessCondition == condition) {
                questsToRemove.Add(curQuest);
            }
        }
        gameDB.Quests.ActiveQuests.RemoveAll(q => questsToRemove.Contains(q));
        // OnQuestChanged is called only when at least one quest was actually removed.
        if (questsToRemove.Count > 0) {
            OnQuestChanged();
        }
    }

    /// <summary>
    /// Same as OnSuccessConditionMet, but a quest also needs its IDRef to equal IDModifier, so only
    /// quests tied to that modifier are completed.
    /// </summary>
    void OnSuccessConditionMetInModifier(QuestsInfoDB.SuccessCondition condition, int IDModifier) {
        List<ActiveQuest> questsToRemove = new List<ActiveQuest>();
        foreach (ActiveQuest curQuest in gameDB.Quests.ActiveQuests) {
            QuestInfo curQuestInfo = gameStaticDB.Quests.Quests.Where(q => q.ID == curQuest.IDQuest).First();
            if (curQuestInfo.SuccessCondition == condition && curQuest.IDRef == IDModifier) {
                questsToRemove.Add(curQuest);
            }
        }
        gameDB.Quests.ActiveQuests.RemoveAll(q => questsToRemove.Contains(q));
        if (questsToRemove.Count > 0) {
            OnQuestChanged();
        }
    }

    public void CompleteQuest(ActiveQuest quest) {
        // Remove drops only the first occurrence, and OnQuestChanged runs even if the quest was
        // not in the list.
        gameDB.Quests.ActiveQuests.Remove(quest);
        OnQuestChanged();
    }

    private void Update() {
    }
}
