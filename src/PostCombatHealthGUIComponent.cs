/*
 * Drives one post-combat health bar: it reports its GUI type and slot index to the GUI base class,
 * and shows the bar sized by health ratios or hides it.
 */
using UnityEngine;

public class PostCombatHealthGUIComponent : GUIComponent
{
    public GameObject UIHealthBarObject;
    public int UIIndex;

    public PostCombatGUIManager.PostCombatGUIType GUIType;

    public override int GetGuiID()
    {
        return (int)GUIType;
    }

    public override int GetGuiIndex()
    {
        return UIIndex;
    }

    /// <summary>
    /// Reactivates the bar first, so a bar hidden by Deactivate shows again; UpdateMaterial runs
    /// only after both factors are set.
    /// </summary>
    public void SetHealth(float HpRatio, float HpMaxRatio)
    {
        UIHealthBarObject.SetActive(true);
        var psc = UIHealthBarObject.GetComponent<HorizScaleSliceController>();
        psc.SliceFactor = HpRatio;
        psc.ScaleFactor = HpMaxRatio;
        psc.UpdateMaterial();
    }

    public void Deactivate()
    {
        UIHealthBarObject.SetActive(false);
    }
}
