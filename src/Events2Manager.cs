/*
 * Runs the event popup cycle: it picks an event, shows its options in a first popup, applies the
 * chosen outcome, lists that outcome's effects in a second popup, then fires any chained event.
 * Picking looks at queued forced events first. Otherwise it scans events either synchronously
 * (CheckEventsToActivate) or in an EventsChoiceMT job (CheckEventsToActivateMT), and prefers
 * high-priority events over a weighted category roll. Popup text comes from ReplaceTags, which
 * expands %-tags and hands some of them to the public callback lists. Those callbacks take no
 * arguments, so the caller first stores the option, outcome, effect index and values in the
 * current* fields, and the callback writes its text back into currentTagReplaced.
 */
using UnityEngine;
using Smooth.Slinq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds at most one active event at a time, in ActivatedEvent. Popup1 is built by ActivateEvent(),
/// Popup2 by OnPopup1Selected, and OnPopup2Closed either ends the event or continues its chain.
/// </summary>
public class Events2Manager : MonoBehaviour
{
    /// <summary>
    /// Source of event definitions and categories, and of the Popup2, effect tooltip and target
    /// tooltip templates that the Get...ReplacedString helpers look up with First.
    /// </summary>
    public EventsData Manager;
    public EventsGUIManager GUIManager;
    public EventsPrerequisitesHandler PrerequisitesHandler;
    public EventsChanceHandler ChanceHandler;
    public EventsEffectsHandler EffectsHandler;

    /// <summary>
    /// Searched in list order for the first entry whose Prerequisite equals the type of an option's
    /// first prerequisite. That entry's parameterless callback draws the option, reading the
    /// current* fields set in ActivateEvent.
    /// </summary>
    public List<EventPrerequisiteCallback> PrerequisiteCallbacks;
    /// <summary>
    /// Each entry pairs an effect type with two callbacks. Callback fills a Popup2 row from
    /// OnPopup1Selected, and StringCallback writes tooltip text into currentTagReplaced for %EFFECT
    /// tags. The first matching entry wins.
    /// </summary>
    public List<EventEffectCallback> EffectCallbacks;
    /// <summary>
    /// Matched by effect target when a %TARGET tag is expanded. The matching callback writes the
    /// target's text into currentTagReplaced.
    /// </summary>
    public List<EventTargetCallback> TargetCallbacks;

    /// <summary>
    /// Effect types that share one Popup2 row. GetNonduplicatedEvents keeps the first effect of any
    /// of these types and flags every later one as Duplicate.
    /// </summary>
    public List<EventsData.EventEffectType> DuplicateEffectPopup2Items;
    /// <summary>
    /// Indexed in step with currentOutcome.Effects, so currentEffectIndex also selects the row slot
    /// through IndexInPopup2.
    /// </summary>
    private List<ActiveEventEffect> activeEventEffects; // from effects with duplicates removed
    /// <summary>
    /// Empty means no chained event is pending. Any other value is an event ID waiting for
    /// OnPopup2Closed or ActivatePendingEventsAfterCombat.
    /// </summary>
    private string NextEventInChain = string.Empty;

    // Active event management
    private EventInfo2 ActivatedEvent;
    /// <summary>
    /// Date-triggered forced events. An entry is removed only when the forced path of
    /// CheckEventsToActivate or CheckEventsToActivateMT fires an event with the same ID.
    /// </summary>
    private List<ForcedDateEvent> ForcedDateEvents;
    /// <summary>
    /// Quest-triggered forced events, eligible on any check while a quest of the given type is on
    /// the ship.
    /// </summary>
    private List<ForcedQuestEvent> ForcedQuestEvents;
    /// <summary>
    /// Target-to-member pairs produced by the prerequisite check for the active event.
    /// GetIndexFromEffectTarget reads them when a tooltip names an effect's target.
    /// </summary>
    private List<EventTag> Tags;
    /// <summary>
    /// Output of the same prerequisite check as Tags; it is passed unchanged, together with
    /// Modifiers, to EffectsHandler.ApplyEffects when an option is chosen.
    /// </summary>
    private List<int> Quests;
    private List<int> Modifiers;
    /// <summary>
    /// Rebuilt for each activated event. It maps an option index to the member picked for that
    /// option's Option_Actor mark.
    /// </summary>
    private List<EventOptionTag> OptionTags;
    /// <summary>
    /// Chances computed per option in ActivateEvent and reused by OnPopup1Selected, so the outcome
    /// roll uses the same numbers the tooltip showed.
    /// </summary>
    private List<EventOptionChances> OptionsChances;

    // Effect tooltip and popup2 icon/text management
    private EventOutcome currentOutcome;
    /// <summary>
    /// Index into currentOutcome.Effects and activeEventEffects. It is set before any effect or
    /// target callback is invoked.
    /// </summary>
    private int currentEffectIndex;
    /// <summary>
    /// Per-effect values returned by ApplyEffects. For member targets, element 0 is the member ID;
    /// -1 is drawn as the captain and int.MaxValue as no member.
    /// </summary>
    private List<int> currentEffectValues;
    private EventOption2 currentOption;
    private bool currentOptionActive;
    private int currentOptionIndex;
    /// <summary>
    /// First entry of the option's chance list, or -1 when GetChances returned an empty list.
    /// </summary>
    private int currentOptionChance;
    private List<int> currentOptionChances;
    /// <summary>
    /// Member chosen by ChanceHandler.GetChances for the option being built.
    /// WorkingSkillPrerequisiteCallback treats int.MaxValue as no member.
    /// </summary>
    private int currentOptionSelectedMember;
    private string currentOptionTooltip;
    /// <summary>
    /// Acts as the return slot of GetReplacedTag: it is set to the raw tag first, then overwritten
    /// by a branch or a callback. Nested ReplaceTags calls also write it, so a callback must assign
    /// it after its own nested replacement has finished.
    /// </summary>
    private string currentTagReplaced;
    /// <summary>
    /// Outcome digit and effect digit parsed from the most recent %TARGET or %EFFECT tag.
    /// </summary>
    private int tagReplacementParam1;
    private int tagReplacementParam2;

    private GameDB gameDB;
    private GameStaticDB gameStaticDB;
    private SimulationEventManager simEventManager;

    /// <summary>
    /// The running or most recently finished background choice job. A new MT check aborts it if it
    /// has not finished.
    /// </summary>
    private EventsChoiceMT lastChoiceMTTask = null;

    /// <summary>
    /// Binds the level's databases and simulation manager and creates empty forced-event lists.
    /// Anything queued before a level load is therefore dropped, and ForceEvent needs this to have
    /// run first.
    /// </summary>
    private void OnLevelLoaded()
    {
        gameDB = Singleton<LevelManager>.Instance.gameDB;
        gameStaticDB = Singleton<LevelManager>.Instance.gameStaticDB;
        // May be null. Every use in this class checks for that, and without it events fire with no
        // pause push and no CanFireEvent gate.
        simEventManager = FindObjectOfType<SimulationEventManager>();
        ForcedDateEvents = new List<ForcedDateEvent>();
        ForcedQuestEvents = new List<ForcedQuestEvent>();
    }

    public bool IsPopupActive
    { 
        // True from the moment an event is assigned until OnPopup2Closed clears it without firing
        // a chained event.
        get { return ActivatedEvent != null; }
    }

    public bool IsWaitingNextEvent
    {
        get { return this.NextEventInChain != string.Empty; }
    }

    public EventInfo2 ActiveEvent
    {
        get { return ActivatedEvent; }
    }

    /// <summary>
    /// Queues an event for the day after the current game time.
    /// </summary>
    public void ForceEvent(string ID)
    {
        var forcedEvent = new ForcedDateEvent();

        forcedEvent.EventToForce = ID;
        // A new TimeStamp is built from CurrentTime, and AddDays(1) is then called on that new
        // object rather than on CurrentTime.
        forcedEvent.Date = new TimeStamp(this.gameDB.CurrentTime);
        forcedEvent.Date.AddDays(1);

        this.ForcedDateEvents.Add(forcedEvent);
    }

    /// <summary>
    /// The given stamp is stored as is. GetEventToForce compares it with IsSameDate against the
    /// current time on each check.
    /// </summary>
    public void ForceEvent(string ID, TimeStamp date)
    {
        var forcedEvent = new ForcedDateEvent();

        forcedEvent.EventToForce = ID;
        forcedEvent.Date = date;

        this.ForcedDateEvents.Add(forcedEvent);
    }

    /// <summary>
    /// Makes the event fire on the first check made while any quest of this type is on the ship.
    /// </summary>
    public void ForceEvent(string ID, QuestsSpecsDB.QuestType quest)
    {
        var forcedEvent = new ForcedQuestEvent();

        forcedEvent.EventToForce = ID;
        forcedEvent.Quest = quest;

        this.ForcedQuestEvents.Add(forcedEvent);
    }

    /// <summary>
    /// Stores the chained event ID. It fires when the current Popup2 closes, or later through
    /// ActivatePendingEventsAfterCombat.
    /// </summary>
    public void SetNextEventInChain(string ID)
    {
        this.NextEventInChain = ID;
    }

