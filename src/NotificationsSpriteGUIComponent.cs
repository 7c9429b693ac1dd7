/*
 * A sprite slot in the notification strip. GUIType supplies the tag ID and UIIndex the position in
 * the manager's Icons list, and Change swaps the sprite on UISpriteObject's SpriteRenderer, where
 * null shows nothing.
 */
using UnityEngine;

public class NotificationsSpriteGUIComponent : GUIComponent
{
    #region Inspector_Parameters
    
    public GameObject UISpriteObject;
    public int UIIndex;
    public NotificationsGUIManager.NotificationsGUIType GUIType;

    #endregion

    #region Overriden_TaggedGUIComponent_Methods

    public override int GetGuiID()
    {
        return ((int)GUIType);
    }

    public override int GetGuiIndex()
    {
        return UIIndex;
    }
    #endregion

    #region Public_Methods

    public void Change(Sprite sprite)
    {
        SpriteRenderer renderer = UISpriteObject.GetComponent<SpriteRenderer>();
        renderer.sprite = sprite;
    }
    #endregion
}
