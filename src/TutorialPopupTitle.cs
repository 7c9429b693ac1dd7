/*
 * Title shared by every page of one popup type.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialPopupTitle {

    public TutorialPopupManager.TutorialPopupType PopupType = TutorialPopupManager.TutorialPopupType.Map;
    public string Title;

}
