/*
 * Exports each outcome spec of the assigned combat specs as a "Victory;Name;Description" row under
 * a header, written through Utils.GetCSVFromStrings to CsvFileName.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CombatVictoryConditionExporter : MonoBehaviour
{
    public string CsvFileName;
    public NewCombatSpecs CombatSpecs;

    string GetVictoryString(NewCombatOutcomeSpec spec)
    {
        string str = spec.Victory + ";" + spec.Name + ";" + spec.Description;
        return str;
    }

    [ContextMenu("Export")]
    void Export()
    {
        var strings = new List<string>();
        strings.Add("VictoryType;Name;Description");

        foreach (var spec in CombatSpecs.OutcomeSpecs)
        {
            strings.Add(GetVictoryString(spec));
        }
        var csv = Utils.GetCSVFromStrings(strings);
        File.WriteAllText(CsvFileName, csv);
    }

    /// <summary>
    /// Awake destroys the whole GameObject, including any other components on it, so the exporter
    /// does not stay in a running scene.
    /// </summary>
    void Awake()
    {
        Destroy(this.gameObject);
    }
}
