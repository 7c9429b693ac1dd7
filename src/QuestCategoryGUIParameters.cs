/*
 * Serializable settings for each quest category: spaces, scroll button UI indices and current
 * scroll offset.
 */
using UnityEngine;

[System.Serializable]
public class QuestCategoryGUIParameters
{
    public QuestsSpecsDB.QuestCategoryType Category;
    public int Spaces;
    public int UpScrollUIIndex;
    public int DownScrollUIIndex;
    public int CurrentScrollOffset;
}
