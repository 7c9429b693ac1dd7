/*
 * Wraps one combat modifier with a ForCauser flag for status use.
 */
using UnityEngine;
using System;

[System.Serializable()]
public class NewCombatStatusModifier
{
    public NewCombatModifier Modifier;

    public bool ForCauser;

    public NewCombatStatusModifier()
    {

    }
}
