/*
 * Holds sprites, colours and text patterns for the post-combat screen, set in the inspector and
 * reached through the singleton; the protected constructor stops other classes from creating one
 * with new.
 */
using UnityEngine;

public class PostCombatGUISingleton : Singleton<PostCombatGUISingleton>
{
    public Sprite CloseBackgroundUnselected;
    public Sprite CloseBackgroundSelected;

    public Color CloseTextUnselected;
    public Color CloseTextSelected;

    public Sprite MoveResourceUnselected;
    public Sprite MoveResourceSelected;
    public Sprite MoveResourceDisabled;

    public string ResourceDaysLeftPattern;
    public string ResourceOneDayLeft;
    public string ResourceInfiniteDaysLeft;
    public string ResourceValuePattern;

    public string TakeText;
    public string LeaveText;
    public string LeftText;
    public string TakenText;

    protected PostCombatGUISingleton()
    {
    }
}
