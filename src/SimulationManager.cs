/*
 * Advances ship and crew upkeep in fixed physics steps while the simulation event manager reports
 * it is running. Each step turns elapsed time into a fraction of a game day, then applies wear,
 * repair, consumption, healing and oil conversion, checks for destruction, and pauses a stalled
 * ship. A separate date-change callback updates the captain's random skill picks, grants daily XP
 * and refreshes the GUI. OnLevelLoaded must run before FixedUpdate, because the steps read the
 * databases it looks up.
 */
using System;


using System.Collections.Generic;

using System.Linq;



using UnityEngine;



public class SimulationManager : MonoBehaviour

{

	public SimulationEventManager simEventManager;

	public NavigationModifiersManager modManager;

	public NavigationSoundController Sound;

	public ShipNavigation Ship;

	/// <summary>
	/// Health above which a destroyed ship counts as recovered. The gap between this and the
	/// below-zero trigger stops the destroyed sound from replaying while health hovers near zero.
	/// </summary>
	public float ShipNotConsideredDestroyedLeeway;

	

	/// <summary>
	/// Fraction of a game day covered by the current fixed step. Each per-day rate below is scaled
	/// by it.
	/// </summary>
	private float delta;

	private GameDB gameDB;

	private GameStaticDB gameStaticDB;

	/// <summary>
	/// Latches a destruction so PlayShipDestroyed fires once per drop below zero rather than on
	/// every step.
	/// </summary>
	private bool wasAlreadyDestroyed;



	private void OnLevelLoaded()

	{

		this.gameStaticDB = UnityEngine.Object.FindObjectOfType<GameStaticDB>();

		this.gameDB = UnityEngine.Object.FindObjectOfType<GameDB>();

	}


	private void OnEnable()

	{

		// OnDateChanged is registered under event id 5, and OnDisable removes it with the same id.
		this.simEventManager.RegisterTo(new EventManager.EventDelegate(this.OnDateChanged), 5);

	}



	private void OnDisable()

	{

		this.simEventManager.UnregisterTo(new EventManager.EventDelegate(this.OnDateChanged), 5);

	}



	private void CheckForDeath()

	{

		if (this.gameDB.Ship.Health < 0f && !this.wasAlreadyDestroyed)

		{

			this.Sound.PlayShipDestroyed();

			this.wasAlreadyDestroyed = true;

		}

		else if (this.wasAlreadyDestroyed && this.gameDB.Ship.Health > this.ShipNotConsideredDestroyedLeeway)

		{

			this.wasAlreadyDestroyed = false;

		}

	}



	private void DoShipWearing()

	{

		// An anchored ship suffers no hull wear.
		if (this.Ship.NavType == ShipNavigation.NavigationType.DropAnchor)

		{

			return;

		}

		float num = 0f;

		Modifier modifier = (from m in this.modManager.GetModifiersOnShip()

		where m.Type == ModifierInfo.ModifierType.Storm

		select m).FirstOrDefault<Modifier>();

		if (modifier != null)

		{


			// With a storm on the ship, wear grows by this bonus. For example, 0.5 makes the wear
			// 1.5 times the base rate.
			num = this.gameStaticDB.Ships.StormShipWearingBonus;

		}

		// Example: 10 damage per day, delta 0.002 and no storm remove 0.02 health this step.
		this.gameDB.Ship.Health -= this.gameStaticDB.Ships.ShipHullDamagePerDay * this.delta * (1f + num);

	}



	private void DoShipRepair()

	{

		float wood = this.gameDB.Ship.Wood;

		int shipMaxHealth = Singleton<DBUtils>.Instance.GetShipMaxHealth();

		float num = (float)shipMaxHealth - this.gameDB.Ship.Health;

		float num2 = (float)Singleton<DBUtils>.Instance.GetShipRepairPerDay() * this.delta;

		// Repair is capped at the missing health so it cannot push health past the maximum.
		float num3 = Mathf.Min(num2, num);

		float woodNeededForRepairHullPerDay = Singleton<DBUtils>.Instance.GetWoodNeededForRepairHullPerDay();

		float num4 = num3 * woodNeededForRepairHullPerDay;

		// Wood spent is capped by the wood on board, and the repair actually done is recomputed
		// from it. Example: repairing 2 at 0.5 wood each needs 1 wood, so with 0.4 wood only 0.8
		// is repaired.
		float num5 = Mathf.Min(num4, wood);

		float num6 = num5 / woodNeededForRepairHullPerDay;

		this.gameDB.Ship.Health += num6;

		this.gameDB.Ship.ApplyResourceChange(ShipDB.ResourceType.Wood, -num5);
	}



	private void DoResourceConsumption()

	{

		// Rates are negated so that ApplyResourceChange subtracts them from stock.
		float value = -Singleton<DBUtils>.Instance.GetWaterConsumedPerDay(true) * this.delta;

		this.gameDB.Ship.ApplyResourceChange(ShipDB.ResourceType.Water, value);

		float value2 = -Singleton<DBUtils>.Instance.GetFoodConsumedPerDay(true) * this.delta;

		this.gameDB.Ship.ApplyResourceChange(ShipDB.ResourceType.Food, value2);

		float value3 = -Singleton<DBUtils>.Instance.GetGrogConsumedPerDay(true) * this.delta;
		
		this.gameDB.Ship.ApplyResourceChange(ShipDB.ResourceType.Grog, value3);

	}



	private void DoMembersHealing()

