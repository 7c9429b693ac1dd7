/*
 * The displayed city tooltip. ShowCityTooltip activates the object, moves it to the given
 * position, and copies each value of a TooltipCityComponent into the matching TextMesh or
 * SpriteRenderer, formatting the prices with ToStringCash. Every displayed component field has
 * exactly one target here. Adding a value to the tooltip therefore means adding a field to the
 * component, a renderer field here, and an assignment in this method.
 */
using UnityEngine;

public class TooltipCityObject : TooltipObject
{
    public TextMesh City;
    public TextMesh BlubberPrice;
    public SpriteRenderer BlubberPriceUp;
    public SpriteRenderer BlubberPriceDown;
    public TextMesh OilPrice;
    public SpriteRenderer OilPriceUp;
    public SpriteRenderer OilPriceDown;
    
    public SpriteRenderer TavernIcon;
    public SpriteRenderer TavernLevelStars;
    public TextMesh TavernIconOver;
    
    public SpriteRenderer ShipwrightIcon;
    public SpriteRenderer ShipwrightLevelStars;
    public TextMesh ShipwrightIconOver;
    
    public SpriteRenderer NewspaperIcon;
    public SpriteRenderer NewspaperLevelStars;
    public TextMesh NewspaperIconOver;
    
    public SpriteRenderer MerchantIcon;
    public SpriteRenderer MerchantLevelStars;
    public TextMesh MerchantIconOver;

    public SpriteRenderer UpgradeBack;
    public SpriteRenderer UpgradeIcon;
    public TextMesh UpgradeText;

    public override TooltipObjectType GetTooltipType()
    {
        return TooltipObjectType.City;
    }
    
    /// <summary>
    /// All renderer and text fields must be assigned in the inspector, because each is written
    /// without a null check and a missing one throws partway through filling.
    /// </summary>
    public void ShowCityTooltip(TooltipCityComponent tooltipComponent, Vector2 position)
    {
        gameObject.SetActive(true);
        // Assigning a Vector2 to transform.position sets z to 0, so the tooltip sits on the z = 0
        // plane in world space.
        transform.position = position;
        
        City.text = tooltipComponent.City;
        BlubberPrice.text  = tooltipComponent.BlubberPrice.ToStringCash();
        // Both arrow sprites are copied as given; a null sprite leaves that renderer blank, so
        // leaving one of the up or down sprites unset in the component hides that arrow.
        BlubberPriceDown.sprite = tooltipComponent.BlubberPriceDown;
        BlubberPriceUp.sprite = tooltipComponent.BlubberPriceUp;
        OilPrice.text = tooltipComponent.OilPrice.ToStringCash();
        OilPriceDown.sprite = tooltipComponent.OilPriceDown;
        OilPriceUp.sprite = tooltipComponent.OilPriceUp;
        TavernIcon.sprite = tooltipComponent.TavernIcon;
        TavernLevelStars.sprite = tooltipComponent.TavernLevelStars;
        TavernIconOver.text = tooltipComponent.TavernIconOverText;
        ShipwrightIcon.sprite = tooltipComponent.ShipwrightIcon;
        ShipwrightLevelStars.sprite = tooltipComponent.ShipwrightLevelStars;
        ShipwrightIconOver.text = tooltipComponent.ShipwrightIconOverText;
        NewspaperIcon.sprite = tooltipComponent.NewspaperIcon;
        NewspaperLevelStars.sprite = tooltipComponent.NewspaperLevelStars;
        NewspaperIconOver.text = tooltipComponent.NewspaperIconOverText;
        MerchantIcon.sprite = tooltipComponent.MerchantIcon;
        MerchantLevelStars.sprite = tooltipComponent.MerchantLevelStars;
        MerchantIconOver.text = tooltipComponent.MerchantIconOverText;
        UpgradeBack.sprite = tooltipComponent.UpgradeBack;
        UpgradeIcon.sprite = tooltipComponent.UpgradeIcon;
        UpgradeText.text = tooltipComponent.UpgradeText;
    }
}
