/*
 * Links a captain GUI button to CaptainGUIManager: the GUI type serves as its ID, UIIndex as its
 * index, and hover and main-action clicks are forwarded to the manager, whose result is returned.
 */
using UnityEngine;

public class CaptainButtonGUIComponent : GUIComponent {
  public int UIIndex; // position in either upper or lower part of GUI
  public CaptainGUIManager.CaptainGUIType GUIType;

  public override int GetGuiID() {
    return (int)GUIType;
  }

  public override int GetGuiIndex() {
    return UIIndex;
  }

  public override bool OnHover() {
    CaptainGUIManager guiManager = (CaptainGUIManager)Manager;
    return guiManager.OnHover(this);
  }

  public override bool OnClick(bool mainAction) {
    if (mainAction) {
      CaptainGUIManager guiManager = (CaptainGUIManager)Manager;
      return guiManager.OnClick(this);
    }
    // Secondary clicks never reach the manager and return false.
    return false;
  }
}
