/*
 * Computes automatic seat assignments for combat actors: up to three per whaleboat across a given
 * number of whaleboats, or up to three on the deck. Each configured rule first becomes a choice
 * that lists the actors it matches, ordered by Level. A permutation step then places one actor at
 * a time, from rule priority and then from the fallback rule. Actors that are already placed are
 * filtered out, so no actor is placed twice. The public methods run these two steps in that order,
 * and the second step expects choices built from the same rule lists.
 */
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class AutoassignChoiceRule
{
	/// <summary>
	/// Matched against each actor's active abilities and against ability faces on any of its dice.
	/// </summary>
	public List<NewCombatAbilitySpec.AbilityType> Abilities;
	/// <summary>
	/// Matched only against the first face of each of the actor's dice.
	/// </summary>
	public List<NewCombatDice.FaceType> Classes;
	/// <summary>
	/// When true, matching actors are sorted by Level from highest to lowest; otherwise from lowest
	/// to highest.
	/// </summary>
	public bool HighestFirst;
}

[System.Serializable]
public class AutoassignWhaleboatChoiceRule
{
	/// <summary>
	/// Values 0 to 2 are tried at that seat index; the first rule with -1 supplies the actors used
	/// to fill remaining seats.
	/// </summary>
	public int PlaceIndex; //-1 for any
	public AutoassignChoiceRule Rule;
	/// <summary>
	/// Among rules for the same place, lower values are tried first.
	/// </summary>
	public int Priority;
}

[System.Serializable]
public class AutoassignDeckChoiceRule
{
	public AutoassignChoiceRule Rule;
	/// <summary>
	/// Rules with Priority 0 or more are applied in ascending order; the first rule with -1 is the
	/// fallback, and other negative values are never applied by priority.
	/// </summary>
	public int Priority;
}

/// <summary>
/// Pairs a rule with its matching actors in the order they should be picked.
/// </summary>
public class AutoassignChoice
{
	public AutoassignChoiceRule Rule;
	public List<NewCombatActor> Actors;
}

[System.Serializable]
public class NewCombatAutoassignHelper
{
	public List<AutoassignWhaleboatChoiceRule> WhaleboatChoiceRules;
	public List<AutoassignDeckChoiceRule> DeckChoiceRules;

	/// <summary>
	/// Returns true as soon as any face of any die is an Ability face whose Value equals the
	/// ability's integer enum value.
	/// </summary>
	bool HasAbilityDiceSide(NewCombatActor actor, NewCombatAbilitySpec.AbilityType ability)
	{
		int abilityValue = (int)ability;
		foreach (var dice in actor.Dices)
		{
			foreach (var face in dice.Faces)
			{
				if (face.Face == NewCombatDice.FaceType.Ability && face.Value == abilityValue)
				{
					return true;
				}
			}
		}
		return false;
	}


	/// <summary>
	/// Produces one choice per distinct rule object. Duplicates are compared by reference, so two
	/// entries that share one Rule yield a single choice.
	/// </summary>
	List<AutoassignChoice> GetWhaleboatChoices(List<NewCombatActor> actors)
	{
		List<AutoassignChoice> choices = new List<AutoassignChoice>();

		//Sort by choices
		foreach (var whaleboatRule in this.WhaleboatChoiceRules)
		{
			// Copying to a local keeps the lambdas below bound to this iteration's rule.
			var curWhaleboatRule = whaleboatRule;

			//Check if already added
			if (choices.Count(c => c.Rule == curWhaleboatRule.Rule) > 0)
			{
				continue;
			}

			AutoassignChoice choice = new AutoassignChoice();
			choice.Rule = curWhaleboatRule.Rule;

			// An actor matches if any die's first face class is in Classes, any active ability is
			// in Abilities, or any die has an ability face for one of Abilities.
			var choiceActors = actors.Where(a =>
			                  a.Dices.Select(d => d.Faces[0]).Count(s => curWhaleboatRule.Rule.Classes.Contains(s.Face)) > 0 ||
			                  a.ActiveAbilities.Count(ab => curWhaleboatRule.Rule.Abilities.Contains(ab.Ability)) > 0 ||
			                  curWhaleboatRule.Rule.Abilities.Count(ab => HasAbilityDiceSide(a, ab)) > 0);

			// OrderBy and OrderByDescending are stable, so actors with equal Level keep their
			// input order.
			if (curWhaleboatRule.Rule.HighestFirst)
			{
				choice.Actors = choiceActors.OrderByDescending(a => a.Level).ToList();
			}
			else
			{
				choice.Actors = choiceActors.OrderBy(a => a.Level).ToList();
			}

			choices.Add(choice);
		}
		return choices;
	}

