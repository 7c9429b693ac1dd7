/*
 * Holds inspector-set colours, row texts and icons for the harbor popup in one shared instance,
 * read through Instance by the manager and option rows. The protected constructor leaves creation
 * to the Singleton base.
 */
using UnityEngine;

public class NonCityHarborGUISingleton : Singleton<NonCityHarborGUISingleton>
{
	public Color EnabledOptionTextColor;
	public Color DisabledOptionTextColor;
	public string GetOilDescription;
	public string HuntFoodDescription;
	public string FindWaterDescription;
	public string ChopWoodDescription;
	public string ResourceObtainedDescription;
	public Sprite EnabledGetOilIcon;
	public Sprite DisabledGetOilIcon;
	public Sprite EnabledHuntFoodIcon;
	public Sprite DisabledHuntFoodIcon;
	public Sprite EnabledFindWaterIcon;
	public Sprite DisabledFindWaterIcon;
	public Sprite EnabledChopWoodIcon;
	public Sprite DisabledChopWoodIcon;
	public Sprite WaitingIcon;
	public Sprite OilIcon;
	public Sprite FoodIcon;
	public Sprite WaterIcon;
	public Sprite WoodIcon;

	protected NonCityHarborGUISingleton()
	{
	}
}
