/*
 * Animation event receiver that forwards the end of the credits animation to
 * FinalCreditsManager.OnCreditsFinished.
 */
using UnityEngine;

public class FinalCreditsAnimationTriggers : MonoBehaviour
{
	public FinalCreditsManager CreditsManager;

	public void OnCreditsFinished()
	{
		CreditsManager.OnCreditsFinished();
	}
}
