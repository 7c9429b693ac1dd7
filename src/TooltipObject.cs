/*
 * Base behaviour for tooltip prefabs. It lazily caches the first TextMesh, TextMeshExtra line
 * width and SpriteRenderer found among its children. It computes the world-space box the
 * background sprite covers when anchored at a point for a given ArrowDirection and
 * SecondDirection, and tests that box against a camera's viewport. It writes text with left or
 * center alignment. Static helpers list the four arrow directions and those not opposite a given
 * one. The shared allDirections list is filled by the first Awake of any instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class TooltipObject : MonoBehaviour
{
    public enum TooltipObjectType
    {
        Standard,
        Compartment,
        City,
        Crew
    }

    public int LineNumber;
    public TooltipDirection ArrowDirection;
    public TooltipDirection SecondDirection;
    /// <summary>
    /// When true, ShowTooltip places the text from the background renderer's local scale instead of
    /// the x position recorded in Awake.
    /// </summary>
    public bool VariableSize = false;

    private TextMesh textMesh;
    public TextMesh TextMesh
    {
        get
        {
            if (textMesh == null)
            {
                // Only the first TextMesh found among the children is used, and it is cached after
                // the first access.
                textMesh = gameObject.GetAllComponentsInChildren<TextMesh>()[0];
            }
            return textMesh;
        }
    }

    /// <summary>
    /// float.MaxValue marks the width as not yet read. Once read, the width is kept.
    /// </summary>
    private float lineWidth = float.MaxValue;
    public float LineWidth
    {
        get
        {
            if (lineWidth == float.MaxValue)
            {
                lineWidth = gameObject.GetAllComponentsInChildren<TextMeshExtra>()[0].lineWidth;
            }
            return lineWidth;
        }
    }

    /// <summary>
    /// Image and BackRenderer share this cache, so both refer to the same first SpriteRenderer
    /// found.
    /// </summary>
    SpriteRenderer spriteRenderer;
    public Sprite Image
    {
        get
        {
            if (spriteRenderer == null)
            {
                spriteRenderer = gameObject.GetAllComponentsInChildren<SpriteRenderer>()[0];
            }
            return spriteRenderer.sprite;
        }
    }

    public SpriteRenderer BackRenderer
    {
        get
        {
            if (spriteRenderer == null)
            {
                spriteRenderer = gameObject.GetAllComponentsInChildren<SpriteRenderer>()[0];
            }
            return spriteRenderer;
        }
    }

    public enum TooltipDirection
    {
        ArrowUp,
        ArrowDown,
        ArrowLeft,
        ArrowRight,
        NoDirection
    };

    protected void UpdateAllDirections()
    {
        // allDirections is static, so only the first instance to wake fills it. Later calls return
        // here.
        if (allDirections != null)
            return;
        allDirections = new List<TooltipDirection>();
        allDirections.Add(TooltipDirection.ArrowUp);
        allDirections.Add(TooltipDirection.ArrowDown);
        allDirections.Add(TooltipDirection.ArrowLeft);
        allDirections.Add(TooltipDirection.ArrowRight);
    }

    /// <summary>
    /// NoDirection, or any value not listed, is never opposite anything and yields false.
    /// </summary>
    public static bool AreDirectionsOpposite(TooltipDirection dir1, TooltipDirection dir2)
    {
        switch (dir1)
        {
            case TooltipDirection.ArrowUp:
                return dir2 == TooltipDirection.ArrowDown;
            case TooltipDirection.ArrowDown:
                return dir2 == TooltipDirection.ArrowUp;
            case TooltipDirection.ArrowLeft:
                return dir2 == TooltipDirection.ArrowRight;
            case TooltipDirection.ArrowRight:
                return dir2 == TooltipDirection.ArrowLeft;
        }
        return false;
    }

    public static List<TooltipDirection> allDirections;

    /// <summary>
    /// Precondition: some TooltipObject must already have run Awake, or allDirections is null. For
    /// example, ArrowUp gives ArrowUp, ArrowLeft and ArrowRight, and NoDirection gives all four.
    /// </summary>
    public static List<TooltipDirection> GetNonOppositeDirections(TooltipDirection dir)
    {
        List<TooltipDirection> nonOppositeDirections = new List<TooltipDirection>();
        for (int i = 0; i < allDirections.Count; i++)
        {
            if (!AreDirectionsOpposite(dir, allDirections[i]))
            {
                nonOppositeDirections.Add(allDirections[i]);
            }
        }

        return nonOppositeDirections;
    }

    /// <summary>
    /// Local x of the text recorded in Awake, reused for left and centered text on fixed-size
    /// tooltips.
    /// </summary>
    float xDefault;

    //Unity overrides
    //-------------------------------------------------------------------------
    void Awake()
    {
        UpdateAllDirections();
        xDefault = TextMesh.transform.localPosition.x;
    }

    //-------------------------------------------------------------------------
    public virtual TooltipObjectType GetTooltipType()
    {
        return TooltipObjectType.Standard;
    }

    //-------------------------------------------------------------------------
    public void GetBoxAtPosition(Vector3 position, out Vector3 bottomLeft, out Vector3 topRight)
    {
        Sprite image = Image;
        if (image == null)
        {
            // Without a sprite, both corners are invalid vectors, and DoesFitInScreen already
            // returns false in that case.
            bottomLeft = Utils.CreateInvalidVector3();
            topRight = Utils.CreateInvalidVector3();
            return;
        }

        if (ArrowDirection == TooltipDirection.ArrowLeft)
        {
            bottomLeft = position;
            bottomLeft.y -= image.bounds.extents.y;
        }
        else if (ArrowDirection == TooltipDirection.ArrowRight)
        {
            bottomLeft = position;
            bottomLeft.y -= image.bounds.extents.y;
            bottomLeft.x -= image.bounds.size.x;
        }
        else if (ArrowDirection == TooltipDirection.ArrowUp && SecondDirection == TooltipDirection.NoDirection)
        {
            bottomLeft = position;
            bottomLeft.y -= image.bounds.size.y;
            bottomLeft.x -= image.bounds.extents.x;
        }
        else if (ArrowDirection == TooltipDirection.ArrowUp && SecondDirection == TooltipDirection.ArrowLeft)
        {
            bottomLeft = position;
            bottomLeft.y -= image.bounds.size.y;
        }
        else if (ArrowDirection == TooltipDirection.ArrowUp && SecondDirection == TooltipDirection.ArrowRight)
        {
            bottomLeft = position;
            bottomLeft.y -= image.bounds.size.y;
            bottomLeft.x -= image.bounds.size.x;
        }
        else if (ArrowDirection == TooltipDirection.ArrowDown && SecondDirection == TooltipDirection.NoDirection)
        {
            bottomLeft = position;
            bottomLeft.x -= image.bounds.extents.x;
        }
        else if (ArrowDirection == TooltipDirection.ArrowDown && SecondDirection == TooltipDirection.ArrowLeft)
        {
            bottomLeft = position;
        }
        else if (ArrowDirection == TooltipDirection.ArrowDown && SecondDirection == TooltipDirection.ArrowRight)
        {
            bottomLeft = position;
            bottomLeft.x -= image.bounds.size.x;
        }
        else
        {
            // Every other combination, including NoDirection, centers the box on position.
            bottomLeft = position;
            bottomLeft.x -= image.bounds.extents.x;
            bottomLeft.y -= image.bounds.extents.y;
        }

        Vector3 scale = BackRenderer.transform.lossyScale;
        // Offsets are worked out in unscaled sprite units and then scaled about position by the
        // lossy scale. With a 2×1 sprite, scale 0.5, ArrowRight and position (0,0), the unscaled
        // bottom-left (-2,-0.5) becomes (-1,-0.25), and topRight is (0,0.25).
        bottomLeft = position + Vector3.Scale(bottomLeft - position, scale);
        topRight = bottomLeft + Vector3.Scale(image.bounds.size, scale);
    }

    //-------------------------------------------------------------------------
    public bool DoesFitInScreen(Vector3 position, Camera cam, float minX = 0.0f, float minY = 0.0f, float maxX = 1.0f, float maxY = 1.0f)
    {
        Sprite image = Image;
        if (image == null)
        {
            return false;
        }

        Vector3 bottomLeft, topRight, bottomLeftViewport, topRightViewport;
        GetBoxAtPosition(position, out bottomLeft, out topRight);

        bottomLeftViewport = cam.WorldToViewportPoint(bottomLeft);
        if (bottomLeftViewport.x < minX || bottomLeftViewport.x > maxX || bottomLeftViewport.y < minY || bottomLeftViewport.y > maxY)
        {
            return false;
        }

        topRightViewport = cam.WorldToViewportPoint(topRight);
        if (topRightViewport.x < minX || topRightViewport.x > maxX || topRightViewport.y < minY || topRightViewport.y > maxY)
        {
            return false;
        }

        return true;
    }

    //-------------------------------------------------------------------------
    public void ShowTooltip(string text, Vector2 position, bool fitInBounds = true, TooltipComponent.TooltipAlignment alignment = TooltipComponent.TooltipAlignment.Left)
    {
        this.gameObject.SetActive(true);
        transform.position = position;

        if (alignment == TooltipComponent.TooltipAlignment.Left)
        {
            Vector3 localPos = TextMesh.transform.localPosition;
            // For variable-size tooltips, the left edge is placed at minus half the background's
            // local x scale.
            localPos.x = VariableSize ? -BackRenderer.transform.localScale.x * 0.5f : xDefault;
            TextMesh.transform.localPosition = localPos;
            TextMesh.alignment = TextAlignment.Left;
            TextMesh.anchor = TextAnchor.MiddleLeft;
        }
        else if (alignment == TooltipComponent.TooltipAlignment.Center)
        {
            Vector3 localPos = TextMesh.transform.localPosition;
            // For fixed-size tooltips, the text center is xDefault plus half the line width, so
            // the text is centered within a line starting at xDefault.
            localPos.x = VariableSize ? 0.0f : xDefault + TextMesh.GetComponent<TextMeshExtra>().lineWidth * 0.5f;
            TextMesh.transform.localPosition = localPos;
            TextMesh.alignment = TextAlignment.Center;
            TextMesh.anchor = TextAnchor.MiddleCenter;
        }

        if (fitInBounds)
        {
            // Any earlier wrapping is undone first, so GetTextInBounds re-wraps plain text to
            // LineWidth.
            string undoText = TextBoundsHelper.UndoMultilineTransform(text);
            undoText = TextBoundsHelper.GetTextInBounds(TextMesh, undoText, LineWidth);
            TextMesh.text = undoText;
        }
        else
        {
            TextMesh.text = text;
        }
    }
}
