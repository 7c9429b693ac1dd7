/*
 * Once the simulated date reaches day 1, it rolls at most one capture among active non-special
 * pirates and then a chance that a new pirate appears. Both changes go through PiratesManager.
 * gameDB and gameStaticDB come from OnLevelLoaded and must be set before the first date change.
 */
using UnityEngine;
using System.Linq;
using System;

public class NewspaperNavigationManager : MonoBehaviour
{
    public NavigationModifiersManager ModifierManager;
    public PiratesManager PiratesManager;

    // ------------------------------------------ //
    // ---------------- Private ----------------- //
    private SimulationEventManager simEventManager;
    private GameDB gameDB;
    private GameStaticDB gameStaticDB;

    // ------------------------------------------ //
    // ---------------- Public ------------------ //
    private void OnEnable()
    {
        simEventManager = FindObjectOfType<SimulationEventManager>();
        simEventManager.RegisterTo(OnDateChanged, SimulationEventManager.NavigationSimEvents.DATE_CHANGED);
    }
    
    private void OnDisable()
    {
        simEventManager.UnregisterTo(OnDateChanged, SimulationEventManager.NavigationSimEvents.DATE_CHANGED);
    }

    private void OnLevelLoaded()
    {
        gameDB = LevelManager.Instance.gameDB;
        gameStaticDB = LevelManager.Instance.gameStaticDB;
    }

    // ------------------------------------------ //
    // -------------- Sim callbacks -------------- //

    private void CheckForNewPirates()
    {        
        int pirateCount = gameDB.Pirates.Pirates.Where(p => p.Status == PiratesDB.PirateStatus.Active && p.Special == false).Count();
        // The chance grows with the active count. For example, base 10 and bonus 5 with 2 active
        // pirates gives 20.
        int monthlyProbabilityPercentage = gameStaticDB.PirateSpecs.BaseMonthlyApperanceChance + gameStaticDB.PirateSpecs.BonusOtherPiratesMonthlyAppearanceChance * pirateCount;

        // The int Range excludes 100, so rolls are 0..99. A chance of 20 passes on rolls 0..19, a
        // chance of 100 or more always passes, and 0 never does.
        int randomRoll = UnityEngine.Random.Range(0, 100);
        if (randomRoll < monthlyProbabilityPercentage)
        {
            PiratesManager.AddPirate();
        }
    }

    private void CheckForCapturedPirates()
    {
        var pirates = gameDB.Pirates.Pirates.Where(p => p.Status == PiratesDB.PirateStatus.Active && p.Special == false).ToList();
        if (pirates.Count > 0)
        {
            // A single roll per call, so at most one pirate is captured.
            int randomRoll = UnityEngine.Random.Range(0, 100);
            if (randomRoll < gameStaticDB.PirateSpecs.MonthlyCaptureChance)
            {
                ActivePirate capturedPirate = Utils.GetRandomListElement(pirates);
                PiratesManager.CapturePirate(capturedPirate);
                Debug.Log("Pirate " + capturedPirate.Name + " captured");
            }
        }
    }

    private void OnDateChanged()
    {
        // At the end of every month...
        if (gameDB.CurrentTime.Day == 1)
        {
            // Capture runs before the new-pirate roll, so a pirate added in this call cannot also
            // be captured in it.
            CheckForCapturedPirates();
            CheckForNewPirates();
        }
    }
}
