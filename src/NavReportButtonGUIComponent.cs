/// <summary>
/// Navigation report button that identifies itself by GUIType and UIIndex. Hover and main-action
/// clicks go to its Manager, cast to NavReportGUIManager; other clicks return false.
/// </summary>
public class NavReportButtonGUIComponent : GUIComponent 
{
	public int UIIndex;
    public NavReportGUIManager.NavReportGUIType GUIType;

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
       NavReportGUIManager guiManager = (NavReportGUIManager)Manager;
       return guiManager.OnHover(this);
    }

    public override bool OnClick(bool mainAction)
    {
        if (mainAction)
        {
            NavReportGUIManager guiManager = (NavReportGUIManager)Manager;
            return guiManager.OnClick(this);
        }
        return false;
    }
}
