/*
 * Turns an option's chance spec into a list of outcome percentages and later draws an outcome from
 * such a list. GetChances invokes the UnityEvent of the first CallBacks entry whose ChanceType
 * matches. The handler methods wired to those events read the shared Chance field, append
 * percentages to the shared Chances list and may record a chosen member in currentMember.
 * PickOutcome treats the index just past the list as the outcome that takes whatever the entries
 * leave of 100. OnLevelLoaded must run before GetChances, since it creates Chances and finds the
 * scene objects the handlers use.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Pairs a chance type with the UnityEvent that computes its percentages; GetChances uses the first
/// pair whose type matches.
/// </summary>
[System.Serializable]
public class ChanceCallback
{
    public EventsData.EventChanceType ChanceType;
    public UnityEvent Callback;
}

public class EventsChanceHandler : MonoBehaviour
{

    public List<ChanceCallback> CallBacks;

    /// <summary>
    /// Spec being evaluated; the callbacks read its Parameters.
    /// </summary>
    private EventChance Chance;
    private List<int> Chances;
    /// <summary>
    /// Member chosen by a callback; int.MaxValue means none was chosen.
    /// </summary>
    private int currentMember;
    /// <summary>
    /// The caller's list itself, not a copy, so members the callbacks remove also disappear from
    /// the caller's list.
    /// </summary>
    private List<int> in_Members;
    /// <summary>
    /// When true, the Test callbacks skip their logging.
    /// </summary>
    private bool Silent;
	private EventsTest Test;
    private Events2Manager Manager;
    private GameDB gameDB;

    void OnLevelLoaded()
    {
        Test = (EventsTest)FindObjectOfType(typeof(EventsTest));
        Chances = new List<int>();
        Manager = (Events2Manager)FindObjectOfType(typeof(Events2Manager));
        gameDB = Singleton<LevelManager>.Instance.gameDB;
    }

    /// <summary>
    /// Draws 0 to 99 and walks the running total: with Chances [20, 50], a draw of 10 gives 0, 45
    /// gives 1, and 70 or more falls past the list and gives 2. An empty list always gives 0.
    /// </summary>
    private int PickOutcome()
    {
        int rand = UnityEngine.Random.Range(0, 100);
        int total = 0;

        for (int i=0; i<Chances.Count; i++)
        {
            total += Chances[i];
            if (rand < total)
                return i;
        }

        return Chances.Count;
    }

    /// <summary>
    /// Caps the running total at 100: [70, 50] becomes [70, 30], and every entry after the one that
    /// crossed the limit is zeroed, which leaves the trailing outcome nothing.
    /// </summary>
    void FixChances()
    {
        int total = 0;
        
        for (int i = 0; i < Chances.Count; i++)
        {
            if (total + Chances[i] > 100)
            {
                Chances[i] = 100 - total;
                for (int j = i + 1; j < Chances.Count; j++)
                    Chances[j] = 0;
                return;
            }
            total += Chances[i];
        }
    }

    /// <summary>
    /// Resets the per-call state, runs the matching callback, settles the selected member and
    /// returns the capped percentages; selectedMember stays int.MaxValue when nobody could be
    /// chosen.
    /// </summary>
    public List<int> GetChances(EventChance evChance, List<int> availableOptionActors, out int selectedMember)
    {
        Silent = false;

        Chance = evChance;
        Chances.Clear();
        currentMember = int.MaxValue;
        selectedMember = int.MaxValue;

        in_Members = availableOptionActors;
        
        foreach (ChanceCallback cb in CallBacks)
        {
            if (cb.ChanceType == evChance.Type)
            {
                // A member chosen by the callback wins; otherwise a random actor is taken from the
                // available list, which the callback may have shortened.
                cb.Callback.Invoke();
                if (currentMember != int.MaxValue)
                    selectedMember = currentMember;
                else if (availableOptionActors.Count > 0)
                    selectedMember = availableOptionActors.GetRandomListElement();
                FixChances();
                // The returned list is the handler's own Chances field, so the next GetChances
                // clears it unless ApplyChanceAndGetOutcome has replaced the field in between.
                return Chances;
            }
        }
        // No callback handles this chance type.
        return null;
    }

    /// <summary>
    /// Copies the given list into the field before drawing, so a later GetChances clears the copy
    /// rather than the caller's list; the draw follows PickOutcome.
    /// </summary>
    public int ApplyChanceAndGetOutcome(List<int> chances, EventChance evChance)
    {
        Silent = true;

        Chance = evChance;
        Chances = new List<int> (chances);
        if (Test != null)
            Test.AddStringItem("<b>Option Chance</b>");

        int outcome = PickOutcome();

        if (Test != null)
			Test.AddStringItem("Outcome " + outcome + " picked");
        return outcome;
    }

    /// <summary>
    /// Adds no entries, so a draw on the result is always outcome 0.
    /// </summary>
    public void OnNoChanceTest()
    {
        if (!Silent)
            Test.AddStringItem("No chance");
    }

    public void OnNoChance()
    {
    }

    /// <summary>
    /// Parameters[0] is the first outcome's percentage and the second outcome takes the rest, so 30
    /// gives 30% and 70%.
    /// </summary>
    public void OnRandom2Test()
    {
        Chances.Add((int)Chance.Parameters[0]);
        if (!Silent)
        {
            Test.AddStringItem((int)Chance.Parameters[0] + "% chance for the first outcome");
            int val = 100 - (int)Chance.Parameters[0];
            Test.AddStringItem(val + "% chance for the second outcome");
        }
    }

    public void OnRandom2()
    {
        Chances.Add((int)Chance.Parameters[0]);
    }

    /// <summary>
    /// Two entries; the third outcome takes what is left, so 20 and 50 leave 30.
    /// </summary>
    public void OnRandom3Test()
    {
        Chances.AddRange(new int[] { (int)Chance.Parameters[0], (int)Chance.Parameters[1] });
        int num1 = (int)Chance.Parameters[0];
        int num2 = (int)Chance.Parameters[1];
        int num3 = 100 - num1 - num2;
        if (!Silent)
        {
            Test.AddStringItem(num1 + "% chance for the first outcome");
            Test.AddStringItem(num2 + "% chance for the second outcome");
            Test.AddStringItem(num3 + "% chance for the third outcome");
        }
    }

    public void OnRandom3()
    {
        Chances.AddRange(new int[] { (int)Chance.Parameters[0], (int)Chance.Parameters[1] });
    }

    /// <summary>
    /// Test variant: counts the per-level percentage once, as for a member at level one, and
    /// selects the first hired crew member instead of evaluating the target.
    /// </summary>
    public void OnSkillBasedTest()
    {
        Chances.Add((int)Chance.Parameters[2]);
        currentMember = Singleton<LevelManager>.Instance.gameDB.HiredCrew[0];
        if (!Silent)
        {
            Test.AddStringItem((((int)Chance.Parameters[2]).ToString() + "% per " + ((CrewClassDB.WorkingSkillType)(int)(Chance.Parameters[1]))) + " level for the first outcome");
            Test.AddStringItem("100% - " + (((int)Chance.Parameters[2]).ToString() + "% per " + ((CrewClassDB.WorkingSkillType)(int)(Chance.Parameters[1]))) + " level for the second outcome");
        }
    }

    /// <summary>
    /// Parameters hold target, skill and percentage per skill level; level 4 at 15 gives 60, while
    /// level 8 gives 120, which FixChances cuts to 100.
    /// </summary>
    public void OnSkillBased_New() 
    {
        EventsData.EventTarget target = (EventsData.EventTarget)Chance.Parameters[0];
        CrewClassDB.WorkingSkillType skill = (CrewClassDB.WorkingSkillType)Chance.Parameters[1];
        int multi = (int)Chance.Parameters[2];

        int skillLevel = 0;
        switch (target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
                // An actor outside the available members contributes level 0 but is still recorded
                // as the selected member.
                int actorIndex = Manager.GetIndexFromEffectTarget(target);
                if (in_Members.Contains(actorIndex))
                    skillLevel = Singleton<DBUtils>.Instance.GetWorkingSkillLevel(actorIndex, skill);
                currentMember = actorIndex;
                break;
            case EventsData.EventTarget.Option_Actor:
            case EventsData.EventTarget.AllCharacters:
                // The ref argument receives the member with the highest skill.
                skillLevel = Singleton<DBUtils>.Instance.GetMaxWorkingSkillLevel(in_Members, skill, ref currentMember);
                break;
            case EventsData.EventTarget.AllCrew:
                // -1 stands for the captain in member lists; only its first occurrence is removed,
                // and from the caller's list too.
                in_Members.Remove(-1);
                skillLevel = Singleton<DBUtils>.Instance.GetMaxWorkingSkillLevel(in_Members, skill, ref currentMember);
                break;
            case EventsData.EventTarget.Captain:
                in_Members.RemoveAll(i => i != -1); // Remove all except captain
                skillLevel = Singleton<DBUtils>.Instance.GetMaxWorkingSkillLevel(in_Members, skill, ref currentMember);
                // The captain is selected even when -1 was not among the available members.
                currentMember = -1;
                break;
            case EventsData.EventTarget.HighestValue:
                skillLevel = Singleton<DBUtils>.Instance.GetMaxWorkingSkillLevel(in_Members, skill, ref currentMember);
                break;
            case EventsData.EventTarget.RandomCharacter:
                // The random pick comes from the shared list and also becomes the selected member.
                int randomCharacter = in_Members.GetRandomListElement();
                skillLevel = Singleton<DBUtils>.Instance.GetWorkingSkillLevel(randomCharacter, skill);
                currentMember = randomCharacter;
                break;
            case EventsData.EventTarget.RandomCrew:
                in_Members.Remove(-1);
                int randomCrew = in_Members.GetRandomListElement();
                skillLevel = Singleton<DBUtils>.Instance.GetWorkingSkillLevel(randomCrew, skill);
                currentMember = randomCrew;
                break;


        }

        Chances.Add(skillLevel * multi);
    }

    /// <summary>
    /// Test variant: one level's worth of Parameters[1] and the first hired crew member.
    /// </summary>
    public void OnLevelBasedTest()
    {
        Chances.Add((int)Chance.Parameters[1]);
        currentMember = Singleton<LevelManager>.Instance.gameDB.HiredCrew[0];
        if (!Silent)
        {
            Test.AddStringItem((int)Chance.Parameters[1] + "% per level for the first outcome");
            Test.AddStringItem("100% - " + ((int)Chance.Parameters[1]).ToString() + "% per level for the second outcome");
        }
    }

    /// <summary>
    /// Parameters hold target and percentage per level. Actor1 and Actor2 shrink the list to that
    /// actor instead of testing membership, and Captain leaves the member choice to GetMaxLevel
    /// rather than forcing -1.
    /// </summary>
    public void OnLevelBased_New()
    {
        EventsData.EventTarget target = (EventsData.EventTarget)Chance.Parameters[0];
        int multi = (int)Chance.Parameters[1];

        int level = 0;
        switch (target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
                int actorIndex = Manager.GetIndexFromEffectTarget(target);
                in_Members.RemoveAll(i => i != actorIndex); // Remove all except target action
                level = Singleton<DBUtils>.Instance.GetMaxLevel(in_Members, ref currentMember);
                break;
            case EventsData.EventTarget.Option_Actor:
            case EventsData.EventTarget.AllCharacters:
                level = Singleton<DBUtils>.Instance.GetMaxLevel(in_Members, ref currentMember);
                break;
            case EventsData.EventTarget.AllCrew:
                in_Members.Remove(-1);
                level = Singleton<DBUtils>.Instance.GetMaxLevel(in_Members, ref currentMember);
                break;
            case EventsData.EventTarget.Captain:
                in_Members.RemoveAll(i => i != -1); // Remove all except captain
                level = Singleton<DBUtils>.Instance.GetMaxLevel(in_Members, ref currentMember);
                break;
            case EventsData.EventTarget.HighestValue:
                level = Singleton<DBUtils>.Instance.GetMaxLevel(in_Members, ref currentMember);
                break;
            case EventsData.EventTarget.RandomCharacter:
                int randomCharacter = in_Members.GetRandomListElement();
                level = Singleton<DBUtils>.Instance.GetLevel(randomCharacter);
                currentMember = randomCharacter;
                break;
            case EventsData.EventTarget.RandomCrew:
                in_Members.Remove(-1);
                int randomCrew = in_Members.GetRandomListElement();
                level = Singleton<DBUtils>.Instance.GetLevel(randomCrew);
                currentMember = randomCrew;
                break;
        }
        Chances.Add(level * multi);
    }

    /// <summary>
    /// Test variant: base chance plus one level's worth of Parameters[3].
    /// </summary>
    public void OnRandomPlusSkillBasedTest()
    {
        Chances.Add((int)Chance.Parameters[0] + (int)Chance.Parameters[3]);
        currentMember = Singleton<LevelManager>.Instance.gameDB.HiredCrew[0];
        if (!Silent)
        {
            Test.AddStringItem((int)Chance.Parameters[0] + "% + " + ((int)Chance.Parameters[3]).ToString() + "% per " + ((CrewClassDB.WorkingSkillType)(int)(Chance.Parameters[2]))+ " level for the first outcome");
            Test.AddStringItem("100% - " + ((int)Chance.Parameters[0]).ToString() + "% - " + ((int)Chance.Parameters[3]).ToString() + "% per " + ((CrewClassDB.WorkingSkillType)(int)(Chance.Parameters[2])) + " level for the second outcome");
        }
    }

    /// <summary>
    /// Parameters hold base chance, target, skill and percentage per skill level; base 40, skill 3
    /// and 10 per level give 70.
    /// </summary>
    public void OnRandomPlusSkillBased_New()
    {
        int baseChance = (int)Chance.Parameters[0];
        EventsData.EventTarget target = (EventsData.EventTarget)Chance.Parameters[1];
        CrewClassDB.WorkingSkillType skill = (CrewClassDB.WorkingSkillType)Chance.Parameters[2];
        int multi = (int)Chance.Parameters[3];

        int skillLevel = 0;
        switch (target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
                int actorIndex = Manager.GetIndexFromEffectTarget(target);
                if (in_Members.Contains(actorIndex))
                    skillLevel = Singleton<DBUtils>.Instance.GetWorkingSkillLevel(actorIndex, skill);
                currentMember = actorIndex;
                break;
            case EventsData.EventTarget.Option_Actor:
            case EventsData.EventTarget.AllCharacters:
                skillLevel = Singleton<DBUtils>.Instance.GetMaxWorkingSkillLevel(in_Members, skill, ref currentMember);
                break;
            case EventsData.EventTarget.AllCrew:
                in_Members.Remove(-1);
                skillLevel = Singleton<DBUtils>.Instance.GetMaxWorkingSkillLevel(in_Members, skill, ref currentMember);
                break;
            case EventsData.EventTarget.Captain:
                in_Members.RemoveAll(i => i != -1); // Remove all except captain
                skillLevel = Singleton<DBUtils>.Instance.GetMaxWorkingSkillLevel(in_Members, skill, ref currentMember);
                currentMember = -1;
                break;
            case EventsData.EventTarget.HighestValue:
                skillLevel = Singleton<DBUtils>.Instance.GetMaxWorkingSkillLevel(in_Members, skill, ref currentMember);
                break;
            case EventsData.EventTarget.RandomCharacter:
                int randomCharacter = in_Members.GetRandomListElement();
                skillLevel = Singleton<DBUtils>.Instance.GetWorkingSkillLevel(randomCharacter, skill);
                currentMember = randomCharacter;
                break;
            case EventsData.EventTarget.RandomCrew:
                in_Members.Remove(-1);
                int randomCrew = in_Members.GetRandomListElement();
                skillLevel = Singleton<DBUtils>.Instance.GetWorkingSkillLevel(randomCrew, skill);
                currentMember = randomCrew;
                break;


        }

        Chances.Add(baseChance + skillLevel * multi);
    }

    /// <summary>
    /// Test variant: base chance plus one level's worth of Parameters[2].
    /// </summary>
    public void OnRandomPlusLevelBasedTest()
    {
        Chances.Add((int)Chance.Parameters[0] + (int)Chance.Parameters[2]);
        currentMember = Singleton<LevelManager>.Instance.gameDB.HiredCrew[0];
        if (!Silent)
        {
            Test.AddStringItem((int)Chance.Parameters[0] + "% + " + ((int)Chance.Parameters[2]).ToString() + "% per level for the first outcome");
            Test.AddStringItem("100% - " + ((int)Chance.Parameters[0]).ToString() + "% - " + ((int)Chance.Parameters[2]).ToString() + "% per level for the second outcome");
        }
    }

    /// <summary>
    /// Parameters hold base chance, target and percentage per level, with the same target rules as
    /// OnLevelBased_New.
    /// </summary>
    public void OnRandomPlusLevelBased_New()
    {
        int baseChance = (int)Chance.Parameters[0];
        EventsData.EventTarget target = (EventsData.EventTarget)Chance.Parameters[1];
        int multi = (int)Chance.Parameters[2];

        int level = 0;
        switch (target)
        {
            case EventsData.EventTarget.Actor1:
            case EventsData.EventTarget.Actor2:
                int actorIndex = Manager.GetIndexFromEffectTarget(target);
                in_Members.RemoveAll(i => i != actorIndex); // Remove all except target action
                level = Singleton<DBUtils>.Instance.GetMaxLevel(in_Members, ref currentMember);
                break;
            case EventsData.EventTarget.Option_Actor:
            case EventsData.EventTarget.AllCharacters:
                level = Singleton<DBUtils>.Instance.GetMaxLevel(in_Members, ref currentMember);
                break;
            case EventsData.EventTarget.AllCrew:
                in_Members.Remove(-1);
                level = Singleton<DBUtils>.Instance.GetMaxLevel(in_Members, ref currentMember);
                break;
            case EventsData.EventTarget.Captain:
                in_Members.RemoveAll(i => i != -1); // Remove all except captain
                level = Singleton<DBUtils>.Instance.GetMaxLevel(in_Members, ref currentMember);
                break;
            case EventsData.EventTarget.HighestValue:
                level = Singleton<DBUtils>.Instance.GetMaxLevel(in_Members, ref currentMember);
                break;
            case EventsData.EventTarget.RandomCharacter:
                int randomCharacter = in_Members.GetRandomListElement();
                level = Singleton<DBUtils>.Instance.GetLevel(randomCharacter);
                currentMember = randomCharacter;
                break;
            case EventsData.EventTarget.RandomCrew:
                in_Members.Remove(-1);
                int randomCrew = in_Members.GetRandomListElement();
                level = Singleton<DBUtils>.Instance.GetLevel(randomCrew);
                currentMember = randomCrew;
                break;
        }

        Chances.Add(baseChance + level * multi);
    }

    /// <summary>
    /// Test variant: base chance plus one upgrade level's worth of Parameters[2].
    /// </summary>
    public void OnRandomPlusUpgradeBasedTest()
    {
        Chances.Add((int)Chance.Parameters[0] + (int)Chance.Parameters[2]);
        if (!Silent)
        {
            Test.AddStringItem((int)Chance.Parameters[0] + "% + " + ((int)Chance.Parameters[2]).ToString() + "% per " + ((ShipsDB.ShipUpgradeType)(int)(Chance.Parameters[1])) + " level for the first outcome");
            Test.AddStringItem("100% - " + ((int)Chance.Parameters[0]).ToString() + "% - " + ((int)Chance.Parameters[2]).ToString() + "% per " + ((ShipsDB.ShipUpgradeType)(int)(Chance.Parameters[1])) + " level for the second outcome");
        }
    }

    /// <summary>
    /// Uses the ship's level for the upgrade type, indexed by enum value; base 40, level 2 and 10
    /// per level give 60. No member is chosen, so GetChances falls back to a random available
    /// actor.
    /// </summary>
    public void OnRandomPlusUpgradeBased()
    {
        int baseChance = (int)Chance.Parameters[0];
        ShipsDB.ShipUpgradeType upgradeType = (ShipsDB.ShipUpgradeType)(int)Chance.Parameters[1];
        int multi = (int)Chance.Parameters[2];

        int upgradeLevel = gameDB.Ship.UpgradeLevels[(int)upgradeType];
        Chances.Add(baseChance + upgradeLevel * multi);
    }
}
