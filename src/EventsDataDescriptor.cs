/*
 * Fills an EventsData component from CSV text assets and can turn its events back into CSV text.
 * LoadFromCSV reads the spec tables first, because GetEventsFromCSV checks each parameter row
 * against those specs, then categories, sub-categories, strings and finally events.
 * GetCSVStringFromEvents and GetEventsFromCSV share one row layout: four event cells, then an item
 * name and its values, with items in a fixed order that the reader relies on to attach each row to
 * the right event, option or outcome. IsEventListChanged compares a fresh serialization of the
 * database with the Events asset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

#region Editor Data Structures
/// <summary>
/// Gives a category its image; LoadFromCSV copies it onto the category and uses it as the fallback
/// icon for that category's sub-categories.
/// </summary>
[System.Serializable]
public class EventCategoryImage
{
	public EventCategory.CategoryType Category;
	public Sprite Image;
}

/// <summary>
/// Image for one sub-category, taking priority over its category's image.
/// </summary>
[System.Serializable]
public class EventSubCategoryImage
{
	public EventSubCategory.SubCategoryType SubCategory;
	public Sprite Image;
}
#endregion Editor Data Structures

public class EventsDataDescriptor : MonoBehaviour
{
	// Saved events data
	public EventsData EventsDatabase;
	
	// Event Prerequisites
	public TextAsset EventPrerequisitesSpec;
	
	// Event Chances
	public TextAsset EventChancesSpec;
	
	// Event Effects
	public TextAsset EventEffectsSpec;
	
	// Event Categories
	public TextAsset EventCategories;
	
	// Event Sub-Categories
	public TextAsset EventSubCategories;

	// Events
	public TextAsset Events;

	public TextAsset EventsOut;
	
	// Event strings
	public TextAsset EventsEffectStrings;
	
	/// <summary>
	/// Read after a header row as two columns: target name, then its tooltip text.
	/// </summary>
	public TextAsset EventsTargetStrings;

	/// <summary>
	/// Needs an entry for every category that has a sub-category without its own image, since the
	/// icon lookup uses First.
	/// </summary>
	public List<EventCategoryImage> CategoryImages;

	public List<EventSubCategoryImage> SubCategoryImages;

	#region editor-related methods
	private Sprite GetSprite(Texture2D baseTexture, int index)
	{
		return null;
	}

	private Sprite GetEventSubCategoryIcon(EventSubCategory.SubCategoryType subCategory, EventCategory.CategoryType category)
	{
		// The sub-category override wins; otherwise the category image is used, and First throws
		// InvalidOperationException when CategoryImages lacks that category.
		EventSubCategoryImage overrideImage = SubCategoryImages.FirstOrDefault(s => s.SubCategory == subCategory);
		if (overrideImage != null)
		{
			return overrideImage.Image;
		}
		
		return CategoryImages.First(c => (c.Category == category)).Image;
	}
	
	private List<Type> GetEditorParamsSpec<Type, TypeEnum>(string[,] csv)
		where Type : DBEditorParamsSpec<TypeEnum>, new()
		where TypeEnum : struct, System.IConvertible
	{
		// The loop named col walks the grid's second index, the one LoadFromCSV steps through as
		// rows, and the loop named row walks the first, so each spec comes from one entry of the
		// second index after the header at 0: a type name, then alternating editor header and
		// source type cells up to the first empty cell.
		List<Type> retList = new List<Type>();
		
		// Grab headers in correct format
		for (int col=1; col < csv.GetUpperBound(1); col++)
		{
			bool isValueHeader = true;
			
			Type newParam = new Type();
			
			// Enum.Parse ignores case but throws on a name the enum does not define, which stops
			// the whole load.
			TypeEnum type = (TypeEnum)System.Enum.Parse(typeof(TypeEnum), csv[0, col], true);
			
			newParam.Type = type;
			
			List<string> valueList = new List<string>();
			List<string> headerList = new List<string>();
					
			for(int row=1; row <= csv.GetUpperBound(0); row++)
			{
				string currString = csv[row,col];

				if (currString == string.Empty)
				{
					// End of this type, move on to next type
					break;				
				}
				
				// Odd cells are headers and even cells source types; e.g. cells A, t1, B, t2 give
				// headers [A, B] and source types [t1, t2], while a trailing header with no type
				// leaves one more header than types.
				if (isValueHeader)
				{
					headerList.Add(currString);
				}
				else
				{
					valueList.Add(currString);
				}
				
				isValueHeader = !isValueHeader;
			}
			
			newParam.sourceTypes = valueList;
			newParam.EditorHeaders = headerList.ToArray();
			
			retList.Add (newParam);
		}
		
		return retList;
	}
	
	private Type GetParametersFromCSV<Type, Spec, SpecEnum> (string[,] csv, Spec[] specs, int col, int row) 
		where Type : DBParams<Spec, SpecEnum>, new() 
		where Spec : DBParamsSpec<SpecEnum>, new() 
		where SpecEnum : struct, System.IConvertible
	{
		// Reads one parameter from cell (col, row) onward: the first non-empty cell names the type
		// and the following cells are its values, as many as the matching spec has source types.
		Type retParam = null;
		
		SpecEnum type = (SpecEnum)System.Enum.ToObject(typeof(SpecEnum), 0);
		int valueNum = 0;
		
		List<string> valueList = null;
		
		Spec foundSpec = null;
		
		for(int currCol=col; currCol <= csv.GetUpperBound(0); currCol++)
		{
			string currString = csv[currCol,row];

			// An empty cell ends the parameter; meeting one before any header makes the method
			// return null.
			if (string.IsNullOrEmpty(currString))
			{
				// No more params to find, return.
				break;
			}
			else
			{
				if (retParam == null)
				{
					// First entry should be header					
					if (!System.Enum.IsDefined(typeof(SpecEnum), currString))
					{
						// Reached when the header matches no enum name exactly: IsDefined, unlike
						// the Parse below, is case-sensitive.
						Debug.LogError("Parameter header " + currString + "not recognised");
						return null;

					}
					type = (SpecEnum)System.Enum.Parse(typeof(SpecEnum), currString, true);

							
					retParam = new Type();
					retParam.Type = type;
					
					valueList = new List<string>();
					
					// Takes the first spec with this type; with none the parameter is rejected.
					for (int i=0; i<specs.Length; i++)
					{
						if (specs[i].Type.Equals(type))
						{
						 	foundSpec = specs[i];
						 	break; 
						}
					}

					if (foundSpec == null)
					{
						Debug.LogError("No spec found for parameter header " + currString);
						return null;
					}
				}
				else
				{
					int numValues = foundSpec.sourceTypes.Count;
				
					// A value that fails to convert to its source type is only logged and is still
					// stored below.
					if (Utils.ConvertValue(currString, Utils.ParseType(foundSpec.sourceTypes[valueNum])) == null)
					{
						Debug.LogError("Unable convert value: " + currString + " to type: " + foundSpec.ParametersTypes[valueNum].ToString());
					}

					valueList.Add(currString);

					// Returns as soon as the spec's count is reached; e.g. with two source types,
					// cells Type, v1, v2, v3 give [v1, v2] and v3 is not read.
					if (valueNum == numValues-1)
					{
						retParam.sourceParams = valueList;
						return retParam;
					}
					else
					{
						valueNum++;
					}
				}
			}
		}
		
		// When the cells end before the count is reached, the parameter keeps its type but gets an
		// empty source list, and the values read so far are not kept.
		if (retParam == null)
		{
			return null;
		}
		retParam.sourceParams = new List<string>();
		return retParam;
	}
	
	string GetCSVStringFromEvents()
	{
		// Each inner list becomes one CSV row. An event's first row starts with its four event
		// cells and later rows with four empty ones, so an item name always sits in column 4 and
		// its values from column 5, the layout GetEventsFromCSV reads back.
		List<List<string>> bigList = new List<List<string>>();
		
		foreach (EventInfo2 newEvent in EventsDatabase.Events)
		{
			List<string> lineList = new List<string>();
			
			//"id", "description", "subCategory", "onlyChain"
			lineList.Add(newEvent.ID);
			lineList.Add(newEvent.Description);
			lineList.Add(newEvent.SubCategory.ToString());
			lineList.Add(newEvent.OnlyInChains.ToString());
			
			// Lets the event's first item share the event row instead of starting a new one.
			bool firstLine = true;
			foreach (EventPrerequisite2 prerequisite in newEvent.Prerequisites)
			{
				if (!firstLine)
				{
					lineList = new List<string>();
					lineList.AddRange(new string[]{string.Empty, string.Empty, string.Empty, string.Empty});
				}
				
				lineList.Add("Prerequisite");
				// "itemType;"val1";"val2"...
				prerequisite.ToStringList(ref lineList);
				bigList.Add(lineList);
				
				firstLine = false;
			}
			
			// A mark can share the event's first row only when
			// there are no prerequisites.
			foreach (EventMark mark in newEvent.Marks)
			{
				if (!firstLine)
				{
					lineList = new List<string>();
					lineList.AddRange(new string[]{string.Empty, string.Empty, string.Empty, string.Empty});
				}
				firstLine = false;
					
				
				lineList.Add("Mark");
				
				//"itemType;"marktype";"prerequisiteNum"
				lineList.Add(mark.Actor.ToString());
				lineList.Add(mark.PrerequisiteNum.ToString());
				
				bigList.Add(lineList);
			}
			
								
			// Options
			foreach (EventOption2 option in newEvent.Options)
			{
				option.ValidateMarks();
				
				if (!firstLine)
				{
					lineList = new List<string>();
					lineList.AddRange(new string[]{string.Empty, string.Empty, string.Empty, string.Empty});
				}

				// "itemType", "desc", "tooltipActive", "tooltipInactive"
				lineList.Add("Option");
				lineList.Add(option.Description);
				// Line breaks become the two characters \n so a tooltip stays within one cell;
				// GetEventsFromCSV turns them back.
				lineList.Add(option.ActiveTooltip.Replace("\n","\\n"));
				lineList.Add(option.InactiveTooltip.Replace("\n","\\n"));
				bigList.Add(lineList);
				firstLine = false;
				
				// The chance always takes the row straight after its Option.
				lineList = new List<string>();
				lineList.AddRange(new string[]{string.Empty, string.Empty, string.Empty, string.Empty});

				lineList.Add("Chance");
				// "itemType", "chanceType", "chanceVal1", "chanceVal2"...
				option.Chance.ToStringList(ref lineList);
				bigList.Add(lineList);
				
				// Prerequisites
				foreach (EventPrerequisite2 prerequisite in option.Prerequisites)
				{
					// Option items follow the Option row because the reader attaches each item to
					// the last option seen, not to the event.
					lineList = new List<string>();
					lineList.AddRange(new string[]{string.Empty, string.Empty, string.Empty, string.Empty});
					lineList.Add("Prerequisite");
					
					// "itemType;"val1";"val2"...
					prerequisite.ToStringList(ref lineList);
					
					bigList.Add(lineList);
				}

				
				// Outcomes
				foreach (EventOutcome outcome in option.Outcomes)
				{
					lineList = new List<string>();
					lineList.AddRange(new string[]{string.Empty, string.Empty, string.Empty, string.Empty});
					// "itemType", "popup2Desc" 
					lineList.Add("Outcome");
					lineList.Add(outcome.Popup2Description);
					bigList.Add(lineList);
					
					// Effects
					foreach (EventEffect2 effect in outcome.Effects)
					{
						// Effects follow their outcome because the reader adds each Effect to the
						// last Outcome read.
						lineList = new List<string>();
						lineList.AddRange(new string[]{string.Empty, string.Empty, string.Empty, string.Empty});
						// "itemType", "actor"
						lineList.Add("Effect");
						// The target fills column 5 before ToStringList appends type and values,
						// which is why the reader parses effect parameters from column 6.
						lineList.Add(effect.Target.ToString());
						
						// effectType, eff1, ... effN
						effect.ToStringList(ref lineList);
						bigList.Add(lineList);
					}
				}
				
				// Marks
				foreach (EventMark mark in option.Marks)
				{
					lineList = new List<string>();
					lineList.AddRange(new string[]{string.Empty, string.Empty, string.Empty, string.Empty});
					
					//"itemType;"marktype";"prerequisiteNum"
					lineList.Add("Mark");
					lineList.Add(mark.Actor.ToString());
					lineList.Add(mark.PrerequisiteNum.ToString());
					
					bigList.Add(lineList);
				}

				// Targets
				foreach (EventPrerequisiteTarget target in option.Targets)
				{
					lineList = new List<string>();
					lineList.AddRange(new string[]{string.Empty, string.Empty, string.Empty, string.Empty});
					
					//"itemType;"targettype";"prerequisiteNum"
					lineList.Add("Target");
					lineList.Add(target.Target.ToString());
					lineList.Add(target.PrerequisiteNum.ToString());
					
					bigList.Add(lineList);
				}
			}
		}
		
		return Utils.GetCSVFromLists(bigList);
	}
	
	/// <summary>
	/// Fills EventsDatabase from the tables: the spec tables through GetEditorParamsSpec, one
	/// category, sub-category or string a row after the header, and the Events table in the layout
	/// GetCSVStringFromEvents writes. Runs before EventsData.Init, which needs the specs' source
	/// types.
	/// </summary>
	[ContextMenu("Load events from CSV")]
	public void LoadFromCSV()
	{
		// Specs go first: GetEventsFromCSV below validates every parameter row against these
		// arrays.
		EventsDatabase.PrerequisiteSpecs = GetEditorParamsSpec<EventPrerequisiteSpec2, EventsData.EventPrerequisiteType>(EventPrerequisitesSpec.text.SplitCsvGrid()).ToArray();
		EventsDatabase.ChanceSpecs = GetEditorParamsSpec<EventChanceSpec, EventsData.EventChanceType>(EventChancesSpec.text.SplitCsvGrid()).ToArray();
		EventsDatabase.EffectSpecs = GetEditorParamsSpec<EventEffectSpec2, EventsData.EventEffectType>(EventEffectsSpec.text.SplitCsvGrid()).ToArray();

		string[,] csv = EventCategories.text.SplitCsvGrid();
		List<EventCategory> categories = new List<EventCategory>();
		// Starts at 1 to skip the header row; columns are type, special case and base chance, and
		// int.Parse throws on a non-numeric chance.
		for (int row = 1; row < csv.GetUpperBound(1); row++)
		{
			EventCategory category = new EventCategory();
			category.Type = (EventCategory.CategoryType)System.Enum.Parse(typeof(EventCategory.CategoryType), csv[0, row], true);
			category.SpecialCase = (EventCategory.SpecialCaseType)System.Enum.Parse(typeof(EventCategory.SpecialCaseType), csv[1, row], true);
			category.BaseChance = int.Parse(csv[2, row]);
			EventCategoryImage image = CategoryImages.FirstOrDefault(c => c.Category == category.Type);
			// A category with no listed image gets a null Image.
			category.Image = image != null ? image.Image : null;
			categories.Add(category);
		}
		EventsDatabase.Categories = categories.ToArray();

		csv = EventSubCategories.text.SplitCsvGrid();
		List<EventSubCategory> subCategories = new List<EventSubCategory>();
		// Columns are type, parent category and sleeping days; the icon prefers a sub-category
		// override over the parent's image.
		for (int row = 1; row < csv.GetUpperBound(1); row++)
		{
			EventSubCategory subCategory = new EventSubCategory();
			subCategory.Type = (EventSubCategory.SubCategoryType)System.Enum.Parse(typeof(EventSubCategory.SubCategoryType), csv[0, row], true);
			subCategory.Category = (EventCategory.CategoryType)System.Enum.Parse(typeof(EventCategory.CategoryType), csv[1, row], true);
			subCategory.SleepingDays = int.Parse(csv[2, row]);
			subCategory.Image = GetEventSubCategoryIcon(subCategory.Type, subCategory.Category);
			subCategories.Add(subCategory);
		}
		EventsDatabase.SubCategories = subCategories.ToArray();

		// Effect, special case, popup 2 text, tooltip text; an empty text is no entry.
		csv = EventsEffectStrings.text.SplitCsvGrid();
		List<EffectString> popup2Strings = new List<EffectString>();
		List<EffectString> tooltipStrings = new List<EffectString>();
		for (int row = 1; row < csv.GetUpperBound(1); row++)
		{
			// A row with both texts adds one entry to each list, both carrying that row's effect
			// and special case.
			for (int col = 2; col <= 3; col++)
			{
				if (csv[col, row] == string.Empty)
					continue;
				EffectString effectString = new EffectString();
				effectString.Effect = (EventsData.EventEffectType)System.Enum.Parse(typeof(EventsData.EventEffectType), csv[0, row], true);
				effectString.SpecialCase = (EffectString.SpecialCaseType)System.Enum.Parse(typeof(EffectString.SpecialCaseType), csv[1, row], true);
				effectString.Text = csv[col, row];
				(col == 2 ? popup2Strings : tooltipStrings).Add(effectString);
			}
		}
		EventsDatabase.Popup2EffectStrings = popup2Strings.ToArray();
		EventsDatabase.TooltipEffectStrings = tooltipStrings.ToArray();

		csv = EventsTargetStrings.text.SplitCsvGrid();
		List<TargetString> targetStrings = new List<TargetString>();
		for (int row = 1; row < csv.GetUpperBound(1); row++)
		{
			TargetString targetString = new TargetString();
			targetString.Target = (EventsData.EventTarget)System.Enum.Parse(typeof(EventsData.EventTarget), csv[0, row], true);
			targetString.Text = csv[1, row];
			targetStrings.Add(targetString);
		}
		EventsDatabase.TooltipTargetStrings = targetStrings.ToArray();

		// Loaded last, as its parameter rows are checked against the specs assigned above.
		EventsDatabase.Events = GetEventsFromCSV(Events.text.SplitCsvGrid()).ToArray();
	}

	/// <summary>
	/// Reads the rows GetCSVStringFromEvents writes: a row with an ID starts an event, and the item
	/// from column 4 on belongs to the event until its first Option, then to the last option (an
	/// Effect to its last Outcome).
	/// </summary>
	List<EventInfo2> GetEventsFromCSV(string[,] csv)
	{
		List<EventInfo2> events = new List<EventInfo2>();
		EventInfo2 newEvent = null;
		EventOption2 option = null;
		EventOutcome outcome = null;

		// Starts at row 0: GetCSVStringFromEvents writes no header row, so the first row already
		// holds an event.
		for (int row = 0; row < csv.GetUpperBound(1); row++)
		{
			// A non-empty ID cell starts a new event and clears the current option and outcome, so
			// Prerequisite and Mark rows go to the event until an Option row appears.
			if (csv[0, row] != string.Empty)
			{
				newEvent = new EventInfo2(csv[0, row], (EventSubCategory.SubCategoryType)System.Enum.Parse(typeof(EventSubCategory.SubCategoryType), csv[2, row], true));
				newEvent.Description = csv[1, row];
				// bool.Parse accepts the True or False that ToString wrote, in any case.
				newEvent.OnlyInChains = bool.Parse(csv[3, row]);
				events.Add(newEvent);
				option = null;
				outcome = null;
			}

			// Item names must match exactly; any other value, an empty cell included, adds
			// nothing.
			switch (csv[4, row])
			{
			case "Prerequisite":
				EventPrerequisite2 prerequisite = GetParametersFromCSV<EventPrerequisite2, EventPrerequisiteSpec2, EventsData.EventPrerequisiteType>(csv, EventsDatabase.PrerequisiteSpecs, 5, row);
				if (option != null)
					option.Prerequisites = option.Prerequisites.Concat(new[] { prerequisite }).ToArray();
				else
					newEvent.Prerequisites = newEvent.Prerequisites.Concat(new[] { prerequisite }).ToArray();
				break;
			case "Mark":
				EventMark mark = new EventMark();
				mark.Actor = (EventMark.ActorMarkType)System.Enum.Parse(typeof(EventMark.ActorMarkType), csv[5, row], true);
				mark.PrerequisiteNum = int.Parse(csv[6, row]);
				if (option != null)
					option.Marks = option.Marks.Concat(new[] { mark }).ToArray();
				else
					newEvent.Marks = newEvent.Marks.Concat(new[] { mark }).ToArray();
				break;
			case "Option":
				option = new EventOption2();
				option.Description = csv[5, row];
				option.ActiveTooltip = csv[6, row].Replace("\\n", "\n");
				option.InactiveTooltip = csv[7, row].Replace("\\n", "\n");
				newEvent.Options = newEvent.Options.Concat(new[] { option }).ToArray();
				outcome = null;
				break;
			case "Chance":
				// A later Chance row for the same option replaces the earlier one.
				option.Chance = GetParametersFromCSV<EventChance, EventChanceSpec, EventsData.EventChanceType>(csv, EventsDatabase.ChanceSpecs, 5, row);
				break;
			case "Outcome":
				outcome = new EventOutcome();
				outcome.Popup2Description = csv[5, row];
				option.Outcomes = option.Outcomes.Concat(new[] { outcome }).ToArray();
				break;
			case "Effect":
				EventEffect2 effect = GetParametersFromCSV<EventEffect2, EventEffectSpec2, EventsData.EventEffectType>(csv, EventsDatabase.EffectSpecs, 6, row);
				effect.Target = (EventsData.EventTarget)System.Enum.Parse(typeof(EventsData.EventTarget), csv[5, row], true);
				outcome.Effects = outcome.Effects.Concat(new[] { effect }).ToArray();
				break;
			case "Target":
				EventPrerequisiteTarget target = new EventPrerequisiteTarget();
				// Targets parse as EventOptionTarget, unlike effect targets, which use
				// EventTarget.
				target.Target = (EventsData.EventOptionTarget)System.Enum.Parse(typeof(EventsData.EventOptionTarget), csv[5, row], true);
				target.PrerequisiteNum = int.Parse(csv[6, row]);
				option.Targets = option.Targets.Concat(new[] { target }).ToArray();
				break;
			}
		}
		return events;
	}

	[ContextMenu("Save events to CSV")]
	public void SaveToCSV()
	{
	}

	public bool IsEventListChanged()
	{
		// Both sides go through the Utils CSV writers so their formatting matches, and every ';'
		// is removed from each before comparing; true means the database would serialize
		// differently from the Events asset.
		string eventsOutString = GetCSVStringFromEvents().Replace(";",string.Empty);
		string eventGridString = Utils.GetCSVFromArrays(Events.text.SplitCsvGrid()).Replace(";",string.Empty);
		bool result = eventsOutString != eventGridString;
		return result;
	}
#endregion
}
