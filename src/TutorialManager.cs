/*
 * Drives the tutorial as a sequence of TutorialItem steps, polled every frame while the component
 * is enabled. StartTutorialSession saves the current game to the new-game slot, loads the tutorial
 * save and names the captain. Update then advances items in array order, starting the first Ready
 * item only when none is Running or WaitingNext. When every item is Finished, EndTutorial records
 * the captain's traits, plays a video and disables itself. OnCutsceneFinished reloads the saved
 * new game, and OnLevelLoaded reapplies the recorded traits once the tutorial flag is off.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public enum TutorialState
    {
        Ready, Running, WaitingNext, Finished
    }

    public TutorialItem[] Items;
    public SimpleVideoPlayer VideoPlayer;

    [NonSerialized]
    public TutorialGUIManager GuiManager;
    [NonSerialized]
    public List<NewCombatActor> predeployed;
    [NonSerialized]
    public List<CrewTraitSpecsDB.CrewTraitType> traitsToAdd;

    /// <summary>
    /// Enabled state follows the game database's Tutorial flag, so Update only polls while a
    /// tutorial game is loaded. Traits captured by EndTutorial are written back with ID -1 and then
    /// cleared, so they are applied once.
    /// </summary>
    private void OnLevelLoaded()
    {
        enabled = Singleton<LevelManager>.Instance.gameDB.Tutorial;
        GuiManager = FindObjectOfType<TutorialGUIManager>();

        if (!enabled && traitsToAdd != null)
        {
            foreach (var traitType in traitsToAdd)
            {
                Singleton<DBUtils>.Instance.SetTrait(-1, traitType, true);
            }
            traitsToAdd.Clear();
        }
    }

    public void Init()
    {
        foreach (var item in Items)
        {
            item.Init();
        }
    }

    public void StartTutorialSession(string captainName)
    {
        Init();
        StartCoroutine(SaveAndLoadTutorial(captainName));
    }

    /// <summary>
    /// Crew member 0 is renamed and TutorialFix runs only after four end-of-frame yields that
    /// follow the tutorial load.
    /// </summary>
    private IEnumerator SaveAndLoadTutorial(string captainName)
    {
        Singleton<LevelManager>.Instance.LoadSaveManager.SaveGameToFile(Singleton<LevelManager>.Instance.NewGameSaveFilePath);
        Singleton<LevelManager>.Instance.LoadSaveManager.LoadGameFromFile(Singleton<LevelManager>.Instance.TutorialSaveFilePath);
        
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Singleton<LevelManager>.Instance.gameDB.Crew.Members[0].Name = captainName;
        Singleton<LevelManager>.Instance.gameDB.TutorialFix();

    }

    public bool AreTutorialFinished()
    {
        // An empty Items array counts as finished, so Update would end the tutorial at once.
        return Items.Count(i => i.State != TutorialState.Finished) == 0;
    }

    public TutorialItem GetActiveTutorial()
    {
        return Items.FirstOrDefault(i => i.State == TutorialState.Running || i.State == TutorialState.WaitingNext);
    }

    private TutorialItem GetNextTutorial()
    {
        return Items.FirstOrDefault(i => i.State == TutorialState.Ready);
    }

    public void EndTutorial()
    {
        traitsToAdd = Singleton<DBUtils>.Instance.GetMemberTraits(Singleton<LevelManager>.Instance.gameDB.Crew.Members[0].ID);
        VideoPlayer.StartVideo(this);
        enabled = false;
    }

    private void OnCutsceneFinished()
    {
        Singleton<LevelManager>.Instance.LoadSaveManager.LoadGameFromFile(Singleton<LevelManager>.Instance.NewGameSaveFilePath);
    }

    private void Update()
    {
        if (AreTutorialFinished())
        {
            EndTutorial();
            return;
        }

        var active = GetActiveTutorial();
        var next = GetNextTutorial();

        // An active item blocks the next one, so steps never overlap. A GUI refresh is requested
        // only when the item reports that something was added.
        if (active != null)
        {
            var added = active.CheckCompleteGoal();
            active.CheckTutorialFinish();
            if (added && GuiManager != null)
            {
                GuiManager.SetAllComponentsDirty();
            }
        }
        else if (next != null)
        {
            var added = next.StartTutorial();
            if (added && GuiManager != null)
            {
                GuiManager.SetAllComponentsDirty();
            }
        }
    }
}
