/*
 * Debug helper on a whale AI. Each frame in which the manager can play, it evaluates the tail-slap
 * solution and exposes a positive value as IsJumpOK. Holding the middle mouse button redirects the
 * AI's target to the point under the cursor on the z = 0 plane.
 */
using UnityEngine;

public class CombatAIDebugController : MonoBehaviour
{
	public bool IsJumpOK;

	private WhaleCombatAIController aiController;

	// Use this for initialization
	void Awake()
	{
		aiController = gameObject.GetComponent<WhaleCombatAIController>();
	}

	void Update()
	{
		if(aiController.Manager.CanPlay())
		{
			AITailSlapCombatCommand tailSlapCommand = (AITailSlapCombatCommand)aiController.GetCommand(CombatManager.Command.AI_TailSlap);
			CommandSolution sol = aiController.GetTailSlapSolution(tailSlapCommand);
			IsJumpOK = sol.value > 0;
		}


		// Debug target selection
		if (Input.GetMouseButton(2))
		{
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			Plane mesh = new Plane(Vector3.forward, 0f);
			float distance;
			mesh.Raycast(ray, out distance);
			aiController.DebugChangeTarget(ray.GetPoint(distance));
		}
	}
}
