using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's static tables (cities, classes, ships, traits, quests, strings...). The editor's
/// "Fill Game Static Database" menu of GameStaticDBDescriptor fills them from the CSV sheets; on
/// Awake the parameter lists are parsed into typed values.
/// </summary>
public class GameStaticDB : MonoBehaviour
{
    public HarborTypeDB[] HarborTypes;
    public LanguageDB[] Languages;
    public NationDB[] Nations;
    public CrewClassDB[] Classes;
    public CityDB[] Cities;
    public ProfessionDB[] Professions;
    public CalendarInfoDB CalendarInfo;
    public ModifierSpecsDB Modifiers;
    public ConfigDB Config;
    public CaptainInfoDB CaptainInfo;
    public CrewInfoDB CrewInfo;
    public SkillsDB Skills;
    public ShipsDB Ships;
    public EnemiesDB Enemies;
    public CrewTraitSpecsDB Traits;
    public CrewStateSpecsDB States;
    public SeaAreasDB SeaAreas;
    public NewsDB News;
    public OtherNamesDB OtherNames;
    public QuestsInfoDB Quests;
    public NotificationsDB Notifications;
    public TooltipsDB Tooltips;
    public ResourcesDB Resources;
    public ObjectsDB Objects;
    public QuestsSpecsDB QuestSpecs;
    public PiratesSpecsDB PirateSpecs;
    public UniqueCharactersDB UniqueCharacters;
    public GameOverSpecsDB GameOverSpecs;
    public PopupDB Popups;
    public SafeDocksDB SafeDocks;
    public FogOfWarSettingsDB FogOfWar;
    public ShipwrightLevelDB[] ShipwrightLevels;
    public WindsSpecsDB Winds;
    public DebugSettingsDB Debug;

    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Parses the typed parameters of the tables that keep them as text (modifiers, ship upgrades,
    /// traits, states). Parts already parsed are skipped, so it can run again after a refill.
    /// </summary>
    public void Init()
    {
        if (Modifiers != null && Modifiers.ModParamsSpec != null && Modifiers.ModParamsSpec.Length > 0 &&
            Modifiers.ModParamsSpec[0].sourceTypes != null)
            Modifiers.Init();
        if (Ships != null && Ships.ShipUpgradeTypes != null && Ships.ShipUpgradeTypes.Length > 0 &&
            Ships.ShipUpgradeTypes[0].sourceType != null)
            Ships.Init();
        if (Traits != null && Traits.ParamSpecs != null)
            Traits.Init();
        if (States != null && States.EffectSpecs != null)
            States.Init();
    }

    public CrewClassDB GetClassFromType(CrewClassDB.ClassType type)
    {
        return Classes.FirstOrDefault(c => c.Class == type);
    }

    public CrewClassDB GetMainClassFromSkill(CrewClassDB.WorkingSkillType skill)
    {
        return GetClassFromType(CrewClassDB.ToClass(skill));
    }

    public CityDB GetCityRecord(CityDB.CityID city)
    {
        return Cities.FirstOrDefault(c => c.City == city);
    }

    public NationDB GetNationRecord(NationDB.NationType nation)
    {
        return Nations.FirstOrDefault(n => n.Nation == nation);
    }

    public LanguageDB GetLanguageRecord(LanguageDB.LanguageType language)
    {
        return Languages.FirstOrDefault(l => l.Language == language);
    }

    public HarborTypeDB GetHarborTypeRecord(HarborTypeDB.HarborTypeID harborType)
    {
        return HarborTypes.FirstOrDefault(h => h.HarborType == harborType);
    }

    public ProfessionDB GetProfessionRecord(int tavernLevel, CrewClassDB.ClassType profession)
    {
        return Professions.FirstOrDefault(p => p.TavernLevel == tavernLevel && p.Profession == profession);
    }

    /// <summary>
    /// A knot is one mile per game hour; a game day lasts CalendarInfo.GameSecondsPerDay seconds.
    /// </summary>
    public float KnotsToMilesPerSec(float knots)
    {
        return knots * 24f / CalendarInfo.GameSecondsPerDay;
    }

    public float KnotsToUnitsPerSec(float knots)
    {
        return KnotsToMilesPerSec(knots) * Config.MilesToUnits;
    }

    public float UnitsToMiles(float units)
    {
        return units / Config.MilesToUnits;
    }

    public float MilesToUnits(float miles)
    {
        return miles * Config.MilesToUnits;
    }
}
