/*
 * Reads the per-subcategory event tables back and writes their texts into the matching events in
 * Manager. For each row, Import takes the event ID from column 0 and classifies column 1 with the
 * first RegexSpecs pattern that matches. It stores that match, the column 2 text and the event in
 * private fields, then invokes the UnityEvent of the first Processor with that StringType. The
 * parameterless public Process_ methods can serve as those listeners and read the stored fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class EventStringRegexParam
{
    public EventsStringRegexSpec.EventStringParamType ParamType;
    /// <summary>
    /// Index of the capture group whose digits become the parameter value.
    /// </summary>
    public int RegexGroup;
}

[Serializable]
public class EventsStringRegexSpec
{
    public enum EventStringParamType
    {
        Option,
        Effect
    }
    public EventsExporter.EventsStringType StringType;
    public string Regex;
    public EventStringRegexParam[] Parameters;
}

public class EventStringRegexMatchParam
{
    public EventsStringRegexSpec.EventStringParamType ParamType;
    public int ParamValue;
}

/// <summary>
/// Matches a string to EventsStringType and parameter-value index
/// </summary>
public class EventStringRegexMatch
{
    public EventsExporter.EventsStringType StringType;
    public EventStringRegexMatchParam[] Parameters;
}

[Serializable]
public class EventStringTypeProcessor
{
    public EventsExporter.EventsStringType StringType;
    public UnityEvent Processor;
}

public class EventsImporter : MonoBehaviour
{
    public EventsData Manager;
    public string[] CsvFiles;
    //Handles only strings that have directly corresponding types
    public EventsStringRegexSpec[] RegexSpecs;
    public EventStringTypeProcessor[] Processor;

    /// <summary>
    /// Returns null when no pattern matches. int.Parse throws if the chosen group is not a number.
    /// For example, if group 1 captures "3", an Option parameter gets the value 3.
    /// </summary>
    EventStringRegexMatch EventStringMatch(string str)
    {
        foreach (var regexSpec in RegexSpecs)
        {
            var match = Regex.Match(str, regexSpec.Regex);
            if (match != null && match.Success)
            {
                var stringMatch = new EventStringRegexMatch();
                stringMatch.StringType = regexSpec.StringType;

                var parameters = new List<EventStringRegexMatchParam>();
                foreach (var paramMatchRegex in regexSpec.Parameters)
                {
                    var param = new EventStringRegexMatchParam();
                    param.ParamType = paramMatchRegex.ParamType;
                    param.ParamValue = int.Parse(match.Groups[paramMatchRegex.RegexGroup].Value);
                    parameters.Add(param);
                }
                stringMatch.Parameters = parameters.ToArray();
                return stringMatch;
            }
        }
        return null;
    }

    /// <summary>
    /// These methods read in_Match, in_String and inout_Event, so they only make sense right after
    /// Import has set them for the current row.
    /// </summary>
    public void Process_EventTitle()
    {
        inout_Event.Description = in_String;
    }

    public void Process_EventOptionText()
    {
        inout_Event.Options[in_Match.Parameters.First(p => p.ParamType == EventsStringRegexSpec.EventStringParamType.Option).ParamValue].Description = in_String;
    }

    public void Process_EventOptionTooltipActive()
    {
        // Undoes the exporter's escaping of line breaks in tooltips.
        inout_Event.Options[in_Match.Parameters.First(p => p.ParamType == EventsStringRegexSpec.EventStringParamType.Option).ParamValue].ActiveTooltip = in_String.Replace("\\n", "\n");
    }

    public void Process_EventOptionTooltipInactive()
    {
        inout_Event.Options[in_Match.Parameters.First(p => p.ParamType == EventsStringRegexSpec.EventStringParamType.Option).ParamValue].InactiveTooltip = in_String.Replace("\\n", "\n");
    }

    public void Process_EventOptionEffect()
    {
        // Needs both an Option and an Effect parameter, because First throws when either one is
        // missing.
        inout_Event.Options[in_Match.Parameters.First(p => p.ParamType == EventsStringRegexSpec.EventStringParamType.Option).ParamValue].Outcomes[in_Match.Parameters.First(p => p.ParamType == EventsStringRegexSpec.EventStringParamType.Effect).ParamValue].Popup2Description = in_String;
    }


    /// <summary>
    /// Per-row state shared between Import and the processors, overwritten on every row.
    /// </summary>
    private EventStringRegexMatch in_Match;
    private string in_String;
    private EventInfo2 inout_Event;

    [ContextMenu("Import")]
    void Import()
    {
        foreach (var csvFile in CsvFiles)
        {
            var csv = File.ReadAllText(csvFile);
            var grid = csv.SplitCsvGrid();
            // The grid is indexed column first and row second. Rows start at 0 because
            // EventsExporter writes no header.
            for (int i = 0; i < grid.GetUpperBound(1); i++)
            {
                var eventId = grid[0, i];
                // If no pattern matches, stringMatch is null, and reading its StringType in the
                // Processor lookup below throws.
                var stringMatch = EventStringMatch(grid[1, i]);
                // First throws for an ID that is not in Manager.Events.
                var ev = Manager.Events.First(e => e.ID == eventId);

                in_Match = stringMatch;
                in_String = grid[2, i];
                inout_Event = ev;
                // The fields must be set before Invoke because the listeners read them.
                Processor.First(p => p.StringType == stringMatch.StringType).Processor.Invoke();
            }
        }
    }

    [ContextMenu("Fix Quotes")]
    void FixQuotes()
    {
        // Only descriptions are trimmed. For example, "\"Hi\"" becomes "Hi", while a single quote
        // character is left as it is.
        foreach (var ev in Manager.Events)
        {
            //Remove surrounding double quotes
            if (ev.Description.Length >= 2 && ev.Description[0] == '\"' && ev.Description[ev.Description.Length - 1] == '\"')
                ev.Description = ev.Description.Substring(1, ev.Description.Length - 2);
        }
    }
}
