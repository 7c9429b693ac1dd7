/*
 * Combat UI sprite element that forwards hover, primary clicks and animation ends to its Manager,
 * cast to Combat2GUIManager, and sets the sprite, colour, material and shader properties of
 * UISpriteObject's renderer.
 */
using UnityEngine;

public class CombatSpriteGUIComponent : GUIComponent
{
  /// <summary>
  /// The object whose renderer every Change method edits; the Assign Self Object context menu sets
  /// it to this GameObject.
  /// </summary>
  public GameObject UISpriteObject;
  public int UIIndex;
  public Combat2GUIManager.CombatGUIType GUIType;

  [ContextMenu("Assign Self Object")]
  private void AssignSelf()
  {
    UISpriteObject = gameObject;
  }

  public override int GetGuiID()
  {
    return (int)GUIType;
  }

  public override int GetGuiIndex()
  {
    return UIIndex;
  }

  public override bool OnHover()
  {
    Combat2GUIManager typedManager = (Combat2GUIManager)Manager;
    return typedManager.OnHover(this);
  }

  public override bool OnClick(bool mainAction)
  {
    // Secondary actions never reach the manager and report false.
    if (mainAction)
    {
      Combat2GUIManager typedManager = (Combat2GUIManager)Manager;
      return typedManager.OnClick(this);
    }

    return false;
  }


  public void Change(Sprite sprite)
  {
    SpriteRenderer mySprite = UISpriteObject.GetComponent<SpriteRenderer>();
    mySprite.sprite = sprite;

  }

  public void ChangeColor(Color color)
  {
    SpriteRenderer mySprite = UISpriteObject.GetComponent<SpriteRenderer>();
    mySprite.color = color;
  }

  public void ChangeMaterial(Material material)
  {
    SpriteRenderer mySprite = UISpriteObject.GetComponent<SpriteRenderer>();
    mySprite.material = material;
  }

  public void ChangeColorProperty(string property, Color color)
  {
    Renderer rend = UISpriteObject.GetComponent<Renderer>();
    // Renderer.material gives this renderer its own material instance, so the change does not
    // reach other objects sharing the material. A missing property is silently skipped.
    if (rend.material.HasProperty(property))
    {
      rend.material.SetColor(property, color);
    }
  }

  public void ChangeBoolProperty(string property, bool value)
  {
    Renderer rend = UISpriteObject.GetComponent<Renderer>();
    if (rend.material.HasProperty(property))
    {
      // The bool is written as a float, 1 for true and 0 for false.
      rend.material.SetFloat(property, value?1.0f:0.0f);
    }
  }

  public void OnAnimationEnd()
  {
    Combat2GUIManager typedManager = (Combat2GUIManager)Manager;
    typedManager.OnAnimationEnd(this);
  }
}
