/*
 * Serializable pairing of a quest type with a Unity event.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestCreationCallback
{
    public QuestsSpecsDB.QuestType QuestType;
    public UnityEngine.Events.UnityEvent Callback;
}
