/*
 * Holds a set of sprites for each crew trait type and looks up a trait's small icon.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class TraitGUIElements
{
    public CrewTraitSpecsDB.CrewTraitType Type;
    public Sprite Icon;
    public Sprite IconSelected;
    public Sprite BigIcon;
    public Sprite BigIconSelected;

    public TraitGUIElements()
    {
    }
}

public class TraitGUISingleton : Singleton<TraitGUISingleton>
{
    public List<TraitGUIElements> Elements;
    
    /// <summary>
    /// Editor context-menu action. It rebuilds Elements with one empty entry per trait enum value
    /// and discards any sprites already assigned.
    /// </summary>
    [ContextMenu("Init array")]
    private void FillArray()
    {
        Array allTraits = Enum.GetValues(typeof(CrewTraitSpecsDB.CrewTraitType));
        Elements.Clear();
        for (int i = 0; i < allTraits.Length; ++i)
        {
            TraitGUIElements newElem = new TraitGUIElements();
            newElem.Type = (CrewTraitSpecsDB.CrewTraitType)allTraits.GetValue(i);
            Elements.Add(newElem);
        }
    }

    /// <summary>
    /// A linear scan that returns the first matching entry's Icon, so with duplicates the first
    /// wins. It returns null when no entry has the type.
    /// </summary>
    public Sprite GetIcon(CrewTraitSpecsDB.CrewTraitType traitType)
    {
        foreach (TraitGUIElements elem in Elements)
        {
            if (elem.Type == traitType)
            {
                return elem.Icon;
            }
        }
        return null;
    }

    protected TraitGUISingleton()
    {
    }
}
