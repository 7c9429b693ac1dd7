/*
 * Quest logic for one quest type: status and step changes are queued by ChangeQuestStatus and
 * ChangeQuestStep and applied in LateUpdate. Each change finds the QuestStateHandler child whose
 * Status and Step match the quest's, ends the old state, updates the quest, starts the new state
 * and fires QuestChanged once per batch. Queries and actions go through inspector-wired
 * UnityEvents. The caller stores the quest in in_Quest, invokes the event, and the wired spec
 * method below reads in_Quest and writes the matching out_ field, which the caller returns. Init
 * must run before any other call, because it creates the queues and state handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

public class QuestHandler : MonoBehaviour
{
    /// <summary>
    /// QuestType and QuestNumber select this handler's entries in QuestSpecs.Marks for the
    /// mark-based position methods.
    /// </summary>
    public QuestsSpecsDB.QuestType QuestType;
    public int QuestNumber;
    /// <summary>
    /// Each callback must target a spec method that writes the matching out_ field; otherwise the
    /// getter returns whatever an earlier call left there.
    /// </summary>
    public UnityEvent PrerequisitesCallback;
    public UnityEvent AcceptCallback;
    public UnityEvent RewardsCallback;
    public UnityEvent PositionCallback;
    public UnityEvent VisibleCallback;
    public UnityEvent RemoveCallback;
    /// <summary>
    /// Action pulled out of PositionCallback by Utils.GetActionFromEvent in Init; GetPositions
    /// invokes this, not the event.
    /// </summary>
    UnityAction realPositionCallback;
    
    /// <summary>
    /// Looked up with First by (Status, Step), which throws when nothing matches, so every
    /// reachable pair needs a handler and every status used in a change needs a step-0 handler.
    /// </summary>
    QuestStateHandler[] StateHandlers;

    /// <summary>
    /// Filled by the public Change methods and drained in LateUpdate, so changes take effect at the
    /// end of the frame, not at the call.
    /// </summary>
    List<QuestStatusChange> StatusChanges;
    List<QuestStepChange> StepChanges;

    GameDB gameDB;
    GameStaticDB gameStaticDB;
    CombatSpecs combatSpecs;
    SimulationEventManager eventManager;

    // Events' inputs and outputs
    Quest in_Quest;
    List<QuestPrerequisite> out_Prerequisites;
    List<QuestReward> out_Rewards;
    List<Vector2> out_Positions;
    bool out_Visible;
    
    public void Init()
    {
        gameDB = LevelManager.Instance.gameDB;
        gameStaticDB = LevelManager.Instance.gameStaticDB;
        combatSpecs = LevelManager.Instance.CombatSpecs;

        // Each child state handler is initialised here, before any change can reach it.
        StateHandlers = gameObject.GetAllComponentsInChildren<QuestStateHandler>();
        StateHandlers.ToList().ForEach(h => h.Init());

        // Left null until a callback writes them, so a getter whose callback writes nothing
        // returns null.
        out_Prerequisites = null;
        out_Rewards = null;

        StatusChanges = new List<QuestStatusChange>();
        StepChanges = new List<QuestStepChange>();

        // May be null; every Fire call checks it first.
        eventManager = FindObjectOfType<SimulationEventManager>();

        realPositionCallback = Utils.GetActionFromEvent(PositionCallback);
    }

    void ChangeQuestStatuses()
    {
        // The count is captured and a copy is iterated, so OnStateStart can queue more changes
        // without breaking the loop; those wait for the next frame.
        int statusCount = StatusChanges.Count;
        foreach (QuestStatusChange change in StatusChanges.GetRange(0, statusCount))
        {
            // The old state is taken before the quest is modified; the new state is always step 0
            // of the target status.
            QuestStateHandler oldState = StateHandlers.First(h => h.Status == change.Quest.Status && h.Step == change.Quest.Step);
            QuestStateHandler newState = StateHandlers.First(h => h.Status == change.Status && h.Step == 0);

            // If the status is unchanged, OnStateEnd is skipped and Step is kept, but the step-0
            // handler's OnStateStart still runs.
            if (change.Quest.Status != change.Status)
            {
                oldState.OnStateEnd(change.Quest);

                change.Quest.Status = change.Status;
                change.Quest.Step = 0;

                // Update ReadStatus
                if (change.Status == QuestsSpecsDB.QuestStatusType.Going)
                    change.Quest.ReadStatus = QuestsSpecsDB.QuestReadType.New;
                else if (change.Status == QuestsSpecsDB.QuestStatusType.Success)
                    change.Quest.ReadStatus = QuestsSpecsDB.QuestReadType.Updated;
                else if (change.Status == QuestsSpecsDB.QuestStatusType.Completed)
                    change.Quest.ReadStatus = QuestsSpecsDB.QuestReadType.Read;
            }

            newState.OnStateStart(change.Quest);
        }

        // Send quest update event
        if (eventManager != null && StatusChanges.Count > 0)
        {
            // Fires once per frame at most, however many changes were applied.
            eventManager.Fire(SimulationEventManager.SimulationEvent.QuestChanged);
        }

        // Only the changes processed above are removed; any queued from inside the OnStateStart
        // calls stay for the next LateUpdate.
        StatusChanges.RemoveRange(0, statusCount);
    }

    /// <summary>
    /// Same pattern as ChangeQuestStatuses, but the status stays and only the step moves, within
    /// the quest's current status.
    /// </summary>
    void ChangeQuestSteps()
    {
        int stepCount = StepChanges.Count;
        foreach (QuestStepChange change in StepChanges.GetRange(0, stepCount))
        {
            QuestStateHandler oldState = StateHandlers.First(h => h.Status == change.Quest.Status && h.Step == change.Quest.Step);
            QuestStateHandler newState = StateHandlers.First(h => h.Status == change.Quest.Status && h.Step == change.Step);

            if (change.Quest.Step != change.Step)
            {
                oldState.OnStateEnd(change.Quest);

                change.Quest.Step = change.Step;
                // Any step change marks the quest Updated for reading, whatever its previous read
                // state.
                change.Quest.ReadStatus = QuestsSpecsDB.QuestReadType.Updated;
            }

            newState.OnStateStart(change.Quest);
        }

        // Send quest update event
        if (eventManager != null && StepChanges.Count > 0)
        {
            eventManager.Fire(SimulationEventManager.SimulationEvent.QuestChanged);
        }

        // Only the processed changes are removed; ones queued during OnStateStart stay for the
        // next LateUpdate.
        StepChanges.RemoveRange(0, stepCount);
    }

    /// <summary>
    /// Several changes for one quest run in queue order, and each looks up its old state when
    /// reached, so it sees the result of the previous one.
    /// </summary>
    public void ChangeQuestStatus(Quest quest, QuestsSpecsDB.QuestStatusType newStatus)
    {
        QuestStatusChange change = new QuestStatusChange();
        change.Quest = quest;
        change.Status = newStatus;

        StatusChanges.Add(change);
    }

    /// <summary>
    /// Runs at once, not queued: OnStateStart is called again for the current state with no
    /// OnStateEnd, and QuestChanged fires unconditionally.
    /// </summary>
    public void RestoreQuestStatus(Quest quest)
    {
        // Run the current status again
        QuestStateHandler state = StateHandlers.First(h => h.Status == quest.Status && h.Step == quest.Step);
        state.OnStateStart(quest);

        // Send quest update event
        if (eventManager != null)
        {
            eventManager.Fire(SimulationEventManager.SimulationEvent.QuestChanged);
        }
    }

    public void ChangeQuestStep(Quest quest, int step)
    {
        QuestStepChange change = new QuestStepChange();
        change.Quest = quest;
        change.Step = step;

        StepChanges.Add(change);
    }

    /// <summary>
    /// Getters share in_Quest and the out_ fields, so each result is valid only until the next
    /// getter call.
    /// </summary>
    public List<QuestPrerequisite> GetPrerequisites(Quest quest)
    {
        in_Quest = quest;
        PrerequisitesCallback.Invoke();

        return out_Prerequisites;
    }
    

    public List<QuestReward> GetRewards(Quest quest)
    {
        in_Quest = quest;
        RewardsCallback.Invoke();

        return out_Rewards;
    }

    /// <summary>
    /// Goes through the cached action from Init, not PositionCallback itself.
    /// </summary>
    public List<Vector2> GetPositions(Quest quest)
    {
        in_Quest = quest;
        realPositionCallback.Invoke();

        return out_Positions;
    }

    public bool IsVisible(Quest quest)
    {
        in_Quest = quest;
        VisibleCallback.Invoke();

        return out_Visible;
    }

    public void AcceptQuest(Quest quest)
    {
        in_Quest = quest;
        AcceptCallback.Invoke();
    }

    public void RemoveQuest(Quest quest)
    {
        in_Quest = quest;
        RemoveCallback.Invoke();
    }

    /// <summary>
    /// Immediate; forwards to OnStateUpdate of the handler for the quest's current status and step.
    /// </summary>
    public void UpdateQuest(Quest quest)
    {
        QuestStateHandler state = StateHandlers.First(h => h.Status == quest.Status && h.Step == quest.Step);
        state.OnStateUpdate(quest);
    }

    #region QuestsSpecs

    #region Prerequisites
    /// <summary>
    /// Finished quests (Success, Fail, Completed) get an empty list. Otherwise one Level
    /// prerequisite is added: for example, a legendary creature level of 10 and a configured diff
    /// of 5 require level 15.
    /// </summary>
    public void LegendaryCreature_Prerequisites()
    {
        out_Prerequisites = new List<QuestPrerequisite>();

        if (in_Quest.Status == QuestsSpecsDB.QuestStatusType.Success ||
            in_Quest.Status == QuestsSpecsDB.QuestStatusType.Fail ||
            in_Quest.Status == QuestsSpecsDB.QuestStatusType.Completed)
        {
            return;
        }

        // Level needed is creature level + diff
        CreatureOnModifier creature = gameDB.Modifiers.LegendaryCreature.Creatures.First(c => c.ID == in_Quest.IDRef);
        CombatActorSpec.ActorType creatureType;
        // If the creature type has no combat actor, the list stays empty.
        if (!EnemiesDB.ToCombatActor(creature.CreatureType, out creatureType))
        {
            return;
        }

        // Throws if no whale spec exists for this actor at Legendary age.
        CombatWhaleActorSpec whaleActorSpec = combatSpecs.WhaleActorSpecs.First(s => s.Actor == creatureType && s.WhaleAge == EnemiesDB.EnemyAge.Legendary);
        int creatureLevel = whaleActorSpec.Level;

        QuestPrerequisite prerequisite = new QuestPrerequisite();
        prerequisite.Prerequisite = QuestsSpecsDB.QuestPrerequisiteType.Level;
        prerequisite.Amount = creatureLevel + gameStaticDB.QuestSpecs.PrerequisiteLevelDiffLegendaryCreature;

        out_Prerequisites.Add(prerequisite);
    }

    public void Shipwreck_Prerequisites()
    {
        out_Prerequisites = new List<QuestPrerequisite>();
    }

    /// <summary>
    /// Finished quests get an empty list; otherwise one Cargo prerequisite equal to the delivery's
    /// amount.
    /// </summary>
    public void Delivery_Prerequisites()
    {
        out_Prerequisites = new List<QuestPrerequisite>();

        if (in_Quest.Status == QuestsSpecsDB.QuestStatusType.Success ||
            in_Quest.Status == QuestsSpecsDB.QuestStatusType.Fail ||
            in_Quest.Status == QuestsSpecsDB.QuestStatusType.Completed)
        {
            return;
        }

        Delivery delivery = gameDB.ActiveQuests.Deliveries.First(d => d.ID == in_Quest.IDRef);

        QuestPrerequisite prerequisite = new QuestPrerequisite();
        prerequisite.Prerequisite = QuestsSpecsDB.QuestPrerequisiteType.Cargo;
        prerequisite.Amount = delivery.Amount;

        out_Prerequisites.Add(prerequisite);
    }

    public void WhalingArea_Prerequisites()
    {
        out_Prerequisites = new List<QuestPrerequisite>();
    }
    #endregion

    #region QuestAcceptance
    public void Delivery_Accept()
    {
        Delivery delivery = gameDB.ActiveQuests.Deliveries.First(d => d.ID == in_Quest.IDRef);
        // Adds the delivery amount to the ship's Delivery total.
        gameDB.Ship.Delivery += delivery.Amount;
    }
    #endregion

    #region Rewards
    /// <summary>
    /// Two rewards, Money then Prestige, taken from the SpecParams entry of the given type; First
    /// throws if the type has no entry.
    /// </summary>
    List<QuestReward> GetMinorQuestRewards(QuestsSpecsDB.QuestType questType)
    {
        List<QuestReward> rewards = new List<QuestReward>();

        QuestSpecParams specs = gameStaticDB.QuestSpecs.SpecParams.First(s => s.Type == questType);

        QuestReward moneyReward = new QuestReward();
        moneyReward.Reward = QuestsSpecsDB.QuestRewardType.Money;
        moneyReward.Amount = specs.MoneyReward;

        rewards.Add(moneyReward);

        QuestReward prestigeReward = new QuestReward();
        prestigeReward.Reward = QuestsSpecsDB.QuestRewardType.Prestige;
        prestigeReward.Amount = specs.PrestigeReward;

        rewards.Add(prestigeReward);

        return rewards;
    }

    public void LegendaryCreature_Rewards()
    {
        out_Rewards = GetMinorQuestRewards(QuestsSpecsDB.QuestType.LegendaryCreature);
    }

    public void Shipwreck_Rewards()
    {
        out_Rewards = GetMinorQuestRewards(QuestsSpecsDB.QuestType.Shipwreck);
    }

    /// <summary>
    /// Money is the MoneyRewards entry at the index of the delivery amount in
    /// PossibleResourceAmounts, times the city pair factor. For example, amounts [10, 20, 30] and
    /// amount 20 give index 1; MoneyRewards[1] = 500 and factor 2 give 1000. XP is
    /// ExperienceRewardFactor times the same factor.
    /// </summary>
    public void Delivery_Rewards()
    {
        out_Rewards = new List<QuestReward>();
        
        Delivery delivery = gameDB.ActiveQuests.Deliveries.First(d => d.ID == in_Quest.IDRef);
        // The city pair matches in either order, so each pair needs only one factor entry.
        CitiesDistanceFactor cityDistFactor = gameStaticDB.QuestSpecs.DeliveriesParams.CityDistanceFactors.First(f => (f.City1 == in_Quest.City && f.City2 == delivery.Destination) ||
                                                                                                                      (f.City1 == delivery.Destination && f.City2 == in_Quest.City));

        QuestReward moneyReward = new QuestReward();
        moneyReward.Reward = QuestsSpecsDB.QuestRewardType.Money;
        // delivery.Amount must appear in PossibleResourceAmounts, or IndexOf returns -1 and the
        // indexer below is out of range.
        int resIndex = gameStaticDB.QuestSpecs.DeliveriesParams.PossibleResourceAmounts.ToList().IndexOf(delivery.Amount);
        moneyReward.Amount = gameStaticDB.QuestSpecs.DeliveriesParams.MoneyRewards[resIndex] * cityDistFactor.Factor;

        out_Rewards.Add(moneyReward);

        QuestReward xpReward = new QuestReward();
        xpReward.Reward = QuestsSpecsDB.QuestRewardType.XP;
        xpReward.Amount = gameStaticDB.QuestSpecs.DeliveriesParams.ExperienceRewardFactor * cityDistFactor.Factor;

        out_Rewards.Add(xpReward);
    }

    /// <summary>
    /// Money only, no prestige.
    /// </summary>
    public void WhalingArea_Rewards()
    {
        out_Rewards = new List<QuestReward>();

        QuestSpecParams specs = gameStaticDB.QuestSpecs.SpecParams.First(s => s.Type == QuestsSpecsDB.QuestType.WhalingArea);

        QuestReward moneyReward = new QuestReward();
        moneyReward.Reward = QuestsSpecsDB.QuestRewardType.Money;
        moneyReward.Amount = specs.MoneyReward;

        out_Rewards.Add(moneyReward);
    }
    #endregion

    #region Positions
    /// <summary>
    /// Position methods return an empty list unless the quest is Going.
    /// </summary>
    public void LegendaryCreature_Position()
    {
        out_Positions = new List<Vector2>();

        if (in_Quest.Status != QuestsSpecsDB.QuestStatusType.Going)
        {
            return;
        }

        // Modifier collections are read only while ModifiersManager.Lock is held.
        lock (DBUtils.Instance.ModifiersManager.Lock)
        {
            CreatureOnModifier creature = gameDB.Modifiers.LegendaryCreature.Creatures.First(c => c.ID == in_Quest.IDRef);
            Modifier mod = gameDB.Modifiers.Modifiers.First(m => m.ID == creature.IDModifier);

            out_Positions.Add(mod.Position);
        }
    }

    public void Shipwreck_Position()
    {
        out_Positions = new List<Vector2>();

        if (in_Quest.Status != QuestsSpecsDB.QuestStatusType.Going)
        {
            return;
        }

        lock (DBUtils.Instance.ModifiersManager.Lock)
        {
            ShipwreckOnModifier shipwreck = gameDB.Modifiers.Shipwrecks.Shipwrecks.First(c => c.ID == in_Quest.IDRef);
            // No position is given when the shipwreck's modifier is gone or not Visible.
            Modifier mod = gameDB.Modifiers.Modifiers.FirstOrDefault(m => m.ID == shipwreck.IDModifier);

            if (mod != null && mod.Visible)
            {
                out_Positions.Add(mod.Position);
            }
        }
    }

    public void Delivery_Position()
    {
        out_Positions = new List<Vector2>();

        if (in_Quest.Status != QuestsSpecsDB.QuestStatusType.Going)
        {
            return;
        }

        Delivery delivery = gameDB.ActiveQuests.Deliveries.First(d => d.ID == in_Quest.IDRef);
        out_Positions.Add(DBUtils.Instance.GetCityPosition(delivery.Destination));
    }

    public void WhalingArea_Position()
    {
        out_Positions = new List<Vector2>();

        if (in_Quest.Status != QuestsSpecsDB.QuestStatusType.Going)
        {
            return;
        }

        WhalingAreaDiscovery curDiscovery = gameDB.ActiveQuests.WhalingAreas.First(a => a.ID == in_Quest.IDRef);

        // Real areas are found through WhalesInAreas by NewsAppearanceOrder under the modifiers
        // lock; non-whaling areas are read by ID and carry their own position.
        if (curDiscovery.RealWhalingArea)
        {
            lock (DBUtils.Instance.ModifiersManager.Lock)
            {
                WhaleTypeInArea curArea = gameDB.Modifiers.WhalesInAreas.First(a => a.NewsAppearanceOrder == curDiscovery.IDRef);
                Modifier mod = gameDB.Modifiers.Modifiers.First(m => m.ID == curArea.IDModifier);

                out_Positions.Add(mod.Position);
            }
        }
        else
        {
            NonWhalingArea curArea = gameDB.Modifiers.NonWhalingAreas.First(a => a.ID == curDiscovery.IDRef);
            out_Positions.Add(curArea.Position);
        }
    }

    public void Trivial_Position()
    {
        out_Positions = new List<Vector2>();

        if (in_Quest.Status != QuestsSpecsDB.QuestStatusType.Going)
        {
            return;
        }

        // Takes the first trivial quest, whatever in_Quest.IDRef is.
        TrivialQuest quest = gameDB.ActiveQuests.TrivialQuests.FirstOrDefault();
        if (quest == null)
        {
            return;
        }

        out_Positions.Add(quest.Position);
    }

    public void NoPosition()
    {
        out_Positions = new List<Vector2>();
    }

    public void QuestMark_Position()
    {
        out_Positions = new List<Vector2>();

        if (in_Quest.Status != QuestsSpecsDB.QuestStatusType.Going)
        {
            return;
        }
        
        // Always mark 0 of this handler's quest.
        QuestMark mark = gameStaticDB.QuestSpecs.Marks.First(m => m.QuestType == QuestType && m.QuestNumber == QuestNumber && m.MarkNumber == 0);
        out_Positions.Add(mark.Position);
    }

    public void QuestStepMark_Position()
    {
        out_Positions = new List<Vector2>();

        if (in_Quest.Status != QuestsSpecsDB.QuestStatusType.Going)
        {
            return;
        }

        // The mark number follows the current step, so step 2 uses MarkNumber 2; a step with no
        // mark gives no position.
        QuestMark mark = gameStaticDB.QuestSpecs.Marks.FirstOrDefault(m => m.QuestType == QuestType && m.QuestNumber == QuestNumber && m.MarkNumber == in_Quest.Step);
        if (mark == null)
        {
            return;
        }
        out_Positions.Add(mark.Position);
    }

    public void Main7_Position()
    {
        out_Positions = new List<Vector2>();

        // Shown only at step 2, and it uses mark 0.
        if (in_Quest.Status != QuestsSpecsDB.QuestStatusType.Going || in_Quest.Step != 2)
        {
            return;
        }

        QuestMark mark = gameStaticDB.QuestSpecs.Marks.First(m => m.QuestType == QuestType && m.QuestNumber == QuestNumber && m.MarkNumber == 0);
        out_Positions.Add(mark.Position);
    }

    public void Main9_Position()
    {
        out_Positions = new List<Vector2>();

        if (in_Quest.Status != QuestsSpecsDB.QuestStatusType.Going)
        {
            return;
        }

        // Every mark of this quest not yet explored: marks 0, 1 and 2 with {1} explored give the
        // positions of marks 0 and 2.
        List<QuestMark> marks = gameStaticDB.QuestSpecs.Marks.Where(m => m.QuestType == QuestType &&
                                                                         m.QuestNumber == QuestNumber &&
                                                                         !gameDB.ActiveQuests.ExploredChiefKoyahPositions.Contains(m.MarkNumber)).ToList();
        out_Positions.AddRange(marks.Select(m => m.Position));
    }
    #endregion

    #region Visibility
    public void AlwaysVisible()
    {
        // Visible only while the quest is Going.
        out_Visible = in_Quest.Status == QuestsSpecsDB.QuestStatusType.Going;
    }

    /// <summary>
    /// Also hidden at step 0.
    /// </summary>
    public void Main5_Visible()
    {
        out_Visible = in_Quest.Status == QuestsSpecsDB.QuestStatusType.Going &&
                      in_Quest.Step > 0;
    }
    #endregion

    #region QuestRemoval
    public void LegendaryCreature_Remove()
    {
        // This quest handler is only called when is removed by the player, so delete
        // the creature if it wasn't succeeded or captured
        if (in_Quest.Status != QuestsSpecsDB.QuestStatusType.Success &&
            in_Quest.Status != QuestsSpecsDB.QuestStatusType.Completed)
        {
            gameDB.Modifiers.LegendaryCreature.Creatures.RemoveAll(c => c.ID == in_Quest.IDRef);
        }

        // The quest leaves the active list whatever its status.
        gameDB.ActiveQuests.Quests.Remove(in_Quest);
    }

    public void Shipwreck_Remove()
    {
        // This quest handler is only called when is removed by the player, so delete
        // the shipwreck if it wasn't succeeded or completed
        if (in_Quest.Status != QuestsSpecsDB.QuestStatusType.Success &&
            in_Quest.Status != QuestsSpecsDB.QuestStatusType.Completed)
        {
            ShipwreckOnModifier shipwreck = gameDB.Modifiers.Shipwrecks.Shipwrecks.First(c => c.ID == in_Quest.IDRef);
            Modifier mod = gameDB.Modifiers.Modifiers.FirstOrDefault(m => m.ID == shipwreck.IDModifier);

            // Remove modifier and it's object
            if (mod != null)
            {
                // The scene object is destroyed only in a Navigation level; the modifier data is
                // removed in any level.
                if (LevelManager.Instance.CurrentLevelType == LevelManager.LevelType.Navigation)
                    DBUtils.Instance.ModifiersManager.DestroyModifierObject(mod.ID);
                gameDB.Modifiers.Modifiers.Remove(mod);
            }

            gameDB.Modifiers.Shipwrecks.Shipwrecks.Remove(shipwreck);
        }

        gameDB.ActiveQuests.Quests.Remove(in_Quest);
    }

    public void Delivery_Remove()
    {
        Delivery delivery = gameDB.ActiveQuests.Deliveries.First(d => d.ID == in_Quest.IDRef);
        gameDB.ActiveQuests.Deliveries.Remove(delivery);

        gameDB.ActiveQuests.Quests.Remove(in_Quest);
    }

    /// <summary>
    /// The discovery record and the quest are removed whatever the status; the area flag is cleared
    /// only for unfinished quests.
    /// </summary>
    public void WhalingArea_Remove()
    {
        WhalingAreaDiscovery curDiscovery = gameDB.ActiveQuests.WhalingAreas.First(a => a.ID == in_Quest.IDRef);

        if (in_Quest.Status != QuestsSpecsDB.QuestStatusType.Success &&
            in_Quest.Status != QuestsSpecsDB.QuestStatusType.Completed)
        {
            WhalingAreaSpec curArea = null;

            if (curDiscovery.RealWhalingArea)
            {
                curArea = gameDB.Modifiers.WhalesInAreas.First(a => a.NewsAppearanceOrder == curDiscovery.IDRef);
            }
            else
            {
                curArea = gameDB.Modifiers.NonWhalingAreas.First(a => a.ID == curDiscovery.IDRef);
            }

            // Make area not used in a quest
            curArea.UsedInAQuest = false;
        }

        gameDB.ActiveQuests.WhalingAreas.Remove(curDiscovery);
        gameDB.ActiveQuests.Quests.Remove(in_Quest);
    }

    /// <summary>
    /// Every hired crew member and the captain with Vip status become WasVip, then all trivial
    /// quests are cleared, not only this one.
    /// </summary>
    public void Trivial_Remove()
    {
        CrewMember[] hiredMembers = gameDB.GetHiredCrewMembers();

        foreach (CrewMember member in hiredMembers)
        {
            if (member.VipStatus == CrewMember.VipType.Vip)
            {
                member.VipStatus = CrewMember.VipType.WasVip;
            }
        }

        if (gameDB.Captain.VipStatus == CrewMember.VipType.Vip)
        {
            gameDB.Captain.VipStatus = CrewMember.VipType.WasVip;
        }

        gameDB.ActiveQuests.TrivialQuests.Clear();
        gameDB.ActiveQuests.Quests.Remove(in_Quest);
    }
    #endregion
    #endregion

    /// <summary>
    /// Statuses are applied before steps, so a step queued in the same frame as a status change
    /// runs on the new status. For example, Going plus step 1 ends at Going step 0, then step 1.
    /// </summary>
    void LateUpdate()
    {
        // Change states and statuses
        ChangeQuestStatuses();
        ChangeQuestSteps();
    }
}
