/*
 * On level load, writes the member abilities with dice sides into the captain info as an array.
 */
using UnityEngine;

public class CombatDBInit : MonoBehaviour
{
	private void OnLevelLoaded()
	{
		Singleton<LevelManager>.Instance.gameStaticDB.CaptainInfo.DiceSideAbilities = Singleton<DBUtils>.Instance.GetMemberAbilitiesWithDiceSides().ToArray();
	}
}
