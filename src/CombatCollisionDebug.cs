using UnityEngine;
using System.Collections.Generic;

// Renders the combat collision boxes for debugging
public class CombatCollisionDebug : MonoBehaviour
{
	// LineRenderers
	private List<LineRenderer>lines;
	private CombatEventManager eventManager;
	private CombatCollisionManager combatCollisionManager;

	// Status
	private bool running;
	private GameObjectFactory factory;

	// Use this for initialization
	void Awake ()
	{
		factory = GetComponent<GameObjectFactory>();
		combatCollisionManager = transform.parent.GetComponent<CombatCollisionManager>();
		lines = new List<LineRenderer>();

		// Twenty lines are created up front; GetLine adds more on demand.
		for (int k = 0; k < 20; ++k)
		{
			lines.Add(CreateLine());
		}
		
		running = false;
	}

	/// <summary>
	/// Creates a new line renderer, parented to the this component's gameobject.
	/// </summary>
	/// <returns>The line renderer.</returns>
	private LineRenderer CreateLine()
	{
        return factory.CreateObject().GetComponent<LineRenderer>();
	}

	/// <summary>
	/// Returns the line at the given index.
	/// </summary>
	/// <returns>The line.</returns>
	/// <param name="index">Index.</param>
	private LineRenderer GetLine(int index)
	{
		// Grows the pool so index is valid, creating every missing line in between.
		if (index >= lines.Count)
		{
			// create new lines up to index in case we run out space
			int toCreate = (index + 1) - lines.Count;
			for (int k = 0; k < toCreate; ++k)
			{
				lines.Add(CreateLine());
			}
		}
		else if (lines[index] == null)
		{
			// in case some line was eliminated
			lines[index] = CreateLine();
		}

		return lines[index];
	}

	/// <summary>
	/// Hides the line at the given index by clearing its vertices.
	/// </summary>
	/// <param name="index">Index.</param>
	private void RemoveLine(int index)
	{
		if (index >= lines.Count)
		{
			return;
		}

		if (lines[index] == null)
			return;
		// Zero vertices hides the line while its object is kept for reuse.
		lines[index].SetVertexCount(0);
	}

	/// <summary>
	/// Displays a rectangle by line renderer.
	/// </summary>
	/// <param name="index">Index of the line renderer to use.</param>
	/// <param name="points">The 4 points of the rectangle in clockwise.</param>
	/// <param name="color">Color.</param>
	private void ShowRectangle(int index, Vector2[] points, Color color)
	{
		LineRenderer line = GetLine(index);
		line.SetVertexCount(5);
		line.SetColors(color, color);

		for (int k = 0; k < 4; ++k)
		{
			line.SetPosition(k, points[k]);
		}
		line.SetPosition(4, points[0]);
		line.gameObject.SetActive(true);
	}

	private void OnEnable()
	{
		eventManager = FindObjectOfType<CombatEventManager>();
		// Boxes are only refreshed between play (1) and pause (2); unregistering must use the same
		// ids.
		eventManager.RegisterTo(OnPlay, 1);
		eventManager.RegisterTo(OnPause, 2);
	}

	private void OnDisable()
	{
		eventManager.UnregisterTo(OnPause, 2);
		eventManager.UnregisterTo(OnPlay, 1);
	}

	private void OnPlay()
	{
		running = true;
	}

	private void OnPause()
	{
		running = false;
	}

	void Update()
	{
		if (running)
		{
			// Collisions are recomputed here too, so this debug view alters FrameCollisions while
			// it runs.
			combatCollisionManager.CalculateFrameCollisions();

	        CombatManager manager = transform.parent.GetComponent<CombatManager>();
			List<CombatEntity> ents = manager.GetEntities();

            int toDraw = 0;
            for (int k = 0; k < ents.Count; ++k)
			{
				// Draw starting position
				Vector2[] startingBox = ents[k].GetStartingBox();
                Vector2[] futureBox = ents[k].GetFutureBox(1f);

                // Red is the starting box, cyan the current box when colliding, white the
                // predicted box at the end of the turn.
                ShowRectangle(toDraw++, startingBox, Color.red);
                if (combatCollisionManager.IsColliding(ents[k]))
                {
                    ShowRectangle(toDraw++, ents[k].GetCurrentBox(), Color.cyan);
                }

                if (futureBox != null)
                {
                    ShowRectangle(toDraw++, futureBox, Color.white);
                }
			}

            // Lines past those drawn this frame are hidden so stale boxes from earlier frames
            // disappear.
            while (toDraw < lines.Count)
            {
                RemoveLine(toDraw++);
            }
		}
	}
}
