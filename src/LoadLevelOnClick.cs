using UnityEngine;

public class LoadLevelOnClick : MonoBehaviour {

	public LevelManager.LevelType Level;

	private ColliderManager colliderManager;

	/// <summary>
	/// The collider manager is only found when the OnLevelLoaded message arrives.
	/// </summary>
	private void OnLevelLoaded() {
		colliderManager = FindObjectOfType<ColliderManager>();
	}

	void Update () {
		if(Input.GetMouseButtonDown(0)) {
			// Only acts when this object's collider is the topmost one under the click.
			if(colliderManager.GetTopCollider() == GetComponent<Collider2D>()) {			
				if(Level == LevelManager.LevelType.Harbor) {
					LevelManager.Instance.gameDB.CurrentCity = CityDB.CityID.Nantucket;
				}
				LevelManager.Instance.SwitchLevel(Level);
			}
		}
	}
}
