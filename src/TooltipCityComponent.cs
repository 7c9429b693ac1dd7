/*
 * Tooltip data for a city, set per object: the city name, blubber and oil prices with up and down
 * arrow sprites, an icon, star sprite and label for each of four buildings, and an upgrade entry.
 * TooltipCityObject.ShowCityTooltip copies these values into its renderers.
 */
using UnityEngine;

public class TooltipCityComponent : TooltipComponent
{
    public string City;
    public float BlubberPrice;
    public Sprite BlubberPriceUp;
    public Sprite BlubberPriceDown;
    public float OilPrice;
    public Sprite OilPriceUp;
    public Sprite OilPriceDown;

    public Sprite TavernIcon;
    public Sprite TavernLevelStars;
    public string TavernIconOverText;

    public Sprite ShipwrightIcon;
    public Sprite ShipwrightLevelStars;
    public string ShipwrightIconOverText;

    public Sprite NewspaperIcon;
    public Sprite NewspaperLevelStars;
    public string NewspaperIconOverText;

    public Sprite MerchantIcon;
    public Sprite MerchantLevelStars;
    public string MerchantIconOverText;

    public Sprite UpgradeBack;
    public Sprite UpgradeIcon;
    public string UpgradeText;
    
    public override TooltipType GetTooltipType()
    {
        return TooltipType.City;
    }
    
    public override bool CanShowTooltip()
    {
        // This always returns true, so a city tooltip shows even when TooltipText is empty, unlike
        // the base class rule.
        return true;
    }
}
