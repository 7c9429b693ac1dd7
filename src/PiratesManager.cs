using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Pirates manager.
/// </summary>
public class PiratesManager : MonoBehaviour
{
	// Public/serialized fields
	public GameObjectFactory PiratesFactory;

	// Member fields
	private GameDB gameDB;
	private GameStaticDB gameStaticDB;

	/// <summary>
	/// Raises the level loaded event.
	/// </summary>
	void OnLevelLoaded()
	{
		gameDB = Singleton<LevelManager>.Instance.gameDB;
		gameStaticDB = Singleton<LevelManager>.Instance.gameStaticDB;
	}

	/// <summary>
	/// Spawns all currently active pirates.
	/// </summary>
	void Start()
	{
		// Only pirates whose stored status is Active get a GameObject, so captured, defeated or
		// removed pirates stay in the DB but never reappear.
		List<ActivePirate> all_active_pirates = gameDB.Pirates.Pirates.Where (p => p.Status == PiratesDB.PirateStatus.Active).ToList<ActivePirate>();
		// Passing false marks these as restored from saved state rather than newly spawned, which
		// Init can use to tell the two apart.
		all_active_pirates.ForEach (p => SpawnPirate(p, false));
	}

	/// <summary>
	/// Spawns the pirate.
	/// </summary>
	/// <param name="pirate">Pirate.</param>
	/// <param name="spawned">If set to <c>true</c> spawned.</param>
	private void SpawnPirate(ActivePirate pirate, bool spawned)
	{
		// The factory owns the object; it is activated only after the component is fetched, and
		// Init runs last so the behaviour sees an active object.
		GameObject go = PiratesFactory.CreateObject();
		PirateBehaviour behaviour = go.GetComponent<PirateBehaviour>();
		go.SetActive(true);
		behaviour.Init (this, pirate, spawned);
	}
	
	/// <summary>
	/// Gets all pirate objects.
	/// </summary>
	/// <returns>All pirate objects.</returns>
	private List<PirateBehaviour> GetAllPirateObjects()
	{
		return PiratesFactory.GetAllObjects().Select(o => o.GetComponent<PirateBehaviour>()).ToList();
	}

