/*
 * Serializable record pairing a quest with a new status value.
 */
using System;

[Serializable]
public class QuestStatusChange
{
    public Quest Quest;
    public QuestsSpecsDB.QuestStatusType Status;
}
