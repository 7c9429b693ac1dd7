/*
 * Writes each tutorial popup as a headerless row of type, index, subtitle and escaped description.
 * TutorialPopupImporter uses the type and index pair to find the item again.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TutorialPopupExporter : MonoBehaviour
{
    public TutorialPopupManager TutorialManager;
    public string CsvFileName;

	string GetRowString(TutorialPopupItem item)
    {
        // Escaping \n and \r keeps each row on one line.
        return item.PopupType.ToString() + ";" + item.PopupIndex.ToString() +";"+ item.Subtitle + ";" + item.Description.Replace("\n", "\\n").Replace("\r", "\\r");
    }

    [ContextMenu("Export")]
    void Export()
    {
        var strings = new List<string>();
        foreach (var item in TutorialManager.Items)
        {
            strings.Add(GetRowString(item));
        }
        var csv = Utils.GetCSVFromStrings(strings);
        File.WriteAllText(CsvFileName, csv);
    }

}
