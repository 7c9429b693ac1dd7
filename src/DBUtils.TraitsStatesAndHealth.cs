/*
 * Keeps the traits, states, health and working-skill levels of the captain and the crew in the
 * shared gameDB. Every per-member method takes an index where -1 selects the captain and any other
 * value is looked up with gameDB.Crew.GetCrewMemberFromID. Non-gameplay traits come in opposite
 * pairs of adjacent enum values, and adding one removes its partner. Adding a state is refused for
 * duplicates or when three are already held, and each add or remove is recorded through Stats.
 * Health changes are capped at the maximum health, and a crew member whose HP reaches zero goes
 * through KillMember. Working-skill levels add together the XP level, trait parameters, state
 * effects and bonuses from owned items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Smooth.Slinq;

public partial class DBUtils : Singleton<DBUtils>
{

    /// <summary>
    /// Linear scan of the captain's or the member's assigned traits, stopping at the first match;
    /// returns false when the list is empty.
    /// </summary>
    public bool HasTrait(int memberIndex, CrewTraitSpecsDB.CrewTraitType trait)
    {

        if (memberIndex == -1)
        { // Captain

            // A member index of -1 means the captain throughout this class, because the captain is
            // kept in gameDB.Captain and not in the crew list.
            for (int i = 0; i < gameDB.Captain.Traits.Count; i++)
            {
                AssignedTrait aTrait = gameDB.Captain.Traits[i];
                if (aTrait.Trait == trait)
                    return true;
            }

        }
        else
        { // Crew

            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
            for (int i = 0; i < member.Traits.Count; i++)
            {
                AssignedTrait aTrait = member.Traits[i];
                if (aTrait.Trait == trait)
                    return true;
            }

        }

        return false;
    }


    /// <summary>
    /// Adds or removes one trait and returns true only if the list actually changed. Adding a trait
    /// that is already held changes nothing and falls through to the final false, so each trait is
    /// held at most once.
    /// </summary>
    public bool SetTrait(int memberIndex, CrewTraitSpecsDB.CrewTraitType trait, bool add)
    {

        if (memberIndex == -1)
        { // Captain

            if (add)
            {

                // Adds only when the trait is absent, which keeps each trait at most once in the
                // list.
                if (gameDB.Captain.Traits.Slinq().Count(t => t.Trait == trait) == 0)
                {

                    // The opposite is removed first through a recursive call with add set to
                    // false, so a member never holds both traits of a pair. Example: adding trait
                    // value 5 first removes value 4.
                    CrewTraitSpecsDB.CrewTraitType opposite;
                    if (GetOppositeTrait(trait, out opposite))
                        SetTrait(memberIndex, opposite, false);

                    AssignedTrait aTrait = new AssignedTrait();
                    aTrait.Trait = trait;
                    // The current game date is stamped on the trait, so the date it was gained
                    // stays with it.
                    aTrait.Day = gameDB.CurrentTime.Day;
                    aTrait.Month = gameDB.CurrentTime.Month;
                    aTrait.Year = gameDB.CurrentTime.Year;
                    // An empty Parameters list matters for the captain's Smart and Diligent
                    // traits: GetCaptainWorkingSkillPointsUnassignedFromTraits counts those with
                    // no parameters as points still to assign.
                    aTrait.Parameters = new List<int>();
                    gameDB.Captain.Traits.Add(aTrait);

                    // Only these four captain traits change skill parameters, so only they trigger
                    // a refresh after being added. Crew members get no such refresh in their
                    // branch.
                    if (aTrait.Trait == CrewTraitSpecsDB.CrewTraitType.Smart ||
                        aTrait.Trait == CrewTraitSpecsDB.CrewTraitType.Diligent ||
                        aTrait.Trait == CrewTraitSpecsDB.CrewTraitType.Dull ||
                        aTrait.Trait == CrewTraitSpecsDB.CrewTraitType.Lazy)
                        UpdateCaptainTraitsParameters();


                    return true;

                }

            }
            else
            {
                // RemoveAll would remove every copy, and the result is true if at least one was
                // present.
                return gameDB.Captain.Traits.RemoveAll(t => t.Trait == trait) > 0;
            }

        }
        else
        { // Crew

            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);

            if (add)
            {

                if (member.Traits.Slinq().Count(t => t.Trait == trait) == 0)
                {

                    CrewTraitSpecsDB.CrewTraitType opposite;
                    if (GetOppositeTrait(trait, out opposite))
                        SetTrait(memberIndex, opposite, false);

                    AssignedTrait aTrait = new AssignedTrait();
                    aTrait.Trait = trait;
                    aTrait.Day = gameDB.CurrentTime.Day;
                    aTrait.Month = gameDB.CurrentTime.Month;
                    aTrait.Year = gameDB.CurrentTime.Year;
                    aTrait.Parameters = new List<int>();
                    member.Traits.Add(aTrait);

                    return true;

                }

            }
            else
            {
                return member.Traits.RemoveAll(t => t.Trait == trait) > 0;
            }

        }

        // Reached only when add is true and the trait was already held.
        return false;
    }

    /// <summary>
    /// Applies the single-member overload to each index in turn; the individual results are
    /// discarded.
    /// </summary>
    public void SetTrait(List<int> membersIndex, CrewTraitSpecsDB.CrewTraitType trait, bool add)
    {
        foreach (int memberIndex in membersIndex)
            SetTrait(memberIndex, trait, add);
    }

    /// <summary>
    /// Traits pair by integer value: two traits are opposite when they share the same value divided
    /// by 2 but differ in parity. Example: 6 and 7 give 3 and 3 with parities 0 and 1, so they are
    /// opposite, while 7 and 8 give 3 and 4, so they are not. Gameplay traits never have an
    /// opposite.
    /// </summary>
    public bool AreTraitsOpposite(CrewTraitSpecsDB.CrewTraitType trait1, CrewTraitSpecsDB.CrewTraitType trait2)
    {

        if (CrewTraitSpecsDB.IsGameplayTrait(trait1) || CrewTraitSpecsDB.IsGameplayTrait(trait2))
            return false;

        int t1 = (int)trait1;
        int t2 = (int)trait2;
        return (t1 / 2 == t2 / 2 && t1 % 2 != t2 % 2);

    }


    /// <summary>
    /// For a non-gameplay trait, the even value t maps to t+1 and the odd value maps to t-1.
    /// Example: 8 maps to 9 and 9 maps to 8. For gameplay traits, opposite is set to the trait
    /// itself only because an out parameter must be assigned, and false tells callers to ignore it.
    /// </summary>
    public bool GetOppositeTrait(CrewTraitSpecsDB.CrewTraitType trait, out CrewTraitSpecsDB.CrewTraitType opposite)
    {

        if (CrewTraitSpecsDB.IsGameplayTrait(trait))
        {
            opposite = trait;
            return false;
        }

        int t = (int)trait;
        int t2 = t / 2;
        opposite = (CrewTraitSpecsDB.CrewTraitType)(t % 2 == 0 ? t2 * 2 + 1 : t2 * 2);

        return true;

    }

    /// <summary>
    /// The default second index -1 compares against the captain. The result keeps the order of the
    /// first member's list and includes each of its entries that the second member also has.
    /// </summary>
    public List<CrewTraitSpecsDB.CrewTraitType> GetCommonTraits(int memberIndex1, int memberIndex2 = -1)
    {

        List<CrewTraitSpecsDB.CrewTraitType> traitsMember1 = GetMemberTraits(memberIndex1);
        List<CrewTraitSpecsDB.CrewTraitType> traitsMember2 = GetMemberTraits(memberIndex2);
        List<CrewTraitSpecsDB.CrewTraitType> commonTraits = traitsMember1.Slinq().Where(t => traitsMember2.Contains(t)).ToList();

        return commonTraits;

    }

    /// <summary>
    /// Returns the first member's traits whose paired opposite the second member holds. Example: if
    /// member 1 has 4 and member 2 has 5, the result contains 4. Gameplay traits are skipped
    /// because GetOppositeTrait returns false for them.
    /// </summary>
    public List<CrewTraitSpecsDB.CrewTraitType> GetOppositeTraits(int memberIndex1, int memberIndex2 = -1)
    {

        List<CrewTraitSpecsDB.CrewTraitType> traitsMember1 = GetMemberTraits(memberIndex1);
        List<CrewTraitSpecsDB.CrewTraitType> traitsMember2 = GetMemberTraits(memberIndex2);

        List<CrewTraitSpecsDB.CrewTraitType> oppositeTraits = new List<CrewTraitSpecsDB.CrewTraitType>();
        for (int i = 0; i < traitsMember1.Count; i++)
        {

            CrewTraitSpecsDB.CrewTraitType opposite;
            if (GetOppositeTrait(traitsMember1[i], out opposite))
            {

                if (traitsMember2.Contains(opposite))
                    oppositeTraits.Add(traitsMember1[i]);

            }

        }

        return oppositeTraits;
    }

    /// <summary>
    /// Builds a new list of just the state types, so changing the result does not touch the stored
    /// AssignedState entries.
    /// </summary>
    public List<CrewStateSpecsDB.CrewStateType> GetMemberStates(int memberIndex)
    {

        if (memberIndex == -1)
        { // Captain

            return gameDB.Captain.States.Select(s => s.State).ToList();

        }
        else
        { // Crew

            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
            return member.States.Select(s => s.State).ToList();

        }

    }

    /// <summary>
    /// Counts the matching entries instead of stopping at the first one; the result is true when
    /// the count is above zero.
    /// </summary>
    public bool HasState(int memberIndex, CrewStateSpecsDB.CrewStateType state)
    {
        if (memberIndex == -1)
        { // Captain

            return gameDB.Captain.States.Slinq().Count(s => s.State == state) > 0;

        }
        else
        { // Crew

            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
            return member.States.Slinq().Count(s => s.State == state) > 0;

        }
    }

    public List<CrewStateSpecsDB.CrewStateType> GetStates(int memberIndex)
    {

        if (memberIndex == -1)
        { // Captain

            return gameDB.Captain.States.Slinq().Select(s => s.State).ToList();

        }
        else
        { // Crew

            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
            return member.States.Slinq().Select(s => s.State).ToList();

        }

    }

    /// <summary>
    /// Adds or removes a state and returns true only on an actual change. The GuineaPig skill check
    /// runs before the captain or crew branch, so a sick state is refused for anyone with that
    /// skill.
    /// </summary>
    public bool SetState(int memberIndex, CrewStateSpecsDB.CrewStateType state, bool add)
    {

        if (add && GetMemberHasSkill(memberIndex, SkillsDB.SkillLevelType.GuineaPig) &&
            CrewStateSpecsDB.IsSickState(state))
            return false;

        if (memberIndex == -1)
        { // Captain

            if (add)
            {

                // A state is added only if it is not held yet and fewer than three states are
                // held. A fourth distinct state is silently refused with false.
                if (gameDB.Captain.States.Slinq().Count(s => s.State == state) == 0 &&
                    gameDB.Captain.States.Count < 3)
                {

                    AssignedState aState = new AssignedState();
                    aState.State = state;
                    aState.Day = gameDB.CurrentTime.Day;
                    aState.Month = gameDB.CurrentTime.Month;
                    aState.Year = gameDB.CurrentTime.Year;
                    // Starts empty. GetCaptainWorkingSkillLevel reads SkillsInvolved to decide
                    // which skills a random state bonus applies to.
                    aState.SkillsInvolved = new List<CrewClassDB.WorkingSkillType>();
                    gameDB.Captain.States.Add(aState);

                    // Both adds and removals are logged under the holder's name. A failed add or a
                    // removal of an absent state logs nothing.
                    Stats.AddStateStat(StateEventStat.StateEventType.Added, state, gameDB.Captain.Name);

                    return true;

                }

            }
            else
            {
                if (gameDB.Captain.States.RemoveAll(s => s.State == state) > 0)
                {
                    Stats.AddStateStat(StateEventStat.StateEventType.Removed, state, gameDB.Captain.Name);
                    return true;
                }
                return false;
            }
        }
        else
        { // Crew

            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);

            if (add)
            {

                if (member.States.Slinq().Count(s => s.State == state) == 0 &&
                    member.States.Count < 3)
                {

                    AssignedState aState = new AssignedState();
                    aState.State = state;
                    aState.Day = gameDB.CurrentTime.Day;
                    aState.Month = gameDB.CurrentTime.Month;
                    aState.Year = gameDB.CurrentTime.Year;
                    aState.SkillsInvolved = new List<CrewClassDB.WorkingSkillType>();
                    member.States.Add(aState);

                    Stats.AddStateStat(StateEventStat.StateEventType.Added, state, member.Name);

                    return true;

                }

            }
            else
            {
                if (member.States.RemoveAll(s => s.State == state) > 0)
                {
                    Stats.AddStateStat(StateEventStat.StateEventType.Removed, state, member.Name);
                    return true;
                }
                return false;
            }
        }

        // Reached only when an add was refused because the state was a duplicate or the
        // three-state limit was reached.
        return false;
    }

    public void SetState(List<int> membersIndex, CrewStateSpecsDB.CrewStateType state, bool add)
    {

        foreach (int memberIndex in membersIndex)
            SetState(memberIndex, state, add);

    }

    /// <summary>
    /// The new list is a copy of HiredCrew, so appending -1 for the captain does not change
    /// gameDB.HiredCrew itself.
    /// </summary>
    public void RemoveStatesAtHarborVisit()
    {
        List<int> affected = new List<int>(gameDB.HiredCrew);
        affected.Add(-1);
        // Each of the listed conditions is removed from everyone before healing. Removing a state
        // nobody holds is a no-op returning false.
        SetState(affected, CrewStateSpecsDB.CrewStateType.Dehydration, false);
        SetState(affected, CrewStateSpecsDB.CrewStateType.Starvation, false);
        SetState(affected, CrewStateSpecsDB.CrewStateType.Malaria, false);
        SetState(affected, CrewStateSpecsDB.CrewStateType.Dysentery, false);
        SetState(affected, CrewStateSpecsDB.CrewStateType.Syphilis, false);
        SetState(affected, CrewStateSpecsDB.CrewStateType.Scurvy, false);
        SetState(affected, CrewStateSpecsDB.CrewStateType.Typhus, false);
        // 99999 is added and then capped in AddHP at each person's maximum health, which in
        // practice restores full HP.
        AddHP(affected, 99999);
    }

    /// <summary>
    /// The death stat and the VIP check run while the member is still in the crew, using the
    /// looked-up object. The same object is then moved into DeadMembers.
    /// </summary>
    public void KillMember(int ID)
    {
        CrewMember crewMember = gameDB.Crew.GetCrewMemberFromID(ID);
        Stats.AddCrewMemberStat(CrewEventStat.CrewEventType.Dead, crewMember);

        if (IsUniqueCharacter(crewMember))
            gameOverManager.ShowGameOver(GameOverSpecsDB.GameOverCondition.VIPDies, 0);

        gameDB.RemoveMemberFromCrew(ID);
        gameDB.DeadMembers.Add(crewMember);

        // Records a CharacterDead gameplay event with IDRef 0 and a TimeStamp built from the
        // current game time.
        StoredEventInstance storedEventInstance = new StoredEventInstance();
        storedEventInstance.EventType = EventsData.StoredEvent.CharacterDead;
        storedEventInstance.IDRef = 0;
        storedEventInstance.Time = new TimeStamp(gameDB.CurrentTime);
        gameDB.GameplayEventsHappened.EventsHappened.Add(storedEventInstance);

        // The GUI is updated only in the navigation level, by closing the member description panel
        // and notifying the coordinator.
        if (LevelManager.Instance.CurrentLevelType == LevelManager.LevelType.Navigation)
        {
            NavigationGUICoordinator.Instance.EventManager.Fire(SimulationEventManager.Slot.CloseMemberDescription);
            NavigationGUICoordinator.Instance.OnMemberKilled();
        }

    }

    /// <summary>
    /// Returns the actual HP change after capping, not the requested one. Example: HP 40, max 60,
    /// newHP 90, so HP is capped to 60 and the return is 20. There is no lower bound, and the
    /// captain branch has no zero check.
    /// </summary>
    public float SetHP(int memberIndex, float newHP)
    {

        if (memberIndex == -1)
        { // Captain

            float delta = gameDB.Captain.HP;
            gameDB.Captain.HP = newHP;
            gameDB.Captain.HP = Mathf.Min(gameDB.Captain.HP, GetCaptainMaxHealth());
            return (gameDB.Captain.HP - delta);

        }
        else
        { // Crew

            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
            float delta = member.HP;
            member.HP = newHP;
            member.HP = Mathf.Min(member.HP, GetMemberMaxHealth(member));
            // A crew member at or below 0 HP is killed here. The return value is computed
            // afterwards from the same member object.
            if (member.HP <= 0)
                KillMember(member.ID);
            return (member.HP - delta);

        }
    }

    /// <summary>
    /// Same capping and return rule as SetHP, but relative. Example: HP 80, max 100, change +50
    /// gives 130, capped to 100, so it returns 20. A change of -90 leaves -10, kills a crew member
    /// and returns -90.
    /// </summary>
    public float AddHP(int memberIndex, float change)
    {

        if (memberIndex == -1)
        { // Captain

            float delta = gameDB.Captain.HP;
            gameDB.Captain.HP += change;
            gameDB.Captain.HP = Mathf.Min(gameDB.Captain.HP, GetCaptainMaxHealth());
            return (gameDB.Captain.HP - delta);

        }
        else
        { // Crew

            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
            float delta = member.HP;
            member.HP += change;
            member.HP = Mathf.Min(member.HP, GetMemberMaxHealth(member));
            if (member.HP <= 0)
                KillMember(member.ID);
            return (member.HP - delta);

        }
    }

    /// <summary>
    /// The int change is widened to float for the per-member overload, and the per-member returns
    /// are discarded.
    /// </summary>
    public void AddHP(List<int> membersIndex, int change)
    {

        foreach (int memberIndex in membersIndex)
            AddHP(memberIndex, change);

    }

    /// <summary>
    /// Capped only at the ship's maximum health; negative totals are left as they are.
    /// </summary>
    public void AddShipHP(float change)
    {

        gameDB.Ship.Health += change;
        gameDB.Ship.Health = Mathf.Min(gameDB.Ship.Health, GetShipMaxHealth());

    }

    public int GetCaptainMaxHealth()
    {
        return GetCaptainMaxHealth(gameDB.Captain);
    }

    public int GetMaxHealth(int memberIndex)
    {
        if (memberIndex == -1)
            return GetCaptainMaxHealth();
        else
        {
            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
            return GetMemberMaxHealth(member);
        }
    }

    public int GetHP(int memberIndex)
    {

        if (memberIndex == -1)
        { // Captain

            return Mathf.RoundToInt(gameDB.Captain.HP);

        }
        else
        { // Crew

            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
            return Mathf.RoundToInt(member.HP);

        }

    }

    /// <summary>
    /// Health as a whole percentage. Example: HP 37 of a max of 50 gives 0.74, so 74. HP is rounded
    /// by GetHP before the division.
    /// </summary>
    public int GetHPRatio(int memberIndex)
    {

        float hpRatio = (float)GetHP(memberIndex) / GetMaxHealth(memberIndex);
        return Mathf.RoundToInt(hpRatio * 100);
    }

    public int GetCaptainLevel(CaptainDB captain)
    {
        return gameStaticDB.CaptainInfo.GetLevelFromXP(captain.XP);
    }

    public int GetCaptainLevel()
    {
        return GetCaptainLevel(gameDB.Captain);
    }

    /// <summary>
    /// Counts Smart or Diligent traits with no skill parameter chosen yet; each counts as one extra
    /// point to assign.
    /// </summary>
    public int GetCaptainWorkingSkillPointsUnassignedFromTraits()
    {

        return gameDB.Captain.Traits.Count(t =>
        {
            return ((t.Trait == CrewTraitSpecsDB.CrewTraitType.Smart || t.Trait == CrewTraitSpecsDB.CrewTraitType.Diligent) && t.Parameters.Count == 0);
        });
    }

    /// <summary>
    /// Example: level 5, with 3 points spread over Hunting, Sailing, Science and Crafting, and one
    /// Smart trait without a parameter gives 5 - 3 + 1 = 3.
    /// </summary>
    public int GetCaptainPointsLeftToAssign()
    {

        int level = GetCaptainLevel();
        int assigned = GetCaptainWorkingSkillPointsAssigned();
        int unassignedFromTraits = GetCaptainWorkingSkillPointsUnassignedFromTraits();
        return level - assigned + unassignedFromTraits;

    }

    public int GetCaptainWorkingSkillPointsAssigned(CaptainDB captain)
    {
        return captain.Hunting + captain.Sailing + captain.Science + captain.Crafting;
    }

    public int GetCaptainWorkingSkillPointsAssigned()
    {
        return GetCaptainWorkingSkillPointsAssigned(gameDB.Captain);
    }

    public int GetCrewMemberLevel(CrewMember member)
    {
        return gameStaticDB.CrewInfo.GetLevelFromXP(member.XP);
    }

    /// <summary>
    /// Crew members have one working-skill level that comes from their class. Here the trait
    /// parameters are read with false, whereas the captain path passes true.
    /// </summary>
    public int GetCrewMemberWorkingSkillLevel(CrewMember member)
    {

        int workSkillLevel = 0; 


        // TRAITS
        if (member.Traits.Slinq().FirstOrDefault(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Smart) != null)
            workSkillLevel += (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Smart, false);

        if (member.Traits.Slinq().FirstOrDefault(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Dull) != null)
            workSkillLevel += (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Dull, false);

        if (member.Traits.Slinq().FirstOrDefault(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Diligent) != null)
            workSkillLevel += (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Diligent, false);

        if (member.Traits.Slinq().FirstOrDefault(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Lazy) != null)
            workSkillLevel += (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Lazy, false);

        // STATES, SKILLS
        bool dieHard = GetMemberHasSkill(member, SkillsDB.SkillLevelType.DieHard);
        // The trait adjustments are added to the XP level before the state bonuses are applied.
        int level = gameStaticDB.CrewInfo.GetLevelFromXP(member.XP) + workSkillLevel;
        int bonus = 0;
        float multFactor = 0;
        foreach (AssignedState state in member.States)
        {

            List<StateEffect> effects = gameStaticDB.States.GetEffectsFromState(state.State);
            foreach (StateEffect effect in effects)
            {

                // The first parameter of every effect is cast to int up front, including for
                // effect types the switch ignores.
                int aux = (int)effect.Parameters[0];

                switch (effect.Type)
                {

                    case CrewStateSpecsDB.CrewStateEffect.WorkingSkillBonus:
                        bonus += aux;
                        break;
                    case CrewStateSpecsDB.CrewStateEffect.WorkingSkillBonusPerDay:
                        // Counts whole days since the date stamped on the state when it was added.
                        // Example: a state added 10 days ago with aux 2 adds 20.
                        int days = gameDB.CurrentTime.GetDateTime().Subtract(new DateTime(state.Year, state.Month, state.Day)).Days;
                        bonus += aux * days;
                        break;
                    // Assignment, not addition: if several states carry DieHardBonus, the last one
                    // processed sets the multiplier. Example: aux 50 gives 0.5.
                    case CrewStateSpecsDB.CrewStateEffect.DieHardBonus:
                        if (dieHard)
                            multFactor = aux * 0.01f;
                        break;
                }

            }

        }

        // CREW MANDATORY ITEMS
        if (member.Class == CrewClassDB.ClassType.Sailor && member.OwnedObject == ObjectsDB.ObjectType.CookCompass)
            level += gameStaticDB.CrewInfo.SailingCookCompassBonus;
        if (member.Class == CrewClassDB.ClassType.Scientist && member.OwnedObject == ObjectsDB.ObjectType.BassCompendium)
            level += gameStaticDB.CrewInfo.ScienceBassCompendiumBonus;
        if (member.Class == CrewClassDB.ClassType.Craftsman && member.OwnedObject == ObjectsDB.ObjectType.RachelBlueprint)
            level += gameStaticDB.CrewInfo.CraftingRachelBlueprintBonus;
        if (member.Class == CrewClassDB.ClassType.Craftsman && member.OwnedObject == ObjectsDB.ObjectType.RachelCookbook)
            level += gameStaticDB.CrewInfo.CraftingRachelCookbookBonus;
        if (member.Class == CrewClassDB.ClassType.Sailor && member.OwnedObject == ObjectsDB.ObjectType.GardinerSpyglass)
            level += gameStaticDB.CrewInfo.SailingGardinerSpyglassBonus;


        // MISCELLANEOUS
        return Mathf.Max(1, level + Mathf.RoundToInt(bonus * (1 + multFactor)));
    }

    /// <summary>
    /// Each captain trait applies only when its first parameter holds this skill's enum value. A
    /// trait with an empty Parameters list contributes nothing.
    /// </summary>
    public int GetCaptainWorkingSkillLevel(CaptainDB captain, CrewClassDB.WorkingSkillType skill)
    {

        int workSkillLevel = 0; 

        // TRAITS
        AssignedTrait t1 = captain.Traits.Slinq().FirstOrDefault(t =>
        {
            return t.Trait == CrewTraitSpecsDB.CrewTraitType.Smart;
        });
        if (t1 != null)
        {
            if (t1.Parameters.Count > 0)
            {
                if (t1.Parameters[0] == (int)skill)
                    workSkillLevel += (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Smart, true);
            }
        }

        AssignedTrait t2 = captain.Traits.Slinq().FirstOrDefault(t =>
        {
            return t.Trait == CrewTraitSpecsDB.CrewTraitType.Dull;
        });
        if (t2 != null)
        {
            if (t2.Parameters.Count > 0)
            {
                if (t2.Parameters[0] == (int)skill)
                    workSkillLevel += (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Dull, true);
            }
        }

        AssignedTrait t3 = captain.Traits.Slinq().FirstOrDefault(t =>
        {
            return t.Trait == CrewTraitSpecsDB.CrewTraitType.Diligent;
        });
        if (t3 != null)
        {
            if (t3.Parameters.Count > 0)
            {
                if (t3.Parameters[0] == (int)skill)
                    workSkillLevel += (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Diligent, true);
            }
        }

        AssignedTrait t4 = captain.Traits.Slinq().FirstOrDefault(t =>
        {
            return t.Trait == CrewTraitSpecsDB.CrewTraitType.Lazy;
        });
        if (t4 != null)
        {
            if (t4.Parameters.Count > 0)
            {
                if (t4.Parameters[0] == (int)skill)
                    workSkillLevel += (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Lazy, true);
            }
        }

        // SKILLS
        bool dieHard = captain.ActiveSkills.Slinq().Count(s => s.Skill == SkillsDB.SkillLevelType.DieHard) > 0;

        // STATES
        int level = captain.GetWorkingSkill(skill) + workSkillLevel;
        int bonus = 0;
        float multFactor = 0;
        foreach (AssignedState state in captain.States)
        {

            List<StateEffect> effects = gameStaticDB.States.GetEffectsFromState(state.State);
            foreach (StateEffect effect in effects)
            {

                int aux = (int)effect.Parameters[0];

                switch (effect.Type)
                {

                    case CrewStateSpecsDB.CrewStateEffect.RandomWorkingSkillBonus:
                        if (state.SkillsInvolved.Contains(skill))
                            bonus += aux;
                        break;
                    case CrewStateSpecsDB.CrewStateEffect.RandomWorkingSkillBonusPerDay:
                        // Adds aux once for each time this skill appears in the state's
                        // SkillsInvolved list. Example: the list holds Sailing twice and aux is 1,
                        // so Sailing gets +2.
                        int days = state.SkillsInvolved.Slinq().Count(sk => sk == skill);
                        bonus += aux * days;
                        break;
                    // Applies to whichever skill is asked for, without checking SkillsInvolved.
                    case CrewStateSpecsDB.CrewStateEffect.AllWorkingSkillsBonus:
                        bonus += aux;
                        break;
                    case CrewStateSpecsDB.CrewStateEffect.DieHardBonus:
                        if (dieHard)
                            multFactor = aux * 0.01f;
                        break;
                }

            }

        }

        // CAPTAIN MANDATORY ITEMS
        if (captain.OwnedObject == ObjectsDB.ObjectType.CookCompass && skill == CrewClassDB.WorkingSkillType.Sailing)
            level += gameStaticDB.CrewInfo.SailingCookCompassBonus;
        if (captain.OwnedObject == ObjectsDB.ObjectType.BassCompendium && skill == CrewClassDB.WorkingSkillType.Science)
            level += gameStaticDB.CrewInfo.ScienceBassCompendiumBonus;
        if (captain.OwnedObject == ObjectsDB.ObjectType.RachelBlueprint && skill == CrewClassDB.WorkingSkillType.Crafting)
            level += gameStaticDB.CrewInfo.CraftingRachelBlueprintBonus;
        if (captain.OwnedObject == ObjectsDB.ObjectType.RachelCookbook && skill == CrewClassDB.WorkingSkillType.Crafting)
            level += gameStaticDB.CrewInfo.CraftingRachelCookbookBonus;
        if (captain.OwnedObject == ObjectsDB.ObjectType.GardinerSpyglass && skill == CrewClassDB.WorkingSkillType.Sailing)
            level += gameStaticDB.CrewInfo.SailingGardinerSpyglassBonus;

        // MISCELLANEOUS
        return Mathf.Max(0, level + Mathf.RoundToInt(bonus * (1 + multFactor)));
    }

    public int GetCaptainWorkingSkillLevel(CrewClassDB.WorkingSkillType skill)
    {
        return GetCaptainWorkingSkillLevel(gameDB.Captain, skill);
    }

    /// <summary>
    /// Returns the member's class level only when a class entry pairs the requested skill with the
    /// member's class, and returns 0 otherwise. Example: a Sailor asked for Science gets 0.
    /// </summary>
    public int GetMemberWorkingSkillLevel(CrewMember member, CrewClassDB.WorkingSkillType skill)
    {

        for (int i = 0; i < gameStaticDB.Classes.Length; i++)
        {
            if (gameStaticDB.Classes[i].WorkingSkill == skill && member.Class == gameStaticDB.Classes[i].Class)
                return GetCrewMemberWorkingSkillLevel(member);
        }

        return 0;

    }

    public int GetWorkingSkillLevel(int memberIndex, CrewClassDB.WorkingSkillType skill)
    {

        if (memberIndex == -1)
        {
            return GetCaptainWorkingSkillLevel(skill);
        }
        else
        {
            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
            return GetMemberWorkingSkillLevel(member, skill);
        }

    }

    /// <summary>
    /// The captain has no class, so -1 always gives false.
    /// </summary>
    public bool IsMemberOfClass(int memberIndex, CrewClassDB.ClassType Class)
    {

        if (memberIndex == -1)
            return false; // Captain cannot be of any class

        CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
        return member.Class == Class;

    }

    /// <summary>
    /// Filters only the members returned by GetHiredCrewMembers into a new list.
    /// </summary>
    public List<CrewMember> GetMembersWithClass(CrewClassDB.ClassType Class)
    {

        CrewMember[] members = gameDB.GetHiredCrewMembers();
        return members.Slinq().Where(m => m.Class == Class).ToList();

    }

}
