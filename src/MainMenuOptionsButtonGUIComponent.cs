/// <summary>
/// An options-menu button that gives its GUI type as ID and its UIIndex as index, and hands hovers
/// and main-action clicks to its manager, cast to MainMenuOptionsGUIManager; any other click
/// returns false.
/// </summary>
public class MainMenuOptionsButtonGUIComponent : GUIComponent
{
    public int UIIndex;
    public MainMenuOptionsGUIManager.MainMenuOptionsGUIType GUIType;

    public override int GetGuiID()
    {
        return (int)GUIType;
    }

    public override int GetGuiIndex()
    {
        return UIIndex;
    }

    public override bool OnHover()
    {
        MainMenuOptionsGUIManager manager = (MainMenuOptionsGUIManager)Manager;
        return manager.OnHover(this);
    }

    public override bool OnClick(bool mainAction)
    {
        if(mainAction)
        {
            MainMenuOptionsGUIManager manager = (MainMenuOptionsGUIManager)Manager;
            return manager.OnClick(this);
        }

        return false;
    }
}
