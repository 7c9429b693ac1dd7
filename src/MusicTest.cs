/*
 * A hotkey toggles a music clip and fades it through audio mixer snapshots. A press while silent
 * starts the clip and moves to Loop1Active. A press while playing moves to Loop2Active and stops
 * the source after the fade. Presses are ignored while any KeyboardInputManager reports typing.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.Audio;
using HeavyDutyInspector;

public class MusicTest : MonoBehaviour
{
    public KeyCode Hotkey;
    public AudioClip Clip;
    public float FadeLength;

    [ComplexHeader("Don't change stuff below", Style.Line, Alignment.Center, ColorEnum.Black, ColorEnum.White)]
    public AudioMixerSnapshot Loop1Active;
    public AudioMixerSnapshot Loop2Active;
    public AudioSource Source;

    void PlayClip()
    {
        Source.clip = Clip;
        Source.Play();
        Loop1Active.TransitionTo(FadeLength);
    }

    IEnumerator StopClip()
    {
        Loop2Active.TransitionTo(FadeLength);
        // Waits the full fade length so the transition finishes before playback is cut.
        yield return new WaitForSeconds(FadeLength);
        Source.Stop();
    }

    void Update()
    {
        if (Input.GetKeyDown(Hotkey))
        {
            KeyboardInputManager[] keyboardManagers = FindObjectsOfType<KeyboardInputManager>();
            if (keyboardManagers.FirstOrDefault(k => k.IsUserTyping()) != null)
            {
                return;
            }

            if (!Source.isPlaying)
            {
                PlayClip();
            }
            else
            {
                StartCoroutine(StopClip());
            }
        }
    }
}
