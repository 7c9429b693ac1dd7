/*
 * Works out and updates the player's ship state in gameDB using the static tables in gameStaticDB.
 * It finishes upgrade research, derives ship quality from the average upgrade level, restocks the
 * shipwright each month and gates port services by shipwright level. It also writes combat results
 * back to the captain, crew and whaleboats, and computes encounter chances, speeds, health, cargo,
 * repairs, resources and crew lay. Many methods chain on each other, for example BuyShip through
 * CanBuyShip and AddResource through GetResourceSpaceLeft and GetShipCargoBarrelsLeft. ShipQuality
 * must be refreshed after upgrade levels or the hull type change, because health, speed and cargo
 * all read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Smooth.Slinq;

public partial class DBUtils : Singleton<DBUtils> {

    //ship stuff
    public void CheckResearchingUpgradesToInstall() {
        // Rebuilds the research list, keeping only entries that are not installed on this call. An
        // entry installs when enough whole days have passed for the next level's BuildDays and the
        // ship is in the city where the research started. For example, a start on day 1 with
        // BuildDays 10 installs on day 11 or later, if the ship is in that city.
        List<ResearchingUpgrade> newResearches = new List<ResearchingUpgrade>();
        foreach (ResearchingUpgrade researchingUpgrade in gameDB.Ship.CurrentResearches) {
            int curLevel = gameDB.Ship.UpgradeLevels[(int)researchingUpgrade.Upgrade];
            // The target level record is looked up only by the next level number (current level +
            // 1), not by the upgrade type.
            ShipUpgradeLevelDB targetLevelInfo =
                gameStaticDB.Ships.GetShipUpgradeLevel(curLevel + 1);
            // TimeSpan.Days counts whole days only, so 9 days and 23 hours still reads as 9.
            TimeSpan timeToInstall = gameDB.CurrentTime.GetDateTime().Subtract(researchingUpgrade.StartDate.GetDateTime());
            if (timeToInstall.Days >= targetLevelInfo.BuildDays && researchingUpgrade.City == gameDB.CurrentCity) {
                // Quality is recomputed after the increment because GetShipQualityFromType reads
                // these same UpgradeLevels.
                gameDB.Ship.UpgradeLevels[(int)researchingUpgrade.Upgrade]++;
                gameDB.Ship.ShipQuality = GetShipQualityFromType(gameDB.Ship.Ship);
                Stats.AddResearchStat(ResearchEventStat.ResearchEventType.Researched,researchingUpgrade.Upgrade,gameDB.Ship.UpgradeLevels[(int)researchingUpgrade.Upgrade],gameDB.CurrentCity);
            } else {
                newResearches.Add(researchingUpgrade);
            }
        }
        // The list is swapped in after the loop, since removing items from CurrentResearches
        // during the foreach would invalidate the enumerator.
        gameDB.Ship.CurrentResearches = newResearches;
    }

    /// <summary>
    /// The set of upgrades comes from the given ship type, but the levels are always read from the
    /// player's current ship. For example, levels 1, 2 and 3 over three upgrades give 2.0. An empty
    /// AvailableUpgrades gives 0/0, which in float arithmetic is NaN.
    /// </summary>
    public float GetCompartmentsAverageLevelFromType(ShipsDB.ShipType shipType) {
        ShipTypeDB shipTypeSpec = gameStaticDB.Ships.GetShipType(shipType);
        float compartmentsAverageLevel = 0;
        foreach (ShipsDB.ShipUpgradeType upgradeType in shipTypeSpec.AvailableUpgrades) {
            compartmentsAverageLevel += gameDB.Ship.UpgradeLevels[(int)upgradeType];
        }
        return compartmentsAverageLevel / shipTypeSpec.AvailableUpgrades.Length;
    }

    //ship management in ports stuff
    public ShipsDB.ShipQualityType GetShipQualityFromType(ShipsDB.ShipType shipType) {
        // Picks the quality with the highest MinCompartmentLevel that the average reaches,
        // whatever the table order. Rotten is the default when no threshold above zero is met.
        float compartmentsAverageLevel = GetCompartmentsAverageLevelFromType(shipType);
        ShipsDB.ShipQualityType shipQuality = ShipsDB.ShipQualityType.Rotten;
        float usedMinCompartments = 0;
        foreach (ShipQualityDB shipQualityDB in gameStaticDB.Ships.ShipQualities) {
            // The strict comparison against usedMinCompartments stops a lower threshold that comes
            // later from overwriting a higher one. With thresholds 1, 2 and 3 and an average of
            // 2.5, the quality for 2 wins. For equal thresholds, the first entry wins.
            if (shipQualityDB.MinCompartmentLevel > usedMinCompartments && compartmentsAverageLevel >= shipQualityDB.MinCompartmentLevel) {
                shipQuality = shipQualityDB.Quality;
                usedMinCompartments = shipQualityDB.MinCompartmentLevel;
            }
        }
        return shipQuality;
    }

    /// <summary>
    /// Restocks at most once per calendar month. The stock is kept while the stored month and year
    /// match the current ones.
    /// </summary>
    public void RefreshShipwrightShips() {
        if (gameDB.Shipwright.Month == gameDB.CurrentTime.Month && gameDB.Shipwright.Year == gameDB.CurrentTime.Year) {
            return;
        }
        List<AvailableShip> availableShips = new List<AvailableShip>();
        List<ShipsDB.ShipType> randomShips = new List<ShipsDB.ShipType>();
        int shipwrightLevel = gameStaticDB.GetCityRecord(gameDB.CurrentCity).ShipwrightLevel;
        // The city's shipwright level selects a level record. When none matches, the method
        // returns before stamping the month, so every later call tries again.
        ShipwrightLevelDB level = gameStaticDB.ShipwrightLevels.FirstOrDefault(l => l.Level == shipwrightLevel);
        if (level == null) {
            return;
        }
        // Each fixed entry adds Min random ships of its class, then AmountRandomShips more of any
        // type are added. For example, one entry of Min 2 plus AmountRandomShips 3 gives five
        // ships.
        foreach (ShipwrightFixedShip fixedShip in level.FixedShips) {
            for (int i = 0; i < fixedShip.Min; i++) {
                randomShips.Add(gameStaticDB.Ships.GetRandomShipTypeByClass(fixedShip.Class));
            }
        }
        for (int i = 0; i < level.AmountRandomShips; i++) {
            randomShips.Add(gameStaticDB.Ships.GetRandomShipType());
        }
        foreach (ShipsDB.ShipType randomShip in randomShips) {
            AvailableShip s = new AvailableShip();
            s.Ship = randomShip;
            // Offered quality is derived from the player's current upgrade levels through
            // GetShipQualityFromType, not from anything stored on the offered ship.
            s.Quality = GetShipQualityFromType(randomShip);
            s.Name = GetAvailableShipName();
            availableShips.Add(s);
        }
        // OrderBy is a stable sort, so ships of the same class keep their generation order.
        gameDB.Shipwright.Ships = availableShips
            .OrderBy(s => (int)gameStaticDB.Ships.GetShipType(s.Ship).Class).ToList();
        // The month and year are stamped only after a successful restock, which is what makes the
        // early return at the top work.
        gameDB.Shipwright.Month = gameDB.CurrentTime.Month;
        gameDB.Shipwright.Year = gameDB.CurrentTime.Year;
    }

    /// <summary>
    /// Port services are gated by the city's shipwright level: repair needs 1, buying needs 2 and
    /// the laboratory needs 3, so a higher level includes every lower service. Each overload
    /// without arguments checks the current city.
    /// </summary>
    public bool IsRepairShipAvailable(CityDB.CityID city) {
        var cityInfo = gameStaticDB.GetCityRecord(city);
        return cityInfo.ShipwrightLevel >= 1;
    }
    public bool IsRepairShipAvailable() {
        return IsRepairShipAvailable(gameDB.CurrentCity);
    }
    public bool IsBuyShipAvailable(CityDB.CityID city) {
        var cityInfo = gameStaticDB.GetCityRecord(city);
        return cityInfo.ShipwrightLevel >= 2;
    }
    public bool IsBuyShipAvailable() {
        return IsBuyShipAvailable(gameDB.CurrentCity);
    }
    public bool IsLaboratoryShipAvailable(CityDB.CityID city) {
        var cityInfo = gameStaticDB.GetCityRecord(city);
        return cityInfo.ShipwrightLevel >= 3;
    }
    public bool IsLaboratoryShipAvailable() {
        return IsLaboratoryShipAvailable(gameDB.CurrentCity);
    }

    /// <summary>
    /// Combat results overwrite HP with the combat entity's final Health.
    /// </summary>
    private void ApplyManOverBoardCombatOutcomeToCaptain(ManOverBoardCombatEntity man) {
        gameDB.Captain.HP = man.Health;
    }

    private void ApplyManOverBoardCombatOutcomeToCrewMember(ManOverBoardCombatEntity man, CrewMember member, bool legendaryKilled) {
        member.HP = man.Health;
        // The |= only ever sets the legendary flag, so a member who already has it keeps it after
        // later fights.
        member.HasKilledLegendary |= legendaryKilled;
    }

    private void ApplyManOnBoardCombatOutcomeToCaptain(ManOnBoardCombatEntity man) {
        gameDB.Captain.HP = man.Health;
    }

    private void ApplyManOnBoardCombatOutcomeToCrewMember(ManOnBoardCombatEntity man, CrewMember member, bool legendaryKilled) {
        member.HP = man.Health;
        member.HasKilledLegendary |= legendaryKilled;
    }

    private void ApplyWhaleboatCombatOutcomeToDB(WhaleboatCombatEntity whaleboat, Whaleboat dbWhaleboat) {
        dbWhaleboat.HP = (int) whaleboat.Health;
    }

    /// <summary>
    /// First decides whether any legendary whale died. If one did, every surviving crew member in
    /// entities gets credit for it. Then each entity's final state is written back to its DB
    /// record. Entity types other than the three handled here are ignored.
    /// </summary>
    public void ApplyCombatOutcomeToDB(List<CombatEntity> entities, List<CombatEntity> deadEnemies) {
        //check if legendary was killed
        var legendaryKilled = false;
        foreach (CombatEntity deadEnemy in deadEnemies) {
            if (deadEnemy.GetEntityType() != CombatManager.Entity.Whale) {
                continue;
            }
            // The cast relies on the Whale entity type check just above.
            var whale = (WhaleCombatEntity) deadEnemy;
            if (whale.WhaleAge == EnemiesDB.EnemyAge.Legendary) {
                legendaryKilled = true;
                break;
            }
        }

        foreach (CombatEntity entity in entities) {
            switch (entity.GetEntityType()) {
                case CombatManager.Entity.ManOnBoard:
                    var manOnBoard = (ManOnBoardCombatEntity) entity;
                    // An IDDB of -1 marks the captain. Any other value is looked up as a crew
                    // member ID.
                    if (manOnBoard.IDDB != -1) {
                        var member = gameDB.Crew.GetCrewMemberFromID(manOnBoard.IDDB);
                        ApplyManOnBoardCombatOutcomeToCrewMember(manOnBoard, member, legendaryKilled);
                    } else {
                        ApplyManOnBoardCombatOutcomeToCaptain(manOnBoard);
                    }
                    break;
                case CombatManager.Entity.ManOverBoard:
                    var manOverBoard = (ManOverBoardCombatEntity) entity;
                    if (manOverBoard.IDDB != -1) {
                        var member = gameDB.Crew.GetCrewMemberFromID(manOverBoard.IDDB);
                        ApplyManOverBoardCombatOutcomeToCrewMember(manOverBoard, member, legendaryKilled);
                    } else {
                        ApplyManOverBoardCombatOutcomeToCaptain(manOverBoard);
                    }
                    break;
                case CombatManager.Entity.WhaleBoat:
                    var whaleboat = (WhaleboatCombatEntity) entity;
                    // Whaleboats are matched to the ship's DB whaleboats by IDDB. Their float
                    // Health is truncated to int when stored.
                    var dbWhaleboat = gameDB.Ship.GetWhaleboat(whaleboat.IDDB);
                    ApplyWhaleboatCombatOutcomeToDB(whaleboat, dbWhaleboat);
                    break;
            }
        }
    }

    /// <summary>
    /// Max HP is the base health scaled by the whaleboat upgrade's fractional bonus. For example,
    /// base 100 with a bonus of 0.25 gives 125.
    /// </summary>
    public int GetWhaleboatsMaxHealth() {
        int baseHP = gameStaticDB.Ships.WhaleboatBaseHealth;
        float upgradeBonus = Convert.ToSingle(GetUpgradeParameter(ShipsDB.ShipUpgradeType.Whaleboats));
        return Mathf.RoundToInt(baseHP*(1+upgradeBonus));
    }

    /// <summary>
    /// Returns the first pirate whose IDModifier matches the modifier's ID, or null when there is
    /// none. The overload below does the same for a ModifierOnShip.
    /// </summary>
    public PirateOnModifier GetPirateInArea(Modifier modifier) {
        var pirates = gameDB.Modifiers.Pirates.Pirates
            .Where(p => p.IDModifier == modifier.ID)
            .ToList();
        if (pirates.Count == 0) {
            return null;
        }
        return pirates[0];
    }

    public PirateOnModifier GetPirateInArea(ModifierOnShip modifier) {
        var pirates = gameDB.Modifiers.Pirates.Pirates
            .Where(p => p.IDModifier == modifier.ID)
            .ToList();
        if (pirates.Count == 0) {
            return null;
        }
        return pirates[0];
    }

    /// <summary>
    /// Returns true at the first visible whale feeding, mating or migration modifier on the ship
    /// that is currently active. Being active means it is tied to an active WhalingArea quest or
    /// today falls in its season window. A migration route also needs an active migration among the
    /// ship's modifiers.
    /// </summary>
    public bool IsShipOnActiveAndVisibleWhaleArea() {
        List<Modifier> modifiers = ModifiersManager.GetModifiersOnShip();
        foreach (Modifier modifier in modifiers) {
            if (!modifier.Visible) {
                continue;
            }
            if (modifier.Type != ModifierInfo.ModifierType.WhaleFeedingArea &&
                modifier.Type != ModifierInfo.ModifierType.WhaleMatingArea && 
                modifier.Type != ModifierInfo.ModifierType.WhaleMigrationRoute) {
                continue;
            }
            var modifierSpec = gameStaticDB.Modifiers.GetModifierSpec(modifier.Type);
            // Each season bound is the first parameter of a named effect on the modifier spec,
            // read as a day and month with no year.
            int startDay = (int)modifierSpec.GetEffect(ModifierEffectSpec.EffectType.StartDay).Parameters[0];
            int startMonth = (int)modifierSpec.GetEffect(ModifierEffectSpec.EffectType.StartMonth).Parameters[0];
            int endDay = (int)modifierSpec.GetEffect(ModifierEffectSpec.EffectType.EndDay).Parameters[0];
            int endMonth = (int)modifierSpec.GetEffect(ModifierEffectSpec.EffectType.EndMonth).Parameters[0];
            // Finds the active quests whose static quest is a WhalingArea quest. LINQ First throws
            // if an active quest's ID has no static record.
            var activeQuests = gameDB.Quests.ActiveQuests.Where(a => {
                QuestInfo quest = gameStaticDB.Quests.Quests.First(q => q.ID == a.IDQuest);
                return quest.Category == QuestsInfoDB.QuestCategoryType.WhalingArea;
            }).ToList();
            bool includeModifier = false;
            foreach (ActiveQuest activeQuest in activeQuests) {
                if (activeQuest.IDRef == modifier.ID) {
                    includeModifier = true;
                    break;
                }
            }
            // A quest on this area skips the season check. Otherwise today must fall in the
            // primary window or, when the spec defines the StartDay2 effect, in the second window.
            // Specs without a second window skip the modifier.
            if (!includeModifier && !Utils.IsDateInIntervalNoYear(gameDB.CurrentTime.Day, gameDB.CurrentTime.Month,
                startDay, startMonth, endDay, endMonth)) {
                ModifierEffect effect = modifierSpec.GetEffect(
                    ModifierEffectSpec.EffectType.StartDay2);
                if (effect != null) {
                    int startDay2 = (int) modifierSpec.GetEffect(ModifierEffectSpec.EffectType.StartDay2).Parameters[0];
                    int startMonth2 =
                        (int) modifierSpec.GetEffect(ModifierEffectSpec.EffectType.StartMonth2).Parameters[0];
                    int endDay2 = (int) modifierSpec.GetEffect(ModifierEffectSpec.EffectType.EndDay2).Parameters[0];
                    int endMonth2 = (int) modifierSpec.GetEffect(ModifierEffectSpec.EffectType.EndMonth2).Parameters[0];
                    if (!Utils.IsDateInIntervalNoYear(gameDB.CurrentTime.Day, gameDB.CurrentTime.Month,
                        startDay2, startMonth2, endDay2, endMonth2)) {
                        continue;
                    }
                } else {
                    continue;
                }
            }
            if (modifier.Type == ModifierInfo.ModifierType.WhaleMigrationRoute) {
                // The count runs over all modifiers on the ship, not just the current one, so any
                // active migration modifier makes the route count.
                var migrations = modifiers.Slinq().Count(m =>
                    IsMigrationModifierActive(m.ID));
                if (migrations == 0) {
                    continue;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns a whole-number chance for the given modifier type among today's modifiers on the
    /// ship, or 0 when none of that type are present. Types not listed in the switch also give 0.
    /// </summary>
    public int GetEncounterChance(ModifierInfo.ModifierType modifierType) {
        var curModifiers = ModifiersManager.GetDayModifiersOnShip().Where(ms => ms.Type == modifierType).ToList();
        if (curModifiers.Count == 0) {
            return 0;
        }
        var modifierSpec = gameStaticDB.Modifiers.GetModifierSpec(modifierType);
        var modifierClassSpec = gameStaticDB.Modifiers.GetClassSpec(modifierSpec.Class);
        // Whale areas use the same quest and season gating as IsShipOnActiveAndVisibleWhaleArea.
        // Here a quest on any of the matching day modifiers bypasses the season check.
        switch (modifierType) {
            case ModifierInfo.ModifierType.WhaleFeedingArea:
            case ModifierInfo.ModifierType.WhaleMatingArea:
            case ModifierInfo.ModifierType.WhaleMigrationRoute:
                int startDay = (int) modifierSpec.GetEffect(ModifierEffectSpec.EffectType.StartDay).Parameters[0];
                int startMonth = (int) modifierSpec.GetEffect(ModifierEffectSpec.EffectType.StartMonth).Parameters[0];
                int endDay = (int) modifierSpec.GetEffect(ModifierEffectSpec.EffectType.EndDay).Parameters[0];
                int endMonth = (int) modifierSpec.GetEffect(ModifierEffectSpec.EffectType.EndMonth).Parameters[0];
                var activeQuests = gameDB.Quests.ActiveQuests.Where(a => {
                    QuestInfo quest = gameStaticDB.Quests.Quests.First(q => q.ID == a.IDQuest);
                    return quest.Category == QuestsInfoDB.QuestCategoryType.WhalingArea;
                }).ToList();
                bool includeModifiers = false;
                //check if quest for area is started
                foreach (ModifierOnShip curModifier in curModifiers) {
                    foreach (ActiveQuest activeQuest in activeQuests) {
                        if (activeQuest.IDRef == curModifier.ID) {
                            includeModifiers = true;
                            break;
                        }
                    }
                }
                if (!includeModifiers && !Utils.IsDateInIntervalNoYear(gameDB.CurrentTime.Day, gameDB.CurrentTime.Month,
                                         startDay, startMonth, endDay, endMonth)) {
                    ModifierEffect effect = modifierSpec.GetEffect(
                        ModifierEffectSpec.EffectType.StartDay2);
                    if (effect != null) {
                        int startDay2 = (int) modifierSpec.GetEffect(ModifierEffectSpec.EffectType.StartDay2).Parameters[0];
                        int startMonth2 = (int) modifierSpec.GetEffect(ModifierEffectSpec.EffectType.StartMonth2).Parameters[0];
                        int endDay2 = (int) modifierSpec.GetEffect(ModifierEffectSpec.EffectType.EndDay2).Parameters[0];
                        int endMonth2 = (int) modifierSpec.GetEffect(ModifierEffectSpec.EffectType.EndMonth2).Parameters[0];
                        if (!Utils.IsDateInIntervalNoYear(gameDB.CurrentTime.Day, gameDB.CurrentTime.Month,
                            startDay2, startMonth2, endDay2, endMonth2)) {
                            return 0;
                        }
                    } else {
                        return 0;
                    }
                }
                if (modifierType == ModifierInfo.ModifierType.WhaleMigrationRoute) {
                    var migrations = curModifiers.Slinq().Count(m =>IsMigrationModifierActive(m.ID));
                    if (migrations == 0) {
                        return 0;
                    }
                }
                // Hunting whales raises the base chance by HuntWhalesBonus percent. For example, a
                // base of 20 with a bonus of 50 gives round(20 × 1.5) = 30.
                int baseChance = (int)modifierSpec.GetEffect(ModifierEffectSpec.EffectType.BaseWhaleMeetingChance).Parameters[0];
                float huntWhalesBonus = 0;
                if (ShipNavigation.NavType == global::ShipNavigation.NavigationType.HuntWhales) {
                    huntWhalesBonus = gameStaticDB.Ships.HuntWhalesBonus;
                }
                return Mathf.RoundToInt(baseChance*(1+huntWhalesBonus*0.01f));
            case ModifierInfo.ModifierType.SpecialCreatureArea:
            // Special creature areas and shipwrecks both take the BaseCreatureMeetingChance
            // parameter from the modifier's class spec, unscaled.
            case ModifierInfo.ModifierType.Shipwreck:
                int specialCreatureChance = (int)modifierClassSpec.GetParameter(
                    ModifierParamSpec.ModifierParamType.BaseCreatureMeetingChance).Parameters[0];
                return specialCreatureChance;
            case ModifierInfo.ModifierType.Pirates:
                // A pirate chance exists only when a pirate record is attached to today's pirate
                // modifier on the ship.
                var pirate = GetPirateInArea(ModifiersManager.GetDayModifierOnShip(ModifierInfo.ModifierType.Pirates));
                if (pirate == null) {
                    return 0;
                }
                int pirateChance = (int)modifierClassSpec.GetParameter(
                    ModifierParamSpec.ModifierParamType.PirateMeetingChance).Parameters[0];
                return pirateChance;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Unlike GetEncounterChance, this returns a fraction. The base percent and the per-level
    /// crow's nest percent are both scaled by 0.01. For example, 5% base plus 2% per level at level
    /// 3 gives 0.05 + 0.06 = 0.11.
    /// </summary>
    public float GetSpecialCreatureEncounterChance() {
        if (!GetShipModifiers().Contains(ModifierInfo.ModifierType.SpecialCreatureArea))
        {
            return 0f;
        }
        var classSpec = gameStaticDB.Modifiers.GetClassSpec(ModifierClass.ModifierClassType.SpecialCreatures);
        ModifierParam param = classSpec.GetParameter(ModifierParamSpec.ModifierParamType.BaseCreatureMeetingChance);
        int percentageChance = (int)param.Parameters[0];
        var baseChance = percentageChance * 0.01f;
        var crowsNestLevel = GetMaxWorkingSkillLevelInCompartment(ShipsDB.ShipCompartmentType.CrowsNest);
        var crowsNestParam = classSpec.GetParameter(ModifierParamSpec.ModifierParamType.CrowsNestBonusCreatureMeetingChance);
        int percentageCrowsNestChance = (int) crowsNestParam.Parameters[0];
        var crowsNestBonus = percentageCrowsNestChance * 0.01f * crowsNestLevel;
        return baseChance + crowsNestBonus;
    }

    /// <summary>
    /// Returns 0 when the quarterdeck has no members and no lone bonus. Otherwise it sums the
    /// quarterdeck upgrade parameter, the WindsRider skill bonus and QuarterdeckSpeedBonus times
    /// the best working skill level there.
    /// </summary>
    public float GetShipSpeedQuarterdeckBonus() {
        bool loneBonus;
        var members = GetMembersInComparment(ShipsDB.ShipCompartmentType.Quarterdeck, out loneBonus);
        if (members.Length == 0 && !loneBonus) {
            return 0;
        }
        var upgradeBonus = Convert.ToSingle(GetUpgradeParameter(ShipsDB.ShipUpgradeType.Quarterdeck));
        float windsRiderBonus = 0;
        if (IsSkillActive(SkillsDB.SkillLevelType.WindsRider)) {
            windsRiderBonus = gameStaticDB.Skills.WindsRiderNavigationSpeedBonus;
        }
        float memberBonus = 0;
        if (members.Length > 0 || loneBonus) {
            var maxMemberLevel = GetMaxWorkingSkillLevelInCompartment(ShipsDB.ShipCompartmentType.Quarterdeck);
            memberBonus = gameStaticDB.Ships.QuarterdeckSpeedBonus * maxMemberLevel;
        }
        return upgradeBonus + windsRiderBonus + memberBonus;
    }

    /// <summary>
    /// Returns 0 when there is no ModifiersManager, when the ship was hit on the current date, or
    /// when the quarterdeck is unmanned. Otherwise the speed is (BaseSpeed + quality SpeedModifier)
    /// times a bonus factor that never falls below 0.05.
    /// </summary>
    public float GetShipSpeed() {
        if (ModifiersManager == null) {
            return 0;
        }
        if (gameDB.CurrentTime.IsSameDate(gameDB.Ship.LastDateHit)) {
            return 0;
        }
        bool loneBonus;
        var members = GetMembersInComparment(ShipsDB.ShipCompartmentType.Quarterdeck, out loneBonus);
        if (members.Length == 0 && !loneBonus) {
            return 0;
        }
        ShipTypeDB shipType = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
        ShipQualityDB qualityType = gameStaticDB.Ships.GetShipQuality(gameDB.Ship.ShipQuality);
        var baseSpeed = shipType.BaseSpeed;
        var qualityModifier = qualityType.SpeedModifier;
        var qualityBonus = qualityModifier + baseSpeed;
        var currentBonus = ModifiersManager.GetSpeedModifier();
        //mediocre weather bonus for doldrums with weather man skill
        bool foundWeatherMan;
        bool isWeatherManActive = IsSkillActiveInMembers(members, SkillsDB.SkillLevelType.WeatherMan, out foundWeatherMan);
        // Only a negative weather modifier is cancelled. It is cancelled when the WeatherMan skill
        // is active among the quarterdeck members, or when it was found and the lone bonus
        // applies.
        if (currentBonus < 0) {
            if (isWeatherManActive) {
                currentBonus = 0;
            } else if (foundWeatherMan && loneBonus) {
                currentBonus = 0;
            }
        }
        float upgradeBonus = GetShipSpeedQuarterdeckBonus();
        float windBonus = windsManager.GetSpeedModifier();
        // The factor adds weather, quarterdeck and wind bonuses to 1. For example, quality speed
        // 12 with -0.3, +0.2 and +0.1 gives 12 × 1.0 = 12. A sum at or below 0.05 is held at 0.05.
        var totalBonus = 1+currentBonus+upgradeBonus+windBonus;
        totalBonus = Mathf.Max(0.05f, totalBonus);
        return qualityBonus*totalBonus;
    }

    /// <summary>
    /// A reference speed that ignores crew, weather and upgrades. It applies only the wind table's
    /// bonus for normal windward wind, which is stored as a percent.
    /// </summary>
    public float GetShipSpeedNoBonus() {
        ShipTypeDB shipType = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
        ShipQualityDB qualityType = gameStaticDB.Ships.GetShipQuality(gameDB.Ship.ShipQuality);
        var baseSpeed = shipType.BaseSpeed;
        var qualityModifier = qualityType.SpeedModifier;
        var qualityBonus = qualityModifier + baseSpeed;
        float windBonusPercent =
            gameStaticDB.Winds.SpeedBonuses.Slinq().First(s => s.Intensity == WindsManager.Intensity.NormalWind && s.Status == WindsManager.SailingStatus.Windward)
                .SpeedBonus * 0.01f;
        return qualityBonus*(1+windBonusPercent);
    }

    /// <summary>
    /// The pirate speed bonus comes from the player's cannon compartment. It is the Cannon upgrade
    /// parameter plus a per-level percent times the best working level, scaled by 0.01, and it is 0
    /// when the compartment is unmanned.
    /// </summary>
    public float GetPirateShipSpeedCannonBonus() {
        bool loneBonus;
        var members = GetMembersInComparment(ShipsDB.ShipCompartmentType.Cannon, out loneBonus);
        if (members.Length == 0 && !loneBonus) {
            return 0;
        }
        var upgradeBonus = Convert.ToSingle(GetUpgradeParameter(ShipsDB.ShipUpgradeType.Cannon));
        float memberBonus = 0;
        if (members.Length > 0 || loneBonus) {
            var maxMemberLevel = GetMaxWorkingSkillLevelInCompartment(ShipsDB.ShipCompartmentType.Cannon);
            memberBonus = gameStaticDB.Ships.CannonPirateSpeedBonusPerLevel*maxMemberLevel*0.01f;
        }
        return upgradeBonus + memberBonus;
    }

    /// <summary>
    /// Without a ModifiersManager, the pirate moves at the plain spec speed. Otherwise the speed is
    /// scaled by 1 plus the weather at the pirate's own cell plus the cannon bonus.
    /// </summary>
    public float GetPirateShipSpeed(PirateBehaviour pirate) {
        if (ModifiersManager == null) {
            return gameStaticDB.PirateSpecs.Speed;
        }
        var weatherBonus = ModifiersManager.GetSpeedModifier(pirate.CurrentCell);
        var cannonBonus = GetPirateShipSpeedCannonBonus();
        var totalBonus = 1 + weatherBonus + cannonBonus;
        return gameStaticDB.PirateSpecs.Speed*totalBonus;
    }

    public int GetShipMaxHealth() {
        ShipTypeDB shipType = gameStaticDB.Ships.GetShipType(gameDB.Ship.Ship);
        ShipQualityDB qualityType = gameStaticDB.Ships.GetShipQuality(gameDB.Ship.ShipQuality);
        float baseHp = shipType.BaseHP;
        var qualityHpModifier = qualityType.HPModifier;
        // HPModifier is a fraction of base HP. For example, base 200 with 0.1 gives 220.
        var totalHp = baseHp + baseHp*qualityHpModifier;
        return Mathf.RoundToInt(totalHp);
    }

    public int GetShipHPRatio() {
        // Current health relative to max health, returned as a rounded percentage.
        var curHealth = gameDB.Ship.Health/GetShipMaxHealth();
        return Mathf.RoundToInt(curHealth*100);
    }

    /// <summary>
    /// The hold upgrade bonus is always read from the player's current ship, even when another type
    /// and quality are asked for. For example, cargo 100 with a quality modifier of 0.1 and a hold
    /// bonus of 0.2 gives 130.
    /// </summary>
    public int GetShipCargoSpace(ShipsDB.ShipType shipType, ShipsDB.ShipQualityType shipQuality) {
        ShipTypeDB shipTypeDB = gameStaticDB.Ships.GetShipType(shipType);
        ShipQualityDB qualityType = gameStaticDB.Ships.GetShipQuality(shipQuality);
        float baseCargo = shipTypeDB.Cargo;
        var qualityCargo = qualityType.CargoModifier;
        var holdUpgradeBonus = Convert.ToSingle(GetUpgradeParameter(ShipsDB.ShipUpgradeType.Hold));
        var total = baseCargo*(1+qualityCargo+holdUpgradeBonus);
        return Mathf.RoundToInt(total);
    }

    public int GetShipCargoSpace() {
        return GetShipCargoSpace(gameDB.Ship.Ship, gameDB.Ship.ShipQuality);
    }

    public int GetShipCargoBarrelsLeft() {
        return GetShipCargoSpace() - gameDB.Ship.GetResourceBarrels();
    }

    /// <summary>
    /// Buying needs a shipwright level of at least 2 here, a purchasable ship type at that index,
    /// and enough captain cash to cover the cost.
    /// </summary>
    public bool CanBuyShip(int index) {
        if (!IsBuyShipAvailable()) {
            return false;
        }
        var ships = gameDB.Shipwright.Ships;
        if (!IsShipPurchasable(ships[index].Ship)) {
            return false;
        }
        var shipCost = GetAvailableShipCost(index);
        return shipCost <= gameDB.Captain.Cash;
    }

    /// <summary>
    /// The cost is read before the ship leaves the shipwright list, because GetAvailableShipCost
    /// works by index. Quality must be set before health, because GetShipMaxHealth reads
    /// ShipQuality, so the new ship starts at full health.
    /// </summary>
    public bool BuyShip(int index) {
        if (!CanBuyShip(index)) {
            return false;
        }
        var ships = gameDB.Shipwright.Ships;
        var shipSpec = gameStaticDB.Ships.GetShipType(ships[index].Ship);
        var shipCost = GetAvailableShipCost(index);
        gameDB.Ship.Ship = shipSpec.Ship;
        gameDB.Ship.ShipQuality = GetShipQualityFromType(gameDB.Ship.Ship);
        gameDB.Ship.Health = GetShipMaxHealth();
        AddCash(-shipCost);
        gameDB.Shipwright.RemoveShip(ships[index]);
        return true;
    }

    /// <summary>
    /// The cost to reach full health is capped at the largest whole multiple of the per-HP cost the
    /// captain can pay. For example, missing 50 HP at 3 each costs 150, but cash of 100 caps it at
    /// (100/3) × 3 = 99.
    /// </summary>
    public int GetRepairCost() {
        var maxHealth = GetShipMaxHealth();
        var health = Mathf.RoundToInt(gameDB.Ship.Health);
        var healthDifference = maxHealth - health;
        var costToFullHealth = healthDifference*gameStaticDB.Ships.ShipHPRepairCost;
        return Mathf.Min(costToFullHealth, (gameDB.Captain.Cash/gameStaticDB.Ships.ShipHPRepairCost)*gameStaticDB.Ships.ShipHPRepairCost);
    }

    /// <summary>
    /// Heals as many whole HP as the capped cost buys, so 99 at 3 per HP restores 33. Returns false
    /// when nothing is due or no HP is affordable.
    /// </summary>
    public bool RepairShip() {
        if (!IsRepairShipAvailable()) {
            return false;
        }
        var cost = GetRepairCost();
        if (cost > 0) {
            var amountToRepair = cost/gameStaticDB.Ships.ShipHPRepairCost;
            gameDB.Ship.Health += amountToRepair;
            AddCash(-cost);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Free space is the free barrels plus the part of a unit needed to bring this resource to the
    /// next whole number. For example, 4.3 gives 5 - 4.3 = 0.7, so 10 free barrels give 10.7. A
    /// whole value such as 4.0 adds 1.0.
    /// </summary>
    public float GetResourceSpaceLeft(ShipDB.ResourceType resource) {
        float curResource = gameDB.Ship.GetResource(resource);
        int cargoSpaceLeft = GetShipCargoBarrelsLeft();
        var fractionLeft = (float)((int) (curResource + 1)) - curResource;
        return cargoSpaceLeft + fractionLeft;
    }

    public int AddResource(ShipDB.ResourceType resource, int change) {
        var spaceLeft = GetResourceSpaceLeft(resource);
        // A positive change is capped by the free space and truncated, so 15 against 10.7 applies
        // 10. A negative change passes through unchanged.
        var resourceChangeToApply = (int)Mathf.Min(change, spaceLeft);
        return Mathf.RoundToInt(gameDB.Ship.ApplyResourceChange(resource, resourceChangeToApply));
    }

    /// <summary>
    /// Swaps reversed bounds. The +1 makes the upper bound inclusive, because Unity's integer
    /// Random.Range excludes max, so 2 and 5 can yield any of 2 to 5.
    /// </summary>
    public int AddResource(ShipDB.ResourceType resource, int min, int max) {
        if (min > max) {
            var temp = min;
            min = max;
            max = temp;
        }
        return AddResource(resource, UnityEngine.Random.Range(min, max+1));
    }

    /// <summary>
    /// Repair per day is the hold's base regen plus the best working skill level there, and 0 when
    /// nobody works the hold.
    /// </summary>
    public float GetShipRepairPerDay() {
        if (GetMembersInComparment(ShipsDB.ShipCompartmentType.Hold).Count==0) {
            return 0;
        }
        var maxMemberLevel = GetMaxWorkingSkillLevelInCompartment(ShipsDB.ShipCompartmentType.Hold);
        var holdBonus = gameStaticDB.Ships.HoldBaseShipHealthRegen + maxMemberLevel;
        return holdBonus;
    }

    /// <summary>
    /// Repair happens only while the ship carries some wood.
    /// </summary>
    public float GetShipRepairedPerDay() {
        return gameDB.Ship.Wood > 0 ? GetShipRepairPerDay() : 0;
    }

    /// <summary>
    /// Max crew comes from the class of the ship type, not the type itself.
    /// </summary>
    public int GetShipMaxCrew() {
        ShipsDB.ShipType shipType = gameDB.Ship.Ship;
        ShipClassDB shipClassDB = gameStaticDB.Ships.GetShipClassFromType(shipType);
        return shipClassDB.MaxCrew;
    }

    public int GetShipMaxCrew(ShipsDB.ShipType shipType) {
        ShipClassDB shipClassDB = gameStaticDB.Ships.GetShipClassFromType(shipType);
        return shipClassDB.MaxCrew;
    }

    public float GetWoodNeededForRepairHullPerDay() {
        return gameStaticDB.Ships.WoodNeededForRepairPerDay;
    }


    public void UpdateAllCurrentLays() {
        // ToList iterates over a copy of the member list. Unique characters flagged ZeroLay get a
        // lay of 0. Everyone else gets their class lay for their current level, rounded.
        foreach (CrewMember member in gameDB.Crew.Members.ToList()) {
            CrewClassDB classDB = gameStaticDB.GetClassFromType(member.Class);
            UniqueCharacter unique = gameStaticDB.UniqueCharacters.Characters.FirstOrDefault(c => c.ID == member.IDUnique);
            if (unique != null && unique.ZeroLay) {
                member.CurrentLay = 0;
            } else {
                int level = GetCrewMemberLevel(member);
                member.CurrentLay = Mathf.RoundToInt(classDB.GetLayForCrewMemberWithLevel(level));
            }
        }
    }

    /// <summary>
    /// Starts from the stored CurrentLay, not the class table. The member's own Greedy trait, or
    /// else Generous, adds its parameter times the member's level. The captain (ID -1) adds the
    /// captain-side parameter the same way. For example, lay 10 at level 3 with parameters 1 and -2
    /// gives 10 + 3 - 6 = 7. The result is never below 0.
    /// </summary>
    public float GetCurrentMemberLay(CrewMember member) {
        int memberLevel = GetCrewMemberLevel(member);
        float lay = member.CurrentLay;
        float traitBonus = 0;
        if (HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Greedy)) {
            float barrelsPerLevel =  (float)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Greedy, false);
            traitBonus += barrelsPerLevel * memberLevel;
        } else if (HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Generous)) {
            float barrelsPerLevel = (float)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Generous, false);
            traitBonus += barrelsPerLevel * memberLevel;
        }
        if (HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Greedy)) {
            float captainBarrelsPerLevel = (float)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Greedy, true);
            traitBonus += captainBarrelsPerLevel * memberLevel;
        } else if (HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Generous)) {
            float captainBarrelsPerLevel = (float)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Generous, true);
            traitBonus += captainBarrelsPerLevel * memberLevel;
        }
        return Mathf.Max(0, lay + traitBonus);
    }

    /// <summary>
    /// The class table lay at the current level, rounded. It ignores traits and the ZeroLay flag
    /// that UpdateAllCurrentLays applies.
    /// </summary>
    public float GetBaseMemberLay(CrewMember member) {
        CrewClassDB classDB = gameStaticDB.GetClassFromType(member.Class);
        int memberLevel = GetCrewMemberLevel(member);
        return Mathf.RoundToInt(classDB.GetLayForCrewMemberWithLevel(memberLevel));
    }
}
