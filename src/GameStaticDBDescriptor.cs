/*
 * Builds the game's static database from designer spreadsheets. FillDB is run from the component's
 * inspector context menu. It splits each assigned TextAsset into a column-by-row grid with
 * SplitCsvGrid, turns the rows into typed records and stores them on the GameStaticDB component of
 * the same GameObject. GetTypesFromCSV reads lists of typed specs, and GetParametersFromCSV reads
 * variable-length parameter runs in other sheets against those specs, so each spec list must be
 * built before the sheet that refers to it. Most tables use row 0 as a header, key/value sheets
 * read fixed cells, and a few quest and character sheets hold one record per block of rows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Holds the source assets in inspector fields. FillDB reads each asset's text directly, so every
/// field must be assigned and a GameStaticDB must sit on the same GameObject before the fill is
/// run.
/// </summary>
public class GameStaticDBDescriptor : MonoBehaviour {
  /// <summary>
  /// Spreadsheet exports that FillDB splits with SplitCsvGrid; the Classes asset holds the crew
  /// class table.
  /// </summary>
  public TextAsset Names;
  public TextAsset Nations;
  public TextAsset Classes;
  public TextAsset Cities;
  public TextAsset Professions;
  public TextAsset HarborTypes;
  /// <summary>
  /// Calendar sheet read at fixed cells rather than as a row table.
  /// </summary>
  public TextAsset CalendarInfo;
  public TextAsset ModifierTypes;
  public TextAsset ModifierClasses;
  public TextAsset ModifierParamsSpec;
  public TextAsset ModifierEffectsSpec;
  public TextAsset EventPrerequisitesSpec;
  public TextAsset EventOptionPrerequisitesSpec;
  public TextAsset EventConditionsSpec;
  public TextAsset EventEffectsSpec;
  public TextAsset EventCategories;
  public TextAsset EventSubCategories;
  public TextAsset Events;

  /// <summary>
  /// Captain and crew progression, skill, ship, upgrade and enemy tables.
  /// </summary>
  public TextAsset CaptainInfo;
  public TextAsset CrewInfo;
  public TextAsset SkillsInfo;
  public TextAsset Skills;
  public TextAsset SkillLevels;
  public TextAsset Ships;
  public TextAsset ShipQualities;
  public TextAsset ShipClasses;
  public TextAsset ShipCompartments;
  public TextAsset ShipCompartmentParams;
  public TextAsset UpgradeLevels;
  public TextAsset UpgradeTypes;
  public TextAsset Upgrades;
  /// <summary>
  /// Key/value sheet: values sit in column 1 and are read by row position starting at row 0.
  /// </summary>
  public TextAsset MoraleParams;
  public TextAsset Enemies;
  public TextAsset EnemyTypes;
  public TextAsset EnemySpecs;

  public TextAsset WhalingAreas;
  public TextAsset WhaleRoutes;

  /// <summary>
  /// Each trait row gives a spec, a crew parameter and a captain parameter; States rows are checked
  /// against the StateEffects specs.
  /// </summary>
  public TextAsset TraitParams;
  public TextAsset StateEffects;
  public TextAsset States;

  public TextAsset SeaAreas;

  /// <summary>
  /// News sheets for historical issues, gameplay headlines and their images, and the category
  /// display order.
  /// </summary>
  public TextAsset NewsHistory;
  public TextAsset NewsGameplay;
  public TextAsset NewsGameplayImages;
  public TextAsset NewsOrder;

  /// <summary>
  /// Name pools: pirate prefixes and postfixes, shipwreck names, and whale name prefixes keyed by
  /// sea area.
  /// </summary>
  public TextAsset PirateNames;
  public TextAsset ShipwreckNames;
  public TextAsset WhaleNamePrefixes;


  /// <summary>
  /// Quest list and quest categories that feed QuestsInfoDB.
  /// </summary>
  public TextAsset Quests;
  public TextAsset QuestCategories;

  /// <summary>
  /// Notification types, parameter specs, strings and threshold settings.
  /// </summary>
  public TextAsset Notifications;
  public TextAsset NotificationParameters;
  public TextAsset NotificationStrings;
  public TextAsset NotificationSettings;

  /// <summary>
  /// Tooltip rows keyed by a text id that is hashed into an int.
  /// </summary>
  public TextAsset Tooltips;

  public TextAsset Resources;
  public TextAsset Objects;

  /// <summary>
  /// Quest type specs and their strings, which are matched by type and number.
  /// </summary>
  public TextAsset QuestTypes;
  public TextAsset QuestStrings;


  /// <summary>
  /// Quest parameter sheets that are merged into one QuestsSpecsDB.
  /// </summary>
  public TextAsset QuestDeliveryParams;
  public TextAsset QuestMinorCreationParams;
  public TextAsset QuestSpecs;
  public TextAsset QuestParams;

  public TextAsset PirateSpecs;
  /// <summary>
  /// Block layout with five rows per quest pirate.
  /// </summary>
  public TextAsset QuestPirates;

  /// <summary>
  /// Block layouts with eleven rows per unique character and twelve rows per quest combat.
  /// </summary>
  public TextAsset UniqueCharacters;
  public TextAsset QuestCombats;

  public TextAsset GameOverTypes;
  public TextAsset GameOverCaptainTitles;
  public TextAsset GameOverParams;

  public TextAsset GenericPopups;

  public TextAsset SafeDockNames;
  public TextAsset SafeDockParams;

  public TextAsset FogOfWarParams;

  public TextAsset ShipwrightLevels;
  /// <summary>
  /// JSON text, not CSV; FillDB parses it with JsonUtility.
  /// </summary>
  public TextAsset DebugSettings;

  /// <summary>
  /// Source textures that the icon helpers pass to GetSprite.
  /// </summary>
  public Texture2D BaseSkillSprite;
  public Texture2D BaseIconsSprite;
  public Texture2D BaseEventCategoriesSprite;

  /// <summary>
  /// Sprites matched by their string ID against the image cells of the news sheets.
  /// </summary>
  public SpriteDBAsset[] SpriteAssets;

  /// <summary>
  /// Copied unchanged into ConfigDB by FillDB.
  /// </summary>
  public float MilesToUnits;

  Sprite GetSprite(Texture2D baseTexture, int index)
  {
    return null;
  }

  /// <summary>
  /// Skill icons use BaseSkillSprite as their source texture; the icon index cells of the crew
  /// class and captain sheets are passed here.
  /// </summary>
  Sprite GetSkillSprite(int index)
  {
    return GetSprite(BaseSkillSprite, index);
  }

  /// <summary>
  /// Modifier icons use the BaseIconsSprite texture with the given index.
  /// </summary>
  Sprite GetModifierIcon(int index)
  {
    return GetSprite(BaseIconsSprite, index);
  }

  /// <summary>
  /// Event category icons use the BaseEventCategoriesSprite texture with the given index.
  /// </summary>
  Sprite GetEventCategoryIcon(int index)
  {
    return GetSprite(BaseEventCategoriesSprite, index);
  }

  /// <summary>
  /// Reads a spec sheet in which each data row names an enum value in column 0 and lists the source
  /// type names of its parameters in the columns after it. Rows 1 up to but not including
  /// GetUpperBound(1) are read, and a row's type list stops at its first empty cell. For example, a
  /// row "X,int,float,," yields X with sourceTypes [int, float]. A row holding only a name yields
  /// an empty list, and GetParametersFromCSV treats that as a parameter with no values.
  /// </summary>
  List<Type> GetTypesFromCSV<Type, TypeEnum>(string[,] csv)
    where Type : DBParamsSpec<TypeEnum>, new()
    where TypeEnum : struct, IConvertible
  {
    List<Type> types = new List<Type>();

    for (int i = 1; i < csv.GetUpperBound(1); i++)
    {
      Type type = new Type();

      // The parse ignores case, but a name that is not a TypeEnum member throws and aborts the
      // whole fill.
      TypeEnum typeValue = (TypeEnum)Enum.Parse(typeof(TypeEnum), csv[0, i], true);
      type.Type = typeValue;

      List<string> sourceTypes = new List<string>();
      // Unlike the row loop, this column loop includes the last column index.
      for (int j = 1; j <= csv.GetUpperBound(0); j++)
      {
        string sourceType = csv[j, i];
        if (sourceType == string.Empty)
          break;

        sourceTypes.Add(sourceType);
      }
      type.sourceTypes = sourceTypes;

      types.Add(type);
    }

    return types;
  }

  /// <summary>
  /// Reads a horizontal run of parameters from one row, starting at column col. Each parameter is
  /// an enum name followed by as many value cells as its spec lists source types. Values are stored
  /// as raw strings in sourceParams, and their conversion is only checked here. nextCol returns the
  /// column where reading stopped: the first empty cell, the first cell that should be a name but
  /// is not one, or one past the last column.
  /// </summary>
  List<Type> GetParametersFromCSV<Type, Spec, SpecEnum> (string[,] csv, Spec[] specs, int col, int row, out int nextCol)
    where Type : DBParams<Spec, SpecEnum>, new()
    where Spec : DBParamsSpec<SpecEnum>, new()
    where SpecEnum : struct, IConvertible
  {
    List<Type> paramsList = new List<Type>();

    // This is overwritten before it is read, because only the value branch uses it and that branch
    // runs only after a name cell has set it.
    SpecEnum paramsType = (SpecEnum)Enum.ToObject(typeof(SpecEnum),0);
    // Position of the next expected value within the current parameter's source types; it goes
    // back to 0 each time a parameter is completed.
    int index = 0;
    // Null means the next cell must be a parameter name; non-null means values for that parameter
    // are still being collected.
    Type paramsValue = null;
    List<string> valuesList = null;

    int i = col;
    for (; i <= csv.GetUpperBound(0); i++)
    {
      string cellValue = csv[i, row];
      // A blank or missing cell ends the run, and a parameter that is still waiting for values at
      // that point is left out of the result.
      if (cellValue==null || cellValue == string.Empty)
        break;

      if (paramsValue == null)
      {
        // IsDefined is case-sensitive even though the parse below ignores case, so a name has to
        // match the enum spelling exactly. Any other text ends the run here.
        if (!Enum.IsDefined(typeof(SpecEnum), cellValue))
          break;
        paramsType = (SpecEnum)Enum.Parse(typeof(SpecEnum), cellValue, true);

        paramsValue = new Type();
        paramsValue.Type = paramsType;
        valuesList = new List<string>();

        Spec spec = null;
        // Linear search for the spec whose Type equals this parameter's type; the specs array
        // needs an entry for every name used in the sheet.
        for (int j = 0; j < specs.Length; j++)
        {
          if (specs[j].Type.Equals(paramsType))
          {
            spec = specs[j];
            break;
          }
        }
        // A spec with no source types completes its parameter at once with an empty value list, so
        // the next cell is read as a new name.
        if (spec.sourceTypes.Count == 0)
        {
          index = 0;
          paramsValue.sourceParams = valuesList;
          paramsList.Add(paramsValue);
          paramsValue = null;
        }
      }
      else
      {
        Spec spec = null;
        for (int j = 0; j < specs.Length; j++)
        {
          if (specs[j].Type.Equals(paramsType))
          {
            spec = specs[j];
            break;
          }
        }
        // Number of value cells this parameter takes; for example, 2 for a spec with sourceTypes
        // [int, float].
        int numValuesType = spec.sourceTypes.Count;

        // This only validates. A value that Utils.ConvertValue cannot convert to the named type is
        // logged as an error, but it is still stored below and reading goes on.
        if (Utils.ConvertValue(cellValue, Utils.ParseType(spec.sourceTypes[index])) == null)
          Debug.LogError("Unable convert value: "+cellValue+" to type: "+spec.ParametersTypes[index].ToString());

        valuesList.Add(cellValue);

        // Trace with sourceTypes [int, float]: the name cell leaves index at 0, the first value
        // moves index to 1, and the second value matches numValuesType-1 and closes the parameter,
        // so the next cell is expected to be a name again.
        if (index == numValuesType - 1)
        {
          index = 0;
          paramsValue.sourceParams = valuesList;
          paramsList.Add(paramsValue);
          paramsValue = null;
        }
        else
        {
          index++;
        }

      }
    }

    // Column of the cell that stopped the loop, so a caller can keep reading the same row after
    // the parameters.
    nextCol = i;

    return paramsList;
  }

  /// <summary>
  /// Builds one historical headline from the title in startColumn and the category in the next
  /// column. An empty category becomes Secondary; otherwise the category is parsed ignoring case.
  /// The caller supplies the ID, slot position, month and year.
  /// </summary>
  HistoricalNews GetNewsFromCSVRow(string[,] newsHistoryCsv, int startColumn, int row, int ID, int posIndex, int month, int year)
  {
    HistoricalNews curNews = new HistoricalNews();
    curNews.ID = ID;
    string strCategory = newsHistoryCsv[startColumn + 1, row];
    if (strCategory != string.Empty)
    {
      curNews.Category = (NewsDB.NewsCategory)Enum.Parse(typeof(NewsDB.NewsCategory), strCategory, true);
    }
    else
      curNews.Category = NewsDB.NewsCategory.Secondary;

    curNews.Month = month;
    curNews.Year = year;
    curNews.Title = newsHistoryCsv[startColumn, row];
    curNews.PositionIndex = posIndex;
    return curNews;
  }

  /// <summary>
  /// Runs from the component's context menu in the inspector. All sheets are split first, and then
  /// each section builds its records in an order that lets lookups find earlier results: languages
  /// after nations, modifier classes and types after their specs, states after state effects, whale
  /// prefixes after sea areas, news after month names, and quest strings after quest types. A parse
  /// error throws and stops the method. Because the database fields are assigned only at the end,
  /// an error before that point leaves the component's data as it was.
  /// </summary>
  [ContextMenu("Fill Game Static Database")]
  void FillDB()
  {
    // Target component. It must exist on the same GameObject, and its current SafeDocks value is
    // read further down.
    GameStaticDB DB = GetComponent<GameStaticDB>();


    // SplitCsvGrid yields a [column, row] grid. The first index is the column and the second is
    // the row, which is why the data loops run over GetUpperBound(1).
    string[,] NamesCSV = Names.text.SplitCsvGrid();
    string[,] NationsCSV = this.Nations.text.SplitCsvGrid();
    // The Classes asset feeds the crew class table built below.
    string[,] NationalitiesCSV = Classes.text.SplitCsvGrid();
    string[,] CitiesCSV = this.Cities.text.SplitCsvGrid();
    string[,] ProfessionsCSV = this.Professions.text.SplitCsvGrid();
    string[,] HarborTypesCSV = this.HarborTypes.text.SplitCsvGrid();
    string[,] CalendarInfoCSV = CalendarInfo.text.SplitCsvGrid();
    string[,] ModifierClassesCSV = ModifierClasses.text.SplitCsvGrid();
    string[,] ModifierParamsSpecCSV = ModifierParamsSpec.text.SplitCsvGrid();
    string[,] ModifierEffectsSpecCSV = ModifierEffectsSpec.text.SplitCsvGrid();
    string[,] ModifierTypesCSV = ModifierTypes.text.SplitCsvGrid();
    string[,] CaptainInfoCSV = this.CaptainInfo.text.SplitCsvGrid();
    string[,] CrewInfoCSV = this.CrewInfo.text.SplitCsvGrid();
    string[,] SkillsInfoCSV = SkillsInfo.text.SplitCsvGrid();
    string[,] SkillsCSV = this.Skills.text.SplitCsvGrid();
    string[,] SkillLevelsCSV = this.SkillLevels.text.SplitCsvGrid();
    string[,] ShipClassesCSV = ShipClasses.text.SplitCsvGrid();
    string[,] ShipQualitiesCSV = ShipQualities.text.SplitCsvGrid();
    string[,] ShipCompartmentsCSV = this.ShipCompartments.text.SplitCsvGrid();
    // This local has the same name as the field, so from here on inside the method the name refers
    // to the grid rather than the TextAsset.
    string[,] ShipCompartmentParams = this.ShipCompartmentParams.text.SplitCsvGrid();
    string[,] ShipsCSV = this.Ships.text.SplitCsvGrid();
    string[,] UpgradeLevelsCSV = UpgradeLevels.text.SplitCsvGrid();
    string[,] UpgradeTypesCSV = UpgradeTypes.text.SplitCsvGrid();
    string[,] UpgradesCSV = Upgrades.text.SplitCsvGrid();
    string[,] MoraleParamsCSV = MoraleParams.text.SplitCsvGrid();
    string[,] EnemiesCSV = this.Enemies.text.SplitCsvGrid();
    string[,] EnemyTypesCSV = EnemyTypes.text.SplitCsvGrid();
    string[,] EnemySpecsCSV = this.EnemySpecs.text.SplitCsvGrid();

    string[,] TraitParamsCSV = this.TraitParams.text.SplitCsvGrid();
    string[,] StatesCSV = this.States.text.SplitCsvGrid();
    string[,] StateEffectsCSV = StateEffects.text.SplitCsvGrid();

    string[,] SeaAreasCSV = this.SeaAreas.text.SplitCsvGrid();

    string[,] newsHistoryCsv = NewsHistory.text.SplitCsvGrid();
    string[,] NewsGameplayCsv = NewsGameplay.text.SplitCsvGrid();
    string[,] newsGameplayImagesCsv = NewsGameplayImages.text.SplitCsvGrid();
    string[,] NewsOrderCsv = this.NewsOrder.text.SplitCsvGrid();

    string[,] PirateNamesCsv = PirateNames.text.SplitCsvGrid();
    string[,] ShipWreckNamesCsv = ShipwreckNames.text.SplitCsvGrid();
    string[,] WhaleNamePrefixesCSV = WhaleNamePrefixes.text.SplitCsvGrid();


    string[,] QuestsCSV = this.Quests.text.SplitCsvGrid();
    string[,] QuestCategoriesCSV = this.QuestCategories.text.SplitCsvGrid();

    string[,] NotificationsCSV = this.Notifications.text.SplitCsvGrid();
    string[,] NotificationParametersCSV = NotificationParameters.text.SplitCsvGrid();
    string[,] NotificationStringsCSV = this.NotificationStrings.text.SplitCsvGrid();
    string[,] NotificationSettingsCSV = NotificationSettings.text.SplitCsvGrid();

    string[,] TooltipsCSV = Tooltips.text.SplitCsvGrid();

    string[,] ResourcesCSV = this.Resources.text.SplitCsvGrid();

    string[,] ObjectsCSV = this.Objects.text.SplitCsvGrid();



    string[,] QuestTypesCSV = QuestTypes.text.SplitCsvGrid();
    string[,] QuestStringsCSV = QuestStrings.text.SplitCsvGrid();

    string[,] QuestDeliveryParamsCSV = QuestDeliveryParams.text.SplitCsvGrid();
    string[,] QuestMinorCreationParamsCSV = QuestMinorCreationParams.text.SplitCsvGrid();
    string[,] QuestSpecsCSV = QuestSpecs.text.SplitCsvGrid();
    string[,] QuestParamsCSV = QuestParams.text.SplitCsvGrid();

    string[,] PirateSpecsCSV = PirateSpecs.text.SplitCsvGrid();
    string[,] QuestPiratesCSV = QuestPirates.text.SplitCsvGrid();

    string[,] UniqueCharactersCSV = this.UniqueCharacters.text.SplitCsvGrid();
    string[,] QuestCombatsCSV = QuestCombats.text.SplitCsvGrid();

    string[,] GameOverTypesCSV = this.GameOverTypes.text.SplitCsvGrid();
    string[,] GameOverCaptainTitlesCSV = GameOverCaptainTitles.text.SplitCsvGrid();
    string[,] GameOverParamsCSV = GameOverParams.text.SplitCsvGrid();

    string[,] GenericPopupsCSV = GenericPopups.text.SplitCsvGrid();

    string[,] SafeDockNamesCSV = SafeDockNames.text.SplitCsvGrid();
    string[,] SafeDockParamsCSV = SafeDockParams.text.SplitCsvGrid();

    string[,] FogOfWarParamsCSV = FogOfWarParams.text.SplitCsvGrid();

    string[,] ShipwrightLevelCSV = this.ShipwrightLevels.text.SplitCsvGrid();

    // Nations table: column 0 is the nation enum, 1 the display name and 2 the language enum.
    List<NationDB> Nations = new List<NationDB>();

    // Distinct language names in order of first appearance among the nations; only languages used
    // by some nation get a LanguageDB entry.
    List<string> languages = new List<string>();
    
    // Data rows run from 1 to GetUpperBound(1)-1, with row 0 as the header; most table loops below
    // use the same bounds.
    for(int i=1; i<NationsCSV.GetUpperBound(1); i++)
    {
      NationDB curNation = new NationDB();

      NationDB.NationType ntype = (NationDB.NationType)Enum.Parse(typeof(NationDB.NationType),NationsCSV[0,i],true);
      curNation.Nation = ntype;
      curNation.NationName = NationsCSV[1,i];

      // Parsing before the list is updated makes an unknown language throw instead of being added.
      LanguageDB.LanguageType ltype = (LanguageDB.LanguageType)Enum.Parse(typeof(LanguageDB.LanguageType),NationsCSV[2,i],true);
      // The duplicate check compares the raw cell text, which is case-sensitive.
      if (!languages.Contains(NationsCSV[2, i]))
        languages.Add(NationsCSV[2, i]);
      curNation.Language = ltype;

      Nations.Add(curNation);
    }
                
    List<CrewClassDB> CClasses = new List<CrewClassDB>();
    
    // Crew class table: 0 class, 1-2 singular and plural names, 3 working skill, 4-6 icon indices,
    // 7-11 lay, HP and max level values, 12 description, 13-16 older dice faces, 17-22 newer dice
    // faces, and unlock levels from 23 onward.
    for(int i=1; i<NationalitiesCSV.GetUpperBound(1); i++)
    {
      CrewClassDB curClass = new CrewClassDB();
      CrewClassDB.ClassType type = (CrewClassDB.ClassType)Enum.Parse(typeof(CrewClassDB.ClassType),NationalitiesCSV[0,i],true);
      curClass.Class = type;
      curClass.ClassName = NationalitiesCSV[1,i];
      curClass.ClassNamePlural = NationalitiesCSV[2,i];
      // An empty skill cell means NoSkill. SkillName below keeps the raw text, so in that case it
      // is empty.
      if (NationalitiesCSV[3, i] == string.Empty)
        curClass.WorkingSkill = CrewClassDB.WorkingSkillType.NoSkill;
      else
      {  
        CrewClassDB.WorkingSkillType wType = (CrewClassDB.WorkingSkillType)Enum.Parse(typeof(CrewClassDB.WorkingSkillType),NationalitiesCSV[3,i],true);
        curClass.WorkingSkill = wType;
      }
      curClass.SkillName = NationalitiesCSV[3,i];

      curClass.Icons = new Sprite[3];
      for(int j=0; j<3; j++)
      {
        // Three icons per class, taken from the sprite indices in columns 4, 5 and 6.
        curClass.Icons[j] = GetSkillSprite(int.Parse(NationalitiesCSV[4+j,i]));
      }

      curClass.Level1Lay = float.Parse(NationalitiesCSV[7,i]);
      curClass.Level2OrMoreLay = float.Parse(NationalitiesCSV[8, i]);
      curClass.Level1HPMax = int.Parse(NationalitiesCSV[9, i]);
      curClass.Level2OrMoreHPMax = int.Parse(NationalitiesCSV[10, i]);
      curClass.MaxLevel = int.Parse(NationalitiesCSV[11, i]);
      curClass.Description = NationalitiesCSV[12,i];
      
      // Two face/value pairs from columns 13-16 for the CombatAttackDice set.
      curClass.BaseCombatDiceFaces = new CombatAttackDiceFace[2];
      curClass.BaseCombatDiceFaces[0] = new CombatAttackDiceFace();
      curClass.BaseCombatDiceFaces[0].Face = (CombatAttackDice.FaceType)Enum.Parse(typeof(CombatAttackDice.FaceType), NationalitiesCSV[13, i], true);
      curClass.BaseCombatDiceFaces[0].Value = int.Parse(NationalitiesCSV[14, i]);
      curClass.BaseCombatDiceFaces[1] = new CombatAttackDiceFace();
      curClass.BaseCombatDiceFaces[1].Face = (CombatAttackDice.FaceType)Enum.Parse(typeof(CombatAttackDice.FaceType), NationalitiesCSV[15, i], true);
      curClass.BaseCombatDiceFaces[1].Value = int.Parse(NationalitiesCSV[16, i]);

      // Three face/value pairs from columns 17-22 for the NewCombatDice set.
      curClass.BaseCombatDiceFaces2 = new NewCombatDiceFace[3];
      curClass.BaseCombatDiceFaces2[0] = new NewCombatDiceFace();
      curClass.BaseCombatDiceFaces2[0].Face = (NewCombatDice.FaceType)Enum.Parse(typeof(NewCombatDice.FaceType), NationalitiesCSV[17, i], true);
      curClass.BaseCombatDiceFaces2[0].Value = int.Parse(NationalitiesCSV[18, i]);
      curClass.BaseCombatDiceFaces2[1] = new NewCombatDiceFace();
      curClass.BaseCombatDiceFaces2[1].Face = (NewCombatDice.FaceType)Enum.Parse(typeof(NewCombatDice.FaceType), NationalitiesCSV[19, i], true);
      curClass.BaseCombatDiceFaces2[1].Value = int.Parse(NationalitiesCSV[20, i]);
      curClass.BaseCombatDiceFaces2[2] = new NewCombatDiceFace();
      curClass.BaseCombatDiceFaces2[2].Face = (NewCombatDice.FaceType)Enum.Parse(typeof(NewCombatDice.FaceType), NationalitiesCSV[21, i], true);
      curClass.BaseCombatDiceFaces2[2].Value = int.Parse(NationalitiesCSV[22, i]);

      List<int> levelsToUnlock = new List<int>();
      // Unlock levels run from column 23 until the first empty cell. The loop uses <
      // GetUpperBound(0), so the sheet's final column is not read.
      for(int j=23; j<NationalitiesCSV.GetUpperBound(0); j++)
      {
        if(NationalitiesCSV[j,i] == string.Empty)
          break;
        levelsToUnlock.Add(int.Parse(NationalitiesCSV[j,i]));
      }
      curClass.LevelsToUnlockDiceFaces = levelsToUnlock.ToArray();
      
      CClasses.Add(curClass);
    }

    // One LanguageDB is created for each language collected from the nations.
    LanguageDB[] LanguagesDB = new LanguageDB[languages.Count];
    for (int i = 0; i < LanguagesDB.Length; i++)
    {
      LanguageDB.LanguageType curLanguage = (LanguageDB.LanguageType)Enum.Parse(typeof(LanguageDB.LanguageType), languages[i], true);
      LanguagesDB[i] = new LanguageDB();
      LanguagesDB[i].Language = curLanguage;
      LanguagesDB[i].LanguageName = languages[i];
      int langIdx = -1;
      // Finds the Names column whose row-0 header names this language. Each header visited before
      // a match is parsed, so a header that is not a LanguageType throws.
      for (int j = 0; j <= NamesCSV.GetUpperBound(0); j++)
      {
        LanguageDB.LanguageType langType = (LanguageDB.LanguageType)Enum.Parse(typeof(LanguageDB.LanguageType), NamesCSV[j, 0], true);
        if (langType == curLanguage)
        {
          langIdx = j;
          break;
        }
      }
      // When no column matches, Names is left unassigned for this language.
      if (langIdx != -1)
      {
        List<string> names = new List<string>();
        // Names are read down the column, skipping empty cells and duplicates and keeping the
        // order in which they first appear.
        for (int j = 1; j < NamesCSV.GetUpperBound(1); j++)
        {
          string name = NamesCSV[langIdx, j];
          if (name != string.Empty && !names.Contains(name))
            names.Add(name);
        }
        LanguagesDB[i].Names = names.ToArray();
      }
    }

    // Harbor types: 0 enum id, 1 name, 2 description.
    List<HarborTypeDB> HarborTypes = new List<HarborTypeDB>();
    for (int i=1; i<HarborTypesCSV.GetUpperBound(1); i++)
    {
      HarborTypeDB HTypeDB = new HarborTypeDB();
      HarborTypeDB.HarborTypeID HTypeID = (HarborTypeDB.HarborTypeID)Enum.Parse(typeof(HarborTypeDB.HarborTypeID),HarborTypesCSV[0,i],true);
      HTypeDB.HarborType = HTypeID;
      HTypeDB.Name = HarborTypesCSV[1,i];
      HTypeDB.Description = HarborTypesCSV[2,i];
      HarborTypes.Add(HTypeDB);
    }

    // The calendar sheet uses fixed cells: column 0 rows 1-3 hold the start day, month and year,
    // column 1 the day suffixes, column 2 the month names, and column 3 row 1 the seconds per game
    // day.
    CalendarInfoDB CalInfo = new CalendarInfoDB();
    CalInfo.StartDay = int.Parse(CalendarInfoCSV[0,1]);
    CalInfo.StartMonth = int.Parse(CalendarInfoCSV[0,2]);
    CalInfo.StartYear = int.Parse(CalendarInfoCSV[0,3]);
    // Row i fills DaySuffixes[i], so the array is indexed by day of month and index 0 stays
    // unused. The grid may therefore have at most 32 row slots.
    CalInfo.DaySuffixes = new string[32];
    for(int i=1; i<CalendarInfoCSV.GetUpperBound(1); i++)
    {
      CalInfo.DaySuffixes[i] = CalendarInfoCSV[1,i];  
    }
    // Indexed 1-12 by month number, with index 0 left null. The news loader later uses
    // Array.IndexOf over this array to turn a month name into its number.
    CalInfo.MonthNames = new string[13];
    for(int i=1; i<CalInfo.MonthNames.Length; i++)
    {
      CalInfo.MonthNames[i] = CalendarInfoCSV[2,i];  
    }
    CalInfo.GameSecondsPerDay = int.Parse(CalendarInfoCSV[3,1]);

    // Cities: 0 id, 1 name, 2 nation, 3 harbor type, 4-6 spawn day, month and year, and 7-10
    // tavern, newspaper, shipwright and merchant levels.
    List<CityDB> Cities = new List<CityDB>();
    for(int i=1; i<CitiesCSV.GetUpperBound(1); i++)
    {
      CityDB curCity = new CityDB();
      CityDB.CityID id = (CityDB.CityID)Enum.Parse(typeof(CityDB.CityID),CitiesCSV[0,i],true);
      curCity.City = id;
      curCity.Name = CitiesCSV[1,i];
      NationDB.NationType nation = (NationDB.NationType)Enum.Parse(typeof(NationDB.NationType),CitiesCSV[2,i],true);
      curCity.Nation = nation;
      HarborTypeDB.HarborTypeID harborType = (HarborTypeDB.HarborTypeID)Enum.Parse(typeof(HarborTypeDB.HarborTypeID),CitiesCSV[3,i],true);
      curCity.HarborType = harborType;
      curCity.SpawnDate = new TimeStamp();
      curCity.SpawnDate.Day = int.Parse(CitiesCSV[4,i]);
      curCity.SpawnDate.Month = int.Parse(CitiesCSV[5,i]);
      curCity.SpawnDate.Year = int.Parse(CitiesCSV[6,i]);
      curCity.TavernLevel = int.Parse(CitiesCSV[7,i]);
      curCity.NewspaperLevel = int.Parse(CitiesCSV[8,i]);
      curCity.ShipwrightLevel = int.Parse(CitiesCSV[9, i]);
      curCity.MerchantLevel = int.Parse(CitiesCSV[10, i]);

      Cities.Add(curCity);
    }

    // Modifier specs are read before the classes and types, because their parameter runs are
    // checked against them.
    ModifierSpecsDB Mods = new ModifierSpecsDB();

    List<ModifierParamSpec> ModParams = GetTypesFromCSV<ModifierParamSpec, ModifierParamSpec.ModifierParamType> (ModifierParamsSpecCSV);
    Mods.ModParamsSpec = ModParams.ToArray();

    List<ModifierEffectSpec> ModEffects = GetTypesFromCSV<ModifierEffectSpec, ModifierEffectSpec.EffectType> (ModifierEffectsSpecCSV);
    Mods.EffectsSpec = ModEffects.ToArray();

    // Modifier classes: 0 class, 1 dynamic flag, 2 base size, and parameters from column 3 to the
    // end of the run.
    List<ModifierClass> ModClasses = new List<ModifierClass>();
    for(int i=1; i<ModifierClassesCSV.GetUpperBound(1); i++)
    {
      ModifierClass ModClass = new ModifierClass();
      ModifierClass.ModifierClassType type = (ModifierClass.ModifierClassType) Enum.Parse(typeof(ModifierClass.ModifierClassType),ModifierClassesCSV[0,i],true);
      ModClass.Class = type;
      // bool.Parse accepts only the words true or false, ignoring case, and throws on anything
      // else, including an empty cell.
      ModClass.IsDynamic = bool.Parse(ModifierClassesCSV[1,i]);
      ModClass.BaseSize = int.Parse(ModifierClassesCSV[2,i]);

      int nextCol;
      List<ModifierParam> ModClassParams = GetParametersFromCSV<ModifierParam, ModifierParamSpec, ModifierParamSpec.ModifierParamType>
        (ModifierClassesCSV, Mods.ModParamsSpec, 3, i, out nextCol);

      ModClass.Parameters = ModClassParams.ToArray();
      ModClasses.Add(ModClass);
    }
    Mods.ClassesSpec = ModClasses.ToArray();

    // Modifier types: 0 type, 1 name, 2 description, 3 modifier class, and effects from column 4.
    List<ModifierInfo> ModInfos = new List<ModifierInfo>();
    for (int i = 1; i < ModifierTypesCSV.GetUpperBound(1); i++)
    {
      ModifierInfo ModInfo = new ModifierInfo();
      ModifierInfo.ModifierType type = (ModifierInfo.ModifierType)Enum.Parse(typeof(ModifierInfo.ModifierType), ModifierTypesCSV[0, i], true);
      ModInfo.Type = type;
      ModInfo.Name = ModifierTypesCSV[1, i];
      ModInfo.Description = ModifierTypesCSV[2, i];
      ModifierClass.ModifierClassType class_type = (ModifierClass.ModifierClassType)Enum.Parse(typeof(ModifierClass.ModifierClassType), ModifierTypesCSV[3, i], true);
      ModInfo.Class = class_type;

      int nextCol;
      List<ModifierEffect> ModInfoEffects = GetParametersFromCSV<ModifierEffect, ModifierEffectSpec, ModifierEffectSpec.EffectType>
        (ModifierTypesCSV, Mods.EffectsSpec, 4, i, out nextCol);

      ModInfo.Effects = ModInfoEffects.ToArray();
      ModInfos.Add(ModInfo);
    }
    Mods.ModifiersSpec = ModInfos.ToArray();

    // Config holds only the inspector value MilesToUnits.
    ConfigDB Config = new ConfigDB();
    Config.MilesToUnits = MilesToUnits;

    // The CaptainInfo sheet mixes layouts. Some columns are vertical lists read from row 1 down to
    // the first empty cell, and others hold single values at row 1 or pairs running down the rows.
    CaptainInfoDB CaptainInfo = new CaptainInfoDB();

    List<int> AgingYears = new List<int>();
    // The && condition stops at the first empty cell, so values after a gap are ignored; for
    // example, 5,10,,20 gives [5,10].
    for(int i=1; i<CaptainInfoCSV.GetUpperBound(1) && CaptainInfoCSV[0,i]!=string.Empty; i++)
    {
      AgingYears.Add(int.Parse(CaptainInfoCSV[0,i]));
    }
    CaptainInfo.AgingYears = AgingYears.ToArray();

    List<int> ExperienceNeededPerLevel = new List<int>();
    for(int i=1; i<CaptainInfoCSV.GetUpperBound(1) && CaptainInfoCSV[1,i]!=string.Empty; i++)
    {
      ExperienceNeededPerLevel.Add(int.Parse(CaptainInfoCSV[1,i]));
    }
    CaptainInfo.XPNeededForLevel = ExperienceNeededPerLevel.ToArray();

    CaptainInfo.MaxLevel = int.Parse(CaptainInfoCSV[2,1]);
    CaptainInfo.MaxSkillLevel = int.Parse(CaptainInfoCSV[3,1]);

    // The prestige range sits in one column, with the minimum in row 1 and the maximum in row 2.
    CaptainInfo.MinPrestige = int.Parse(CaptainInfoCSV[4, 1]);
    CaptainInfo.MaxPrestige = int.Parse(CaptainInfoCSV[4, 2]);

    List<int> EnemyPrestigeFactors = new List<int>();
    for (int i = 1; i < CaptainInfoCSV.GetUpperBound(1) && CaptainInfoCSV[5, i] != string.Empty; i++)
    {
      EnemyPrestigeFactors.Add(int.Parse(CaptainInfoCSV[5, i]));
    }
    CaptainInfo.EnemyPrestigeFactors = EnemyPrestigeFactors.ToArray();


    CaptainInfo.HPMaxLevel1 = int.Parse(CaptainInfoCSV[6, 1]);
    CaptainInfo.HPMaxBonusLevel1Plus = int.Parse(CaptainInfoCSV[7, 1]);

    List<int> LevelsToUnlockSkills = new List<int>();
    for (int i = 1; i < CaptainInfoCSV.GetUpperBound(1) && CaptainInfoCSV[8, i] != string.Empty; i++)
    {
      LevelsToUnlockSkills.Add(int.Parse(CaptainInfoCSV[8, i]));
    }
    CaptainInfo.LevelsToUnlockSkills = LevelsToUnlockSkills.ToArray();

    // Column 9 holds two face/value pairs running down rows 1-4 in the order face, value, face,
    // value.
    CaptainInfo.BaseCombatDiceFaces = new CombatAttackDiceFace[2];
    CaptainInfo.BaseCombatDiceFaces[0] = new CombatAttackDiceFace();
    CaptainInfo.BaseCombatDiceFaces[0].Face = (CombatAttackDice.FaceType)Enum.Parse(typeof(CombatAttackDice.FaceType), CaptainInfoCSV[9, 1], true);
    CaptainInfo.BaseCombatDiceFaces[0].Value = int.Parse(CaptainInfoCSV[9, 2]);
    CaptainInfo.BaseCombatDiceFaces[1] = new CombatAttackDiceFace();
    CaptainInfo.BaseCombatDiceFaces[1].Face = (CombatAttackDice.FaceType)Enum.Parse(typeof(CombatAttackDice.FaceType), CaptainInfoCSV[9, 3], true);
    CaptainInfo.BaseCombatDiceFaces[1].Value = int.Parse(CaptainInfoCSV[9, 4]);

    // Column 10 holds four newer-style pairs in rows 1-8, in the same alternating order.
    CaptainInfo.BaseCombatDiceFaces2 = new NewCombatDiceFace[4];
    CaptainInfo.BaseCombatDiceFaces2[0] = new NewCombatDiceFace();
    CaptainInfo.BaseCombatDiceFaces2[0].Face = (NewCombatDice.FaceType)Enum.Parse(typeof(NewCombatDice.FaceType), CaptainInfoCSV[10, 1], true);
    CaptainInfo.BaseCombatDiceFaces2[0].Value = int.Parse(CaptainInfoCSV[10, 2]);
    CaptainInfo.BaseCombatDiceFaces2[1] = new NewCombatDiceFace();
    CaptainInfo.BaseCombatDiceFaces2[1].Face = (NewCombatDice.FaceType)Enum.Parse(typeof(NewCombatDice.FaceType), CaptainInfoCSV[10, 3], true);
    CaptainInfo.BaseCombatDiceFaces2[1].Value = int.Parse(CaptainInfoCSV[10, 4]);
    CaptainInfo.BaseCombatDiceFaces2[2] = new NewCombatDiceFace();
    CaptainInfo.BaseCombatDiceFaces2[2].Face = (NewCombatDice.FaceType)Enum.Parse(typeof(NewCombatDice.FaceType), CaptainInfoCSV[10, 5], true);
    CaptainInfo.BaseCombatDiceFaces2[2].Value = int.Parse(CaptainInfoCSV[10, 6]);
    CaptainInfo.BaseCombatDiceFaces2[3] = new NewCombatDiceFace();
    CaptainInfo.BaseCombatDiceFaces2[3].Face = (NewCombatDice.FaceType)Enum.Parse(typeof(NewCombatDice.FaceType), CaptainInfoCSV[10, 7], true);
    CaptainInfo.BaseCombatDiceFaces2[3].Value = int.Parse(CaptainInfoCSV[10, 8]);

    List<int> LevelsToUnlockDiceFaces = new List<int>();
    for (int i = 1; i < CaptainInfoCSV.GetUpperBound(1) && CaptainInfoCSV[11, i] != string.Empty; i++)
    {
      LevelsToUnlockDiceFaces.Add(int.Parse(CaptainInfoCSV[11, i]));
    }
    CaptainInfo.LevelsToUnlockDiceFaces = LevelsToUnlockDiceFaces.ToArray();

    CaptainInfo.MaxHuntingDiceSides = int.Parse(CaptainInfoCSV[12, 1]);
    CaptainInfo.MaxSailingDiceSides = int.Parse(CaptainInfoCSV[13, 1]);
    CaptainInfo.MaxSpecialDiceSides = int.Parse(CaptainInfoCSV[14, 1]);

    CaptainInfo.ClassName = CaptainInfoCSV[15, 1];

    CaptainInfo.AhabDoubloonPrestigeBonus = int.Parse(CaptainInfoCSV[16, 1]);

    // Icon indices sit in column 17, rows 1-3.
    CaptainInfo.Icons = new Sprite[3];
    for (int i = 0; i < 3; i++)
    {
      CaptainInfo.Icons[i] = GetSkillSprite(int.Parse(CaptainInfoCSV[17, 1 + i]));
    }

    // CrewInfo: XP per level in column 0, the morale range in column 1 rows 1-2, skill unlock
    // levels in column 2 and trait chances in column 3. Each list ends at its first empty cell.
    CrewInfoDB CrewInfo = new CrewInfoDB();

    List<int> ExperienceNeededPerLevelCrew = new List<int>();
    for(int i=1; i<CrewInfoCSV.GetUpperBound(1) && CrewInfoCSV[0,i]!=string.Empty; i++)
    {
      ExperienceNeededPerLevelCrew.Add(int.Parse(CrewInfoCSV[0,i]));
    }
    CrewInfo.XPNeededForLevel = ExperienceNeededPerLevelCrew.ToArray();

    CrewInfo.MinMorale = int.Parse(CrewInfoCSV[1,1]);
    CrewInfo.MaxMorale = int.Parse(CrewInfoCSV[1,2]);

    List<int> LevelsToUnlockCrewSkills = new List<int>();
    for(int i=1; i<CrewInfoCSV.GetUpperBound(1) && CrewInfoCSV[2,i]!=string.Empty; i++)
    {
      LevelsToUnlockCrewSkills.Add(int.Parse(CrewInfoCSV[2,i]));
    }
    CrewInfo.LevelsToUnlockSkills = LevelsToUnlockCrewSkills.ToArray();

    List<int> ChancesOfTraits = new List<int>();
    for(int i=1; i<CrewInfoCSV.GetUpperBound(1) && CrewInfoCSV[3,i]!=string.Empty; i++)
    {
      ChancesOfTraits.Add(int.Parse(CrewInfoCSV[3,i]));
    }
    CrewInfo.ChancesOfTraits = ChancesOfTraits.ToArray();

    // MoraleParams is a key/value sheet read from column 1 at fixed rows starting at row 0, so it
    // has no header and inserting a row shifts every later value. int.Parse and float.Parse use
    // the current culture, and only the float fields accept decimals.
    CrewInfo.MoraleOilFactor = float.Parse(MoraleParamsCSV[1, 0]);
    CrewInfo.MoraleBlubberFactor = float.Parse(MoraleParamsCSV[1, 1]);
    CrewInfo.MoraleNoWaterFactor = int.Parse(MoraleParamsCSV[1, 2]);
    CrewInfo.MoraleNoFoodFactor = int.Parse(MoraleParamsCSV[1, 3]);
    CrewInfo.MoraleNoGrogFactor = int.Parse(MoraleParamsCSV[1, 4]);
    CrewInfo.MoralePrestigeFactor = float.Parse(MoraleParamsCSV[1, 5]);
    CrewInfo.MoraleSameTraitFactor = int.Parse(MoraleParamsCSV[1, 6]);
    CrewInfo.MoraleOppositeTraitFactor = int.Parse(MoraleParamsCSV[1, 7]);
    CrewInfo.MoraleDaysAtSeaFactor = float.Parse(MoraleParamsCSV[1, 8]);
    CrewInfo.MoraleDeadInCombatFactor = int.Parse(MoraleParamsCSV[1, 9]);
    CrewInfo.MoraleLastShotInCombatFactor = int.Parse(MoraleParamsCSV[1, 10]);
    CrewInfo.MoraleLegendaryKilledFactor = int.Parse(MoraleParamsCSV[1, 11]);
    CrewInfo.MoraleThresholdForLeaving = int.Parse(MoraleParamsCSV[1, 12]);
    CrewInfo.PrestigeFactorForLeaving = int.Parse(MoraleParamsCSV[1, 13]);
    CrewInfo.MoraleFoodRationingBonus = int.Parse(MoraleParamsCSV[1, 14]);
    CrewInfo.MoraleWaterRationingBonus = int.Parse(MoraleParamsCSV[1, 15]);
    CrewInfo.MoraleGrogRationingBonus = int.Parse(MoraleParamsCSV[1, 16]);
    CrewInfo.MoraleAhabDoubloonBonus = int.Parse(MoraleParamsCSV[1, 17]);
    CrewInfo.MoraleHaidaSculptureCrewBonus = int.Parse(MoraleParamsCSV[1, 18]);
    CrewInfo.MoraleHaidaSculptureCaptainBonus = int.Parse(MoraleParamsCSV[1, 19]);
    CrewInfo.SailingCookCompassBonus = int.Parse(MoraleParamsCSV[1, 20]);
    CrewInfo.ScienceBassCompendiumBonus = int.Parse(MoraleParamsCSV[1, 21]);
    CrewInfo.CraftingRachelBlueprintBonus = int.Parse(MoraleParamsCSV[1, 22]);
    CrewInfo.CraftingRachelCookbookBonus = int.Parse(MoraleParamsCSV[1, 23]);
    CrewInfo.SailingGardinerSpyglassBonus = int.Parse(MoraleParamsCSV[1, 24]);
    CrewInfo.MoraleCommonGameplayTraitWithCaptainBonus = int.Parse(MoraleParamsCSV[1, 25]);
    CrewInfo.MoraleGameplayTraitNotSharedWithCaptainBonus = int.Parse(MoraleParamsCSV[1, 26]);
    CrewInfo.MoraleManOfMassesBonus = int.Parse(MoraleParamsCSV[1, 27]);

    // Skills: 0 skill enum, 1 owning crew class, 2 name, 3 description.
    List<SkillInfo> Skills = new List<SkillInfo>();
    for(int i=1; i<SkillsCSV.GetUpperBound(1); i++)
    {
      SkillInfo curSkill = new SkillInfo();
      SkillsDB.SkillType skillType = (SkillsDB.SkillType)Enum.Parse(typeof(SkillsDB.SkillType),SkillsCSV[0,i],true);
      curSkill.Skill = skillType;
      CrewClassDB.ClassType classType = (CrewClassDB.ClassType)Enum.Parse(typeof(CrewClassDB.ClassType),SkillsCSV[1,i],true);
      curSkill.Class = classType;
      curSkill.Name = SkillsCSV[2,i];
      curSkill.Description = SkillsCSV[3,i];

      Skills.Add(curSkill);
    }

    // Skill levels: 0 level enum, 1 the skill it belongs to, 2 numeric level, 3 name, 4
    // description.
    List<SkillLevelInfo> SkillLevels = new List<SkillLevelInfo>();
    for(int i=1; i<SkillLevelsCSV.GetUpperBound(1); i++)
    {
      SkillLevelInfo curLevel = new SkillLevelInfo();
      SkillsDB.SkillLevelType levelType = (SkillsDB.SkillLevelType)Enum.Parse(typeof(SkillsDB.SkillLevelType),SkillLevelsCSV[0,i],true);
      curLevel.SkillLevel = levelType;
      SkillsDB.SkillType skillType = (SkillsDB.SkillType)Enum.Parse(typeof(SkillsDB.SkillType),SkillLevelsCSV[1,i],true);
      curLevel.Skill = skillType;
      curLevel.Level = int.Parse(SkillLevelsCSV[2,i]);
      curLevel.Name = SkillLevelsCSV[3,i];
      curLevel.Description = SkillLevelsCSV[4,i];

      SkillLevels.Add(curLevel);
    }

    // SkillsInfo is a key/value sheet like MoraleParams, with values in column 1 at rows 0-20 in
    // the fixed order assigned here.
    SkillsDB Skill = new SkillsDB();
    Skill.StrongArmsHarpoonBonus = float.Parse(SkillsInfoCSV[1, 0]);
    Skill.CoupDeGraceInstaKillChance = float.Parse(SkillsInfoCSV[1, 1]);
    Skill.CoupDeGraceHealthMax = float.Parse(SkillsInfoCSV[1, 2]);
    Skill.BountyHunterPiratesBonus = float.Parse(SkillsInfoCSV[1, 3]);
    Skill.ExplosiveShellsCannonDamageBonus = float.Parse(SkillsInfoCSV[1,4]);
    Skill.CleanBillOfHealthHealthBonus = int.Parse(SkillsInfoCSV[1, 5]);
    Skill.DieHardEffectBonus = float.Parse(SkillsInfoCSV[1, 6]);
    Skill.SmoothHelmsmanWhaleboatTurnBonus = float.Parse(SkillsInfoCSV[1, 7]);
    Skill.WindsRiderNavigationSpeedBonus = float.Parse(SkillsInfoCSV[1, 8]);
    Skill.BlackMarketPriceBonus = float.Parse(SkillsInfoCSV[1, 9]);
    Skill.ManOfMassesCrewLayBonus = float.Parse(SkillsInfoCSV[1, 10]);
    Skill.IveGotBandagesDamageBonus = float.Parse(SkillsInfoCSV[1, 11]);
    Skill.NearDeathExperienceAvoidDeathChance = float.Parse(SkillsInfoCSV[1, 12]);
    Skill.HaveSomeRestForecastleHealthBonus = int.Parse(SkillsInfoCSV[1, 13]);
    Skill.InVivoTestingXpBonus = float.Parse(SkillsInfoCSV[1, 14]);
    Skill.ButcherBlubberBonus = float.Parse(SkillsInfoCSV[1, 15]);
    Skill.MasterBoilerOilBonus = float.Parse(SkillsInfoCSV[1, 16]);
    Skill.BalancedRationingFoodUseBonus = float.Parse(SkillsInfoCSV[1, 17]);
    Skill.HealthyFoodHealthRegenBonus = int.Parse(SkillsInfoCSV[1, 18]);
    Skill.TroubleshooterWoodUseBonus = float.Parse(SkillsInfoCSV[1, 19]);
    Skill.OrganizedShelvingCargoBonus = float.Parse(SkillsInfoCSV[1, 20]);
    Skill.Skills = Skills.ToArray();
    Skill.SkillLevels = SkillLevels.ToArray();


    // Ship classes: 0 class enum, 1 name, 2 whaleboat count, 3 max crew, 4 optional room count.
    List<ShipClassDB> ShipsClassesDB = new List<ShipClassDB>();

    for(int i=1; i<ShipClassesCSV.GetUpperBound(1); i++)
    {
      ShipClassDB curClass = new ShipClassDB();

      ShipsDB.ShipClassType classType = (ShipsDB.ShipClassType)Enum.Parse(typeof(ShipsDB.ShipClassType),ShipClassesCSV[0,i],true);
      curClass.Class = classType;
      curClass.Name = ShipClassesCSV[1,i];
      curClass.Whaleboats = int.Parse(ShipClassesCSV[2,i]);
      curClass.MaxCrew = int.Parse(ShipClassesCSV[3,i]);
      curClass.OptionalRooms = int.Parse(ShipClassesCSV[4,i]);

      ShipsClassesDB.Add(curClass);
    }

    // Ship qualities: 0 quality, 1 name, 2 integer speed modifier, 3-5 HP, cargo and price
    // modifiers, 6 monthly chance in harbor, 7 minimum compartment level.
    List<ShipQualityDB> ShipsQualities = new List<ShipQualityDB>();

    for(int i=1; i<ShipQualitiesCSV.GetUpperBound(1); i++)
    {
      ShipQualityDB curQuality = new ShipQualityDB();
      ShipsDB.ShipQualityType qualityType = (ShipsDB.ShipQualityType)Enum.Parse(typeof(ShipsDB.ShipQualityType),ShipQualitiesCSV[0,i],true);
      curQuality.Quality = qualityType;
      curQuality.Name = ShipQualitiesCSV[1,i];
      curQuality.SpeedModifier = int.Parse(ShipQualitiesCSV[2,i]);
      curQuality.HPModifier = float.Parse(ShipQualitiesCSV[3,i]);
      curQuality.CargoModifier = float.Parse(ShipQualitiesCSV[4,i]);
      curQuality.PriceModifier = float.Parse(ShipQualitiesCSV[5,i]);
      curQuality.MonthlyAppearChanceInHarbor = float.Parse(ShipQualitiesCSV[6,i]);
      curQuality.MinCompartmentLevel = int.Parse(ShipQualitiesCSV[7,i]);

      ShipsQualities.Add (curQuality);
    }

    // Compartments: 0 type, 1 name, 2 upgrade type, 3-6 flags and slot count, and effect and bonus
    // columns 7-10 kept as raw strings.
    List<ShipCompartmentDB> ShipCompartments = new List<ShipCompartmentDB>();

    for(int i=1; i<ShipCompartmentsCSV.GetUpperBound(1); i++)
    {
      ShipCompartmentDB curCompartment = new ShipCompartmentDB();
      ShipsDB.ShipCompartmentType compartmentType = (ShipsDB.ShipCompartmentType)
        Enum.Parse(typeof(ShipsDB.ShipCompartmentType),ShipCompartmentsCSV[0,i],true);
      curCompartment.Compartment = compartmentType;
      curCompartment.Name = ShipCompartmentsCSV[1,i];

      ShipsDB.ShipUpgradeType upgradeType = (ShipsDB.ShipUpgradeType)
        Enum.Parse(typeof(ShipsDB.ShipUpgradeType),ShipCompartmentsCSV[2,i],true);
      curCompartment.Upgrade = upgradeType;
      curCompartment.Optional = bool.Parse(ShipCompartmentsCSV[3,i]);
      curCompartment.Slots = int.Parse(ShipCompartmentsCSV[4,i]);
      curCompartment.AllowsMemberIn = bool.Parse(ShipCompartmentsCSV[5,i]);
      curCompartment.BonusOnlyManned = bool.Parse(ShipCompartmentsCSV[6,i]);
      curCompartment.TotalEffect = ShipCompartmentsCSV[7,i];
      curCompartment.BaseSlotBonus = ShipCompartmentsCSV[8,i];
      curCompartment.AssignedCrewBonus = ShipCompartmentsCSV[9,i];
      curCompartment.OtherCrewBonus = ShipCompartmentsCSV[10,i];

      ShipCompartments.Add(curCompartment);
    }


    // Ship types: 0 ship, 1 name, 2 class, 3-6 speed, HP, cargo and price, 7-17 available
    // upgrades, and upgrade/level prerequisite pairs from column 18.
    List<ShipTypeDB> ShipTypes = new List<ShipTypeDB>();

    for(int i=1; i<ShipsCSV.GetUpperBound(1); i++)
    {
      ShipTypeDB curType = new ShipTypeDB();

      ShipsDB.ShipType shipType = (ShipsDB.ShipType)Enum.Parse(typeof(ShipsDB.ShipType),ShipsCSV[0,i],true);
      curType.Ship = shipType;
      curType.Name = ShipsCSV[1,i];

      ShipsDB.ShipClassType classType = (ShipsDB.ShipClassType)Enum.Parse(typeof(ShipsDB.ShipClassType),ShipsCSV[2,i],true);
      curType.Class = classType;
      curType.BaseSpeed = int.Parse(ShipsCSV[3,i]);
      curType.BaseHP = int.Parse(ShipsCSV[4,i]);
      curType.Cargo = int.Parse(ShipsCSV[5,i]);
      curType.BasePrice = int.Parse(ShipsCSV[6,i]);

      List<ShipsDB.ShipUpgradeType> upgradeTypes = new List<ShipsDB.ShipUpgradeType>();

      // A fixed window of at most 11 upgrade columns that stops early at an empty cell.
      for(int j=7; j<=17; j++)
      {
        string upgradeType = ShipsCSV[j,i];
        if(upgradeType == string.Empty)
          break;

        upgradeTypes.Add((ShipsDB.ShipUpgradeType)Enum.Parse(typeof(ShipsDB.ShipUpgradeType),upgradeType,true));
      }

      curType.AvailableUpgrades = upgradeTypes.ToArray();

      List<UpgradePrerequisite> prerequisites = new List<UpgradePrerequisite>();

      // Pairs advance two columns at a time, with column j holding the upgrade and j+1 its
      // required level. For example, columns 18-21 holding X,2,Y,1 give two prerequisites. The
      // first empty upgrade cell ends the list.
      for(int j=18; j<=ShipsCSV.GetUpperBound(0); j+=2)
      {
        string newType = ShipsCSV[j,i];
        if(newType == string.Empty)
          break;

        UpgradePrerequisite prerequisite = new UpgradePrerequisite();
        prerequisite.Upgrade = (ShipsDB.ShipUpgradeType)Enum.Parse(typeof(ShipsDB.ShipUpgradeType),newType,true);
        prerequisite.Level = int.Parse(ShipsCSV[j+1,i]);

        prerequisites.Add(prerequisite);
      }

      curType.Prerequisites = prerequisites.ToArray();

      ShipTypes.Add(curType);
    }

    // Upgrade levels: 0 level, 1 price, 2 build days, 3 name prefix.
    List<ShipUpgradeLevelDB> ShipUpgradeLevels = new List<ShipUpgradeLevelDB>();

    for(int i=1; i<UpgradeLevelsCSV.GetUpperBound(1); i++)
    {
      ShipUpgradeLevelDB curLevel = new ShipUpgradeLevelDB();
      curLevel.Level = int.Parse(UpgradeLevelsCSV[0,i]);
      curLevel.Price = int.Parse(UpgradeLevelsCSV[1,i]);
      curLevel.BuildDays = int.Parse(UpgradeLevelsCSV[2,i]);
      curLevel.NamePrefix = UpgradeLevelsCSV[3,i];

      ShipUpgradeLevels.Add (curLevel);
    }

    // Upgrade types: sourceType in column 3 stays a raw type name, and an empty prerequisite skill
    // in column 4 becomes NoSkill.
    List<ShipUpgradeTypeDB> ShipUpgradeTypes = new List<ShipUpgradeTypeDB>();

    for(int i=1; i<UpgradeTypesCSV.GetUpperBound(1); i++)
    {
      ShipUpgradeTypeDB curUpgradeType = new ShipUpgradeTypeDB();

      ShipsDB.ShipUpgradeType type = (ShipsDB.ShipUpgradeType)Enum.Parse(typeof(ShipsDB.ShipUpgradeType),UpgradeTypesCSV[0,i],true);
      curUpgradeType.Type = type;
      curUpgradeType.Name = UpgradeTypesCSV[1,i];
      curUpgradeType.Description = UpgradeTypesCSV[2,i];
      curUpgradeType.sourceType = UpgradeTypesCSV[3,i];
      string prerequisiteSkill = UpgradeTypesCSV[4,i];
      if(prerequisiteSkill == string.Empty)
        curUpgradeType.PrerequisiteSkill = SkillsDB.SkillLevelType.NoSkill;
      else
        curUpgradeType.PrerequisiteSkill = (SkillsDB.SkillLevelType)Enum.Parse(typeof(SkillsDB.SkillLevelType),prerequisiteSkill,true);
      curUpgradeType.NameSuffix = UpgradeTypesCSV[5,i];
      curUpgradeType.RoomEffect = UpgradeTypesCSV[6,i];

      ShipUpgradeTypes.Add (curUpgradeType);
    }

    // Upgrades: 0 upgrade type, 1 level, 2 a parameter string kept unparsed, 3 description.
    List<ShipUpgradeDB> ShipUpgrades = new List<ShipUpgradeDB>();

    for(int i=1; i<UpgradesCSV.GetUpperBound(1); i++)
    {
      ShipUpgradeDB curUpgrade = new ShipUpgradeDB();
      ShipsDB.ShipUpgradeType type = (ShipsDB.ShipUpgradeType)Enum.Parse(typeof(ShipsDB.ShipUpgradeType),UpgradesCSV[0,i],true);
      curUpgrade.Type = type;
      curUpgrade.Level = int.Parse(UpgradesCSV[1,i]);
      curUpgrade.sourceParam = UpgradesCSV[2,i];
      
      curUpgrade.Description = UpgradesCSV[3,i];
      
      ShipUpgrades.Add(curUpgrade);
    }

    // Combines the ship tables above with the ShipCompartmentParams key/value sheet, whose values
    // are in column 1 at rows 0-44.
    ShipsDB Ships = new ShipsDB();
    Ships.ShipClasses = ShipsClassesDB.ToArray();
    Ships.ShipQualities = ShipsQualities.ToArray();
    Ships.ShipCompartments = ShipCompartments.ToArray();
    Ships.ShipTypes = ShipTypes.ToArray();
    Ships.ShipUpgradeLevels = ShipUpgradeLevels.ToArray();
    Ships.ShipUpgradeTypes = ShipUpgradeTypes.ToArray();
    Ships.ShipUpgrades = ShipUpgrades.ToArray();
    Ships.CaptainsCabinOilSellBonus = float.Parse(ShipCompartmentParams[1, 0]);
    Ships.ForecastleHealthRegenBonus = int.Parse(ShipCompartmentParams[1, 1]);
    Ships.QuarterdeckSpeedBonus = float.Parse(ShipCompartmentParams[1, 2]);
    Ships.HoldBaseShipHealthRegen = int.Parse(ShipCompartmentParams[1, 3]);
    Ships.CabooseBaseMoraleBonus = int.Parse(ShipCompartmentParams[1, 4]);
    Ships.SickBayBaseHealthRegen = int.Parse(ShipCompartmentParams[1, 5]);
    Ships.TryWorksOilBonus = float.Parse(ShipCompartmentParams[1,6]);
    Ships.WhaleboatsBaseHealthRegen = int.Parse(ShipCompartmentParams[1, 7]);
    Ships.ShipHullDamagePerDay = float.Parse(ShipCompartmentParams[1, 8]);
    Ships.WoodNeededForRepairPerDay = float.Parse(ShipCompartmentParams[1, 9]);
    Ships.WaterConsumedPerDay = float.Parse(ShipCompartmentParams[1, 10]);
    Ships.FoodConsumedPerDay = float.Parse(ShipCompartmentParams[1, 11]);
    Ships.GrogConsumedPerDay = float.Parse(ShipCompartmentParams[1, 12]);
    Ships.BaseBlubberToOilConversionRate = float.Parse(ShipCompartmentParams[1, 13]);
    Ships.BlubberBarrelsConvertiblePerDay = float.Parse(ShipCompartmentParams[1, 14]);
    Ships.BlubberBarrelBasicIncome = float.Parse(ShipCompartmentParams[1, 15]);
    Ships.OilBarrelBasicIncome = float.Parse(ShipCompartmentParams[1,16]);
    Ships.FoodPriceMerchant = int.Parse(ShipCompartmentParams[1, 17]);
    Ships.WaterPriceMerchant = int.Parse(ShipCompartmentParams[1, 18]);
    Ships.GrogPriceMerchant = int.Parse(ShipCompartmentParams[1, 19]);
    Ships.WoodPriceMerchant = int.Parse(ShipCompartmentParams[1, 20]);
    Ships.WhaleboatBaseHealth = int.Parse(ShipCompartmentParams[1, 21]);
    Ships.ShipHPRepairCost = int.Parse(ShipCompartmentParams[1, 22]);
    Ships.AvailableShipsMonthlyAmount = int.Parse(ShipCompartmentParams[1, 23]);
    Ships.RationingConsumptionBonus = float.Parse(ShipCompartmentParams[1, 24]);
    Ships.BlubberOilPriceRatio = float.Parse(ShipCompartmentParams[1, 25]);
    Ships.StartOilPriceMin = int.Parse(ShipCompartmentParams[1, 26]);
    Ships.StartOilPriceMax = int.Parse(ShipCompartmentParams[1, 27]);
    Ships.DailyOilPriceChangeIncreasing = float.Parse(ShipCompartmentParams[1, 28]);
    Ships.DailyOilPriceChangeDecreasing = float.Parse(ShipCompartmentParams[1, 29]);
    Ships.OilPriceMin = int.Parse(ShipCompartmentParams[1, 30]);
    Ships.OilPriceMax = int.Parse(ShipCompartmentParams[1, 31]);
    Ships.OilValueChangePerBlubberSold = float.Parse(ShipCompartmentParams[1, 32]);
    Ships.OilValueChangePerOilSold = float.Parse(ShipCompartmentParams[1, 33]);
    Ships.BuySellResourcesPriceRatio = float.Parse(ShipCompartmentParams[1, 34]);
    Ships.BaseCannonRange = float.Parse(ShipCompartmentParams[1, 35]);
    Ships.BaseCannonHitChance = int.Parse(ShipCompartmentParams[1, 36]);
    Ships.CannonPirateSpeedBonusPerLevel = int.Parse(ShipCompartmentParams[1, 37]);
    Ships.MinResourceBarrelsTotal = int.Parse(ShipCompartmentParams[1, 38]);
    Ships.MinResourceBarrels = int.Parse(ShipCompartmentParams[1, 39]);
    Ships.SellingShipPriceRatio = float.Parse(ShipCompartmentParams[1, 40]);
    Ships.StormShipWearingBonus = float.Parse(ShipCompartmentParams[1, 41]);
    Ships.FogCrowsNestSailingBonus = float.Parse(ShipCompartmentParams[1, 42]);
    Ships.HuntWhalesBonus = int.Parse(ShipCompartmentParams[1, 43]);
    Ships.DailyCrewXPGain = int.Parse(ShipCompartmentParams[1, 44]);

    // Enemy categories: 0 category, 1 name, 2 the integer stored in EP.
    List<EnemyCategoryDB> EnemyCategories = new List<EnemyCategoryDB>();

    for(int i=1; i<EnemiesCSV.GetUpperBound(1); i++)
    {
      EnemyCategoryDB curCategory = new EnemyCategoryDB();
      
      EnemiesDB.EnemyCategory category = (EnemiesDB.EnemyCategory)Enum.Parse(typeof(EnemiesDB.EnemyCategory),EnemiesCSV[0,i],true);
      curCategory.Category = category;
      curCategory.Name = EnemiesCSV[1,i];
      curCategory.EP = int.Parse(EnemiesCSV[2,i]);
      
      EnemyCategories.Add(curCategory);
    }

    // Enemy ages: 0 age, 1 an integer stored in EL, 2 a float stored in EA.
    List<EnemyAgeDB> EnemyAges = new List<EnemyAgeDB>();

    for(int i=1; i<EnemyTypesCSV.GetUpperBound(1); i++)
    {
      EnemyAgeDB curType = new EnemyAgeDB();
      
      EnemiesDB.EnemyAge age = (EnemiesDB.EnemyAge)Enum.Parse(typeof(EnemiesDB.EnemyAge),EnemyTypesCSV[0,i],true);
      curType.Age = age;
      curType.EL = int.Parse(EnemyTypesCSV[1,i]);
      curType.EA = float.Parse(EnemyTypesCSV[2,i]);

      EnemyAges.Add(curType);
    }

    // Enemy specs combine a category and an age with HP, two attack/damage pairs in columns 3-6,
    // and meat and blubber yields in 7-8.
    List<EnemySpecDB> EnemySpecs = new List<EnemySpecDB>();

    for(int i=1; i<EnemySpecsCSV.GetUpperBound(1); i++)
    {
      EnemySpecDB curSpec = new EnemySpecDB();
      
      EnemiesDB.EnemyCategory type = (EnemiesDB.EnemyCategory)Enum.Parse(typeof(EnemiesDB.EnemyCategory),EnemySpecsCSV[0,i],true);
      curSpec.Category = type;
      EnemiesDB.EnemyAge age = (EnemiesDB.EnemyAge)Enum.Parse(typeof(EnemiesDB.EnemyAge),EnemySpecsCSV[1,i],true);
      curSpec.Age = age;
      curSpec.HP = int.Parse(EnemySpecsCSV[2,i]);
      EnemiesDB.EnemyAttack attack1 = (EnemiesDB.EnemyAttack)Enum.Parse(typeof(EnemiesDB.EnemyAttack),EnemySpecsCSV[3,i],true);
      curSpec.Attack1 = attack1;
      curSpec.AttackDamage1 = int.Parse(EnemySpecsCSV[4,i]);
      EnemiesDB.EnemyAttack attack2 = (EnemiesDB.EnemyAttack)Enum.Parse(typeof(EnemiesDB.EnemyAttack),EnemySpecsCSV[5,i],true);
      curSpec.Attack2 = attack2;
      curSpec.AttackDamage2 = int.Parse(EnemySpecsCSV[6,i]);
      curSpec.Meat = int.Parse(EnemySpecsCSV[7,i]);
      curSpec.Blubber = int.Parse(EnemySpecsCSV[8,i]);

      EnemySpecs.Add(curSpec);
    }

    EnemiesDB Enemies = new EnemiesDB();
    Enemies.Categories = EnemyCategories.ToArray();
    Enemies.Ages = EnemyAges.ToArray();
    Enemies.Enemies = EnemySpecs.ToArray();

    // Each trait row yields three parallel entries at the same list index: the spec with its name
    // and source type, the crew parameter from columns 3-4 and the captain parameter from columns
    // 5-6.
    List<TraitParamSpec> TraitParamSpecs = new List<TraitParamSpec>();
    List<TraitParam> TraitParams = new List<TraitParam>();
    List<TraitParam> TraitParamsCaptain = new List<TraitParam>();

    for (int i=1; i<TraitParamsCSV.GetUpperBound(1); i++)
    {
      TraitParamSpec TPSpec = new  TraitParamSpec();
      TraitParam TP = new TraitParam();
      TraitParam TPC = new TraitParam();

      CrewTraitSpecsDB.CrewTraitType TTypeToSpec = (CrewTraitSpecsDB.CrewTraitType)Enum.Parse(typeof(CrewTraitSpecsDB.CrewTraitType), TraitParamsCSV[0, i], true);

      TPSpec.Type = TTypeToSpec;
      TPSpec.Name = TraitParamsCSV[1, i];
      TPSpec.sourceType = TraitParamsCSV[2, i];

      TP.Type = TTypeToSpec;
      TP.sourceParam = TraitParamsCSV[3, i];
      TP.Description = TraitParamsCSV[4, i];

      TPC.Type = TTypeToSpec;
      TPC.sourceParam = TraitParamsCSV[5, i];
      TPC.Description = TraitParamsCSV[6, i];

      TraitParamSpecs.Add(TPSpec);
      TraitParams.Add(TP);
      TraitParamsCaptain.Add(TPC);
    }

    // These three fields take the Lists directly instead of converting them to arrays.
    CrewTraitSpecsDB CrewTraitSpec = new CrewTraitSpecsDB();
    CrewTraitSpec.ParamSpecs = TraitParamSpecs;
    CrewTraitSpec.Parameters = TraitParams;
    CrewTraitSpec.ParametersCaptain = TraitParamsCaptain;

    // Effect specs come first because the effect runs in the state rows are checked against them.
    StateEffectSpec[] StateEffectSpecs = GetTypesFromCSV<StateEffectSpec, CrewStateSpecsDB.CrewStateEffect>(StateEffectsCSV).ToArray();

    List<State> States = new List<State>();

    for (int i=1; i< StatesCSV.GetUpperBound(1); i++)
    {
      State curState = new State();

      CrewStateSpecsDB.CrewStateType type = (CrewStateSpecsDB.CrewStateType)Enum.Parse(typeof(CrewStateSpecsDB.CrewStateType), StatesCSV[0, i], true);
      curState.Type = type;

      curState.Adjective = StatesCSV[1, i];
      curState.Description = StatesCSV[2, i];

      // Effects start at column 3 of the state row and continue until the parameter run ends.
      int effectCol = 3;
      curState.Effects = GetParametersFromCSV<StateEffect, StateEffectSpec, CrewStateSpecsDB.CrewStateEffect>(StatesCSV, StateEffectSpecs, effectCol, i, out effectCol);

      States.Add(curState);
    }

    CrewStateSpecsDB CrewStateSpec = new CrewStateSpecsDB();
    CrewStateSpec.EffectSpecs = StateEffectSpecs;
    CrewStateSpec.States = States;
    
    List<SeaArea> SeaAreas = new List<SeaArea>();
    for (int i=1; i<SeaAreasCSV.GetUpperBound(1); i++)
    {
      SeaArea curArea = new SeaArea();
      SeaAreasDB.SeaAreaType type = (SeaAreasDB.SeaAreaType)Enum.Parse(typeof(SeaAreasDB.SeaAreaType), SeaAreasCSV[0, i], true);
      curArea.Area = type;
      curArea.CalendarName = SeaAreasCSV[1, i];
      // Starts empty so the prefix loop below can append to it through ToList and ToArray.
      curArea.WhaleNamePrefixes = new string[0];
      // Column 2 of SeaAreas is a true/false flag.
      curArea.AvailableForLegendaryCreature = bool.Parse(SeaAreasCSV[2, i]);
      SeaAreas.Add(curArea);
    }

    // Whale name prefixes: column 1 names the sea area and column 2 the prefix, while column 0 is
    // not read. First throws if an area is missing from the SeaAreas sheet. Each prefix rebuilds
    // that area's array, keeping sheet order.
    for (int i = 1; i < WhaleNamePrefixesCSV.GetUpperBound(1); i++)
    {
      SeaAreasDB.SeaAreaType curArea = (SeaAreasDB.SeaAreaType)Enum.Parse(typeof(SeaAreasDB.SeaAreaType), WhaleNamePrefixesCSV[1, i], true);
      SeaArea areaData = SeaAreas.Where(a => a.Area == curArea).First();
      List<string> prefixes = areaData.WhaleNamePrefixes.ToList();
      prefixes.Add(WhaleNamePrefixesCSV[2, i]);
      areaData.WhaleNamePrefixes = prefixes.ToArray();
    }

    SeaAreasDB SeasDB = new SeaAreasDB();
    SeasDB.SeaAreas = SeaAreas.ToArray();

    // Each historical news row is one issue: column 1 year, 2 month name, three headlines with
    // title and category at 3-4, 6-7 and 8-9, and an image id in column 5.
    List<HistoricalNews> HistoryNews = new List<HistoricalNews>();
    List<ImageHistoricalNews> CompleteIssuesImages = new List<ImageHistoricalNews>();
    for (int row = 1; row < newsHistoryCsv.GetUpperBound(1); row++)
    {
      // The year comes from column 1; column 0 is not read.
      int issueYear = int.Parse(newsHistoryCsv[1, row]);
      // Turns the month name into its number through MonthNames. The name must match the calendar
      // sheet exactly, and an unmatched name gives -1.
      int issueMonth = Array.IndexOf(CalInfo.MonthNames, newsHistoryCsv[2, row]);
      // IDs are the list count before each add, so they run 0, 1, 2 for the first row and 3, 4, 5
      // for the second. PositionIndex 0-2 marks the headline slot.
      HistoryNews.Add(GetNewsFromCSVRow(newsHistoryCsv, 3, row, HistoryNews.Count, 0, issueMonth, issueYear));
      HistoryNews.Add(GetNewsFromCSVRow(newsHistoryCsv, 6, row, HistoryNews.Count, 1, issueMonth, issueYear));
      HistoryNews.Add(GetNewsFromCSVRow(newsHistoryCsv, 8, row, HistoryNews.Count, 2, issueMonth, issueYear));

      ImageHistoricalNews newHistImageNews = new ImageHistoricalNews();
      newHistImageNews.Month = issueMonth;
      newHistImageNews.Year = issueYear;
      // Looks up the image by string ID among SpriteAssets. A missing image logs a warning, and
      // the issue is still added without an image.
      SpriteDBAsset imageRes = SpriteAssets.Where(s=>s.ID==newsHistoryCsv[5, row]).FirstOrDefault();
      if (imageRes != null)
        newHistImageNews.Image = imageRes.sprite;
      else
        Debug.LogWarning("Image not present to newspaper issue " + issueMonth + "/" + issueYear);
      CompleteIssuesImages.Add(newHistImageNews);
    }

    // Gameplay news groups titles by category. The first row of a category creates the entry, with
    // its ID set to the number of entries so far, and later rows append their title to it.
    List<GameplayNews> GameplayNews = new List<GameplayNews>();
    for(int i=1; i<NewsGameplayCsv.GetUpperBound(1); i++)
    {
      // This parse has no ignoreCase argument, so category names must match the enum's case
      // exactly.
      NewsDB.NewsCategory category = (NewsDB.NewsCategory)Enum.Parse(typeof(NewsDB.NewsCategory),NewsGameplayCsv[0,i]);
      List<GameplayNews> SameCategory = GameplayNews.Where(n=>n.Category==category).ToList();
      GameplayNews news;

      if(SameCategory.Count == 0)
      {
        news = new GameplayNews();
        news.ID=GameplayNews.Count;
        news.Category=category;
        GameplayNews.Add(news);
      }
      else
      {
        news = SameCategory[0];
      }

      string title = NewsGameplayCsv[1,i];
      List<string> titles = news.Titles.ToList();
      titles.Add(title);
      news.Titles = titles.ToArray();
    }

    for (int i = 1; i < newsGameplayImagesCsv.GetUpperBound(1); i++)
    {
      NewsDB.NewsCategory category = (NewsDB.NewsCategory)Enum.Parse(typeof(NewsDB.NewsCategory), newsGameplayImagesCsv[0, i]);
      // First throws if no gameplay title row defined this category, so every image category needs
      // at least one title row.
      GameplayNews news = GameplayNews.Where(n=>n.Category==category).First();

      List<Sprite> newsImages = news.Images.ToList();
      SpriteDBAsset image = SpriteAssets.Where(a=>a.ID == newsGameplayImagesCsv[1, i]).FirstOrDefault();
      // Unknown image IDs are skipped without a warning.
      if (image != null)
      {
        newsImages.Add(image.sprite);
        news.Images = newsImages.ToArray();
      }
    }

    // Display order of the news categories, one per row in column 0, parsed case-sensitively.
    List<NewsDB.NewsCategory> NewsOrder = new List<NewsDB.NewsCategory>();
    for(int i=1; i<NewsOrderCsv.GetUpperBound(1); i++)
    {
      NewsOrder.Add((NewsDB.NewsCategory)Enum.Parse(typeof(NewsDB.NewsCategory),NewsOrderCsv[0,i]));
    }

    NewsDB News = new NewsDB();
    News.HistoryNews = HistoryNews.ToArray();
    News.GameplayNews = GameplayNews.ToArray();
    News.CategoryOrder = NewsOrder.ToArray();
    News.NewsImages = CompleteIssuesImages.ToArray();

    // The pirate names sheet gives two independent lists: prefixes from column 0 and postfixes
    // from column 1, both trimmed, with each ID equal to its position in its own list. Every row
    // adds to both lists, so an empty cell still creates an entry.
    List<NameDB> pirateNames = new List<NameDB>();
    List<NameDB> pirateLastnames = new List<NameDB>();
    for (int i = 1; i < PirateNamesCsv.GetUpperBound(1); i++)
    {
      NameDB nameData = new NameDB();
      nameData.ID = pirateNames.Count;
      nameData.Name = PirateNamesCsv[0, i].Trim();
      pirateNames.Add(nameData);
      nameData = new NameDB();
      nameData.ID = pirateLastnames.Count;
      nameData.Name = PirateNamesCsv[1, i].Trim();
      pirateLastnames.Add(nameData);
    }

    // Shipwreck names come from column 0, untrimmed, with each ID equal to its position.
    List<NameDB> ShipWreckNames = new List<NameDB>();
    for (int i = 1; i < ShipWreckNamesCsv.GetUpperBound(1); i++)
    {
      NameDB nameData = new NameDB();
      nameData.ID = ShipWreckNames.Count;
      nameData.Name = ShipWreckNamesCsv[0, i];
      ShipWreckNames.Add(nameData);
    }

    OtherNamesDB OtherNames = new OtherNamesDB();
    OtherNames.PiratePrefixes = pirateNames.ToArray();
    OtherNames.PiratePostfixes = pirateLastnames.ToArray();
    OtherNames.ShipwreckNames = ShipWreckNames.ToArray();

    // Quests: the ID comes from column 0 rather than from the row position; then 1 category, 2
    // title, 3 description, 4 success condition.
    List<QuestInfo> Quests = new List<QuestInfo>();
    for (int i = 1; i < QuestsCSV.GetUpperBound(1); i++)
    {
      QuestInfo curQuest = new QuestInfo();
      curQuest.ID = int.Parse(QuestsCSV[0, i]);
      QuestsInfoDB.QuestCategoryType categoryType = (QuestsInfoDB.QuestCategoryType)Enum.Parse(typeof(QuestsInfoDB.QuestCategoryType),QuestsCSV[1,i], true);
      curQuest.Category = categoryType;
      curQuest.Title = QuestsCSV[2, i];
      curQuest.Description = QuestsCSV[3, i];
      QuestsInfoDB.SuccessCondition condition = (QuestsInfoDB.SuccessCondition)Enum.Parse(typeof(QuestsInfoDB.SuccessCondition), QuestsCSV[4, i], true);
      curQuest.SuccessCondition = condition;
      Quests.Add(curQuest);
    }

    // Quest categories pair a category with a quest type and a display name.
    List<QuestCategory> QuestCategories = new List<QuestCategory>();
    for (int i = 1; i < QuestCategoriesCSV.GetUpperBound(1); i++)
    {
      QuestCategory curCategory = new QuestCategory();
      QuestsInfoDB.QuestCategoryType category = (QuestsInfoDB.QuestCategoryType)Enum.Parse(typeof(QuestsInfoDB.QuestCategoryType), QuestCategoriesCSV[0, i], true);
      QuestsInfoDB.QuestType type = (QuestsInfoDB.QuestType)Enum.Parse(typeof(QuestsInfoDB.QuestType), QuestCategoriesCSV[1, i], true);
      curCategory.Category = category;
      curCategory.Type = type;
      curCategory.Name = QuestCategoriesCSV[2, i];
      QuestCategories.Add(curCategory);
    }


    QuestsInfoDB QuestsInfo = new QuestsInfoDB();
    QuestsInfo.Quests = Quests.ToArray();
    QuestsInfo.Categories = QuestCategories.ToArray();

    // Notifications: 0 type, 1 name, 2 category, 3 order, then parameter types from column 4 until
    // the first empty cell or the sheet's last column, which the < bound leaves unread.
    List<Notification> Notifications = new List<Notification>();
    for (int i = 1; i < NotificationsCSV.GetUpperBound(1); i++)
    {
      Notification curNotification = new Notification();
      NotificationsDB.NotificationType type = (NotificationsDB.NotificationType)Enum.Parse(typeof(NotificationsDB.NotificationType),NotificationsCSV[0,i],true);
      curNotification.Type = type;
      curNotification.Name = NotificationsCSV[1, i];
      NotificationsDB.CategoryType categoryType = (NotificationsDB.CategoryType)Enum.Parse(typeof(NotificationsDB.CategoryType), NotificationsCSV[2, i], true);
      curNotification.Category = categoryType;
      curNotification.Order = int.Parse(NotificationsCSV[3, i]);

      List<NotificationsDB.ParameterType> parameters = new List<NotificationsDB.ParameterType>();
      for(int j=4; j<NotificationsCSV.GetUpperBound(0); j++)
      {
        string parameterType = NotificationsCSV[j, i];
        if (parameterType == string.Empty)
          break;
        NotificationsDB.ParameterType type2 = (NotificationsDB.ParameterType)Enum.Parse(typeof(NotificationsDB.ParameterType), parameterType, true);
        parameters.Add(type2);
      }
      curNotification.Parameters = parameters.ToArray();
      Notifications.Add(curNotification);
    }

    // Parameter specs use the same name-then-source-types layout as the other spec sheets.
    List<NotificationParameterSpec> NotificationsParams = GetTypesFromCSV<NotificationParameterSpec, NotificationsDB.ParameterType>(NotificationParametersCSV);
    
    // Notification strings: 0 notification type, 1 string type, 2 text. A notification may have
    // several rows.
    List<NotificationString> NotificationStrings = new List<NotificationString>();
    for (int i = 1; i < NotificationStringsCSV.GetUpperBound(1); i++)
    {
      NotificationString curString = new NotificationString();
      NotificationsDB.NotificationType type = (NotificationsDB.NotificationType)Enum.Parse(typeof(NotificationsDB.NotificationType), NotificationStringsCSV[0, i],true);
      curString.Notification = type;
      NotificationString.StringType stringType = (NotificationString.StringType)Enum.Parse(typeof(NotificationString.StringType), NotificationStringsCSV[1, i], true);
      curString.Type = stringType;
      curString.String = NotificationStringsCSV[2, i];
      NotificationStrings.Add(curString);
    }
    
    NotificationsDB NotificationsDB = new NotificationsDB();
    NotificationsDB.Notifications = Notifications.ToArray();
    NotificationsDB.Parameters = NotificationsParams.ToArray();
    NotificationsDB.Strings  = NotificationStrings.ToArray();
    // NotificationSettings is a key/value sheet with values in column 1, rows 0-3.
    NotificationsDB.MaxHPRatioForLowHP = int.Parse(NotificationSettingsCSV[1, 0]);
    NotificationsDB.MaxMoraleForLowMorale = float.Parse(NotificationSettingsCSV[1, 1]);
    NotificationsDB.MaxHPRatioForShipLowHP = int.Parse(NotificationSettingsCSV[1, 2]);
    NotificationsDB.MaxDaysForLowResource = int.Parse(NotificationSettingsCSV[1, 3]);

    // Tooltip IDs are the string.GetHashCode of the key in column 0, so code that looks a tooltip
    // up must hash its key the same way. Trailing whitespace is trimmed from the text.
    List<TooltipString> TooltipStrings = new List<TooltipString>();
    for (int i = 1; i < TooltipsCSV.GetUpperBound(1); i++)
    {
      TooltipString curTooltip = new TooltipString();
      string Text = TooltipsCSV[1, i].TrimEnd();
      curTooltip.ID = TooltipsCSV[0,i].GetHashCode();
      curTooltip.Text = Text;
      TooltipStrings.Add(curTooltip);
    }

    TooltipsDB TooltipStringsDB = new TooltipsDB();
    TooltipStringsDB.Strings = TooltipStrings.ToArray();
    List<ResourceInfo> Resources = new List<ResourceInfo>();
    // Resources: 0 resource type, 1-3 three buy prices, 4 description.
    for (int i = 1; i < ResourcesCSV.GetUpperBound(1); i++)
    {
      ResourceInfo curResource = new ResourceInfo();
      curResource.ResourceType = (ShipDB.ResourceType)Enum.Parse(typeof(ShipDB.ResourceType), ResourcesCSV[0, i], true);
      int[] BuynPrices = new int[3];
      BuynPrices[0] = int.Parse(ResourcesCSV[1, i]);
      BuynPrices[1] = int.Parse(ResourcesCSV[2, i]);
      BuynPrices[2] = int.Parse(ResourcesCSV[3, i]);
      curResource.BuyPrices = BuynPrices;
      curResource.Description = ResourcesCSV[4, i];
      Resources.Add(curResource);
    }

    ResourcesDB ResourcesDB = new ResourcesDB();
    ResourcesDB.Resources = Resources.ToArray();

    List<ObjectSpec> Objects = new List<ObjectSpec>();
    for (int i = 1; i < ObjectsCSV.GetUpperBound(1); i++)
    {
      ObjectSpec curSpec = new ObjectSpec();
      curSpec.ObjectType = (ObjectsDB.ObjectType)Enum.Parse(typeof(ObjectsDB.ObjectType),ObjectsCSV[0,i],true);
      curSpec.Name = ObjectsCSV[1, i];
      // The sheet stores line breaks as a backslash followed by n, and this turns them into real
      // newlines.
      curSpec.Description = ObjectsCSV[2, i].Replace("\\n", "\n");
      Objects.Add(curSpec);
    }

    ObjectsDB ObjectsDB = new ObjectsDB();
    ObjectsDB.Specs = Objects.ToArray();

    

    // Quest types: 0 type, 1 category, 2 name, 3 number, with type and number together identifying
    // a spec. Strings starts empty so the next loop can fill it.
    List<QuestSpec> QSpecs = new List<QuestSpec>();
    for (int i = 1; i < QuestTypesCSV.GetUpperBound(1); i++)
    {
      QuestSpec spec = new QuestSpec();
      spec.Type = (QuestsSpecsDB.QuestType)Enum.Parse(typeof(QuestsSpecsDB.QuestType), QuestTypesCSV[0, i], true);
      spec.Category = (QuestsSpecsDB.QuestCategoryType)Enum.Parse(typeof(QuestsSpecsDB.QuestCategoryType), QuestTypesCSV[1, i], true);
      spec.Name = QuestTypesCSV[2, i];
      spec.Number = int.Parse(QuestTypesCSV[3, i]);
      spec.Strings = new List<QuestString>();
      QSpecs.Add(spec);
    }

    // Each quest string attaches to the spec whose type and number match columns 3-4. First throws
    // if no such spec exists, so every pair used here must appear in the types sheet.
    for (int i = 1; i < QuestStringsCSV.GetUpperBound(1); i++)
    {
      QuestString str = new QuestString();
      str.Type = (QuestsSpecsDB.QuestStringType)Enum.Parse(typeof(QuestsSpecsDB.QuestStringType), QuestStringsCSV[0, i], true);
      str.AcceptType = (QuestsSpecsDB.QuestAcceptType)Enum.Parse(typeof(QuestsSpecsDB.QuestAcceptType), QuestStringsCSV[1, i], true);
      str.Text = QuestStringsCSV[2, i];
      QuestsSpecsDB.QuestType questType = (QuestsSpecsDB.QuestType)Enum.Parse(typeof(QuestsSpecsDB.QuestType), QuestStringsCSV[3, i], true);
      int number = int.Parse(QuestStringsCSV[4, i]);
      QuestSpec spec = QSpecs.First(q => q.Type == questType && q.Number == number);
      spec.Strings.Add(str);
    }

    // Minor quest creation: 0 quest type, 1 newspaper slot, 2 monthly chance.
    List<QuestCreationParams> QCParams = new List<QuestCreationParams>();
    for (int i=1; i<QuestMinorCreationParamsCSV.GetUpperBound(1); i++)
    {
      QuestCreationParams QCP = new QuestCreationParams();
      QCP.QuestType = (QuestsSpecsDB.QuestType)Enum.Parse(typeof(QuestsSpecsDB.QuestType), QuestMinorCreationParamsCSV[0, i], true);
      QCP.NewspaperSlot = int.Parse(QuestMinorCreationParamsCSV[1, i]);
      QCP.MonthlyChance = int.Parse(QuestMinorCreationParamsCSV[2, i]);
      QCParams.Add(QCP);
    }

    // The delivery sheet has independent columns of different lengths: resource amounts in column
    // 0, money rewards in 1, a single experience factor at column 2 row 1, and city distance
    // triples in 3-5.
    List<int> PossibleResourceAmounts = new List<int>();
    List<int> DeliveriesMoneyRewards = new List<int>();
    int ExperienceRewardFactor = int.Parse(QuestDeliveryParamsCSV[2, 1]);
    List<CitiesDistanceFactor> CityDistanceFactors = new List<CitiesDistanceFactor>();

    for (int i = 1; i < QuestDeliveryParamsCSV.GetUpperBound(1); i++)
    {
      int num;
      // TryParse lets a column end early or contain blanks; an empty or non-numeric cell is
      // skipped rather than throwing.
      if(int.TryParse(QuestDeliveryParamsCSV[0, i], out num))
        PossibleResourceAmounts.Add(num);
      if(int.TryParse(QuestDeliveryParamsCSV[1, i], out num))
        DeliveriesMoneyRewards.Add(num);

      // A city pair is read only when its first city cell is filled, and the second city and the
      // factor must then be valid.
      if(QuestDeliveryParamsCSV[3, i]!=string.Empty)
      { 
        CitiesDistanceFactor factor = new CitiesDistanceFactor();
        factor.City1 = (CityDB.CityID)Enum.Parse(typeof(CityDB.CityID), QuestDeliveryParamsCSV[3, i], true);
        factor.City2 = (CityDB.CityID)Enum.Parse(typeof(CityDB.CityID), QuestDeliveryParamsCSV[4, i], true);
        factor.Factor = int.Parse(QuestDeliveryParamsCSV[5, i]);
        CityDistanceFactors.Add(factor);
      }
    }

    DeliveriesQuestsParams DelParams = new DeliveriesQuestsParams();
    DelParams.PossibleResourceAmounts = PossibleResourceAmounts.ToArray();
    DelParams.MoneyRewards = DeliveriesMoneyRewards.ToArray();
    DelParams.ExperienceRewardFactor = ExperienceRewardFactor;
    DelParams.CityDistanceFactors = CityDistanceFactors.ToArray();

    // Quest spec params: 0 type, 1 prestige reward, 2 money reward.
    List<QuestSpecParams> QSpecParams = new List<QuestSpecParams>();
    for (int i = 1; i < QuestSpecsCSV.GetUpperBound(1); i++)
    {
      QuestSpecParams curParams = new QuestSpecParams();
      curParams.Type = (QuestsSpecsDB.QuestType)Enum.Parse(typeof(QuestsSpecsDB.QuestType), QuestSpecsCSV[0, i], true);

      curParams.PrestigeReward = int.Parse(QuestSpecsCSV[1, i]);
      curParams.MoneyReward = int.Parse(QuestSpecsCSV[2, i]);
      QSpecParams.Add(curParams);
    }

    // Quest pirates use a vertical layout with no header. Every 5 rows form one record, with
    // values in column 1, and i % 5 picks the field, so rows 0-4 are the first pirate and 5-9 the
    // second.
    List<QuestPirate> QPirates = new List<QuestPirate>();
    QuestPirate qPirates = null;
    for (int i = 0; i < QuestPiratesCSV.GetUpperBound(1); i++)
    {
      int index = i % 5;
      // A new record starts at every fifth row and replaces the previous reference.
      if (index == 0)
        qPirates = new QuestPirate();
      switch (index)
      {
        case 0:
          qPirates.QuestType = (QuestsSpecsDB.QuestType)Enum.Parse(typeof(QuestsSpecsDB.QuestType), QuestPiratesCSV[1, i], true);
          break;
        case 1:
          qPirates.QuestNumber = int.Parse(QuestPiratesCSV[1, i]);
          break;
        case 2:
          qPirates.MarkNumber = int.Parse(QuestPiratesCSV[1, i]);
          break;
        case 3:
          qPirates.Name = QuestPiratesCSV[1, i];
          break;
        // The fifth row of a block completes the record and adds it, so a block cut short by the
        // end of the loop is not added.
        case 4:
          List<string> collisionEvents = new List<string>();
          // Every non-empty cell from column 1 across is kept, so gaps between events are allowed.
          for (int j = 1; j <= QuestPiratesCSV.GetUpperBound(0); j++)
          {
            if (!string.IsNullOrEmpty(QuestPiratesCSV[j, i]))
              collisionEvents.Add(QuestPiratesCSV[j, i]);
          }
          qPirates.CollisionEvents = collisionEvents.ToArray();
          QPirates.Add(qPirates);
          break;
      }
    }

    // Quest combats use the same block layout with 12 rows per combat and i % 12 selecting the
    // field. A record is added on its twelfth row, index 11.
    List<QuestCombat> QCombats = new List<QuestCombat>();
    QuestCombat qCombats = null;
    for (int i = 0; i < QuestCombatsCSV.GetUpperBound(1); i++)
    {
      int index = i % 12;
      if (index == 0)
        qCombats = new QuestCombat();
      switch (index)
      {
        case 0:
          qCombats.QuestType = (QuestsSpecsDB.QuestType)Enum.Parse(typeof(QuestsSpecsDB.QuestType), QuestCombatsCSV[1, i], true);
          break;
        case 1:
          qCombats.QuestNumber = int.Parse(QuestCombatsCSV[1, i]);
          break;
        case 2:
          qCombats.CombatNumber = int.Parse(QuestCombatsCSV[1, i]);
          break;
        case 3:
          // The same cell is parsed as both the older and the newer actor enum, so its name must
          // exist in both.
          qCombats.EnemyType = (CombatActorSpec.ActorType)Enum.Parse(typeof(CombatActorSpec.ActorType), QuestCombatsCSV[1, i], true);
          qCombats.EnemyType2 = (NewCombatActorSpec.ActorType)Enum.Parse(typeof(NewCombatActorSpec.ActorType), QuestCombatsCSV[1, i], true);
          break;
        case 4:
          // The victory type must likewise be valid in both enums.
          qCombats.Victory = (CombatOutcomeCondition.VictoryType)Enum.Parse(typeof(CombatOutcomeCondition.VictoryType), QuestCombatsCSV[1, i], true);
          qCombats.Victory2 = (NewCombatOutcomeSpec.VictoryType)Enum.Parse(typeof(NewCombatOutcomeSpec.VictoryType), QuestCombatsCSV[1, i], true);
          break;
        case 5:
          qCombats.VictoryParameter = int.Parse(QuestCombatsCSV[1, i]);
          break;
        case 7:
          // Rule names from every non-empty cell of the row are parsed into the newer rule enum
          // for SpecialRules2.
          List<CombatSpecialRuleSpec.SpecialRule> rules = new List<CombatSpecialRuleSpec.SpecialRule>();
          List<NewCombatSpecialRuleSpec.SpecialRule> rules2 = new List<NewCombatSpecialRuleSpec.SpecialRule>();
          for (int j = 1; j <= QuestCombatsCSV.GetUpperBound(0); j++)
          {
            if (!string.IsNullOrEmpty(QuestCombatsCSV[j, i]))
            {
              rules2.Add((NewCombatSpecialRuleSpec.SpecialRule)Enum.Parse(typeof(NewCombatSpecialRuleSpec.SpecialRule), QuestCombatsCSV[j, i], true));
            }
          }
          qCombats.SpecialRules = rules.ToArray();
          qCombats.SpecialRules2 = rules2.ToArray();
          break;
        // The order of the cases does not matter; row 6 of each block holds the challenge rating.
        case 6:
          qCombats.ChallengeRating = float.Parse(QuestCombatsCSV[1, i]);
          break;
        case 8:
          // An empty cell leaves the condition unforced and ForcedRandomCondition2 untouched, and
          // any text forces that condition value.
          if (string.IsNullOrEmpty(QuestCombatsCSV[1, i]))
            qCombats.ForceRandomCondition = false;
          else
          {
            qCombats.ForceRandomCondition = true;
            qCombats.ForcedRandomCondition2 = (NewCombatConditionPot.ConditionPot)Enum.Parse(typeof(NewCombatConditionPot.ConditionPot), QuestCombatsCSV[1, i], true);
          }
          break;
        case 9:
          // Unique character IDs spread across the row, each of which must parse as a CharacterID.
          List<UniqueCharactersDB.CharacterID> specialCharacters = new List<UniqueCharactersDB.CharacterID>();
          for (int j = 1; j <= QuestCombatsCSV.GetUpperBound(0); j++)
          {
            if (!string.IsNullOrEmpty(QuestCombatsCSV[j, i]))
              specialCharacters.Add((UniqueCharactersDB.CharacterID)Enum.Parse(typeof(UniqueCharactersDB.CharacterID), QuestCombatsCSV[j, i], true));
          }
          qCombats.SpecialCharactersID = specialCharacters.ToArray();
          break;
        case 10:
          // Forced enemy levels on this row and levels to exclude on the next, both read as
          // integer lists across the row.
          List<int> enemiesLevel = new List<int>();
          for (int j = 1; j <= QuestCombatsCSV.GetUpperBound(0); j++)
          {
            if (!string.IsNullOrEmpty(QuestCombatsCSV[j, i]))
              enemiesLevel.Add(int.Parse(QuestCombatsCSV[j, i]));
          }
          qCombats.ForcedEnemyLevels = enemiesLevel.ToArray();
          break;
        case 11:
          List<int> levelsToExclude = new List<int>();
          for (int j = 1; j <= QuestCombatsCSV.GetUpperBound(0); j++)
          {
            if (!string.IsNullOrEmpty(QuestCombatsCSV[j, i]))
              levelsToExclude.Add(int.Parse(QuestCombatsCSV[j, i]));
          }
          qCombats.LevelsToExclude = levelsToExclude.ToArray();
          QCombats.Add(qCombats);
          break;
      }
    }

    // QuestParams is a key/value sheet with values in column 1, rows 0-5.
    QuestsSpecsDB QMergedParams = new QuestsSpecsDB();
    QMergedParams.PrerequisiteLevelDiffLegendaryCreature = int.Parse(QuestParamsCSV[1, 0]);
    QMergedParams.ShipwreckShipThickness = float.Parse(QuestParamsCSV[1, 1]);
    QMergedParams.ShipOnQuestDistanceThreshold = float.Parse(QuestParamsCSV[1, 2]);
    QMergedParams.RachelShipwreckName = QuestParamsCSV[1, 3];
    QMergedParams.DiabolitoPatrolID = int.Parse(QuestParamsCSV[1, 4]);
    QMergedParams.AbandonQuestPrestigeBonus = int.Parse(QuestParamsCSV[1, 5]);
    QMergedParams.Specs = QSpecs.ToArray();
    QMergedParams.MinorQuestsCreationParams = QCParams.ToArray();
    QMergedParams.DeliveriesParams = DelParams;
    QMergedParams.SpecParams = QSpecParams.ToArray();
    // Optional helper on the same GameObject. When present, it receives the merged quest specs
    // after Specs, creation, delivery and spec params are set, while QuestPirates and QuestCombats
    // are assigned only after the call.
    QuestMarkDBFiller questMarkDBHelper = GetComponent<QuestMarkDBFiller>();
    if (questMarkDBHelper != null)
      questMarkDBHelper.PutQuestMarks(QMergedParams);
    QMergedParams.QuestPirates = QPirates.ToArray();
    QMergedParams.QuestCombats = QCombats.ToArray();

    // PirateSpecs is a key/value sheet with values in column 1 at rows 0-17, except rows 11
    // (collision events) and 13 (languages), which read every non-empty cell across the row.
    PiratesSpecsDB PirateSpecsDB = new PiratesSpecsDB();
    PirateSpecsDB.Speed = int.Parse(PirateSpecsCSV[1, 0]);
    PirateSpecsDB.MaxDistanceFromArea = float.Parse(PirateSpecsCSV[1, 1]);
    PirateSpecsDB.ViewRange = float.Parse(PirateSpecsCSV[1, 2]);
    PirateSpecsDB.CannonRange = float.Parse(PirateSpecsCSV[1,3]);
    PirateSpecsDB.CollisionRange = float.Parse(PirateSpecsCSV[1, 4]);
    PirateSpecsDB.Thickness = float.Parse(PirateSpecsCSV[1, 5]);
    PirateSpecsDB.HitChance = int.Parse(PirateSpecsCSV[1, 6]);
    PirateSpecsDB.CannonDamage = int.Parse(PirateSpecsCSV[1, 7]);
    PirateSpecsDB.ShipHPStopAttackThreshold = int.Parse(PirateSpecsCSV[1, 8]);
    PirateSpecsDB.HitsStopChasingThreshold = int.Parse(PirateSpecsCSV[1, 9]);
    PirateSpecsDB.HitsDestroyThreshold = int.Parse(PirateSpecsCSV[1, 10]);
    List<string> collisionEvents2 = new List<string>();
    for (int j = 1; j <= PirateSpecsCSV.GetUpperBound(0); j++)
    {
      if (!string.IsNullOrEmpty(PirateSpecsCSV[j, 11]))
        collisionEvents2.Add(PirateSpecsCSV[j, 11]);
    }
    PirateSpecsDB.CollisionEvents = collisionEvents2.ToArray();
    PirateSpecsDB.UpdateFrequency = int.Parse(PirateSpecsCSV[1, 12]);
    List<LanguageDB.LanguageType> languages2 = new List<LanguageDB.LanguageType>();
    for (int j = 1; j <= PirateSpecsCSV.GetUpperBound(0); j++)
    {
      if (!string.IsNullOrEmpty(PirateSpecsCSV[j, 13]))
        languages2.Add((LanguageDB.LanguageType)Enum.Parse(typeof(LanguageDB.LanguageType), PirateSpecsCSV[j, 13], true));
    }
    PirateSpecsDB.Languages = languages2.ToArray();
    PirateSpecsDB.BaseMonthlyApperanceChance = int.Parse(PirateSpecsCSV[1, 14]);
    PirateSpecsDB.BonusOtherPiratesMonthlyAppearanceChance = int.Parse(PirateSpecsCSV[1, 15]);
    PirateSpecsDB.MonthlyCaptureChance = int.Parse(PirateSpecsCSV[1, 16]);
    PirateSpecsDB.PassiveDays = int.Parse(PirateSpecsCSV[1, 17]);

    // Unique characters come in blocks of 11 rows with no header and values in column 1, with
    // traits and states spread across the row. A character is added on row 10 of its block.
    List<UniqueCharacter> UniqueCharacters = new List<UniqueCharacter>();
    UniqueCharacter character = null;
    for (int i=0; i<UniqueCharactersCSV.GetUpperBound(1); i++)
    {
      int index = i % 11;
      if (index == 0)
      {
        character = new UniqueCharacter();
        // The ID is chosen by Utils.GetFirstAvailableInt from the IDs of characters already added;
        // the current character is not yet in that list.
        character.ID = Utils.GetFirstAvailableInt(UniqueCharacters.Select(c=>c.ID).ToArray());
      }
      switch (index)
      {
        case 0:
          character.CharID = (UniqueCharactersDB.CharacterID)Enum.Parse(typeof(UniqueCharactersDB.CharacterID), UniqueCharactersCSV[1, i], true);
          break;
        case 1:
          character.Vip = bool.Parse(UniqueCharactersCSV[1, i]);
          break;
        case 2:
          character.Name = UniqueCharactersCSV[1, i];
          break;
        case 3:
          character.Nationality = (NationDB.NationType)Enum.Parse(typeof(NationDB.NationType), UniqueCharactersCSV[1, i], true);
          break;
        case 4:
          character.Class = (CrewClassDB.ClassType)Enum.Parse(typeof(CrewClassDB.ClassType), UniqueCharactersCSV[1,i], true);
          break;
        case 5:
          character.CombatActor = (CombatActorSpec.ActorType)Enum.Parse(typeof(CombatActorSpec.ActorType), UniqueCharactersCSV[1,i], true);
          character.CombatActor2 = (NewCombatActorSpec.ActorType)Enum.Parse(typeof(NewCombatActorSpec.ActorType), UniqueCharactersCSV[1,i], true);
          break;
        case 6:
          character.Level = int.Parse(UniqueCharactersCSV[1, i]);
          break;
        case 7:
          character.SkillBranch = (SkillsDB.SkillType)Enum.Parse(typeof(SkillsDB.SkillType), UniqueCharactersCSV[1, i], true);
          break;
        case 8:
          List<CrewTraitSpecsDB.CrewTraitType> traits = new List<CrewTraitSpecsDB.CrewTraitType>();
          for (int j=1; j<=UniqueCharactersCSV.GetUpperBound(0); j++)
          {
            if (!string.IsNullOrEmpty(UniqueCharactersCSV[j, i]))
              traits.Add((CrewTraitSpecsDB.CrewTraitType)Enum.Parse(typeof(CrewTraitSpecsDB.CrewTraitType), UniqueCharactersCSV[j, i], true));
          }
          character.Traits = traits;
          break;
        case 9:
          List<CrewStateSpecsDB.CrewStateType> states = new List<CrewStateSpecsDB.CrewStateType>();
          for (int j = 1; j <= UniqueCharactersCSV.GetUpperBound(0); j++)
          {
            if (!string.IsNullOrEmpty(UniqueCharactersCSV[j, i]))
              states.Add((CrewStateSpecsDB.CrewStateType)Enum.Parse(typeof(CrewStateSpecsDB.CrewStateType), UniqueCharactersCSV[j, i], true));
          }
          character.States = states;
          break;
        case 10:
          character.ZeroLay = bool.Parse(UniqueCharactersCSV[1, i]);
          UniqueCharacters.Add(character);
          break;
      }
    }

    UniqueCharactersDB UniqueCharactersDB = new UniqueCharactersDB();
    UniqueCharactersDB.Characters = UniqueCharacters.ToArray();

    // Game over types: 0 condition, 1 description.
    List<GameOverType> GameOverTypes = new List<GameOverType>();
    for (int i = 1; i < GameOverTypesCSV.GetUpperBound(1); i++)
    {
      GameOverType curType = new GameOverType();
      curType.Type = (GameOverSpecsDB.GameOverCondition)Enum.Parse(typeof(GameOverSpecsDB.GameOverCondition), GameOverTypesCSV[0, i], true);
      curType.Description = GameOverTypesCSV[1, i];
      GameOverTypes.Add(curType);
    }

    // Captain titles: 0 title type, 1 display text.
    List<GameOverCaptainTitle> CaptainTitles = new List<GameOverCaptainTitle>();
    for (int i=1; i<GameOverCaptainTitlesCSV.GetUpperBound(1); i++)
    {
      GameOverCaptainTitle curTitle = new GameOverCaptainTitle();
      curTitle.Type = (GameOverSpecsDB.GameOverCaptainTitleType)Enum.Parse(typeof(GameOverSpecsDB.GameOverCaptainTitleType), 
        GameOverCaptainTitlesCSV[0, i], true);
      curTitle.Title = GameOverCaptainTitlesCSV[1, i];
      CaptainTitles.Add(curTitle);
    }

    // GameOverParams is a key/value sheet with values in column 1, rows 0-9.
    GameOverSpecsDB GameOverCheckSpecs = new GameOverSpecsDB();
    GameOverCheckSpecs.GameOverTypes = GameOverTypes.ToArray();
    GameOverCheckSpecs.CaptainTitles = CaptainTitles.ToArray();
    GameOverCheckSpecs.GreatLevelThreshold = int.Parse(GameOverParamsCSV[1, 0]);
    GameOverCheckSpecs.GreatPrestigeThreshold = int.Parse(GameOverParamsCSV[1, 1]);
    GameOverCheckSpecs.CowardLevelThreshold = int.Parse(GameOverParamsCSV[1, 2]);
    GameOverCheckSpecs.CowardPrestigeThreshold = int.Parse(GameOverParamsCSV[1, 3]);
    GameOverCheckSpecs.BankerMoneyThreshold = int.Parse(GameOverParamsCSV[1, 4]);
    GameOverCheckSpecs.UnreadyLevelThreshold = int.Parse(GameOverParamsCSV[1, 5]);
    GameOverCheckSpecs.HunterLevelThreshold = int.Parse(GameOverParamsCSV[1, 6]);
    GameOverCheckSpecs.NavigatorLevelThreshold = int.Parse(GameOverParamsCSV[1, 7]);
    GameOverCheckSpecs.ProfessorLevelThreshold = int.Parse(GameOverParamsCSV[1, 8]);
    GameOverCheckSpecs.CarpenterLevelThreshold = int.Parse(GameOverParamsCSV[1, 9]);

    // Generic popups: 0 popup type, 1 title, 2 description, 3-4 two button labels, 5-6 their
    // tooltips. Both arrays always get two entries, even when the cells are empty.
    List<PopupSpec> PopupsSpecs = new List<PopupSpec>();
    for (int i = 1; i < GenericPopupsCSV.GetUpperBound(1); i++)
    {
      PopupSpec pSpec = new PopupSpec();
      pSpec.Type = (GenericPopupManager.PopupType)Enum.Parse(typeof(GenericPopupManager.PopupType), GenericPopupsCSV[0, i], true);
      pSpec.Title = GenericPopupsCSV[1, i];
      pSpec.Description = GenericPopupsCSV[2, i];
      List<string> buttonsText = new List<string>();
      buttonsText.Add(GenericPopupsCSV[3, i]);
      buttonsText.Add(GenericPopupsCSV[4, i]);
      pSpec.ButtonsText = buttonsText.ToArray();
      List<string> buttonsTooltips = new List<string>();
      buttonsTooltips.Add(GenericPopupsCSV[5, i]);
      buttonsTooltips.Add(GenericPopupsCSV[6, i]);
      pSpec.ButtonsTooltips = buttonsTooltips.ToArray();
      PopupsSpecs.Add(pSpec);
    }

    PopupDB Popups = new PopupDB();
    Popups.Popups = PopupsSpecs.ToArray();

    // Safe dock names come from column 0 of each data row.
    List<string> safeDockNames = new List<string>();
    for (int i = 1; i < SafeDockNamesCSV.GetUpperBound(1); i++)
    {
      safeDockNames.Add(SafeDockNamesCSV[0, i]);
    }

    SafeDocksDB SafeDocksSpecs = new SafeDocksDB();
    SafeDocksSpecs.ShipDistanceThreshold = float.Parse(SafeDockParamsCSV[1, 0]);
    SafeDocksSpecs.SafeDockWoodCost = int.Parse(SafeDockParamsCSV[1, 1]);
    SafeDocksSpecs.Names = safeDockNames.ToArray();
    // Slots are not in any sheet. They are copied from the SafeDocks value already on the
    // component before that value is replaced, so DB.SafeDocks must be set beforehand.
    SafeDocksSpecs.Slots = DB.SafeDocks.Slots.ToArray();

    // FogOfWarParams is a key/value sheet with values in column 1, rows 0-2.
    FogOfWarSettingsDB FogOfWarSettings = new FogOfWarSettingsDB();
    FogOfWarSettings.BaseRadius = float.Parse(FogOfWarParamsCSV[1, 0]);
    FogOfWarSettings.SailingCrowsNestBonus = float.Parse(FogOfWarParamsCSV[1, 1]);
    FogOfWarSettings.CrowsNestLevelBonus = float.Parse(FogOfWarParamsCSV[1, 2]);

    // Shipwright levels: 0 level, 1 random ship count, then the minimum fixed ships for Small,
    // Medium and Large classes in columns 2-4.
    List<ShipwrightLevelDB> ShipwrightLevels = new List<ShipwrightLevelDB>();
    for (int i=1; i<ShipwrightLevelCSV.GetUpperBound(1); i++)
    {
      ShipwrightLevelDB curLevel = new ShipwrightLevelDB();      
      curLevel.Level = int.Parse(ShipwrightLevelCSV[0, i]);
      curLevel.AmountRandomShips = int.Parse(ShipwrightLevelCSV[1, i]);
      List<ShipwrightFixedShip> FixedShips = new List<ShipwrightFixedShip>();
      ShipwrightFixedShip FS1 = new ShipwrightFixedShip();
      FS1.Class = ShipsDB.ShipClassType.Small;
      FS1.Min = int.Parse(ShipwrightLevelCSV[2, i]);
      FixedShips.Add(FS1);
      ShipwrightFixedShip FS2 = new ShipwrightFixedShip();
      FS2.Class = ShipsDB.ShipClassType.Medium;
      FS2.Min = int.Parse(ShipwrightLevelCSV[3, i]);
      FixedShips.Add(FS2);
      ShipwrightFixedShip FS3 = new ShipwrightFixedShip();
      FS3.Class = ShipsDB.ShipClassType.Large;
      FS3.Min = int.Parse(ShipwrightLevelCSV[4, i]);
      FixedShips.Add(FS3);
      curLevel.FixedShips = FixedShips.ToArray();
      ShipwrightLevels.Add(curLevel);
    }

    // All sections are assigned together here, replacing whatever the component held before.
    DB.HarborTypes = HarborTypes.ToArray();
    DB.Languages = LanguagesDB;
    DB.Nations = Nations.ToArray();
    DB.Classes = CClasses.ToArray();
    DB.Cities = Cities.ToArray();
    DB.CalendarInfo = CalInfo;
    DB.Modifiers = Mods;
    DB.Config = Config;
    DB.CaptainInfo = CaptainInfo;
    DB.CrewInfo = CrewInfo;
    DB.Skills = Skill;
    DB.Ships = Ships;
    DB.Enemies = Enemies;
    DB.Traits = CrewTraitSpec;
    DB.States = CrewStateSpec;
    DB.SeaAreas = SeasDB;
    DB.News = News;
    DB.OtherNames = OtherNames;
    DB.Quests = QuestsInfo;
    DB.Notifications = NotificationsDB;
    DB.Tooltips = TooltipStringsDB;
    DB.Resources = ResourcesDB;
    DB.Objects = ObjectsDB;
    DB.QuestSpecs = QMergedParams;
    DB.PirateSpecs = PirateSpecsDB;
    DB.UniqueCharacters = UniqueCharactersDB;
    DB.GameOverSpecs = GameOverCheckSpecs;
    DB.Popups = Popups;
    DB.SafeDocks = SafeDocksSpecs;
    DB.FogOfWar = FogOfWarSettings;
    DB.ShipwrightLevels = ShipwrightLevels.ToArray();
    // DebugSettings is JSON rather than CSV and is parsed by JsonUtility into DebugSettingsDB.
    DB.Debug = JsonUtility.FromJson<DebugSettingsDB>(DebugSettings.text);

    // Sized GetUpperBound(1)-1 to match data rows 1 to GetUpperBound(1)-1, which are read with the
    // i+1 offset; for example, an upper bound of 6 gives 5 professions from rows 1-5. Because this
    // is set after the others, a parse error in this sheet leaves the other sections already
    // updated and Professions unchanged.
    ProfessionDB[] Professions = new ProfessionDB[ProfessionsCSV.GetUpperBound(1)-1];
    for(int i=0; i<Professions.Length; i++)
    {
      Professions[i] = new ProfessionDB();
      // Professions: 0 tavern level, 1 crew class, 2-3 min and max crew, 4 max level.
      Professions[i].TavernLevel = int.Parse(ProfessionsCSV[0, i+1]);
      CrewClassDB.ClassType category = (CrewClassDB.ClassType)Enum.Parse(typeof(CrewClassDB.ClassType),ProfessionsCSV[1,i+1],true);
      Professions[i].Profession = category;
      Professions[i].MinCrew = int.Parse(ProfessionsCSV[2, i+1]);
      Professions[i].MaxCrew = int.Parse(ProfessionsCSV[3, i + 1]);
      Professions[i].MaxLevel = int.Parse(ProfessionsCSV[4, i + 1]);
    }
    DB.Professions = Professions;
  }
}
