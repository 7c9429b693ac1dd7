/*
 * Holds a command category and its base effects.
 */
using System;
[System.Serializable]
public class NewCombatCommandCategorySpec {
    public CommandCategory Category;
    public NewCombatEffectWithTarget[] BaseEffects_OLD;

    public enum CommandCategory { Attack, Action, Instant }
}
