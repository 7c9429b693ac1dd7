/*
 * Debug toggle for a test combat. When ShowHideKey is pressed and no KeyboardInputManager reports
 * typing, it hides the Combat2GUIManager GUI if that GUI is shown. Otherwise it starts a test
 * combat from the debug settings of the level's static DB and resolves its first effects.
 */
using UnityEngine;

using System.Linq;

public class CombatGUITest : MonoBehaviour {
	
	public KeyCode ShowHideKey;
	private Combat2GUIManager GuiManager;
	public NavigationCombatManager NavCombatManager;
	public NavigationMusicManager MusicManager;
	private GameStaticDB gameStaticDB;

	void Awake() {
		// The Combat2GUIManager has to be on the same GameObject as this component.
		GuiManager = GetComponent< Combat2GUIManager >();
	}
	
	public bool NewCombat;

	public NewCombatSpecs CombatSpecs2;
	public NewCombatUtils CombatUtils;
	
	// Update is called once per frame
	void Update () {
		if( Input.GetKeyDown( ShowHideKey ) ) {
			var keyboardInputManagers = FindObjectsOfType< KeyboardInputManager >();
			// The key is ignored while any KeyboardInputManager reports that the user is typing.
			if ( keyboardInputManagers.FirstOrDefault( k => k.IsUserTyping() ) != null ) {
				return;
			}

			if ( gameStaticDB == null ) {
				// Fetched on the first key press and cached after that.
				gameStaticDB = Singleton< LevelManager >.Instance. gameStaticDB;
			}

			if ( GuiManager.IsShown() ) {
				MusicManager.OnPostCombatStart();
				GuiManager.HideGUI();
			} else {
                Singleton< DBUtils >.Instance.UpdateCaptainCombatDices();
                if ( gameStaticDB.Debug.CustomCombatSingleEnemy ) {
                    // First throws if no actor spec matches the configured enemy type. Sea
                    // creatures are started with an age and all other actors with a level.
                    NewCombatActorSpec spec = CombatSpecs2.ActorSpecs.First( s => s.Actor == gameStaticDB.Debug.CustomCombatEnemyType2 );
                    if ( spec.Categories.Contains( NewCombatActorSpec.ActorCategory.SeaCreature ) ) {
                        NavCombatManager.StartTestCombat( gameStaticDB.Debug.CustomCombatEnemyType2, gameStaticDB.Debug.CustomCombatEnemyAge );
                    }
                    else {
                        NavCombatManager.StartTestCombat( gameStaticDB.Debug.CustomCombatEnemyType2, gameStaticDB.Debug.CustomCombatEnemyLevel );
                    }
                }
                else {
                    // Without the single-enemy flag, only the enemy type is passed.
                    NavCombatManager.StartTestCombat( gameStaticDB.Debug.CustomCombatEnemyType2 );
                }

                GuiManager.ResolveNextEffectsAndUpdateGUI();
            }
		}
	}
}
