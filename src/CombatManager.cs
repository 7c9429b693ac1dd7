using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The first combat system: entities on a map, one command each per turn, then a simulated turn
/// where CurrentTime runs from 0 to 1 over CombatConfig.SecondsPerTurn, collisions are resolved by
/// the CombatConfig rules, and the victory condition is checked when the turn pauses.
/// </summary>
public class CombatManager : MonoBehaviour
{
	// The order of Command and Effect matches CombatFactory's CommandClasses and EffectClasses.
	public enum Command
	{
		Move, Harpoon, QuickTurn, HarpoonWithRope, CutRope, Heal, AbandonWhaleboat, Swim, GetOnBoard,
		RightWhaleboat, AmphibiousAttack, Shoot, Escape,
		AI_Move, AI_Charge, AI_Immerse, AI_Emerge, AI_Blow, AI_Jump, AI_DoNothing, AI_TailSlap,
		NoCommand
	}

	public enum Effect { Tied, Slowdown, Capsized, Overboard, FallOffWhaleboat, Hit, Sink, ThrowHarpoon, Death }

	public enum CriticalEffect { Bleed, Capsize, Overboard }

	// The order matches CombatFactory's EntityPrefabs.
	public enum Entity { Whale, WhaleBoat, ManOnBoard, ManOverBoard, Ship, Mine }

	public enum CombatResult { None, Win, Lose, Escape }

	public CombatFactory Factory;
	public CombatCollisionManager collisionManager;
	public Rect mapRect;
	public bool DisableDamage;
	public int MoveAwayIterations = 16;

	public bool Running { get; private set; }
	public float CurrentTime { get; private set; }
	public int CurrentTurn { get; private set; }
	public CombatResult Result { get; private set; }

	private List<CombatEntity> entities = new List<CombatEntity>();
	private CombatEventManager eventManager;
	private CombatVictoryCondition victoryCondition;

	void Awake()
	{
		CurrentTime = float.MaxValue;
		CurrentTurn = 1;
		if (collisionManager == null)
			collisionManager = GetComponent<CombatCollisionManager>();
		eventManager = GetComponent<CombatEventManager>();
	}

	/// <summary>The combat starts when its level loads, against the enemies the scene holds; the play button's Play event runs each turn.</summary>
	void Start()
	{
		if (eventManager != null)
			eventManager.RegisterTo(OnPlay, (int)CombatEventManager.CombatEvent.Play);
		StartCombat(FindObjectsOfType<CombatEntity>().ToList());
	}

	/// <summary>Creates the player's entities from the game DB, adds the given enemies, and waits for commands.</summary>
	public void StartCombat(List<CombatEntity> enemies)
	{
		entities.Clear();
		foreach (CombatEntity e in Factory.CreateEntitiesFromDB())
			AddEntity(e);
		foreach (CombatEntity e in enemies)
			AddEntity(e);
		Result = CombatResult.None;
		CurrentTurn = 1;
		if (eventManager != null)
		{
			victoryCondition = new CombatKillWhaleVictoryCondition(this);
			eventManager.TriggerCombatReady();
		}
		StartTurn();
	}

	public void AddEntity(CombatEntity entity)
	{
		if (entities.Contains(entity))
			return;
		entity.Manager = this;
		entities.Add(entity);
		entity.OnAdd();
	}

	public void RemoveEntity(CombatEntity entity)
	{
		if (entities.Remove(entity))
			entity.OnRemove();
	}

	public List<CombatEntity> GetEntities()
	{
		return new List<CombatEntity>(entities);
	}

	public List<CombatEntity> GetEntities(Entity type)
	{
		return entities.Where(e => e.GetEntityType() == type).ToList();
	}

	public CombatEntity GetClosestEntity(Entity type, Vector2 position)
	{
		return entities.Where(e => e.GetEntityType() == type && e.IsAlive)
			.OrderBy(e => Vector2.Distance(position, e.transform.position)).FirstOrDefault();
	}

	public void Kill(CombatEntity entity)
	{
		CancelCommand(entity);
		foreach (CombatEntity other in GetEntities())
			other.OnDeath(entity);
	}

	#region Commands

	/// <summary>Commands can be given while no turn is being simulated and the combat goes on.</summary>
	public bool CanPlay()
	{
		return !Running && Result == CombatResult.None;
	}

	public bool CanMove(CombatEntity entity, Command command)
	{
		return CanPlay() && entity.IsAlive && entity.GetAvailableCommands().Contains(command);
	}

	public void ActivateCommand(CombatEntity entity, Command command)
	{
		CancelCommand(entity);
		entity.CurrentCommand = Factory.CreateCommand(entity, command);
	}

	public void CancelCommand(CombatEntity entity)
	{
		if (entity.CurrentCommand == null)
			return;
		CombatCommand old = entity.CurrentCommand;
		entity.CurrentCommand = null;
		old.OnCommandCancelled();
	}

