/*
 * Serializable set of list, map and post-quest sprites, active and inactive, for one quest type
 * and number; number -1 is the per-type fallback.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestCategoryIcons {
    public QuestsSpecsDB.QuestType Quest;
    public int Number;
    public Sprite ActiveIcon;
    public Sprite InactiveIcon;
    public Sprite ActiveMapIcon;
    public Sprite InactiveMapIcon;
    public Sprite PostQuestIcon;
}