    /// <summary>
    /// Date entries are checked before quest entries, each in insertion order. The first date entry
    /// matching today ends the search even if no event has its ID; in that case null is returned
    /// and the quest entries are not examined.
    /// </summary>
    private EventInfo2 GetEventToForce()
    {
        foreach (var forcedEvent in this.ForcedDateEvents)
        {
            if (forcedEvent.Date.IsSameDate(this.gameDB.CurrentTime))
            {
                return this.Manager.Events.Slinq().FirstOrDefault(e => e.ID == forcedEvent.EventToForce);
            }
        }

        foreach (var forcedEvent in this.ForcedQuestEvents)
        {
            // A count above zero means at least one quest on the ship has the wanted type.
            if (Singleton<DBUtils>.Instance.GetQuestsOnShip().Slinq().Count(q => q.Type == forcedEvent.Quest) > 0)
            {
                return this.Manager.Events.Slinq().FirstOrDefault(e => e.ID == forcedEvent.EventToForce);
            }
        }

        return null;
    }

    /// <summary>
    /// Coroutine version of CheckEventsToActivate. The forced path runs at once, while the scan of
    /// candidate events runs in an EventsChoiceMT job, and the roll happens after the job finishes.
    /// </summary>
    public IEnumerator CheckEventsToActivateMT()
    {
        var forcedEvent = GetEventToForce();
        if (forcedEvent != null)
        {
            // The bool result is ignored, so a forced event fires whether or not its prerequisites
            // hold. Only the call's outputs Tags, Quests and Modifiers are used.
            this.PrerequisitesHandler.AreEventPrerequisitesSatisfied(forcedEvent.Prerequisites, forcedEvent.Marks, out Tags, out Quests, out Modifiers); 

            // Working copy of the hired crew that FillEmptyMarks draws from by ref. -1 is added
            // when nobody is hired, the same value the effect callbacks draw as the captain.
            var members = new List<int>(this.gameDB.HiredCrew);
            if (members.Count == 0)
                members.Add(-1);
            this.PrerequisitesHandler.FillEmptyMarks(forcedEvent.Prerequisites, EventMark.ActorMarkType.Actor1, ref Tags, ref members);

            // Refilled with -1 before Actor2 in case the list is empty after the Actor1 marks were
            // filled.
            if (members.Count == 0)
                members.Add(-1);
            this.PrerequisitesHandler.FillEmptyMarks(forcedEvent.Prerequisites, EventMark.ActorMarkType.Actor2, ref Tags, ref members);

            this.ActivatedEvent = forcedEvent;
            ActivateEvent();
            // Removing by ID clears every queued entry for this event from both lists, including
            // entries for other dates or quests.
            this.ForcedDateEvents.RemoveAll(e => e.EventToForce == forcedEvent.ID);
            this.ForcedQuestEvents.RemoveAll(e => e.EventToForce == forcedEvent.ID);
        }
        else
        {
            // The simulation can veto random events here. The forced path above does not consult
            // it.
            if (this.simEventManager != null && !this.simEventManager.CanFireEvent())
                yield break;

            // A job still running from an earlier call is logged and aborted before a new one
            // starts, so only one choice job is active at a time.
            if (lastChoiceMTTask != null && !lastChoiceMTTask.IsDone)
            {
                Debug.LogError("FATAL ERROR: Unable to complete event choice");
                lastChoiceMTTask.AbortJob();
            }

            lastChoiceMTTask = new EventsChoiceMT();
            // If the job cannot start, nothing fires this time and lastChoiceMTTask keeps the
            // unstarted job.
            if (!lastChoiceMTTask.EventChoice(Manager, PrerequisitesHandler))
            {
                Debug.LogError("FATAL ERROR: Unable to start event choice");
                yield break;
            }

            yield return lastChoiceMTTask.WaitFor();

            // A popup or another event may have come up while the job ran.
            if (this.simEventManager != null && !this.simEventManager.CanFireEvent())
                yield break;

            // if high priority events, choose here

            if (lastChoiceMTTask.triggerableHighPriorityEvents.Count > 0)
            {   
                // The picked event's prerequisites are checked again by ActivateEvent(EventInfo2)
                // after the job, and it is shown only if they still hold.
                ActivateEvent(lastChoiceMTTask.triggerableHighPriorityEvents);
                yield break;
            }
            // if normal events, choose here

            var randValue = UnityEngine.Random.Range(0, 100);
            // randValue is in 0..99, because the int overload of Random.Range excludes the max.
            // Categories are walked in order, each adding its chance to a running total; the first
            // whose total exceeds randValue fires one of its events. Example: chances 20 and 30
            // with a roll of 35 fail 35 < 20, then pass 35 < 50 and pick the second category. If
            // the totals end below 100, a roll at or above the total fires nothing.
            var cumulativeChance = 0;

            for (int i = 0; i < lastChoiceMTTask.triggerableCategories.Count; ++i)
            {
                var curCategoryEvents = lastChoiceMTTask.triggerableEvents.Slinq().Where(e => this.Manager.GetEventCategoryBySubCategory(e.SubCategory) == lastChoiceMTTask.triggerableCategories[i]).ToList();

                // OverwritableChance categories take their chance from the highest per-event
                // override among the category's candidates instead of from BaseChance.
                if (lastChoiceMTTask.triggerableCategories[i].SpecialCase == EventCategory.SpecialCaseType.OverwritableChance)
                {
                    cumulativeChance += Singleton<DBUtils>.Instance.GetMaxSpecialCaseEventChance(curCategoryEvents);
                }
                else
                {
                    cumulativeChance += lastChoiceMTTask.triggerableCategories[i].BaseChance;
                }

                if (randValue < cumulativeChance)
                {
                    ActivateEvent(curCategoryEvents);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Synchronous selection. It tries a forced event first; otherwise it scans every event,
    /// collecting high-priority candidates and normal candidates grouped by category, then picks
    /// one.
    /// </summary>
    public void CheckEventsToActivate()
    {
        var triggerableEvents = new List<EventInfo2>();
        var triggerableHighPriorityEvents = new List<EventInfo2>();
        var triggerableCategories = new List<EventCategory>();

        var forcedEvent = GetEventToForce();
        if (forcedEvent != null)
        {
            // As in the coroutine, the verdict is ignored and only the outputs Tags, Quests and
            // Modifiers are used.
            this.PrerequisitesHandler.AreEventPrerequisitesSatisfied(forcedEvent.Prerequisites, forcedEvent.Marks, out Tags, out Quests, out Modifiers);

            var members = new List<int>(this.gameDB.HiredCrew);
            if (members.Count == 0)
                members.Add(-1);
            this.PrerequisitesHandler.FillEmptyMarks(forcedEvent.Prerequisites, EventMark.ActorMarkType.Actor1, ref Tags, ref members);

            if (members.Count == 0)
                members.Add(-1);
            this.PrerequisitesHandler.FillEmptyMarks(forcedEvent.Prerequisites, EventMark.ActorMarkType.Actor2, ref Tags, ref members);

            this.ActivatedEvent = forcedEvent;
            ActivateEvent();
            this.ForcedDateEvents.RemoveAll(e => e.EventToForce == forcedEvent.ID);
            this.ForcedQuestEvents.RemoveAll(e => e.EventToForce == forcedEvent.ID);
        }
        else
        {
            if (this.simEventManager != null && !this.simEventManager.CanFireEvent())
                return;

            // A candidate must not be sleeping, must not be restricted to chains, and must pass
            // its prerequisites. This overload returns only the verdict, so Tags are filled later
            // in ActivateEvent(EventInfo2).
            foreach (var candidateEvent in this.Manager.Events)
            {
                // An exception from one event's checks is logged and that event is left out, so
                // the scan goes on with the rest.
                try
                {
                    if (!Singleton<DBUtils>.Instance.IsEventSleeping(candidateEvent) && !candidateEvent.OnlyInChains && PrerequisitesHandler.AreEventPrerequisitesSatisfied(candidateEvent.Prerequisites, candidateEvent.Marks))
                    {
                        var eventCategory = this.Manager.GetEventCategoryBySubCategory(candidateEvent.SubCategory);
                        if (eventCategory.SpecialCase == EventCategory.SpecialCaseType.OverwritableChance && Singleton<DBUtils>.Instance.GetSpecialCaseEventChance(candidateEvent.SubCategory) == 0)
                            continue; // event disabled
                        // High-priority events bypass the category roll entirely, so their
                        // category is not added to triggerableCategories.
                        if (eventCategory.SpecialCase == EventCategory.SpecialCaseType.HighPriority)
                        {
                            triggerableHighPriorityEvents.Add(candidateEvent);
                        }
                        else
                        {
                            triggerableEvents.Add(candidateEvent);
                            // Each category is collected once, in first-seen order, and that order
                            // is the walking order of the cumulative roll below.
                            if (!triggerableCategories.Contains(eventCategory))
                                triggerableCategories.Add(eventCategory);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Error checking prerequisites of event " + candidateEvent.ID + ": " + e.GetType().ToString() + " " + e.Message + " " + e.StackTrace);
                }
            }

            // if high priority events, choose here
            if (triggerableHighPriorityEvents.Count > 0)
            {
                ActivateEvent(triggerableHighPriorityEvents);
                return;
            }
            // if normal events, choose here

            var randValue = UnityEngine.Random.Range(0, 100);
            // Same cumulative roll as in CheckEventsToActivateMT. Every listed category has at
            // least one candidate, because a category is added only together with one of its
            // events.
            var cumulativeChance = 0;

            for (int i = 0; i < triggerableCategories.Count; ++i)
            {
                var curCategoryEvents = triggerableEvents.Slinq().Where(e => this.Manager.GetEventCategoryBySubCategory(e.SubCategory) == triggerableCategories[i]).ToList();

                if (triggerableCategories[i].SpecialCase == EventCategory.SpecialCaseType.OverwritableChance)
                {
                    cumulativeChance += Singleton<DBUtils>.Instance.GetMaxSpecialCaseEventChance(curCategoryEvents);
                }
                else
                {
                    cumulativeChance += triggerableCategories[i].BaseChance;
                }

                if (randValue < cumulativeChance)
                {
                    ActivateEvent(curCategoryEvents);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Picks uniformly. Callers pass non-empty lists; with an empty one Random.Range(0, 0) returns
    /// 0 and the index throws.
    /// </summary>
    private void ActivateEvent(List<EventInfo2> events)
    {
        var triggeredEvent = events[UnityEngine.Random.Range(0, events.Count)];

        ActivateEvent(triggeredEvent);
    }

    /// <summary>
    /// Prerequisites are evaluated again here to fill Tags, Quests and Modifiers for the chosen
    /// event, and the popup is shown only if they hold. Unlike the forced path, no FillEmptyMarks
    /// step runs.
    /// </summary>
    private void ActivateEvent(EventInfo2 eventToActivate)
    {
        this.ActivatedEvent = eventToActivate;

        if (PrerequisitesHandler.AreEventPrerequisitesSatisfied(this.ActivatedEvent.Prerequisites, this.ActivatedEvent.Marks, out Tags, out Quests, out Modifiers))
            ActivateEvent();
    }

    /// <summary>
    /// Shows Popup1 for ActivatedEvent. Tags must already hold the event's target mapping, because
    /// the option checks and the tooltip tags read it.
    /// </summary>
    public void ActivateEvent()
    {
        Debug.Log("Fired event " + ActivatedEvent.ID);

        // A chained event is shown while NextEventInChain is still set, since FireNextEventChain
        // clears it only afterwards. Only the first event of a chain therefore pushes a pause.
        if (simEventManager != null && NextEventInChain == string.Empty)
        {
            simEventManager.PushPause(true);
        }

        Singleton<DBUtils>.Instance.AddActiveEvent(ActivatedEvent.ID);

        if (simEventManager != null)
            simEventManager.Fire(39);

        // Recreated for each event, so entries keyed by option index from the previous event
        // cannot be matched.
        OptionTags = new List<EventOptionTag>();
        OptionsChances = new List<EventOptionChances>();

        GUIManager.ShowPopup1(this.ActivatedEvent, this.ActivatedEvent.Options.Length);

        // For each option the current* fields are set first, because ReplaceTooltipTags and the
        // prerequisite callbacks read them instead of taking arguments.
        for (int i = 0; i < ActivatedEvent.Options.Length; ++i)
        {
            currentOption = ActivatedEvent.Options[i];
            currentOptionChance = -1;

            List<int> chancedMembers;
            // Decides whether the option is selectable and returns the members the chance handler
            // may choose from.
            currentOptionActive = this.PrerequisitesHandler.IsOptionEnabled(this.currentOption.Prerequisites, i, this.currentOption.Marks, this.currentOption.Targets, this.Tags, out chancedMembers);
            currentOptionIndex = i;

            int selectedMember;
            currentOptionChances = this.ChanceHandler.GetChances(this.currentOption.Chance, chancedMembers, out selectedMember);
            currentOptionSelectedMember = selectedMember;

            // Only options with an Option_Actor mark get an entry. For the others
            // GetIndexFromOptionTag returns int.MaxValue.
            if (this.currentOption.Marks.Slinq().Count(m => m.Actor == EventMark.ActorMarkType.Option_Actor) > 0)
            {
                var optionTag = new EventOptionTag();

                optionTag.OptionIndex = i;
                optionTag.MemberIndex = selectedMember;

                this.OptionTags.Add(optionTag);
            }

            if (currentOptionChances.Count > 0)
                currentOptionChance = currentOptionChances[0];

            var optionChances = new EventOptionChances();
            optionChances.OptionIndex = i;
            // A copy is stored, so later changes to currentOptionChances do not alter the chances
            // OnPopup1Selected rolls with.
            optionChances.Chances = new List<int>(currentOptionChances);
            this.OptionsChances.Add(optionChances);

            // %CHANCE tags in the tooltip read currentOptionChances, which is why the chances are
            // computed before this line.
            currentOptionTooltip = ReplaceTooltipTags(this.currentOptionActive ? this.currentOption.ActiveTooltip : this.currentOption.InactiveTooltip);

            // The icon comes from the first prerequisite only. If no PrerequisiteCallbacks entry
            // matches its type, nothing is drawn for this option.
            if (currentOption.Prerequisites.Length == 0)
            {
                GUIManager.ShowOptionPopup1(currentOption, currentOptionIndex, currentOptionTooltip, currentOptionActive, currentOptionChance);
            }
            else
            {
                var prerequisite = currentOption.Prerequisites[0];

                foreach (var callback in this.PrerequisiteCallbacks)
                {
                    if (callback.Prerequisite == prerequisite.Type)
                    {
                        callback.Callback.Invoke();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the given event right away, replacing whatever popup is open. An unknown ID sets
    /// ActivatedEvent to null and shows nothing. The prerequisite verdict is ignored; the check
    /// only fills Tags, Quests and Modifiers, followed by the same FillEmptyMarks steps as the
    /// forced path.
    /// </summary>
    public void ForceEventActivation(string eventID)
    {
        this.ActivatedEvent = Manager.GetEvent(eventID);
        
        if (ActivatedEvent != null)
        {
            GUIManager.HidePopup1();
            GUIManager.HidePopup2();

            this.PrerequisitesHandler.AreEventPrerequisitesSatisfied(this.ActivatedEvent.Prerequisites, this.ActivatedEvent.Marks, out Tags, out Quests, out Modifiers);

            var members = new List<int>(this.gameDB.HiredCrew);
            if (members.Count == 0)
                members.Add(-1);
            this.PrerequisitesHandler.FillEmptyMarks(ActivatedEvent.Prerequisites, EventMark.ActorMarkType.Actor1, ref Tags, ref members);

            if (members.Count == 0)
                members.Add(-1);
            this.PrerequisitesHandler.FillEmptyMarks(ActivatedEvent.Prerequisites, EventMark.ActorMarkType.Actor2, ref Tags, ref members);

            ActivateEvent();
        }
    }

    /// <summary>
    /// Returns the member index of the first tag with this target, or int.MaxValue when the active
    /// event has no such tag.
    /// </summary>
    public int GetIndexFromEffectTarget(EventsData.EventTarget target)
    {
        foreach (var tag in this.Tags)
            if (tag.Target == target)
                return tag.IndexOrValue;

        return int.MaxValue;
    }

    /// <summary>
    /// Returns int.MaxValue when the option had no Option_Actor mark; OnPopup1Selected passes that
    /// on to ApplyEffects.
    /// </summary>
    private int GetIndexFromOptionTag(int optionIndex)
    {
        foreach (var optionTag in this.OptionTags)
            if (optionTag.OptionIndex == optionIndex)
                return optionTag.MemberIndex;

        return int.MaxValue;
    }

    /// <summary>
    /// Finds the next parameter whose runtime type is exactly T. It searches from startParamsIndex
    /// to the end, then wraps to the start, and moves startParamsIndex past the hit. The match is
    /// exact, so a boxed int does not match an enum, and a null element throws on GetType. Example:
    /// with Params [5, trait, 3] and index 0, an int request takes 5, a trait request takes the
    /// trait, a second int takes 3, and a third int wraps back to 5.
    /// </summary>
    private bool GetFirstObjectOfTypeInArray<T>(ref T occurence, object[] array, ref int startParamsIndex)
    {
        for (int i = startParamsIndex; i < array.Length; ++i)
        {
            if (array[i].GetType() == typeof(T))
            {
                occurence = (T)array[i];
                startParamsIndex = i + 1;
                return true;
            }
        }

        for (int i = 0; i < startParamsIndex; ++i)
        {
            if (array[i].GetType() == typeof(T))
            {
                occurence = (T)array[i];
                startParamsIndex = i + 1;
                return true;
            }
        }

        // On a miss both occurence and startParamsIndex are left as they were.
        return false;
    }

    /// <summary>
    /// With an empty parameter array, parameter-based tags such as %SIGNED_NUMBER find nothing and
    /// keep their raw text. Only callback tags like %TARGET, %EFFECT and %CHANCE produce values
    /// here.
    /// </summary>
    private string ReplaceTooltipTags(string tooltip)
    {
        return ReplaceTags(tooltip, new object[0]);
    }

    /// <summary>
    /// Tags are resolved in the order GetTags returns them and share one parameter cursor, so the
    /// order of parameter tags in the text must follow the order of Params.
    /// </summary>
    private string ReplaceTags(string Text, object[] Params)
    {
        var tags = Utils.GetTags(Text, '%');

        int parametersStartIndex = 0;
        foreach (var tag in tags)
        {
            var replacingText = GetReplacedTag(tag, Params, ref parametersStartIndex);

            // String.Replace swaps every occurrence of the tag, so identical tags in one string
            // all receive the value computed for the first one.
            Text = Text.Replace(tag, replacingText);            
        }

        return Text;
    }

    /// <summary>
    /// Expands one %-tag. The result starts as the tag itself, so an unknown tag or a missing
    /// parameter leaves the text unchanged. Prefixes are tested in this order, so %TRAIT_COLORED
    /// and %STATE_COLORED must stay ahead of %TRAIT and %STATE, which they also start with.
    /// </summary>
    private string GetReplacedTag(string tag, object[] Params, ref int startParamsIndex)
    {
        currentTagReplaced = tag;

        if (tag.StartsWith("%TARGET"))
        {
            // %TARGET and %EFFECT carry two single digits: the first picks an outcome of
            // currentOption, the second an effect in it. Example: a tag with digits 0 then 2 reads
            // Outcomes[0].Effects[2]. The tag needs at least two digits; with fewer, IndexOfAny
            // returns -1 and indexing the tag throws.
            int targetNumberIndex = tag.IndexOfAny("0123456789".ToCharArray());
            int paramNumberIndex = tag.IndexOfAny("0123456789".ToCharArray(), targetNumberIndex + 1);

            tagReplacementParam1 = int.Parse(tag[targetNumberIndex].ToString());
            tagReplacementParam2 = int.Parse(tag[paramNumberIndex].ToString());

            // Stored so the target callback can reach the effect through currentOutcome and
            // currentEffectIndex.
            currentOutcome = this.currentOption.Outcomes[tagReplacementParam1];
            currentEffectIndex = tagReplacementParam2;
            

            foreach (var callback in this.TargetCallbacks)
            {
                if (callback.Target == this.currentOption.Outcomes[tagReplacementParam1].Effects[tagReplacementParam2].Target)
                {
                    callback.Callback.Invoke();

                    // Bolded only when a callback produced the text; without a matching callback
                    // the raw tag stays unbolded.
                    currentTagReplaced = "<b>" + currentTagReplaced + "</b>";

                    break;
                }
            }
        }
        else if (tag.StartsWith("%CHANCE"))
        {
            int chanceNumberIndex = tag.IndexOfAny("0123456789".ToCharArray());
            int chanceIndex = int.Parse(tag[chanceNumberIndex].ToString());

            int chance;
            // Indexes past the list show the remainder. Example: with chances [30, 50], %CHANCE0
            // gives 30%, %CHANCE1 gives 50%, and %CHANCE2 gives 100 - 30 - 50 = 20%. With an empty
            // list any index gives 100%.
            if (chanceIndex < currentOptionChances.Count)
            {
                chance = currentOptionChances[chanceIndex];
            }
            else
            {
                chance = 100;
                for (int i = 0; i < this.currentOptionChances.Count; ++i)
                    chance -= currentOptionChances[i];
            }

            currentTagReplaced = chance.ToString() + "%";
        }
        else if (tag.StartsWith("%EFFECT"))
        {
            // Same two-digit layout as %TARGET, but the match is on the effect's Type and the
            // effect's StringCallback supplies the text.
            int targetNumberIndex = tag.IndexOfAny("0123456789".ToCharArray());
            int paramNumberIndex = tag.IndexOfAny("0123456789".ToCharArray(), targetNumberIndex + 1);

            tagReplacementParam1 = int.Parse(tag[targetNumberIndex].ToString());
            tagReplacementParam2 = int.Parse(tag[paramNumberIndex].ToString());

            currentOutcome = this.currentOption.Outcomes[tagReplacementParam1];
            currentEffectIndex = tagReplacementParam2;
            
            foreach (var EffectCallback in EffectCallbacks)
            {
                if (EffectCallback.Effect == this.currentOption.Outcomes[tagReplacementParam1].Effects[tagReplacementParam2].Type)
                {
                    EffectCallback.StringCallback.Invoke();

                    currentTagReplaced = "<b>" + currentTagReplaced + "</b>";

                    break;
                }
            }
        }
        else if (tag.StartsWith("%SIGNED_NUMBER"))
        {
            int replacingValue = 0;
            // Takes the next int parameter. %SIGNED_COLORED_NUMBER and %MEMBER_NAME draw from the
            // same sequence of ints.
            if(this.GetFirstObjectOfTypeInArray<int>(ref replacingValue, Params, ref startParamsIndex))
            {
                currentTagReplaced = Utils.GetSignedNumber(replacingValue);
            }
        }
        else if (tag.StartsWith("%SIGNED_COLORED_NUMBER"))
        {
            int replacingValue = 0;
            if (this.GetFirstObjectOfTypeInArray<int>(ref replacingValue, Params, ref startParamsIndex))
            {
                currentTagReplaced = Utils.GetSignedColoredNumber(replacingValue);
            }
        }
        else if (tag.StartsWith("%TRAIT_COLORED"))
        {
            CrewTraitSpecsDB.CrewTraitType replacingValue = CrewTraitSpecsDB.CrewTraitType.Smart;
            if (this.GetFirstObjectOfTypeInArray<CrewTraitSpecsDB.CrewTraitType>(ref replacingValue, Params, ref startParamsIndex))
            {
                // Positive traits are green and all others red.
                if (CrewTraitSpecsDB.IsTraitPositive(replacingValue))
                    currentTagReplaced = Utils.GetGreenString(replacingValue.ToString());
                else
                    currentTagReplaced = Utils.GetRedString(replacingValue.ToString());
            }
        }
        else if (tag.StartsWith("%TRAIT"))
        {
            CrewTraitSpecsDB.CrewTraitType replacingValue = CrewTraitSpecsDB.CrewTraitType.Smart;
            if (this.GetFirstObjectOfTypeInArray<CrewTraitSpecsDB.CrewTraitType>(ref replacingValue, Params, ref startParamsIndex))
            {
                currentTagReplaced = replacingValue.ToString();
            }
        }
        else if (tag.StartsWith("%STATE_COLORED"))
        {
            CrewStateSpecsDB.CrewStateType replacingValue = CrewStateSpecsDB.CrewStateType.Dehydration;
            if (this.GetFirstObjectOfTypeInArray<CrewStateSpecsDB.CrewStateType>(ref replacingValue, Params, ref startParamsIndex))
            {
                // States are shown in red whatever their kind.
                currentTagReplaced = Utils.GetRedString(replacingValue.ToString());
            }
        }
        else if (tag.StartsWith("%STATE"))
        {
            CrewStateSpecsDB.CrewStateType replacingValue = CrewStateSpecsDB.CrewStateType.Dehydration;
            if (this.GetFirstObjectOfTypeInArray<CrewStateSpecsDB.CrewStateType>(ref replacingValue, Params, ref startParamsIndex))
            {
                currentTagReplaced = replacingValue.ToString();
            }
        }
        else if (tag.StartsWith("%ADDED_REMOVED"))
        {
            bool replacingValue = false;
            if (this.GetFirstObjectOfTypeInArray<bool>(ref replacingValue, Params, ref startParamsIndex))
            {
                // True shows Added and false shows Removed.
                if (replacingValue)
                    currentTagReplaced = "Added";
                else
                    currentTagReplaced = "Removed";
            }
        }
        else if (tag.StartsWith("%RESOURCE"))
        {
            ShipDB.ResourceType replacingValue = ShipDB.ResourceType.Blubber;
            if (this.GetFirstObjectOfTypeInArray<ShipDB.ResourceType>(ref replacingValue, Params, ref startParamsIndex))
            {
                currentTagReplaced = replacingValue.ToString();
            }
        }
        else if (tag.StartsWith("%CLASS_NAME"))
        {
            var Class = CrewClassDB.ClassType.Harpooner;
            // With no ClassType parameter the text is Captain. TagTargetStringCallback and
            // CaptainTargetStringCallback add a class only for crew members, so captain targets
            // end up here.
            if (GetFirstObjectOfTypeInArray<CrewClassDB.ClassType>(ref Class, Params, ref startParamsIndex))            
            {
                currentTagReplaced = this.gameStaticDB.Classes.First(c => c.Class == Class).ClassName;
            }
            else
            {
                currentTagReplaced = "Captain";
            }
        }
        else if (tag.StartsWith("%MEMBER_NAME"))
        {
            int memberIndex = 0;
            // The next int parameter is taken as the member index for GetMemberName.
            if (this.GetFirstObjectOfTypeInArray<int>(ref memberIndex, Params, ref startParamsIndex))
            {
                currentTagReplaced = Singleton<DBUtils>.Instance.GetMemberName(memberIndex);
            }
        }
        else if (tag.StartsWith("%ENEMY_TYPE"))
        {
            EnemiesDB.EnemyType replacingValue = EnemiesDB.EnemyType.Creature;
            if (this.GetFirstObjectOfTypeInArray<EnemiesDB.EnemyType>(ref replacingValue, Params, ref startParamsIndex))
            {
                currentTagReplaced = Utils.GetRedString(replacingValue.ToString());
            }
        }
        else if (tag.StartsWith("%ENEMYACTOR_TYPE"))
        {
            NewCombatActorSpec.ActorType replacingValue = NewCombatActorSpec.ActorType.Captain;
            if (this.GetFirstObjectOfTypeInArray<NewCombatActorSpec.ActorType>(ref replacingValue, Params, ref startParamsIndex))
            {
                currentTagReplaced = Utils.GetRedString(replacingValue.ToString());
            }
        }
        else if (tag.StartsWith("%UNIQUECHARACTER"))
        {
            UniqueCharactersDB.CharacterID charID = UniqueCharactersDB.CharacterID.Ellwood;
            if (this.GetFirstObjectOfTypeInArray<UniqueCharactersDB.CharacterID>(ref charID, Params, ref startParamsIndex))
            {
                var character = gameStaticDB.UniqueCharacters.Characters.First(c => c.CharID == charID);
                currentTagReplaced = character.Name;
            }
        }

        // The default is the tag text itself, so an empty string can only come from a lookup or a
        // callback that produced one. One example is a RandomChoice value the random resource
        // string callbacks do not list.
        if (currentTagReplaced == string.Empty)
            Debug.LogError("tag replacement failed " + tag);
        return currentTagReplaced;
    }

    /// <summary>
    /// Used for prerequisite types that need no icon. It draws the option with the fields stored in
    /// ActivateEvent.
    /// </summary>
    public void NoIconPrerequisiteCallback()
    {
        GUIManager.ShowOptionPopup1(currentOption, currentOptionIndex, currentOptionTooltip, currentOptionActive, currentOptionChance);
    }

    public void ClassPrerequisiteCallback()
    {
        // Prerequisite callbacks run inside ActivateEvent's option loop and read currentOption's
        // first prerequisite. Parameters[1] holds the class as a boxed int, which is unboxed and
        // then cast to the enum.
        var prerequisite = currentOption.Prerequisites[0];
        var neededClass = (CrewClassDB.ClassType)(int)prerequisite.Parameters[1];

        GUIManager.ShowOptionPopup1(currentOption, currentOptionIndex, currentOptionTooltip, currentOptionActive, neededClass, currentOptionChance);
    }

    public void WorkingSkillPrerequisiteCallback()
    {
        // Parameters[1] is the skill and Parameters[2] the required level.
        var prerequisite = currentOption.Prerequisites[0];
        var neededSkill = (CrewClassDB.WorkingSkillType)(int)prerequisite.Parameters[1];
        var neededLevel = (int)prerequisite.Parameters[2];
        // Shows the required level when no member was selected (int.MaxValue), otherwise the
        // selected member's actual level in that skill.
        var neededValue = currentOptionSelectedMember == int.MaxValue ? neededLevel : Singleton<DBUtils>.Instance.GetWorkingSkillLevel(currentOptionSelectedMember, neededSkill);

        GUIManager.ShowOptionPopup1(currentOption, currentOptionIndex, currentOptionTooltip, currentOptionActive, neededSkill, neededValue, currentOptionChance);
    }

    public void SkillPrerequisiteCallback()
    {
        var prerequisite = currentOption.Prerequisites[0];
        // Parameters[1] is the skill level type, unboxed from int.
        var neededSkill = (SkillsDB.SkillLevelType)(int)prerequisite.Parameters[1];

        GUIManager.ShowOptionPopup1(currentOption, currentOptionIndex, currentOptionTooltip, currentOptionActive, neededSkill, currentOptionChance);
    }

    public void TraitPrerequisiteCallback()
    {
        var prerequisite = currentOption.Prerequisites[0];
        // Parameters[1] is the required trait, unboxed from int.
        var neededTrait = (CrewTraitSpecsDB.CrewTraitType)(int)prerequisite.Parameters[1];

        GUIManager.ShowOptionPopup1(currentOption, currentOptionIndex, currentOptionTooltip, currentOptionActive, neededTrait, currentOptionChance);
    }

    public void StatePrerequisiteCallback()
    {
        var prerequisite = currentOption.Prerequisites[0];
        // Parameters[1] is the required state, unboxed from int.
        var neededState = (CrewStateSpecsDB.CrewStateType)(int)prerequisite.Parameters[1];

        GUIManager.ShowOptionPopup1(currentOption, currentOptionIndex, currentOptionTooltip, currentOptionActive, neededState, currentOptionChance);
    }

    public void MoneyPrerequisiteCallback()
    {
        var prerequisite = currentOption.Prerequisites[0];
        // Parameters[1] is the money amount.
        var neededMoney = (int)prerequisite.Parameters[1];

        GUIManager.ShowOptionPopup1(currentOption, currentOptionIndex, currentOptionTooltip, currentOptionActive, neededMoney, currentOptionChance);
    }
    public void ResourcePrerequisiteCallback()
    {
        var prerequisite = currentOption.Prerequisites[0];
        // Unlike the other prerequisites, resources keep the type in Parameters[0], with the
        // amount in Parameters[2].
        var resourceType = (ShipDB.ResourceType)(int)prerequisite.Parameters[0];
        var neededAmount = (int)prerequisite.Parameters[2];

        GUIManager.ShowOptionPopup1(currentOption, currentOptionIndex, currentOptionTooltip, currentOptionActive, resourceType, neededAmount, currentOptionChance);
    }

    public void ShipUpgradePrerequisiteCallback()
    {
        var prerequisite = currentOption.Prerequisites[0];
        // Parameters[1] is the upgrade and Parameters[2] its tier.
        var neededUpgrade = (ShipsDB.ShipUpgradeType)(int)prerequisite.Parameters[1];
        var neededTier = (int)prerequisite.Parameters[2];

        GUIManager.ShowOptionPopup1(currentOption, currentOptionIndex, currentOptionTooltip, currentOptionActive, neededUpgrade, neededTier, currentOptionChance);
    }


    private string GetPopup2ReplacedString(EventsData.EventEffectType EffectType, object[] Params, EffectString.SpecialCaseType SpecialCase = EffectString.SpecialCaseType.Default)
    {
        // Picks the Popup2 template for the effect type and special case, then expands its tags
        // with the effect's parameters.
        var unreplacedString = Manager.Popup2EffectStrings.Slinq().First(s => s.Effect == EffectType && s.SpecialCase == SpecialCase).Text;
        return ReplaceTags(unreplacedString, Params);
    }

    private string GetEffectTooltipReplacedString(EventsData.EventEffectType EffectType, object[] Params, EffectString.SpecialCaseType SpecialCase = EffectString.SpecialCaseType.Default)
    {
        // Same lookup as GetPopup2ReplacedString, but over the tooltip templates.
        var unreplacedString = Manager.TooltipEffectStrings.Slinq().First(s => s.Effect == EffectType && s.SpecialCase == SpecialCase).Text;
        return ReplaceTags(unreplacedString, Params);
    }

    private string GetTargetTooltipReplacedString(EventsData.EventTarget TargetType, object[] Params)
    {
        // Target templates are keyed by target alone, with no special case.
        var unreplacedString = Manager.TooltipTargetStrings.Slinq().First(s => s.Target == TargetType).Text;
        return ReplaceTags(unreplacedString, Params);
    }

    // Callbacks for when a Popup2 effect needs to be set 
    #region PopupCallbacks
    public void MoraleEffectCallback()
    {
        // Popup callbacks run from OnPopup1Selected after currentEffectIndex and
        // currentEffectValues are set, and IndexInPopup2 gives the row. For single-member targets,
        // element 0 of the values goes straight to GetCrewMemberFromID, with no -1 or int.MaxValue
        // branch as in HPEffectCallback. Targets not listed, such as Captain, draw no row.
        var effect = currentOutcome.Effects[currentEffectIndex];
        switch (effect.Target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
            case EventsData.EventTarget.Option_Actor:
            case EventsData.EventTarget.RandomCrew:
            case EventsData.EventTarget.RandomCharacter:
            case EventsData.EventTarget.HighestValue:
                if (this.currentEffectValues.Count > 0)
                {
                    var ID = this.currentEffectValues[0];
                    var member = gameDB.Crew.GetCrewMemberFromID(ID);

                    GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, member, GetPopup2ReplacedString(EventsData.EventEffectType.Morale, effect.Parameters));
                }
                else
                {
                    Debug.LogError("Target tagged member missing " + effect.Target.ToString());
                }
                break;
            // Group targets use the crew icon and the AllCharacters or AllCrew variant of the
            // template.
            case EventsData.EventTarget.AllCharacters:
                GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.CrewPopup2Icon, GetPopup2ReplacedString(EventsData.EventEffectType.Morale, effect.Parameters, EffectString.SpecialCaseType.AllCharacters));
                break;
            case EventsData.EventTarget.AllCrew:
                GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.CrewPopup2Icon, GetPopup2ReplacedString(EventsData.EventEffectType.Morale, effect.Parameters, EffectString.SpecialCaseType.AllCrew));
                break;
        }
    }

    public void MoraleEffectStringCallback()
    {
        // String callbacks fill currentTagReplaced for a %EFFECT tag from the effect type's
        // tooltip template.
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.Morale, effect.Parameters);
    }

    public void HPEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];
        
        switch (effect.Target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
            case EventsData.EventTarget.Option_Actor:
            case EventsData.EventTarget.RandomCrew:
            case EventsData.EventTarget.RandomCharacter:
            case EventsData.EventTarget.HighestValue:
                if (this.currentEffectValues.Count > 0)
                {
                    var ID = this.currentEffectValues[0];

                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.HP, effect.Parameters);

                    // -1 draws the captain, int.MaxValue draws nothing, and any other ID draws
                    // that crew member.
                    if (ID == -1)
                    {
                        GUIManager.ShowEffectWithCaptain(activeEventEffects[currentEffectIndex].IndexInPopup2, text);
                    }
                    else if (ID != int.MaxValue)
                    {                     
                        var member = gameDB.Crew.GetCrewMemberFromID(ID);

                        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, member, text);
                    }
                }
                else
                {
                    Debug.LogError("Target tagged member missing " + effect.Target.ToString());
                }
                break;
            case EventsData.EventTarget.AllCharacters:
                {
                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.HP, effect.Parameters, EffectString.SpecialCaseType.AllCharacters);

                    GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.CrewPopup2Icon, text);
                }
                break;
            case EventsData.EventTarget.AllCrew:
                {
                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.HP, effect.Parameters, EffectString.SpecialCaseType.AllCrew);

                    GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.CrewPopup2Icon, text);
                }
                break;
            case EventsData.EventTarget.Captain:
                {
                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.HP, effect.Parameters);
                    
                    GUIManager.ShowEffectWithCaptain(activeEventEffects[currentEffectIndex].IndexInPopup2, text);
                }
                break;
            case EventsData.EventTarget.Ship:
                {
                    // Ship HP is drawn by ShipHPEffectCallback, with the ShipHP template and the
                    // ship icon.
                    ShipHPEffectCallback();
                }
                break;
        }
    }

    public void HPEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        // Ship targets switch to the ShipHP tooltip template, matching HPEffectCallback.
        if (effect.Target == EventsData.EventTarget.Ship)
            ShipHPEffectStringCallback();
        else
            currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.HP, effect.Parameters);
    }

