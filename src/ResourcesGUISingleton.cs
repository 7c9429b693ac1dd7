/*
 * Holds resource icons set in the inspector and maps a resource type to its sprite. For food,
 * water and grog, the rationed flag picks the alternate sprite.
 */
using UnityEngine;

public class ResourcesGUISingleton : Singleton<ResourcesGUISingleton> {
    public Sprite BlubberIcon;
    public Sprite OilIcon;
    public Sprite FoodIcon;
    public Sprite FoodRationedIcon;
    public Sprite WaterIcon;
    public Sprite WaterRationedIcon;
    public Sprite GrogIcon;
    public Sprite GrogRationedIcon;
    public Sprite WoodIcon;
    public Sprite CashIcon;

    /// <summary>
    /// Protected, so the class cannot be created with new from outside its hierarchy.
    /// </summary>
    protected ResourcesGUISingleton() {
    }

    public Sprite GetIcon(ShipDB.ResourceType resource, bool rationed) {
        switch (resource) {
            case ShipDB.ResourceType.Blubber:  return BlubberIcon;
            case ShipDB.ResourceType.Oil:  return OilIcon;
            case ShipDB.ResourceType.Food:  return rationed ? FoodRationedIcon : FoodIcon;
            case ShipDB.ResourceType.Water:  return rationed ? WaterRationedIcon : WaterIcon;
            case ShipDB.ResourceType.Grog:  return rationed ? GrogRationedIcon : GrogIcon;
            case ShipDB.ResourceType.Wood:  return WoodIcon;
            // Any resource type not listed returns null, so callers must handle a missing icon.
            default:  return null;
        }
    }
}