	public bool HasCommandAssigned(CombatEntity entity, Command command)
	{
		return entity.CurrentCommand != null && entity.CurrentCommand.GetCommand() == command;
	}

	public bool HasValidCommandAssigned(CombatEntity entity)
	{
		return entity.CurrentCommand != null && entity.CurrentCommand.IsValid();
	}

	/// <summary>Puts the icons of the commands the entity can play now on its GUI.</summary>
	public void RefreshCommands(CombatEntity entity)
	{
		if (entity.IsAI())
		{
			Factory.DetachAICommandsFromEntity(entity);
			Factory.AttachAiCommandsToEntity(entity, entity.GetAvailableCommands());
			return;
		}
		Factory.DetachCommandsFromEntity(entity);
		Factory.AttachCommandsToEntity(entity, entity.GetAvailableCommands());
	}

	public bool CanChangeTargetEntity(CombatEntity entity, Command command, CombatEntity target, ref Vector3 pos)
	{
		return HasCommandAssigned(entity, command) && entity.CurrentCommand.CanChangeTargetEntity(target, ref pos);
	}

	/// <summary>A command given by a click (quick turn, cut rope, ...) is activated here, then aimed at pos.</summary>
	public bool OnChangeTarget(CombatEntity entity, Command command, ref Vector3 pos)
	{
		if (!HasCommandAssigned(entity, command) && CanMove(entity, command))
			ActivateCommand(entity, command);
		if (!HasCommandAssigned(entity, command) || !entity.CurrentCommand.CanChangeTarget())
			return false;
		entity.CurrentCommand.SetTarget(ref pos);
		return true;
	}

	public bool OnChangeTargetEntity(CombatEntity entity, Command command, CombatEntity target, ref Vector3 pos)
	{
		if (!CanChangeTargetEntity(entity, command, target, ref pos))
			return false;
		entity.CurrentCommand.SetTargetEntity(target, ref pos);
		return true;
	}

	#endregion

	#region Turn

	void StartTurn()
	{
		CurrentTime = float.MaxValue;
		if (collisionManager != null)
			collisionManager.ClearFutureBoxes();
		foreach (CombatEntity e in GetEntities())
		{
			e.Init();
			RefreshCommands(e);
		}
	}

	/// <summary>Posts the Play event, as the play button does.</summary>
	[ContextMenu("Play")]
	public void Play()
	{
		if (eventManager != null)
			eventManager.TriggerPlay();
		else
			OnPlay();
	}

	/// <summary>Runs the turn: the entities' commands and effects are simulated until CurrentTime reaches 1.</summary>
	void OnPlay()
	{
		if (!CanPlay())
			return;
		Running = true;
		CurrentTime = 0f;
		foreach (CombatEntity e in GetEntities())
			e.OnStartSimulation();
		foreach (CombatEntity e in GetEntities())
			e.OnPostStart();
	}

	void Update()
	{
		if (!Running)
			return;
		float seconds = Singleton<CombatConfig>.Instance != null && Singleton<CombatConfig>.Instance.SecondsPerTurn > 0f ? Singleton<CombatConfig>.Instance.SecondsPerTurn : 1f;
		CurrentTime = Mathf.Min(1f, CurrentTime + Time.deltaTime / seconds);
		Step(CurrentTime);
		if (CurrentTime >= 1f)
			EndTurn();
	}

	void Step(float time)
	{
		List<CombatEntity> list = GetEntities();
		foreach (CombatEntity e in list)
			e.OnUpdate(time);
		if (collisionManager != null)
		{
			collisionManager.CalculateFrameCollisions();
			foreach (CollisionPair pair in collisionManager.FrameCollisions.ToList())
			{
				CollisionRule rule = Singleton<CombatConfig>.Instance.GetCollisionRule(pair.Entity1, pair.Entity2);
				if (rule == null)
					continue;
				// The config hands the rule back with its sides in the pair's order (Reversed tells it was swapped).
				pair.Entity1.HandleCollision(rule.Reaction1, rule.specialCondition, pair.Entity2);
				pair.Entity2.HandleCollision(rule.Reaction2, rule.specialCondition, pair.Entity1);
			}
		}
		foreach (CombatEntity e in list)
			e.OnPostUpdate(time);
	}

	void EndTurn()
	{
		foreach (CombatEntity e in GetEntities())
			e.OnEndSimulation();
		foreach (CombatEntity e in GetEntities())
			e.OnEndTurn();
		Running = false;
		CurrentTurn++;
		if (eventManager != null)
		{
			eventManager.Fire((int)CombatEventManager.CombatEvent.Pause);
			eventManager.TriggerScroll();
		}
		if (Result == CombatResult.None)
			StartTurn();
	}

	public void EndCombatWin()
	{
		EndCombat(CombatResult.Win);
	}