	/// <summary>
	/// Adds a pirate.
	/// </summary>
	public void AddPirate()
	{
		// find a suitable modifier: no current active pirate has it as its ID
		List <Modifier> suitable_mods = gameDB.Modifiers.Modifiers.Where(m => m.Type == ModifierInfo.ModifierType.Pirates && 
		                                                                 gameDB.Pirates.Pirates.FirstOrDefault(p => p.IDRef == m.ID && !p.Special && p.Status == PiratesDB.PirateStatus.Active) == null).ToList<Modifier>();

		// Every pirate modifier already has a non-special active pirate, so no pirate is added;
		// this caps regular pirates at one per modifier.
		if (suitable_mods.Count == 0) {
			return;
		}

		Modifier new_mod = Utils.GetRandomListElement<Modifier>(suitable_mods);

		ActivePirate new_pirate = new ActivePirate ();
		// Takes the first ID not used by any pirate in the list, including inactive ones, so IDs
		// are never shared with stored history.
		new_pirate.ID = Utils.GetFirstAvailableInt (gameDB.Pirates.Pirates.Select(p => p.ID).ToArray<int>());
		new_pirate.Special = false;
		new_pirate.IDRef = new_mod.ID;
		// Status goes through DBUtils rather than a direct field write, and the pirate is made
		// active before it is added to the list.
		Singleton<DBUtils>.Instance.SetPirateStatus(new_pirate, PiratesDB.PirateStatus.Active);

		// pick a language, then a prefix or a postfix depending on the language
		LanguageDB.LanguageType new_lang = Utils.GetRandomArrayElement<LanguageDB.LanguageType> (gameStaticDB.PirateSpecs.Languages);
		// Even odds between a prefix name and a postfix name; each kind keeps its own used list.
		if (UnityEngine.Random.value < 0.5f) {
			// pick a prefix
			List <NameDB> suitable_prefixes = new List<NameDB>(gameStaticDB.OtherNames.PiratePrefixes);
			// Once the used count reaches the number of prefixes, the list resets and every prefix
			// is allowed again. For example, with 5 prefixes and 5 used, all 5 are candidates and
			// the list starts over from empty.
			if (gameStaticDB.OtherNames.PiratePrefixes.Length == gameDB.Modifiers.Pirates.UsedPrefixes.Count) {
				// all prefixes have been used, clear used prefixes list
				gameDB.Modifiers.Pirates.UsedPrefixes.Clear();
			} else {
				// Without this removal a prefix could repeat before every prefix had been used
				// once.
				suitable_prefixes.RemoveAll(p => gameDB.Modifiers.Pirates.UsedPrefixes.Contains(p.ID));
			}
			NameDB prefix_name = Utils.GetRandomListElement<NameDB> (suitable_prefixes);
			string[] lang_names = gameStaticDB.GetLanguageRecord (new_lang).Names;
			new_pirate.Name = prefix_name.Name + " " + Utils.GetRandomArrayElement <string> (lang_names) ;
			// record that we have used this prefix
			gameDB.Modifiers.Pirates.UsedPrefixes.Add(prefix_name.ID);
		} else {
			// pick a postfix
			List <NameDB> suitable_postfixes = new List<NameDB>(gameStaticDB.OtherNames.PiratePostfixes);
			// Same reset rule as for prefixes, applied to postfixes.
			if (gameStaticDB.OtherNames.PiratePostfixes.Length == gameDB.Modifiers.Pirates.UsedPostfixes.Count) {
				// all postfixes have been used, clear used postfixes list
				gameDB.Modifiers.Pirates.UsedPostfixes.Clear();
			} else {
				suitable_postfixes.RemoveAll(p => gameDB.Modifiers.Pirates.UsedPostfixes.Contains(p.ID));
			}
			NameDB postfix_name = Utils.GetRandomListElement<NameDB> (suitable_postfixes);
			string[] lang_names = gameStaticDB.GetLanguageRecord (new_lang).Names;
			new_pirate.Name = Utils.GetRandomArrayElement <string> (lang_names) + " " + postfix_name.Name;
			// record that we have used this postfix
			gameDB.Modifiers.Pirates.UsedPostfixes.Add(postfix_name.ID);
		}

		Vector2 mod_position = new_mod.Position;
		// Places the pirate at a random point within ViewRange of the modifier. For example, with
		// ViewRange 10 it lands at most 10 units from the modifier's position.
		Vector2 mod_displacement = UnityEngine.Random.insideUnitCircle * gameStaticDB.PirateSpecs.ViewRange;
		new_pirate.Position = mod_position + mod_displacement;
		new_pirate.Spotted = false;
		
		// The record is stored before spawning, and the Spawned stat is logged only after the
		// object exists.
		gameDB.Pirates.Pirates.Add(new_pirate);
		SpawnPirate (new_pirate, true);

		Singleton<DBUtils>.Instance.Stats.AddPirateStat(PirateEventStat.PirateEventType.Spawned, new_pirate);
	}

