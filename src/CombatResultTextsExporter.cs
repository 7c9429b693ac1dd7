/*
 * Writes the combat result popup texts from the shared combat GUI singleton into a
 * semicolon-separated table. Export starts the list with a header row, turns each results spec
 * into one row through GetResultString, and passes the list to Utils.GetCSVFromStrings before
 * writing it to CsvFileName.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CombatResultTextsExporter : MonoBehaviour
{
    public string CsvFileName;

    string GetResultString(CombatResultsSpec spec)
    {
        string str =
            spec.EndPopupName + ";";
        // An empty array still adds its ";", so every later column keeps its place.
        if (spec.EnemyCategories.Length == 0)
            str += ";";
        // Categories are joined with "/", and the last one closes the column with ";". For
        // example, two categories A and B give "A/B;".
        for (int i = 0; i < spec.EnemyCategories.Length; i++)
        {
            str += spec.EnemyCategories[i].ToString();
            if (i < spec.EnemyCategories.Length - 1)
                str += "/";
            else
                str += ";";
        }
        if (spec.EnemyActors.Length == 0)
            str += ";";
        for (int i = 0; i < spec.EnemyActors.Length; i++)
        {
            str += spec.EnemyActors[i].ToString();
            if (i < spec.EnemyActors.Length - 1)
                str += "/";
            else
                str += ";";
        }
        // The description is the last column, so no separator follows it.
        str +=
            spec.EndPopupTitle + ";" +
          spec.EndPopupDescription;
        return str;
    }

    [ContextMenu("Export")]
    void Export()
    {
        var strings = new List<string>();
        strings.Add("ResultType;EnemyCategories;EnemyActors;PopupTitle;PopupDescription");

        foreach (var spec in Singleton<CombatGUISingleton>.Instance.CombatResultsSpecs)
        {
            strings.Add(GetResultString(spec));
        }
        var csv = Utils.GetCSVFromStrings(strings);
        File.WriteAllText(CsvFileName, csv);
    }
}
