/*
 * Builds and maintains game-state records: it generates tavern recruits per city and crew class
 * and refreshes them once per year, answers newspaper and quest questions, times the whale
 * migration, and decides which crew members walk out. Everything reads the static configuration in
 * gameStaticDB and reads or writes the live save state in gameDB. Recruit generation appends to a
 * caller-supplied list, which UpdateCrewInHarbor builds and then assigns back to the crew. The
 * migration helpers share one model: a yearly outbound window, a return window, and a route cut
 * into ordered pieces whose lengths come from GUI element widths.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class DBUtils : Singleton<DBUtils> {

	/// <summary>
	/// Appends a random number of new recruits of one class for one city to members. The calls to
	/// First throw if the city, the profession row for its tavern level and class, the nation, the
	/// language or the class entry is missing.
	/// </summary>
	public void GenerateMembers(List<CrewMember> members, CityDB.CityID city, CrewClassDB.ClassType classType)
	{
		// Indigenous classes are never offered in taverns, so nothing is added for them.
		if (classType == CrewClassDB.ClassType.IndigenousRower || classType == CrewClassDB.ClassType.IndigenousShaman ||
		    classType == CrewClassDB.ClassType.IndigenousWarrior) {
			return;
		}

		CityDB cityInfo = gameStaticDB.Cities.First(c => c.City == city);
		// A tavern level of zero means the city has no tavern, so no recruits of any class are
		// generated.
		if (cityInfo.TavernLevel == 0) {
			return;
		}

		ProfessionDB professionInfo = gameStaticDB.Professions.First(p => p.TavernLevel == cityInfo.TavernLevel && 
		                                                              p.Profession == classType);
		NationDB nationInfo = gameStaticDB.Nations.First(n => n.Nation == cityInfo.Nation);
		LanguageDB languageInfo = gameStaticDB.Languages.First(l => l.Language == nationInfo.Language);
		// These are the candidate active skill branches: every skill whose class is this class.
		List<SkillsDB.SkillType> levelOneSkills = gameStaticDB.Skills.Skills.Where(s => s.Class == classType).Select(s => s.Skill).ToList();

		// Unity's integer Random.Range excludes its upper bound, so the +1 makes MaxCrew
		// reachable; with Min 2 and Max 4 the result is 2, 3 or 4.
		int nMembers = UnityEngine.Random.Range (professionInfo.MinCrew, professionInfo.MaxCrew + 1);
		for (int i = 0; i < nMembers; i++) {
			CrewMember newMember = new CrewMember();
			
			newMember.ID = 0;
			// Picks the smallest non-negative ID not used in the list, including recruits added
			// earlier in this loop; with IDs 0, 1 and 3 taken, the new member gets 2.
			while (members.Count(m => m.ID == newMember.ID) > 0) {
				newMember.ID ++;
			}
			newMember.Name = Utils.GetRandomArrayElement(languageInfo.Names);
			newMember.Class = classType;
			// Cabin boys start with zero XP. Otherwise the first recruit gets the lowest level
			// threshold, the second gets the threshold at MaxLevel - 1, and the rest get a random
			// index from 0 to MaxLevel - 1, so every batch of two or more spans both ends.
			if (classType == CrewClassDB.ClassType.CabinBoy) {
				newMember.XP = 0;
			}
			else if (i == 0) {
				newMember.XP = gameStaticDB.CrewInfo.XPNeededForLevel[0];
			}
			else if (i == 1) {
				newMember.XP = gameStaticDB.CrewInfo.XPNeededForLevel[professionInfo.MaxLevel - 1];
			}
			else {
				newMember.XP = gameStaticDB.CrewInfo.XPNeededForLevel[UnityEngine.Random.Range(0, professionInfo.MaxLevel)];
			}
			// A skill branch is assigned only once the member's level reaches the first unlock
			// level; otherwise NoSkill is kept.
			if (classType != CrewClassDB.ClassType.CabinBoy && GetCrewMemberLevel(newMember) >= gameStaticDB.CrewInfo.LevelsToUnlockSkills[0]) {
				newMember.ActiveBranch = Utils.GetRandomListElement(levelOneSkills);
			}
			else {
				newMember.ActiveBranch = SkillsDB.SkillType.NoSkill;
			}
			List<CrewTraitSpecsDB.CrewTraitType> possibleTraits = new List<CrewTraitSpecsDB.CrewTraitType>((CrewTraitSpecsDB.CrewTraitType[])Enum.GetValues(typeof(CrewTraitSpecsDB.CrewTraitType)));
			// Gameplay traits are left out of the pool, so only the remaining trait types can be
			// rolled here.
			possibleTraits.RemoveAll(t => CrewTraitSpecsDB.IsGameplayTrait(t));

			// The trait count comes from a cumulative percentage table. With ChancesOfTraits {50,
			// 30, 20}, a roll of 0–49 gives 0 traits, 50–79 gives 1 and 80–99 gives 2. If the
			// table sums to less than 100 and the roll passes the total, nTraits stays 0.
			int random = UnityEngine.Random.Range(0, 100);
			int curSum = 0;
			int nTraits = 0;
			for (int t = 0; t < gameStaticDB.CrewInfo.ChancesOfTraits.Length; t++) {
				curSum += gameStaticDB.CrewInfo.ChancesOfTraits[t];
				if (random < curSum) {
					nTraits = t;
					break;
				}
			}
			newMember.Traits = new List<AssignedTrait>();
			for (int t = 0; t < nTraits; t++) {
				CrewTraitSpecsDB.CrewTraitType randomTrait = Utils.GetRandomListElement(possibleTraits);
				AssignedTrait newTrait = new AssignedTrait();
				newTrait.Trait = randomTrait;
				// Each rolled trait is stamped with the current game date.
				newTrait.Day = gameDB.CurrentTime.Day;
				newTrait.Month = gameDB.CurrentTime.Month;
				newTrait.Year = gameDB.CurrentTime.Year;
				newTrait.Parameters = new List<int>();
				newMember.Traits.Add(newTrait);
				// Removing the pick and its opposite from the pool stops a trait from being rolled
				// twice and stops a contradicting pair.
				possibleTraits.Remove(randomTrait);

				CrewTraitSpecsDB.CrewTraitType oppositeTrait;
				if (GetOppositeTrait(randomTrait, out oppositeTrait)) {
					possibleTraits.Remove(oppositeTrait);
				}
			}

			newMember.States = new List<AssignedState>();
			// HP starts at the maximum computed from the member as built so far, after class, XP
			// and traits are set.
			newMember.HP = GetMemberMaxHealth(newMember);
			newMember.Ownership = CrewMember.OwnershipType.Available;
			newMember.City = city;
			newMember.Nationality = cityInfo.Nation;
			newMember.HasKilledLegendary = false;
			newMember.LastCombatMorale = 0;
			newMember.EventsMorale = 0;

			// The combat dice start as new face objects built from the class's base faces, one per
			// base entry, before the three update calls adjust them.
			CrewClassDB classInfo = gameStaticDB.Classes.First(c => c.Class == newMember.Class);
			newMember.CombatDice = new CombatAttackDice();
			for (int f = 0; f < classInfo.BaseCombatDiceFaces.Length; f++) {
				newMember.CombatDice.Faces[f] = new CombatAttackDiceFace(classInfo.BaseCombatDiceFaces[f]);
			}
			newMember.CombatDice2 = new NewCombatDice();
			for (int f = 0; f < classInfo.BaseCombatDiceFaces2.Length; f++) {
				newMember.CombatDice2.Faces[f] = new NewCombatDiceFace(classInfo.BaseCombatDiceFaces2[f]);
			}
			UpdateCrewMemberCombatDice(newMember);
			UpdateCrewMemberCombatDice2(newMember);
			UpdateCrewMemberCombatDices(newMember);

			// -1 marks an ordinary, non-unique recruit. UpdateCrewInHarbor and the prestige check
			// tell unique characters apart by this value.
			newMember.IDUnique = -1;
			members.Add(newMember);
		}
	}
	
	/// <summary>
	/// Regenerates every tavern roster only when the current year differs from the year of the last
	/// city visit. Only harbors of type City get recruits.
	/// </summary>
	public void UpdateCrewInHarbor()
	{
		if (gameDB.CurrentTime.Year != gameDB.LastCityVisitedTime.Year) {
			var cities = gameStaticDB.Cities.Where(c => c.HarborType == HarborTypeDB.HarborTypeID.City).Select(c => c.City).ToList();
			var classTypes = (CrewClassDB.ClassType[])System.Enum.GetValues(typeof(CrewClassDB.ClassType)); 
			// Keeps every member who is not an available recruit, and unique characters. Available
			// recruits are dropped and then regenerated, and new IDs avoid all the kept ones.
			var members =  gameDB.Crew.Members.Where(m => (m.Ownership != CrewMember.OwnershipType.Available || (m.IDUnique != -1))).ToList();
			foreach (CityDB.CityID currCity in cities) {
				// Every class is tried in every city, and GenerateMembers itself skips indigenous
				// classes and cities without a tavern.
				foreach (CrewClassDB.ClassType currClass in classTypes) {
					GenerateMembers(members, currCity, currClass);
				}	
			}
			// The roster is replaced in one step at the end, so new IDs are computed against the
			// kept members plus the recruits added so far.
			gameDB.Crew.Members = members;
		}
	}
	
	/// <summary>
	/// This relies on enum order: every category declared at or before Orca counts as a whale.
	/// </summary>
	public bool IsWhale(EnemiesDB.EnemyCategory category)
	{
		return category <= EnemiesDB.EnemyCategory.Orca;
	}
	
	public bool IsHistoricalNews(NewsDB.NewsCategory newsCategory) 
	{
		// As with whales, this relies on enum order: categories up to and including Factoid are
		// historical.
		return newsCategory <= NewsDB.NewsCategory.Factoid;
	}
	
	public int GetIssueNumber() 
	{
		// Adds one to the months between the calendar start and the current date, which makes
		// issue numbers 1-based.
		return Utils.GetMonthsDifference(gameDB.CurrentTime.Month, gameDB.CurrentTime.Year, gameStaticDB.CalendarInfo.StartMonth, gameStaticDB.CalendarInfo.StartYear) + 1;
	}
	
	
	public bool HasNewsUpdatedMap(NewsDB.NewsCategory newsCategory)
	{
		// Historical news never changes the map. New-pirate news changes it only while that pirate
		// is still unspotted, and every other category always does.
		if (IsHistoricalNews(newsCategory)) return false;
		
		if (newsCategory == NewsDB.NewsCategory.NewPirate) {
			// Only the first NewPirate item in the current newspaper is checked, and First throws
			// if there is none or if its pirate is gone.
			NewsOnIssue newNewsIssue = gameDB.Newspaper.News.First(n => n.Category == newsCategory);
			ActivePirate pirate = gameDB.Pirates.Pirates.First(p => p.ID == newNewsIssue.IDRef);
			return !pirate.Spotted;
		}
		else {
			return true;
		}
	}
	
	public void AddQuest(int ID, int IDRef, TagReplace Tag)
	{
		List<TagReplace> tags = new List<TagReplace>();
		tags.Add(Tag);
		AddQuest(ID, IDRef, tags);	
	}
	
	public void AddQuest(int ID, int IDRef, List<TagReplace> Tags)
	{
		ActiveQuest instance = new ActiveQuest();
		instance.IDQuest = ID;
		instance.IDRef = IDRef;
		// The tags are copied into a new list, so later changes the caller makes to its own list
		// do not reach the stored quest.
		instance.Tags = new List<TagReplace>(Tags);
		gameDB.Quests.ActiveQuests.Add(instance);
	}
	
	public List<QuestInfo> GetActiveQuestsInfo()
	{
		// Returns quest definitions that have at least one active instance. Each definition
		// appears once, even with several instances.
		return gameStaticDB.Quests.Quests.Where
			(q => gameDB.Quests.ActiveQuests.Count(a => a.IDQuest == q.ID) > 0).ToList();
	}
	
	public List<QuestInfo> GetActiveQuestsInfoByType(QuestsInfoDB.QuestType type)
	{
		return gameStaticDB.Quests.Quests.Where(
			q => gameDB.Quests.ActiveQuests.Count(a => a.IDQuest == q.ID) > 0 &&
			gameStaticDB.Quests.Categories.First(c => c.Category == q.Category).Type == type).ToList();
	}

	/// <summary>
	/// Unlike the method above, this returns the active instances themselves, so one definition can
	/// appear several times.
	/// </summary>
	public List<ActiveQuest> GetActiveQuestInstancesInfoByType(QuestsInfoDB.QuestType type)
	{
		var result = new List<ActiveQuest>();
		foreach (var curQuest in gameDB.Quests.ActiveQuests)
		{
			var curQuestInfo = gameStaticDB.Quests.Quests.First(q => curQuest.IDQuest == q.ID);
			var category = gameStaticDB.Quests.Categories.First(c => c.Category == curQuestInfo.Category);
			if (category.Type == type)
				result.Add(curQuest);
		}
		return result;
	}

	public string GetActiveQuestTitle(ActiveQuest quest)
	{
		QuestInfo info = gameStaticDB.Quests.Quests.First(q => quest.IDQuest == q.ID);
		string result = info.Title;
		foreach (TagReplace curTag in quest.Tags) {
			// Tags are written in titles wrapped in percent signs: tag CITY replaces every
			// occurrence of %CITY%.
			string tag = "%"+curTag.Tag+"%";
			result = result.Replace(tag, curTag.Replace);
		}
		return result;
	}
	
	public QuestInfo GetActiveQuestInfo(ActiveQuest quest)
	{
		// FirstOrDefault gives null for an unknown quest ID, where the other lookups here throw.
		return gameStaticDB.Quests.Quests.FirstOrDefault(q => quest.IDQuest == q.ID);
	}
	
	/// <summary>
	/// The outbound leg is the first yearly window (StartDay/StartMonth to EndDay/EndMonth),
	/// compared by day and month only.
	/// </summary>
	public bool IsMigrationGoingTowardsFeedingArea()
	{
		ModifierInfo migrInfo = gameStaticDB.Modifiers.GetModifierSpec(ModifierInfo.ModifierType.WhaleMigrationRoute);
		int migrStartDay1 = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.StartDay).Parameters[0];
		int migrStartMonth1 = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.StartMonth).Parameters[0];
		int migrEndDay1 = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.EndDay).Parameters[0];
		int migrEndMonth1 = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.EndMonth).Parameters[0];
		return Utils.IsDateInIntervalNoYear(gameDB.CurrentTime.Day, gameDB.CurrentTime.Month, 
		                                    migrStartDay1, migrStartMonth1, 
		                                    migrEndDay1, migrEndMonth1);
	}
	
	/// <summary>
	/// Maps today onto the route as a 0–1 fraction. In the first window it moves forward, and in
	/// the second window it moves back. Over a 40-day window with 10 days passed, the result is
	/// 0.25 outbound and 0.75 on the return leg.
	/// </summary>
	public float GetCurrentWhaleMigrationPosition01()
	{
		ModifierInfo migrInfo = gameStaticDB.Modifiers.GetModifierSpec(ModifierInfo.ModifierType.WhaleMigrationRoute);
		int migrStartDay1 = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.StartDay).Parameters[0];
		int migrStartMonth1 = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.StartMonth).Parameters[0];
		int migrEndDay1 = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.EndDay).Parameters[0];
		int migrEndMonth1 = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.EndMonth).Parameters[0];
		if (Utils.IsDateInIntervalNoYear(gameDB.CurrentTime.Day, gameDB.CurrentTime.Month, 
		                                 migrStartDay1, migrStartMonth1, 
		                                 migrEndDay1, migrEndMonth1)) {
			int migrInterval = Utils.GetDaysDifference(migrEndDay1, migrEndMonth1, migrStartDay1, migrStartMonth1);
			int daysPassedSinceStart = Utils.GetDaysDifference(gameDB.CurrentTime.Day, gameDB.CurrentTime.Month, migrStartDay1, migrStartMonth1);
			return (float)daysPassedSinceStart / (float)migrInterval;
		}
		else {
			int migrStartDay2 = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.StartDay2).Parameters[0];
			int migrStartMonth2 = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.StartMonth2).Parameters[0];
			int migrEndDay2 = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.EndDay2).Parameters[0];
			int migrEndMonth2 = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.EndMonth2).Parameters[0];
			if (Utils.IsDateInIntervalNoYear(gameDB.CurrentTime.Day, gameDB.CurrentTime.Month, 
			                                    migrStartDay2, migrStartMonth2, 
			                                    migrEndDay2, migrEndMonth2)) {
				int migrInterval = Utils.GetDaysDifference(migrEndDay2, migrEndMonth2, migrStartDay2, migrStartMonth2);
				int daysPassedSinceStart = Utils.GetDaysDifference(gameDB.CurrentTime.Day, gameDB.CurrentTime.Month, migrStartDay2, migrStartMonth2);
				return 1f - (float)daysPassedSinceStart / (float)migrInterval;
			}
		}
		// float.MaxValue is the sentinel for "outside both windows", which
		// IsMigrationModifierActive tests for.
		return float.MaxValue;
	}
	
	/// <summary>
	/// A migration piece is active when the current route position falls inside it. The route is
	/// every piece sharing this piece's feeding modifier, ordered by RouteOrder. Piece lengths are
	/// the collider widths of the GUI elements whose size matches each piece.
	/// </summary>
	public bool IsMigrationModifierActive(int modifierID)
	{
		float pos01 = Singleton<DBUtils>.Instance.GetCurrentWhaleMigrationPosition01();
		if (pos01 == float.MaxValue) {
			return false;
		}
		var modif = gameDB.Modifiers.Modifiers.First(m => m.ID == modifierID); 
		if (modif.Type != ModifierInfo.ModifierType.WhaleMigrationRoute) {
			return false;
		}
		var curRoute = gameDB.Modifiers.WhaleRoutes.First(r => r.IDModifier == modifierID);
		var routePieces = gameDB.Modifiers.WhaleRoutes.Where(r => r.IDFeedingModifier == curRoute.IDFeedingModifier).OrderBy(r => r.RouteOrder).ToList();
		List<float> piecesLengths = new List<float>();
		routePieces.ForEach(r => piecesLengths.Add(Singleton<ModifierGUISingleton>.Instance.WhaleRouteElements.First(e => e.Size == r.Size).ColliderSize.x));
		float routeLength = 0f;
		piecesLengths.ForEach(l => routeLength += l);
		// With pieces of length 2, 3 and 5 (total 10) and pos01 0.45, pos is 4.5; the running sums
		// are 2 and then 5, so the second piece is the active one.
		float pos = pos01 * routeLength;
		float curLenght = 0f;
		for (int i = 0; i < piecesLengths.Count; i++) {
			curLenght += piecesLengths[i];
			if (pos < curLenght) {
				return routePieces[i].IDModifier == modifierID;
			}
		}
		// This is reached only when pos is at or beyond the full route length, for example when
		// pos01 is exactly 1.
		return false;
	}
	
	public void GetMigrationRouteActiveDateInterval(int modifierID, out int migrStartDay1, out int migrStartMonth1, 
	                                                                out int migrEndDay1, out int migrEndMonth1, 
	                                                                out int migrStartDay2, out int migrStartMonth2, 
	                                                                out int migrEndDay2, out int migrEndMonth2)
	{
		// Every output stays -1 when the modifier is not a migration route.
		migrStartDay1 = -1;
		migrStartMonth1 = -1;
		migrEndDay1 = -1;
		migrEndMonth1 = -1;
		migrStartDay2 = -1;
		migrStartMonth2 = -1;
		migrEndDay2 = -1;
		migrEndMonth2 = -1;
		var modif = gameDB.Modifiers.Modifiers.First(m => m.ID == modifierID); 
		if (modif.Type != ModifierInfo.ModifierType.WhaleMigrationRoute) {
			return;
		}

		ModifierInfo migrInfo = gameStaticDB.Modifiers.GetModifierSpec(ModifierInfo.ModifierType.WhaleMigrationRoute);
		int migrStartDay1_ = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.StartDay).Parameters[0];
		int migrStartMonth1_ = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.StartMonth).Parameters[0];
		int migrEndDay1_ = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.EndDay).Parameters[0];
		int migrEndMonth1_ = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.EndMonth).Parameters[0];
		int migrStartDay2_ = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.StartDay2).Parameters[0];
		int migrStartMonth2_ = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.StartMonth2).Parameters[0];
		int migrEndDay2_ = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.EndDay2).Parameters[0];
		int migrEndMonth2_ = (int)migrInfo.GetEffect(ModifierEffectSpec.EffectType.EndMonth2).Parameters[0];

		var curRoute = gameDB.Modifiers.WhaleRoutes.First(r => r.IDModifier == modifierID);
		var routePieces = gameDB.Modifiers.WhaleRoutes.Where(r => r.IDFeedingModifier == curRoute.IDFeedingModifier).OrderBy(r => r.RouteOrder).ToList();
		List<float> piecesLengths = new List<float>();
		routePieces.ForEach(r => piecesLengths.Add(Singleton<ModifierGUISingleton>.Instance.WhaleRouteElements.First(e => e.Size == r.Size).ColliderSize.x));
		float routeLength = 0f;
		piecesLengths.ForEach(l => routeLength += l);
		// Despite its name, each entry holds the cumulative fraction at the end of piece i, so
		// entry i - 1 is the start of piece i. Pieces 2, 3 and 5 give 0.2, 0.5 and 1.0.
		List<float> piecesRelStartLength = new List<float>();
		float curLength = 0f;
		for (int i = 0; i < piecesLengths.Count; i++) {
			curLength += piecesLengths[i];
			piecesRelStartLength.Add(curLength / routeLength);
		}
		
		int totMigrLength = Utils.GetDaysDifference(migrEndDay1_, migrEndMonth1_, migrStartDay1_, migrStartMonth1_);
		// On the outbound leg, piece k covers the span from end(k-1) to end(k) of the window,
		// counted from its start. Over 100 days, the middle piece of the example runs from day 20
		// to day 50. This indexing assumes RouteOrder values are 0-based and contiguous.
		int migrStart1 = (int)(totMigrLength * (curRoute.RouteOrder == 0 ? 0f : piecesRelStartLength[curRoute.RouteOrder - 1]));
		Utils.AddDays(migrStartDay1_, migrStartMonth1_, migrStart1, out migrStartDay1, out migrStartMonth1);
		int migrEnd1 = (int)(totMigrLength * piecesRelStartLength[curRoute.RouteOrder]);
		Utils.AddDays(migrStartDay1_, migrStartMonth1_, migrEnd1, out migrEndDay1, out migrEndMonth1);
		
		totMigrLength = Utils.GetDaysDifference(migrEndDay2_, migrEndMonth2_, migrStartDay2_, migrStartMonth2_);
		// The return leg walks the route backwards, so piece k covers 1 - end(k) to 1 - end(k-1).
		// For the middle piece that is day 50 to day 80.
		int migrStart2 = (int)(totMigrLength * (1f - piecesRelStartLength[curRoute.RouteOrder]));
		Utils.AddDays(migrStartDay2_, migrStartMonth2_, migrStart2, out migrStartDay2, out migrStartMonth2);
		int migrEnd2 = (int)(totMigrLength * (curRoute.RouteOrder == 0 ? 1f : (1f - piecesRelStartLength[curRoute.RouteOrder - 1])));
		Utils.AddDays(migrStartDay2_, migrStartMonth2_, migrEnd2, out migrEndDay2, out migrEndMonth2);
	}
	
	public bool IsWhalingAreaActive(int modifierID)
	{
		var modif = gameDB.Modifiers.Modifiers.First(m => m.ID == modifierID); 
		// Feeding and mating areas are active inside their single yearly window, migration routes
		// defer to the route-position check, and every other type is inactive.
		switch (modif.Type) {
		case ModifierInfo.ModifierType.WhaleFeedingArea:
		case ModifierInfo.ModifierType.WhaleMatingArea:
				ModifierInfo modifInfo = gameStaticDB.Modifiers.GetModifierSpec(modif.Type);
				int startDay1 = (int)modifInfo.GetEffect(ModifierEffectSpec.EffectType.StartDay).Parameters[0];
				int startMonth1 = (int)modifInfo.GetEffect(ModifierEffectSpec.EffectType.StartMonth).Parameters[0];
				int endDay1 = (int)modifInfo.GetEffect(ModifierEffectSpec.EffectType.EndDay).Parameters[0];
				int endMonth1 = (int)modifInfo.GetEffect(ModifierEffectSpec.EffectType.EndMonth).Parameters[0];
				return Utils.IsDateInIntervalNoYear(gameDB.CurrentTime.Day, gameDB.CurrentTime.Month, 
				                                        startDay1, startMonth1, 
				                                        endDay1, endMonth1);
		case ModifierInfo.ModifierType.WhaleMigrationRoute:
			return IsMigrationModifierActive(modifierID);
		default:
			break;
		}
		return false;
	}
	
	public List<CrewMember> GetMembersLeavingForLowMorale()
	{
		// Nobody leaves before two days at sea, and VIP unique characters are never on the list.
		if (GetDaysAtSea() < 2) return new List<CrewMember>();
		List<CrewMember> members = new List<CrewMember>();
		CrewMember[] hired = gameDB.GetHiredCrewMembers();
		foreach (CrewMember member in hired) {
			if (member.IDUnique != -1) {
				UniqueCharacter info = gameStaticDB.UniqueCharacters.Characters.First(c => c.ID == member.IDUnique);
				if (info.Vip) continue;
			}
			int morale = Mathf.RoundToInt(GetMemberMorale(member));
			if (morale < gameStaticDB.CrewInfo.MoraleThresholdForLeaving) {
				// The chance of leaving is the absolute rounded morale as a percentage: morale -30
				// gives a 30% roll.
				int chanceOfLeaving = Mathf.Abs(morale);
				int random = UnityEngine.Random.Range(0, 100);
				if (random < chanceOfLeaving) {
					members.Add(member);
				}
			}
		}
		return members;
	}
	
	/// <summary>
	/// Returns at most one member, chosen at random among the highest-level ones. It also removes
	/// unique characters from the caller's list.
	/// </summary>
	public CrewMember GetMemberLeavingForLowPrestige(List<CrewMember> members)
	{
		if (GetDaysAtSea() < 2) return null;
		members.RemoveAll(m => IsUniqueCharacter(m));
		int prestige = GetPrestige();
		if (GetPrestigeUsed(members) > prestige) {
			int levelSum = 0;
			members.ForEach(m => levelSum += GetCrewMemberLevel(m));
			// The trigger compares prestige used against prestige, but the chance uses the sum of
			// levels. A level sum of 12, prestige of 10 and factor of 5 give a 10% chance.
			int chanceOfLeaving = (levelSum - prestige) * gameStaticDB.CrewInfo.PrestigeFactorForLeaving;
			int random = UnityEngine.Random.Range(0, 100);
			if (random < chanceOfLeaving) {
				int maxLevel = GetMaxLevel(members);
				List<CrewMember> membersWithMaxLevel = members.Where(m => GetCrewMemberLevel(m) == maxLevel).ToList();
				return Utils.GetRandomListElement(membersWithMaxLevel);
			}
		}
		return null;
	}

	public int GetSkillCost(SkillsDB.SkillLevelType skill)
	{
		SkillLevelInfo skillInfo = gameStaticDB.Skills.GetSkillLevel(skill);
		// A skill costs one point more than its level number.
		return skillInfo.Level + 1;
	}

	public int GetCaptainSkillPointsLeft()
	{
		return GetCaptainMaxSkillPoints() - GetCaptainSkillPointsSpent();
	}
}
