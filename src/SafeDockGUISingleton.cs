/*
 * A singleton, read through Singleton<MapPopupGUISingleton>.Instance, holding the configured
 * texts, sprites and colours for the map popup, plus satisfied and unsatisfied icon pairs per
 * prerequisite matched by ID. The popup manager takes option labels, the active or inactive option
 * colour, the hunt-whales icons and the amount background from here.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SafeDockPrerequisiteGUIElements {
	/// <summary>
	/// Must equal the UIIndex of the prerequisite icon that uses this pair, since the popup manager
	/// finds the pair by this ID.
	/// </summary>
	public int ID;
	public Sprite SatisfiedIcon;
	public Sprite UnsatisfiedIcon;
}


public class MapPopupGUISingleton : Singleton<MapPopupGUISingleton>
{
	/// <summary>
	/// Protected, so code outside the class hierarchy cannot create instances with new and goes
	/// through the singleton base instead.
	/// </summary>
	protected MapPopupGUISingleton() {}
	
	#region MAPPOPUP
	//Regarding to map popup
	public string DropAnchorText;
	public string HuntWhalesText;
	public string ExploreAreaText;
	public string CreateSafeDockText;
	public string SailAwayText;
	public string SafeDockNameText;
	public string BackText;
	
	//Prerequisite GUI
	public Sprite AmountBackground;
	/// <summary>
	/// Looked up with First by ID, so with duplicate IDs only the first entry is used, and a
	/// missing ID makes the lookup throw.
	/// </summary>
	public List<SafeDockPrerequisiteGUIElements> PrerequisitesGUIElements;
	
	//Hunt whales icon
	public Sprite HuntWhalesPrerequisiteSatisfied;
	public Sprite HuntWhalesPrerequisiteUnsatisfied;
	
	//Popup options colors
	public Color ActiveColor;
	/// <summary>
	/// Chosen per option from IsOptionEnabled: ActiveColor when the option is enabled,
	/// InactiveColor when it is not.
	/// </summary>
	public Color InactiveColor;
	
	//Days left icons
	public Sprite DaysLeftPauseActive;
	public Sprite DaysLeftPauseInactive;
	public Sprite DaysLeftPauseDisabled;
	public Sprite DaysLeftPlayActive;
	public Sprite DaysLeftPlayInactive;
	public Sprite DaysLeftPlayDisabled;

	//Drop anchor and hunt whales texts
	public string DropAnchorShipText;
	public string HuntWhalesShipText;

	//Map Pins
	public Sprite RoutePinActive;
	public Sprite RoutePinInactive;
	public Sprite TargetFlagStandard;
	public Sprite TargetFlagDelay;
	public Sprite TargetFlagAdvance;
	public Sprite TargetFlagLate;
	public Sprite TargetFlagQuarterdeckEmpty;

	public Sprite TargetFlagStandardCity;
	public Sprite TargetFlagDelayCity;
	public Sprite TargetFlagAdvanceCity;
	public Sprite TargetFlagLateCity;
	public Sprite TargetFlagQuarterdeckEmptyCity;

	public Sprite TargetFlagStandardHighlight;
	public Sprite TargetFlagDelayHighlight;
	public Sprite TargetFlagAdvanceHighlight;
	public Sprite TargetFlagLateHighlight;
	public Sprite TargetFlagQuarterdeckEmptyHighlight;

	//Map Popup texts
	public string DaysLeftPattern;
	public string DaysLatePattern;
	public string MaxDaysLeftAmount;
	public string MaxDaysLateAmount;
	public string MaxDaysAdvanceAmount;
	public string QuarterdeckEmpty;

	//Map Popup Quarterdeck Button
	public Sprite OpenQuarterdeckActive;
	public Sprite OpenQuarterdeckInactive;

	//Text colors
	public Color DaysLeftColorStandard;
	public Color DaysLeftColorAlert;

	#endregion

}
