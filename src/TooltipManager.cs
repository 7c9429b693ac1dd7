/*
 * Drives hover tooltips frame by frame. Update asks GetPointedTooltipObject for the preferred
 * object under the mouse across the configured layers, and keeps it as Target along with the time
 * it was first pointed. Once TimeBeforeShowTooltip has passed, it calls ShowTooltip, which invokes
 * the UnityEvent of the first ShowTooltipCallback matching the target's tooltip type. The public
 * Show*Tooltip methods read the current Target and TargetLayer and ask the required
 * TooltipObjectsManager for a prefab and position. They convert that position from the layer's
 * camera into TargetCamera and store the shown object in ActiveTooltip. HideTooltip clears this
 * shared state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Events;

[Serializable]
public class TooltipLayer
{
    public LayerMask LayerMask;
    public Camera Camera;
}

[Serializable]
public class ShowTooltipCallback
{
    public TooltipComponent.TooltipType TooltipType;
    public UnityEvent Callback;
}

[RequireComponent(typeof(TooltipObjectsManager))]
public class TooltipManager : MonoBehaviour
{
    /// <summary>
    /// Layers are searched in list order, and the first one yielding a showable object wins, so
    /// earlier layers take precedence.
    /// </summary>
    public List<TooltipLayer> TooltipLayers;
    /// <summary>
    /// Hover delay in seconds, compared against Time.timeSinceLevelLoad.
    /// </summary>
    public float TimeBeforeShowTooltip;
    public TooltipObject.TooltipDirection PreferredDirection;
    /// <summary>
    /// Used only by ShowRouteTooltip, which anchors its tooltip to a rectangle around the mouse
    /// instead of the target's collider.
    /// </summary>
    public float RectAroundMouseSize = 0.2f;
    public Camera TargetCamera;
    public List<ShowTooltipCallback> ShowTooltipCallbacks;

    protected GameObject Target;
    protected TooltipLayer TargetLayer;
    protected GameObject ActiveTooltip;
    /// <summary>
    /// float.MaxValue means no hover is being timed. MaxValue plus the delay is still MaxValue in
    /// float, so the show condition in Update can never be met.
    /// </summary>
    protected float TimeTargetIsPointed = float.MaxValue;
    protected TooltipObjectsManager objectsManager;

    void Start()
    {
        objectsManager = GetComponent<TooltipObjectsManager>();
    }

    /// <summary>
    /// Lower values sort first in GetPointedTooltipObject. An object without a GUIComponent gets
    /// Int32.MaxValue and loses to any object that has one.
    /// </summary>
    int GetTooltipPriority(GameObject obj)
    {
        GUIComponent comp = obj.GetComponent<GUIComponent>();
        if(comp != null)
        {
            return comp.GetGuiID();
        }
        return Int32.MaxValue;
    }

    protected virtual GameObject GetPointedTooltipObject(out TooltipLayer tooltipLayer)
    {
        foreach(TooltipLayer layer in TooltipLayers)
        {
            // Only the lowest-priority object in this layer is checked with CanShowTooltip. If it
            // refuses, the search moves on to the next layer, not to the next object in this
            // layer.
            GameObject obj = gameObject.FindObjectsInPositionWithComponent<TooltipComponent>(layer.Camera.MouseToWorldPoint(), layer.LayerMask).OrderBy(o => GetTooltipPriority(o)).FirstOrDefault();
            if(obj == null)
            {
                continue;
            }

            TooltipComponent tooltipComponent = obj.GetComponent<TooltipComponent>();
            if(tooltipComponent.CanShowTooltip())
            {
                tooltipLayer = layer;
                return obj;
            }
        }
        tooltipLayer = null;
        return null;
    }

    /// <summary>
    /// Resets the timer as well, so a newly pointed object must wait the full delay again.
    /// </summary>
    public void HideTooltip()
    {
        TimeTargetIsPointed = float.MaxValue;
        if (ActiveTooltip != null)
        {
            ActiveTooltip.SetActive(false);
            ActiveTooltip.transform.position = Vector3.zero;
            ActiveTooltip = null;
        }

        Target = null;
    }

    /// <summary>
    /// Only the first callback with a matching type runs. If none matches, nothing is shown and
    /// ActiveTooltip stays null, so Update calls this again on each following frame while the
    /// target stays pointed.
    /// </summary>
    private void ShowTooltip()
    {
        TooltipComponent tooltipComponent = Target.GetComponent<TooltipComponent>();
        TooltipComponent.TooltipType tooltipType = tooltipComponent.GetTooltipType();
        foreach(ShowTooltipCallback callback in ShowTooltipCallbacks)
        {
            if(callback.TooltipType == tooltipType)
            {
                callback.Callback.Invoke();
                break;
            }
        }
    }

    public void ShowStandardTooltip()
    {
        TooltipComponent tooltipComponent = Target.GetComponent<TooltipComponent>();
        string text = tooltipComponent.TooltipText;

        Vector2 position;
        // A direction set on the component overrides the manager's default unless it is
        // NoDirection.
        TooltipObject.TooltipDirection direction = (tooltipComponent.PreferredDirection != TooltipObject.TooltipDirection.NoDirection) ? tooltipComponent.PreferredDirection : PreferredDirection;
        // Text is passed by ref and may come back altered. Before falling back to
        // ShowVariableTooltip when no prefab fits, the multiline transform is undone.
        GameObject activeTooltip = objectsManager.GetBestTooltip(TargetLayer.Camera, ref text, Target.GetComponent<Collider2D>().GetAbsoluteRect(), out position, direction);
        if (activeTooltip == null)
        {
            text = TextBoundsHelper.UndoMultilineTransform(text);
            ActiveTooltip = objectsManager.ShowVariableTooltip(TargetLayer.Camera, ref text, Target.GetComponent<Collider2D>().GetAbsoluteRect(), direction);
        }
        else
        {
            TooltipObject tooltipObject = activeTooltip.GetComponent<TooltipObject>();
            Vector3 transformedPosition = Utils.TransformPositionToCamera(position, TargetLayer.Camera, TargetCamera);
            // fitInBounds is false because the text already came back from GetBestTooltip and is
            // not refitted.
            tooltipObject.ShowTooltip(text, transformedPosition, false, tooltipComponent.Alignment);
            ActiveTooltip = activeTooltip;
        }
    }

    public void ShowCompartmentTooltip()
    {
        TooltipShipCompartmentComponent tooltipComponent = Target.GetComponent<TooltipShipCompartmentComponent>();

        Vector2 position;
        TooltipObject.TooltipDirection direction = (tooltipComponent.PreferredDirection != TooltipObject.TooltipDirection.NoDirection) ? tooltipComponent.PreferredDirection : PreferredDirection;
        GameObject activeTooltip = objectsManager.GetBestCompartmentTooltip(TargetLayer.Camera, Target.GetComponent<Collider2D>().GetAbsoluteRect(), out position, direction);
        // Unlike the text tooltips, there is no variable-size fallback here: if nothing fits,
        // ActiveTooltip stays null.
        if (activeTooltip != null)
        {
            TooltipShipCompartmentObject tooltipObject = activeTooltip.GetComponent<TooltipShipCompartmentObject>();
            Vector3 transformedPosition = Utils.TransformPositionToCamera(position, TargetLayer.Camera, TargetCamera);
            tooltipObject.ShowCompartmentTooltip(tooltipComponent, transformedPosition);
            ActiveTooltip = activeTooltip;
        }
    }

    public void ShowCrewTooltip()
    {
        TooltipCrewComponent tooltipComponent = Target.GetComponent<TooltipCrewComponent>();

        Vector2 position;
        TooltipObject.TooltipDirection direction = (tooltipComponent.PreferredDirection != TooltipObject.TooltipDirection.NoDirection) ? tooltipComponent.PreferredDirection : PreferredDirection;
        // Unlike the other variants, the crew lookup also receives the component's bonus count.
        GameObject activeTooltip = objectsManager.GetBestCrewTooltip(TargetLayer.Camera, Target.GetComponent<Collider2D>().GetAbsoluteRect(), out position, direction, tooltipComponent.GetBonusCount());
        if (activeTooltip != null)
        {
            TooltipCrewObject tooltipObject = activeTooltip.GetComponent<TooltipCrewObject>();
            Vector3 transformedPosition = Utils.TransformPositionToCamera(position, TargetLayer.Camera, TargetCamera);
            tooltipObject.ShowCrewTooltip(tooltipComponent, transformedPosition);
            ActiveTooltip = activeTooltip;
        }
    }

    public void ShowCityTooltip()
    {
        TooltipCityComponent tooltipComponent = Target.GetComponent<TooltipCityComponent>();

        Vector2 position;
        TooltipObject.TooltipDirection direction = (tooltipComponent.PreferredDirection != TooltipObject.TooltipDirection.NoDirection) ? tooltipComponent.PreferredDirection : PreferredDirection;
        GameObject activeTooltip = objectsManager.GetBestCityTooltip(TargetLayer.Camera, Target.GetComponent<Collider2D>().GetAbsoluteRect(), out position, direction);
        if (activeTooltip != null)
        {
            TooltipCityObject tooltipObject = activeTooltip.GetComponent<TooltipCityObject>();
            Vector3 transformedPosition = Utils.TransformPositionToCamera(position, TargetLayer.Camera, TargetCamera);
            tooltipObject.ShowCityTooltip(tooltipComponent, transformedPosition);
            ActiveTooltip = activeTooltip;
        }
    }

    public void ShowRouteTooltip()
    {
        TooltipComponent tooltipComponent = Target.GetComponent<TooltipComponent>();
        string text = tooltipComponent.TooltipText;

        Vector2 position;
        TooltipObject.TooltipDirection direction = (tooltipComponent.PreferredDirection != TooltipObject.TooltipDirection.NoDirection) ? tooltipComponent.PreferredDirection : PreferredDirection;
        // The fixed-size search uses the rectangle around the mouse, while the variable-size
        // fallback below still uses the collider's rectangle.
        GameObject activeTooltip = objectsManager.GetBestTooltip(TargetLayer.Camera, ref text, Utils.GetRectAroundMouse(RectAroundMouseSize), out position, direction);
        if (activeTooltip == null)
        {
            text = TextBoundsHelper.UndoMultilineTransform(text);
            ActiveTooltip = objectsManager.ShowVariableTooltip(TargetLayer.Camera, ref text, Target.GetComponent<Collider2D>().GetAbsoluteRect(), direction);
        }
        else
        {
            TooltipObject tooltipObject = activeTooltip.GetComponent<TooltipObject>();
            Vector3 transformedPosition = Utils.TransformPositionToCamera(position, TargetLayer.Camera, TargetCamera);
            tooltipObject.ShowTooltip(text, transformedPosition, false, tooltipComponent.Alignment);
            ActiveTooltip = activeTooltip;
        }
    }

    protected void SetTarget(GameObject obj, TooltipLayer layer)
    {
        Target = obj;
        TargetLayer = layer;
        // Starts the hover clock that Update compares with TimeBeforeShowTooltip.
        TimeTargetIsPointed = Time.timeSinceLevelLoad;
    }

    void Update()
    {
        TooltipLayer tooltipLayer;
        GameObject pointedObject = GetPointedTooltipObject(out tooltipLayer);
        if (Target != null)
        {
            if (pointedObject == Target)
            {
                //remake tooltip if text has changed
                TooltipComponent tooltipComponent = Target.GetComponent<TooltipComponent>();
                // Refresh applies only when a tooltip is shown and the target is neither a city
                // nor a crew component. The displayed text, with wrapping undone, is compared to
                // the component's current text.
                if (ActiveTooltip != null && tooltipComponent != null && Target.GetComponent<TooltipCityComponent>() == null && Target.GetComponent<TooltipCrewComponent>() == null)
                {
                    TooltipObject tooltipObject = ActiveTooltip.GetComponent<TooltipObject>();
                    string tooltipText = TextBoundsHelper.UndoMultilineTransform(tooltipObject.TextMesh.text);
                    string targetComponentText = tooltipComponent.TooltipText;
                    if (tooltipText != targetComponentText)
                    {
                        // On a mismatch the tooltip is rebuilt in the same frame. SetTarget
                        // restarts the clock, but ShowTooltip is called right away without waiting
                        // for the delay.
                        HideTooltip();
                        SetTarget(pointedObject, tooltipLayer);
                        ShowTooltip();
                    }
                }
                else if (ActiveTooltip == null && Time.timeSinceLevelLoad > TimeTargetIsPointed + TimeBeforeShowTooltip)
                {
                    ShowTooltip();
                }
            }
            else
            {
                // The pointer has left the target. The old tooltip is hidden and timing starts for
                // the new object, whose tooltip appears on a later frame once the delay has
                // passed.
                HideTooltip();
                if (pointedObject != null)
                {
                    SetTarget(pointedObject, tooltipLayer);
                }
            }
        }
        else if(pointedObject != null)
        {
            SetTarget(pointedObject, tooltipLayer);
        }
    }
}
