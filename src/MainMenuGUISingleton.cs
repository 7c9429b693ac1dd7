/*
 * Colors, sprites and texts that MainMenuGUIManager reads through
 * Singleton<MainMenuGUISingleton>.Instance to paint the menu background, item text, credits back
 * button and bug report button.
 */
using UnityEngine;

public class MainMenuGUISingleton : Singleton<MainMenuGUISingleton>
{
    public Color BackgroundColorActive;
    public Color BackgroundColorInactive;
    public Color ItemTextColorActive;
    public Color ItemTextColorInactive;
    public Color ItemTextColorDisabled;
    public Sprite BackActive;
    public Sprite BackInactive;
    public Color BackColorActive;
    public Color BackColorInactive;
    public Sprite BugReportActive;
    public Sprite BugReportInactive;

    /// <summary>
    /// Used as text-and-color pairs: the reporting pair while a bug report is being sent, the
    /// default pair otherwise.
    /// </summary>
    public string BugReportDefaultText;
    public string BugReportReportingText;
    public Color BugReportDefaultTextColor;
    public Color BugReportReportingTextColor;

    protected MainMenuGUISingleton()
    {
    }
}
