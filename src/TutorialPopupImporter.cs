/*
 * Reads the popup table back, finds each item by popup type and index, and overwrites its subtitle
 * and description.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class TutorialPopupImporter : MonoBehaviour
{
    public TutorialPopupManager TutorialManager;
    public string CsvFileName;

    [ContextMenu("Import")]
    void Import()
    {
        var csv = File.ReadAllText(CsvFileName);
        var grid = csv.SplitCsvGrid();
        // Starts at 0 because the exporter writes no header row.
        for (int i = 0; i < grid.GetUpperBound(1); i++)
        {
            // Enum.Parse and int.Parse throw on a value that does not parse, and First throws when
            // no item has that type and index pair.
            var popupType = (TutorialPopupManager.TutorialPopupType)Enum.Parse(typeof(TutorialPopupManager.TutorialPopupType), grid[0, i]);
            var index = int.Parse(grid[1, i]);
            var item = TutorialManager.Items.First(it => it.PopupType == popupType && it.PopupIndex == index);
            item.Subtitle = grid[2, i];
            item.Description = grid[3, i].Replace("\\n", "\n").Replace("\\r", "\r");
        }
    }
}
