/*
 * Holds one shared set of inspector-assigned sprites and label strings for the captain UI, reached
 * through the Singleton base: portraits per game mode, selected/unselected and active/inactive
 * widget variants, dice side states, and HP, XP and dice-point text.
 */
using UnityEngine;

public class CaptainGUISingleton : Singleton<CaptainGUISingleton> {
	public Sprite[] NavigationPortraits = null;
	public Sprite[] HarborPortraits = null;
	public Sprite[] CombatPortraits = null;
	public Sprite SkillBoxSelected = null;
	public Sprite SkillBoxUnselected = null;
	public Sprite SkillNotificationIcon = null;
	public Sprite HourglassActiveSelected = null;
	public Sprite HourglassActiveUnselected = null;
	public Sprite HourglassInactiveSelected = null;
	public Sprite HourglassInactiveUnselected = null;
	public Sprite CloseActive = null;
	public Sprite CloseInactive = null;
	public Sprite WidgetBackgroundActive = null;
	public Sprite WidgetBackgroundInactive = null;
	public Sprite DiceSideUpgradable = null;
	public Sprite DiceSideAssigned = null;
	public string DicePointsLeft = null;
	public string HPText = null;
	public string XPText = null;
	public Sprite LevelUpSelected = null;
	public Sprite LevelUpUnselected = null;

	/// <summary>
	/// Protected, so code outside the class hierarchy cannot create instances with new.
	/// </summary>
	protected CaptainGUISingleton() {
	}
}
