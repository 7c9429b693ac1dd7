/*
 * Serializable sound specs. A CombatSoundSpec gives the trigger and multiplicity that select it,
 * the CombatSoundType to play, an extra delay, and CombatSoundFilter entries that must all pass.
 * Each filter names a FilterType, optional Issuer or Target modifiers used by the actor and
 * category checks, and integer parameters that are cast to the enum that filter expects.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CombatSoundFilter {
    // Inner filtering
    public CombatSoundSpec.FilterType Filter;
    public List< CombatSoundSpec.FilterModifierType > Modifiers;
    public List< int > FilterParams;

}

[System.Serializable]
public class CombatSoundSpec {
    public enum TriggerType {
        OnStart,
        OnEnd,
    }

    public enum MultiplicityType {
        Single,
        Multiple,
        /// <summary>
        /// All specs serve as the fallback when no spec of the wanted Single or Multiple kind is
        /// found.
        /// </summary>
        All,
    }
    
    /// <summary>
    /// Each value selects the CombatSoundController filter callback of the same suffix.
    /// </summary>
    public enum FilterType
    {
        Actor,
        Category,
        Status,
        Command,
        Encounter,
        Result,
        Round,
        EffectSource,
    }

    public enum FilterModifierType {
        Issuer,
        Target,
    }

    public TriggerType Trigger;
    public MultiplicityType Multiplicity;
    
    public CombatSoundController.CombatSoundType SoundType;
    public float Delay;

    // Outer filtering
    public List< CombatSoundFilter > Filters;
}
