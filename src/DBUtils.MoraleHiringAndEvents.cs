/*
 * Computes crew morale from ship stores, prestige, traits, owned objects and events, estimates
 * voyage durations, and decides whether crew members can be hired, fired or swapped within the
 * captain's prestige. GetCrewMorale averages GetMemberMorale over the hired crew, and per-member
 * morale reads shared gameDB state (ship stores, hired crew, dead members, captain) together with
 * tunable factors in gameStaticDB. The day estimates all turn path length in map units into miles,
 * divide by the ship speed converted to miles per second, and scale by game seconds per day.
 * Prestige checks sum the levels of hired members and compare the total against a captain prestige
 * value passed in by the caller. The remaining helpers pick captain portraits by aging year,
 * record and test event timing, and build or hire unique characters from static data.
 */
using System.Collections.Generic;
using System.Linq;
using Smooth.Collections;
using Smooth.Slinq;
using UnityEngine;

public partial class DBUtils : Singleton<DBUtils>
{
    /// <summary>
    /// Sums every morale contribution into a float, then clamps it to [MinMorale, MaxMorale] from
    /// CrewInfo. Several terms are rounded separately with Mathf.RoundToInt before being added, so
    /// the result can differ from rounding the total once.
    /// </summary>
    public float GetMemberMorale(CrewMember member)
    {
        float morale = 0;

        // Stores scale linearly; e.g. 30 oil with a MoraleOilFactor of 0.5 adds 15.
        morale += Mathf.RoundToInt((float)gameDB.Ship.Oil           * gameStaticDB.CrewInfo.MoraleOilFactor);      
        morale += Mathf.RoundToInt((float)gameDB.Ship.Blubber       * gameStaticDB.CrewInfo.MoraleBlubberFactor);

        // An empty store applies its penalty factor whether or not it is rationed; the rationing
        // bonus only applies while some of that store remains. Food and grog below follow the same
        // pattern.
        if (gameDB.Ship.Water == 0)
        {
            morale += gameStaticDB.CrewInfo.MoraleNoWaterFactor;
        }
        else if (gameDB.Ship.WaterRationed == true)
        {
            morale += gameStaticDB.CrewInfo.MoraleWaterRationingBonus;
        }

        if (gameDB.Ship.Food == 0)
        {
            morale += gameStaticDB.CrewInfo.MoraleNoFoodFactor;
        }
        else if (gameDB.Ship.FoodRationed == true)
        {
            morale += gameStaticDB.CrewInfo.MoraleFoodRationingBonus;
        }

        if (gameDB.Ship.Grog == 0)
        {
            morale += gameStaticDB.CrewInfo.MoraleNoGrogFactor;
        }
        else if (gameDB.Ship.GrogRationed == true)
        {
            morale += gameStaticDB.CrewInfo.MoraleGrogRationingBonus;
        }

        morale += Mathf.RoundToInt(GetPrestige()*gameStaticDB.CrewInfo.MoralePrestigeFactor);

        // Traits this member shares with the captain (-1). The list is kept because the Sodomite
        // and Cannibal checks further down reuse it.
        List<CrewTraitSpecsDB.CrewTraitType> traits = GetCommonTraits(member.ID, -1);
        morale += Mathf.RoundToInt(gameStaticDB.CrewInfo.MoraleSameTraitFactor * traits.Count);

        morale += Mathf.RoundToInt(gameStaticDB.CrewInfo.MoraleOppositeTraitFactor * GetOppositeTraits(member.ID, -1).Count);
        // GetDaysAtSea counts whole days since the last city visit, so this term changes with each
        // day of the voyage.
        morale += Mathf.RoundToInt(GetDaysAtSea() * gameStaticDB.CrewInfo.MoraleDaysAtSeaFactor);

        float moraleCabooseBonus = Mathf.RoundToInt(GetMoraleCabooseBonus());

        // If both a Gourmet and a SlopEater are aboard, the SlopEater parameter overwrites the
        // Gourmet one because it is checked second; the two are not added.
        float cabooseFactor = 0;

        if (IsTraitInMembers(CrewTraitSpecsDB.CrewTraitType.Gourmet))
        {
            int val = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Gourmet);
            // The trait parameter is a percentage: a value of 20 gives a factor of 0.2, so a
            // caboose bonus of 10 becomes 10 * 1.2 = 12.
            cabooseFactor = val * 0.01f;
        }
        if (IsTraitInMembers(CrewTraitSpecsDB.CrewTraitType.SlopEater))
        {
            int val = (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.SlopEater);
            cabooseFactor = val * 0.01f;
        }

