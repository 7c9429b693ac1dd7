/*
 * Holds serialized crew-GUI assets reached through the CrewGUISingleton singleton: active and
 * inactive icons per nation, compartment tooltip IDs with a cached hash, and shared sprites and
 * colours for active and inactive states.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class NationalityGUIElements
{
    public NationDB.NationType Nation;
    public Sprite IconActive;
    public Sprite IconInactive;
}

[Serializable]
public class CompartmentTooltipGUIElements
{
	public ShipsDB.ShipCompartmentType Compartment;
	public string TooltipID;
	private int tooltipIDHash;
	
	public int Tooltip
	{
		get
		{
			// Zero marks the hash as not yet computed, so a TooltipID whose hash is itself zero is
			// hashed again on every read; a null TooltipID throws here.
			if (tooltipIDHash == 0)
				tooltipIDHash = TooltipID.GetHashCode();
			return tooltipIDHash;
		}
	}
}

public class CrewGUISingleton : Singleton<CrewGUISingleton>
{
    public List<NationalityGUIElements> NationIcons;
    public List<ClassGUIElements> ClassIcons;

	public Sprite ValueBonusUp;
	public Sprite ValueBonusDown;
	public Sprite ValueBonusEven;
    public Sprite DiceActive;
	public Sprite DiceInactive;
	public Sprite CrewBoxActive;
	public Sprite CrewBoxInactive;
	public Sprite CrewBoxSlotAvailable;
	public Sprite CrewBoxSlotUnavailable;
	public Sprite ObjectSkillSlotActive;
	public Sprite ObjectSkillSlotInactive;
	
	public Color PromoteTextColorActive;
	public Color PromoteTextColorInactive;
	
	public Sprite TooltipBonusBackActive;
	public Sprite TooltipBonusBackInactive;

	public List<CompartmentTooltipGUIElements> CompartmentElements;

	/// <summary>
	/// The protected constructor keeps code outside this class and its subclasses from creating
	/// instances with new.
	/// </summary>
	protected CrewGUISingleton()
	{
	}
}
