/*
 * Chooses the captain title for the game-over screen by invoking inspector-wired callbacks in list
 * order and returning the title of the first whose condition holds, or Default when none does. The
 * public condition methods write their result into the shared out_Prereq field, which
 * GetCaptainTitle reads right after each invoke, so a callback that calls no condition method
 * leaves the previous entry's result in place. Conditions compare captain level, prestige, cash,
 * skills and traits with thresholds from the static game-over specs, using the databases cached in
 * OnLevelLoaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class GameOverCaptainNames
{
    public GameOverSpecsDB.GameOverCaptainTitleType Type;
    public UnityEngine.Events.UnityEvent ConditionCallback;
}

public class GameOverCaptainNameHandler : MonoBehaviour
{
    public List<GameOverCaptainNames> CaptainNames;
    public GameOverGUIManager GameOverGui;
    bool out_Prereq;

    GameDB gameDB;
    GameStaticDB gameStaticDB;

    void OnLevelLoaded()
    {
        gameDB = Singleton<LevelManager>.Instance.gameDB;
        gameStaticDB = Singleton<LevelManager>.Instance.gameStaticDB;
    }

    public GameOverSpecsDB.GameOverCaptainTitleType GetCaptainTitle()
    {
        foreach (GameOverCaptainNames i in CaptainNames)
        {
            // List order sets priority: an earlier entry whose condition holds hides every later
            // one.
            i.ConditionCallback.Invoke();
            if (out_Prereq)
                return i.Type;
        }
        return GameOverSpecsDB.GameOverCaptainTitleType.Default;
    }

    //CONDITIONS DECLARATION
    public void Great()
    { out_Prereq = (Singleton<DBUtils>.Instance.GetCaptainLevel() >= gameStaticDB.GameOverSpecs.GreatLevelThreshold) && (Singleton<DBUtils>.Instance.GetPrestige() >= gameStaticDB.GameOverSpecs.GreatPrestigeThreshold); }
    /// <summary>
    /// Where Great needs level and prestige both at or above its thresholds, this needs both at or
    /// below its own.
    /// </summary>
    public void Coward()
    { out_Prereq = (Singleton<DBUtils>.Instance.GetCaptainLevel() <= gameStaticDB.GameOverSpecs.CowardLevelThreshold) && (Singleton<DBUtils>.Instance.GetPrestige() <= gameStaticDB.GameOverSpecs.CowardPrestigeThreshold); }
    public void Banker()
    { out_Prereq = gameDB.Captain.Cash >= gameStaticDB.GameOverSpecs.BankerMoneyThreshold; }

    public void Unready()
    { out_Prereq = Singleton<DBUtils>.Instance.GetCaptainLevel() <= gameStaticDB.GameOverSpecs.UnreadyLevelThreshold; }

    public void Hunter()
    { out_Prereq = gameDB.Captain.Hunting >= gameStaticDB.GameOverSpecs.HunterLevelThreshold; }

    public void Navigator()
    { out_Prereq = gameDB.Captain.Sailing >= gameStaticDB.GameOverSpecs.NavigatorLevelThreshold; }

    public void Professor()
    { out_Prereq = gameDB.Captain.Science >= gameStaticDB.GameOverSpecs.ProfessorLevelThreshold; }

    public void Carpenter()
    { out_Prereq = gameDB.Captain.Crafting >= gameStaticDB.GameOverSpecs.CarpenterLevelThreshold; }

    /// <summary>
    /// The trait conditions from here on all pass -1 to HasTrait and differ only in the trait type
    /// they ask for.
    /// </summary>
    public void Sodomite()
    { out_Prereq = Singleton<DBUtils>.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Sodomite); }

    public void Cannibal()
    { out_Prereq = Singleton<DBUtils>.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Cannibal); }

    public void SeaDog()
    { out_Prereq = Singleton<DBUtils>.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.OldSeaDog); }

    public void Joker()
    { out_Prereq = Singleton<DBUtils>.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Funny); }

    public void Strong()
    { out_Prereq = Singleton<DBUtils>.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Strong); }

    public void Weak()
    { out_Prereq = Singleton<DBUtils>.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Weak); }

    public void Smart()
    { out_Prereq = Singleton<DBUtils>.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Smart); }

    public void Dull()
    { out_Prereq = Singleton<DBUtils>.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Dull); }

    public void Greedy()
    { out_Prereq = Singleton<DBUtils>.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Greedy); }

    public void Generous()
    { out_Prereq = Singleton<DBUtils>.Instance.HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Generous); }

    /// <summary>
    /// Holds only when the game ended with the captain dying of old age, as read from the GUI
    /// manager's GameOverType.
    /// </summary>
    public void Old()
    { out_Prereq = GameOverGui.GameOverType == GameOverSpecsDB.GameOverCondition.CaptainDiesOldAge; }
}