        morale += moraleCabooseBonus * (1 + cabooseFactor);

        if (IsSkillActive(SkillsDB.SkillLevelType.ManOfMasses))
        {
            morale += gameStaticDB.CrewInfo.MoraleManOfMassesBonus;
        }

        morale += member.LastCombatMorale;

        morale += member.EventsMorale;

        if (member.HasKilledLegendary)
        {
            morale += gameStaticDB.CrewInfo.MoraleLegendaryKilledFactor;
        }

        // Other hired members plus the captain (-1). Musician, Rowdy, Funny and Annoying effects
        // therefore come from everyone aboard except the member being rated, and a member's own
        // trait does not change their own morale.
        List<int> members = gameDB.HiredCrew.Slinq().Where(m => m != member.ID).ToList();
        members.Add(-1);

        // Each effect is the trait parameter times the number of holders; e.g. two Musicians with
        // a parameter of 3 add 6.
        morale += (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Musician) * GetMembersWithTrait(members, CrewTraitSpecsDB.CrewTraitType.Musician).Count;
        morale += (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Rowdy) * GetMembersWithTrait(members, CrewTraitSpecsDB.CrewTraitType.Rowdy).Count;
        morale += (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Funny) * GetMembersWithTrait(members, CrewTraitSpecsDB.CrewTraitType.Funny).Count;
        morale += (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Annoying) * GetMembersWithTrait(members, CrewTraitSpecsDB.CrewTraitType.Annoying).Count;

