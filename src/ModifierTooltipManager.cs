/*
 * Builds tooltip text for modifiers. GetTooltip finds the ModifierTooltip for the modifier's type,
 * stores it and the modifier in the in_ fields, and invokes its UnityEvent. Listeners such as
 * GetTooltip_WhaleArea or GetTooltip_Basic read the in_ fields and write out_Tooltip, which
 * GetTooltip then returns. Because these fields are shared, calls must not overlap. OnLevelLoaded
 * must run before any tooltip is built, because it assigns the cache and database references.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text;
using HeavyDutyInspector;

[System.Serializable]
public class ModifierTooltip
{
    public ModifierInfo.ModifierType Modifier;
    public string[] TooltipKeys;

    /// <summary>
    /// Built on the first read of TooltipHashes and then kept, so later changes to TooltipKeys are
    /// not reflected.
    /// </summary>
    int[] tooltipKeyHashes;
    public int[] TooltipHashes
    {
        get
        {
            if (tooltipKeyHashes == null)
            {
                tooltipKeyHashes = TooltipKeys.Select(k => k.GetHashCode()).ToArray();
            }

            return tooltipKeyHashes;
        }
    }

    public UnityEngine.Events.UnityEvent GetTooltipFunc; 
}

public class ModifierTooltipManager : MonoBehaviour
{
    public ModifierTooltip[] Tooltips;

    TooltipCache tooltipCache;

    //Input variables
    ModifierTooltip in_Tooltip;
    Modifier in_Modifier;

    //Output variables
    string out_Tooltip;

	GameStaticDB gameStaticDB;
	GameDB gameDB;

    void OnLevelLoaded()
    {
        tooltipCache = GetComponent<TooltipCache>();
		gameStaticDB = LevelManager.Instance.gameStaticDB;
		gameDB = LevelManager.Instance.gameDB;
    }

    public string GetTooltip(Modifier modifier)
    {
        ModifierTooltip tooltip = Tooltips.FirstOrDefault(t => t.Modifier == modifier.Type);
        // Reset first, so an unknown type, or an event whose listeners write nothing, returns an
        // empty string rather than the previous tooltip.
        out_Tooltip = string.Empty;
        if (tooltip != null)
        {
            in_Tooltip = tooltip;
            in_Modifier = modifier;

            tooltip.GetTooltipFunc.Invoke();
        }

        return out_Tooltip;
    }

    public bool HasTooltip(Modifier modifier)
    {
        return (Tooltips.FirstOrDefault(t => t.Modifier == modifier.Type) != null);
    }

    public void GetTooltip_WhaleArea()
    {
        StringBuilder tooltip = new StringBuilder(200);

		// Reads tooltip keys 0 to 4 in order: name format, active label, inactive label, period
		// and whale type format. With fewer than five keys the indexing throws.
		ModifierInfo whaleArea = gameStaticDB.Modifiers.ModifiersSpec.First(m => m.Type == in_Modifier.Type);
		//Name
        tooltip.AppendLine(string.Format(tooltipCache.GetTooltip(in_Tooltip.TooltipHashes[0]), whaleArea.Name));

        //Bar
        tooltip.AppendLine("----");

        //Whale Label
        if (Singleton<DBUtils>.Instance.IsWhalingAreaActive(in_Modifier.ID))
            tooltip.AppendLine(tooltipCache.GetTooltip(in_Tooltip.TooltipHashes[1]));
        else
            tooltip.AppendLine(tooltipCache.GetTooltip(in_Tooltip.TooltipHashes[2]));

        //Period
        if (in_Modifier.Type == ModifierInfo.ModifierType.WhaleMigrationRoute)
        {
            int startDay, startMonth, endDay, endMonth;
            int curStartDay, curStartMonth, curEndDay, curEndMonth;
            Singleton<DBUtils>.Instance.GetMigrationRouteActiveDateInterval(in_Modifier.ID, out startDay, out startMonth, out endDay, out endMonth,
                out curStartDay, out curStartMonth, out curEndDay, out curEndMonth);

            // Each day is written as its number followed by the suffix indexed by that same day,
            // and months index MonthNames directly. The format gets eight arguments: the start and
            // end pair first, then the cur pair.
            tooltip.AppendLine(string.Format(tooltipCache.GetTooltip(in_Tooltip.TooltipHashes[3]),
                gameStaticDB.CalendarInfo.MonthNames[startMonth], startDay + gameStaticDB.CalendarInfo.DaySuffixes[startDay],
                gameStaticDB.CalendarInfo.MonthNames[endMonth], endDay + gameStaticDB.CalendarInfo.DaySuffixes[endDay],
                gameStaticDB.CalendarInfo.MonthNames[curStartMonth], curStartDay + gameStaticDB.CalendarInfo.DaySuffixes[curStartDay],
                gameStaticDB.CalendarInfo.MonthNames[curEndMonth], curEndDay + gameStaticDB.CalendarInfo.DaySuffixes[curEndDay]));
        }

        else
            tooltip.AppendLine(tooltipCache.GetTooltip(in_Tooltip.TooltipHashes[3]));

        //Whale type
        EnemiesDB.EnemyCategory whaleType = (in_Modifier.Type == ModifierInfo.ModifierType.WhaleMigrationRoute) ?
			gameDB.Modifiers.GetWhaleTypeInMigrationRoute(in_Modifier.ID) : gameDB.Modifiers.GetWhaleTypeInModifier(in_Modifier.ID);
		// Migration routes and other whale areas resolve their whale type through different
		// database calls; First throws if no category matches.
		EnemyCategoryDB whaleCategory = gameStaticDB.Enemies.Categories.First(c => c.Category == whaleType);
        // Uses Append, not AppendLine, so the tooltip ends without a trailing newline.
        tooltip.Append(string.Format(tooltipCache.GetTooltip(in_Tooltip.TooltipHashes[4]), whaleCategory.Name));

        //Out
        out_Tooltip = tooltip.ToString();
    }

    public void GetTooltip_Basic()
    {
		// Basic layout: the spec name, a separator, then the text for the first tooltip key.
		ModifierInfo modifierSpec = gameStaticDB.Modifiers.ModifiersSpec.First(m => m.Type == in_Modifier.Type);
		
		StringBuilder tooltip = new StringBuilder(200);

        tooltip.AppendLine(modifierSpec.Name);

        tooltip.AppendLine("----");
        tooltip.Append(tooltipCache.GetTooltip(in_Tooltip.TooltipHashes[0]));

        out_Tooltip = tooltip.ToString();
    }
}
