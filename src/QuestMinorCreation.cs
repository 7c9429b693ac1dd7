/*
 * Generates the monthly minor newspaper quests for every city and stores them in
 * gameDB.ActiveQuests. Start calls CreateMinorQuests, which runs at most once per in-game month.
 * For each free newspaper slot, CreateMinorQuest either fires a matching scripted FixedQuest or
 * rolls a weighted random quest type, which CreateQuest dispatches through QuestCreationCallbacks.
 * The public Create...Quest methods take no arguments and read in_City or in_FixedQuest, which are
 * set just before a callback is invoked. Each one builds a Quest, fills its title and description
 * from that type's templates in the static specs, and appends it with any linked record.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class QuestMinorCreation : MonoBehaviour 
{
	/// <summary>
	/// Maps a quest type to the UnityEvent that builds it; CreateQuest invokes only the first entry
	/// whose type matches.
	/// </summary>
	public List<QuestCreationCallback>		QuestCreationCallbacks;
	/// <summary>
	/// Scripted quests keyed by city, month, year and newspaper slot; a match replaces the random
	/// roll for that slot.
	/// </summary>
	public List<FixedQuest>					FixedQuests;
	/// <summary>
	/// True only when the last Start actually ran quest creation; false when creation had already
	/// been done this month.
	/// </summary>
	[HideInInspector]
	public bool								QuestCreatedThisVisit;

	private GameDB 							gameDB;
	private GameStaticDB					gameStaticDB;
	private QuestManager					questManager;

	/// <summary>
	/// Inputs for the parameterless Create methods, written just before a callback is invoked:
	/// in_City by CreateQuest, in_FixedQuest by CreateMinorQuest.
	/// </summary>
	private CityDB.CityID					in_City;
	private FixedQuest						in_FixedQuest;

	/// <summary>
	/// Caches the databases and the QuestManager; the other methods dereference these fields, so
	/// this must run before Start.
	/// </summary>
	private void OnLevelLoaded()
	{
		gameStaticDB = Singleton<LevelManager>.Instance.gameStaticDB;
		gameDB = Singleton<LevelManager>.Instance.gameDB;
		questManager = FindObjectOfType<QuestManager>();
	}

	private void Start ()
	{
		CreateMinorQuests();
	}

	public void CreateLegendaryCreatureQuest()
	{
		// A null result means no creature was added, and then no quest is created either.
		CreatureOnModifier newCreature = Singleton<DBUtils>.Instance.AddLegendaryCreature();
		if (newCreature == null)
			return;

		Quest quest = new Quest();
		quest.ID = Utils.GetFirstAvailableInt(gameDB.ActiveQuests.Quests.Select((q) => {return q.ID;}).ToArray());
		quest.Type = QuestsSpecsDB.QuestType.LegendaryCreature;
		quest.Status = QuestsSpecsDB.QuestStatusType.Available;
		quest.City = in_City;
		// IDRef links the quest to the new creature record by its ID.
		quest.IDRef = newCreature.ID;
		quest.Step = 0;

		// First throws if the specs hold no LegendaryCreature entry or no DoesNotMatter title
		// string; the template is formatted only when it has placeholders, with the creature name
		// as argument 0.
		QuestString qt = gameStaticDB.QuestSpecs.Specs.First((s) => {return s.Type == QuestsSpecsDB.QuestType.LegendaryCreature;})
			.Strings.First((s) => {return s.AcceptType == QuestsSpecsDB.AcceptType.DoesNotMatter && s.Type == QuestsSpecsDB.QuestStringType.Title;});
		string questTitle = qt.Text;
		if (questTitle.GetParameterCount() > 0)
			questTitle = string.Format(questTitle, new object[] { newCreature.Name });
		quest.Title = questTitle;

		QuestString qd = gameStaticDB.QuestSpecs.Specs.First((s) => {return s.Type == QuestsSpecsDB.QuestType.LegendaryCreature;})
			.Strings.First((s) => {return s.AcceptType == QuestsSpecsDB.AcceptType.DoesNotMatter && s.Type == QuestsSpecsDB.QuestStringType.Description;});
		string questDescription = qd.Text;
		if (questDescription.GetParameterCount() > 0)
			questDescription = string.Format(questDescription, new object[] { newCreature.Name });
		quest.Description = questDescription;

		gameDB.ActiveQuests.Quests.Add(quest);
	}

	public void CreateShipwreckQuest()
	{
		// The shipwreck is created for in_City; a null result aborts quest creation.
		ShipwreckOnModifier newShipwreck = Singleton<DBUtils>.Instance.AddShipwreck(in_City);
		if (newShipwreck == null)
			return;

		Quest quest = new Quest();
		quest.ID = Utils.GetFirstAvailableInt(gameDB.ActiveQuests.Quests.Select((q) => {return q.ID;}).ToArray());
		quest.Type = QuestsSpecsDB.QuestType.Shipwreck;
		quest.Status = QuestsSpecsDB.QuestStatusType.Available;
		quest.City = in_City;
		quest.IDRef = newShipwreck.ID;
		quest.Step = 0;

		CityDB startCity = gameStaticDB.Cities.First((c) => {return c.City == in_City;});
		CityDB destinationCity = gameStaticDB.Cities.First((c) => {return c.City == newShipwreck.Destination;});

		QuestString qt = gameStaticDB.QuestSpecs.Specs.First((s) => {return s.Type == QuestsSpecsDB.QuestType.Shipwreck;})
			.Strings.First((s) => {return s.AcceptType == QuestsSpecsDB.AcceptType.DoesNotMatter && s.Type == QuestsSpecsDB.QuestStringType.Title;});
		string questTitle = qt.Text;
		if (questTitle.GetParameterCount() > 0)
			questTitle = string.Format(questTitle, new object[] { newShipwreck.Name });
		quest.Title = questTitle;

		QuestString qd = gameStaticDB.QuestSpecs.Specs.First((s) => {return s.Type == QuestsSpecsDB.QuestType.Shipwreck;})
			.Strings.First((s) => {return s.AcceptType == QuestsSpecsDB.AcceptType.DoesNotMatter && s.Type == QuestsSpecsDB.QuestStringType.Description;});
		string questDescription = qd.Text;
		if (questDescription.GetParameterCount() > 0)
			questDescription = string.Format(questDescription, new object[] { newShipwreck.Name, startCity.Name, destinationCity.Name });
		quest.Description = questDescription;

		gameDB.ActiveQuests.Quests.Add(quest);
	}

	public void CreateDeliveryQuest()
	{
		Quest quest = new Quest();
		quest.ID = Utils.GetFirstAvailableInt(gameDB.ActiveQuests.Quests.Select((q) => {return q.ID;}).ToArray());
		quest.Type = QuestsSpecsDB.QuestType.Delivery;
		quest.Status = QuestsSpecsDB.QuestStatusType.Available;
		quest.City = in_City;
		quest.Step = 0;

		Delivery delivery = new Delivery();
		// The delivery record takes its ID from the existing delivery IDs, separate from quest
		// IDs, and the quest points to it through IDRef.
		delivery.ID = Utils.GetFirstAvailableInt(gameDB.ActiveQuests.Deliveries.Select((d) => {return d.ID;}).ToArray());
		quest.IDRef = delivery.ID;
		delivery.Amount = gameStaticDB.QuestSpecs.DeliveriesParams.PossibleResourceAmounts.GetRandomArrayElement();
		// Destinations are the harbor cities other than the quest's own; with none, the method
		// returns before anything is added, so neither a quest nor a delivery is stored.
		List<CityDB.CityID> possibleDestinations = gameDB.CityHarbors.Cities.Where((c) => {return c.City != in_City;}).Select((c) => {return c.City;}).ToList();
		if (possibleDestinations.Count == 0)
			return;
		delivery.Destination = possibleDestinations.GetRandomListElement();

		CityDB startCity = gameStaticDB.Cities.First((c) => {return c.City == in_City;});
		CityDB destinationCity = gameStaticDB.Cities.First((c) => {return c.City == delivery.Destination;});

		QuestString qt = gameStaticDB.QuestSpecs.Specs.First((s) => {return s.Type == QuestsSpecsDB.QuestType.Delivery;})
			.Strings.First((s) => {return s.AcceptType == QuestsSpecsDB.AcceptType.DoesNotMatter && s.Type == QuestsSpecsDB.QuestStringType.Title;});
		string questTitle = qt.Text;
		if (questTitle.GetParameterCount() > 0)
			questTitle = string.Format(questTitle, new object[] { destinationCity.Name });
		quest.Title = questTitle;

		QuestString qd = gameStaticDB.QuestSpecs.Specs.First((s) => {return s.Type == QuestsSpecsDB.QuestType.Delivery;})
			.Strings.First((s) => {return s.AcceptType == QuestsSpecsDB.AcceptType.DoesNotMatter && s.Type == QuestsSpecsDB.QuestStringType.Description;});
		string questDescription = qd.Text;
		if (questDescription.GetParameterCount() > 0)
			questDescription = string.Format(questDescription, new object[] { startCity.Name, destinationCity.Name });
		quest.Description = questDescription;

		// Both records are added only after every template lookup has succeeded, so a throwing
		// lookup leaves the lists unchanged.
		gameDB.ActiveQuests.Deliveries.Add(delivery);
		gameDB.ActiveQuests.Quests.Add(quest);
	}

	public void CreateWhalingAreaQuest()
	{
		Quest quest = new Quest();
		quest.ID = Utils.GetFirstAvailableInt(gameDB.ActiveQuests.Quests.Select((q) => {return q.ID;}).ToArray());
		quest.Type = QuestsSpecsDB.QuestType.WhalingArea;
		quest.Status = QuestsSpecsDB.QuestStatusType.Available;
		quest.City = in_City;
		quest.Step = 0;

		// Candidates are real whale areas not yet used in a quest whose modifier is still hidden,
		// plus unused non-whaling areas; Modifiers.First throws if an area's IDModifier matches no
		// modifier.
		List<WhalingAreaSpec> specs = gameDB.Modifiers.WhalesInAreas
			.Where((a) => {return !a.UsedInAQuest && !gameDB.Modifiers.Modifiers.First((m) => {return m.ID == a.IDModifier;}).Visible;}).Cast<WhalingAreaSpec>().ToList();
		specs.AddRange(gameDB.Modifiers.NonWhalingAreas.Where((a) => {return !a.UsedInAQuest;}).Cast<WhalingAreaSpec>());
		// When no candidate remains, only the non-whaling areas are recycled by clearing their
		// used flag; used or visible real areas are not offered again here.
		if (specs.Count == 0)
		{
			gameDB.Modifiers.NonWhalingAreas.ForEach((a) => {a.UsedInAQuest = false;});
			specs.AddRange(gameDB.Modifiers.NonWhalingAreas.Cast<WhalingAreaSpec>());
		}

		WhalingAreaSpec randomSpec = specs.GetRandomListElement();

		WhalingAreaDiscovery discovery = new WhalingAreaDiscovery();
		discovery.ID = Utils.GetFirstAvailableInt(gameDB.ActiveQuests.WhalingAreas.Select((a) => {return a.ID;}).ToArray());
		quest.IDRef = discovery.ID;

		// Marking the pick as used excludes it from the candidate list of later whaling quests.
		randomSpec.UsedInAQuest = true;
		// IDRef means different things per kind: NewsAppearanceOrder for a real whale area, the
		// NonWhalingArea ID otherwise; RealWhalingArea tells which one applies.
		if (randomSpec is WhaleTypeInArea)
		{
			discovery.IDRef = (randomSpec as WhaleTypeInArea).NewsAppearanceOrder;
			discovery.RealWhalingArea = true;
		}
		else
		{
			discovery.IDRef = (randomSpec as NonWhalingArea).ID;
			discovery.RealWhalingArea = false;
		}

		QuestString qt = gameStaticDB.QuestSpecs.Specs.First((s) => {return s.Type == QuestsSpecsDB.QuestType.WhalingArea;})
			.Strings.First((s) => {return s.AcceptType == QuestsSpecsDB.AcceptType.DoesNotMatter && s.Type == QuestsSpecsDB.QuestStringType.Title;});
		// The title template is used as is, without formatting.
		quest.Title = qt.Text;

		QuestString qd = gameStaticDB.QuestSpecs.Specs.First((s) => {return s.Type == QuestsSpecsDB.QuestType.WhalingArea;})
			.Strings.First((s) => {return s.AcceptType == QuestsSpecsDB.AcceptType.DoesNotMatter && s.Type == QuestsSpecsDB.QuestStringType.Description;});
		string questDescription = qd.Text;
		if (questDescription.GetParameterCount() > 0)
			questDescription = string.Format(questDescription, new object[] { randomSpec.NewsPostfix });
		quest.Description = questDescription;

		gameDB.ActiveQuests.WhalingAreas.Add(discovery);
		gameDB.ActiveQuests.Quests.Add(quest);
	}

	/// <summary>
	/// Scripted version of the whaling quest: in_FixedQuest supplies the city, and Parameters[0]
	/// holds the modifier ID of the real whale area to use, so no random pick or recycling takes
	/// place.
	/// </summary>
	public void CreateFixedWhalingAreaQuest()
	{
		Quest quest = new Quest();
		quest.ID = Utils.GetFirstAvailableInt(gameDB.ActiveQuests.Quests.Select((q) => {return q.ID;}).ToArray());
		quest.Type = QuestsSpecsDB.QuestType.WhalingArea;
		quest.Status = QuestsSpecsDB.QuestStatusType.Available;
		quest.City = in_FixedQuest.City;
		quest.Step = 0;

		WhalingAreaDiscovery discovery = new WhalingAreaDiscovery();
		discovery.ID = Utils.GetFirstAvailableInt(gameDB.ActiveQuests.WhalingAreas.Select((a) => {return a.ID;}).ToArray());
		quest.IDRef = discovery.ID;

		// First throws if no whale area carries that modifier ID; the area is marked used even if
		// it was already used or visible.
		WhaleTypeInArea spec = gameDB.Modifiers.WhalesInAreas.First((a) => {return a.IDModifier == in_FixedQuest.Parameters[0];});
		spec.UsedInAQuest = true;
		discovery.IDRef = spec.NewsAppearanceOrder;
		discovery.RealWhalingArea = true;

		QuestString qt = gameStaticDB.QuestSpecs.Specs.First((s) => {return s.Type == QuestsSpecsDB.QuestType.WhalingArea;})
			.Strings.First((s) => {return s.AcceptType == QuestsSpecsDB.AcceptType.DoesNotMatter && s.Type == QuestsSpecsDB.QuestStringType.Title;});
		quest.Title = qt.Text;

		QuestString qd = gameStaticDB.QuestSpecs.Specs.First((s) => {return s.Type == QuestsSpecsDB.QuestType.WhalingArea;})
			.Strings.First((s) => {return s.AcceptType == QuestsSpecsDB.AcceptType.DoesNotMatter && s.Type == QuestsSpecsDB.QuestStringType.Description;});
		string questDescription = qd.Text;
		if (questDescription.GetParameterCount() > 0)
			questDescription = string.Format(questDescription, new object[] { spec.NewsPostfix });
		quest.Description = questDescription;

		gameDB.ActiveQuests.WhalingAreas.Add(discovery);
		gameDB.ActiveQuests.Quests.Add(quest);
	}

	/// <summary>
	/// If no callback matches the type, nothing is created and in_City keeps its previous value.
	/// </summary>
	private void CreateQuest(CityDB.CityID city, QuestsSpecsDB.QuestType quest)
	{
		foreach (QuestCreationCallback cb in QuestCreationCallbacks)
		{
			if (cb.QuestType == quest)
			{
				in_City = city;
				cb.Callback.Invoke();
				break;
			}
		}
	}

	private void CreateMinorQuest(CityDB.CityID city, int slot)
	{
		// A fixed quest for this city, the current month and year and this slot takes priority;
		// its callback reads in_FixedQuest, and no random roll happens.
		FixedQuest fixedQuest = FixedQuests.FirstOrDefault((q) => 
			{
				return q.City == city && q.Month == gameDB.CurrentTime.Month && q.Year == gameDB.CurrentTime.Year && q.Slot == slot;
			});

		if (fixedQuest != null)
		{
			in_FixedQuest = fixedQuest;
			fixedQuest.Callback.Invoke();
			return;
		}

		List<QuestCreationParams> spec = gameStaticDB.QuestSpecs.MinorQuestsCreationParams.Where((p) =>
			{
				return p.NewspaperSlot == slot;
			}).ToList();

		// Weighted roll over 0-99: MonthlyChance values add up in list order, so with chances 30
		// and 50 a roll of 0-29 picks the first type, 30-79 the second, and 80-99 creates no
		// quest.
		int randomInt = UnityEngine.Random.Range(0, 100);
		int maxPossibleInt = 0;
		foreach (QuestCreationParams s in spec)
		{
			maxPossibleInt += s.MonthlyChance;
			if (randomInt < maxPossibleInt)
			{
				CreateQuest(city, s.QuestType);
				break;
			}
		}
	}

	private void CreateMinorQuests()
	{
		// A repeated visit in the same month only clears QuestCreatedThisVisit.
		if (gameDB.CurrentTime.Month == gameDB.ActiveQuests.MinorQuestCreationMonth &&
			gameDB.CurrentTime.Year == gameDB.ActiveQuests.MinorQuestCreationYear)
		{
			QuestCreatedThisVisit = false;
			return;
		}
		// Quest types of each newspaper slot, used both to detect an occupied slot and to pick
		// stale quests for removal.
		List<QuestsSpecsDB.QuestType> slot0Types = gameStaticDB.QuestSpecs.MinorQuestsCreationParams.Where((p) => {return p.NewspaperSlot == 0;}).Select((p) => {return p.QuestType;}).ToList();
		List<QuestsSpecsDB.QuestType> slot1Types = gameStaticDB.QuestSpecs.MinorQuestsCreationParams.Where((p) => {return p.NewspaperSlot == 1;}).Select((p) => {return p.QuestType;}).ToList();

		foreach (CityDB city in gameStaticDB.Cities)
		{
			// Local copy so the lambdas below capture this iteration's city.
			CityDB curCity = city;
			// Going or Success quests occupy their slot; they are never removed here and block a
			// new quest of that slot.
			List<Quest> allGoingQuests = gameDB.ActiveQuests.Quests.Where((q) => {return q.City == curCity.City && 
				(q.Status == QuestsSpecsDB.QuestStatusType.Going || q.Status == QuestsSpecsDB.QuestStatusType.Success);}).ToList();
			// Slot 0 opens at newspaper level 2; quests of slot-0 types in this city with any
			// other status are removed through the QuestManager before a replacement is rolled.
			if (curCity.NewspaperLevel >= 2 && allGoingQuests.FirstOrDefault((q) => {return slot0Types.Contains(q.Type);}) == null)
			{
				List<Quest> removeQuests = gameDB.ActiveQuests.Quests.Where((q) => {return q.City == curCity.City && 
					(q.Status != QuestsSpecsDB.QuestStatusType.Going && q.Status != QuestsSpecsDB.QuestStatusType.Success) && slot0Types.Contains(q.Type);})
					.ToList();
				removeQuests.ForEach((q) => {questManager.RemoveQuest(q);});
				CreateMinorQuest(curCity.City, 0);
			}
			// Slot 1 needs newspaper level 3 and follows the same replace rule with slot-1 types.
			if (curCity.NewspaperLevel >= 3 && allGoingQuests.FirstOrDefault((q) => {return slot1Types.Contains(q.Type);}) == null)
			{
				List<Quest> removeQuests = gameDB.ActiveQuests.Quests.Where((q) => {return q.City == curCity.City && 
					(q.Status != QuestsSpecsDB.QuestStatusType.Going && q.Status != QuestsSpecsDB.QuestStatusType.Success) && slot1Types.Contains(q.Type);}).ToList();
				removeQuests.ForEach((q) => {questManager.RemoveQuest(q);});
				CreateMinorQuest(curCity.City, 1);
			}
		}
		// Stamping the month and year after the loop is what triggers the early return on later
		// visits within the same month.
		gameDB.ActiveQuests.MinorQuestCreationMonth = gameDB.CurrentTime.Month;
		gameDB.ActiveQuests.MinorQuestCreationYear = gameDB.CurrentTime.Year;
		QuestCreatedThisVisit = true;
	}
}
