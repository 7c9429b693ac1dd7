/*
 * Holds the sprites, colors and text strings for the tavern screens as public fields set in the
 * Unity inspector. It has no logic of its own. Tavern components read these fields through the
 * Singleton base's Instance; for example, TavernPrestigeUsedGUIComponent.Fill formats
 * PrestigeUsedString. Most visual entries come in sets for the idle, highlighted or selected, and
 * disabled or inactive states.
 */
using UnityEngine;

public class TavernGUISingleton : Singleton<TavernGUISingleton> {
    /// <summary>
    /// Because the constructor is protected, only this class or a derived type can construct it
    /// with new.
    /// </summary>
    protected TavernGUISingleton()
    {
    }

    // Images for confirm/cancel buttons
    public Sprite ActiveConfirmCancelButtonBackground;
    public Sprite InactiveConfirmCancelButtonBackground;
    public Sprite DisabledConfirmCancelButtonBackground;

    // Captain info
    public string CaptainHPString;
    public string CaptainXPString;

    // Crew quads
    public Sprite CrewBoxBackIdle;
    public Sprite CrewBoxBackHighlight;
    public Sprite CrewBoxBackDisabled;

    // Prestige info text
    public string PrestigeUsedString;

    // Generic confirmation popup
    public Sprite FireHireSelected;
    public Sprite FireHireUnselected;
    public Sprite FireHireInactive;
    public Sprite EmptySkillSlot;
    public Color UnselectedTextColor;
    public Color SelectedTextColor;
    public Color InactiveTextColor;
    public string FireButtonText;
    public string HireButtonText;
    public string ReHireButtonText;
    public string LetGoButtonText;

    // Confirm popup prestige bonus
    public string ConfirmPopupTitle;
    public string FirePrestigeBonusText;
    public string RehirePrestigeBonusText;
    public Color ActivePrestigeBonusTextColor;
    public Color InactivePrestigeBonusTextColor;
    public Sprite ActivePrestigeBonusIcon;
    public Sprite InactivePrestigeBonusIcon;

    public BuildingInfo[] BuildingElements;
    public Sprite MenuBackUnselected;
    public Sprite MenuBackSelected;
    public Sprite MenuBackDisabled;
    public Color MenuTextColorUnselected;
    public Color MenuTextColorSelected;
    public Color MenuTextColorDisabled;	
}
