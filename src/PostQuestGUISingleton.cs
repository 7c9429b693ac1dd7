/*
 * Close button sprites and text colours for the hovered and normal states of the post-quest
 * screen, set in the inspector and reached through the singleton.
 */
using UnityEngine;

public class PostQuestGUISingleton : Singleton<PostQuestGUISingleton> 
{
    public Sprite CloseActive;
    public Sprite CloseInactive;

    public Color CloseColorActive;
    public Color CloseColorInactive;

    protected PostQuestGUISingleton()
    {
    }
}
