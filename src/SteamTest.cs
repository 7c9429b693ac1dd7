/*
 * Logs the Steam persona name at start when SteamManager reports initialized.
 */
using UnityEngine;

using Steamworks;

public class SteamTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
				
		if(SteamManager.Initialized) {
			string name = SteamFriends.GetPersonaName();
			Debug.Log(name);
		}
	}



}
