/*
 * Derives economy and upkeep figures from the live game state (gameDB) and static tuning tables
 * (gameStaticDB): lay shares, daily use of water, food, grog and wood, blubber and oil sale
 * income, healing rates and maximum HP. Crew are addressed by ID, with -1 standing for the
 * captain, as GetMemberTraits shows, so head counts add one for the captain. Higher-level methods
 * build on lower ones: captain income is total income minus the crew's lay share, and the harbor
 * sale reads those incomes before it zeroes the cargo and clears the dead. Most methods only read
 * state; AddCash, the prestige adders and the sale change the captain and ship.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Smooth.Slinq;
using UnityEngine;

public partial class DBUtils : Singleton<DBUtils>
{
    /// <summary>
    /// Starts from the member's base lay and adds level-scaled trait adjustments. The member's own
    /// Greedy or Generous trait counts, with Greedy winning if both are present. The captain's (-1)
    /// Greedy or Generous trait also counts, read with the parameter flag set to true. For example,
    /// a base of 1.5, a member parameter of 0.2 at level 3 and a captain parameter of 0.1 give 1.5
    /// + 0.6 + 0.3 = 2.1. The result is floored at 0.
    /// </summary>
    public float GetMemberLay(CrewMember member)
    {
        int level = GetCrewMemberLevel(member);

        float lay = GetBaseMemberLay(member);


        float traitTotal = 0;
        if (member.Traits.FirstOrDefault(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Greedy) != null)
        {
            float greedyLayBonus = (float)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Greedy, false);

            traitTotal += greedyLayBonus * level;
        }
        else if (member.Traits.FirstOrDefault(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Generous) != null)
        {
            float greedyLayBonus = (float)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Generous, false);
            traitTotal += greedyLayBonus * level;
        }


        // This checks the captain's traits, not the member's, so every member's lay moves with the
        // captain's Greedy or Generous trait.
        if (HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Greedy))
        {
            float greedyLayRaiseBonus = (float)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Greedy, true);
            traitTotal += greedyLayRaiseBonus * level;
        }
        else if (HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Generous))
        {
            float generousLayRaiseBonus = (float)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Generous, true);
            traitTotal += generousLayRaiseBonus * level;
        }

        return Mathf.Max(0, lay + traitTotal);
    }

    /// <summary>
    /// Sums the living members' current lay and can also add the lay still owed to dead members.
    /// The total is capped at 100, which keeps GetCaptainLay at 0 or above.
    /// </summary>
    public float GetCrewLay(List<CrewMember> members, bool includeDeadMembers)
    {
        float crewLay = 0f;
        foreach (CrewMember member in members)
        {
            crewLay += GetCurrentMemberLay(member);
        }

        if (includeDeadMembers)
        {
            foreach (CrewMember member in gameDB.DeadMembers)
            {
                // A dead Orphan gets no lay, and an Insured one gets double. Orphan is checked
                // first, so it wins when a member has both traits.
                float lay = member.CurrentLay;
                if (member.Traits.FirstOrDefault(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Orphan) != null)
                {
                    lay = 0f;
                }
                else if (member.Traits.FirstOrDefault(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Insured) != null)
                {
                    lay *= 2f;
                }
                crewLay += lay;
            }
        }

        // For example, living lays of 60 plus a doubled dead lay of 50 give 110, which is capped
        // to 100.
        return Mathf.Min(100, crewLay);
    }

    public float GetCrewLay()
    {
        CrewMember[] members = gameDB.GetHiredCrewMembers();
        // Dead members are always counted here, so their share lowers the captain's lay until
        // SellOilBlubberAtHarbor clears them.
        return GetCrewLay(new List<CrewMember>(members), true);
    }

    public float GetCaptainLay()
    {
        return 100 - GetCrewLay();
    }

    /// <summary>
    /// Every hired member plus the captain drinks the same static amount. The rationing bonus
    /// scales the total by (1 + bonus) only when water is rationed and includeRationing is true.
    /// For example, a rate of 2 with 4 hired gives 2 × 5 = 10 per day before rationing.
    /// </summary>
    public float GetWaterConsumedPerDay(bool includeRationing)
    {
        float rationingAddition = gameDB.Ship.WaterRationed && includeRationing ? gameStaticDB.Ships.RationingConsumptionBonus : 0;
        return gameStaticDB.Ships.WaterConsumedPerDay * (gameDB.HiredCrew.Count + 1) * (1 + rationingAddition);
    }

    /// <summary>
    /// Splits the heads, captain included, into Gluttonous, Moderate and the rest, each with its
    /// own multiplier. The BalancedRationing skill adds to each multiplier rather than multiplying
    /// it, and ship rationing is applied last to the whole sum. For example, with a rate of 1, five
    /// heads, one Gluttonous at +50 and one Moderate at -25, the total is 1.5 + 0.75 + 3 = 5.25.
    /// </summary>
    public float GetFoodConsumedPerDay(bool includeRationing)
    {
        float total = 0;

        float balancedRationingAddition = 0;
        if (IsSkillActive(SkillsDB.SkillLevelType.BalancedRationing))
        {
            balancedRationingAddition = gameStaticDB.Skills.BalancedRationingFoodUseBonus;
        }

        int gluttonousMembers = GetMembersWithTrait(CrewTraitSpecsDB.CrewTraitType.Gluttonous).Count;
        if (gluttonousMembers > 0)
        {
            int gluttonousBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Gluttonous);
            // The trait parameter is a whole-number percentage, so 50 becomes a factor of 0.5.
            float gluttonousFactor = gluttonousBonus * 0.01f;
            total += gameStaticDB.Ships.FoodConsumedPerDay * (gluttonousMembers) * (1 + gluttonousFactor + balancedRationingAddition);
        }

        int moderateMembers = GetMembersWithTrait(CrewTraitSpecsDB.CrewTraitType.Moderate).Count;
        if (moderateMembers > 0)
        {
            int moderateBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Moderate);
            float moderateFactor = moderateBonus * 0.01f;
            total += gameStaticDB.Ships.FoodConsumedPerDay * (moderateMembers) * (1 + moderateFactor + balancedRationingAddition);
        }

        int totalMembers = gameDB.HiredCrew.Count + 1;
        // Regular heads are whatever remains after the two trait groups are taken out of the hired
        // crew plus the captain.
        int regularMembers = totalMembers - gluttonousMembers - moderateMembers;
        total += gameStaticDB.Ships.FoodConsumedPerDay * regularMembers * (1 + balancedRationingAddition);

        float rationingAddition = gameDB.Ship.FoodRationed && includeRationing ? gameStaticDB.Ships.RationingConsumptionBonus : 0;
        return total * (1 + rationingAddition);
    }

    /// <summary>
    /// Follows the same split as the food calculation, with Drunkard and Teetotal groups, no skill
    /// adjustment, and grog rationing applied to the final total.
    /// </summary>
    public float GetGrogConsumedPerDay(bool includeRationing)
    {
        float total = 0;

        int drunkardMembers = GetMembersWithTrait(CrewTraitSpecsDB.CrewTraitType.Drunkard).Count;
        if (drunkardMembers > 0)
        {
            int drunkardBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Drunkard, false);
            float drunkardFactor = drunkardBonus * 0.01f;
            total += gameStaticDB.Ships.GrogConsumedPerDay * drunkardMembers * (1 + drunkardFactor);
        }

        int teetotalMembers = GetMembersWithTrait(CrewTraitSpecsDB.CrewTraitType.Teetotal).Count;
        if (teetotalMembers > 0)
        {
            int teetotalBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Teetotal, false);
            float teetotalFactor = teetotalBonus * 0.01f;
            total += gameStaticDB.Ships.GrogConsumedPerDay * teetotalMembers * (1 + teetotalFactor);
        }

        int totalMembers = (gameDB.HiredCrew.Count + 1);
        int regularMembers = totalMembers - drunkardMembers - teetotalMembers;

        total += gameStaticDB.Ships.GrogConsumedPerDay * regularMembers;

        float rationingAddition = gameDB.Ship.GrogRationed && includeRationing ? gameStaticDB.Ships.RationingConsumptionBonus : 0;
        return total * (1 + rationingAddition);
    }

    /// <summary>
    /// Values the amount at the static average price, not the current harbor price that
    /// GetIncomeFromBlubber uses.
    /// </summary>
    public float GetAverageBlubberValue(float blubber)
    {
        return blubber * gameStaticDB.Ships.AverageBlubberPrice;
    }

    public float GetAverageOilValue(float oil)
    {
        return oil * gameStaticDB.Ships.AverageOilPrice;
    }

    /// <summary>
    /// Only blubber and oil have a value. Every other resource type falls through to 0.
    /// </summary>
    public float GetResourceAverageValue(ShipDB.ResourceType resource, float resourceAmount)
    {
        switch (resource)
        {
            case ShipDB.ResourceType.Blubber:
                return GetAverageBlubberValue(resourceAmount);

            case ShipDB.ResourceType.Oil:
                return GetAverageOilValue(resourceAmount);
        }
        return 0;
    }

    /// <summary>
    /// Same as the overload above, but values the ship's current stock instead of a given amount.
    /// </summary>
    public float GetResourceAverageValue(ShipDB.ResourceType resource)
    {
        switch (resource)
        {
            case ShipDB.ResourceType.Blubber:
                return GetAverageBlubberValue(gameDB.Ship.Blubber);

            case ShipDB.ResourceType.Oil:
                return GetAverageOilValue(gameDB.Ship.Oil);
        }
        return 0;
    }

    /// <summary>
    /// Dispatches to the per-resource rate methods. Wood ignores includeRationing and uses the
    /// hull-repair rate, and any type not listed yields 0.
    /// </summary>
    public float GetResourceConsumedPerDay(ShipDB.ResourceType resource, bool includeRationing = true)
    {
        switch (resource)
        {
            case ShipDB.ResourceType.Water:
                return GetWaterConsumedPerDay(includeRationing);
            case ShipDB.ResourceType.Food:
                return GetFoodConsumedPerDay(includeRationing);
            case ShipDB.ResourceType.Grog:
                return GetGrogConsumedPerDay(includeRationing);
            case ShipDB.ResourceType.Wood:
                return GetWoodNeededForRepairHullPerDay();
        }
        return 0;
    }

    public int GetResourceDays(ShipDB.ResourceType resource)
    {
        // Wood is consumed at the static WoodNeededForRepairPerDay rate, whatever the hull's
        // state; a rate of zero in the data would make this division infinite.
        float resourceDays = gameDB.Ship.GetResource(resource) / GetResourceConsumedPerDay(resource, true);
        // A fractional day counts as a whole day, so 10 units at 3 per day gives 3.33 and reports
        // 4.
        return (int)(resourceDays + 1 - Mathf.Epsilon);
    }

    /// <summary>
    /// Flags a shortage when any of food, water, grog or wood would last less than seven days. The
    /// rates are taken without rationing, so switching rationing on does not change the threshold.
    /// It returns at the first shortage found.
    /// </summary>
    public bool HasLowResources()
    {
        if (gameDB.Ship.Food < GetFoodConsumedPerDay(false) * 7)
        {
            return true;
        }

        if (gameDB.Ship.Water < GetWaterConsumedPerDay(false) * 7)
        {
            return true;
        }

        if (gameDB.Ship.Grog < GetGrogConsumedPerDay(false) * 7)
        {
            return true;
        }

        if (gameDB.Ship.GetResource(ShipDB.ResourceType.Wood) < GetWoodNeededForRepairHullPerDay() * 7)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds a random per-resource change, indexed by the resource enum's integer value, so the
    /// array is as long as the enum's value list. A negative maxAmount selects removal mode, where
    /// entries are decremented. Otherwise entries are incremented. The out value reports the drawn
    /// amount even if the loop stops early because no types are left.
    /// </summary>
    public int[] GetRandomAmountResources(List<ShipDB.ResourceType> excluded, int minAmount, int maxAmount, out int randomAmount)
    {
        // Positive bounds are clamped to the free cargo space. For example, a minimum of 8 and a
        // maximum of 10 with 6 barrels free both become 6. Negative bounds are left as they are.
        int maxAmountAllowed = GetShipCargoBarrelsLeft();

        if (minAmount > 0 && minAmount > maxAmountAllowed)
        {
            minAmount = maxAmountAllowed;
        }

        if (maxAmount > 0 && maxAmount > maxAmountAllowed)
        {
            maxAmount = maxAmountAllowed;
        }

        // if they are wrongly in order, fix that
        if (minAmount > maxAmount)
        {
            int temp = maxAmount;
            maxAmount = minAmount;
            minAmount = temp;
        }

        int[] values = new int[Enum.GetValues(typeof(ShipDB.ResourceType)).Length];

        List<ShipDB.ResourceType> availableResources = new List<ShipDB.ResourceType>((ShipDB.ResourceType[])Enum.GetValues(typeof(ShipDB.ResourceType)));
        // Delivery and the caller's exclusions can never be picked.
        availableResources.RemoveAll(s => excluded.Contains(s) || s == ShipDB.ResourceType.Delivery);

        bool removeResources = maxAmount < 0;
        // The upper bound is passed as maxAmount + 1 because the integer overload of Random.Range
        // excludes its maximum. For example, -3 to -1 yields -3, -2 or -1.
        randomAmount = UnityEngine.Random.Range(minAmount, maxAmount + 1);
        for (int i = 0; i < Mathf.Abs(randomAmount); i++)
        {
            if (removeResources)
            {
                // Each pass drops types whose stock plus the decrements already chosen would reach
                // 0. This way removal never takes a type below zero. For example, a stock of 2 can
                // be picked twice at most.
                availableResources.RemoveAll(s => { return (GameDB.Ship.GetResource(s) + values[(int)s]) <= 0; });
            }

            // no more resources to pick from
            if (availableResources.Count == 0)
            {
                break;
            }

            int random = UnityEngine.Random.Range(0, availableResources.Count);

            if (removeResources)
            {
                values[(int)availableResources[random]]--;
            }
            else
            {
                values[(int)availableResources[random]]++;
            }
        }

        return values;
    }

    /// <summary>
    /// A non-negative amount returns every type, Delivery included. A negative amount keeps only
    /// the types whose stock can absorb it. For example, -5 drops a type holding 3, and it also
    /// drops Delivery.
    /// </summary>
    public List<ShipDB.ResourceType> GetResourcesWithMinBarrels(int amount)
    {
        List<ShipDB.ResourceType> availableResources = new List<ShipDB.ResourceType>((ShipDB.ResourceType[])Enum.GetValues(typeof(ShipDB.ResourceType)));

        if (amount >= 0)
        {
            return availableResources;
        }

        availableResources.RemoveAll(r => gameDB.Ship.GetResource(r) + amount < 0 || r == ShipDB.ResourceType.Delivery);

        return availableResources;
    }

    /// <summary>
    /// True when health is below half of the maximum. For example, 49 out of 100 is bad, and 50 out
    /// of 100 is not.
    /// </summary>
    public bool HasBadShipCondition()
    {
        int maxHealth = GetShipMaxHealth();
        float currHealth = gameDB.Ship.Health;

        float diff = currHealth / maxHealth;
        if (diff < 0.5f)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The Forecastle upgrade's level parameter, plus a flat bonus when the HaveSomeRest skill is
    /// active.
    /// </summary>
    public int GetForecastleHPRestoredPerDay()
    {
        int baseBonus = (int)GetUpgradeParameter(ShipsDB.ShipUpgradeType.Forecastle);

        int forecastleBonus = baseBonus;

        if (IsSkillActive(SkillsDB.SkillLevelType.HaveSomeRest))
        {
            forecastleBonus += gameStaticDB.Skills.HaveSomeRestForecastleHealthBonus;
        }

        return forecastleBonus;
    }

    /// <summary>
    /// The SickBay upgrade's parameter plus the highest working-skill level among those assigned as
    /// medics.
    /// </summary>
    public int GetSickBayHPRestoredPerDay()
    {
        int baseBonus = (int)GetUpgradeParameter(ShipsDB.ShipUpgradeType.SickBay);

        int workingSkillBonus = GetMaxWorkingSkillLevelInCompartment(ShipsDB.ShipCompartmentType.SickBayMedic);

        int sickbayCureBonus = baseBonus + workingSkillBonus;

        return sickbayCureBonus;
    }

    /// <summary>
    /// A null member means the captain, who is looked up as -1. HealthyFood counts if anyone in the
    /// Caboose has it, while the Forecastle and sick-bay bonuses apply only to someone assigned
    /// there.
    /// </summary>
    public float GetHPRestoredPerDay(CrewMember member)
    {
        float hpFromSkills = 0;
        if (IsSkillActiveInMembers(GetMembersInComparment(ShipsDB.ShipCompartmentType.Caboose), SkillsDB.SkillLevelType.HealthyFood))
        {
            hpFromSkills = gameStaticDB.Skills.HealthyFoodHealthRegenBonus;
        }

        CrewRoomAssignment assign = gameDB.Ship.GetAssignmentFromCrewIndex(member == null ? -1 : member.ID);

        float forecastleBonus = 0;
        if (assign != null && assign.Compartment == ShipsDB.ShipCompartmentType.Forecastle)
        {
            forecastleBonus += GetForecastleHPRestoredPerDay();
        }

        float sickbayBonus = 0;
        if (assign != null && assign.Compartment == ShipsDB.ShipCompartmentType.SickBaySick)
        {
            sickbayBonus += GetSickBayHPRestoredPerDay();
        }

        // If both traits are present, OldSeaDog's percentage replaces Seasick's instead of adding
        // to it. The parameter flag is true only for the captain.
        float modifiers = 0;
        if (HasTrait(member == null ? -1 : member.ID, CrewTraitSpecsDB.CrewTraitType.Seasick))
        {
            int traitPerc = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Seasick, member == null);
            modifiers = traitPerc * 0.01f;
        }
        if (HasTrait(member == null ? -1 : member.ID, CrewTraitSpecsDB.CrewTraitType.OldSeaDog))
        {
            int traitPerc = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.OldSeaDog, member == null);
            modifiers = traitPerc * 0.01f;
        }

        // The trait modifier scales the summed bonuses. For example, 2 + 3 + 0 at -50 gives 2.5.
        return (hpFromSkills + forecastleBonus + sickbayBonus) * (1 + modifiers);
    }

    /// <summary>
    /// Yields 0 when nobody, neither crew nor captain, works the TryWorks. Otherwise it adds the
    /// upgrade parameter, the highest crafting level times the static oil bonus, and the
    /// MasterBoiler bonus.
    /// </summary>
    public float GetBlubberToOilConversionFactorInTryWorks()
    {
        bool isCaptainIn;
        CrewMember[] members = GetMembersInComparment(ShipsDB.ShipCompartmentType.TryWorks, out isCaptainIn);
        if (members.Length == 0 && !isCaptainIn)
        {
            return 0;
        }

        int maxCraftsmanLevel = GetMaxWorkingSkillLevel(members, CrewClassDB.WorkingSkillType.Crafting, isCaptainIn);
        float workingSkillBonus = maxCraftsmanLevel * gameStaticDB.Ships.TryWorksOilBonus;

        // Convert.ToSingle takes the boxed parameter whether it holds an int or a float, where a
        // direct unbox to float would not.
        float upgradeBonus = Convert.ToSingle(GetUpgradeParameter(ShipsDB.ShipUpgradeType.TryWorks));

        float skillBonus = 0;
        bool captainMasterBoiler;
        bool crewMasterBoiler = IsSkillActiveInMembers(members, SkillsDB.SkillLevelType.MasterBoiler, out captainMasterBoiler);
        // The captain's MasterBoiler skill counts only while the captain is in the TryWorks.
        if (crewMasterBoiler || (isCaptainIn && captainMasterBoiler))
        {
            skillBonus = gameStaticDB.Skills.MasterBoilerOilBonus;
        }

        return upgradeBonus + workingSkillBonus + skillBonus;
    }

    /// <summary>
    /// Without the cabin upgrade there is no bonus. Otherwise the level's parameter is read as a
    /// float fraction.
    /// </summary>
    public float GetBlubberOilIncomeBonusFromCaptainsCabin()
    {
        if (GetUpgradeLevel(ShipsDB.ShipUpgradeType.CaptainsCabin) == 0)
        {
            return 0;
        }

        return Convert.ToSingle(GetUpgradeParameter(ShipsDB.ShipUpgradeType.CaptainsCabin));
    }

    public int GetIncomeFromBlubber()
    {
        // Blubber is priced through a fixed ratio to the current harbor's oil price. For example,
        // 100 blubber at a ratio of 0.5, a price of 2 and a cabin bonus of 0.1 gives 110.
        CityHarbor harbor = gameDB.CityHarbors.Cities.Slinq().First(c => c.City == gameDB.CurrentCity);
        return Mathf.RoundToInt(gameDB.Ship.Blubber * gameStaticDB.Ships.BlubberOilPriceRatio * harbor.OilPrice * (1 + GetBlubberOilIncomeBonusFromCaptainsCabin()));
    }

    public int GetIncomeFromOil()
    {
        CityHarbor harbor = gameDB.CityHarbors.Cities.Slinq().First(c => c.City == gameDB.CurrentCity);
        return Mathf.RoundToInt(gameDB.Ship.Oil * harbor.OilPrice * (1 + GetBlubberOilIncomeBonusFromCaptainsCabin()));
    }

    public int GetTotalIncome()
    {
        return GetIncomeFromBlubber() + GetIncomeFromOil();
    }

    /// <summary>
    /// Crew lay is a percentage of the total. Because the captain's income is the remainder, the
    /// two always sum to the total despite rounding. For example, 37.5 of 1000 gives 375 to the
    /// crew and 625 to the captain.
    /// </summary>
    public int GetCrewLayIncome()
    {
        return Mathf.RoundToInt(GetCrewLay() * GetTotalIncome() * 0.01f);
    }

    public int GetCaptainLayIncome()
    {
        return GetTotalIncome() - GetCrewLayIncome();
    }

    /// <summary>
    /// The income is computed before blubber and oil are zeroed, because it reads them. Dead
    /// members are cleared only afterwards, so their lay is deducted from this sale and not from
    /// later ones.
    /// </summary>
    public void SellOilBlubberAtHarbor()
    {
        int captainIncome = GetCaptainLayIncome();

        gameDB.Ship.Blubber = 0;
        gameDB.Ship.Oil = 0;
        // Only the captain's share reaches the cash. The crew's share is not paid out here.
        AddCash(captainIncome);
        gameDB.DeadMembers.Clear();
    }

    public int GetUpgradeLevel(ShipsDB.ShipUpgradeType upgrade)
    {
        return gameDB.Ship.UpgradeLevels[(int)upgrade];
    }

    /// <summary>
    /// Looks up the static upgrade entry for the ship's current level of that upgrade and returns
    /// its boxed parameter.
    /// </summary>
    public object GetUpgradeParameter(ShipsDB.ShipUpgradeType upgrade)
    {
        int level = gameDB.Ship.UpgradeLevels[(int)upgrade];
        ShipUpgradeDB upgradeInfo = gameStaticDB.Ships.GetShipUpgradeFromLevel(upgrade, level);

        // An undefined upgrade level yields a boxed int 0. Callers cast it to int, or convert it
        // to float, as unboxing an int as float throws.
        if (upgradeInfo == null)
        {
            return 0;
        }

        return upgradeInfo.Parameter;
    }

    /// <summary>
    /// An assignment with CrewIndex -1 is the captain. It sets CaptainIn instead of adding an
    /// entry, so the array holds only crew.
    /// </summary>
    public CrewMember[] GetMembersInComparment(ShipsDB.ShipCompartmentType compartment, out bool CaptainIn)
    {
        List<CrewMember> members = new List<CrewMember>();

        CaptainIn = false;

        foreach (CrewRoomAssignment assignment in gameDB.Ship.Assignments)
        {
            if (assignment.Compartment == compartment)
            {
                if (assignment.CrewIndex != -1)
                {
                    members.Add(gameDB.Crew.GetCrewMemberFromID(assignment.CrewIndex));
                }
                else
                {
                    CaptainIn = true;
                }
            }
        }

        return members.ToArray();
    }

    /// <summary>
    /// Returns raw crew indexes, so the captain appears as -1, unlike the array overload.
    /// </summary>
    public List<int> GetMembersInComparment(ShipsDB.ShipCompartmentType compartment)
    {
        return gameDB.Ship.Assignments.Slinq().Where(a => a.Compartment == compartment).Select(a => a.CrewIndex).ToList();
    }

    /// <summary>
    /// Reports the first assignment for the member. When none is found it returns false and leaves
    /// compartment as the caller passed it.
    /// </summary>
    public bool GetCompartmentTheMemberIsIn(int memberIndex, ref ShipsDB.ShipCompartmentType compartment)
    {
        foreach (CrewRoomAssignment assignment in gameDB.Ship.Assignments)
        {
            if (assignment.CrewIndex == memberIndex)
            {
                compartment = assignment.Compartment;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The class table is indexed by the member's class enum value and gives the maximum HP for the
    /// member's level.
    /// </summary>
    public int GetBaseMaxHealth(CrewMember member)
    {
        int level = GetCrewMemberLevel(member);
        return gameStaticDB.Classes[(int)member.Class].GetHPMaxFromLevel(level);
    }

    /// <summary>
    /// Sums the percentage and per-day max-HP effects of the captain's states. It returns true if
    /// either sum is negative. For example, -2 per day held for 5 days adds -10.
    /// </summary>
    public bool AreStatesLoweringCaptainMaxHP()
    {
        int statePointChange = 0;
        float statePercChange = 0;
        foreach (AssignedState state in gameDB.Captain.States)
        {
            List<StateEffect> effects = gameStaticDB.States.GetEffectsFromState(state.State);
            foreach (StateEffect effect in effects)
            {
                int bonus = (int)effect.Parameters[0];
                switch (effect.Type)
                {
                    case CrewStateSpecsDB.CrewStateEffect.MaxHPBonusPerc:
                        statePercChange += bonus * 0.01f;
                        break;
                    case CrewStateSpecsDB.CrewStateEffect.MaxHPBonusPerDay:
                        // Counts whole days from the date the state was assigned to the current
                        // game date, so a per-day effect grows the longer the state is held.
                        int days = gameDB.CurrentTime.GetDateTime().Subtract(new DateTime(state.Year, state.Month, state.Day)).Days;
                        statePointChange += days * bonus;
                        break;
                }
            }
        }

        return statePointChange < 0 || statePercChange < 0;
    }

    /// <summary>
    /// Same test as the captain version, applied to a crew member's states.
    /// </summary>
    public bool AreStatesLoweringMaxHP(CrewMember member)
    {
        int statePointChange = 0;
        float statePercChange = 0;
        foreach (AssignedState state in member.States)
        {
            List<StateEffect> effects = gameStaticDB.States.GetEffectsFromState(state.State);
            foreach (StateEffect effect in effects)
            {
                int bonus = (int)effect.Parameters[0];
                switch (effect.Type)
                {
                    case CrewStateSpecsDB.CrewStateEffect.MaxHPBonusPerc:
                        statePercChange += bonus * 0.01f;
                        break;
                    case CrewStateSpecsDB.CrewStateEffect.MaxHPBonusPerDay:
                        int days = gameDB.CurrentTime.GetDateTime().Subtract(new DateTime(state.Year, state.Month, state.Day)).Days;
                        statePointChange += days * bonus;
                        break;
                }
            }
        }

        return statePointChange < 0 || statePercChange < 0;
    }

    /// <summary>
    /// Computes (base + CleanBillOfHealth + trait + per-day states × (1 + DieHard)) × (1 +
    /// percentage states), rounded and floored at 0. For example, base 50, clean 5, per-day -10
    /// with DieHard -0.5 and a percentage of -0.2 gives (55 - 5) × 0.8 = 40.
    /// </summary>
    public int GetMemberMaxHealth(CrewMember member)
    {
        // base hp
        int baseHP = GetBaseMaxHealth(member);

        // extra clean bill of health
        int cleanBillBonus = 0;
        if (GetMemberHasSkill(member, SkillsDB.SkillLevelType.CleanBillOfHealth))
        {
            cleanBillBonus = gameStaticDB.Skills.CleanBillOfHealthHealthBonus * GetCrewMemberLevel(member);
        }

        // healthy/sickly trait
        int healthyTraitBonus = 0;
        int memberLevel = GetCrewMemberLevel(member);
        // Healthy is checked first, so Sickly applies only to members without Healthy. Either
        // trait is scaled by level.
        if (member.Traits.Slinq().Count(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Healthy) > 0)
        {
            healthyTraitBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Healthy) * memberLevel;
        }
        else if (member.Traits.Slinq().Count(t => t.Trait == CrewTraitSpecsDB.CrewTraitType.Sickly) > 0)
        {
            healthyTraitBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Sickly) * memberLevel;
        }

        bool dieHardSkillActive = GetMemberHasSkill(member, SkillsDB.SkillLevelType.DieHard);

        // state effects
        int stateDaysBonus = 0;
        float percBonus = 0;
        float dieHardPercBonus = 0;
        foreach (AssignedState state in member.States)
        {
            List<StateEffect> effects = gameStaticDB.States.GetEffectsFromState(state.State);
            foreach (StateEffect effect in effects)
            {
                int bonus = (int)effect.Parameters[0];
                switch (effect.Type)
                {
                    case CrewStateSpecsDB.CrewStateEffect.MaxHPBonusPerc:
                        percBonus += bonus * 0.01f;
                        break;
                    case CrewStateSpecsDB.CrewStateEffect.MaxHPBonusPerDay:
                        int days = gameDB.CurrentTime.GetDateTime().Subtract(new DateTime(state.Year, state.Month, state.Day)).Days;
                        stateDaysBonus += days * bonus;
                        break;
                    case CrewStateSpecsDB.CrewStateEffect.DieHardBonus:
                        if (dieHardSkillActive)
                        {
                            // DieHard takes effect only with the skill, and only the per-day part
                            // is scaled. If several states carry it, the last one read wins.
                            dieHardPercBonus = bonus * 0.01f;
                        }
                        break;
                }
            }
        }
        return Mathf.Max(0, Mathf.RoundToInt((baseHP + cleanBillBonus + healthyTraitBonus + stateDaysBonus * (1 + dieHardPercBonus)) * (1 + percBonus)));
    }

    /// <summary>
    /// Uses the same formula as the member version, with captain HP tables. CleanBillOfHealth is
    /// scaled by GetCaptainLevel() without the argument, and the trait and DieHard checks read the
    /// current captain (-1, gameDB.Captain) rather than the captain passed in.
    /// </summary>
    public int GetCaptainMaxHealth(CaptainDB captain)
    {
        int captainLevel = GetCaptainLevel(captain);
        int baseHP = gameStaticDB.CaptainInfo.GetHPMaxFromLevel(captainLevel);

        int cleanBillBonus = 0;
        if (captain.ActiveSkills.Slinq().Count(s => s.Skill == SkillsDB.SkillLevelType.CleanBillOfHealth) > 0)
        {
            cleanBillBonus = gameStaticDB.Skills.CleanBillOfHealthHealthBonus * GetCaptainLevel();
        }

        // Healthy/sickly trait
        int healthyTraitBonus = 0;
        if (HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Healthy))
        {
            healthyTraitBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Healthy, true) * captainLevel;
        }
        else if (HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Sickly))
        {
            healthyTraitBonus = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Sickly, true) * captainLevel;
        }

        bool dieHardSkillActive = gameDB.Captain.ActiveSkills.Slinq().Count(s => s.Skill == SkillsDB.SkillLevelType.DieHard) > 0;

        int stateDaysBonus = 0;
        float percBonus = 0;
        float dieHardPercBonus = 0;
        foreach (AssignedState state in captain.States)
        {
            List<StateEffect> effects = gameStaticDB.States.GetEffectsFromState(state.State);
            foreach (StateEffect effect in effects)
            {
                int bonus = (int)effect.Parameters[0];
                switch (effect.Type)
                {
                    case CrewStateSpecsDB.CrewStateEffect.MaxHPBonusPerc:
                        percBonus += bonus * 0.01f;
                        break;
                    case CrewStateSpecsDB.CrewStateEffect.MaxHPBonusPerDay:
                        int days = gameDB.CurrentTime.GetDateTime().Subtract(new DateTime(state.Year, state.Month, state.Day)).Days;
                        stateDaysBonus += days * bonus;
                        break;
                    case CrewStateSpecsDB.CrewStateEffect.DieHardBonus:
                        if (dieHardSkillActive)
                        {
                            dieHardPercBonus = bonus * 0.01f;
                        }
                        break;
                }
            }
        }

        return Mathf.Max(0, Mathf.RoundToInt((baseHP + cleanBillBonus + healthyTraitBonus + stateDaysBonus * (1 + dieHardPercBonus)) * (1 + percBonus)));
    }

    /// <summary>
    /// Cash is floored at 0, so a larger charge only empties it. The top bar or harbor money
    /// display is told to refresh depending on the current level type, and other level types get no
    /// event.
    /// </summary>
    public void AddCash(int change)
    {
        gameDB.Captain.Cash += change;
        gameDB.Captain.Cash = Mathf.Max(0, gameDB.Captain.Cash);

        if (LevelManager.Instance.CurrentLevelType == LevelManager.LevelType.Navigation)
        {
            NavigationGUICoordinator.Instance.EventManager.Fire(SimulationEventManager.Slot.ShowTopBar);
        }
        else if (LevelManager.Instance.CurrentLevelType == LevelManager.LevelType.Harbor)
        {
            HarborGUICoordinator.Instance.EventManager.Fire(HarborEventManager.HarborEvent.MoneyChanged);
        }
    }

    /// <summary>
    /// A prestige rise records a PrestigeUp stat. A fall or zero change is applied without one.
    /// </summary>
    public void AddEventsPrestige(int change)
    {
        gameDB.Captain.EventsPrestige += change;
        if (change > 0)
        {
            Stats.AddCaptainStat(CaptainEventStat.CaptainEventType.PrestigeUp);
        }
    }

    public void AddQuestsPrestige(int change)
    {
        gameDB.Captain.QuestsPrestige += change;
        if (change > 0)
        {
            Stats.AddCaptainStat(CaptainEventStat.CaptainEventType.PrestigeUp);
        }
    }

    /// <summary>
    /// Adds the captain's level, the hunting, legendary, event and quest prestige, and the doubloon
    /// bonus if it is owned, then clamps the sum to the static range.
    /// </summary>
    public int GetPrestige(CaptainDB captain)
    {
        int captainPrestige = GetCaptainLevel(captain) + captain.HuntingPrestige + captain.LegendaryKilledPrestige + captain.EventsPrestige + captain.QuestsPrestige;

        int ahabDoubloonBonus = 0;
        if (captain.OwnedObject == ObjectsDB.ObjectType.AhabDoubloon)
        {
            ahabDoubloonBonus = gameStaticDB.CaptainInfo.AhabDoubloonPrestigeBonus;
        }

        return Mathf.Clamp(captainPrestige + ahabDoubloonBonus, gameStaticDB.CaptainInfo.MinPrestige, gameStaticDB.CaptainInfo.MaxPrestige);
    }

    public int GetPrestige()
    {
        return GetPrestige(gameDB.Captain);
    }

    /// <summary>
    /// Checks the hired crew only. The captain is not included, unlike in GetMembersWithTrait().
    /// </summary>
    public bool IsTraitInMembers(CrewTraitSpecsDB.CrewTraitType trait)
    {
        return IsTraitInMembers(gameDB.HiredCrew, trait);
    }

    public bool IsTraitInMembers(List<int> memberIndex, CrewTraitSpecsDB.CrewTraitType trait)
    {
        for (int i = 0; i < memberIndex.Count; ++i)
        {
            if (HasTrait(memberIndex[i], trait))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Appends the captain (-1) to the hired crew, which the consumption methods depend on when
    /// they split the heads.
    /// </summary>
    public List<int> GetMembersWithTrait(CrewTraitSpecsDB.CrewTraitType trait)
    {
        List<int> members = new List<int>(gameDB.HiredCrew.Count);
        members.AddRange(gameDB.HiredCrew);
        members.Add(-1);

        return GetMembersWithTrait(members, trait);
    }

    /// <summary>
    /// Keeps the input order, and duplicate indexes in the input stay duplicated.
    /// </summary>
    public List<int> GetMembersWithTrait(List<int> memberIndex, CrewTraitSpecsDB.CrewTraitType trait)
    {
        List<int> withTrait = new List<int>(memberIndex.Count);

        foreach (int member in memberIndex)
        {
            if (HasTrait(member, trait))
            {
                withTrait.Add(member);
            }
        }

        return withTrait;
    }

    /// <summary>
    /// -1 returns the captain's trait types. Any other index is looked up as a crew ID.
    /// </summary>
    public List<CrewTraitSpecsDB.CrewTraitType> GetMemberTraits(int memberIndex)
    {
        if (memberIndex == -1)
        {
            return gameDB.Captain.Traits.Select(t => t.Trait).ToList<CrewTraitSpecsDB.CrewTraitType>();
        }

        CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
        return member.Traits.Select(t => t.Trait).ToList<CrewTraitSpecsDB.CrewTraitType>();
    }
}