	/// <summary>
	/// Same matching and ordering as GetWhaleboatChoices, applied to DeckChoiceRules.
	/// </summary>
	List<AutoassignChoice> GetDeckChoices(List<NewCombatActor> actors)
	{
		List<AutoassignChoice> choices = new List<AutoassignChoice>();

		//Sort by choices
		foreach (var deckRule in this.DeckChoiceRules)
		{
			var curDeckRule = deckRule;

			//Check if already added
			if (choices.Count(c => c.Rule == curDeckRule.Rule) > 0)
			{
				continue;
			}

			AutoassignChoice choice = new AutoassignChoice();
			choice.Rule = curDeckRule.Rule;

			var choiceActors = actors.Where(a =>
			                                a.Dices.Select(d => d.Faces[0]).Count(s => curDeckRule.Rule.Classes.Contains(s.Face)) > 0 ||
			                  a.ActiveAbilities.Count(ab => curDeckRule.Rule.Abilities.Contains(ab.Ability)) > 0 ||
			                                curDeckRule.Rule.Abilities.Count(ab => HasAbilityDiceSide(a, ab)) > 0);

			if (curDeckRule.Rule.HighestFirst)
			{
				choice.Actors = choiceActors.OrderByDescending(a => a.Level).ToList();
			}
			else
			{
				choice.Actors = choiceActors.OrderBy(a => a.Level).ToList();
			}

			choices.Add(choice);
		}

		return choices;
	}





	/// <summary>
	/// Fills up to three deck slots greedily. Example: rule A at priority 0 lists [x, y] and rule B
	/// at priority 1 lists [x, z]; A places x, then B skips x and places z, and the fallback rule
	/// can supply the third actor.
	/// </summary>
	List<NewCombatActor> GetBestDeckPermutation(List<AutoassignChoice> choices)
	{
		List<NewCombatActor> actorsPlaced = new List<NewCombatActor>();
		List<AutoassignDeckChoiceRule> rules = DeckChoiceRules.Where(r => r.Priority >= 0).OrderBy(r => r.Priority).ToList();

		for (int i = 0; i < rules.Count; i++)
		{
			// Once three actors are placed, the remaining rules are skipped.
			if (actorsPlaced.Count < 3)
			{
				// A choice exists for every rule here because GetDeckChoices built one for each
				// rule object in DeckChoiceRules.
				var choice = choices.First(c => c.Rule == rules[i].Rule);
				var actors = choice.Actors.Where(a => !actorsPlaced.Contains(a)).ToList();
				if (actors.Count > 0)
				{
					// Takes the best-ranked actor of this rule that is not yet placed.
					actorsPlaced.Add(actors[0]);
				}

			}
		}

		//Add Left
		AutoassignDeckChoiceRule defaultRule = this.DeckChoiceRules.First(r => r.Priority == -1);
		// Choices are unique per rule object, so this list holds at most one choice; each pass of
		// the loop adds one actor from it.
		var defaultChoices = choices.Where(c => defaultRule.Rule == c.Rule).ToList();
		bool found = true;
		// The loop stops when three actors are placed or the fallback choice has no unplaced
		// actors left.
		while (actorsPlaced.Count < 3 && found)
		{
			found = false;
			for (int i = 0; i < defaultChoices.Count; i++)
			{
				var filterActors = defaultChoices[i].Actors.Where(a => !actorsPlaced.Contains(a)).ToList();
				if (filterActors.Count > 0)
				{
					actorsPlaced.Add(filterActors[0]);
					found = true;
					break;
				}
			}
		}

		return actorsPlaced;
	}

