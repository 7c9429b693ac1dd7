/*
 * Finds which combat entities overlap this frame and predicts whether a placement will collide.
 * CalculateFrameCollisions rebuilds FrameCollisions from every unordered pair of entities, and the
 * query methods search that list in either order. WillCollide tests a target box against other
 * entities' future boxes at two times, scaled by FutureBoxesScaleFactor. It also tests the extra
 * boxes added through AddFutureBox, which stay until ClearFutureBoxes.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CollisionPair
{
	public CollisionPair(CombatEntity ent1, CombatEntity ent2) { Entity1 = ent1; Entity2 = ent2; }
	public CollisionPair(CollisionPair c) { Entity1 = c.Entity1; Entity2 = c.Entity2; }
	public CombatEntity Entity1;
	public CombatEntity Entity2;
}

public class CombatCollisionManager : MonoBehaviour
{
	private CombatManager combatManager;

	public float FutureBoxesScaleFactor;

	public List<CollisionPair> FrameCollisions;
	private List<Vector2[]> OtherFutureBoxes;

	void Awake() 
	{
		combatManager = GetComponent<CombatManager>();
		OtherFutureBoxes = new List<Vector2[]>();
	}
	public CollisionPair GetCollision(CombatEntity entity1, CombatEntity entity2)
	{
		foreach(CollisionPair pair in FrameCollisions)
		{
			if (pair.Entity1 == entity1 && pair.Entity2 == entity2)
			{
				// Returns a copy, so callers cannot change the stored pair.
				return new CollisionPair(pair);
			}
			// Pairs are unordered, so both orders count as a match.
			if (pair.Entity1 == entity2 && pair.Entity2 == entity1)
			{
				return new CollisionPair(pair);
			}
		}
		return null;
	}

	public bool IsColliding(CombatEntity entity)
	{
		foreach(CollisionPair pair in FrameCollisions)
		{
			if (pair.Entity1 == entity || pair.Entity2 == entity)
				return true;
		}
		return false;
	}
	
	public List<CombatEntity> GetEntitiesHitThisFrame(CombatEntity entity)
	{
		List<CombatEntity> ent = new List<CombatEntity>();
		foreach(CollisionPair pair in FrameCollisions)
		{
			if (pair.Entity1 == entity)
			{
				// An entity that appears in several pairs is listed once per pair.
				ent.Add(pair.Entity2);
			}
			else if (pair.Entity2 == entity)
			{
				ent.Add(pair.Entity1);
			}
		}
		return ent;
	}
	
	private bool IsCollisionIgnored(CombatEntity entity1, CombatEntity entity2)
	{
		// Men on boards do not collide
		if (entity1.GetEntityType() == CombatManager.Entity.ManOnBoard || entity2.GetEntityType() == CombatManager.Entity.ManOnBoard)
			return true;
		
		// Whale does not collide with immersed whale
		if (entity1.GetEntityType() == CombatManager.Entity.Whale)
		{
			WhaleCombatEntity whale = (WhaleCombatEntity)entity1;
			// An immersed whale is ignored unless AttackDetection is set.
			if (whale.Immersed && !whale.AttackDetection)
				return true;
		}
		if (entity2.GetEntityType() == CombatManager.Entity.Whale)
		{
			WhaleCombatEntity whale = (WhaleCombatEntity)entity2;
			if (whale.Immersed && !whale.AttackDetection)
				return true;
		}
		
		return false;
	}

	[ContextMenu("Calc Frame Collisions")]
	public void CalculateFrameCollisions()
	{
		FrameCollisions.Clear();

		List<CombatEntity> entities = combatManager.GetEntities();
		for(int k = 0; k < entities.Count; ++k)
		{
			List<Vector2[]> box1 = entities[k].GetCurrentBoxes();

			for(int m = k + 1; m < entities.Count; ++m)
			{
				// Skips a pair that is already recorded.
				CollisionPair pair = GetCollision(entities[k], entities[m]);
				if (pair != null)
				{
					continue;
				}

				List<Vector2[]> box2 = entities[m].GetCurrentBoxes();

				if (IsCollisionIgnored(entities[k], entities[m]))
					continue;

				if (Utils.OverlapBoxes(box1, box2))
				{
					FrameCollisions.Add(new CollisionPair(entities[k], entities[m]));
				}
			}
		}
	}

	private bool WillCollideAtTime(CombatEntity entity, Vector2[] box, float t)
	{
        List<CombatEntity> entities = combatManager.GetEntities();
		foreach(CombatEntity other in entities)
		{
			if (other == entity)
			{
				continue;
			}

			// Entities that will end the turn immersed cannot block a placement.
			if (other.WillBeImmersedAtEndTurn())
				continue;
			
			Vector2[] otherBox = other.GetFutureBox(t);
			Vector2[] otherBox2 = Utils.ScaleBox(otherBox, FutureBoxesScaleFactor);
			
			if (Utils.OverlapBoxes(box, otherBox2))
			{
				return true;
			}
		}
		return false;
	}

	public bool WillCollide(CombatEntity entity, Vector2 TargetPos, Vector2 TargetDir)
	{
		Vector2[] box1 = entity.gameObject.GetTransformedCollider(TargetPos, TargetDir);

		// Midpoint between now and the end of the turn; for example, a CurrentTime of 0.4 gives
		// 0.7, and the end of the turn (1) is checked next.
		float t = (combatManager.CurrentTime + 1f)*0.5f;
		if(WillCollideAtTime(entity, box1, t))
			return true;
		if(WillCollideAtTime(entity, box1, 1f))
			return true;


		// Reserved boxes are scaled the same way as entity future boxes.
		foreach(Vector2[] otherBox in OtherFutureBoxes)
		{
			Vector2[] otherBox2 = Utils.ScaleBox(otherBox, FutureBoxesScaleFactor);
			
			if (Utils.OverlapBoxes(otherBox2, box1))
			{
				return true;
			}
		}
		return false;
	}

	public void AddFutureBox(Vector2[] box)
	{
		OtherFutureBoxes.Add(box);
	}
	
	public void ClearFutureBoxes() { OtherFutureBoxes.Clear(); }
}
