/*
 * Hides ThisPanel and shows OtherPanel when this object's collider is clicked with the Action
 * hotkey.
 */
using UnityEngine;

public class SwitchCaptainCrewUITest : MonoBehaviour
{
	public GameObject ThisPanel;
	public GameObject OtherPanel;

	void OnClick()
	{
		ThisPanel.SetActive(false);
		OtherPanel.SetActive(true);
	}

	void Update()
	{
		if (gameObject.GetClickOnCollider(OptionsDB.HotkeyEvent.Action))
		{
			OnClick();
		}
	}

}
