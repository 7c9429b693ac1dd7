/*
 * Splits event texts into one semicolon-separated table per event subcategory. Export walks every
 * event in Manager and emits a title row, one row per option, rows for non-empty tooltips and one
 * row per non-empty outcome popup text. Each row's middle column comes from the
 * EventsStringTypeSpec with the matching StringType, with the option and outcome indices filled
 * into its TextPattern. Specs that collected no rows write no file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

[Serializable]
public class EventSubCategoryExportSpec
{
    public EventSubCategory.SubCategoryType Subcategory;
    public List<string> SingleEventsToExclude;
    public string CsvFileName;

    /// <summary>
    /// Filled during Export and kept out of serialization. Null means the subcategory got no rows
    /// in this run.
    /// </summary>
    [NonSerialized]
    public List<string> OutCsvRows;
}

public class EventCsvRow
{
    public string EventID;
    public EventsExporter.EventsStringType StringType;
    public int[] StringTypeIndices;
    public string Text;
}

[Serializable]
public class EventsStringTypeSpec
{
    public EventsExporter.EventsStringType StringType;
    public string TextPattern;
    /// <summary>
    /// The indices fill the placeholders in order. For example, a pattern "Opt{0}_{1}" with indices
    /// {2, 0} gives "Opt2_0". An empty array suits a pattern with no placeholders.
    /// </summary>
    public string GetStringTypeString(int[] indexes)
    {
        var toInsert = indexes.Select(i => i.ToString()).ToArray();
        return string.Format(TextPattern, toInsert);
    }
}

public class EventsExporter : MonoBehaviour
{
    public enum EventsStringType
    {
        EventTitle,
        EventOptionText,
        EventOptionTooltipActive,
        EventOptionTooltipInactive,
        EventOptionEffect
    }

    public EventSubCategoryExportSpec[] Specs;
    public EventsStringTypeSpec[] StringTypeSpecs;
    public EventsData Manager;

    string GetRowString(EventCsvRow row)
    {
        // First throws when no spec exists for the row's type, so StringTypeSpecs needs an entry
        // for every type that Export emits.
        var typeSpec = StringTypeSpecs.First(s => s.StringType == row.StringType);
        return row.EventID + ";" + typeSpec.GetStringTypeString(row.StringTypeIndices) + ";" + row.Text;
    }

    [ContextMenu("Export")]
    void Export()
    {
        // One row object is reused for all rows. Every field is set again before each GetRowString
        // call, which turns the row into a string at once.
        var row = new EventCsvRow();
        foreach (var s in Specs)
            s.OutCsvRows = null;
        foreach (var ev in Manager.Events)
        {
            // Events whose subcategory has no spec appear in no file. If two specs share a
            // subcategory, only the first one gets rows.
            var spec = Specs.FirstOrDefault(s => s.Subcategory == ev.SubCategory);
            if (spec == null)
                continue;
            if (spec.SingleEventsToExclude.Contains(ev.ID))
                continue;
            // Rows keep adding to the same list, which is reset at the start of each Export.
            if (spec.OutCsvRows == null)
                spec.OutCsvRows = new List<string>();

            //Description
            row.EventID = ev.ID;
            row.StringType = EventsStringType.EventTitle;
            row.StringTypeIndices = new int[0];
            row.Text = ev.Description;
            spec.OutCsvRows.Add(GetRowString(row));

            for (int i = 0; i < ev.Options.Length; i++)
            {
                row.StringType = EventsStringType.EventOptionText;
                row.StringTypeIndices = new[] { i };
                row.Text = ev.Options[i].Description;
                spec.OutCsvRows.Add(GetRowString(row));

                // Tooltips are exported only when non-empty. Their line breaks become a literal
                // backslash-n so the row stays on one line, and EventsImporter turns them back.
                if (ev.Options[i].ActiveTooltip != string.Empty)
                {
                    row.StringType = EventsStringType.EventOptionTooltipActive;
                    row.StringTypeIndices = new[] { i };
                    row.Text = ev.Options[i].ActiveTooltip.Replace("\n", "\\n");
                    spec.OutCsvRows.Add(GetRowString(row));
                }
                if (ev.Options[i].InactiveTooltip != string.Empty)
                {
                    row.StringType = EventsStringType.EventOptionTooltipInactive;
                    row.StringTypeIndices = new[] { i };
                    row.Text = ev.Options[i].InactiveTooltip.Replace("\n", "\\n");
                    spec.OutCsvRows.Add(GetRowString(row));
                }

                // Effect rows carry two indices, option first and outcome second. For example,
                // outcome 1 of option 0 gets {0, 1}.
                for (int j = 0; j < ev.Options[i].Outcomes.Length; j++)
                {
                    if (ev.Options[i].Outcomes[j].Popup2Description != string.Empty)
                    {
                        row.StringType = EventsStringType.EventOptionEffect;
                        row.StringTypeIndices = new[] { i, j };
                        row.Text = ev.Options[i].Outcomes[j].Popup2Description;
                        spec.OutCsvRows.Add(GetRowString(row));
                    }
                }
            }
        }
        // No header row is added here, so each file holds only its subcategory's data rows.
        foreach (var spec in Specs)
        {
            if (spec.OutCsvRows == null)
                continue;
            var csv = Utils.GetCSVFromStrings(spec.OutCsvRows);
            File.WriteAllText(spec.CsvFileName, csv);
        }
    }

    [ContextMenu("Add Default Export Specs")]
    void AddDefaultSpecs()
    {
        var specs = new List<EventSubCategoryExportSpec>();
        var subcategories = (EventSubCategory.SubCategoryType[])Enum.GetValues(typeof(EventSubCategory.SubCategoryType));
        foreach (var category in subcategories)
        {
            var spec = new EventSubCategoryExportSpec();
            spec.Subcategory = category;
            spec.SingleEventsToExclude = new List<string>();
            // File names follow the enum name. For example, a value Foo gives "FooEvents.csv".
            spec.CsvFileName = category.ToString() + "Events.csv";
            specs.Add(spec);
        }

        // Replaces any existing specs along with their exclusion lists.
        Specs = specs.ToArray();
    }
}