        if (HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Solitary))
        {
            // countMembers - 1 equals HiredCrew.Count, so the scaling is by the number of hired
            // IDs, which includes the member if they are hired. With 5 hired and a parameter of -2
            // this adds -10.
            int countMembers = gameDB.HiredCrew.Count + 1;
            morale += (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Solitary) * (countMembers - 1);
        }

        if (HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Sociable))
        {
            int countMembers = gameDB.HiredCrew.Count + 1;
            morale += (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Sociable) * (countMembers - 1);
        }

        // A captain with Solitary or Sociable adds a flat captain-specific parameter to every
        // member; Solitary takes precedence if the captain has both.
        if (HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Solitary)) {
            morale += (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Solitary, true);
        }
        else if (HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Sociable))
        {
            morale += (int)gameStaticDB.Traits.GetParameter(CrewTraitSpecsDB.CrewTraitType.Sociable, true);
        }

        // Every dead member counts, scaled by MoraleDeadInCombatFactor and by a Superstitious or
        // Skeptical percentage; e.g. 3 dead, a factor of -2 and Superstitious at 50 give 3 * -2 *
        // 1.5 = -9.
        int deadCount = gameDB.DeadMembers.Count;
        float deadFactor = 0;

        var valueTrait = gameStaticDB.Traits;
        if (HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Superstitious))
        {
            int val = (int)valueTrait.GetParameter(CrewTraitSpecsDB.CrewTraitType.Superstitious);
            deadFactor = val * 0.01f;
        }
        else if (HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Skeptical))
        {
            int val = (int)valueTrait.GetParameter(CrewTraitSpecsDB.CrewTraitType.Skeptical);
            deadFactor = val * 0.01f;
        }

        morale += deadCount * gameStaticDB.CrewInfo.MoraleDeadInCombatFactor * (1 + deadFactor);

        int nationalityFactor = 0;
        if (HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Xenophilous))
        {
            nationalityFactor = (int)valueTrait.GetParameter(CrewTraitSpecsDB.CrewTraitType.Xenophilous);
        }
        else if (HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Xenophobic))
        {
            nationalityFactor = (int)valueTrait.GetParameter(CrewTraitSpecsDB.CrewTraitType.Xenophobic);
        }

        // Counts hired crew whose nationality differs from this member's; the member never counts
        // against themselves because their nationality matches. With 4 such members and a
        // Xenophobic parameter of -1 the member loses 4.
        int differentNatMembers = gameDB.GetHiredCrewMembers().Slinq().Count(m => m.Nationality != member.Nationality);

        int nationalityCaptainFactor = 0;
        // The captain's trait checks only whether the member is from the USA: a Xenophilous
        // captain affects USA members and a Xenophobic captain affects non-USA members, each using
        // the captain-specific parameter.
        if (HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Xenophilous) && member.Nationality == NationDB.NationType.USA)
        {
            nationalityCaptainFactor = (int)valueTrait.GetParameter(CrewTraitSpecsDB.CrewTraitType.Xenophilous, captain: true);
        }
        else if (HasTrait(-1, CrewTraitSpecsDB.CrewTraitType.Xenophobic) && member.Nationality != NationDB.NationType.USA)
        {
            nationalityCaptainFactor = (int)valueTrait.GetParameter(CrewTraitSpecsDB.CrewTraitType.Xenophobic, captain: true);
        }

        morale += differentNatMembers * nationalityFactor + nationalityCaptainFactor;

        if (HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Grateful))
        {
            morale += (int)valueTrait.GetParameter(CrewTraitSpecsDB.CrewTraitType.Grateful);
        }

        // Holders of these traits get one bonus when the captain shares the trait, as found in the
        // traits list above, and a different bonus otherwise.
        if (HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Sodomite))
        {
            if (traits.Contains(CrewTraitSpecsDB.CrewTraitType.Sodomite))
            {
                morale += gameStaticDB.CrewInfo.MoraleCommonGameplayTraitWithCaptainBonus;
            }
            else
            {
                morale += gameStaticDB.CrewInfo.MoraleGameplayTraitNotSharedWithCaptainBonus;
            }
        }

        if (HasTrait(member.ID, CrewTraitSpecsDB.CrewTraitType.Cannibal))
        {
            if (traits.Contains(CrewTraitSpecsDB.CrewTraitType.Cannibal))
            {
                morale += gameStaticDB.CrewInfo.MoraleCommonGameplayTraitWithCaptainBonus;
            }
            else
            {
                morale += gameStaticDB.CrewInfo.MoraleGameplayTraitNotSharedWithCaptainBonus;
            }
        }

        if (member.OwnedObject == ObjectsDB.ObjectType.AhabDoubloon)
        {
            morale += gameStaticDB.CrewInfo.MoraleAhabDoubloonBonus;
        }

        if (member.OwnedObject == ObjectsDB.ObjectType.HaidaSculpture)
        {
            morale += gameStaticDB.CrewInfo.MoraleHaidaSculptureCrewBonus;
        }

        // This applies to every member whether or not they own a sculpture themselves, so a member
        // who owns one while the captain also owns one gets both bonuses.
        if (gameDB.Captain.OwnedObject == ObjectsDB.ObjectType.HaidaSculpture)
        {
            morale += gameStaticDB.CrewInfo.MoraleHaidaSculptureCaptainBonus;
        }

        return Mathf.Clamp(morale, gameStaticDB.CrewInfo.MinMorale, gameStaticDB.CrewInfo.MaxMorale);
    }

    /// <summary>
    /// Averages member morale over the hired crew and returns 0 when nobody is hired, rather than
    /// dividing by zero. E.g. morales of 40, 60 and 80 average to 60.
    /// </summary>
    public float GetCrewMorale()
    {
        float morale = 0;

        CrewMember[] members = gameDB.GetHiredCrewMembers();

        if (members.Length == 0)
        {
            return 0;
        }

        foreach (CrewMember member in members)
        {
            morale += GetMemberMorale(member);
        }

        morale /= members.Length;

        return morale;
    }

    /// <summary>
    /// An ID of -1 yields int.MinValue instead of a morale, so callers must test for it before
    /// using the value; any other ID is looked up in the crew list.
    /// </summary>
    public float GetMemberMorale(int memberIndex)
    {
        if(memberIndex != -1)
        {
            CrewMember member = gameDB.Crew.GetCrewMemberFromID(memberIndex);
            return GetMemberMorale(member);
        }
        return int.MinValue;
    }

    /// <summary>
    /// TimeSpan.Days truncates, so 2 days 23 hours at sea counts as 2.
    /// </summary>
    public int GetDaysAtSea()
    {
        System.DateTime currentTime = gameDB.CurrentTime.GetDateTime();
        System.DateTime lastTime = gameDB.LastCityVisitedTime.GetDateTime();

        int days = currentTime.Subtract(lastTime).Days;

        return days;
    }

    /// <summary>
    /// Sums travel time over the remaining sub-paths at the current, bonus-inclusive speed. Returns
    /// 0 when there is no navigation, no sub-path or zero speed; the zero-speed case also avoids a
    /// division by zero.
    /// </summary>
    public float GetDaysLeftToTarget()
    {
        if (ShipNavigation == null)
        {
            return 0;
        }

        List<ShipSubPath> subpaths = ShipNavigation.GetSubPaths();
        float speed = GetShipSpeed();

        if (subpaths.Count == 0 || speed == 0)
        {
            return 0;
        }

        float days = 0;

        foreach (ShipSubPath subpath in subpaths)
        {
            // Units become miles, miles divided by miles per second give seconds, and seconds
            // divided by game seconds per day give days; e.g. 120 miles at 0.01 miles per second
            // is 12000 seconds, or 20 days at 600 game seconds per day.
            float miles = gameStaticDB.UnitsToMiles(subpath.GetLength());
            float seconds = miles / gameStaticDB.KnotsToMilesPerSec(speed);
            days += seconds / (float)gameStaticDB.CalendarInfo.GameSecondsPerDay;
        }

        return days;
    }

    /// <summary>
    /// Unlike GetDaysLeftToTarget this ignores path length: it takes the scheduled TargetDate minus
    /// the current time, adds any recorded DelayDays, and keeps the same zero-result guards.
    /// </summary>
    public float GetCurrentDaysLeftToTarget()
    {
        if (ShipNavigation == null)
        {
            return 0;
        }

        List<ShipSubPath> subpaths = ShipNavigation.GetSubPaths();
        float speed = GetShipSpeed();

        if (subpaths.Count == 0 || speed == 0)
        {
            return 0;
        }

        return Utils.GetDaysDifference(ShipNavigation.TargetDate, gameDB.CurrentTime) + ShipNavigation.DelayDays;
    }

    /// <summary>
    /// Same sum as GetDaysLeftToTarget but with the speed from GetShipSpeedNoBonus; only a missing
    /// navigator or an empty path returns 0 here.
    /// </summary>
    public float EstimateDaysLeftToTarget()
    {
        if (ShipNavigation == null)
        {
            return 0;
        }

        List<ShipSubPath> subpaths = ShipNavigation.GetSubPaths();
        float speed = GetShipSpeedNoBonus();

        if (subpaths.Count == 0)
        {
            return 0;
        }

        float days = 0;

        foreach (ShipSubPath subpath in subpaths)
        {
            float miles = gameStaticDB.UnitsToMiles(subpath.GetLength());
            float seconds = miles / gameStaticDB.KnotsToMilesPerSec(speed);
            days += seconds / (float)gameStaticDB.CalendarInfo.GameSecondsPerDay;
        }

        return days;
    }

    /// <summary>
    /// Sums the straight segments between consecutive points, so a path with fewer than two points
    /// gives 0 days.
    /// </summary>
    public float EstimateDaysLeft(List<Vector2> path)
    {
        float speed = GetShipSpeedNoBonus();

        float days = 0;

        for (int i = 0; i < path.Count - 1; i++)
        {
            float dist = Vector2.Distance(path[i], path[i + 1]);
            float miles = gameStaticDB.UnitsToMiles(dist);
            float seconds = miles / gameStaticDB.KnotsToMilesPerSec(speed);
            days += seconds / (float)gameStaticDB.CalendarInfo.GameSecondsPerDay;
        }

        return days;
    }

    /// <summary>
    /// An upgrade counts as unlocked when its level is above 0. The index into UpgradeLevels is
    /// cast to ShipUpgradeType, so the array order must match the enum values.
    /// </summary>
    public List<ShipsDB.ShipCompartmentType> GetUnlockedCompartments()
    {
        List<ShipsDB.ShipUpgradeType> unlockedUpgrades = new List<ShipsDB.ShipUpgradeType>();

        for (int i = 0; i < gameDB.Ship.UpgradeLevels.Length; i++)
        {
            int level = gameDB.Ship.UpgradeLevels[i];
            if(level > 0)
            {
                unlockedUpgrades.Add((ShipsDB.ShipUpgradeType)i);
            }
        }

        List<ShipsDB.ShipCompartmentType> unlockedCompartments = new List<ShipsDB.ShipCompartmentType>();

        ShipsDB.ShipCompartmentType[] compartments = (ShipsDB.ShipCompartmentType[])System.Enum.GetValues(typeof(ShipsDB.ShipCompartmentType));

        // Compartments with no static definition are skipped; the others are unlocked when their
        // required upgrade is.
        foreach (ShipsDB.ShipCompartmentType compartmentType in compartments)
        {
            ShipCompartmentDB compartment = gameStaticDB.Ships.GetCompartment(compartmentType);

            if (compartment != null)
            {
                if (unlockedUpgrades.Contains(compartment.Upgrade))
                {
                    unlockedCompartments.Add(compartmentType);
                }
            }
        }

        return unlockedCompartments;
    }

    /// <summary>
    /// Checks a swap of one hired member with one who is not hired. Rejects nulls, the same member
    /// twice, any pair where neither is hired, and any hired VIP unique character, then tests the
    /// prestige the crew would use after the swap.
    /// </summary>
    public bool CanTradeMembers(CrewMember crew1, CrewMember crew2, int captainPrestige, List<CrewMember> members)
    {
        if (crew1 == null || crew2 == null)
        {
            return false;
        }

        int level1 = GetCrewMemberLevel(crew1);
        int level2 = GetCrewMemberLevel(crew2);

        if (crew1.ID == crew2.ID)
        {
            return false;
        }

        if (crew1.Ownership == CrewMember.OwnershipType.Available && crew2.Ownership == CrewMember.OwnershipType.Available)
        {
            return false;
        }

        if (crew1.Ownership == CrewMember.OwnershipType.Fired && crew2.Ownership == CrewMember.OwnershipType.Available)
        {
            return false;
        }

        if (crew1.Ownership == CrewMember.OwnershipType.Available && crew2.Ownership == CrewMember.OwnershipType.Fired)
        {
            return false;
        }

        if (crew1.Ownership == CrewMember.OwnershipType.Fired && crew2.Ownership == CrewMember.OwnershipType.Fired)
        {
            return false;
        }

        if (crew1.Ownership == CrewMember.OwnershipType.Hired && crew1.IDUnique != -1)
        {
            UniqueCharacter uch1 = gameStaticDB.UniqueCharacters.Characters.Slinq().First(c => c.ID == crew1.IDUnique);
            if (uch1.Vip)
            {
                return false;
            }
        }

        if (crew2.Ownership == CrewMember.OwnershipType.Hired && crew2.IDUnique != -1)
        {
            UniqueCharacter uch2 = gameStaticDB.UniqueCharacters.Characters.Slinq().First(c => c.ID == crew2.IDUnique);
            if (uch2.Vip)
            {
                return false;
            }
        }

        // Members coming in add their level and hired members going out subtract theirs. E.g. 10
        // used, a hired level 3 going out and an available level 5 coming in give 12, which fails
        // against a captain prestige of 11.
        int prestigeUsed = GetPrestigeUsed(members);

        if(crew1.Ownership == CrewMember.OwnershipType.Available ||
            crew1.Ownership == CrewMember.OwnershipType.Fired)
            prestigeUsed += level1;
        else if (crew1.Ownership == CrewMember.OwnershipType.Hired)
            prestigeUsed -= level1;

        if (crew2.Ownership == CrewMember.OwnershipType.Available ||
            crew2.Ownership == CrewMember.OwnershipType.Fired)
            prestigeUsed += level2;
        else if (crew2.Ownership == CrewMember.OwnershipType.Hired)
            prestigeUsed -= level2;

        if (prestigeUsed > captainPrestige)
        {
            return false;
        }

        return true;
    }

    public bool CanBeHired(CrewMember crew, int captainPrestige)
    {
        return CanBeHired(crew, captainPrestige, gameDB.Crew.Members);
    }

    /// <summary>
    /// Only Available or Fired members qualify, and only if their level fits in the prestige left;
    /// e.g. 8 used plus a level 3 passes at prestige 11 and fails at 10.
    /// </summary>
    public bool CanBeHired(CrewMember crew, int captainPrestige, List<CrewMember> members)
    {
        if (crew != null)
        {
            if(crew.Ownership == CrewMember.OwnershipType.Available 
                || crew.Ownership == CrewMember.OwnershipType.Fired)
            {
                if (GetPrestigeUsed(members) + GetCrewMemberLevel(crew) <= captainPrestige)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Only hired members can be fired, and a unique character whose static entry is flagged Vip
    /// never can.
    /// </summary>
    public bool CanBeFired(CrewMember crew)
    {
        if (crew != null)
        {
            if(crew.Ownership == CrewMember.OwnershipType.Hired)
            {
                if (crew.IDUnique != -1)
                {
                    UniqueCharacter uch = gameStaticDB.UniqueCharacters.Characters.Slinq().First(c => c.ID == crew.IDUnique);

                    return !uch.Vip;
                }
                return true;
            }
        }

        return false;
    }

    public int GetPrestigeUsed()
    {
        return GetPrestigeUsed(gameDB.Crew.Members);
    }

    /// <summary>
    /// Prestige used is the sum of levels of Hired members only; Available and Fired entries in the
    /// list cost nothing.
    /// </summary>
    public int GetPrestigeUsed(List<CrewMember> members)
    {
        int sum = 0;
        foreach (CrewMember member in members)
        {
            if (member.Ownership == CrewMember.OwnershipType.Hired)
            {
                sum += GetCrewMemberLevel(member);
            }
        }
        return sum;
    }

    /// <summary>
    /// Returns the last index whose aging year has been reached and stops at the first year not yet
    /// reached, so AgingYears must be ascending. E.g. years {1840, 1850, 1860} in 1855 give 1; a
    /// year before the first entry also gives 0.
    /// </summary>
    private int GetCaptainAgeIndex()
    {
        int[] years = gameStaticDB.CaptainInfo.AgingYears;

        int index = 0;

        for (int i = 0; i < years.Length; i++)
        {
            int year = years[i];

            if (gameDB.CurrentTime.Year >= year)
            {
                index = i;
            }
            else
            {
                break;
            }
        }

        return index;
    }

    public int GetCaptainAge()
    {
        int gameYear = gameDB.CurrentTime.Year;
        int baseYear = 1800; // "base" year of game

        int age = gameYear - baseYear;

        return age;
    }

    /// <summary>
    /// Each portrait array is indexed by GetCaptainAgeIndex, so it needs an entry for every index
    /// of AgingYears.
    /// </summary>
    public Sprite GetNavigationCaptainPortrait()
    {
        return CaptainGUISingleton.Instance.NavigationPortraits[GetCaptainAgeIndex()];
    }

    public Sprite GetCombatCaptainPortrait()
    {
        return CaptainGUISingleton.Instance.CombatPortraits[GetCaptainAgeIndex()];
    }

    public Sprite GetHarborCaptainPortrait()
    {
        return CaptainGUISingleton.Instance.HarborPortraits[GetCaptainAgeIndex()];
    }

    /// <summary>
    /// Stamps the event with the current game date; the active-events list is created on first use.
    /// </summary>
    public void AddActiveEvent(string eventID)
    {
        ActiveEvent2 ev = new ActiveEvent2();

        ev.EventID = eventID;
        ev.Day = gameDB.CurrentTime.Day;
        ev.Month = gameDB.CurrentTime.Month;
        ev.Year = gameDB.CurrentTime.Year;

        if(gameDB.EventsHistory.ActiveEvents == null)
        {
            gameDB.EventsHistory.ActiveEvents = new List<ActiveEvent2>();
        }

        gameDB.EventsHistory.ActiveEvents.Add(ev);
    }

    /// <summary>
    /// True while the whole days since the event's recorded activation are at most its
    /// subcategory's SleepingDays; e.g. with 10 sleeping days it still sleeps on day 10 and wakes
    /// on day 11. An event with no recorded activation is never sleeping.
    /// </summary>
    public bool IsEventSleeping(EventInfo2 Event)
    {
        EventSubCategory sub = eventsData.GetEventSubCategory(Event.SubCategory);

        System.DateTime activationTime = new System.DateTime();

        if (gameDB.EventsHistory.GetEventActivationTime(Event, ref activationTime))
        {
            System.TimeSpan timespan = gameDB.CurrentTime.GetDateTime().Subtract(activationTime);
            return sub.SleepingDays >= timespan.Days;
        }
        return false;
    }

    /// <summary>
    /// True when any of the three whale modifiers gives a positive encounter chance.
    /// </summary>
    public bool IsShipOnActiveWhaleArea()
    {
        return Mathf.Max
        ( 
            GetEncounterChance(ModifierInfo.ModifierType.WhaleFeedingArea),
            GetEncounterChance(ModifierInfo.ModifierType.WhaleMatingArea),
            GetEncounterChance(ModifierInfo.ModifierType.WhaleMigrationRoute)
        ) > 0;
    }

    /// <summary>
    /// Whale events take the best of the three whale area chances; subcategories without a case of
    /// their own get no special chance.
    /// </summary>
    public int GetSpecialCaseEventChance(EventSubCategory.SubCategoryType subCategory)
    {
        switch (subCategory)
        {
            case EventSubCategory.SubCategoryType.Whale:
                return Mathf.Max
                (
                    GetEncounterChance(ModifierInfo.ModifierType.WhaleFeedingArea),
                    GetEncounterChance(ModifierInfo.ModifierType.WhaleMatingArea),
                    GetEncounterChance(ModifierInfo.ModifierType.WhaleMigrationRoute)
                );
            case EventSubCategory.SubCategoryType.SpecialCreature:
                return GetEncounterChance(ModifierInfo.ModifierType.SpecialCreatureArea);
            case EventSubCategory.SubCategoryType.Shipwreck:
                return GetEncounterChance(ModifierInfo.ModifierType.Shipwreck);
            case EventSubCategory.SubCategoryType.Piracy:
                return GetEncounterChance(ModifierInfo.ModifierType.Pirates);
            default:
                return 0;
        }
    }

    /// <summary>
    /// Each distinct subcategory is evaluated once, and the highest of their chances is returned.
    /// </summary>
    public int GetMaxSpecialCaseEventChance(List<EventInfo2> Events)
    {
        List<EventSubCategory.SubCategoryType> subCategories = 
            Events
            .Select(e => e.SubCategory)
            .Distinct()
            .ToList();

        List<int> chances = new List<int>();
        subCategories.ForEach(s => chances.Add(GetSpecialCaseEventChance(s)));

        return Mathf.Max(chances.ToArray());
    }

    public List<ModifierInfo.ModifierType> GetShipModifiers()
    {
        List<Modifier> shipModifiers = ModifiersManager.GetModifiersOnShip();

        return shipModifiers.Select(m => m.Type).ToList();
    }

    /// <summary>
    /// Returns null when the character is not in the static data. Otherwise the member is added to
    /// both the member list and the HiredCrew IDs, marked Hired, and the crew arrangement is
    /// refreshed.
    /// </summary>
    public CrewMember HireUniqueCharacter(UniqueCharactersDB.CharacterID character)
    {        
        CrewMember member = CreateCrewMemberFromUniqueCharacter(character);
        
        if(member == null)
        {
            return null;
        }

        gameDB.Crew.Members.Add(member);
        gameDB.HiredCrew.Add(member.ID);
        member.Ownership = CrewMember.OwnershipType.Hired;

        FixCrewArrangement();

        return member;
    }

    /// <summary>
    /// Builds a member from a unique character's static entry without adding it to the crew; it
    /// starts as Available, and the caller decides its ownership.
    /// </summary>
    public CrewMember CreateCrewMemberFromUniqueCharacter(UniqueCharactersDB.CharacterID character)
    {
        UniqueCharacter uch = gameStaticDB.UniqueCharacters.Characters
                              .Slinq()
                              .FirstOrDefault(c => c.CharID == character);

        if (uch == null)
        {
            return null;
        }

        CrewMember newMember = new CrewMember();

        // The ID comes from Utils.GetFirstAvailableInt over the IDs of all existing members.
        newMember.ID = Utils.GetFirstAvailableInt(gameDB.Crew.Members.Select(m => m.ID).ToArray());
        newMember.Name = uch.Name;
        newMember.Class = uch.Class;
        newMember.Nationality = uch.Nationality;
        // Starting XP is the threshold for the character's level. XPNeededForLevel is zero-based,
        // so Level must be at least 1.
        newMember.XP = gameStaticDB.CrewInfo.XPNeededForLevel[uch.Level - 1];
        newMember.CurrentLay = 0;
        newMember.HasKilledLegendary = false;
        newMember.LastCombatMorale = 0;
        newMember.EventsMorale = 0;
        newMember.Ownership = CrewMember.OwnershipType.Available;
        newMember.City = CityDB.CityID.NoCity;
        newMember.ActiveBranch = uch.SkillBranch;

        newMember.Traits = new List<AssignedTrait>();
        foreach (CrewTraitSpecsDB.CrewTraitType t in uch.Traits)
        {
            AssignedTrait at = new AssignedTrait();
            at.Day = gameDB.CurrentTime.Day;
            at.Month = gameDB.CurrentTime.Month;
            at.Year = gameDB.CurrentTime.Year;
            at.Trait = t;
            at.Parameters = new List<int>();
            newMember.Traits.Add(at);
        }

        newMember.States = new List<AssignedState>();
        foreach (CrewStateSpecsDB.CrewStateType t in uch.States)
        {
            AssignedState st = new AssignedState();
            st.Day = gameDB.CurrentTime.Day;
            st.Month = gameDB.CurrentTime.Month;
            st.Year = gameDB.CurrentTime.Year;
            st.State = t;
            st.SkillsInvolved = new List<CrewClassDB.WorkingSkillType>();
            newMember.States.Add(st);
        }

        CrewClassDB cl = gameStaticDB.Classes.Slinq().First(c => c.Class == newMember.Class);

        newMember.CombatDice = new CombatAttackDice();

        // Faces are copied from the class base dice, one new face per entry, so the Faces arrays
        // must be at least as long as the class definitions.
        for (int i = 0; i < cl.BaseCombatDiceFaces.Length; i++)
        {
            newMember.CombatDice.Faces[i] = new CombatAttackDiceFace(cl.BaseCombatDiceFaces[i]);
        }

        newMember.CombatDice2 = new NewCombatDice();

        for (int i = 0; i < cl.BaseCombatDiceFaces2.Length; i++)
        {
            newMember.CombatDice2.Faces[i] = new NewCombatDiceFace(cl.BaseCombatDiceFaces2[i]);
        }

        // Dice are recalculated once traits, states and class faces are in place.
        UpdateCrewMemberCombatDice(newMember);
        UpdateCrewMemberCombatDice2(newMember);
        UpdateCrewMemberCombatDices(newMember);

        newMember.OwnedObject = ObjectsDB.ObjectType.NoObject;
        newMember.IDUnique = uch.ID;

        // ZeroLay characters work for no lay; others get the lay computed by GetMemberLay, which
        // replaces the 0 set above.
        newMember.CurrentLay = uch.ZeroLay ? 0 : GetMemberLay(newMember);

        // Health starts full, computed last so the maximum is taken from the fully built member.
        newMember.HP = GetMemberMaxHealth(newMember);

        return newMember;
    }
}
