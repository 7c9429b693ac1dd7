/*
 * Fills a crew tooltip prefab from a TooltipCrewComponent. It activates the object, moves it to
 * the given position, and copies the class and nationality sprites and the four text fields. It
 * then walks five slot arrays: compartments, crew men, their levels, bonus backgrounds and bonus
 * descriptions. The prefab's own array lengths set how many slots are written. Source entries
 * beyond that count are ignored, and leftover slots are blanked.
 */
using System;
using UnityEngine;

public class TooltipCrewObject : TooltipObject
{
    public SpriteRenderer Class;
    public SpriteRenderer Nationality;

    public TextMesh Name;
    public TextMesh Level;
    public TextMesh HP;
    public TextMesh Morale;

    public SpriteRenderer[] Compartments;
    public SpriteRenderer[] CompartmentMen;
    public TextMesh[] CompartmentMenLevels;
    public SpriteRenderer[] BonusBacks;
    public TextMesh[] BonusDescriptions;

    #region TooltipObject implementation

    /// <summary>
    /// Returns Crew instead of the base Standard value.
    /// </summary>
    public override TooltipObject.TooltipObjectType GetTooltipType()
    {
        return TooltipObjectType.Crew;
    }

    /// <summary>
    /// Each call writes every slot of the prefab, so nothing shown by an earlier call stays
    /// visible.
    /// </summary>
    public void ShowCrewTooltip(TooltipCrewComponent tooltipComponent, Vector2 position)
    {
        this.gameObject.SetActive(true);
        this.transform.position = position;

        Class.sprite = tooltipComponent.Class;
        Nationality.sprite = tooltipComponent.Nationality;

        Name.text = tooltipComponent.Name;
        Level.text = tooltipComponent.Level;
        HP.text = tooltipComponent.HP;
        Morale.text = tooltipComponent.Morale;

        // The loop runs over the renderer count, not the source count. With 4 renderers and 2
        // source sprites, slots 0 and 1 get sprites and slots 2 and 3 get null. The four loops
        // below follow the same rule, with texts cleared to an empty string.
        for (int i = 0; i < Compartments.Length; i++)
        {
            if (i < tooltipComponent.Compartments.Length)
            {
                Compartments[i].sprite = tooltipComponent.Compartments[i];
            }
            else
            {
                Compartments[i].sprite = null;
            }
        }

        for (int i = 0; i < CompartmentMen.Length; i++)
        {
            if (i < tooltipComponent.CompartmentMen.Length)
            {
                CompartmentMen[i].sprite = tooltipComponent.CompartmentMen[i];
            }
            else
            {
                CompartmentMen[i].sprite = null;
            }
        }

        for (int i = 0; i < CompartmentMenLevels.Length; i++)
        {
            if (i < tooltipComponent.CompartmentMenLevels.Length)
            {
                CompartmentMenLevels[i].text = tooltipComponent.CompartmentMenLevels[i];
            }
            else
            {
                CompartmentMenLevels[i].text = String.Empty;
            }
        }

        for (int i = 0; i < BonusBacks.Length; i++)
        {
            if (i < tooltipComponent.BonusBacks.Length)
            {
                BonusBacks[i].sprite = tooltipComponent.BonusBacks[i];
            }
            else
            {
                BonusBacks[i].sprite = null;
            }
        }

        for (int i = 0; i < BonusDescriptions.Length; i++)
        {
            if (i < tooltipComponent.BonusDescriptions.Length)
            {
                BonusDescriptions[i].text = tooltipComponent.BonusDescriptions[i];
            }
            else
            {
                BonusDescriptions[i].text = string.Empty;
            }
        }
    }
    #endregion
}
