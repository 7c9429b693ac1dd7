/*
 * Holds the content for a ship compartment tooltip: icons, backgrounds, texts, an upgrade level
 * and a crew member health ratio. It reports type Compartment and always allows showing.
 * TooltipShipCompartmentObject.ShowCompartmentTooltip copies these fields onto its renderers one
 * for one.
 */
using UnityEngine;

public class TooltipShipCompartmentComponent : TooltipComponent
{
	public Sprite CompartmentIcon;
	public string CompartmentName;
	public int UpgradeLevel;
	public string TotalEffect;

	public Sprite BaseSlotBonusBack;
	public string BaseSlotBonusEffect;

	public Sprite MemberClassIcon;
	public Sprite MemberLevelBack;
	public string MemberLevel;
	public string MemberName;
	public float MemberHealthRatio;
	
	public Sprite AssignedCrewBonusBack;
	public string AssignedCrewBonusEffect;

	public Sprite OtherCrewBonusBack;
	public string OtherCrewBonusEffect;

	public Sprite UpgradeInfoBackground;
	public string UpgradeInfo;

	public override TooltipType GetTooltipType()
	{
		return TooltipType.Compartment;
	}

	public override bool CanShowTooltip ()
	{
		return true;
	}
}
