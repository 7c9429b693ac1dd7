/*
 * Caches indices into the game static DB's tooltip array so tooltips can be looked up quickly by
 * ID. On level load, or lazily on the first GetTooltip call, it hashes each preload ID string with
 * GetHashCode and records the index of the first tooltip whose ID matches. GetTooltip scans the
 * cached indices first, then falls back to a full scan and appends any index it finds to the
 * cache. An unknown ID yields an empty string. Fill is an inspector context-menu command that sets
 * the preload list from a fixed set of keys.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Linq;

public class TooltipCache : MonoBehaviour {

	public List<string> PreloadTooltipsID;
	private List<int> cache;

	private GameStaticDB gameStaticDB;

	void OnLevelLoaded() {
		gameStaticDB = Singleton<LevelManager>.Instance.gameStaticDB;
		PreloadTooltips(PreloadTooltipsID);
	}

	private void PreloadTooltips(List<string> tooltipIDs) {
		cache = new List<int>();
		List<int> PreloadHashes = new List<int>();

		// Tooltip IDs in the DB are compared against string.GetHashCode of these keys, so the
		// stored IDs must use the same hashing.
		PreloadTooltipsID.ForEach(t => { PreloadHashes.Add(t.GetHashCode()); });

		for(int i = 0; i < PreloadHashes.Count; i++) {
			for(int j = 0; j < gameStaticDB.Tooltips.Strings.Length; j++) {
				TooltipString ts = gameStaticDB.Tooltips.Strings[j];
				if(PreloadHashes[i] == ts.ID) {
					cache.Add(j);
					// Only the first matching entry for each hash is cached; a key with no match
					// adds nothing.
					break;
				}
			}
		}
	}

	[ContextMenu("Fill strings from code")]
	private void Fill() {
		string[] strs = {
							"UPGRADE_00",
							"UPGRADE_01",
							"UPGRADE_02",
							"UPGRADE_03",
							"UPGRADE_04",
							"UPGRADE_05",
							"UPGRADE_06",
							"CURRENTUPGRADE_00",
							"NEXTUPGRADE_00",
							"RESEARCHBUTTON_00",
							"RESEARCHBUTTON_01",
							"RESEARCHBUTTON_02",
							"REQUIREMENTSKILL_00",
							"REQUIREMENTCASH_00",
							"REQUIREMENTSHIP_00",
							"REQUIREMENTCITY_00",
							"REQUIREMENTOTHERCITY_00",
							"CLOSEUPGRADES_00",
							"SHIPWRIGHTTAB_00"
						};
		PreloadTooltipsID = strs.ToList();
	}

	public string GetTooltip(int ID) {
		TooltipString file = null;

		if(cache == null) {
			// Setting up lazily lets GetTooltip work before OnLevelLoaded has run.
			OnLevelLoaded();
		}

		foreach(int index in cache) {
			TooltipString tooltip = gameStaticDB.Tooltips.Strings[index];
			if(tooltip.ID == ID) {
				file = tooltip;
				break;
			}
		}

		if(file == null) {
			for(int i = 0; i < gameStaticDB.Tooltips.Strings.Length; i++) {
				TooltipString tooltip = gameStaticDB.Tooltips.Strings[i];
				if (tooltip.ID == ID) {
					file = tooltip;
					// Appending the index means a later request for the same ID is found in the
					// cache loop without another full scan.
					cache.Add(i);
					break;
				}
			}
		}

		if(file != null) {
			return file.Text;
		}
		return string.Empty;
	}
}
