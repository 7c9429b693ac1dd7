/*
 * Plays an intro splash animation on the first level load and an optional closing one before the
 * application quits. OnLevelLoaded either fires the intro trigger on the Animator or ends the
 * splash at once; OnSplashScreenEnd marks it played and notifies any MainMenuMusicController. Quit
 * likewise fires the final trigger or quits directly through OnFinalSplashScreenEnd.
 */
using UnityEngine;

public class SplashScreenManager : MonoBehaviour
{
    public string TriggerName;
    public string FinalTriggerName;

    public bool EnableFinalSplashScreen;

    private bool started = false;
    private bool playing = false;

    private int triggerHash;
    private int finalTriggerHash;

    // We use hashed strings (as ints) because comparing ints is faster
    void Awake()
    {
        triggerHash = Animator.StringToHash(TriggerName);
        finalTriggerHash = Animator.StringToHash(FinalTriggerName);
    }

    void OnLevelLoaded()
    {
        // started is set when the splash first ends, so later level loads never replay the intro.
        if (started)
        {
            return;
        }
        // The intro plays only in non-debug builds when the current level type equals the enum's
        // default value.
        if (Singleton<LevelManager>.Instance.CurrentLevelType == default(LevelManager.LevelType) &&
            !Debug.isDebugBuild)
        {
            GetComponent<Animator>().SetTrigger(triggerHash);
            playing = true;
        }
        else
        {
            OnSplashScreenEnd();
        }
    }

    public void OnSplashScreenEnd()
    {
        playing = false;
        started = true;

        MainMenuMusicController music = GameObject.FindObjectOfType<MainMenuMusicController>();
        if (music != null)
        {
            music.OnSplashScreenEnd();
        }
    }

    public bool IsPlaying
    {
        get { return playing; }
    }

    public bool IsPlayed
    {
        get { return started; }
    }

    public void OnFinalSplashScreenEnd()
    {
        Application.Quit();
    }

    public void Quit()
    {
        if (!Debug.isDebugBuild && EnableFinalSplashScreen)
        {
            if (Singleton<LevelManager>.Instance.CurrentLevelType == LevelManager.LevelType.Navigation)
            {
                // In the Navigation level the main camera is moved to (0, 0, -10) before the final
                // animation starts.
                Camera.main.transform.position = new Vector3(0, 0, -10);
            }
            GetComponent<Animator>().SetTrigger(finalTriggerHash);
            playing = true;
        }
        else
        {
            OnFinalSplashScreenEnd();
        }
    }
}
