/*
 * Renders a ship compartment tooltip by copying each field of a TooltipShipCompartmentComponent
 * onto the matching sprite renderer, text mesh or health bar slice controller.
 * ShowCompartmentTooltip activates the object, moves it to the given world position, then fills
 * every part. Every referenced renderer must be assigned, since each one is written
 * unconditionally.
 */
using UnityEngine;

public class TooltipShipCompartmentObject : TooltipObject
{
	public SpriteRenderer CompartmentIcon;
	public TextMesh CompartmentName;
	public TextMesh UpgradeLevel;
	public TextMesh TotalEffect;

	public SpriteRenderer BaseSlotBonusBack;
	public TextMesh BaseSlotBonusEffect;

	public SpriteRenderer MemberClassIcon;
	public SpriteRenderer MemberLevelBack;
	public TextMesh MemberLevel;
	public TextMesh MemberName;
	public HorizScaleSliceController MemberHealthRatio;

	public SpriteRenderer AssignedCrewBonusBack;
	public TextMesh AssignedCrewBonusEffect;
	
	public SpriteRenderer OtherCrewBonusBack;
	public TextMesh OtherCrewBonusEffect;

	public SpriteRenderer UpgradeInfoBackground;
	public TextMesh UpgradeInfo;

	public override TooltipObjectType GetTooltipType()
	{
		return TooltipObjectType.Compartment;
	}

	public void ShowCompartmentTooltip(TooltipShipCompartmentComponent tooltipComponent, Vector2 position)
	{
		// Activation and placement come before content, so the object is visible at its new
		// position once the fields are filled.
		gameObject.SetActive(true);
		transform.position = position;
		
		CompartmentIcon.sprite = tooltipComponent.CompartmentIcon;
		CompartmentName.text = tooltipComponent.CompartmentName;
		// The component stores the level as an int; it is turned into text here, while the other
		// text fields are copied as strings.
		UpgradeLevel.text = tooltipComponent.UpgradeLevel.ToString();
		TotalEffect.text = tooltipComponent.TotalEffect;
		
		BaseSlotBonusBack.sprite = tooltipComponent.BaseSlotBonusBack;
		BaseSlotBonusEffect.text = tooltipComponent.BaseSlotBonusEffect;
		
		MemberClassIcon.sprite = tooltipComponent.MemberClassIcon;
		MemberLevelBack.sprite = tooltipComponent.MemberLevelBack;
		MemberLevel.text = tooltipComponent.MemberLevel;
		MemberName.text = tooltipComponent.MemberName;
		// The ratio becomes the slice controller's SliceFactor, and UpdateMaterial is called after
		// it so the bar is refreshed with the new value.
		MemberHealthRatio.SliceFactor = tooltipComponent.MemberHealthRatio;
		MemberHealthRatio.UpdateMaterial();
		
		AssignedCrewBonusBack.sprite = tooltipComponent.AssignedCrewBonusBack;
		AssignedCrewBonusEffect.text = tooltipComponent.AssignedCrewBonusEffect;
		
		OtherCrewBonusBack.sprite = tooltipComponent.OtherCrewBonusBack;
		OtherCrewBonusEffect.text = tooltipComponent.OtherCrewBonusEffect;
		
		UpgradeInfoBackground.sprite = tooltipComponent.UpgradeInfoBackground;
		UpgradeInfo.text = tooltipComponent.UpgradeInfo;
	}
}
