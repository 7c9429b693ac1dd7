using System;
using UnityEngine;
using Extensions;

[Serializable]
public class QuestCreationCallback
{
    public QuestsSpecsDB.QuestType QuestType;
    public UnityEngine.Events.UnityEvent Callback;
}
