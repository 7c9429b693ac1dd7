/*
 * Maps quests to cutscene movies and plays the queued one in place of the game view.
 * SetNextCutscene queues a movie; Update starts it once the simulation event manager allows, then
 * watches for its end or an options-menu skip. Starting mutes the other audio, pauses the
 * simulation, fires PlayCutscene and hides the cursor; finishing unmutes, hides the movie object,
 * fires StopCutscene and restores the normal cursor. The cursor is found in OnLevelLoaded, which
 * has to have run before a video starts or ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class QuestCutscene
{
    public QuestsSpecsDB.QuestType QuestType;
    public int QuestNumber;
    public MovieTexture Movie;
}

public class CutsceneManager : MonoBehaviour
{
    public List<AudioSource> OtherAudioSources;
    public GameObject MovieObject;
    public Renderer MovieRenderer;
    public AudioSource MovieAudioSource;
    public List<QuestCutscene> Cutscenes;
    public SimulationEventManager SimEventManager;
    public NavigationCombatManager NavCombatManager;
    public PostQuestGUIManager PostQuestManager;
    
    [NonSerialized]
    public int nextCutsceneNumber;
    
    /// <summary>
    /// Queued movie: not null while a video is pending or playing, and cleared only when playback
    /// finishes.
    /// </summary>
    MovieTexture NextCutscene;

    /// <summary>
    /// True from StartVideo until OnVideoFinished; it tells a playing movie apart from a queued
    /// one.
    /// </summary>
    bool started;
    
    CustomMouseCursor mouseCursor;

    void OnLevelLoaded()
    {
        mouseCursor = FindObjectOfType<CustomMouseCursor>();
    }

    public bool HasCutscene(QuestsSpecsDB.QuestType quest, int number)
    {
        // Only the first entry matching both quest type and number counts.
        return Cutscenes.FirstOrDefault(c => c.QuestType == quest && c.QuestNumber == number) != null;
    }

    public bool SetNextCutscene(QuestsSpecsDB.QuestType quest, int number)
    {
        var cutscene = Cutscenes.FirstOrDefault(c => c.QuestType == quest && c.QuestNumber == number);
        if (cutscene == null)
            return false;

        nextCutsceneNumber = cutscene.QuestNumber;
        NextCutscene = cutscene.Movie;
        // Clearing started makes Update treat the new movie as pending, so it goes through
        // StartVideo again instead of being checked for completion.
        started = false;        
        return true;
    }

    public void StartVideo()
    {
        if (NextCutscene == null)
            return;
        
        OtherAudioSources.ForEach(s => s.mute = true);
        MovieObject.SetActive(true);
        MovieRenderer.material.SetTexture("_Video", NextCutscene);
        // Stop rewinds the movie, so Play starts it from the beginning; the audio source is
        // restarted the same way.
        NextCutscene.Stop();
        NextCutscene.Play();
        MovieAudioSource.clip = NextCutscene.audioClip;
        MovieAudioSource.Stop();
        MovieAudioSource.Play();
        started = true;
        SimEventManager.SetPause(true);
        SimEventManager.Fire(SimulationEventManager.Type.PlayCutscene);
        mouseCursor.SetCursor(CustomMouseCursor.CursorType.Hidden);
    }

    public bool IsVideoPlaying()
    {
        // A started movie that is no longer playing counts as finished, whether it ran to its end
        // or was stopped by the skip hotkey.
        return started && NextCutscene != null && NextCutscene.isPlaying;
    }
    
    public bool IsVideoSetToPlay()
    {
        return NextCutscene != null;
    }

    void OnVideoFinished()
    {
        OtherAudioSources.ForEach(s => s.mute = false);
        MovieObject.SetActive(false);
        NextCutscene = null;
        started = false;
        SimEventManager.Fire(SimulationEventManager.Type.StopCutscene);
        mouseCursor.SetCursor(CustomMouseCursor.CursorType.Normal);
    }

    void Update()
    {
        if (started)
        {
            if (Singleton<HotkeyManager>.Instance.IsCommandActivated(OptionsDB.HotkeyEvent.OptionsMenu))
            {
                // Stopping the movie is the skip: the check below then sees it not playing and
                // finishes it in the same frame.
                NextCutscene.Stop();
                Singleton<HotkeyManager>.Instance.ConsumeActiveCommand(OptionsDB.HotkeyEvent.OptionsMenu);
            }
            if (started && !IsVideoPlaying())
                OnVideoFinished();
        }
        else if (NextCutscene != null && SimEventManager.CanStartCutscene())
        {
            // A pending movie waits here until CanStartCutscene returns true.
            StartVideo();
        }
    }
}
