/*
 * Tooltip data for a crew member: identity sprites and strings, per-compartment sprites and
 * levels, and bonus backgrounds with descriptions.
 */
using UnityEngine;

public class TooltipCrewComponent : TooltipComponent
{
    public Sprite Class;
    public Sprite Nationality;
    public string Name;
    public string Level;
    public string HP;
    public string Morale;
    
    public Sprite[] Compartments;
    public Sprite[] CompartmentMen;
    public string[] CompartmentMenLevels;
    
    public Sprite[] BonusBacks;
    public string[] BonusDescriptions;
    
    public override TooltipType GetTooltipType()
    {
        return TooltipType.Crew;
    }
    
    public override bool CanShowTooltip()
    {
        // The tooltip shows only when Name is not the empty string; a null Name still passes.
        return Name != string.Empty;
    }
    
    public int GetBonusCount()
    {
        // The count comes from BonusDescriptions alone, and the length of BonusBacks is not
        // checked against it.
        return BonusDescriptions.Length;
    }
}
