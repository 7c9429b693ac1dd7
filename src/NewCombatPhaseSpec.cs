/*
 * Serializable data that pairs a combat result and round with the effect types listed for their
 * start and end.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable()]
public class NewCombatPhaseSpec
{
    public NewCombatManager.CombatResult Phase;
    public NewCombatManager.CombatRound Round;
    public List<NewCombatEffectSpec.EffectType2> EffectsStart;
    public List<NewCombatEffectSpec.EffectType2> EffectsEnd;
    
    public NewCombatPhaseSpec()
    {

    }
}
