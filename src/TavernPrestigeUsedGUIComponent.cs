/*
 * Shows prestige used against its maximum in two ways: as text built from TavernGUISingleton's
 * PrestigeUsedString, and as a bar whose slice factor is the ratio of the two values.
 */
using UnityEngine;

public class TavernPrestigeUsedGUIComponent : GUIComponent
{
    public GameObject UITextPrestige;
    public GameObject UIBarPrestige;

    public int UIIndex;
    public TavernGUIManager.TavernGUIType GUIType;

    public override int GetGuiID()
    {
        return (int)GUIType;
    }

    public override int GetGuiIndex()
    {
        return UIIndex;
    }

    public void Fill(int prestige, int prestigeMax)
    {
        // The format string receives the used prestige as {0} and the maximum as {1}, both already
        // converted to strings.
        UITextPrestige.GetComponent<TextMesh>().text =
            string.Format(TavernGUISingleton.Instance.PrestigeUsedString, prestige.ToString(), prestigeMax.ToString());

        // The division is done in float, so 3 of 12 gives a SliceFactor of 0.25; a prestigeMax of
        // 0 gives infinity or NaN instead of an exception.
        float prestigePercent = (float)prestige / prestigeMax;
        HorizScaleSliceController prestigeSlicer = UIBarPrestige.GetComponent<HorizScaleSliceController>();

        prestigeSlicer.SliceFactor = prestigePercent;
        prestigeSlicer.UpdateMaterial();
    }
}