    public void TraitEffectCallback()
    {
        // Same member handling as HPEffectCallback, including the -1 captain branch. The Captain
        // target also has a tutorial branch.
        var effect = currentOutcome.Effects[currentEffectIndex];
        
        switch (effect.Target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
            case EventsData.EventTarget.Option_Actor:
            case EventsData.EventTarget.RandomCrew:
            case EventsData.EventTarget.RandomCharacter:
            case EventsData.EventTarget.HighestValue:
                if (this.currentEffectValues.Count > 0)
                {
                    var ID = this.currentEffectValues[0];

                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.Trait, effect.Parameters);

                    if (ID == -1)
                    {
                        GUIManager.ShowEffectWithCaptain(activeEventEffects[currentEffectIndex].IndexInPopup2, text);
                    }
                    else if (ID != int.MaxValue)
                    {                     
                        var member = gameDB.Crew.GetCrewMemberFromID(ID);

                        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, member, text);
                    }
                }
                else
                {
                    Debug.LogError("Target tagged member missing " + effect.Target.ToString());
                }
                break;
            case EventsData.EventTarget.AllCharacters:
                {
                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.Trait, effect.Parameters, EffectString.SpecialCaseType.AllCharacters);

                    GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.CrewPopup2Icon, text);
                }
                break;
            case EventsData.EventTarget.AllCrew:
                {
                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.Trait, effect.Parameters, EffectString.SpecialCaseType.AllCrew);

                    GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.CrewPopup2Icon, text);
                }
                break;
            case EventsData.EventTarget.Captain:
                {
                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.Trait, effect.Parameters);
                    
                    // In the tutorial the first crew member is drawn in place of the captain
                    // display.
                    if (this.gameDB.Tutorial)
                    {
                        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, this.gameDB.Crew.Members[0], text);
                    }
                    else
                    {
                        GUIManager.ShowEffectWithCaptain(activeEventEffects[currentEffectIndex].IndexInPopup2, text);
                    }
                }
                break;
        }
    }

    public void TraitEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.Trait, effect.Parameters);
    }

    public void StateEffectCallback()
    {
        // Same member handling as HPEffectCallback, with separate group and captain templates.
        var effect = currentOutcome.Effects[currentEffectIndex];
        
        switch (effect.Target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
            case EventsData.EventTarget.Option_Actor:
            case EventsData.EventTarget.RandomCrew:
            case EventsData.EventTarget.RandomCharacter:
            case EventsData.EventTarget.HighestValue:
                if (this.currentEffectValues.Count > 0)
                {
                    var ID = this.currentEffectValues[0];

                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.State, effect.Parameters);

                    if (ID == -1)
                    {
                        GUIManager.ShowEffectWithCaptain(activeEventEffects[currentEffectIndex].IndexInPopup2, text);
                    }
                    else if (ID != int.MaxValue)
                    {
                        var member = gameDB.Crew.GetCrewMemberFromID(ID);

                        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, member, text);
                    }
                }
                else
                {
                    Debug.LogError("Target tagged member missing " + effect.Target.ToString());
                }
                break;
            case EventsData.EventTarget.AllCharacters:
                {
                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.State, effect.Parameters, EffectString.SpecialCaseType.AllCharacters);
                    
                    GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.CrewPopup2Icon, text);
                }
                break;
            case EventsData.EventTarget.AllCrew:
                {
                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.State, effect.Parameters, EffectString.SpecialCaseType.AllCrew);

                    GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.CrewPopup2Icon, text);
                }
                break;
            case EventsData.EventTarget.Captain:
                {
                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.State, effect.Parameters);
                    
                    GUIManager.ShowEffectWithCaptain(activeEventEffects[currentEffectIndex].IndexInPopup2, text);
                }
                break;
        }
    }

    public void StateEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.State, effect.Parameters);
    }

    public void DeathEffectCallback()
    {
        // Only Actor1, Actor2, Option_Actor and RandomCrew draw a member. RandomCharacter and
        // HighestValue draw no row.
        var effect = currentOutcome.Effects[currentEffectIndex];
        
        switch (effect.Target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
            case EventsData.EventTarget.Option_Actor:
            case EventsData.EventTarget.RandomCrew:
                if (this.currentEffectValues.Count > 0)
                {
                    var ID = this.currentEffectValues[0];

                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.Death, effect.Parameters);

                    // Only int.MaxValue is filtered; there is no captain branch for -1 here.
                    if (ID != int.MaxValue)
                    {
                        var member = gameDB.Crew.GetCrewMemberFromID(ID);

                        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, member, text);
                    }
                }
                else
                {
                    Debug.LogError("Target tagged member missing " + effect.Target.ToString());
                }
                break;
            case EventsData.EventTarget.AllCrew:
            case EventsData.EventTarget.AllCharacters:
                {
                    // Both group targets use the AllCrew template.
                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.Death, effect.Parameters, EffectString.SpecialCaseType.AllCrew);

                    GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.CrewPopup2Icon, text);
                }
                break;
        }
    }

    public void DeathEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        // Mirrors DeathEffectCallback: both group targets use the AllCrew tooltip template.
        if (effect.Target == EventsData.EventTarget.AllCharacters || effect.Target == EventsData.EventTarget.AllCrew)
            currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.Death, effect.Parameters, EffectString.SpecialCaseType.AllCrew);
        else
            currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.Death, effect.Parameters);
    }

    public void MoneyEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetPopup2ReplacedString(EventsData.EventEffectType.Money, effect.Parameters);
        // Drawn with the cash icon whatever the effect's target.
        GUIManager.ShowEffectWithCash(activeEventEffects[currentEffectIndex].IndexInPopup2, text);
    }

    public void MoneyEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetEffectTooltipReplacedString(EventsData.EventEffectType.Money, effect.Parameters);
        currentTagReplaced = text;
    }

    public void PrestigeEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetPopup2ReplacedString(EventsData.EventEffectType.Prestige, effect.Parameters);
        // Drawn with the captain display whatever the effect's target.
        GUIManager.ShowEffectWithCaptain(activeEventEffects[currentEffectIndex].IndexInPopup2, text);
    }

    public void PrestigeEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetEffectTooltipReplacedString(EventsData.EventEffectType.Prestige, effect.Parameters);
        currentTagReplaced = text;
    }

    public void ShipHPEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetPopup2ReplacedString(EventsData.EventEffectType.ShipHP, effect.Parameters);
        // Uses the ShipHP template and ship icon. It is also reached through HPEffectCallback for
        // Ship targets.
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.ShipPopup2Icon, text);
    }

    public void ShipHPEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetEffectTooltipReplacedString(EventsData.EventEffectType.ShipHP, effect.Parameters);
        currentTagReplaced = text;
    }

    public void ResourceEffectCallback()
    {
        // icon reference
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, this.currentEffectValues);
    }

    public void ResourceEffectStringCallback()
    {
        // The tooltip comes from the Resource template with the effect's parameters.
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetEffectTooltipReplacedString(EventsData.EventEffectType.Resource, effect.Parameters);
        currentTagReplaced = text;
    }

    public void RandomResorucesEffectCallback()
    {
        // icon reference
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, this.currentEffectValues);
    }

    public void RandomResourcesEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        // Parameters[0] selects the template variant: All uses the Default template, and each
        // other RandomChoice uses its same-named special case. An unlisted value leaves the text
        // empty, which GetReplacedTag logs as a failed replacement.
        var choice = (EventsData.RandomChoice)(int)effect.Parameters[0];
        string tooltip = string.Empty;
        switch (choice)
        {
            case EventsData.RandomChoice.All:
                tooltip = GetEffectTooltipReplacedString(EventsData.EventEffectType.RandomResources, effect.Parameters);
                break;
            case EventsData.RandomChoice.Random1:
                tooltip = GetEffectTooltipReplacedString(EventsData.EventEffectType.RandomResources, effect.Parameters, EffectString.SpecialCaseType.Random1);
                break;
            case EventsData.RandomChoice.Random1Except:
                tooltip = GetEffectTooltipReplacedString(EventsData.EventEffectType.RandomResources, effect.Parameters, EffectString.SpecialCaseType.Random1Except);
                break;
            case EventsData.RandomChoice.RandomMultiple:
                tooltip = GetEffectTooltipReplacedString(EventsData.EventEffectType.RandomResources, effect.Parameters, EffectString.SpecialCaseType.RandomMultiple);
                break;
            case EventsData.RandomChoice.RandomMultipleExcept:
                tooltip = GetEffectTooltipReplacedString(EventsData.EventEffectType.RandomResources, effect.Parameters, EffectString.SpecialCaseType.RandomMultipleExcept);
                break;
        }

        currentTagReplaced = tooltip;
    }

    public void ResourceIntervalEffectCallback()
    {
        // icon reference
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, this.currentEffectValues);
    }

    public void ResourceIntervalEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        // The tooltip comes from the ResourceInterval template.
        var text = GetEffectTooltipReplacedString(EventsData.EventEffectType.ResourceInterval, effect.Parameters);
        currentTagReplaced = text;
    }

    public void RandomResourceIntervalEffectCallback()
    {
        // icon reference
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, this.currentEffectValues);
    }

    public void RandomResourceIntervalEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        // Same choice-to-template mapping as RandomResourcesEffectStringCallback, over the
        // RandomResourcesInterval templates.
        var choice = (EventsData.RandomChoice)(int)effect.Parameters[0];
        string tooltip = string.Empty;
        switch (choice)
        {
            case EventsData.RandomChoice.All:
                tooltip = GetEffectTooltipReplacedString(EventsData.EventEffectType.RandomResourcesInterval, effect.Parameters);
                break;
            case EventsData.RandomChoice.Random1:
                tooltip = GetEffectTooltipReplacedString(EventsData.EventEffectType.RandomResourcesInterval, effect.Parameters, EffectString.SpecialCaseType.Random1);
                break;
            case EventsData.RandomChoice.Random1Except:
                tooltip = GetEffectTooltipReplacedString(EventsData.EventEffectType.RandomResourcesInterval, effect.Parameters, EffectString.SpecialCaseType.Random1Except);
                break;
            case EventsData.RandomChoice.RandomMultiple:
                tooltip = GetEffectTooltipReplacedString(EventsData.EventEffectType.RandomResourcesInterval, effect.Parameters, EffectString.SpecialCaseType.RandomMultiple);
                break;
            case EventsData.RandomChoice.RandomMultipleExcept:
                tooltip = GetEffectTooltipReplacedString(EventsData.EventEffectType.RandomResourcesInterval, effect.Parameters, EffectString.SpecialCaseType.RandomMultipleExcept);
                break;
        }

        currentTagReplaced = tooltip;
    }

    public void CombatEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetPopup2ReplacedString(EventsData.EventEffectType.Combat, effect.Parameters);
        // Combat effects use the ship icon.
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.ShipPopup2Icon, text);
    }

    public void CombatEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.Combat, effect.Parameters);
    }

    public void AutoCombatEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetPopup2ReplacedString(EventsData.EventEffectType.AutoCombat, effect.Parameters);
        // Auto-combat also uses the ship icon.
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.ShipPopup2Icon, text);
    }

    public void AutoCombatEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.AutoCombat, effect.Parameters);
    }
    public void PirateBecomePassiveEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetPopup2ReplacedString(EventsData.EventEffectType.PirateBecomePassive, effect.Parameters);
        // Uses the ship icon.
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.ShipPopup2Icon, text);
    }

    public void PirateBecomePassiveEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.PirateBecomePassive, effect.Parameters);
    }

    public void GameOverEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetPopup2ReplacedString(EventsData.EventEffectType.GameOver, effect.Parameters);
        // Uses the ship icon.
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.ShipPopup2Icon, text);
    }

    public void GameOverEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.GameOver, effect.Parameters);
    }
    public void CombatSpecialEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetPopup2ReplacedString(EventsData.EventEffectType.CombatSpecial, effect.Parameters);
        // Uses the ship icon.
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.ShipPopup2Icon, text);
    }

    public void CombatSpecialEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.CombatSpecial, effect.Parameters);
    }

    public void FireEventEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetPopup2ReplacedString(EventsData.EventEffectType.FireEvent, effect.Parameters);
        // Uses the crew icon.
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.CrewPopup2Icon, text);
    }

    public void FireEventEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.FireEvent, effect.Parameters);
    }

    public void ChangeQuestStatusEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetPopup2ReplacedString(EventsData.EventEffectType.ChangeQuestStatus, effect.Parameters);
        // The quest status and step callbacks, here and below, all use the quest icon.
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.QuestPopup2Icon, text);
    }

    public void ChangeQuestStatusEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.ChangeQuestStatus, effect.Parameters);
    }    
    
    public void ChangeQuestStepEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetPopup2ReplacedString(EventsData.EventEffectType.ChangeQuestStep, effect.Parameters);
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.QuestPopup2Icon, text);
    }

    public void ChangeQuestStepEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.ChangeQuestStep, effect.Parameters);
    }
    
    public void ChangeAnotherQuestStatusEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetPopup2ReplacedString(EventsData.EventEffectType.ChangeAnotherQuestStatus, effect.Parameters);
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.QuestPopup2Icon, text);
    }

    public void ChangeAnotherQuestStatusEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.ChangeAnotherQuestStatus, effect.Parameters);
    }    
    
    public void ChangeAnotherQuestStepEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetPopup2ReplacedString(EventsData.EventEffectType.ChangeAnotherQuestStep, effect.Parameters);
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.QuestPopup2Icon, text);
    }

    public void ChangeAnotherQuestStepEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.ChangeAnotherQuestStep, effect.Parameters);
    }    

    public void HireCharacterEffectCallback()
    {
        // Element 0 of the effect values is the hired member's ID. When no values came back the
        // failure is logged and no row is drawn.
        if(this.currentEffectValues.Count > 0)
        { 
            var ID = this.currentEffectValues[0];
            var effect = currentOutcome.Effects[currentEffectIndex];

            var text = GetPopup2ReplacedString(EventsData.EventEffectType.HireCharacter, effect.Parameters);

            var member = gameDB.Crew.GetCrewMemberFromID(ID);
            GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, member, text);
        }
        else
        {
            Debug.LogError("Target unique character not present");
        }
    }

    public void HireCharacterEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.HireCharacter, effect.Parameters);
    }

    public void CombatQuestEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetPopup2ReplacedString(EventsData.EventEffectType.CombatQuest, effect.Parameters);
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.QuestPopup2Icon, text);
    }

    public void CombatQuestEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.CombatQuest, effect.Parameters);
    }

    public void XPEffectCallback()
    {
        // Same member handling as HPEffectCallback. The Ship target is grouped with AllCharacters
        // and shares its template and crew icon.
        var effect = currentOutcome.Effects[currentEffectIndex];
        
        switch (effect.Target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
            case EventsData.EventTarget.Option_Actor:
            case EventsData.EventTarget.RandomCrew:
            case EventsData.EventTarget.RandomCharacter:
            case EventsData.EventTarget.HighestValue:
                if (this.currentEffectValues.Count > 0)
                {
                    var ID = this.currentEffectValues[0];

                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.XP, effect.Parameters);

                    if (ID == -1)
                    {
                        GUIManager.ShowEffectWithCaptain(activeEventEffects[currentEffectIndex].IndexInPopup2, text);
                    }
                    else if (ID != int.MaxValue)
                    {                     
                        var member = gameDB.Crew.GetCrewMemberFromID(ID);

                        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, member, text);
                    }
                }
                else
                {
                    Debug.LogError("Target tagged member missing " + effect.Target.ToString());
                }
                break;
            case EventsData.EventTarget.AllCharacters:
            case EventsData.EventTarget.Ship:
                {
                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.XP, effect.Parameters, EffectString.SpecialCaseType.AllCharacters);

                    GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.CrewPopup2Icon, text);
                }
                break;
            case EventsData.EventTarget.AllCrew:
                {
                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.XP, effect.Parameters, EffectString.SpecialCaseType.AllCrew);

                    GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.CrewPopup2Icon, text);
                }
                break;
            case EventsData.EventTarget.Captain:
                {
                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.XP, effect.Parameters);
                    
                    GUIManager.ShowEffectWithCaptain(activeEventEffects[currentEffectIndex].IndexInPopup2, text);
                }
                break;
        }
    }

    public void XPEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.XP, effect.Parameters);
    }

    public void CreateTrivialQuestEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetPopup2ReplacedString(EventsData.EventEffectType.CreateTrivialQuest, effect.Parameters);
        // Uses the quest icon.
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.QuestPopup2Icon, text);
    }

    public void CreateTrivialQuestEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.CreateTrivialQuest, effect.Parameters);
    }

    public void SetVipStatusEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        switch (effect.Target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
            case EventsData.EventTarget.Option_Actor:
            case EventsData.EventTarget.RandomCrew:
                if (this.currentEffectValues.Count > 0)
                {
                    var ID = this.currentEffectValues[0];

                    // Parameters[0] equal to 1 selects the Default text, and any other value
                    // selects the Stop text.
                    var SpecialCase = (int)effect.Parameters[0] == 1 ? EffectString.SpecialCaseType.Default : EffectString.SpecialCaseType.Stop;

                    var text = GetPopup2ReplacedString(EventsData.EventEffectType.SetVipStatus, effect.Parameters, SpecialCase);

                    if (ID != int.MaxValue)
                    {                     
                        var member = gameDB.Crew.GetCrewMemberFromID(ID);

                        // A null member lookup falls back to the captain display. Only
                        // single-member targets draw a row.
                        if (member == null)
                        {
                            GUIManager.ShowEffectWithCaptain(activeEventEffects[currentEffectIndex].IndexInPopup2, text);
                        }
                        else
                        {
                            GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, member, text);
                        }
                    }
                }
                else
                {
                    Debug.LogError("Target tagged member missing " + effect.Target.ToString());
                }
                break;
        }
    }

    public void SetVipStatusEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        // Same Parameters[0] rule as SetVipStatusEffectCallback.
        var SpecialCase = (int)effect.Parameters[0] == 1 ? EffectString.SpecialCaseType.Default : EffectString.SpecialCaseType.Stop;

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.SetVipStatus, effect.Parameters, SpecialCase);
    }   

    public void ChangeWindStrengthEffectCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        var text = GetPopup2ReplacedString(EventsData.EventEffectType.ChangeWindStrength, effect.Parameters);
        // Uses the ship icon.
        GUIManager.ShowEffect(activeEventEffects[currentEffectIndex].IndexInPopup2, Singleton<EventGUISingleton>.Instance.ShipPopup2Icon, text);
    }

    public void ChangeWindStrengthEffectStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];

        currentTagReplaced = GetEffectTooltipReplacedString(EventsData.EventEffectType.ChangeWindStrength, effect.Parameters);
    }    
    #endregion

    // Callbacks for when a tooltip tag needs to be replaced 
    #region TooltipCallbacks
    private string GetCrewMemberTooltip(CrewMember member)
    {
        // Produces the class name followed by the member's name.
        var classObject = this.gameStaticDB.GetClassFromType(member.Class);
        return classObject.ClassName + " " + member.Name;
    }

    private string GetCaptainTooltip()
    {
        // Produces "Captain" followed by the captain's name.
        return "Captain " + this.gameDB.Captain.Name;
    }

    private string GetMemberTooltip(int index)
    {
        // -1 gives the captain text, int.MaxValue an empty string, and any other value the crew
        // member's class and name.
        if (index == -1)
        {
            return GetCaptainTooltip();
        }
        else if (index != int.MaxValue)
        {
            var member = gameDB.Crew.GetCrewMemberFromID(index);

            return GetCrewMemberTooltip(member);
        }

        return string.Empty;
    }

    /// <summary>
    /// Passes the tagged member index, and the member's class unless the member is the captain
    /// (-1) or there is no tagged member (int.MaxValue).
    /// </summary>
    public void TagTargetStringCallback()
    {
        var effect = currentOutcome.Effects[currentEffectIndex];
        int memberIndex = GetIndexFromEffectTarget(effect.Target);

        var result = new List<object>();
        result.Add(memberIndex);
        if (memberIndex != -1 && memberIndex != int.MaxValue)
        {
            var member = this.gameDB.Crew.GetCrewMemberFromID(memberIndex);
            result.Add(member.Class);
        }

        // The parameters are [member index] or [member index, class], which feed %MEMBER_NAME and
        // %CLASS_NAME in the target template. Without the class, %CLASS_NAME prints Captain.
        currentTagReplaced = GetTargetTooltipReplacedString(effect.Target, result.ToArray());
    }

    public void OptionActorTargetStringCallback()
    {
        // currentOptionIndex is the option being built in ActivateEvent's loop, so the lookup
        // matches the Option_Actor member of that option.
        var memberIndex = GetIndexFromOptionTag(this.currentOptionIndex);

        var result = new List<object>();
        result.Add(memberIndex);
        if (memberIndex != -1 && memberIndex != int.MaxValue)
        {
            var member = this.gameDB.Crew.GetCrewMemberFromID(memberIndex);
            result.Add(member.Class);
        }

        currentTagReplaced = GetTargetTooltipReplacedString(EventsData.EventTarget.Option_Actor, result.ToArray());
    }

    public void CaptainTargetStringCallback()
    {
        var result = new List<object>();
        // -1 is the captain's member index. No class is added, so %CLASS_NAME resolves to Captain.
        result.Add(-1);

        currentTagReplaced = GetTargetTooltipReplacedString(EventsData.EventTarget.Captain, result.ToArray());
    }

    public void RandomCrewTargetStringCallback()
    {
        // These targets pass no parameters, so parameter tags in their templates keep their raw
        // text.
        currentTagReplaced = GetTargetTooltipReplacedString(EventsData.EventTarget.RandomCrew, new object[0]);
    }

    public void RandomCharacterTargetStringCallback()
    {
        currentTagReplaced = GetTargetTooltipReplacedString(EventsData.EventTarget.RandomCharacter, new object[0]);
    }

    public void AllCrewTargetStringCallback()
    {
        currentTagReplaced = GetTargetTooltipReplacedString(EventsData.EventTarget.AllCrew, new object[0]);
    }

    public void AllCharactersTargetStringCallback()
    {
        currentTagReplaced = GetTargetTooltipReplacedString(EventsData.EventTarget.AllCharacters, new object[0]);
    }

    public void ShipTargetStringCallback()
    {
        currentTagReplaced = GetTargetTooltipReplacedString(EventsData.EventTarget.Ship, new object[0]);
    }
    #endregion

    /// <summary>
    /// Lays out Popup2 rows. A single counter, firstPopup2Index, counts effects of any listed type
    /// seen so far; every one after the first is flagged Duplicate, even when its type differs from
    /// the first.
    /// </summary>
    public List<ActiveEventEffect> GetNonduplicatedEvents(EventEffect2[] effects)
    {
        var nondeuplicatedEffects = new List<ActiveEventEffect>(effects.Length);

        int firstPopup2Index = 0;
        for (int i = 0; i < effects.Length; ++i)
        {
            var activeEventEffect = new ActiveEventEffect();
            activeEventEffect.Effect = effects[i];

            if (this.DuplicateEffectPopup2Items.Contains(effects[i].Type))
            {
                activeEventEffect.Duplicate = (firstPopup2Index > 0);
                firstPopup2Index++;
            }
            else
            {
                activeEventEffect.Duplicate = false;
            }

            // Rows shift up by the duplicates seen so far. Example: with types [A, R, R, B] and
            // only R listed, A gets row 0, the first R row 1, the second R row 2 - 2 + 1 = 1
            // (hidden as a duplicate), and B row 3 - 2 + 1 = 2.
            activeEventEffect.IndexInPopup2 = firstPopup2Index <= 1 ? i : i - firstPopup2Index + 1;
            nondeuplicatedEffects.Add(activeEventEffect);
        }

        return nondeuplicatedEffects;
    }

    /// <summary>
    /// Applies the chosen option. It rolls the outcome with the chances stored for that option,
    /// applies the outcome's effects, then builds Popup2 with one row for each non-duplicate
    /// effect.
    /// </summary>
    public void OnPopup1Selected(int option)
    {
        GUIManager.HidePopup1();

        var selectedPopup1Option = ActivatedEvent.Options[option];
        // An entry exists for every option index, because ActivateEvent adds one per option.
        var chances = this.OptionsChances.Slinq().First(c => c.OptionIndex == option);

        var outcomeIdx = this.ChanceHandler.ApplyChanceAndGetOutcome(chances.Chances, selectedPopup1Option.Chance);

        currentOutcome = selectedPopup1Option.Outcomes[outcomeIdx];

        List<List<int>> EffectValues;
        // Effects are applied before Popup2 is drawn, and the rows read the values ApplyEffects
        // returned. EffectValues is indexed like the effects array.
        this.EffectsHandler.ApplyEffects(currentOutcome.Effects, this.GetIndexFromOptionTag(option), this.Quests, this.Modifiers, out EffectValues);

        this.activeEventEffects = GetNonduplicatedEvents(currentOutcome.Effects);

        // The row count excludes duplicates, matching the IndexInPopup2 values computed just
        // above.
        GUIManager.ShowPopup2(ActivatedEvent, this.activeEventEffects.Slinq().Count(e => !e.Duplicate), currentOutcome.Popup2Description);
        for (int i = 0; i < activeEventEffects.Count; ++i)
        {
            if (!activeEventEffects[i].Duplicate)
            {
                // Set before Invoke, because the effect callbacks take no arguments and read these
                // fields.
                currentEffectIndex = i;
                currentEffectValues = EffectValues[i];
                
                foreach (var EffectCallback in this.EffectCallbacks)
                {
                    if (EffectCallback.Effect == activeEventEffects[i].Effect.Type)
                    {
                        EffectCallback.Callback.Invoke();
                        break;
                    }
                }
            }
        }

        // navigation gui needs update, because this update is not called when the there is an event popup
        if(Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation)
        {
            Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();
        }
    }

    /// <summary>
    /// Ends the event or continues its chain. When a chain is pending but the simulation refuses
    /// it, NextEventInChain stays set for ActivatePendingEventsAfterCombat and this event closes as
    /// usual.
    /// </summary>
    public void OnPopup2Closed()
    {
        GUIManager.HidePopup2();

        bool fired = false;
        // Without a simEventManager the chained event is allowed to fire.
        if (NextEventInChain != string.Empty && (this.simEventManager == null || this.simEventManager.CanFireNextEvent()))
        {
            fired = FireNextEventChain();
        }

        // When no chained event was shown, the simulation is told the event is over and
        // ActivatedEvent is cleared, which makes IsPopupActive false.
        if (!fired)
        {
            if (simEventManager != null)
            {
                simEventManager.EventHappened();
            }

            this.ActivatedEvent = null;
        }
    }

    /// <summary>
    /// Shows the pending chained event. The prerequisite verdict is ignored and only its outputs
    /// are used, with no FillEmptyMarks step. An unknown ID is logged and dropped, and false is
    /// returned.
    /// </summary>
    private bool FireNextEventChain()
    {
        var candidateEvent = Manager.Events.Slinq().FirstOrDefault(e => e.ID == NextEventInChain);
        if (candidateEvent != null)
        {
            PrerequisitesHandler.AreEventPrerequisitesSatisfied(candidateEvent.Prerequisites, candidateEvent.Marks, out Tags, out Quests, out Modifiers);
            ActivatedEvent = candidateEvent;
            ActivateEvent();
            // Cleared after ActivateEvent, so ActivateEvent still sees a pending chain and pushes
            // no second pause.
            NextEventInChain = string.Empty;

            return true;
        }
        else
        {
            Debug.Log("Next Level to fire not found, ID " + NextEventInChain);
            NextEventInChain = string.Empty;

            return false;
        }
    }

    /// <summary>
    /// Fires a pending chained event without asking CanFireNextEvent. The result is ignored, so an
    /// unknown ID is only logged and no EventHappened call follows.
    /// </summary>
    public void ActivatePendingEventsAfterCombat()
    {
        if(NextEventInChain != string.Empty)
        {
            FireNextEventChain();
        }
    }

}
