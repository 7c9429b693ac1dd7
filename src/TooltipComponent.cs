/*
 * Base tooltip data for an object that must have a Collider2D: the tooltip text, its alignment and
 * a preferred direction. It also supplies a type that subclasses override and a check for whether
 * there is anything to show.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class TooltipComponent : MonoBehaviour
{
    public enum TooltipType
    {
        Standard,
        Compartment,
        City,
        Crew,
        Route
    }

    public enum TooltipAlignment
    {
        Left,
        Center
    }

    public string TooltipText;
    public TooltipAlignment Alignment;
    public TooltipObject.TooltipDirection PreferredDirection = TooltipObject.TooltipDirection.NoDirection;

    public virtual TooltipType GetTooltipType()
    {
        return TooltipType.Standard;
    }
    
    public virtual bool CanShowTooltip()
    {
        // Only the empty string is rejected, so a null TooltipText still counts as showable.
        return TooltipText != string.Empty;
    }
}