	/// <summary>
	/// Returns one list per whaleboat. Example: two boats and a place-0 rule listing [a, b, c] give
	/// boat 0 a and boat 1 b; c stays available for later rules.
	/// </summary>
	List<List<NewCombatActor>> GetBestWhaleboatPermutation(List<AutoassignChoice> choices, int whaleboats)
	{
		List<List<NewCombatActor>> retActors = new List<List<NewCombatActor>>();
		List<NewCombatActor> actorsPlaced = new List<NewCombatActor>();
		for (int i = 0; i < whaleboats; i++)
		{
			retActors.Add(new List<NewCombatActor>());
		}

		// For each place index 0 to 2, rules naming that place are applied in priority order, and
		// each rule offers an actor to every boat in boat order.
		for (int place = 0; place < 3; place++)
		{
			//Reorder rules to sort by ones that specifify current place
			var curPlaceRules = WhaleboatChoiceRules.Where(r => r.PlaceIndex == place).OrderBy(r => r.Priority).ToList();
			for (int i = 0; i < curPlaceRules.Count; i++)
			{
				var choice = choices.First(c => c.Rule == curPlaceRules[i].Rule);
				for (int whaleboatIndex = 0; whaleboatIndex < whaleboats; whaleboatIndex++)
				{
					// Skips a boat whose list already holds more than place actors. A boat that
					// got nothing earlier can still take this actor, and it then lands at a lower
					// index.
					if (retActors[whaleboatIndex].Count > place)
					{
						continue;
					}
					// Recomputed for each boat because actorsPlaced grows inside this loop.
					var actors = choice.Actors.Where(a => !actorsPlaced.Contains(a)).ToList();
					if (actors.Count > 0)
					{
						retActors[whaleboatIndex].Add(actors[0]);
						actorsPlaced.Add(actors[0]);
					}
				}
			}
		}

		//Add Left
		AutoassignWhaleboatChoiceRule defaultRule = this.WhaleboatChoiceRules.First(r => r.PlaceIndex == -1);
		var defaultChoices = choices.Where(c => defaultRule.Rule == c.Rule).ToList();
		bool found = true;
		// Boats are topped up to three one after another. found is not reset per boat, so once the
		// fallback list runs dry, later boats get no more actors.
		for (int i = 0; i < whaleboats; i++)
		{
			while (retActors[i].Count < 3 && found)
			{
				found = false;
				for (int index = 0; index < defaultChoices.Count; index++)
				{
					var filterActors = defaultChoices[index].Actors.Where(a => !actorsPlaced.Contains(a)).ToList();
					if (filterActors.Count > 0)
					{
						retActors[i].Add(filterActors[0]);
						actorsPlaced.Add(filterActors[0]);
						found = true;
						break;
					}
				}
			}
		}
		return retActors;
	}


	/// <summary>
	/// Returns one list per whaleboat, each holding at most three actors.
	/// </summary>
	public List<List<NewCombatActor>> GetAutoAssignWhaleboats(List<NewCombatActor> actors, int whaleboats)
	{
		var choices = GetWhaleboatChoices(actors);
		var ret = GetBestWhaleboatPermutation(choices, whaleboats);
		return ret;
	}

	/// <summary>
	/// Returns at most three actors.
	/// </summary>
	public List<NewCombatActor> GetAutoAssignDeck(List<NewCombatActor> actors)
	{
		var choices = GetDeckChoices(actors);
		var ret = GetBestDeckPermutation(choices);
		return ret;
	}
}
