/*
 * Places a tooltip whose height grows with its number of text rows and lays out its body, footer
 * and arrow. GetArrowDirectionsForTextHeightAndPosition tries arrow directions with the preferred
 * one first. For each it tries the secondary directions, builds the world-space box the tooltip
 * would take and keeps the first pair whose corners both project inside the camera viewport.
 * ShowVariableTooltip then takes that pair, sizes the body, moves the footer and arrow, and moves
 * the whole object so the arrow points at the given position. Placement and arrow layout read the
 * same ratio lists, keyed by secondary direction, so the box and the arrow stay lined up.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Smooth.Slinq;
using Smooth.Delegates;

public partial class TooltipVariableObject : TooltipObject
{
    //Children
    public GameObject Header;
    public SpriteRenderer Body;
    public GameObject Footer;
    public SpriteRenderer Arrow;

    //Constants
    public float MaxBodyHeight;
    public float Width;
    public float WidthNoBorder;

    /// <summary>
    /// Searched by arrow direction to give the arrow sprite its z rotation in degrees.
    /// </summary>
    public List<ArrowRotation> ArrowRotationAngles;
    /// <summary>
    /// For up and down arrows, the fraction of the width at which the arrow sits, keyed by
    /// secondary direction; both GetTooltipLeft and GetArrowX read it.
    /// </summary>
    public List<SecondArrowPositionRatio> HorizArrowPositionRatios;
    /// <summary>
    /// For left and right arrows, the fraction of the text height at which the arrow sits, keyed by
    /// secondary direction; both GetTooltipTop and GetArrowY read it.
    /// </summary>
    public List<SecondArrowPositionRatio> VertArrowPositionRatios;
    public float LineHeight;
    /// <summary>
    /// Extra height added to the box for the arrow, and the distance along the arrow's rotated down
    /// axis by which the object is shifted when shown.
    /// </summary>
    public float ArrowOffset;

    /// <summary>
    /// World x of the box's left edge. For ArrowUp with ratio 0.25, Width 4 and target x 10, left =
    /// 10 - 0.25 * 4 = 9, so the arrow lies a quarter of the way in. A left arrow starts the box at
    /// the target and a right arrow ends it there.
    /// </summary>
    private float GetTooltipLeft(int textRows, Vector2 targetPos, TooltipDirection arrowDirection, TooltipDirection secondDirection)
    {
        switch (arrowDirection)
        {
            case TooltipDirection.ArrowUp:
            case TooltipDirection.ArrowDown:
                float horizArrowPositionRatio = HorizArrowPositionRatios.Slinq().First(delegate(SecondArrowPositionRatio p)
                {
                    return p.Direction == secondDirection;
                }).PosRatio;
                return targetPos.x - horizArrowPositionRatio * this.Width;
            case TooltipDirection.ArrowLeft:
                return targetPos.x;
            case TooltipDirection.ArrowRight:
                return targetPos.x - this.Width;
            case TooltipDirection.NoDirection:
                return targetPos.x;
        }
        return targetPos.x;
    }

    /// <summary>
    /// World y of the box's top edge, with y growing upward. For ArrowDown with 3 rows, LineHeight
    /// 0.5, ArrowOffset 0.2 and target y 0, top = 0 + 0.2 + 1.5 = 1.7, so the whole box sits above
    /// the target. ArrowUp hangs the box from the target.
    /// </summary>
    private float GetTooltipTop(int textRows, Vector2 targetPos, TooltipDirection arrowDirection, TooltipDirection secondDirection)
    {
        switch (arrowDirection)
        {
            case TooltipDirection.ArrowUp:
                return targetPos.y;
            case TooltipDirection.ArrowDown:
                return targetPos.y + this.ArrowOffset + textRows * this.LineHeight;
            case TooltipDirection.ArrowLeft:
            case TooltipDirection.ArrowRight:
                float vertArrowPositionRatio = VertArrowPositionRatios.Slinq().First(delegate(SecondArrowPositionRatio p)
                {
                    return p.Direction == secondDirection;
                }).PosRatio;
                return targetPos.y + vertArrowPositionRatio * textRows * this.LineHeight;
            case TooltipDirection.NoDirection:
                return targetPos.y;
        }
        return targetPos.y;
    }

    private Vector2 GetTooltipTopLeft(int textRows, Vector2 targetPos, TooltipDirection arrowDirection, TooltipDirection secondDirection)
    {
        return new Vector2(GetTooltipLeft(textRows, targetPos, arrowDirection, secondDirection), GetTooltipTop(textRows, targetPos, arrowDirection, secondDirection));
    }

    /// <summary>
    /// The box is always Width wide and rows * LineHeight + ArrowOffset tall, whatever the
    /// direction, so room for the arrow is always counted.
    /// </summary>
    private Vector2 GetTooltipBottomRightFromTopLeft(Vector2 topLeft, int textRows)
    {
        return new Vector2(topLeft.x + this.Width, topLeft.y - textRows * this.LineHeight - this.ArrowOffset);
    }

    /// <summary>
    /// The secondary directions from TooltipObject.GetNonOppositeDirections, ordered by whether
    /// each equals dir; the search loop tries them in this order.
    /// </summary>
    private List<TooltipDirection> GetNonOppositeDirectionsSameFirst(TooltipDirection dir)
    {
        return TooltipObject.GetNonOppositeDirections(dir).Slinq().OrderBy(delegate(TooltipDirection d)
        {
            return d == dir;
        }).ToList();
    }

    /// <summary>
    /// Returns true with the first direction pair whose box fits in the camera view. If none fits,
    /// it returns false and sets both outputs to NoDirection. UpdateAllDirections is called before
    /// TooltipObject.allDirections is read.
    /// </summary>
    public bool GetArrowDirectionsForTextHeightAndPosition(int textRows, Vector2 targetPos, TooltipDirection preferredDirection, Camera cam, out TooltipDirection arrowDirection, out TooltipDirection secondDirection)
    {
        UpdateAllDirections();

        List<TooltipDirection> directions = new List<TooltipDirection>();
        if (preferredDirection != TooltipDirection.NoDirection)
        {
            directions.Add(preferredDirection);
        }
        // The filter keeps the preferred direction from being tried twice. When NoDirection is
        // passed as preferred, the filter also drops it from the rest, so it is never a candidate.
        directions.AddRange(TooltipObject.allDirections.Slinq().Where(delegate(TooltipDirection d) { return d != preferredDirection; }).ToList());
        for (int i = 0; i < directions.Count; ++i)
        {
            List<TooltipDirection> secondaryDirections = GetNonOppositeDirectionsSameFirst(directions[i]);
            for (int j = 0; j < secondaryDirections.Count; ++j)
            {
                Vector2 tooltipTopLeft = GetTooltipTopLeft(textRows, targetPos, directions[i], secondaryDirections[j]);
                Vector2 tooltipBottomRight = GetTooltipBottomRightFromTopLeft(tooltipTopLeft, textRows);
                // Viewport coordinates in 0..1 on both axes mean the point is in view. The
                // bottom-right corner is only projected once the top-left corner passes.
                Vector2 viewPortTxLeft = cam.WorldToViewportPoint(tooltipTopLeft);
                if (viewPortTxLeft.x >= 0f && viewPortTxLeft.x <= 1f && viewPortTxLeft.y >= 0f && viewPortTxLeft.y <= 1f)
                {
                    Vector2 viewPortBRight = cam.WorldToViewportPoint(tooltipBottomRight);
                    if (viewPortBRight.x >= 0f && viewPortBRight.x <= 1f && viewPortBRight.y >= 0f && viewPortBRight.y <= 1f)
                    {
                        arrowDirection = directions[i];
                        secondDirection = secondaryDirections[j];
                        return true;
                    }
                }
            }
        }
        arrowDirection = TooltipDirection.NoDirection;
        secondDirection = TooltipDirection.NoDirection;
        return false;
    }

    /// <summary>
    /// Sets the body's material slice factor from the share of MaxBodyHeight used. Height 1.5 with
    /// MaxBodyHeight 3 gives ratio 0.5 and factor 0.5. Heights above the maximum clamp to factor 0,
    /// and empty text gives factor 1.
    /// </summary>
    private void SetBodyHeight(float height)
    {
        float ratio = Mathf.Clamp01(height / this.MaxBodyHeight);
        this.Body.material.SetFloat("_SliceFactorV", 1.0f - ratio);
    }

    /// <summary>
    /// The arrow's local x, measured from the body centre across WidthNoBorder. With ratio 0.25 and
    /// WidthNoBorder 4, x = 1 - 2 = -1. A right arrow sits on the right edge at +2 and a left arrow
    /// on the left edge at -2.
    /// </summary>
    private float GetArrowX(TooltipDirection arrowDirection, TooltipDirection secondDirection)
    {
        switch (arrowDirection)
        {
            case TooltipDirection.ArrowUp:
            case TooltipDirection.ArrowDown:
                float horizArrowPositionRatio = HorizArrowPositionRatios.Slinq().First(delegate(SecondArrowPositionRatio p)
                {
                    return p.Direction == secondDirection;
                }).PosRatio;
                return horizArrowPositionRatio * WidthNoBorder - WidthNoBorder * .5f;
            case TooltipDirection.ArrowRight:
                return WidthNoBorder * .5f;
            case TooltipDirection.ArrowLeft:
                return -WidthNoBorder * .5f;
            case TooltipDirection.NoDirection:
                return 0f;
        }
        return 0f;
    }

    /// <summary>
    /// The arrow's local y, measured downward from the top (0) to the bottom (-height). Side arrows
    /// use the same vertical ratio as GetTooltipTop.
    /// </summary>
    private float GetArrowY(float height, TooltipDirection arrowDirection, TooltipDirection secondDirection)
    {
        switch (arrowDirection)
        {
            case TooltipDirection.ArrowUp:
                return 0f;
            case TooltipDirection.ArrowDown:
                return -height;
            case TooltipDirection.ArrowLeft:
            case TooltipDirection.ArrowRight:
                float vertArrowPositionRatio = VertArrowPositionRatios.Slinq().First(delegate(SecondArrowPositionRatio p)
                {
                    return p.Direction == secondDirection;
                }).PosRatio;
                return -vertArrowPositionRatio * height;
            case TooltipDirection.NoDirection:
                return 0f;
        }
        return 0f;
    }

    private float GetArrowZRotation(TooltipDirection arrowDirection)
    {
        return ArrowRotationAngles.Slinq().First(delegate(ArrowRotation a) { return a.Direction == arrowDirection; }).ZRotation;
    }

    /// <summary>
    /// The arrow's local position on the body and its rotation about z for the two directions.
    /// </summary>
    private void GetArrowPositionAndRotation(float height, TooltipDirection arrowDirection, TooltipDirection secondDirection, out Vector3 localPos, out float zRot)
    {
        localPos = new Vector3(GetArrowX(arrowDirection, secondDirection), GetArrowY(height, arrowDirection, secondDirection), 0f);
        zRot = GetArrowZRotation(arrowDirection);
    }

    /// <summary>
    /// Expects a direction pair such as GetArrowDirectionsForTextHeightAndPosition returns;
    /// position is the point the arrow should indicate.
    /// </summary>
    public void ShowVariableTooltip(string text, Vector2 position, TooltipDirection arrowDirection, TooltipDirection secondDirection, TooltipComponent.TooltipAlignment alignment = TooltipComponent.TooltipAlignment.Left)
    {
        this.TextMesh.text = text;
        int lines = text.GetLines();

        // The body height in local units comes from the row count returned by GetLines, so 4 rows
        // with LineHeight 0.5 give 2.
        float height = lines * this.LineHeight;
        SetBodyHeight(height);
        // Puts the footer at the bottom edge of the resized body.
        this.Footer.transform.localPosition = new Vector3(0f, -height, 0f);

        Vector3 localPos;
        float yRot;
        GetArrowPositionAndRotation(height, arrowDirection, secondDirection, out localPos, out yRot);
        this.Arrow.transform.localPosition = localPos;
        this.Arrow.transform.localEulerAngles = new Vector3(0f, 0f, yRot);
        // Treats the arrow's local position as a world offset. The arrow then lands ArrowOffset
        // back from position, against its rotated down axis. With zero rotation the arrow sits
        // ArrowOffset above position.
        this.transform.position = (Vector3)position - localPos - (this.ArrowOffset * (Quaternion.Euler(Arrow.transform.localEulerAngles) * Vector3.down));

        gameObject.SetActive(true);
    }
}