	{

		CrewMember[] hiredCrewMembers;

		hiredCrewMembers = this.gameDB.GetHiredCrewMembers();

		foreach (CrewMember crewMember in hiredCrewMembers)

		{

			float num = (float)Singleton<DBUtils>.Instance.GetHPRestoredPerDay(crewMember) * this.delta;

			int memberMaxHealth = Singleton<DBUtils>.Instance.GetMemberMaxHealth(crewMember);

			float a = crewMember.HP + num;

			// Each member's HP is clamped to that member's own maximum.
			crewMember.HP = Mathf.Min(a, (float)memberMaxHealth);

		}

	}



	private void DoCaptainHealing()

	{

		// The captain's restore rate is requested with a null member.
		float num = (float)Singleton<DBUtils>.Instance.GetHPRestoredPerDay(null) * this.delta;

		int captainMaxHealth = Singleton<DBUtils>.Instance.GetCaptainMaxHealth();

		float a = this.gameDB.Captain.HP + num;

		this.gameDB.Captain.HP = Mathf.Min(a, (float)captainMaxHealth);

	}



	private void DoTryWorksBlubberOilConversion()

	{

		float blubberToOilConversionFactorInTryWorks = Singleton<DBUtils>.Instance.GetBlubberToOilConversionFactorInTryWorks();

		// A zero factor means no conversion happens, so no blubber is taken.
		if (blubberToOilConversionFactorInTryWorks == 0f)

		{

			return;

		}

		float num = (float)this.gameStaticDB.Ships.BlubberBarrelsConvertiblePerDay * this.delta;

		float blubber = this.gameDB.Ship.Blubber;

		// Conversion is limited by the blubber on hand. Example: 3 barrels per day at delta 0.1
		// gives 0.3, but with 0.2 blubber only 0.2 converts.
		float num2 = Mathf.Min(blubber, num);

		float num3 = num2 * blubberToOilConversionFactorInTryWorks;

		this.gameDB.Ship.Blubber -= num2;

		this.gameDB.Ship.Oil += num3;

	}



	private void OnDateChanged()

	{

		foreach (AssignedState assignedState in this.gameDB.Captain.States)

		{

			List<StateEffect> effectsFromState = this.gameStaticDB.States.GetEffectsFromState(assignedState.State);

			foreach (StateEffect effect in effectsFromState)
			
			{

				switch (effect.Type)

				{

				case CrewStateSpecsDB.CrewStateEffect.RandomWorkingSkillBonus:

					// Keeps an existing single pick. Any other count is cleared and redrawn from
					// the captain's skills.
					if (assignedState.SkillsInvolved.Count != 1)

					{

						assignedState.SkillsInvolved.Clear();

						List<CrewClassDB.WorkingSkillType> captainWorkingSkillsWithMinLevel = Singleton<DBUtils>.Instance.GetCaptainWorkingSkillsWithMinLevel(0);

						if (captainWorkingSkillsWithMinLevel.Count > 0)

						{

							assignedState.SkillsInvolved.Add(captainWorkingSkillsWithMinLevel[UnityEngine.Random.Range(0, captainWorkingSkillsWithMinLevel.Count)]);

						}

					}

					break;

				case CrewStateSpecsDB.CrewStateEffect.RandomWorkingSkillBonusPerDay:

				{

					// Counts whole days since the state was assigned, so one random skill is held
					// per elapsed day. Example: after 3 days, a list of 5 is cleared and refilled
					// to 3, while a list of 2 gains one.
					int num = this.gameDB.CurrentTime.GetDateTime().Subtract(new DateTime(assignedState.Year, assignedState.Month, assignedState.Day)).Days;
					if (assignedState.SkillsInvolved.Count > num)

					{

						assignedState.SkillsInvolved.Clear();

					}

					while (assignedState.SkillsInvolved.Count < num)

					{

						List<CrewClassDB.WorkingSkillType> captainWorkingSkillsWithMinLevel2 = Singleton<DBUtils>.Instance.GetCaptainWorkingSkillsWithMinLevel(0);

						if (captainWorkingSkillsWithMinLevel2.Count == 0)

						{

							// With no skills to draw from, filling stops short of the day count.
							break;

						}

						assignedState.SkillsInvolved.Add(captainWorkingSkillsWithMinLevel2[UnityEngine.Random.Range(0, captainWorkingSkillsWithMinLevel2.Count)]);

					}

					break;

				}

				}

			}

		}

		Singleton<DBUtils>.Instance.AddDailyXPGain();

		Singleton<NavigationGUICoordinator>.Instance.UpdateAllGUI();

	}


	private void FixedUpdate()

	{
		// Example: a fixedDeltaTime of 0.02 with 10 game seconds per day gives 0.002 day per step.
		this.delta = UnityEngine.Time.fixedDeltaTime / this.gameStaticDB.CalendarInfo.GameSecondsPerDay;
		
		if (simEventManager.IsRunning())
		{
			// Repair runs after wear, so it sees this step's damage.
			DoShipWearing();
			DoShipRepair();
			DoResourceConsumption();
			DoMembersHealing();
			DoCaptainHealing();
			DoTryWorksBlubberOilConversion();

			// Death is checked after all health changes in this step.
			CheckForDeath();
			// The simulation pauses when the ship is not moving, was not hit today and is not
			// anchored.
			if (Singleton<DBUtils>.Instance.GetShipSpeed() == 0f && !Singleton<DBUtils>.Instance.IsShipHitToday() && Ship.NavType != ShipNavigation.NavigationType.DropAnchor)
			{
				simEventManager.PushPause(true);
			}
			
		}
	}
}
