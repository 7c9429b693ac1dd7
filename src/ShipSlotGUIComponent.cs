/*
 * Drives a ship slot in the GUI by sending drag, drop, hover and click events to its
 * ShipGUIManager, passing itself. It also redraws the slot from values the caller supplies:
 * compartment sprite, crew-member class sprite, level text and a blinking overlay. GetGuiID and
 * GetGuiIndex give the manager the slot's kind and position. The slot's compartment is read from a
 * ShipCompartmentGUIComponent on the parent transform.
 */
using UnityEngine;

public class ShipSlotGUIComponent : GUIComponent
{
    public GameObject UISpriteCompartment;
    public GameObject UISpriteMemberClass;
    public GameObject UITextMemberLevel;
    public GameObject UISpriteOverlay;

    public int UIIndex;
    public ShipGUIManager.ShipGUIType GUIType;

    /// <summary>
    /// Runs from the inspector context menu and stores the direct child named "Overlay", which
    /// Change later shows or hides.
    /// </summary>
    [ContextMenu("Set Overlay Object")]
    void SetOverlayObject()
    {
        Transform overlayTransform = transform.FindChild("Overlay");
        UISpriteOverlay = overlayTransform.gameObject;
    }

    /// <summary>
    /// The GUIType enum value, cast to int, is the ID the manager uses to tell kinds of element
    /// apart.
    /// </summary>
    public override int GetGuiID()
    {
        return (int)GUIType;
    }

    public override int GetGuiIndex()
    {
        return UIIndex;
    }

    public override bool CanDrag()
    {
        // Each event override casts Manager to ShipGUIManager, so a manager of another type makes
        // the cast throw InvalidCastException.
        return ((ShipGUIManager)Manager).CanDrag(this);
    }

    public override bool OnDragStart()
    {
        return ((ShipGUIManager)Manager).OnDragStart(this);
    }

    public override bool OnDragOver()
    {
        return ((ShipGUIManager)Manager).OnDragOver(this);
    }

    public override void OnDragCancelled()
    {
        ((ShipGUIManager)Manager).OnDragCancelled(this);
    }

    public override void OnDragSuccessful()
    {
        ((ShipGUIManager)Manager).OnDragSuccessful(this);
    }

    public override bool OnDrop()
    {
        return ((ShipGUIManager)Manager).OnDrop(this);
    }

    public override bool OnHover()
    {
        return ((ShipGUIManager)Manager).OnHover(this);
    }

    /// <summary>
    /// Only the main action reaches the manager; any other click returns false as unhandled.
    /// </summary>
    public override bool OnClick(bool mainAction)
    {
        if (mainAction)
            return ((ShipGUIManager)Manager).OnClick(this);
        else
            return false;
    }

    public ShipsDB.ShipCompartmentType GetCompartment()
    {
        // The parent transform must carry a ShipCompartmentGUIComponent, or SCC is null and the
        // next line throws.
        ShipCompartmentGUIComponent SCC = transform.parent.GetComponent<ShipCompartmentGUIComponent>();
        return SCC.CurrentCompartment;
    }

    public void Change(Sprite compartment, Sprite memberClass, int memberLevel, bool blinking)
    {
        SpriteRenderer spriteC = UISpriteCompartment.GetComponent<SpriteRenderer>();
        spriteC.sprite = compartment;

        SpriteRenderer spriteMC = UISpriteMemberClass.GetComponent<SpriteRenderer>();
        spriteMC.sprite = memberClass;

        TextMesh text = UITextMemberLevel.GetComponent<TextMesh>();
        // Level -1 and level 0 both mean an empty slot and blank the text; level 3 shows "3".
        if (memberLevel == -1 || memberLevel == 0) // no member
            text.text = string.Empty;
        else
            text.text = memberLevel.ToString();

        // The overlay is visible exactly while blinking is true.
        UISpriteOverlay.gameObject.SetActive(blinking);
    }

    /// <summary>
    /// Tints both sprites and the level text with one color; the overlay keeps its own.
    /// </summary>
    public void SetColor(Color color)
    {
        SpriteRenderer spriteC = UISpriteCompartment.GetComponent<SpriteRenderer>();
        spriteC.color = color;

        SpriteRenderer spriteMC = UISpriteMemberClass.GetComponent<SpriteRenderer>();
        spriteMC.color = color;

        TextMesh text = UITextMemberLevel.GetComponent<TextMesh>();
        text.color = color;
    }
}
