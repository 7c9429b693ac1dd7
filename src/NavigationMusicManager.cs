/*
 * Chooses which music plays during navigation, switching between navigation, combat, credits and
 * shanty tracks in response to simulation events. Handlers registered in OnEnable either switch
 * the track directly through PlayMusic or set flags that OnResume later turns into shanty chances.
 * CheckShantyTrigger rolls those chances, and PlayShanty starts a shanty. The current track type
 * and current shanty are shared by every method, and Update returns to navigation music once a
 * shanty's main sources have all stopped. Flags set between resumes are read and cleared on the
 * next resume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One track variant. PlayMusic picks one item at random among those whose MusicType matches and
/// plays all of its AudioSources together.
/// </summary>
[Serializable]
public class NavigationMusicItem
{
    public NavigationMusicManager.CombatMusicType MusicType;
    public List<AudioSource> AudioSources;
}

/// <summary>
/// A shanty variant. Its AudioSources decide when it ends, because Update checks only them.
/// BackgroundAudioSources play alongside and are stopped with it by PlayMusic.
/// </summary>
[Serializable]
public class ShantyMusicItem
{
    public List<AudioSource> AudioSources;
    public List<AudioSource> BackgroundAudioSources;
    public bool IsHighMood;
    /// <summary>
    /// Marks shanties already used in the current rotation. NonSerialized keeps it out of Unity's
    /// serialized data, so it starts false.
    /// </summary>
    [NonSerialized]
    public bool Played;
}

/// <summary>
/// Inspector-tuned percentage that a trigger adds to the low- or high-mood roll in
/// CheckShantyTrigger.
/// </summary>
[Serializable]
public class ShantyTrigger
{
    public NavigationMusicManager.ShantyTriggerType Trigger;
    /// <summary>
    /// Compared against Random.Range(0, 100), which yields 0 to 99, so a total of 100 or more makes
    /// the roll certain.
    /// </summary>
    public int Chance;
    public bool IsHighMood;
}

public class NavigationMusicManager : MonoBehaviour
{
    public enum CombatMusicType
    {
        // Silent music (not played)
        Silent,
        // Navigation track
        Navigation,
        // Combat track to any combat that is not a quest combat
        StandardCombat,
        // Combat track to quest combat
        QuestCombat,
        // Combat track to spermwhale final quest combat
        FinalCombat,
        // Credits theme
        Credits,
        // Shanties are played on special moments
        Shanty,
    }

    /// <summary>
    /// Keys for looking up entries in ShantyTriggers. Each type that OnResume or OnRouteSet reaches
    /// must have an entry, because First throws when none matches.
    /// </summary>
    public enum ShantyTriggerType
    {
        LongRoutePositiveMood,
        LongRouteNegativeMood,
        CharacterDies,
        SuccessfulCombat,
        SetRouteFromCity,
        ObjectGot,
    }
    
    public NavigationMusicItem[] MusicItems;
    public ShantyMusicItem[] ShantyItems;
    public ShantyTrigger[] ShantyTriggers;
    public SimulationEventManager SimEventManager;
    public NavigationCombatManager NavCombatManager;
    public NewCombatManager CombatManager;
    public NewCombatUtils CombatUtils;
    public ShipNavigation Ship;
    public Events2Manager EventsManager;

    /// <summary>
    /// Starts as Silent, the enum's first value, so the first PlayMusic call in Start stops any
    /// Silent items and then plays navigation.
    /// </summary>
    private CombatMusicType curMusicType;
    /// <summary>
    /// These flags are collected between resumes, then consumed and cleared by OnResume.
    /// </summary>
    private bool RouteSetInTheLastPause;
    private bool MemberDeadInTheLastPause;
    private bool LastCombatWithNoCasualties;
    private bool ObjectJustGot;

    /// <summary>
    /// The shanty now playing, or null when a non-shanty track is on. PlayMusic stops it and clears
    /// it.
    /// </summary>
    private ShantyMusicItem curShanty;

    #region Music behaviors
    /// <summary>
    /// Subscribes each handler to its simulation event. OnDisable removes the same pairs, so a
    /// disabled manager receives no callbacks.
    /// </summary>
    private void OnEnable() {
        this.SimEventManager.RegisterTo(OnCombatStarted, (int)SimulationEventManager.SimulationEventType.CombatStarted);
        this.SimEventManager.RegisterTo(OnPostCombatStart, (int)SimulationEventManager.SimulationEventType.PostCombatStart);
        this.SimEventManager.RegisterTo(OnFinalCreditsStarted, (int)SimulationEventManager.SimulationEventType.FinalCreditsStarted);
        this.SimEventManager.RegisterTo(OnResume, (int)SimulationEventManager.SimulationEventType.Resumed);
        this.SimEventManager.RegisterTo(OnRouteSet, (int)SimulationEventManager.SimulationEventType.RouteSet);
        this.SimEventManager.RegisterTo(OnMemberDead, (int)SimulationEventManager.SimulationEventType.MemberDead);
        this.SimEventManager.RegisterTo(OnObjectGot, (int)SimulationEventManager.SimulationEventType.ObjectGot);
        this.SimEventManager.RegisterTo(OnEventSpawned, (int)SimulationEventManager.SimulationEventType.EventSpawned);
        this.SimEventManager.RegisterTo(OnCombatFinished, (int)SimulationEventManager.SimulationEventType.CombatFinished);
    }

    private void OnDisable() {
        this.SimEventManager.UnregisterTo(OnCombatStarted, (int)SimulationEventManager.SimulationEventType.CombatStarted);
        this.SimEventManager.UnregisterTo(OnPostCombatStart, (int)SimulationEventManager.SimulationEventType.PostCombatStart);
        this.SimEventManager.UnregisterTo(OnFinalCreditsStarted, (int)SimulationEventManager.SimulationEventType.FinalCreditsStarted);
        this.SimEventManager.UnregisterTo(OnResume, (int)SimulationEventManager.SimulationEventType.Resumed);
        this.SimEventManager.UnregisterTo(OnRouteSet, (int)SimulationEventManager.SimulationEventType.RouteSet);
        this.SimEventManager.UnregisterTo(OnMemberDead, (int)SimulationEventManager.SimulationEventType.MemberDead);
        this.SimEventManager.UnregisterTo(OnObjectGot, (int)SimulationEventManager.SimulationEventType.ObjectGot);
        this.SimEventManager.UnregisterTo(OnEventSpawned, (int)SimulationEventManager.SimulationEventType.EventSpawned);
        this.SimEventManager.UnregisterTo(OnCombatFinished, (int)SimulationEventManager.SimulationEventType.CombatFinished);
    }

    void Start () {
        PlayMusic(CombatMusicType.Navigation);	
    }
    #endregion

    #region Event handlers
    private void OnFinalCreditsStarted() {
        PlayMusic(CombatMusicType.Credits);
    }
    
    /// <summary>
    /// Auto-resolved combats keep the current track, except that a shanty is cut back to
    /// navigation.
    /// </summary>
    private void OnCombatStarted() {
        if (this.CombatManager.AutoCombat) {
            if (curMusicType == CombatMusicType.Shanty) {
                PlayMusic(CombatMusicType.Navigation);
            }
            return;
        }

        // An IDQuest of -1 means a combat with no quest. Otherwise, a level 5 sperm whale among
        // the actors selects the final track.
        if (NavCombatManager.IDQuest == -1) {
            PlayMusic(CombatMusicType.StandardCombat);
        }
        else {
            if (this.CombatManager.Actors.FirstOrDefault(a => a.Actor == NewCombatActorSpec.ActorType.SpermWhale && a.Level == 5) != null) {
                PlayMusic(CombatMusicType.FinalCombat);
            }
            else {
                PlayMusic(CombatMusicType.QuestCombat);
            }
        }
    }

    public void OnPostCombatStart() {
        PlayMusic(CombatMusicType.Navigation);
    }

    private void OnCombatFinished() {
        // Expects the combat history to hold at least one combat, because Last() throws on an
        // empty list.
        var combat = Singleton<LevelManager>.Instance.gameDB.CombatHistory.Combats.Last();
        // True only when the combat was won, at least one dead actor is a sea creature, and no
        // actor outcome is Dead.
        LastCombatWithNoCasualties = combat.Outcome2 == NewCombatManager.CombatResult.Win
            && combat.DeadActors2.FirstOrDefault(a => this.CombatUtils.GetActorCategories(a).Contains(NewCombatActorSpec.ActorCategory.SeaCreature)) != null
            && this.NavCombatManager.ActorOutcomes.FirstOrDefault(a => a.Outcome == CombatActorOutcome.OutcomeType.Dead) == null;
    }

    private void OnResume() {
        // Chances stay 0 while a shanty plays, so the roll below can't start another one, though
        // the flags are still cleared.
        int lowMoodChance = 0;
        int highMoodChance = 0;
        if (curMusicType != CombatMusicType.Shanty) {
            if (RouteSetInTheLastPause) {
                float crewMorale = Singleton<DBUtils>.Instance.GetCrewMorale();
                try {
                    // Days from now to the route's target, rounded up. For example, 29.2 becomes
                    // 30 and counts as a long route.
                    float difference = Utils.GetDaysDifference(Ship.TargetDate, Singleton<LevelManager>.Instance.gameDB.CurrentTime);
                    int calculatedDifference = Mathf.CeilToInt(difference);
                    if (calculatedDifference >= 30) {
                        // Morale of exactly 5 adds neither long-route chance.
                        if (crewMorale > 5) {
                            var trigger = ShantyTriggers.First(t => t.Trigger == ShantyTriggerType.LongRoutePositiveMood);
                            highMoodChance += trigger.Chance;
                            Debug.Log("[ShantyTrigger] Long route with positive mood");
                        }
                        else if (crewMorale < 5) {
                            var trigger = ShantyTriggers.First(t => t.Trigger == ShantyTriggerType.LongRouteNegativeMood);
                            lowMoodChance += trigger.Chance;
                            Debug.Log("[ShantyTrigger] Long route with negative mood");
                        }
                    }

                    // Leaving from a city adds its chance as well. Because this check is inside
                    // the try, it is skipped if the date calculation throws.
                    if (Ship.CurrentCity != null) {
                        var trigger = ShantyTriggers.First(t => t.Trigger == ShantyTriggerType.SetRouteFromCity);
                        highMoodChance += trigger.Chance;
                        Debug.Log("[ShantyTrigger] Route from city");
                    }
                }
                catch (Exception e) {
                    // Date errors are logged, and the remaining triggers below still run.
                    Debug.LogError("Error in ship dates (Target: " + Ship.TargetDate + ") (Current: " + Singleton<LevelManager>.Instance.gameDB.CurrentTime + ")\n" + e.Message + " " + e.StackTrace);
                }
            }

            if (MemberDeadInTheLastPause) {
                var trigger = ShantyTriggers.First(t => t.Trigger == ShantyTriggerType.CharacterDies);
                lowMoodChance += trigger.Chance;
                Debug.Log("[ShantyTrigger] Member dead");
            }

            if (LastCombatWithNoCasualties) {
                var trigger = ShantyTriggers.First(t => t.Trigger == ShantyTriggerType.SuccessfulCombat);
                highMoodChance += trigger.Chance;
                Debug.Log("[ShantyTrigger] Last combat with no casualties");
            }

            if (ObjectJustGot) {
                var trigger = ShantyTriggers.First(t => t.Trigger == ShantyTriggerType.ObjectGot);
                highMoodChance += trigger.Chance;
                Debug.Log("[ShantyTrigger] Object Just Got");
            }
        }

        // Example: a 40-day route at morale 7 from a city adds both high chances. If a crew member
        // also died, the low chance is nonzero and CheckShantyTrigger discards the high total.
        CheckShantyTrigger(lowMoodChance, highMoodChance);

        // Flags are cleared on every resume, so each event counts toward at most one roll.
        RouteSetInTheLastPause = false;
        MemberDeadInTheLastPause = false;
        LastCombatWithNoCasualties = false;
        ObjectJustGot = false;
    }

    /// <summary>
    /// While paused, the route is only flagged, and OnResume later evaluates it including the city
    /// trigger. While running, only the long-route triggers are rolled at once.
    /// </summary>
    private void OnRouteSet() {
        if (!SimEventManager.IsRunning()) {
            RouteSetInTheLastPause = true;
            return;
        }

        if (curMusicType != CombatMusicType.Shanty) {
            int lowMoodChance = 0;
            int highMoodChance = 0;

            float crewMorale = Singleton<DBUtils>.Instance.GetCrewMorale();
            try {
                float difference = Utils.GetDaysDifference(Ship.TargetDate, Singleton<LevelManager>.Instance.gameDB.CurrentTime);
                int calculatedDifference = Mathf.CeilToInt(difference);
                if (calculatedDifference >= 30) {
                    if (crewMorale > 5) {
                        var trigger = ShantyTriggers.First(t => t.Trigger == ShantyTriggerType.LongRoutePositiveMood);
                        highMoodChance += trigger.Chance;
                        Debug.Log("[ShantyTrigger] Long route with positive mood");
                    }
                    else if (crewMorale < 5) {
                        var trigger = ShantyTriggers.First(t => t.Trigger == ShantyTriggerType.LongRouteNegativeMood);
                        lowMoodChance += trigger.Chance;
                        Debug.Log("[ShantyTrigger] Long route with negative mood");
                    }
                }
            }
            catch (Exception e) {
                Debug.LogError("Error in ship dates (Target: " + Ship.TargetDate + ") (Current: " + Singleton<LevelManager>.Instance.gameDB.CurrentTime + ")\n" + e.Message + " " + e.StackTrace);
            }

            CheckShantyTrigger(lowMoodChance, highMoodChance);
        }
    }

    /// <summary>
    /// Set whether or not the simulation is paused, and consumed on the next resume.
    /// </summary>
    private void OnMemberDead() {
        MemberDeadInTheLastPause = true;
    }

    private void OnObjectGot() {
        ObjectJustGot = true;
    }

    /// <summary>
    /// Story and side-quest events interrupt a shanty and return to navigation music. Other events
    /// let the shanty continue.
    /// </summary>
    private void OnEventSpawned() {
        if (curMusicType == CombatMusicType.Shanty) {
            if (EventsManager.ActiveEvent.SubCategory == EventSubCategory.SubCategoryType.Story
                || EventsManager.ActiveEvent.SubCategory == EventSubCategory.SubCategoryType.SideQuest) {
                PlayMusic(CombatMusicType.Navigation);
            }
        }
    }
    #endregion

    /// <summary>
    /// Low mood wins: any nonzero low chance drops the high chance to 0. A roll of 0–99 below
    /// lowMoodChance plays a low shanty. Failing that, a second roll below highMoodChance plays a
    /// high one. Example: (0, 30) never passes the first roll and plays a high shanty 30% of the
    /// time. (20, 50) becomes (20, 0), giving a 20% low shanty and no high one.
    /// </summary>
    private void CheckShantyTrigger(int lowMoodChance, int highMoodChance) {
        if (lowMoodChance > 0) {
            highMoodChance = 0;
        }

        int index = UnityEngine.Random.Range(0, 100);
        if (index < lowMoodChance) {
            PlayShanty(false);
        }
        else {
            index = UnityEngine.Random.Range(0, 100);
            if (index < highMoodChance) {
                PlayShanty(true);
            }
        }
    }

    /// <summary>
    /// Picks among unplayed shanties of the requested mood. Once all have played, their Played
    /// marks are reset and the whole set is used again, so each shanty plays once per rotation.
    /// </summary>
    private void PlayShanty(bool highMood) {
        var availableShanties = ShantyItems.Where(s => s.IsHighMood == highMood && !s.Played).ToList();
        if (availableShanties.Count == 0) {
            availableShanties = ShantyItems.Where(s => s.IsHighMood == highMood).ToList();
            availableShanties.ForEach(i => i.Played = false);
        }

        //Stop the currently playing music
        var currentlyPlaying = MusicItems.Where(i => i.MusicType == curMusicType).ToList();
        // Stops every item of the current type, because the variant that was chosen isn't
        // recorded.
        currentlyPlaying.ForEach(i => i.AudioSources.ForEach(a => a.Stop()));

        //Select a shanty music item to play
        curMusicType = CombatMusicType.Shanty;
        curShanty = Utils.GetRandomListElement<ShantyMusicItem>(availableShanties);
        curShanty.Played = true;
        
        curShanty.AudioSources.ForEach(a => a.Play());
        curShanty.BackgroundAudioSources.ForEach(a => a.Play());
    }

    /// <summary>
    /// Requesting the type already playing does nothing, so repeated events don't restart a track.
    /// Otherwise it stops the current shanty, stops all items of the old type, and plays all
    /// sources of one randomly chosen item of the new type.
    /// </summary>
    private void PlayMusic(CombatMusicType musicType) {
        if (musicType == curMusicType) {
            return;
        }

        if (curShanty != null) {
            curShanty.AudioSources.ForEach(a => a.Stop());
            curShanty.BackgroundAudioSources.ForEach(a => a.Stop());
        }

        //Stop the currently playing music
        var currentlyPlaying = MusicItems.Where(i => i.MusicType == curMusicType).ToList();
        currentlyPlaying.ForEach(i => i.AudioSources.ForEach(a => a.Stop()));

        //Select a music item to play
        curMusicType = musicType;
        var nextMusicTypes = MusicItems.Where(i => i.MusicType == musicType).ToArray();
        NavigationMusicItem nextMusicItem = Utils.GetRandomArrayElement<NavigationMusicItem>(nextMusicTypes);
        nextMusicItem.AudioSources.ForEach(a => a.Play());
        
        // Cleared after the switch, so Update no longer treats the stopped shanty as current.
        curShanty = null;
    }

    /// <summary>
    /// A shanty ends when none of its main AudioSources is playing. Background sources are not
    /// checked here.
    /// </summary>
    private void Update() {
        if (curMusicType == CombatMusicType.Shanty) {
            if (curShanty.AudioSources.FirstOrDefault(a => a.isPlaying) == null) {
                PlayMusic(CombatMusicType.Navigation);
            }
        }
    }

    /// <summary>
    /// These helpers are run from the component's context menu in the editor. This one sets every
    /// trigger chance to 100, so any collected trigger fires.
    /// </summary>
    [ContextMenu("Force shanty triggers")]
    private void ForceShantyTriggers() {
        ShantyTriggers.ToList().ForEach(t => t.Chance = 100);
    }

    [ContextMenu("Play Low Mood Shanty Immediate")]
    private void PlayLowShantyImmediate() {
        // A certain low-mood roll that bypasses the collected triggers.
        CheckShantyTrigger(100, 0);
    }

    [ContextMenu("Play High Mood Shanty Immediate")]
    private void PlayHighShantyImmediate() {
        // A certain high-mood roll that bypasses the collected triggers.
        CheckShantyTrigger(0, 100);
    }
}
