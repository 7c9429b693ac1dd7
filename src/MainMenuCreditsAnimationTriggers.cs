/*
 * Animation event receiver that hides the main menu credits through CreditsManager when they
 * finish.
 */
using UnityEngine;

public class MainMenuCreditsAnimationTriggers : MonoBehaviour
{
	public CreditsManager CreditsMan;

	public void OnCreditsFinished()
	{
		CreditsMan.Hide();
	}
}
