/*
 * Decides whether a narrative event and each of its options may run by checking data-driven
 * prerequisites against the current game state. Target callbacks fill a shared candidate pool of
 * member IDs (in_Members). Prerequisite callbacks are looked up by type and invoked through
 * delegates built in Awake; they read the current Prerequisite's Parameters, write the filtered
 * pool to out_Members and set PrerequisiteSatisfied, which CallPrerequisiteCallback returns. The
 * event pass picks random Actor1 and Actor2 members into tags and then tests the unmarked
 * prerequisites; the option pass narrows a pool of option actors. Marks, in_Tags and gameDB must
 * be set before the callbacks that read them run.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Smooth.Slinq;
using static EventsData;

public class EventsPrerequisitesHandler : MonoBehaviour {
    /// <summary>
    /// Pairs a prerequisite type with a callback. CallPrerequisiteCallback runs only the first
    /// entry whose PrerequisiteType matches, so a later entry with the same type never runs.
    /// </summary>
    public List<PrerequisiteCallback> PrerequisiteCallBacks;
    /// <summary>
    /// Pairs an option target with a callback that appends members to in_Members.
    /// CallTargetCallback uses the first matching entry and leaves the pool empty when none
    /// matches.
    /// </summary>
    public List<OptionTargetCallback> TargetCallBacks;

    /// <summary>
    /// The prerequisite being evaluated. CallPrerequisiteCallback stores it just before invoking a
    /// callback, because the callbacks take no arguments and read their Parameters from here.
    /// </summary>
    EventPrerequisite2 Prerequisite;
    /// <summary>
    /// Marks of the evaluation in progress, assigned by the public entry points.
    /// GetPrerequisitesWithMark reads this field, so it must be set before that method runs.
    /// </summary>
    EventMark[] Marks;
    /// <summary>
    /// Result slot that each prerequisite callback writes and CallPrerequisiteCallback returns.
    /// CallPrerequisiteCallback does not clear it, so a callback is expected to assign it itself.
    /// </summary>
    bool PrerequisiteSatisfied;
    /// <summary>
    /// IsOptionEnabled sets this to Int32.MaxValue for each option, and the member logging
    /// callbacks overwrite it with the first hired crew member.
    /// </summary>
    int currentOptionMember;
    /// <summary>
    /// Tags read by the Actor1 and Actor2 target callbacks. Only IsOptionEnabled assigns this
    /// field.
    /// </summary>
    List<EventTag> in_Tags;
    /// <summary>
    /// Candidate pool of member IDs. CallTargetCallback rebuilds it as an empty list and the target
    /// callback then fills it; -1 is the entry that OnTargetCaptain adds.
    /// </summary>
    List<int> in_Members;
    /// <summary>
    /// Filtered pool produced by member-based checks. It is replaced with an empty list before
    /// every prerequisite callback, so a check that never writes it hands back an empty pool.
    /// </summary>
    List<int> out_Members;
    /// <summary>
    /// Quest IDs reported by the EqualTo branches of the quest checks. It is reset before each
    /// callback, and AreEventPrerequisitesSatisfied gathers it after each passing unmarked check.
    /// </summary>
    List<int> out_Quests;
    /// <summary>
    /// Modifier IDs reported by the EqualTo branch of OnShipInModifier. Like out_Quests, it is
    /// reset before each callback and gathered by AreEventPrerequisitesSatisfied.
    /// </summary>
    List<int> out_Modifiers;

    /// <summary>
    /// Optional debug panel. The entry points write headings to it only when it exists, while the
    /// logging callbacks call it without a check.
    /// </summary>
    EventsTest Test;
    /// <summary>
    /// Level database read by the money, crew, ship, quest and history checks and by the crew
    /// target callbacks. It is set by OnLevelLoaded.
    /// </summary>
    GameDB gameDB;

    void Awake() {
        // FindObjectOfType returns null when the scene has no EventsTest, and the null checks in
        // the entry points allow for that.
        Test = FindObjectOfType<EventsTest>();

        //Get the methods
        TargetCallBacks.ForEach(t => t.RuntimeCallback = Utils.GetActionFromEvent(t.Callback));
        PrerequisiteCallBacks.ForEach(t => t.RuntimeCallback = Utils.GetActionFromEvent(t.Callback));
    }

    void OnLevelLoaded() {
        // Caches the level's database for the callbacks that read gameDB rather than LevelManager.
        // Those callbacks depend on this method having run first.
        gameDB = LevelManager.Instance.gameDB;
    }

    //Utils
    bool CallPrerequisiteCallback(EventPrerequisite2 prereq) {
        // Runs the first prerequisite callback whose type matches prereq and returns the flag it
        // set. Prerequisite is stored first because the callback reads it. All three output lists
        // are replaced with fresh empty lists right before the call, so one check's members,
        // quests or modifiers never leak into the next. When no entry matches, it returns false
        // and leaves the outputs as they were.
        Prerequisite = prereq;
        foreach(PrerequisiteCallback t in PrerequisiteCallBacks)
            if(t.PrerequisiteType == prereq.Type) {
                out_Members = new List<int>();
                out_Quests = new List<int>();
                out_Modifiers = new List<int>();
                t.RuntimeCallback();
                return PrerequisiteSatisfied;
            }
        return false;
    }
    /// <summary>
    /// Rebuilds the candidate pool for one target. in_Members is replaced with an empty list, then
    /// the first callback registered for that target appends its members. Any narrowing done before
    /// the call is discarded, which is why callers filter again afterwards. Example: AllCharacters
    /// with hired crew 3 and 7 yields {3, 7, -1}.
    /// </summary>
    void CallTargetCallback(EventOptionTarget target) {
        in_Members = new List<int>();
        // FirstOrDefault gives null when no entry has this TargetType. The null check below then
        // skips the call and the pool stays empty.
        OptionTargetCallback validIndex = TargetCallBacks.Slinq().Where(c => c.TargetType == target).FirstOrDefault();
        if(validIndex != null)
            validIndex.RuntimeCallback();
    }
    /// <summary>
    /// Collects the prerequisites that Marks ties to the given mark, in the order the marks appear.
    /// Marks whose PrerequisiteNum falls outside the array are skipped. Two marks pointing at the
    /// same index add that prerequisite twice. Example: marks (Actor1, 2), (Actor2, 0) and (Actor1,
    /// 5) over three prerequisites yield only prerequisites[2] for Actor1.
    /// </summary>
    List<EventPrerequisite2> GetPrerequisitesWithMark(EventPrerequisite2[] prerequisites, EventMark.ActorMarkType mark) {
        List<EventPrerequisite2> curMarkPrereqs = new List<EventPrerequisite2>();
        for(int i = 0; i < Marks.Length; i++)
            if(Marks[i].Actor == mark && Marks[i].PrerequisiteNum < prerequisites.Length && Marks[i].PrerequisiteNum >= 0)
                curMarkPrereqs.Add(prerequisites[Marks[i].PrerequisiteNum]);
        return curMarkPrereqs;
    }

    /// <summary>
    /// Option-side pass. It narrows a pool through every prerequisite tied to mark, checking each
    /// one against the current pool and then cutting the result to that step's own target. On
    /// success, members receives the surviving pool and, for marks other than Option_Actor, one
    /// random survivor is added to tags. On the first failed check, or when the pool is empty
    /// before a check, members is emptied and false is returned. With no marked prerequisites, the
    /// pool is every character and the call succeeds.
    /// </summary>
    bool AreOptionPrerequisitesSatisfiedWithMark(EventPrerequisite2[] prerequisites, EventMark.ActorMarkType mark, ref List<EventTag> tags, EventPrerequisiteTarget[] targets, out List<int> members, bool removeActors = false) {
        //Set the target
        List<EventPrerequisite2> curMarkPrereqs = GetPrerequisitesWithMark(prerequisites, mark);

        // The pool is seeded from the target of the first marked prerequisite. Its index is found
        // with IndexOf, so the lookup relies on prerequisites containing that same entry.
        if(curMarkPrereqs.Count > 0) {
            //First, find the target character
            EventPrerequisiteTarget target = targets.Slinq().Where(t => t.PrerequisiteNum == prerequisites.Slinq().ToList().IndexOf(curMarkPrereqs[0])).First();
            // Loads that first target's members into in_Members as the starting pool.
            CallTargetCallback(target.Target);

            //We remove any previously selected actors from the choices
            if(removeActors) {
                // tags is a ref parameter, and C# does not allow a ref parameter inside a lambda,
                // so a copy is captured instead. Members tagged as Actor1 or Actor2 are then
                // dropped. Example: pool {3, 7, -1} with Actor1 tagged as 3 becomes {7, -1}.
                List<EventTag> curTags = new List<EventTag>(tags);
                in_Members.RemoveAll(m => curTags.Slinq().Where(t => t.IndexOrValue == m && (t.Target == EventTarget.Actor1 || t.Target == EventTarget.Actor2)).Count() > 0);
            }

            // Walks prerequisites in array order rather than in curMarkPrereqs order, so the index
            // i is available for the per-step target lookup. Entries without this mark are
            // skipped.
            for(int i = 0; i < prerequisites.Length; i++) {
                if(!curMarkPrereqs.Contains(prerequisites[i]))
                    continue;

                //Loop through all the prerequisite callbacks and check for satisfaction
                EventPrerequisite2 prereq = prerequisites[i];
                //If there are no more actors that allow this prerequisite, exit
                if(in_Members.Count == 0) {
                    // The pool ran out before this check, so no member can satisfy the remaining
                    // marked prerequisites.
                    members = new List<int>();
                    return false;
                }
                // The check filters the pool as it stands, before this step's own target is
                // applied.
                bool result = CallPrerequisiteCallback(prereq);
                if(result) {
                    // Finds the target entry whose PrerequisiteNum equals this step's index.
                    EventPrerequisiteTarget stepTarget1 = targets.Slinq().First(t => t.PrerequisiteNum == i);

                    // Reloading the step's target replaces in_Members, so the next line keeps only
                    // members that passed the check and also belong to this target. Example:
                    // out_Members {7} with target AllCrew {3, 7} leaves {7}. A Captain target {-1}
                    // would leave the pool empty, and the next marked step would then fail.
                    CallTargetCallback(stepTarget1.Target);
                    in_Members = out_Members.Slinq().Where(m => in_Members.Contains(m)).ToList();
                }
                else {
                    members = new List<int>();
                    return false;
                }
            }

            // A tag is picked only after every marked check has passed, so the chosen member
            // satisfies all of them.
            members = new List<int>(in_Members);
            if(mark != EventMark.ActorMarkType.Option_Actor) {
                EventTag newTag = new EventTag();
                newTag.Target = EventMarkToEventTarget(mark);
                // Draws one surviving member at random through Utils.GetSysRandomListElement.
                newTag.IndexOrValue = Utils.GetSysRandomListElement(in_Members);
                tags.Add(newTag);
            }
        }
        else
            CallTargetCallback(EventOptionTarget.AllCharacters);

        // Reached both after the marked checks and in the no-marks case. In the no-marks case the
        // pool is every hired crew member plus -1.
        members = new List<int>(in_Members);
        return true;
    }

    /// <summary>
    /// Event-side pass for one actor mark. It loads the pool for target, optionally removes actors
    /// that are already tagged, then runs each marked prerequisite in Marks order, replacing the
    /// pool with that check's out_Members. A failed check, or an empty pool before a check, empties
    /// members and returns false. On success a random survivor becomes this mark's tag; with no
    /// marked prerequisites nothing is tagged and members is the whole pool.
    /// </summary>
    bool AreEventPrerequisitesSatisfiedWithMark(EventPrerequisite2[] prerequisites, EventMark.ActorMarkType mark, ref List<EventTag> tags, EventOptionTarget target, out List<int> members, bool removeActors = false) {
        //Set the target
        List<EventPrerequisite2> curMarkPrereqs = GetPrerequisitesWithMark(prerequisites, mark);
        // Loaded before the mark test, so members holds the full pool even when no prerequisite
        // carries this mark.
        CallTargetCallback(target);

        if(curMarkPrereqs.Count > 0) {

            //We remove any previously selected actors from the choices
            if(removeActors) {
                // Same exclusion as in the option pass. Here it keeps the Actor2 pass from drawing
                // the member already tagged as Actor1.
                List<EventTag> curTags = new List<EventTag>(tags);
                in_Members.RemoveAll(m => curTags.Slinq().Count(t => t.IndexOrValue == m && (t.Target == EventTarget.Actor1 || t.Target == EventTarget.Actor2)) > 0);
            }

            // Runs in the order returned by GetPrerequisitesWithMark, so a prerequisite listed
            // twice in Marks is checked twice.
            foreach(EventPrerequisite2 prereq in curMarkPrereqs) {
                //If there are no more actors that allow this prerequisite, exit
                if(in_Members.Count == 0) {
                    members = new List<int>();
                    return false;
                }
                // Each check sees only the survivors of the previous one, so all marked
                // prerequisites must hold for one and the same member. Checks that write nothing
                // to out_Members, such as the ship, crew-wide and quest checks, leave an empty
                // pool here.
                bool result = CallPrerequisiteCallback(prereq);
                if(result)
                    in_Members = new List<int>(out_Members);
                else {
                    members = new List<int>();
                    return false;
                }
            }

            // The random tag below is drawn from the pool left by the last marked check.
            members = new List<int>(in_Members);
            if(mark != EventMark.ActorMarkType.Option_Actor) {
                EventTag newTag = new EventTag();
                newTag.Target = EventMarkToEventTarget(mark);
                newTag.IndexOrValue = Utils.GetSysRandomListElement(in_Members);
                tags.Add(newTag);
            }
        }
        members = new List<int>(in_Members);
        return true;
    }

    /// <summary>
    /// Overload for callers that do not need the surviving pool. The list created here is replaced
    /// by the called overload's out assignment.
    /// </summary>
    bool AreEventPrerequisitesSatisfiedWithMark(EventPrerequisite2[] prerequisites, EventMark.ActorMarkType mark, ref List<EventTag> tags, EventOptionTarget target, bool removeActors = false) {
        List<int> members = new List<int>();
        return AreEventPrerequisitesSatisfiedWithMark(prerequisites, mark, ref tags, target, out members, removeActors);
    }

    /// <summary>
    /// Yes/no form of the full event check. The tags, quests and modifiers it produces are
    /// discarded.
    /// </summary>
    public bool AreEventPrerequisitesSatisfied(EventPrerequisite2[] prerequisites, EventMark[] marks) {
        List<EventTag> tags;
        List<int> quests;
        List<int> modifiers;
        return AreEventPrerequisitesSatisfied(prerequisites, marks, out tags, out quests, out modifiers); ;
    }

    /// <summary>
    /// Full event check. Actor1 and then Actor2 are chosen through their marked prerequisites, then
    /// every prerequisite tied to no actor is tested against all characters except those two. On
    /// success, tags holds the chosen actors, and quests and modifiers hold the de-duplicated IDs
    /// reported by the quest and modifier checks. On failure it returns false, and the out lists
    /// hold whatever had been gathered by then.
    /// </summary>
    public bool AreEventPrerequisitesSatisfied(EventPrerequisite2[] prerequisites, EventMark[] marks, out List<EventTag> tags, out List<int> quests, out List<int> modifiers) {
        // Stored for GetPrerequisitesWithMark, which both mark passes call.
        Marks = marks;
        tags = new List<EventTag>();
        quests = new List<int>();
        modifiers = new List<int>();

        // Heading printed on the debug panel before the checks log their own lines.
        if(Test != null)
            Test.AddStringItem("<b>Event Prerequisites</b>");

        //Actor 1
        if(!AreEventPrerequisitesSatisfiedWithMark(prerequisites, EventMark.ActorMarkType.Actor1, ref tags, EventOptionTarget.AllCharacters))
            return false;
        //Actor 2
        if(!AreEventPrerequisitesSatisfiedWithMark(prerequisites, EventMark.ActorMarkType.Actor2, ref tags, EventOptionTarget.AllCharacters, true))
            return false;

        // Resets the pool to every character, so unmarked checks run against the whole roster
        // rather than against the survivors of the Actor2 pass.
        CallTargetCallback(EventOptionTarget.AllCharacters);

        //Exclude the tags
        List<EventTag> curTags = new List<EventTag>(tags);
        // Drops the chosen actors from the pool. Example: characters {3, 7, 9, -1} with Actor1 = 3
        // and Actor2 = 9 leave {7, -1}.
        in_Members.RemoveAll(m => curTags.Slinq().Count(t => t.IndexOrValue == m && (t.Target == EventTarget.Actor1 || t.Target == EventTarget.Actor2)) > 0);

        //No prereq equals to an actor
        for(int i = 0; i < prerequisites.Length; i++) {
            // A prerequisite counts as unmarked when no mark other than NoMark references its
            // index. in_Members is not updated between these checks, so each one filters the same
            // pool on its own, and they need not agree on a single member.
            if(marks.Slinq().Count(m => m.PrerequisiteNum == i && m.Actor != EventMark.ActorMarkType.NoMark) == 0) {
                if(!CallPrerequisiteCallback(prerequisites[i]))
                    return false;
                // Only results from passing checks are gathered, because a failure has already
                // returned.
                quests.AddRange(out_Quests);
                modifiers.AddRange(out_Modifiers);
            }
        }

        // Removes IDs reported by more than one check. Example: {4, 4, 9} becomes {4, 9}.
        quests = quests.Slinq().Distinct().ToList();

        modifiers = modifiers.Slinq().Distinct().ToList();
        return true;
    }

    /// <summary>
    /// Gives mark a member when it has no tag yet but some prerequisite carries that mark. A random
    /// entry of members becomes the tag and is removed from members, so a later call for another
    /// mark cannot pick the same member. Marks must already hold this event's marks, because
    /// GetPrerequisitesWithMark reads them.
    /// </summary>
    public void FillEmptyMarks(EventPrerequisite2[] prerequisites, EventMark.ActorMarkType mark, ref List<EventTag> tags, ref List<int> members) {
        //Do nothing if we already have a mark assigned
        if(tags.Slinq().Count(t => t.Target == EventMarkToEventTarget(mark)) > 0)
            return;

        // No prerequisite carries this mark, so it stays untagged and members is left unchanged.
        List<EventPrerequisite2> curMarkPrereqs = GetPrerequisitesWithMark(prerequisites, mark);
        if(curMarkPrereqs.Count > 0) {
            EventTag newTag = new EventTag();
            newTag.Target = EventMarkToEventTarget(mark);
            newTag.IndexOrValue = Utils.GetSysRandomListElement(members);
            tags.Add(newTag);
            // Removes only the first occurrence of the picked ID.
            members.Remove(newTag.IndexOrValue);
        }
    }

    /// <summary>
    /// Option check. It first builds the option actor pool from prerequisites marked Option_Actor,
    /// excluding members tagged as Actor1 or Actor2, then tests every other prerequisite against
    /// its own target pool. availableOptionActors receives that option actor pool, or an empty list
    /// when the first pass fails. Any failing check returns false.
    /// </summary>
    public bool IsOptionEnabled(EventPrerequisite2[] prerequisites, int optionIndex, EventMark[] marks, EventPrerequisiteTarget[] targets, List<EventTag> tags, out List<int> availableOptionActors) {
        if(Test != null)
            Test.AddStringItem("<b>Option " + optionIndex.ToString() + " Prerequisites</b>");

        currentOptionMember = Int32.MaxValue;
        // in_Tags must be set before any target callback runs, because the Actor1 and Actor2
        // targets read it.
        in_Tags = tags;
        Marks = marks;
        // The Option_Actor mark never adds a tag, so the caller's tags list is not changed by this
        // pass.
        if(!AreOptionPrerequisitesSatisfiedWithMark(prerequisites, EventMark.ActorMarkType.Option_Actor, ref tags, targets, out availableOptionActors, true))
            return false;

        for(int i = 0; i < prerequisites.Length; i++) {
            // Only Option_Actor marks are excluded here, so prerequisites marked Actor1 or Actor2
            // are tested again, this time against their targets' pools. Each check gets a freshly
            // loaded pool, so the option actor pool found above does not restrict these checks.
            if(marks.Slinq().Count(m => m.PrerequisiteNum == i && m.Actor == EventMark.ActorMarkType.Option_Actor) == 0) {
                //First, find the target character
                EventPrerequisiteTarget target = targets.Slinq().First(t => t.PrerequisiteNum == i);
                // First finds the target entry for index i.
                CallTargetCallback(target.Target);

                if(!CallPrerequisiteCallback(prerequisites[i]))
                    return false;
            }
        }

        return true;
    }

    //ClassTest
    public void OnClassTest() {
        // Logging variant. It describes the check on the test panel and reports success, and adds
        // the first hired crew member to out_Members so that a marked chain goes on to its next
        // step. OnClass_New evaluates the same parameter layout.
        Test.AddStringItem("A character has the class " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (CrewClassDB.ClassType)(int)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
        currentOptionMember = LevelManager.Instance.gameDB.HiredCrew[0];
        out_Members.Add(currentOptionMember);
    }

    public void OnClass_New() {
        // Parameters[0] is the operator and [1] the class; both are stored boxed and are cast
        // through int. Only EqualTo and NotEqualTo are handled, and any other operator leaves
        // out_Members empty and the check failed. Example: pool {3, 7, -1} with class members {7}
        // gives {7} for EqualTo and {3, -1} for NotEqualTo.
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        ClassType state = (ClassType)(int)Prerequisite.Parameters[1];
        PrerequisiteSatisfied = false;
        List<int> membersOfClass = DBUtils.Instance.GetMembersWithClass(state).Slinq().ToList();

        switch(type) {
            case RelationalOperator.EqualTo:
                out_Members = in_Members.Slinq().Where(m => membersOfClass.Contains(m)).ToList();
                PrerequisiteSatisfied = out_Members.Count > 0;
                break;
            case RelationalOperator.NotEqualTo:
                out_Members = in_Members.Slinq().Where(m => !membersOfClass.Contains(m)).ToList();
                PrerequisiteSatisfied = out_Members.Count > 0;
                break;
        }
    }
    //WorkingSkillTest
    public void OnWorkingSkillValueTest() {
        // Same logging pattern as OnClassTest, with the working skill in slot 1 and the amount in
        // slot 2.
        Test.AddStringItem("A character has " + (CrewClassDB.WorkingSkillType)(int)Prerequisite.Parameters[1] + " working skill " +
            (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[2]);
        PrerequisiteSatisfied = true;
        currentOptionMember = LevelManager.Instance.gameDB.HiredCrew[0];
        out_Members.Add(currentOptionMember);
    }

    public void OnWorkingSkillValue_New() {
        // Keeps members whose level in the skill compares to amount. GreaterThan and LessThan
        // include equality, so with amount 3 a level-3 member passes under both.
        // PrerequisiteSatisfied is set once after the switch from the size of out_Members, which
        // stays empty for any operator outside these four cases.
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        CrewClassDB.WorkingSkillType skill = (CrewClassDB.WorkingSkillType)(int)Prerequisite.Parameters[1];
        int amount = (int)Prerequisite.Parameters[2];
        switch(type) {
            case RelationalOperator.EqualTo:
                out_Members = in_Members.Slinq().Where(i => DBUtils.Instance.GetWorkingSkillLevel(i, skill) == amount).ToList();
                break;
            case RelationalOperator.NotEqualTo:
                out_Members = in_Members.Slinq().Where(i => DBUtils.Instance.GetWorkingSkillLevel(i, skill) != amount).ToList();
                break;
            case RelationalOperator.GreaterThan:
                out_Members = in_Members.Slinq().Where(i => DBUtils.Instance.GetWorkingSkillLevel(i, skill) >= amount).ToList();
                break;
            case RelationalOperator.LessThan:
                out_Members = in_Members.Slinq().Where(i => DBUtils.Instance.GetWorkingSkillLevel(i, skill) <= amount).ToList();
                break;
        }
        PrerequisiteSatisfied = out_Members.Count > 0;
    }

    //LevelTest
    public void OnLevelTest() {
        // Logging variant with the level threshold in slot 1.
        Test.AddStringItem("A character has level " +
            (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
        currentOptionMember = LevelManager.Instance.gameDB.HiredCrew[0];
        out_Members.Add(currentOptionMember);
    }

    public void OnLevel() {
        // Same inclusive comparison as the working-skill check, applied to each member's level
        // from DBUtils. Example: value 5 with levels 4, 5 and 6 keeps the members at 5 and 6 under
        // GreaterThan.
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        int value = (int)Prerequisite.Parameters[1];
        switch(type) {
            case RelationalOperator.EqualTo:
                out_Members = in_Members.Slinq().Where(i => DBUtils.Instance.GetLevel(i) == value).ToList();
                break;
            case RelationalOperator.NotEqualTo:
                out_Members = in_Members.Slinq().Where(i => DBUtils.Instance.GetLevel(i) != value).ToList();
                break;
            case RelationalOperator.GreaterThan:
                out_Members = in_Members.Slinq().Where(i => DBUtils.Instance.GetLevel(i) >= value).ToList();
                break;
            case RelationalOperator.LessThan:
                out_Members = in_Members.Slinq().Where(i => DBUtils.Instance.GetLevel(i) <= value).ToList();
                break;
        }
        PrerequisiteSatisfied = out_Members.Count > 0;
    }

    //SkillTest
    public void OnSkillTest() {
        Test.AddStringItem("A character has the skill " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (SkillsDB.SkillLevelType)(int)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
        currentOptionMember = LevelManager.Instance.gameDB.HiredCrew[0];
        out_Members.Add(currentOptionMember);
    }

    public void OnSkill_New() {
        // Set-based check like OnClass_New, using the members that DBUtils lists for the skill
        // level type. Operators other than EqualTo and NotEqualTo fail.
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        SkillsDB.SkillLevelType skill = (SkillsDB.SkillLevelType)(int)Prerequisite.Parameters[1];
        PrerequisiteSatisfied = false;
        List<int> membersWithSkill = DBUtils.Instance.GetMembersWithSkill(skill);

        switch(type) {
            case RelationalOperator.EqualTo:
                out_Members = in_Members.Slinq().Where(m => membersWithSkill.Contains(m)).ToList();
                PrerequisiteSatisfied = out_Members.Count > 0;
                break;
            case RelationalOperator.NotEqualTo:
                out_Members = in_Members.Slinq().Where(m => !membersWithSkill.Contains(m)).ToList();
                PrerequisiteSatisfied = out_Members.Count > 0;
                break;
        }
    }

    //HPRatioTest
    public void OnHPRatioTest() {
        // The test text shows slot 1 as a percentage of health.
        Test.AddStringItem("A character has the health " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[1] + "%");
        PrerequisiteSatisfied = true;
        currentOptionMember = LevelManager.Instance.gameDB.HiredCrew[0];
        out_Members.Add(currentOptionMember);
    }

    public void OnHPRatio_New() {
        // Filters members by GetHPRatio using inclusive GreaterThan and LessThan. Example: value
        // 50 with ratios 50 and 80 keeps both under GreaterThan.
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        int value = (int)Prerequisite.Parameters[1];
        PrerequisiteSatisfied = false;

        switch(type) {
            case RelationalOperator.GreaterThan:
                out_Members = in_Members.Slinq().Where(i => DBUtils.Instance.GetHPRatio(i) >= value).ToList();
                break;
            case RelationalOperator.LessThan:
                out_Members = in_Members.Slinq().Where(i => DBUtils.Instance.GetHPRatio(i) <= value).ToList();
                break;
            case RelationalOperator.EqualTo:
                out_Members = in_Members.Slinq().Where(i => DBUtils.Instance.GetHPRatio(i) == value).ToList();
                break;
            case RelationalOperator.NotEqualTo:
                out_Members = in_Members.Slinq().Where(i => DBUtils.Instance.GetHPRatio(i) != value).ToList();
                break;
        }
        PrerequisiteSatisfied = out_Members.Count > 0;
    }

    //HPTest
    public void OnHPTest() {
        // Logging variant for the absolute health check, with no percent sign.
        Test.AddStringItem("A character has the health " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
        currentOptionMember = LevelManager.Instance.gameDB.HiredCrew[0];
        out_Members.Add(currentOptionMember);
    }

    public void OnHP_New() {
        // Same as OnHPRatio_New, but compares absolute health from GetHP.
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        int value = (int)Prerequisite.Parameters[1];
        PrerequisiteSatisfied = false;

        switch(type) {
            case RelationalOperator.GreaterThan:
                out_Members = in_Members.Slinq().Where(i => DBUtils.Instance.GetHP(i) >= value).ToList();
                break;
            case RelationalOperator.LessThan:
                out_Members = in_Members.Slinq().Where(i => DBUtils.Instance.GetHP(i) <= value).ToList();
                break;
            case RelationalOperator.EqualTo:
                out_Members = in_Members.Slinq().Where(i => DBUtils.Instance.GetHP(i) == value).ToList();
                break;
            case RelationalOperator.NotEqualTo:
                out_Members = in_Members.Slinq().Where(i => DBUtils.Instance.GetHP(i) != value).ToList();
                break;
        }
        PrerequisiteSatisfied = out_Members.Count > 0;
    }

    //TraitTest
    public void OnTraitTest() {
        // Logging variant with the trait in slot 1.
        Test.AddStringItem("A character has the trait " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (CrewTraitSpecsDB.CrewTraitType)(int)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
        currentOptionMember = LevelManager.Instance.gameDB.HiredCrew[0];
        out_Members.Add(currentOptionMember);
    }
    public void OnTrait_New() {
        // Set-based check against the members that DBUtils lists for the trait. Only EqualTo and
        // NotEqualTo can pass.
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        CrewTraitSpecsDB.CrewTraitType trait = (CrewTraitSpecsDB.CrewTraitType)(int)Prerequisite.Parameters[1];
        PrerequisiteSatisfied = false;
        List<int> membersWithTrait = DBUtils.Instance.GetMembersWithTrait(trait);

        switch(type) {
            case RelationalOperator.EqualTo:
                out_Members = in_Members.Slinq().Where(m => membersWithTrait.Contains(m)).ToList();
                PrerequisiteSatisfied = out_Members.Count > 0;
                break;
            case RelationalOperator.NotEqualTo:
                out_Members = in_Members.Slinq().Where(m => !membersWithTrait.Contains(m)).ToList();
                PrerequisiteSatisfied = out_Members.Count > 0;
                break;
        }
    }
    //StateTest
    public void OnStateTest() {
        Test.AddStringItem("A character has the state " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (CrewStateSpecsDB.CrewStateType)(int)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
        currentOptionMember = LevelManager.Instance.gameDB.HiredCrew[0];
        out_Members.Add(currentOptionMember);
    }

    /// <summary>
    /// Set-based check against the members that DBUtils lists for the crew state. Only EqualTo and
    /// NotEqualTo can pass.
    /// </summary>
    public void OnState_New() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        CrewStateSpecsDB.CrewStateType state = (CrewStateSpecsDB.CrewStateType)(int)Prerequisite.Parameters[1];
        PrerequisiteSatisfied = false;
        List<int> membersWithState = DBUtils.Instance.GetMembersWithState(state);

        switch(type) {
            case RelationalOperator.EqualTo:
                out_Members = in_Members.Slinq().Where(m => membersWithState.Contains(m)).ToList();
                PrerequisiteSatisfied = out_Members.Count > 0;
                break;
            case RelationalOperator.NotEqualTo:
                out_Members = in_Members.Slinq().Where(m => !membersWithState.Contains(m)).ToList();
                PrerequisiteSatisfied = out_Members.Count > 0;
                break;
        }
    }
    //MoraleTest
    public void OnMoraleTest() {
        Test.AddStringItem("A character has the morale " +
            (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
        currentOptionMember = LevelManager.Instance.gameDB.HiredCrew[0];
        out_Members.Add(currentOptionMember);
    }

    public void OnMorale_New() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        int value = (int)Prerequisite.Parameters[1];
        PrerequisiteSatisfied = false;
        // -1 entries are removed before any morale lookup, so the -1 entry can never pass this
        // check. Example: pool {3, -1} where member 3 has morale 40; LessThan 50 yields {3}.
        List<int> validMembers = in_Members.Slinq().Where(m => m != -1).ToList();

        switch(type) {
            case RelationalOperator.GreaterThan:
                out_Members = validMembers.Slinq().Where(i => DBUtils.Instance.GetMemberMorale(i) >= value).ToList();
                break;
            case RelationalOperator.LessThan:
                out_Members = validMembers.Slinq().Where(i => DBUtils.Instance.GetMemberMorale(i) <= value).ToList();
                break;
            case RelationalOperator.EqualTo:
                out_Members = validMembers.Slinq().Where(i => DBUtils.Instance.GetMemberMorale(i) == value).ToList();
                break;
            case RelationalOperator.NotEqualTo:
                out_Members = validMembers.Slinq().Where(i => DBUtils.Instance.GetMemberMorale(i) != value).ToList();
                break;
        }
        PrerequisiteSatisfied = out_Members.Count > 0;
    }

    //PrestigeTest
    public void OnPrestigeTest() {
        // Captain-level logging variants add -1 to out_Members, which keeps a marked chain's pool
        // non-empty.
        Test.AddStringItem("Captain has the prestige " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
        out_Members.Add(-1);
    }

    /// <summary>
    /// Compares the single prestige value instead of filtering members. -1 is added to out_Members
    /// whether or not the check passes, so an event pass that narrows through it continues with
    /// {-1}.
    /// </summary>
    public void OnPrestige_New() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        int value = (int)Prerequisite.Parameters[1];
        PrerequisiteSatisfied = false;
        int prestige = DBUtils.Instance.GetPrestige();

        switch(type) {
            case RelationalOperator.GreaterThan:
                PrerequisiteSatisfied = prestige >= value;
                break;
            case RelationalOperator.LessThan:
                PrerequisiteSatisfied = prestige <= value;
                break;
            case RelationalOperator.EqualTo:
                PrerequisiteSatisfied = prestige == value;
                break;
            case RelationalOperator.NotEqualTo:
                PrerequisiteSatisfied = prestige != value;
                break;
        }
        out_Members.Add(-1);
    }

    //MoneyTest
    public void OnMoneyTest() {
        Test.AddStringItem("Captain has cash " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[1] + "$");
        PrerequisiteSatisfied = true;
        out_Members.Add(-1);
    }
    public void OnMoney_New() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        int value = (int)Prerequisite.Parameters[1];
        PrerequisiteSatisfied = false;
        // Reads cash from gameDB.Captain, so OnLevelLoaded must have run first. Otherwise this
        // works the same way as the prestige check, including adding -1.
        int cash = gameDB.Captain.Cash;

        switch(type) {
            case RelationalOperator.GreaterThan:
                PrerequisiteSatisfied = cash >= value;
                break;
            case RelationalOperator.LessThan:
                PrerequisiteSatisfied = cash <= value;
                break;
            case RelationalOperator.EqualTo:
                PrerequisiteSatisfied = cash == value;
                break;
            case RelationalOperator.NotEqualTo:
                PrerequisiteSatisfied = cash != value;
                break;
        }
        out_Members.Add(-1);
    }

    //CrewMoraleTest
    public void OnCrewMoraleTest() {
        // Crew-wide logging variant. Unlike the member checks, it adds nothing to out_Members.
        Test.AddStringItem("All crew has the average morale " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
    }

    public void OnCrewMorale() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        int value = (int)Prerequisite.Parameters[1];

        PrerequisiteSatisfied = false;
        // The float crew morale is rounded to the nearest integer before comparing. Example: 62.6
        // becomes 63, which passes GreaterThan 63. out_Members is left empty.
        int morale = Mathf.RoundToInt(DBUtils.Instance.GetCrewMorale());

        switch(type) {
            case RelationalOperator.GreaterThan:
                PrerequisiteSatisfied = morale >= value;
                break;
            case RelationalOperator.LessThan:
                PrerequisiteSatisfied = morale <= value;
                break;
            case RelationalOperator.EqualTo:
                PrerequisiteSatisfied = morale == value;
                break;
            case RelationalOperator.NotEqualTo:
                PrerequisiteSatisfied = morale != value;
                break;
        }
    }

    //CrewSizeTest
    public void OnCrewSizeTest() {
        Test.AddStringItem("All crew has an amount of men " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
    }

    public void OnCrewSize() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        int value = (int)Prerequisite.Parameters[1];

        PrerequisiteSatisfied = false;
        // Compares the number of hired crew. Example: 8 hired passes LessThan 8, because LessThan
        // includes equality.
        int size = gameDB.HiredCrew.Count;

        switch(type) {
            case RelationalOperator.GreaterThan:
                PrerequisiteSatisfied = size >= value;
                break;
            case RelationalOperator.LessThan:
                PrerequisiteSatisfied = size <= value;
                break;
            case RelationalOperator.EqualTo:
                PrerequisiteSatisfied = size == value;
                break;
            case RelationalOperator.NotEqualTo:
                PrerequisiteSatisfied = size != value;
                break;
        }
    }

    //ShipHPRatioTest
    public void OnShipHPRatioTest() {
        Test.AddStringItem("The ship hull has the health " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[1] + "%");
        PrerequisiteSatisfied = true;
    }

    public void OnShipHPRatio() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        int value = (int)Prerequisite.Parameters[1];
        PrerequisiteSatisfied = false;
        // Compares the ship's HP ratio from DBUtils with the same inclusive operators. No members
        // are reported.
        int ratio = DBUtils.Instance.GetShipHPRatio();

        switch(type) {
            case RelationalOperator.GreaterThan:
                PrerequisiteSatisfied = ratio >= value;
                break;
            case RelationalOperator.LessThan:
                PrerequisiteSatisfied = ratio <= value;
                break;
            case RelationalOperator.EqualTo:
                PrerequisiteSatisfied = ratio == value;
                break;
            case RelationalOperator.NotEqualTo:
                PrerequisiteSatisfied = ratio != value;
                break;
        }
    }

    //ShipHPTest
    public void OnShipHPTest() {
        Test.AddStringItem("The ship hull has the health " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
    }

    public void OnShipHP() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        int value = (int)Prerequisite.Parameters[1];
        PrerequisiteSatisfied = false;

        // Ship health is rounded before comparing. Example: 79.6 becomes 80, which passes EqualTo
        // 80.
        int hp = Mathf.RoundToInt(gameDB.Ship.Health);
        switch(type) {
            case RelationalOperator.GreaterThan:
                PrerequisiteSatisfied = hp >= value;
                break;
            case RelationalOperator.LessThan:
                PrerequisiteSatisfied = hp <= value;
                break;
            case RelationalOperator.EqualTo:
                PrerequisiteSatisfied = hp == value;
                break;
            case RelationalOperator.NotEqualTo:
                PrerequisiteSatisfied = hp != value;
                break;
        }
    }

    //WhaleboatsTest
    public void OnWhaleboatsTest() {
        Test.AddStringItem("The amount of whaleboats is " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
    }

    public void OnWhaleboats() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        int value = (int)Prerequisite.Parameters[1];
        PrerequisiteSatisfied = false;
        // Whaleboats.Count is already an integer, so the rounding leaves it unchanged.
        int boats = Mathf.RoundToInt(gameDB.Ship.Whaleboats.Count);

        switch(type) {
            case RelationalOperator.EqualTo:
                PrerequisiteSatisfied = boats == value;
                break;
            case RelationalOperator.NotEqualTo:
                PrerequisiteSatisfied = boats != value;
                break;
            case RelationalOperator.GreaterThan:
                PrerequisiteSatisfied = boats >= value;
                break;
            case RelationalOperator.LessThan:
                PrerequisiteSatisfied = boats <= value;
                break;
        }
    }

    //ResourceTest
    public void OnResourceTest() {
        Test.AddStringItem("The amount of barrels of " + (ShipDB.ResourceType)(int)Prerequisite.Parameters[0] + " is " + (RelationalOperator)(int)Prerequisite.Parameters[1] + " " + (int)Prerequisite.Parameters[2]);
        PrerequisiteSatisfied = true;
    }

    public void OnResource() {
        // This check puts the resource first: [0] resource, [1] operator, [2] barrels, unlike the
        // operator-first layout of the other checks. It compares that resource's GetBarrelsUsed.
        ShipDB.ResourceType resource = (ShipDB.ResourceType)(int)Prerequisite.Parameters[0];
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[1];
        int value = (int)Prerequisite.Parameters[2];
        PrerequisiteSatisfied = false;
        int barrels = gameDB.Ship.GetBarrelsUsed(resource);

        switch(type) {
            case RelationalOperator.EqualTo:
                PrerequisiteSatisfied = barrels == value;
                break;
            case RelationalOperator.NotEqualTo:
                PrerequisiteSatisfied = barrels != value;
                break;
            case RelationalOperator.GreaterThan:
                PrerequisiteSatisfied = barrels >= value;
                break;
            case RelationalOperator.LessThan:
                PrerequisiteSatisfied = barrels <= value;
                break;
        }
    }

    //ResourceTest2
    public void OnRandomResourcesTest() {
        // Slot 1 picks the wording, slot 2 names the excluded resource and slot 3 holds the barrel
        // count.
        switch((RandomChoice)(int)Prerequisite.Parameters[1]) {
            case RandomChoice.All:
                Test.AddStringItem("The amount of barrels is " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[3]);
                break;
            case RandomChoice.Random1:
                Test.AddStringItem("There is a resource which amount of barrels is " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[3]);
                break;
            case RandomChoice.Random1Except:
                Test.AddStringItem("There is a resource which amount of barrels is " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[3] + ", " + (ShipDB.ResourceType)(int)Prerequisite.Parameters[2] + " excluded");
                break;
            case RandomChoice.RandomMultiple:
                Test.AddStringItem("The amount of barrels is " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[3]);
                break;
            case RandomChoice.RandomMultipleExcept:
                Test.AddStringItem("The amount of barrels is " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[3] + ", " + (ShipDB.ResourceType)(int)Prerequisite.Parameters[2] + " excluded");
                break;
        }
        PrerequisiteSatisfied = true;
    }
    public void OnRandomResources() {
        // Parameters are [0] operator, [1] RandomChoice mode, [2] the resource excluded by the
        // Except modes and [3] the barrel count.
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        RandomChoice choice = (RandomChoice)(int)Prerequisite.Parameters[1];
        ShipDB.ResourceType resource = (ShipDB.ResourceType)(int)Prerequisite.Parameters[2];
        int value = (int)Prerequisite.Parameters[3];
        PrerequisiteSatisfied = false;

        int barrels = int.MaxValue;
        switch(choice) {
            case RandomChoice.All:
            case RandomChoice.RandomMultiple:
            case RandomChoice.RandomMultipleExcept:
                // All and RandomMultiple compare the ship's total from GetResourceBarrels;
                // RandomMultipleExcept first subtracts the excluded resource's barrels. Example: a
                // total of 30 with 12 barrels of the excluded resource compares 18.
                barrels = gameDB.Ship.GetResourceBarrels();
                if(choice == RandomChoice.RandomMultipleExcept)
                    barrels -= gameDB.Ship.GetBarrelsUsed(resource);

                switch(type) {
                    case RelationalOperator.EqualTo:
                        PrerequisiteSatisfied = barrels == value;
                        break;
                    case RelationalOperator.NotEqualTo:
                        PrerequisiteSatisfied = barrels != value;
                        break;
                    case RelationalOperator.GreaterThan:
                        PrerequisiteSatisfied = barrels >= value;
                        break;
                    case RelationalOperator.LessThan:
                        PrerequisiteSatisfied = barrels <= value;
                        break;
                }
                break;

            case RandomChoice.Random1:
            case RandomChoice.Random1Except:
                // The Random1 modes pass when at least one resource type meets the comparison. The
                // candidates are every ResourceType value, minus the excluded one for
                // Random1Except. Example: barrels 0, 5 and 9 under GreaterThan 6 pass through the
                // type holding 9.
                List<ShipDB.ResourceType> types = new List<ShipDB.ResourceType>((ShipDB.ResourceType[])Enum.GetValues(typeof(ShipDB.ResourceType)));
                if(choice == RandomChoice.Random1Except)
                    types.Remove(resource);

                switch(type) {
                    case RelationalOperator.EqualTo:
                        PrerequisiteSatisfied = types.Slinq().Where(r => gameDB.Ship.GetBarrelsUsed(r) == value).Count() > 0;
                        break;
                    case RelationalOperator.NotEqualTo:
                        PrerequisiteSatisfied = types.Slinq().Where(r => gameDB.Ship.GetBarrelsUsed(r) != value).Count() > 0;
                        break;
                    case RelationalOperator.GreaterThan:
                        PrerequisiteSatisfied = types.Slinq().Where(r => gameDB.Ship.GetBarrelsUsed(r) >= value).Count() > 0;
                        break;
                    case RelationalOperator.LessThan:
                        PrerequisiteSatisfied = types.Slinq().Where(r => gameDB.Ship.GetBarrelsUsed(r) <= value).Count() > 0;
                        break;
                }
                break;
        }
    }

    //ShipUpgradeTest
    public void OnShipUpgradeTest() {
        // Logging variant with the upgrade in slot 1 and the level in slot 2.
        Test.AddStringItem("The ship upgrade " + (ShipsDB.ShipUpgradeType)(int)Prerequisite.Parameters[1] + " level is " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (int)Prerequisite.Parameters[2]);
        PrerequisiteSatisfied = true;
    }

    public void OnShipUpgrade() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        ShipsDB.ShipUpgradeType upgrade = (ShipsDB.ShipUpgradeType)(int)Prerequisite.Parameters[1];
        int value = (int)Prerequisite.Parameters[2];
        PrerequisiteSatisfied = false;

        // UpgradeLevels is indexed by the upgrade enum's integer value.
        int upgradeLevel = gameDB.Ship.UpgradeLevels[(int)upgrade];
        switch(type) {
            case RelationalOperator.EqualTo:
                PrerequisiteSatisfied = upgradeLevel == value;
                break;
            case RelationalOperator.NotEqualTo:
                PrerequisiteSatisfied = upgradeLevel != value;
                break;
            case RelationalOperator.GreaterThan:
                PrerequisiteSatisfied = upgradeLevel >= value;
                break;
            case RelationalOperator.LessThan:
                PrerequisiteSatisfied = upgradeLevel <= value;
                break;
        }
    }

    //ShipInModifierTest
    public void OnShipInModifierTest() {
        Test.AddStringItem("The ship position is " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " modifier " + (ModifierInfo.ModifierType)(int)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
    }

    public void OnShipInModifier() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        ModifierInfo.ModifierType modifier = (ModifierInfo.ModifierType)(int)Prerequisite.Parameters[1];
        PrerequisiteSatisfied = false;
        // Keeps the day modifiers on the ship that have the given type. EqualTo passes when any
        // exist and reports their IDs through out_Modifiers; NotEqualTo passes only when none
        // exist.
        List<ModifierOnShip> onShip = DBUtils.Instance.ModifiersManager.GetDayModifiersOnShip().Slinq().Where(m => m.Type == modifier).ToList();

        switch(type) {
            case RelationalOperator.EqualTo:
                out_Modifiers = onShip.Slinq().Select(m => m.ID).ToList();
                PrerequisiteSatisfied = onShip.Count > 0;
                break;
            case RelationalOperator.NotEqualTo:
                PrerequisiteSatisfied = onShip.Count == 0;
                break;
        }
    }

    //Gameplay Event Happened
    public void OnGameplayHappenedTest() {
        Test.AddStringItem("A gameplay event happened recently is " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (StoredEvent)(int)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
    }

    public void OnGameplayHappened() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        StoredEvent gameEvent = (StoredEvent)(int)Prerequisite.Parameters[1];
        // Slot 2 is a day count passed to GetEventHappened, and a non-null result counts as the
        // event having happened.
        int daysCount = (int)Prerequisite.Parameters[2];
        PrerequisiteSatisfied = false;

        switch(type) {
            case RelationalOperator.EqualTo:
                PrerequisiteSatisfied = DBUtils.Instance.GetEventHappened(gameEvent, daysCount) != null;
                break;
            case RelationalOperator.NotEqualTo:
                PrerequisiteSatisfied = DBUtils.Instance.GetEventHappened(gameEvent, daysCount) == null;
                break;
        }
    }

    //Event Happened
    public void OnEventHappenedTest() {
        Test.AddStringItem("An event happened is " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (string)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
    }

    public void OnEventHappened() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        // Slot 1 holds a string event name rather than a boxed int. The name is looked up in
        // gameDB.EventsHistory.
        string eventName = (string)Prerequisite.Parameters[1];
        PrerequisiteSatisfied = false;

        switch(type) {
            case RelationalOperator.EqualTo:
                PrerequisiteSatisfied = gameDB.EventsHistory.IsEventHappened(eventName);
                break;
            case RelationalOperator.NotEqualTo:
                PrerequisiteSatisfied = !gameDB.EventsHistory.IsEventHappened(eventName);
                break;
        }
    }

    //CrewPositionTest
    public void OnCharacterPositionTest() {
        Test.AddStringItem("A character position is " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " " + (ShipsDB.ShipCompartmentType)(int)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
        currentOptionMember = LevelManager.Instance.gameDB.HiredCrew[0];
        out_Members.Add(currentOptionMember);
    }

    public void OnCharacterPosition_New() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        ShipsDB.ShipCompartmentType position = (ShipsDB.ShipCompartmentType)(int)Prerequisite.Parameters[1];
        PrerequisiteSatisfied = false;
        // Set-based check against the members that DBUtils lists for the compartment. Only EqualTo
        // and NotEqualTo can pass.
        List<int> membersInCompartment = DBUtils.Instance.GetMembersInComparment(position);

        switch(type) {
            case RelationalOperator.EqualTo:
                out_Members = in_Members.Slinq().Where(m => membersInCompartment.Contains(m)).ToList();
                PrerequisiteSatisfied = out_Members.Count > 0;
                break;
            case RelationalOperator.NotEqualTo:
                out_Members = in_Members.Slinq().Where(m => !membersInCompartment.Contains(m)).ToList();
                PrerequisiteSatisfied = out_Members.Count > 0;
                break;
        }
    }

    //ShipOnQuest
    public void OnShipOnQuestTest() {
        // A value of 0 in slot 0 reads as "is", and any other value as "is not".
        string neg = (int)Prerequisite.Parameters[0] == 0 ? "is" : "is not";
        Test.AddStringItem("A quest of type " + (QuestsSpecsDB.QuestType)(int)Prerequisite.Parameters[1] + " " + (int)Prerequisite.Parameters[2] + " " + neg + " under the ship");
        PrerequisiteSatisfied = true;
    }

    public void OnShipOnQuest() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        QuestsSpecsDB.QuestType quest = (QuestsSpecsDB.QuestType)(int)Prerequisite.Parameters[1];
        int number = (int)Prerequisite.Parameters[2];
        PrerequisiteSatisfied = false;


        // Keeps quests on the ship that match both type and number. EqualTo reports their IDs
        // through out_Quests; NotEqualTo passes only when none match.
        List<Quest> CurrentQuests = DBUtils.Instance.GetQuestsOnShip().Slinq().Where(q => q.Type == quest && q.Number == number).ToList();

        switch(type) {
            case RelationalOperator.EqualTo:
                out_Quests = CurrentQuests.Slinq().Select(q => q.ID).ToList();
                PrerequisiteSatisfied = CurrentQuests.Count > 0;
                break;
            case RelationalOperator.NotEqualTo:
                PrerequisiteSatisfied = CurrentQuests.Count == 0;
                break;
        }
    }
    //QuestInStatusTest
    public void OnQuestInStatusTest() {
        string neg = (int)Prerequisite.Parameters[0] == 0 ? "is" : "is not";
        Test.AddStringItem("A quest of type " + (QuestsSpecsDB.QuestType)(int)Prerequisite.Parameters[1] + " " + (int)Prerequisite.Parameters[2] + " " + neg + " in status " + (QuestsSpecsDB.QuestStatusType)(int)Prerequisite.Parameters[3]);
        PrerequisiteSatisfied = true;
    }

    public void OnQuestInStatus() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        QuestsSpecsDB.QuestType quest = (QuestsSpecsDB.QuestType)(int)Prerequisite.Parameters[1];
        int number = (int)Prerequisite.Parameters[2];
        QuestsSpecsDB.QuestStatusType status = (QuestsSpecsDB.QuestStatusType)(int)Prerequisite.Parameters[3];
        PrerequisiteSatisfied = false;

        // For the Trivial type the number is ignored, so any trivial quest in the given status
        // matches.
        bool specific = (quest != QuestsSpecsDB.QuestType.Trivial);
        List<Quest> questInStatus = null;

        if(specific)
            questInStatus = gameDB.ActiveQuests.Quests.Slinq().Where(q => q.Type == quest && q.Number == number  && q.Status == status).ToList();
        else
            questInStatus = gameDB.ActiveQuests.Quests.Slinq().Where(q => q.Type == quest && q.Status == status).ToList();

        switch(type) {
            case RelationalOperator.EqualTo:
                out_Quests = questInStatus.Slinq().Select(q => q.ID).ToList();
                PrerequisiteSatisfied = questInStatus.Count > 0;
                break;
            case RelationalOperator.NotEqualTo:
                PrerequisiteSatisfied = questInStatus.Count == 0;
                break;
        }
    }

    //QuestOnStepTest
    public void OnQuestOnStepTest() {
        string neg = (int)Prerequisite.Parameters[0] == 0 ? "is" : "is not";
        Test.AddStringItem("A quest of type " + (QuestsSpecsDB.QuestType)(int)Prerequisite.Parameters[1] + " " + (int)Prerequisite.Parameters[2] + " " + neg + " in status " + (QuestsSpecsDB.QuestStatusType)(int)Prerequisite.Parameters[3] + " and step " + (int)Prerequisite.Parameters[4]);
        PrerequisiteSatisfied = true;
    }

    public void OnQuestOnStep() {
        RelationalOperator type = (RelationalOperator)(int)Prerequisite.Parameters[0];
        QuestsSpecsDB.QuestType quest = (QuestsSpecsDB.QuestType)(int)Prerequisite.Parameters[1];
        int number = (int)Prerequisite.Parameters[2];
        QuestsSpecsDB.QuestStatusType status = (QuestsSpecsDB.QuestStatusType)(int)Prerequisite.Parameters[3];
        int step = (int)Prerequisite.Parameters[4];
        PrerequisiteSatisfied = false;

        // All four fields must match: type, number, status and step. Example: step 2 does not
        // match a quest at step 3 even when the other fields agree.
        List<Quest> questInStep = gameDB.ActiveQuests.Quests.Slinq().Where(q => q.Type == quest && q.Number == number && q.Status == status && q.Step == step).ToList();

        switch(type) {
            case RelationalOperator.EqualTo:
                out_Quests = questInStep.Slinq().Select(q => q.ID).ToList();
                PrerequisiteSatisfied = questInStep.Count > 0;
                break;
            case RelationalOperator.NotEqualTo:
                PrerequisiteSatisfied = questInStep.Count == 0;
                break;
        }
    }

    //UniqueCharacterTest
    public void OnUniqueCharacterTest() {
        string neg = (bool)Prerequisite.Parameters[0] ? "is" : "is not";
        Test.AddStringItem("A character " + neg + " unique character");
    }

    public void OnUniqueCharacter() {
        bool value = (bool)Prerequisite.Parameters[0];

        // out_Members always holds the unique members of the pool, and the flag decides whether
        // their presence passes or fails. Example: pool {3, 7} with 7 unique; true passes, false
        // fails, and out_Members is {7} in both cases.
        out_Members = in_Members.Slinq().Where(m => DBUtils.Instance.IsUniqueCharacter(m)).ToList();
        if(value)
            PrerequisiteSatisfied = out_Members.Count > 0;
        else
            PrerequisiteSatisfied = out_Members.Count == 0;
    }

    //CrewMaxed
    public void OnCrewMaxedTest() {
        Test.AddStringItem("Crew must " + ((bool)Prerequisite.Parameters[0] ? "be" : "not be") + " filled");
        PrerequisiteSatisfied = true;
    }

    public void OnCrewMaxed() {
        bool value = (bool)Prerequisite.Parameters[0];
        // Parsed as (hired count == max crew) == value. Example: 10 hired of 10 with value false
        // gives true == false, so the check fails.
        PrerequisiteSatisfied = gameDB.HiredCrew.Count == DBUtils.Instance.GetShipMaxCrew() == value;
    }

    //NationalityTest
    public void OnNationalityTest() {
        Test.AddStringItem("Crew member " + ((bool)Prerequisite.Parameters[0] ? "is" : "is not ") + " of nationality " + (NationDB.NationType)(int)Prerequisite.Parameters[1]);
        PrerequisiteSatisfied = true;
    }

    public void OnNationality() {
        bool value = (bool)Prerequisite.Parameters[0];
        NationDB.NationType nationality = (NationDB.NationType)(int)Prerequisite.Parameters[1];
        PrerequisiteSatisfied = false;

        // The nationality lookup returns member objects, which are reduced to IDs. Both branches
        // below drop -1.
        List<int> membersOfNationality = DBUtils.Instance.GetMemberOfNationality(nationality).Slinq().Select(m => m.ID).ToList();

        if(value)
            out_Members = in_Members.Slinq().Where(m => membersOfNationality.Contains(m) && m != -1).ToList();
        else
            out_Members = in_Members.Slinq().Where(m => !membersOfNationality.Contains(m)  && m != -1).ToList();

        PrerequisiteSatisfied = out_Members.Count > 0;
    }

    //VipStatus
    public void OnVipStatusTest() {
        string neg = (bool)Prerequisite.Parameters[0] ? "is" : "is not";
        Test.AddStringItem("A character " + neg + " " + (CrewMember.VipType)(int)Prerequisite.Parameters[1]);
    }

    public void OnVipStatus() {
        bool value = (bool)Prerequisite.Parameters[0];
        CrewMember.VipType vip = (CrewMember.VipType)(int)Prerequisite.Parameters[1];

        // Works like the unique-character check: out_Members holds the pool's members with this
        // VIP type, and the flag picks whether their presence passes.
        List<int> membersOfVipStatus = DBUtils.Instance.GetMemberOfVipStatus(vip);
        out_Members = in_Members.Slinq().Where(m => membersOfVipStatus.Contains(m)).ToList();
        if(value)
            PrerequisiteSatisfied = out_Members.Count > 0;
        else
            PrerequisiteSatisfied = out_Members.Count == 0;
    }

    //WindStrength
    public void OnWindStrength() {
        // When slot 0 is true the current intensity must equal slot 1; when it is false the
        // intensity must differ.
        bool value = (bool)Prerequisite.Parameters[0];
        WindsManager.Intensity intensity = (WindsManager.Intensity)(int)Prerequisite.Parameters[1];
        WindsManager.Intensity currentIntensity = DBUtils.Instance.GetCurrentWindIntensity();

        if(value)
            PrerequisiteSatisfied = intensity == currentIntensity;
        else
            PrerequisiteSatisfied = !(intensity == currentIntensity);
    }
    public void OnWindStrengthTest() {
        string neg = (bool)Prerequisite.Parameters[0] ? "is" : "is not";
        Test.AddStringItem("Current wind " + neg + " " + (WindsManager.Intensity)(int)Prerequisite.Parameters[1]);
    }
    //WindDirection
    public void OnWindDirection() {
        // Same rule as the wind strength check, applied to the current sailing status.
        bool value = (bool)Prerequisite.Parameters[0];
        WindsManager.SailingStatus direction = (WindsManager.SailingStatus)(int)Prerequisite.Parameters[1];
        WindsManager.SailingStatus currentDir = DBUtils.Instance.GetCurrentWindSailingStatus();

        if(value)
            PrerequisiteSatisfied = direction == currentDir;
        else
            PrerequisiteSatisfied = !(direction == currentDir);
    }
    public void OnWindDirectionTest() {
        string neg = (bool)Prerequisite.Parameters[0] ? "is" : "is not";
        Test.AddStringItem("Current wind direction " + neg + " " + (WindsManager.SailingStatus)(int)Prerequisite.Parameters[1]);
    }

    public void OnDate() {
        // Slots 1 to 3 hold day, month and year, and they must form a valid calendar date, since
        // the DateTime constructor throws otherwise. The Days part of the difference truncates
        // toward zero, so a current time of 18:00 on the same day gives 0.75 days, which counts as
        // 0, and EqualTo passes. GreaterThan and LessThan include the day itself.
        RelationalOperator operatorType = (RelationalOperator)(int)Prerequisite.Parameters[0];
        int day = (int)Prerequisite.Parameters[1];
        int month = (int)Prerequisite.Parameters[2];
        int year = (int)Prerequisite.Parameters[3];
        DateTime date = new DateTime(year, month, day);

        DateTime current = gameDB.CurrentTime.GetDateTime();

        switch(operatorType) {
            case RelationalOperator.EqualTo:
                PrerequisiteSatisfied = current.Subtract(date).Days == 0;
                break;
            case RelationalOperator.NotEqualTo:
                PrerequisiteSatisfied = current.Subtract(date).Days != 0;
                break;
            case RelationalOperator.GreaterThan:
                PrerequisiteSatisfied = current.Subtract(date).Days >= 0;
                break;
            case RelationalOperator.LessThan:
                PrerequisiteSatisfied = current.Subtract(date).Days <= 0;
                break;
        }
    }
    public void OnDateTest() {
        // Prints the date as day/month/year, with a trailing slash.
        Test.AddStringItem("Current Date is " + (RelationalOperator)(int)Prerequisite.Parameters[0] + " date: " + (int)Prerequisite.Parameters[1] + "/" + (int)Prerequisite.Parameters[2] + "/" + (int)Prerequisite.Parameters[3] + "/");
        PrerequisiteSatisfied = true;
    }
    //Callbacks
    //Targets
    public void OnTargetActor1() {
        // Looks up the Actor1 tag in in_Tags, which only IsOptionEnabled assigns. Without that tag
        // the error is logged and the pool stays empty.
        EventTag member = in_Tags.Slinq().Where(t => t.Target == EventTarget.Actor1).FirstOrDefault();
        if(member == null) {
            Debug.LogError("Actor 1 not present");
            return;
        }
        in_Members.Add(member.IndexOrValue);
    }

    public void OnTargetActor2() {
        // Same lookup for the Actor2 tag.
        EventTag member = in_Tags.Slinq().Where(t => t.Target == EventTarget.Actor2).FirstOrDefault();
        if(member == null) {
            Debug.LogError("Actor 2 not present");
            return;
        }
        in_Members.Add(member.IndexOrValue);
    }

    public void OnTargetCaptain() {
        // -1 is the captain's entry in the pool, the same value that OnTargetAllCharacters
        // appends.
        in_Members.Add(-1);
    }

    public void OnTargetAllCrew() {
        // Hired crew IDs only, without -1.
        in_Members.AddRange(gameDB.GetHiredCrewMembers().Slinq().Select(m => m.ID).ToList());
    }

    public void OnTargetAllCharacters() {
        // Hired crew IDs followed by -1, so an all-characters pool also includes the captain's
        // entry.
        in_Members.AddRange(gameDB.GetHiredCrewMembers().Slinq().Select(m => m.ID).ToList());
        in_Members.Add(-1);
    }
}
