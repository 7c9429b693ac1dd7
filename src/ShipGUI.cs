/*
 * Holds inspector-set GUI data for ship displays: ShipStatusGUIElements pairs a ship status type
 * and two indices with an icon and a tooltip key, and ShipGUISingleton, built on
 * Singleton<ShipGUISingleton>, gathers the sprites, colors, texts and status entries the ship GUI
 * shares.
 */
using UnityEngine;
using System;

[Serializable]
public class ShipStatusGUIElements
{
    public ShipGUIManager.ShipStatusType Status;
    public int Index1;
    public int Index2;
    public Sprite Icon;
    public string TooltipKey;

    private int tooltipHash;

    public ShipStatusGUIElements()
    {  }

    /// <summary>
    /// Hashes TooltipKey on first read and caches it, with zero meaning not yet computed; so a key
    /// that hashes to zero is rehashed on every read, later changes to TooltipKey are not picked
    /// up, and a null key throws.
    /// </summary>
    public int TooltipKeyHash
    {
        get     
        {
            if (tooltipHash == 0)
                tooltipHash = TooltipKey.GetHashCode();

            return tooltipHash;
        }
    }
}

public class ShipGUISingleton : Singleton<ShipGUISingleton>
{
    public Sprite[] MemberInSlotClassSprites;
    public Sprite CaptainInSlotSprite;
    public Color DefaultSlotSpriteColor;
    public Color DragSlotSpriteColor;
    public Color DefaultTextColor;
    public Color CargoDefaultTextColor;

    public Color AlarmedTextColor;

    public Sprite[] UnselectedCompartmentSprite;
    public Sprite[] SelectedCompartmentSprite;
    public Transform[] ShipPrefabs;

    public Sprite NotRationedUnselectedIcon;
    public Sprite RationedUnselectedIcon;
    public Sprite NotRationedSelectedIcon;
    public Sprite RationedSelectedIcon;

    public Sprite[] ShipIcons;

    public string NoBonusAvailableText;
    public string NoUpgradesInProgress;
    public string UpgradingInCity;
    public string DefaultTooltipText;

    public Sprite NoMemberClass;
    public Sprite MemberLevelBack;

    public Sprite LongActiveTooltipBox;
    public Sprite LongInactiveTooltipBox;
    public Sprite ShortActiveTooltipBox;
    public Sprite ShortInactiveTooltipBox;

    public Sprite NoUpgradingBox;
    public Sprite UpgradingBox;

    public ShipStatusGUIElements[] StatusGuiElements;

    //InfoResults
    public Color ResourceChangeUpColor;
    public Color ResourceChangeDownColor;
    public Color ResourceChangeUpContourColor;
    public Color ResourceChangeDownContourColor;

    /// <summary>
    /// Protected, so code outside the class hierarchy cannot create instances with new.
    /// </summary>
    protected ShipGUISingleton() {}
}
