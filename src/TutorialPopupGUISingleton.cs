/*
 * Shared sprites and text colors for the popup buttons' highlight, idle and disabled looks, read
 * by TutorialPopupGUIManager, plus a matching set of Help sprites.
 */
using UnityEngine;

public class TutorialPopupGUISingleton : Singleton<TutorialPopupGUISingleton> 
{
    public Sprite ButtonHighlight;
    public Sprite ButtonIdle;
    public Sprite ButtonDisabled;
    public Color ButtonTextHighlight;
    public Color ButtonTextIdle;
    public Color ButtonTextDisabled;

    public Sprite HelpHighlight;
    public Sprite HelpIdle;
    public Sprite HelpDisabled;

    protected TutorialPopupGUISingleton()
    {
    }
}
