/*
 * An options-menu bar that gives its manager its GUI type as ID and its index, and shows a value
 * by setting the slice factor of a HorizScaleSliceController.
 */
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

public class MainMenuOptionsBarGUIComponent : GUIComponent
{
    public GameObject UIHealthBarObject;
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

    public void SetBarRatio(float ratio)
    {
        // The controller is looked up on every call, so the bar object must carry one.
        HorizScaleSliceController controller = UIHealthBarObject.GetComponent<HorizScaleSliceController>();
        controller.SliceFactor = ratio;
        controller.UpdateMaterial();
    }
}