	public void EndCombatLose()
	{
		EndCombat(CombatResult.Lose);
	}

	void EndCombat(CombatResult result)
	{
		if (Result != CombatResult.None)
			return;
		Result = result;
		Running = false;
		Singleton<DBUtils>.Instance.ApplyCombatOutcomeToDB(GetEntities(), GetEntities(Entity.Whale).Where(e => !e.IsAlive).ToList());
		if (eventManager != null)
			eventManager.TriggerFinish();
	}

	#endregion

	#region Men and boats

	public bool ThereIsAManGettingOnBoard(WhaleboatCombatEntity whaleboat)
	{
		return GetEntities(Entity.ManOverBoard).Any(m => m.CurrentCommand is GetOnBoardCombatCommand && ((GetOnBoardCombatCommand)m.CurrentCommand).target == whaleboat);
	}

	/// <summary>The man leaves his whaleboat and becomes a man overboard at the given place.</summary>
	public CombatEntity OverboardMan(ManOnBoardCombatEntity man, Vector3 position, Vector2 direction)
	{
		CombatEntity swimmer = Factory.CreateEntityFromAnother(man, Entity.ManOverBoard);
		swimmer.transform.position = position;
		swimmer.Direction = direction;
		if (man.Whaleboat != null)
			man.Whaleboat.DetachManAtPosition((int)man.position);
		else
			RemoveEntity(man);
		AddEntity(swimmer);
		swimmer.Init();
		return swimmer;
	}

	/// <summary>The swimmer climbs into the whaleboat's slot and becomes a man on board again.</summary>
	public CombatEntity GetOnBoard(ManOverBoardCombatEntity man, WhaleboatCombatEntity whaleboat, int position)
	{
		CombatEntity crewman = Factory.CreateSubEntityFromAnother(man, whaleboat, Entity.ManOnBoard, position);
		RemoveEntity(man);
		man.gameObject.SetActive(false);
		AddEntity(crewman);
		crewman.Init();
		return crewman;
	}

	public List<WhaleboatCombatEntity> GetWhaleboatsAbleToEscape(ShipCombatEntity ship)
	{
		float maxDistance = Singleton<CombatConfig>.Instance.EscapeBaseMaxDistance;
		return GetEntities(Entity.WhaleBoat).Cast<WhaleboatCombatEntity>()
			.Where(b => b.IsAlive && Vector2.Distance(b.transform.position, ship.transform.position) <= maxDistance).ToList();
	}

	/// <summary>The ship picks up the whaleboats near it and leaves the combat.</summary>
	public void Escape(ShipCombatEntity ship)
	{
		foreach (WhaleboatCombatEntity boat in GetWhaleboatsAbleToEscape(ship))
		{
			foreach (ManOnBoardCombatEntity man in boat.GetMenOnBoard())
				RemoveEntity(man);
			RemoveEntity(boat);
		}
		EndCombat(CombatResult.Escape);
	}

	/// <summary>
	/// A place inside the map, away from dir by at most maxAngleMove degrees, between minDistance and
	/// minDistance * maxDistanceMultiplier from the entity, where it will not collide with anything.
	/// </summary>
	public Vector3 GetMoveAwayPosition(CombatEntity entity, Vector2 dir, float maxAngleMove, float minDistance, float maxDistanceMultiplier)
	{
		Vector2 endDirection = entity.Direction;
		return GetMoveAwayPosition(entity, dir, maxAngleMove, 0f, ref endDirection, minDistance, maxDistanceMultiplier);
	}

	/// <summary>As above; endDirection turns towards the move by at most maxAngleYaw degrees.</summary>
	public Vector3 GetMoveAwayPosition(CombatEntity entity, Vector2 dir, float maxAngleMove, float maxAngleYaw, ref Vector2 endDirection, float minDistance, float maxDistanceMultiplier)
	{
		Vector2 from = entity.transform.position;
		Vector2 baseDir = dir.sqrMagnitude > 0f ? dir.normalized : Vector2.right;
		Vector2 found = from + baseDir * minDistance;
		bool ok = false;
		for (int k = 0; k < MoveAwayIterations && !ok; k++)
		{
			float angle = Random.Range(-maxAngleMove, maxAngleMove);
			float distance = minDistance * Random.Range(1f, Mathf.Max(1f, maxDistanceMultiplier));
			Vector2 candidate = from + baseDir.Rotate(angle) * distance;
			if (mapRect.width > 0f && !mapRect.Contains(candidate))
				continue;
			if (collisionManager != null && collisionManager.WillCollide(entity, candidate, entity.Direction))
				continue;
			found = candidate;
			ok = true;
		}
		Vector2 moveDir = (found - from).normalized;
		float turn = Mathf.Clamp(Vector2.SignedAngle(endDirection, moveDir), -maxAngleYaw, maxAngleYaw);
		endDirection = endDirection.Rotate(turn);
		return found;
	}

	#endregion
}