	/// <summary>
	/// Adds a special pirate.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void AddSpecialPirate(int id)
	{
		// First throws if no quest pirate has this id; the caller must pass a valid quest pirate
		// id.
		QuestPirate refPirate = gameStaticDB.QuestSpecs.QuestPirates.First (p => p.ID == id);

		ActivePirate new_pirate = new ActivePirate ();
		// Special pirates use the same ID pool as regular ones, while IDRef holds the quest pirate
		// id, not a modifier id.
		new_pirate.ID = Utils.GetFirstAvailableInt (gameDB.Pirates.Pirates.Select(p => p.ID).ToArray<int>());
		new_pirate.Special = true;
		new_pirate.IDRef = id;
		Singleton<DBUtils>.Instance.SetPirateStatus(new_pirate, PiratesDB.PirateStatus.Active);

		new_pirate.Name = refPirate.Name;

		// Find the quest mark we need to link to
		QuestMark linkedMark = gameStaticDB.QuestSpecs.Marks.First (m => m.QuestType == refPirate.QuestType 
		                                                            && m.QuestNumber == refPirate.QuestNumber 
		                                                            && m.MarkNumber == refPirate.MarkNumber);

		Vector2 mod_position = linkedMark.Position;
		Vector2 mod_displacement = UnityEngine.Random.insideUnitCircle * gameStaticDB.PirateSpecs.ViewRange;
		// Scatters the pirate within ViewRange of the linked quest mark, the same way regular
		// pirates are placed around their modifier.
		new_pirate.Position = mod_position + mod_displacement;
		new_pirate.Spotted = false;

		gameDB.Pirates.Pirates.Add(new_pirate);
		SpawnPirate (new_pirate, true);
	}

	/// <summary>
	/// Removes a special pirate.
	/// </summary>
	/// <param name="ID">Identifier.</param>
	public void RemoveSpecialPirate(int ID)
	{
		// Throws if no special pirate has this IDRef; if several have it, only the first in the
		// list is removed.
		ActivePirate pirate = gameDB.Pirates.Pirates.First (p => p.Special && p.IDRef == ID);
		RemovePirate (pirate, PiratesDB.PirateStatus.Removed);
	}

	/// <summary>
	/// Removes the pirate.
	/// </summary>
	/// <param name="pirate">Pirate.</param>
	/// <param name="status">Status.</param>
	private void RemovePirate(ActivePirate pirate, PiratesDB.PirateStatus status)
	{
		GameObject pirate_go = PiratesFactory.GetAllObjects ().FirstOrDefault (o => o.GetComponent<PirateBehaviour> ().Pirate == pirate);

		// If no spawned object matches, the status is left unchanged and no stat is recorded.
		if (pirate_go == null) {
			return;
		}

		// Hides the modifier of a defeated regular pirate; a captured pirate leaves it visible.
		if (!pirate.Special && status == PiratesDB.PirateStatus.Defeated) {
			Modifier mod = gameDB.Modifiers.Modifiers.First (m => m.ID == pirate.IDRef);
			mod.Visible = false;
		}

		// Status is set before the object is destroyed, and the event stat is written last.
		Singleton<DBUtils>.Instance.SetPirateStatus(pirate, status);
        PiratesFactory.DestroyObject(pirate_go);

		switch (status) {
		case PiratesDB.PirateStatus.Captured:
			Singleton<DBUtils>.Instance.Stats.AddPirateStat(PirateEventStat.PirateEventType.Captured, pirate);
			break;
		case PiratesDB.PirateStatus.Defeated:
			Singleton<DBUtils>.Instance.Stats.AddPirateStat(PirateEventStat.PirateEventType.Killed, pirate);
			break;
		default:
			break;
		} 
	}
	
    /// <summary>
    /// Captures the pirate.
    /// </summary>
    /// <param name="pirate">Pirate.</param>
    public void CapturePirate(ActivePirate pirate)
	{
		RemovePirate(pirate, PiratesDB.PirateStatus.Captured);
	}

	/// <summary>
	/// Defeats the pirate.
	/// </summary>
	/// <param name="pirate">Pirate.</param>
	public void DefeatPirate(ActivePirate pirate)
	{
		RemovePirate(pirate, PiratesDB.PirateStatus.Defeated);
	}

	/// <summary>
	/// Collidings the pirate becomes passive.
	/// </summary>
	public void CollidingPirateBecomesPassive()
	{
		// Only the first colliding pirate is made passive.
		PirateBehaviour pirate = GetAllPirateObjects().FirstOrDefault (p => p.IsCollidingWithUser);
		if (pirate == null) {
			Debug.LogWarning ("Unable to find colliding pirate");
			return;
		}
		pirate.BecomePassive ();
	}
}
