/*
 * Two-choice popup that fills its two TextMesh labels and their tooltips. It records which option
 * is selected by coloring the chosen label with SelectedColor and the other with UnselectedColor,
 * both taken from NavigationPopupOptionsSingleton. Both text objects need a TextMesh and a
 * TooltipComponent for Fill, FillTooltips and Select to work.
 */
using UnityEngine;

public class NavigationPopupOptionsGUIComponent : GUIComponent {

    /// <summary>
    /// NoSelection is the default and colors both labels as unselected.
    /// </summary>
    public enum Selection
    {
        NoSelection,
        Option1,
        Option2
    }

    public GameObject UITextOption1;
    public GameObject UITextOption2;
    /// <summary>
    /// Starts at NoSelection; in this class only Select changes it.
    /// </summary>
    public Selection OptionSelected = Selection.NoSelection;

    public int UIIndex = 0;
    public NavigationGUIManager.NavigationGUIType GUIType;

    public override int GetGuiID() {
        return (int)GUIType;
    }

    public override int GetGuiIndex() {
        return UIIndex;
    }

    /// <summary>
    /// Sets the first label from option1 and the second from option2.
    /// </summary>
    public void Fill(string option1, string option2) {
        TextMesh UITextoption1TextMesh = UITextOption1.GetComponent<TextMesh>();
        UITextoption1TextMesh.text = option1;

        TextMesh UITextoption2TextMesh = UITextOption2.GetComponent<TextMesh>();
        UITextoption2TextMesh.text = option2;
    }

    /// <summary>
    /// Each tooltip is read from a TooltipComponent on the same object as its label's TextMesh.
    /// </summary>
    public void FillTooltips(string tooltip1, string tooltip2) {

        TooltipComponent tooltipComponent1 = UITextOption1.GetComponent<TooltipComponent>();
        tooltipComponent1.TooltipText = tooltip1;

        TooltipComponent tooltipComponent2 = UITextOption2.GetComponent<TooltipComponent>();
        tooltipComponent2.TooltipText = tooltip2;
    }

    /// <summary>
    /// Each case sets both labels' colors, so the previous highlight is always overwritten. A value
    /// outside the three cases records the selection but changes no color.
    /// </summary>
    public void Select(Selection selection) {
        OptionSelected = selection;
        switch (selection) {
            case Selection.NoSelection:
                {
                    TextMesh UITextoption1TextMesh = UITextOption1.GetComponent<TextMesh>();
                    UITextoption1TextMesh.color = Singleton<NavigationPopupOptionsSingleton>.Instance.UnselectedColor;
                    TextMesh UITextoption2TextMesh = UITextOption2.GetComponent<TextMesh>();
                    UITextoption2TextMesh.color = Singleton<NavigationPopupOptionsSingleton>.Instance.UnselectedColor;
                }
                break;
            case Selection.Option1:
                {
                    TextMesh UITextoption1TextMesh = UITextOption1.GetComponent<TextMesh>();
                    UITextoption1TextMesh.color = Singleton<NavigationPopupOptionsSingleton>.Instance.SelectedColor;
                    TextMesh UITextoption2TextMesh = UITextOption2.GetComponent<TextMesh>();
                    UITextoption2TextMesh.color = Singleton<NavigationPopupOptionsSingleton>.Instance.UnselectedColor;
                }
                break;
            case Selection.Option2:
                {
                    TextMesh UITextoption1TextMesh = UITextOption1.GetComponent<TextMesh>();
                    UITextoption1TextMesh.color = Singleton<NavigationPopupOptionsSingleton>.Instance.UnselectedColor;
                    TextMesh UITextoption2TextMesh = UITextOption2.GetComponent<TextMesh>();
                    UITextoption2TextMesh.color = Singleton<NavigationPopupOptionsSingleton>.Instance.SelectedColor;
                }
                break;
        }
    }
}
