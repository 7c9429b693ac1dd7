/*
 * Serializable pair of a prerequisite kind and its required amount.
 */
using UnityEngine;

[System.Serializable]
public class QuestPrerequisite
{
    public QuestsSpecsDB.QuestPrerequisiteType Prerequisite;
    public int Amount;
}
