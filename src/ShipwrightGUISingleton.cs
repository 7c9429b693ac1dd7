/*
 * Holds the sprites, texts, colours and per-ship GUI entries that ShipwrightGUIManager draws with,
 * read through its Instance. Several text fields are format strings that the manager fills with
 * string.Format.
 */
using UnityEngine;
using System;

public class ShipwrightGUISingleton : GUIResourceLoader<ShipwrightGUISingleton>{
	#region Public fields

	public Sprite AvailableShipBackgroundActive;
	public Sprite AvailableShipBackgroundInactive;
	public Sprite BuyButtonActive;
	public Sprite BuyButtonInactive;
	public Sprite BuyButtonDisabled;
	public String BuyButtonTitle;
	public Sprite CancelButton;
	public Sprite ChangeDownArrow;
	public Sprite ChangeSameArrow;
	public Sprite ChangeUpArrow;
	public Sprite CloseButtonActive;
	public Sprite CloseButtonInactive;
	public Sprite CloseButtonDisabled;
	public Sprite ConfirmButton;
    public Sprite DeliveryPopup;
    public String CrewPopup;
	public Sprite RepairButtonActive;
	public Sprite RepairButtonInactive;
	public Sprite RepairButtonDisabled;
	public String RepairButtonTitle;
	public Sprite RequirementLevelBack;
	public Sprite RequirementMetStatusIcon;
	public Sprite RequirementUnmetStatusIcon;
	public String RequirementsTitle;
    public Sprite ResearchButtonActive;
    public Sprite ResearchButtonInactive;
    public Sprite ResearchButtonDisabled;
    public Sprite ResourceBorderActive;
    public Sprite ResourceBorderInactive;
	public Sprite ScrollButtonActive;
	public Sprite ScrollButtonInactive;
	public Sprite ScrollButtonDisabled;
    /// <summary>
    /// Indexed by the ship quality's int value, so it needs one sprite per quality in enum order.
    /// </summary>
    public Sprite[] ShipQualityIcons;
	public Sprite SupportedUpgradeIcon;
	public Sprite TabButtonActive;
	public Sprite TabButtonInactive;
	public Sprite UnsupportedUpgradeIcon;
    public String SupportedUpgradeText;
    public String UnsupportedUpgradeText;
    public Color  SupportedUpgradeTextColor;
    public Color  UnsupportedUpgradeTextColor;
    public String UpgradebleUpgradeText;
    public String NotUpgradebleUpgradeText;
    public Sprite UpgradePopup;
    public Sprite NameEditPopup;
    /// <summary>
    /// Filled with the upgrade's name suffix as {0} and the build days of its next level as {1}.
    /// </summary>
    public String ConfirmResearchTechnologyPopupText;
    public Sprite DontShowAgainTickedActive;
    public Sprite DontShowAgainTickedInactive;
    public Sprite DontShowAgainUntickedActive;
    public Sprite DontShowAgainUntickedInactive;

    public GameObject ScrollBar;
    public Color ActiveButtonColor;
	public Color InactiveButtonColor;
    public Color DisabledButtonColor;

    /// <summary>
    /// Filled with the number of crew members above the new ship's maximum as {0}.
    /// </summary>
    public String NewShipDoesntSupportCrewPopupText;
    public String ShortDateString;
    /// <summary>
    /// Filled with the next level's build days as {0} and its price as {1}.
    /// </summary>
    public String UpgradeCostDurationText;
    public String NotResearchableText;
    public String ResearchingText;
    public String ResearchText;

	public ShipGUIElements[] ShipElements; 
    
	
	#endregion

    #region Lookup methods

    public ShipGUIElements GetGUIElements(ShipsDB.ShipType shipType) {
        // Returns the first entry whose ShipType matches; Array.Find gives the element type's
        // default value when none does.
        return Array.Find<ShipGUIElements>(ShipElements, 
                delegate(ShipGUIElements i) {
                    return (i.ShipType == shipType);
                });
    }

    #endregion
}
