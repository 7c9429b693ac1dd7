/*
 * Pairs a prerequisite kind with its integer parameters.
 */
using System;
using System.Collections.Generic;
[System.Serializable]
public class NewCombatCommandPrerequisite
{
    public NewCombatPrerequisiteSpec.PrerequisiteType Prerequisite;
    public NewCombatPrerequisiteSpec.PrerequisiteType2 Prerequisite2;
    public List<int> Parameters;

    /// <summary>
    /// Copies Prerequisite2 and a new Parameters list; Prerequisite keeps its default value.
    /// </summary>
    public NewCombatCommandPrerequisite(NewCombatCommandPrerequisite other)
    {
        this.Prerequisite2 = other.Prerequisite2;
        this.Parameters = new List<int>(other.Parameters);
    }
}
