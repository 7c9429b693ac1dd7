/*
 * One popup page, found by PopupType plus PopupIndex; its Position places the popup objects, and
 * its callbacks are not serialized.
 */
using UnityEngine.Events;
using System;
using UnityEngine;

[Serializable]
public class TutorialPopupItem {

    public TutorialPopupManager.TutorialPopupType PopupType = TutorialPopupManager.TutorialPopupType.Map;
    public int PopupIndex = 0;

    public string Subtitle;
    [TextArea]
    public string Description;

    public Vector3 Position;

    [NonSerialized]
    public UnityAction OnOpenCallback;
    [NonSerialized]
    public UnityAction OnCloseCallback;

}
