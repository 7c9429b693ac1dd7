/*
 * Moves each harbor city's oil price day by day. On level load, prices are seeded at random if the
 * first city's price is still 0. On each DateChanged event the price steps by a fixed daily amount
 * in its trend direction, and on day 1 of a month the trends are redrawn first. The subscription
 * follows OnEnable and OnDisable.
 */
using UnityEngine;

public class OilPriceManager : MonoBehaviour
{
    #region Inspector_Parameters

    public SimulationEventManager eventManager;

    #endregion

    #region Private_Members

    private GameStaticDB gameStaticDB;
    private GameDB gameDB;

    #endregion

    #region Unity_Methods

    private void OnEnable()
    {
        eventManager.RegisterTo(OnDateChanged, BaseSimulationEventManager.Slot.DateChanged);
    }

    private void OnDisable()
    {
        eventManager.UnregisterTo(OnDateChanged, BaseSimulationEventManager.Slot.DateChanged);
    }

    private void OnLevelLoaded()
    {
        gameStaticDB = Singleton<LevelManager>.Instance.gameStaticDB;
        gameDB = Singleton<LevelManager>.Instance.gameDB;
        SetStartingPrice();
    }

    #endregion

    #region Private_Methods

    private void SetStartingPrice()
    {
        //On the first day only
        if (gameDB.CityHarbors.Cities[0].OilPrice == 0)
        {
            foreach (var cityHarbor in gameDB.CityHarbors.Cities)
            {
                // With integer bounds, Random.Range excludes the maximum, so the +1 lets
                // StartOilPriceMax itself be drawn.
                cityHarbor.OilPrice = Random.Range(gameStaticDB.Ships.StartOilPriceMin, gameStaticDB.Ships.StartOilPriceMax + 1);
            }
        }
    }

    private void ChangePriceTrends()
    {
        foreach (var cityHarbor in gameDB.CityHarbors.Cities)
        {
            // A price outside the OilPriceMin to OilPriceMax band is pushed back toward it, and a
            // price inside the band gets a random trend.
            if (cityHarbor.OilPrice < gameStaticDB.Ships.OilPriceMin)
            {
                cityHarbor.PricesTrend = CityHarbor.OilPriceTrend.Increasing;
                continue;
            }
            else if (cityHarbor.OilPrice > gameStaticDB.Ships.OilPriceMax)
            {
                cityHarbor.PricesTrend = CityHarbor.OilPriceTrend.Decreasing;
                continue;
            }
            cityHarbor.PricesTrend = Utils.GetRandomEnumElement<CityHarbor.OilPriceTrend>();
        }
    }

    private void ChangePrices()
    {
        foreach (var cityHarbor in gameDB.CityHarbors.Cities)
        {
            // Any trend other than Increasing or Decreasing leaves the price unchanged that day.
            if (cityHarbor.PricesTrend == CityHarbor.OilPriceTrend.Increasing)
            {
                cityHarbor.OilPrice += gameStaticDB.Ships.DailyOilPriceChangeIncreasing;
            }
            else if (cityHarbor.PricesTrend == CityHarbor.OilPriceTrend.Decreasing)
            {
                // The amount is added, so the price falls only if DailyOilPriceChangeDecreasing is
                // negative.
                cityHarbor.OilPrice += gameStaticDB.Ships.DailyOilPriceChangeDecreasing;
            }
        }
    }

    private void OnMonthChanged()
    {
        ChangePriceTrends();
    }

    private void OnDateChanged()
    {
        // The trend changes before the day's price step, so day 1 already moves in the new
        // direction.
        if (gameDB.CurrentTime.Day == 1)
            OnMonthChanged();
        ChangePrices();
    }
    #endregion
}
