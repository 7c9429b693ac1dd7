/*
 * Adjusts one city's oil price when barrels are sold there. OnBarrelsSold reloads the DB
 * references from LevelManager on every call and sets the city's trend to Decreasing if anything
 * sold. It then adds a per-barrel change for oil and one for blubber, so with a change of -2 per
 * oil barrel, selling 3 oil lowers the price by 6.
 */
using System.Linq;
using UnityEngine;

public class OilPriceManagerHarbor : MonoBehaviour
{
    #region Private_Members

    private GameStaticDB gameStaticDB;
    private GameDB gameDB;

    #endregion

    #region Private_Methods

    private void ChangePriceTrendToDecreasing(CityDB.CityID city)
    {
        // First throws if no CityHarbor matches the city.
        CityHarbor cityHarbor = gameDB.CityHarbors.Cities.First(c => c.City == city);
        cityHarbor.PricesTrend = CityHarbor.OilPriceTrend.Decreasing;
    }

    private void ChangePriceOnOilBarrelsSold(int barrels, CityDB.CityID city)
    {
        CityHarbor cityHarbor = gameDB.CityHarbors.Cities.First(c => c.City == city);
        cityHarbor.OilPrice += gameStaticDB.Ships.OilValueChangePerOilSold * barrels;
    }

    private void ChangePriceOnBlubberBarrelsSold(int barrels, CityDB.CityID city)
    {
        CityHarbor cityHarbor = gameDB.CityHarbors.Cities.First(c => c.City == city);
        cityHarbor.OilPrice += gameStaticDB.Ships.OilValueChangePerBlubberSold * barrels;
    }

    #endregion

    #region Public_Methods

    public void OnBarrelsSold(int oil, int blubber, CityDB.CityID city)
    {
        gameDB = Singleton<LevelManager>.Instance.gameDB;
        gameStaticDB = Singleton<LevelManager>.Instance.gameStaticDB;

        if (oil > 0 || blubber > 0)
            ChangePriceTrendToDecreasing(city);
        // With zero barrels these additions are zero, so only the trend change depends on whether
        // anything sold.
        ChangePriceOnOilBarrelsSold(oil, city);
        ChangePriceOnBlubberBarrelsSold(blubber, city);
    }

    #endregion
}
