/*
 * Tracks Steam achievements and stats for Ironman games. Awake builds one AchievementSpec per
 * AchievementType and one StatSpec per StatType. On each level load it picks the navigation or
 * harbor event manager and uses reflection to bind handler methods named
 * "<EventID>_<AchievementID>", taken from the inspector callback arrays. Update keeps requesting
 * stats from Steam until OnUserStatsReceived fills the specs and sets statsValid, then flushes
 * pending stores and runs each spec's UpdateCallback. Stat handlers add to local StatSpec values,
 * push them to Steam and fire StatChanged, while achievement handlers test a condition and call
 * UnlockAchievement. The shared in_Achievement field is rewritten by every handler and loop.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;
using Steamworks;

public class AchievementsManager : MonoBehaviour {

    /// <summary>
    /// Thresholds are public so they can be tuned in the Unity inspector, where serialized values
    /// take precedence over these initializers; each is compared with &gt;= against a stat or game
    /// value.
    /// </summary>
    public int MilesForWorldTour = 21600;
    public int DeliveryQuestsForDeliveryBoy = 10;
    public int SodomiteMenForLoveBoat = 5;
    public int CaptainLevelForCommander = 5;
    public int CaptainLevelForCaptain = 10;
    public int CaptainLevelForCommodore = 15;
    public int CaptainLevelForAdmiral = 20;
    public int CashForMoneyMaker = 10000;
    public int WhalesKilledForSeaOfBlood = 100;
    public int ShipwreckQuestsForTracker = 10;
    public int SafeDocksForBuilder = 10;
    public int SickMembersForQuarantine = 3;

    /// <summary>
    /// Each name is passed through ToString as the Steam achievement API name and also forms the
    /// second half of a reflected handler name, so renaming a value breaks both the Steam link and
    /// the handler lookup.
    /// </summary>
    public enum AchievementType
    {
		InstantJustice,
        NoQuarter,
        LearningPath,
        DeliveryBoy,
        FirstBlood,
        Circumnavigation,
        FullOptional,
        ExplorersLegacy,
        Quarantine,
        CheckList,
        SeaOfBlood,
        BigHunt,
        MasterOfMigrations,
        Tracker,
        LoveBoat,
        Commander,
        Captain,
        Commodore,
        Admiral,
        Redemption,
        MoneyMaker,
        FirstTrails,
        HaidaKnowledge,
        BusyBee,
        Builder
    }
    /// <summary>
    /// One StatSpec is built per value; handlers find their spec by StatID, so every stat handler
    /// below needs its value present here.
    /// </summary>
    public enum StatType
    {
        DeliveryQuests,
        ShipwreckQuests,
        MilesNavigated,
        SafeDocks,
        SpermWhalesKilled,
        BlueWhalesKilled,
        HumpbackWhalesKilled,
        GrayWhalesKilled,
        SouthernRightWhalesKilled,
        BowheadWhalesKilled,
        KillerWhalesKilled,
        NarwhalsKilled,
        SharksKilled
    }
    /// <summary>
    /// CheckList requires every stat listed in CreatureKilledStatTypes to be nonzero, and
    /// SeaOfBlood sums those that are not also listed in NonWhalesKilledStatTypes.
    /// </summary>
    public StatType[] CreatureKilledStatTypes;
    public StatType[] NonWhalesKilledStatTypes;

    /// <summary>
    /// Each entry pairs an event ID with an achievement ID; InitEvents turns the pair into a method
    /// name, and the Registered flag on the entry records whether that method is currently
    /// subscribed.
    /// </summary>
    public AchievementEventCallback[] EventCallbacks;
    public AchievementHarborEventCallback[] HarborEventCallbacks;
    public StatEventCallback[] StatEventCallbacks;
    public StatHarborEventCallback[] StatHarborEventCallbacks;

    /// <summary>
    /// Rebuilt by every Init call, so locally held Achieved flags and stat values are replaced by
    /// whatever Steam reports next.
    /// </summary>
    AchievementSpec[] achievements;
    StatSpec[] stats;
    CGameID gameID;
    
    /// <summary>
    /// Holds fractional miles between day changes, because the stat is only pushed as a whole
    /// number once per date change.
    /// </summary>
    float milesNavigatedToday = 0f;
    /// <summary>
    /// statsRequested stops repeat requests once Steam has accepted one, and statsValid gates
    /// Update until a successful stats callback.
    /// </summary>
    bool statsRequested;
    bool statsValid;
    /// <summary>
    /// Set by UnlockAchievement and cleared only when StoreStats succeeds, so a failed store is
    /// retried on the next frame.
    /// </summary>
    bool storeStats;

    public QuestManager questManager;
    public bool DebugGui;
    
    /// <summary>
    /// Overwritten by every handler and by both loops that invoke spec callbacks; it holds
    /// whichever achievement was set last, not a per-call value.
    /// </summary>
    AchievementSpec in_Achievement;

    /// <summary>
    /// The Steamworks.NET callback objects are kept in fields because the registration lasts only
    /// as long as the object stays alive.
    /// </summary>
    protected Callback<UserStatsReceived_t> userStatsReceivedCallback;
    protected Callback<UserAchievementStored_t> userAchievementStoredCallback;
    protected Callback<UserStatsStored_t> userStatsStoredCallback;
    
    SimulationEventManager simEventManager;
    HarborEventManager harborEventManager;

    GameDB gameDB;
    GameStaticDB gameStaticDB;

    /// <summary>
    /// Building the specs this early lets OnLevelLoaded and Update find them before Steam has
    /// answered.
    /// </summary>
    void Awake () {
        Init();
    }
    
    /// <summary>
    /// Enum.GetValues returns the values in declaration order, so the arrays follow the enums;
    /// calling this again discards all locally held Achieved and Value data.
    /// </summary>
    void Init () {
        achievements = Enum.GetValues(typeof(AchievementType)).Cast<AchievementType>().Select(a => new AchievementSpec(a, this)).ToArray();
        stats = Enum.GetValues(typeof(StatType)).Cast<StatType>().Select(s => new StatSpec(s)).ToArray();
    }

    /// <summary>
    /// For each unregistered entry, Unity's GetValidMethodInfo looks on this component for a
    /// parameterless method named EventID_AchievementID, e.g. CombatFinished + NoQuarter gives
    /// CombatFinished_NoQuarter, and wraps it as an EventDelegate. If no method matches, the entry
    /// stays unregistered and is tried again on the next call. Entries that are already registered
    /// are skipped, so repeated calls never subscribe twice.
    /// </summary>
    void InitEvents ()
    {
        MethodInfo minfo;

        // Only the manager for the current level type is non-null, so entries for the other
        // manager stay unregistered until a level of that type loads.
        if (simEventManager != null)
        {
            foreach (AchievementEventCallback cb in EventCallbacks)
            {
                if (!cb.Registered)
                {
                    minfo = UnityEngine.Events.UnityEventBase.GetValidMethodInfo(this, cb.EventID.ToString() + "_" + cb.AchievementID.ToString(), new Type[] { });
                    if (minfo != null)
                    {
                        cb.Delegate = (EventManager.EventDelegate)Delegate.CreateDelegate(typeof(EventManager.EventDelegate), this, minfo);
                        simEventManager.RegisterTo(cb.Delegate, (int)cb.EventID);
                        cb.Registered = true;
                    }
                    else
                    {
                        cb.Registered = false;
                    }
                }
            }
            // For the stat handlers to be found, an entry's AchievementID must render as the stat
            // half of the name, e.g. ShipMoved + MilesNavigated.
            foreach (StatEventCallback cb in StatEventCallbacks)
            {
                if (!cb.Registered)
                {
                    minfo = UnityEngine.Events.UnityEventBase.GetValidMethodInfo(this, cb.EventID.ToString() + "_" + cb.AchievementID.ToString(), new Type[] { });
                    if (minfo != null)
                    {
                        cb.Delegate = (EventManager.EventDelegate)Delegate.CreateDelegate(typeof(EventManager.EventDelegate), this, minfo);
                        simEventManager.RegisterTo(cb.Delegate, (int)cb.EventID);
                        cb.Registered = true;
                    }
                    else
                    {
                        cb.Registered = false;
                    }
                }
            }
           
        }
        // Harbor entries are bound to harborEventManager; the registration steps are otherwise the
        // same as for the simulation entries.
        if (harborEventManager != null)
        {
            foreach (AchievementHarborEventCallback cb in HarborEventCallbacks)
            {
                if (!cb.Registered)
                {
                    minfo = UnityEngine.Events.UnityEventBase.GetValidMethodInfo(this, cb.EventID.ToString() + "_" + cb.AchievementID.ToString(), new Type[] { });
                    if (minfo != null)
                    {
                        cb.Delegate = (EventManager.EventDelegate)Delegate.CreateDelegate(typeof(EventManager.EventDelegate), this, minfo);
                        harborEventManager.RegisterTo(cb.Delegate, (int)cb.EventID);
                        cb.Registered = true;
                    }
                    else
                    {
                        cb.Registered = false;
                    }
                }
            }
            foreach (StatHarborEventCallback cb in StatHarborEventCallbacks)
            {
                if (!cb.Registered)
                {
                    minfo = UnityEngine.Events.UnityEventBase.GetValidMethodInfo(this, cb.EventID.ToString() + "_" + cb.AchievementID.ToString(), new Type[] { });
                    if (minfo != null)
                    {
                        cb.Delegate = (EventManager.EventDelegate)Delegate.CreateDelegate(typeof(EventManager.EventDelegate), this, minfo);
                        harborEventManager.RegisterTo(cb.Delegate, (int)cb.EventID);
                        cb.Registered = true;
                    }
                    else
                    {
                        cb.Registered = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Caches the databases and rebinds events for the new scene. Non-Ironman games return before
    /// any binding, so nothing is tracked for them.
    /// </summary>
    void OnLevelLoaded () {

        gameDB = LevelManager.Instance.gameDB;
        gameStaticDB = LevelManager.Instance.gameStaticDB;

        if (!gameDB.Ironman) return;

        // Clearing the other manager keeps registrations and the Fire calls in stat handlers aimed
        // at the current scene's manager.
        if (LevelManager.Instance.CurrentLevelType==LevelManager.LevelType.Navigation)
        {
            simEventManager = FindObjectOfType<SimulationEventManager>();
            harborEventManager = null;
        }
        else if (LevelManager.Instance.CurrentLevelType==LevelManager.LevelType.Harbor)
        {
            harborEventManager = FindObjectOfType<HarborEventManager>();
            simEventManager = null;
        }
        else
        {
            harborEventManager = null;
            simEventManager = null;
        }

        // Guards against handlers running on a null array if Awake's specs were cleared.
        if (achievements==null)
        {
            Init();
        }

        InitEvents();

        // in_Achievement is set before each invocation, so it names the spec whose callback is
        // running.
        foreach (var ach in achievements)
        {
            in_Achievement = ach;
            in_Achievement.OnLevelLoadedCallback.Invoke();
        }
    }

    /// <summary>
    /// Unsubscribes every registered entry and resets its flag so the next InitEvents binds again
    /// against the new scene's manager. It uses the manager references saved by the last
    /// OnLevelLoaded.
    /// </summary>
    void OnLevelUnloaded ()
    {
        foreach (AchievementEventCallback cb in EventCallbacks)
        {
            if (cb.Registered)
            {
                simEventManager.UnregisterTo(cb.Delegate, (int)cb.EventID);
                cb.Registered = false;
            }
        }
        foreach (AchievementHarborEventCallback cb in HarborEventCallbacks)
        {
            if (cb.Registered)
            {
                harborEventManager.UnregisterTo(cb.Delegate, (int)cb.EventID);
                cb.Registered = false;
            }
        }
                
        foreach (StatEventCallback cb in StatEventCallbacks)
        {
            if (cb.Registered)
            {
                simEventManager.UnregisterTo(cb.Delegate, (int)cb.EventID);
                cb.Registered = false;
            }
        }
        foreach (StatHarborEventCallback cb in StatHarborEventCallbacks)
        {
            if (cb.Registered)
            {
                harborEventManager.UnregisterTo(cb.Delegate, (int)cb.EventID);
                cb.Registered = false;
            }
        }
    }

    /// <summary>
    /// When Steam is not initialized, no callbacks are created and gameID keeps its default, so
    /// stats are never received. Resetting both flags makes Update request fresh stats after
    /// re-enabling.
    /// </summary>
    void OnEnable () {

        if (!SteamManager.Initialized) return;

        gameID = new CGameID(SteamUtils.GetAppID());

        userStatsReceivedCallback = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        userAchievementStoredCallback = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
        userStatsStoredCallback = Callback<UserStatsStored_t>.Create(OnUserStatsStored);

        statsRequested = false;
        statsValid = false;
    }
    
    /// <summary>
    /// The order matters: request stats until Steam accepts the request, wait for a valid stats
    /// callback, flush any pending store, then let each spec run its per-frame check.
    /// </summary>
    void Update () {

        if (!SteamManager.Initialized) { return; }

        if (!gameDB.Ironman) { return; }
        
        if (!statsRequested) {
            // Stays false while RequestCurrentStats fails, so the request is retried every frame.
            statsRequested = SteamUserStats.RequestCurrentStats();
        }

        if (!statsValid) { return; }
        
        if (storeStats)
        {
            // StoreStats returning true clears the flag; a false result leaves it set for the next
            // frame.
            storeStats = !SteamUserStats.StoreStats();
        }

        if (achievements==null)
        {
            Init();
            InitEvents();
        }

        foreach (var ach in achievements) {
            in_Achievement = ach;
            in_Achievement.UpdateCallback.Invoke();
        }
    }

    /// <summary>
    /// Marks the spec achieved locally first, which makes every handler's early return stop repeat
    /// unlocks even when Steam is unavailable; the actual upload is left to Update through
    /// storeStats.
    /// </summary>
    void UnlockAchievement (AchievementSpec achievement)
    {
        achievement.Achieved = true;

        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement(achievement.AchievementID.ToString());
        }
        
        storeStats = true;
    }

    /// <summary>
    /// Ignores callbacks for other app IDs. On success it rebuilds the specs, binds any missing
    /// events, then copies Steam's achieved flags, display names and stat values into them.
    /// statsValid is set even if single lookups fail, so those entries stay unachieved or
    /// unreceived.
    /// </summary>
    void OnUserStatsReceived (UserStatsReceived_t pCallback) {

        if (!SteamManager.Initialized) { return; }
        
        if ((ulong)gameID == pCallback.m_nGameID) {
            if (pCallback.m_eResult == EResult.k_EResultOK) {
                
                Debug.Log("Received stats and achievements from Steam\n");
                
                Init();
                InitEvents();

                foreach (var ach in achievements) {

                    // The out argument writes Steam's flag straight into the spec's Achieved
                    // field.
                    bool success = SteamUserStats.GetAchievement(ach.AchievementID.ToString(), out ach.Achieved);

                    if (success) {
                        ach.Name = SteamUserStats.GetAchievementDisplayAttribute(ach.AchievementID.ToString(), "name");
                    }
                    else {
                        Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.AchievementID + "\nIs it registered in the Steam Partner site?");
                    }
                }

                foreach (var stat in stats) {
                    if (SteamUserStats.GetStat(stat.Name, out stat.Value)) {
                        // ValueReceived gates every stat handler and stat-based achievement, so a
                        // stat that failed to load is never incremented or overwritten with a
                        // local count.
                        stat.ValueReceived = true;
                    }
                    else {
                        Debug.LogWarning("SteamUserStats.GetStat failed for Stat " + stat.Name + "\nIs it registered in the Steam Partner site?");
                    }
                }
                
                statsValid = true;
            }
            else {
                Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    /// <summary>
    /// In Steamworks, k_EResultInvalidParam on a store means some values were rejected and Steam's
    /// current values should be reloaded. This is done by faking a successful UserStatsReceived_t
    /// for this game and running the normal receive path.
    /// </summary>
    void OnUserStatsStored (UserStatsStored_t callback) {

        if ((ulong)gameID == callback.m_nGameID) {

            if (callback.m_eResult == EResult.k_EResultInvalidParam) {
                
                Debug.Log("StoreStats - some failed to validate");
                UserStatsReceived_t userStatsReceived = new UserStatsReceived_t();
                userStatsReceived.m_eResult = EResult.k_EResultOK;
                userStatsReceived.m_nGameID = (ulong)gameID;
                
                OnUserStatsReceived(userStatsReceived);
            }
            else if (callback.m_eResult != EResult.k_EResultOK) {
                Debug.Log("StoreStats - failed, " + callback.m_eResult);
            }
        }
    }

    /// <summary>
    /// Steam reports m_nMaxProgress as 0 for a full unlock and nonzero for a progress notification;
    /// this handler only logs either case.
    /// </summary>
    void OnAchievementStored (UserAchievementStored_t pCallback) {

        if ((ulong)gameID == pCallback.m_nGameID) {

            if (pCallback.m_nMaxProgress == 0) {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            }
            else {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }

    /// <summary>
    /// Debug overlay enabled by DebugGui: stat values at top left and achieved IDs in a 300-pixel
    /// column on the right edge.
    /// </summary>
    void OnGUI () {

        if (!DebugGui) return;

        if (!SteamManager.Initialized) {
            GUILayout.Label("Steamworks not Initialized");
            return;
        }
        
        foreach (var stat in stats) {
            GUILayout.Label(stat.Name + ": " + stat.Value);
        }

        GUILayout.BeginArea(new Rect(Screen.width - 300, 0, 300, 800));
        
        foreach (var ach in achievements) {
            if (ach.Achieved)
            {
                GUILayout.Label(ach.AchievementID.ToString());
            }
        }
        
        // ResetAllStats(true) also clears achievements; the following request makes
        // OnUserStatsReceived reload the reset values.
        if (GUILayout.Button("RESET STATS AND ACHIEVEMENTS")) {
            SteamUserStats.ResetAllStats(true);
            SteamUserStats.RequestCurrentStats();
        }

        GUILayout.EndArea();
    }

    /// <summary>
    /// Takes the enemy actors killed on the current combat turn and unlocks if any of them issued a
    /// kill on the previous turn. For example, if enemy 7 kills a crewman on turn 3 and is killed
    /// on turn 4, the check succeeds on turn 4. Distinct removes repeated target IDs, and IDs with
    /// no matching actor or a non-enemy side are dropped.
    /// </summary>
    void CombatEventAdded_InstantJustice ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.InstantJustice);
        if (in_Achievement.Achieved) return;

        NewCombatManager combatManager = FindObjectOfType<NewCombatManager>();
        NewCombatHistory combatHistory = combatManager.History;
        List<CombatHistoryItem> killedItems = combatHistory.Items.Where(i => i.Turn==combatManager.Turn && i.Item==NewCombatHistory.ItemType.Killed).ToList();
        List<NewCombatActor> killedActors = killedItems.SelectMany(i => i.IDTargets).Distinct().Select(t => combatManager.Actors.FirstOrDefault(a => a.ID==t)).Where(a => a!=null && a.Side==NewCombatManager.CombatSide.Enemy).ToList();

        foreach (var curDeadEnemy in killedActors)
        {
            List<CombatHistoryItem> combatItems = combatHistory.Items.Where(i => i.Turn==combatManager.Turn-1 && i.Item==NewCombatHistory.ItemType.Killed && i.IDIssuer==curDeadEnemy.ID).ToList();
            if (combatItems.Count>0)
            {
                UnlockAchievement(in_Achievement);
                return;
            }
        }
    }

    /// <summary>
    /// Reads the most recent combat in gameDB history, so at least one combat must be recorded; it
    /// unlocks on a win in which at least one Pirate actor died.
    /// </summary>
    void CombatFinished_NoQuarter ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.NoQuarter);
        if (in_Achievement.Achieved) return;

        CombatItem lastCombatItem = gameDB.CombatHistory.Combats.Last();

        if (lastCombatItem.DeadActors2.FirstOrDefault(a => a.Actor==NewCombatActorSpec.ActorType.Pirate)!=null
            && lastCombatItem.Outcome2==NewCombatManager.CombatResult.Win)
        {
            UnlockAchievement(in_Achievement);
        }
    }

    /// <summary>
    /// Runs only on navigation levels. It records the IDs of hired crew who are currently cabin
    /// boys in a saved list, skipping IDs already stored, and first drops IDs of members no longer
    /// hired.
    /// </summary>
    void LevelLoaded_LearningPath ()
    {
        if (LevelManager.Instance.CurrentLevelType!=LevelManager.LevelType.Navigation) return;

        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.LearningPath);
        if (in_Achievement.Achieved) return;

        List<CrewMember> miniMembers = gameDB.GetHiredCrewMembers().Where(m => m.Class==CrewClassDB.ClassType.CabinBoy && !gameDB.Achievements.HiredWhenCabinBoys.Contains(m.ID)).ToList();
        gameDB.Achievements.HiredWhenCabinBoys.RemoveAll(m => !gameDB.HiredCrew.Contains(m));
        gameDB.Achievements.HiredWhenCabinBoys.AddRange(miniMembers.Select(m => m.ID));
    }

    /// <summary>
    /// Unlocks once any member recorded while a cabin boy has level exactly 10.
    /// </summary>
    void MemberLevelUp_LearningPath ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.LearningPath);
        if (in_Achievement.Achieved) return;

        var maxMembers = gameDB.Achievements.HiredWhenCabinBoys.Count(m => DBUtils.Instance.GetLevel(m)==10);

        if (maxMembers>0)
        {
            UnlockAchievement(in_Achievement);
        }
    }

    /// <summary>
    /// Stat-based checks return until Steam has delivered the stat, so a default value cannot
    /// trigger an unlock.
    /// </summary>
    void StatChanged_DeliveryBoy ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.DeliveryBoy);
        if (in_Achievement.Achieved) return;
        
        StatSpec stat = stats.First(s => s.StatID==StatType.DeliveryQuests);
        if (!stat.ValueReceived) return;

        if (stat.Value >= DeliveryQuestsForDeliveryBoy)
        {
            UnlockAchievement(in_Achievement);
        }
    }
    /// <summary>
    /// Unlocks on a won combat in which any dead actor has the SeaCreature category, as reported by
    /// the combat manager's utilities.
    /// </summary>
    void CombatFinished_FirstBlood ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.FirstBlood);
        if (in_Achievement.Achieved) return;

        NewCombatManager combatManager = FindObjectOfType<NewCombatManager>();
        CombatItem lastCombatItem = gameDB.CombatHistory.Combats.Last();

        if (lastCombatItem.DeadActors2.FirstOrDefault(a => combatManager.CombatUtils.GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.SeaCreature))!=null
            && lastCombatItem.Outcome2==NewCombatManager.CombatResult.Win)
        {
            UnlockAchievement(in_Achievement);
        }
    }

    /// <summary>
    /// MilesNavigated only grows on date changes, so this unlock can trail the actual distance by
    /// up to one in-game day.
    /// </summary>
    void StatChanged_Circumnavigation ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.Circumnavigation);
        if (in_Achievement.Achieved) return;
        
        StatSpec stat = stats.First(s => s.StatID==StatType.MilesNavigated);
        if (!stat.ValueReceived) return;

        if (stat.Value >= MilesForWorldTour)
        {
            UnlockAchievement(in_Achievement);
        }
    }

    /// <summary>
    /// Navigation levels only; every one of the first ten ship upgrade slots must be at level 5 or
    /// higher, and one lower slot returns early.
    /// </summary>
    void LevelLoaded_FullOptional ()
    {
        if (LevelManager.Instance.CurrentLevelType!=LevelManager.LevelType.Navigation) return;

        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.FullOptional);
        if (in_Achievement.Achieved) return;

        for (int n = 0; n < 10; n++)
        {
            if (gameDB.Ship.UpgradeLevels[n] < 5) return;
        }

        UnlockAchievement(in_Achievement);
    }

    /// <summary>
    /// Unlocks when no side quest with Number 4 remains uncompleted, which also holds when no such
    /// quest exists. Every active quest's type needs a spec, because First throws otherwise.
    /// </summary>
    void QuestChanged_ExplorersLegacy ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.ExplorersLegacy);
        if (in_Achievement.Achieved) return;

        if( gameDB.ActiveQuests.Quests.Count(
            q => gameStaticDB.QuestSpecs.Specs.First(s => s.Type==q.Type).Category == QuestsSpecsDB.QuestCategoryType.Side
            && q.Status != QuestsSpecsDB.QuestStatusType.Completed && q.Number==4) == 0)
        {
            UnlockAchievement(in_Achievement);
        }
    }

    /// <summary>
    /// Unlocks when the harbor manager's last fired members include anyone with at least one state;
    /// a null list skips the check.
    /// </summary>
    void GUIClosed_Quarantine_OLD ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.Quarantine);
        if (in_Achievement.Achieved) return;

        HarborGameManager harborGameManager = FindObjectOfType<HarborGameManager>();

		if (harborGameManager.lastFiredMembers!=null)
		{
	        if (harborGameManager.lastFiredMembers.Count(m => m.States.Count > 0) > 0)
	        {
	            UnlockAchievement(in_Achievement);
	        }
		}
    }

    /// <summary>
    /// Harbor levels only. Counts hired crew plus the extra ID -1 whose state list is non-empty;
    /// for example, two sick crew plus -1 with a state gives 3, which meets the default threshold
    /// of 3.
    /// </summary>
    void LevelLoaded_Quarantine ()
    {
        if (LevelManager.Instance.CurrentLevelType!=LevelManager.LevelType.Harbor) return;

        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.Quarantine);
        if (in_Achievement.Achieved) return;

        List<int> miniMember = new List<int>(gameDB.HiredCrew);
        miniMember.Add(-1);

        int sickMembers = miniMember.Count(m => DBUtils.Instance.GetStates(m).Count > 0);

        if (sickMembers >= SickMembersForQuarantine)
        {
            UnlockAchievement(in_Achievement);
        }
    }

    /// <summary>
    /// Every configured kill stat must be received and nonzero; one zero or unreceived stat
    /// returns. If CreatureKilledStatTypes is empty, the loop is skipped and the achievement
    /// unlocks.
    /// </summary>
    void StatChanged_CheckList ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.CheckList);
        if (in_Achievement.Achieved) return;
        
        StatSpec[] killStatSpecs = stats.Where(s => CreatureKilledStatTypes.Contains(s.StatID)).ToArray();

        foreach (var stat in killStatSpecs)
        {
            if (!stat.ValueReceived || stat.Value==0)
            {
                return;
            }
        }

        UnlockAchievement(in_Achievement);
    }

    /// <summary>
    /// Sums the qualifying kill stats, counting unreceived ones as zero; for example, 60 sperm plus
    /// 40 blue whales gives 100, which meets the default of 100.
    /// </summary>
    void StatChanged_SeaOfBlood ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.SeaOfBlood);
        if (in_Achievement.Achieved) return;
        
        StatSpec[] killStatSpecs = stats.Where(s => CreatureKilledStatTypes.Contains(s.StatID) && !NonWhalesKilledStatTypes.Contains(s.StatID)).ToArray();

        int whalesKilled = 0;
        foreach (var stat in killStatSpecs)
        {
            if (stat.ValueReceived)
            {
                whalesKilled += stat.Value;
            }
        }
        
        if (whalesKilled >= WhalesKilledForSeaOfBlood)
        {
            UnlockAchievement(in_Achievement);
        }
    }
    
    /// <summary>
    /// Like FirstBlood, but the dead sea creature must have Level exactly 4.
    /// </summary>
    void CombatFinished_BigHunt ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.BigHunt);
        if (in_Achievement.Achieved) return;

        NewCombatManager combatManager = FindObjectOfType<NewCombatManager>();
        CombatItem lastCombatItem = gameDB.CombatHistory.Combats.Last();
        
        if (lastCombatItem.DeadActors2.FirstOrDefault(a => a.Level==4 && combatManager.CombatUtils.GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.SeaCreature))!=null
            && lastCombatItem.Outcome2==NewCombatManager.CombatResult.Win)
        {
            UnlockAchievement(in_Achievement);
        }
    }
    
    /// <summary>
    /// Unlocks when no hidden whale feeding, mating or migration modifier is left, which also holds
    /// if there were none at all.
    /// </summary>
    void DateChanged_MasterOfMigrations ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.MasterOfMigrations);
        if (in_Achievement.Achieved) return;
        
        if (gameDB.Modifiers.Modifiers
            .Count(m => !m.Visible && (m.Type==ModifierInfo.ModifierType.WhaleFeedingArea || m.Type==ModifierInfo.ModifierType.WhaleMatingArea || m.Type==ModifierInfo.ModifierType.WhaleMigrationRoute))==0)
        {
            UnlockAchievement(in_Achievement);
        }
    }

    /// <summary>
    /// Compares the ShipwreckQuests stat with ShipwreckQuestsForTracker once it has been received.
    /// </summary>
    void StatChanged_Tracker ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.Tracker);
        if (in_Achievement.Achieved) return;
        
        StatSpec stat = stats.First(s => s.StatID==StatType.ShipwreckQuests);
        if (!stat.ValueReceived) return;

        if (stat.Value >= ShipwreckQuestsForTracker)
        {
            UnlockAchievement(in_Achievement);
        }
    }
    
    /// <summary>
    /// Counts crew that DBUtils reports with the trait checked here against SodomiteMenForLoveBoat.
    /// </summary>
    void EventHappened_LoveBoat ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.LoveBoat);
        if (in_Achievement.Achieved) return;
        
        if (DBUtils.Instance.GetMembersWithTrait(CrewTraitSpecsDB.CrewTraitType.Sodomite).Count >= SodomiteMenForLoveBoat)
        {
            UnlockAchievement(in_Achievement);
        }
    }

    /// <summary>
    /// Each rank handler tests its own level independently, so one level-up event from 4 to 12
    /// unlocks both Commander and Captain if both entries are registered.
    /// </summary>
    void CaptainLevelUp_Commander ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.Commander);
        if (in_Achievement.Achieved) return;

        if (DBUtils.Instance.GetCaptainLevel() >= 5)
        {
            UnlockAchievement(in_Achievement);
        }
    }

    void CaptainLevelUp_Captain ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.Captain);
        if (in_Achievement.Achieved) return;
        
        if (DBUtils.Instance.GetCaptainLevel() >= 10)
        {
            UnlockAchievement(in_Achievement);
        }
    }

    void CaptainLevelUp_Commodore ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.Commodore);
        if (in_Achievement.Achieved) return;

        if (DBUtils.Instance.GetCaptainLevel() >= 15)
        {
            UnlockAchievement(in_Achievement);
        }
    }

    void CaptainLevelUp_Admiral ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.Admiral);
        if (in_Achievement.Achieved) return;
        
        if (DBUtils.Instance.GetCaptainLevel() >= 20)
        {
            UnlockAchievement(in_Achievement);
        }
    }
    
    /// <summary>
    /// Unlocks whenever the combat utilities report IsMobyDickDead, without looking at the combat
    /// outcome.
    /// </summary>
    void CombatFinished_Redemption ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.Redemption);
        if (in_Achievement.Achieved) return;

        NewCombatUtils combatUtils = FindObjectOfType<NewCombatUtils>();

        if (combatUtils.IsMobyDickDead())
        {
            UnlockAchievement(in_Achievement);
        }
    }

    /// <summary>
    /// Compares current cash, not money earned over time, with CashForMoneyMaker.
    /// </summary>
    void MoneyChanged_MoneyMaker ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.MoneyMaker);
        if (in_Achievement.Achieved) return;
        
        if (gameDB.Captain.Cash >= CashForMoneyMaker)
        {
            UnlockAchievement(in_Achievement);
        }
    }

    /// <summary>
    /// Expects main quest 1 to be among the active quests, since First throws if none matches;
    /// unlocks once its status is Completed.
    /// </summary>
    void QuestChanged_FirstTrails ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.FirstTrails);
        if (in_Achievement.Achieved) return;

        var quest = gameDB.ActiveQuests.Quests.First(q => gameStaticDB.QuestSpecs.Specs.First(s => s.Type==q.Type).Category==QuestsSpecsDB.QuestCategoryType.Main && q.Number==1);
        if (quest.Status == QuestsSpecsDB.QuestStatusType.Completed)
        {
            UnlockAchievement(in_Achievement);
        }
    }

    /// <summary>
    /// Same lookup as FirstTrails, but for main quest number 6.
    /// </summary>
    void QuestChanged_HaidaKnowledge ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.HaidaKnowledge);
        if (in_Achievement.Achieved) return;
        
        var quest = gameDB.ActiveQuests.Quests.First(q => gameStaticDB.QuestSpecs.Specs.First(s => s.Type==q.Type).Category==QuestsSpecsDB.QuestCategoryType.Main && q.Number==6);
        if (quest.Status == QuestsSpecsDB.QuestStatusType.Completed)
        {
            UnlockAchievement(in_Achievement);
        }
    }

    /// <summary>
    /// Runs on any level type; unlocks once no city harbor is left unvisited, including when the
    /// list is empty.
    /// </summary>
    void LevelLoaded_BusyBee ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.BusyBee);
        if (in_Achievement.Achieved) return;

        if (gameDB.CityHarbors.Cities.FirstOrDefault(c => !c.Visited) == null)
        {
            UnlockAchievement(in_Achievement);
        }
    }

    /// <summary>
    /// Compares the SafeDocks stat with SafeDocksForBuilder once it has been received.
    /// </summary>
    void StatChanged_Builder ()
    {
        in_Achievement = achievements.First(a => a.AchievementID==AchievementType.Builder);
        if (in_Achievement.Achieved) return;
        
        StatSpec stat = stats.First(s => s.StatID==StatType.SafeDocks);
        if (!stat.ValueReceived) return;

        if (stat.Value >= SafeDocksForBuilder)
        {
            UnlockAchievement(in_Achievement);
        }
    }

    /// <summary>
    /// Counts delivery quests among active quests whose IDs are in RewardedQuests when the call
    /// runs, adds them to the stat, and uploads right away. Firing the harbor StatChanged event
    /// lets the stat-based achievement checks run again; this needs a harbor level so
    /// harborEventManager is set.
    /// </summary>
    void QuestRewarded_DeliveryQuests ()
    {
        StatSpec stat = stats.First(s => s.StatID==StatType.DeliveryQuests);
        if (!stat.ValueReceived) return;
        
        List<Quest> quests = gameDB.ActiveQuests.Quests.Where(
            q => gameDB.ActiveQuests.RewardedQuests.Contains(q.ID))
            .ToList();

        int nDelivery = quests.Count(q => q.Type==QuestsSpecsDB.QuestType.Delivery);
        if (nDelivery > 0)
        {
            stat.Value += nDelivery;
            SteamUserStats.SetStat(stat.Name, stat.Value);
            SteamUserStats.StoreStats();
            harborEventManager.Fire((int)HarborEventManager.EventType.StatChanged);
        }
    }

    /// <summary>
    /// Shipwreck counterpart of the delivery counter; it uses the same rewarded-quest filter and
    /// the same upload and StatChanged sequence.
    /// </summary>
    void QuestRewarded_ShipwreckQuests ()
    {
        StatSpec stat = stats.First(s => s.StatID==StatType.ShipwreckQuests);
        if (!stat.ValueReceived) return;
        
        List<Quest> quests = gameDB.ActiveQuests.Quests.Where(
            q => gameDB.ActiveQuests.RewardedQuests.Contains(q.ID))
            .ToList();

        int nShipwreck = quests.Count(q => q.Type==QuestsSpecsDB.QuestType.Shipwreck);
        if (nShipwreck > 0)
        {
            stat.Value += nShipwreck;
            SteamUserStats.SetStat(stat.Name, stat.Value);
            SteamUserStats.StoreStats();
            harborEventManager.Fire((int)HarborEventManager.EventType.StatChanged);
        }
    }

    /// <summary>
    /// Adds the distance covered in one physics step: the ship speed in knots is converted to miles
    /// per second and multiplied by fixedDeltaTime, e.g. 0.5 miles/s × 0.02 s adds 0.01 miles. It
    /// assumes it runs once per fixed step.
    /// </summary>
    void ShipMoved_MilesNavigated ()
    {
        StatSpec stat = stats.First(s => s.StatID==StatType.MilesNavigated);
        if (!stat.ValueReceived) return;

        float shipSpeed = DBUtils.Instance.GetShipSpeed(); 
        float speed = gameStaticDB.KnotsToMilesPerSec(shipSpeed) * Time.fixedDeltaTime;

        milesNavigatedToday += speed;
    }

    /// <summary>
    /// Rounds the day's total to whole miles, e.g. 12.6 becomes 13, then resets the total, so the
    /// fraction is not carried over. A total under 0.5 adds nothing but is still reset.
    /// </summary>
    void DateChanged_MilesNavigated ()
    {
        StatSpec stat = stats.First(s => s.StatID==StatType.MilesNavigated);
        if (!stat.ValueReceived) return;

        if (milesNavigatedToday > 0)
        {
            stat.Value += Mathf.RoundToInt(milesNavigatedToday);

            milesNavigatedToday = 0;
            SteamUserStats.SetStat(stat.Name, stat.Value);
            SteamUserStats.StoreStats();
            simEventManager.Fire((int)SimulationEventManager.EventType.StatChanged);
        }
    }

    /// <summary>
    /// Each safe dock event adds exactly one, and the stat is uploaded and StatChanged fired right
    /// away.
    /// </summary>
    void SafeDockCreated_SafeDocks ()
    {
        StatSpec stat = stats.First(s => s.StatID==StatType.SafeDocks);
        if (!stat.ValueReceived) return;
        
        stat.Value++;
        SteamUserStats.SetStat(stat.Name, stat.Value);
        SteamUserStats.StoreStats();
        simEventManager.Fire((int)SimulationEventManager.EventType.StatChanged);
    }

    /// <summary>
    /// Counts SpermWhale actors among the dead in the latest combat, whatever the outcome, and adds
    /// them to the stat. The upload and StatChanged fire happen even when the count is zero. The
    /// other kill handlers below follow this pattern with their own actor type.
    /// </summary>
    void CombatFinished_SpermWhalesKilled ()
    {
        StatSpec stat = stats.First(s => s.StatID==StatType.SpermWhalesKilled);
        if (!stat.ValueReceived) return;

        CombatItem lastCombatItem = gameDB.CombatHistory.Combats.Last();
        int whalesKilled = lastCombatItem.DeadActors2.Count(a => a.Actor==NewCombatActorSpec.ActorType.SpermWhale);
        stat.Value += whalesKilled;
        SteamUserStats.SetStat(stat.Name, stat.Value);
        SteamUserStats.StoreStats();
        simEventManager.Fire((int)SimulationEventManager.EventType.StatChanged);
    }

    /// <summary>
    /// Same pattern as the sperm whale counter, filtered on BlueWhale actors.
    /// </summary>
    void CombatFinished_BlueWhalesKilled ()
    {
        StatSpec stat = stats.First(s => s.StatID==StatType.BlueWhalesKilled);
        if (!stat.ValueReceived) return;

        CombatItem lastCombatItem = gameDB.CombatHistory.Combats.Last();
        int whalesKilled = lastCombatItem.DeadActors2.Count(a => a.Actor==NewCombatActorSpec.ActorType.BlueWhale);
        stat.Value += whalesKilled;
        SteamUserStats.SetStat(stat.Name, stat.Value);
        SteamUserStats.StoreStats();
        simEventManager.Fire((int)SimulationEventManager.EventType.StatChanged);
    }
    void CombatFinished_HumpbackWhalesKilled ()
    {
        StatSpec stat = stats.First(s => s.StatID==StatType.HumpbackWhalesKilled);
        if (!stat.ValueReceived) return;

        CombatItem lastCombatItem = gameDB.CombatHistory.Combats.Last();
        int whalesKilled = lastCombatItem.DeadActors2.Count(a => a.Actor==NewCombatActorSpec.ActorType.HumpbackWhale);
        stat.Value += whalesKilled;
        SteamUserStats.SetStat(stat.Name, stat.Value);
        SteamUserStats.StoreStats();
        simEventManager.Fire((int)SimulationEventManager.EventType.StatChanged);
    }
    /// <summary>
    /// Same pattern, filtered on GrayWhale actors.
    /// </summary>
    void CombatFinished_GrayWhalesKilled ()
    {
        StatSpec stat = stats.First(s => s.StatID==StatType.GrayWhalesKilled);
        if (!stat.ValueReceived) return;

        CombatItem lastCombatItem = gameDB.CombatHistory.Combats.Last();
        int whalesKilled = lastCombatItem.DeadActors2.Count(a => a.Actor==NewCombatActorSpec.ActorType.GrayWhale);
        stat.Value += whalesKilled;
        SteamUserStats.SetStat(stat.Name, stat.Value);
        SteamUserStats.StoreStats();
        simEventManager.Fire((int)SimulationEventManager.EventType.StatChanged);
    }
    void CombatFinished_SouthernRightWhalesKilled ()
    {
        StatSpec stat = stats.First(s => s.StatID==StatType.SouthernRightWhalesKilled);
        if (!stat.ValueReceived) return;

        CombatItem lastCombatItem = gameDB.CombatHistory.Combats.Last();
        int whalesKilled = lastCombatItem.DeadActors2.Count(a => a.Actor==NewCombatActorSpec.ActorType.SouthernRightWhale);
        stat.Value += whalesKilled;
        SteamUserStats.SetStat(stat.Name, stat.Value);
        SteamUserStats.StoreStats();
        simEventManager.Fire((int)SimulationEventManager.EventType.StatChanged);
    }
    void CombatFinished_BowheadWhalesKilled ()
    {
        StatSpec stat = stats.First(s => s.StatID==StatType.BowheadWhalesKilled);
        if (!stat.ValueReceived) return;

        CombatItem lastCombatItem = gameDB.CombatHistory.Combats.Last();
        int whalesKilled = lastCombatItem.DeadActors2.Count(a => a.Actor==NewCombatActorSpec.ActorType.BowheadWhale);
        stat.Value += whalesKilled;
        SteamUserStats.SetStat(stat.Name, stat.Value);
        SteamUserStats.StoreStats();
        simEventManager.Fire((int)SimulationEventManager.EventType.StatChanged);
    }
    /// <summary>
    /// Killer whale kills count toward SeaOfBlood only if KillerWhalesKilled is in
    /// CreatureKilledStatTypes and not in NonWhalesKilledStatTypes.
    /// </summary>
    void CombatFinished_KillerWhalesKilled ()
    {
        StatSpec stat = stats.First(s => s.StatID==StatType.KillerWhalesKilled);
        if (!stat.ValueReceived) return;

        CombatItem lastCombatItem = gameDB.CombatHistory.Combats.Last();
        int whalesKilled = lastCombatItem.DeadActors2.Count(a => a.Actor==NewCombatActorSpec.ActorType.KillerWhale);
        stat.Value += whalesKilled;
        SteamUserStats.SetStat(stat.Name, stat.Value);
        SteamUserStats.StoreStats();
        simEventManager.Fire((int)SimulationEventManager.EventType.StatChanged);
    }
    void CombatFinished_NarwhalsKilled ()
    {
        StatSpec stat = stats.First(s => s.StatID==StatType.NarwhalsKilled);
        if (!stat.ValueReceived) return;

        CombatItem lastCombatItem = gameDB.CombatHistory.Combats.Last();
        int whalesKilled = lastCombatItem.DeadActors2.Count(a => a.Actor==NewCombatActorSpec.ActorType.Narwhal);
        stat.Value += whalesKilled;
        SteamUserStats.SetStat(stat.Name, stat.Value);
        SteamUserStats.StoreStats();
        simEventManager.Fire((int)SimulationEventManager.EventType.StatChanged);
    }
    /// <summary>
    /// Shark kills land in SharksKilled; whether SeaOfBlood counts them depends only on the
    /// inspector arrays, not on this handler.
    /// </summary>
    void CombatFinished_SharksKilled ()
    {
        StatSpec stat = stats.First(s => s.StatID==StatType.SharksKilled);
        if (!stat.ValueReceived) return;

        CombatItem lastCombatItem = gameDB.CombatHistory.Combats.Last();
        int whalesKilled = lastCombatItem.DeadActors2.Count(a => a.Actor==NewCombatActorSpec.ActorType.Shark);
        stat.Value += whalesKilled;
        SteamUserStats.SetStat(stat.Name, stat.Value);
        SteamUserStats.StoreStats();
        simEventManager.Fire((int)SimulationEventManager.EventType.StatChanged);
    }
}
