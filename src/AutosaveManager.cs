/*
 * Saves the game when the simulation date passes. Ironman games save on day 1 of months 3, 6, 9
 * and 12 regardless of autosave options. Otherwise a None setting skips saving, Yearly saves only
 * on January 1, and any other setting saves on day 1 of each month. OnLevelLoaded must fill the
 * database and save references before the first DatePassed event.
 */
using UnityEngine;

public class AutosaveManager : MonoBehaviour {

  public SimulationEventManager SimEventManager;

  GameDB gameDB;
  OptionsDB optionsDB;
  SwitchPhaseManager SaveManager;
  void OnLevelLoaded()
  {
    gameDB = FindObjectOfType<GameDB>();
    optionsDB = FindObjectOfType<OptionsDB>();
    SaveManager = FindObjectOfType<SwitchPhaseManager>();
  }

  void OnEnable()
  {
    SimEventManager.RegisterTo(OnDateChanged, SimulationEvent.DatePassed);
  }

  void OnDisable()
  {
    SimEventManager.UnregisterTo(OnDateChanged, SimulationEvent.DatePassed);
  }



  void OnDateChanged()
  {

    if( gameDB.Ironman ) // save for ironman mode, also overrides autosave preferences
    {
      if( gameDB.CurrentTime.Day == 1 && gameDB.CurrentTime.Month%3 == 0  )
      {
        SaveManager.SaveIronman();
      }
    }
    else if(optionsDB.Options.Autosave == OptionsDB.AutosaveType.None)
    {
      return;
    }
    else if( gameDB.CurrentTime.Day == 1 && ( optionsDB.Options.Autosave == OptionsDB.AutosaveType.Yearly && gameDB.CurrentTime.Month != 1) == false)
    {
      SaveManager.AutosaveGame();
    }
  }
}
