/*
 * Writes each tutorial item as a headerless row of name, title, escaped description and goal
 * texts.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TutorialExporter : MonoBehaviour
{
    public TutorialManager Tutorial;
    public string CsvFileName;

    string GetRowString(TutorialItem item)
    {
        // Line breaks become a literal \n and \r so the row stays on one line. Goal texts are
        // appended unescaped as extra columns.
        var str = item.Name + ";" + item.Title + ";" + item.Description.Replace("\n", "\\n").Replace("\r", "\\r");
        foreach (var goalText in item.GoalTexts)
        {
            str += ";" + goalText;
        }
        return str;
    }

    [ContextMenu("Export")]
    void Export()
    {
        var strings = new List<string>();
        foreach (var item in Tutorial.Items)
        {
            strings.Add(GetRowString(item));
        }
        var csv = Utils.GetCSVFromStrings(strings);
        File.WriteAllText(CsvFileName, csv);
    }
}
