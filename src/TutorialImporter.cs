/*
 * Writes title and description back into the item whose Name matches column 0 and ignores the
 * goal-text columns.
 */
using System.IO;
using System.Linq;
using UnityEngine;

public class TutorialImporter : MonoBehaviour
{
    public TutorialManager Tutorial;
    public string CsvFileName;

    [ContextMenu("Import")]
    void Import()
    {
        var csv = File.ReadAllText(CsvFileName);
        var grid = csv.SplitCsvGrid();
        // Starts at 0 because the exporter writes no header row.
        for (int i = 0; i < grid.GetUpperBound(1); i++)
        {
            var id = grid[0, i];
            // First throws if a row names an item that is not in Tutorial.Items.
            var item = Tutorial.Items.First(it => it.Name == id);
            item.Title = grid[1, i];
            item.Description = grid[2, i].Replace("\\n","\n").Replace("\\r","\r");
        }
    }
}
