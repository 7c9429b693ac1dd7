/*
 * Serializable data holders for the combat screen, with no logic beyond constructors. They cover
 * effect and tooltip entries, card slots, actor categories and card colors, and animation
 * instances. They also cover parent, deploy and child actor transforms, effect special cases,
 * backgrounds keyed by sea and condition, and command Z orders. Marking them System.Serializable
 * lets Unity save them and show them in the inspector, including inside lists.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ParallelizableEffect
{
	public NewCombatEffectSpec.EffectType2 Effect;
    public bool IssuerIsRealTarget;
}

[System.Serializable]
public class AttackEffectTooltipString
{
    public              int TooltipID;
    public              string Parameter;

    public AttackEffectTooltipString(int id, string param)
    {
        this.TooltipID = id;
        this.Parameter = param;
    }
}

[System.Serializable]
public class CardSlot
{
    public enum SlotType
    {
        DefensiveSlot,
        OffensiveSlot,
        AssignableSlot
    }

    public SlotType Type;
    public bool     OnDeck;
    public int      ActorIndex;
    public int      Index;
    public List<GameObject> SlotObjects;
}

[System.Serializable]
public class ActorCategory
{
    public NewCombatActorSpec.ActorCategory Category;
    public int GuiIndex;
}

[System.Serializable]
public class ActorCardInfo
{
    public      int     CardIndex;
    public      Color   Color;
    public      string  ColorParamName;
}

[System.Serializable]
public class NewCombatAnimationInstance
{
    public GUIComponent Component;
    public string TriggerName;
    public bool Started;
    public NewCombatEffect Effect;

    /// <summary>
    /// Started is the only field set here; Component, TriggerName and Effect stay null until filled
    /// in.
    /// </summary>
    public NewCombatAnimationInstance()
    {
        Started = false;
    }
}

[System.Serializable]
public class ParentActorTransform
{
    public int                          parentIndex;
    public int                          parentsCount;
    public bool                         onSea;
    public NewCombatManager.CombatSide  side;
    public GameObject                   Object;
}

/// <summary>
/// Same fields as ParentActorTransform except side.
/// </summary>
[System.Serializable]
public class DeployActorTransform
{
    public int parentIndex;
    public int parentsCount;
    public bool onSea;
    public GameObject Object;
}

[System.Serializable]
public class ChildActorTransform
{
    public int parentIndex;
    public int childIndex;
    public GameObject Object;
}

[System.Serializable]
public class EffectSpecialCase
{
    public NewCombatEffectSpec.EffectType2          Effect;
    public Combat2GUIManager.SpecialInputCaseType   SpecialCase;
}

[System.Serializable]
public class CombatBackground
{
    public bool OnSea;
    public NewCombatConditionPot.ConditionPot Condition;
    public GameObject GameObject;
}

[System.Serializable]
public class CommandZOrder
{
    public int IndexSelected;
    public List<int> ZOrders;
}
