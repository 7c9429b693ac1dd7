/*
 * Plays sounds by type: PlaySound finds the first SoundItem whose Sound matches and plays its
 * Clip.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class SoundManager : MonoBehaviour
{
    public enum SoundType
    {
        Click1,
        Click2,
        Click3,
        Hover1,
        Hover2,
        Hover3,
        Drop1,
        Drop2,
        Drop3,
        NoSound,
        Effect1,
        Effect2,
        Effect3,
        Effect4,
        Effect5,
    };

    public List<SoundItem> SoundItems;

    public void PlaySound(SoundType sound)
    {
        // FirstOrDefault gives null when nothing matches, so a type with no entry plays nothing;
        // with duplicate entries only the first plays.
        SoundItem item = SoundItems.FirstOrDefault(s => s.Sound == sound);
        if (item != null)
        {
            item.Clip.Play();
        }
    }
}
