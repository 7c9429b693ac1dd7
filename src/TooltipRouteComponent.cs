/*
 * Tooltip component whose only behaviour is reporting its type as Route.
 */
using UnityEngine;

public class TooltipRouteComponent : TooltipComponent
{
    public override TooltipType GetTooltipType()
    {
        return TooltipType.Route;
    }
}
