/*
 * Creates player-built safe docks as both stored harbor records and scene objects. Start rebuilds
 * an object for every stored harbor marked as a custom safe dock, so gameDB must already be set by
 * OnLevelLoaded. CreateSafeDock stores the record, spawns its object, deducts the wood cost, fires
 * SafeDockCreated and records a harbor stat. Each object's position comes from the static slot
 * whose ID matches the dock's slot ID.
 */
using System.Linq;
using UnityEngine;

public class SafeDockFactory : MonoBehaviour
{
    public GameObjectFactory Factory;
    public SimulationEventManager SimEventManager;

    GameDB gameDB;
    GameStaticDB gameStaticDB;

    private void OnLevelLoaded() {
        gameDB = LevelManager.Instance.gameDB;
        gameStaticDB = LevelManager.Instance.gameStaticDB;
    }

    void Start()
    {
        CreateAllSafeDockObjects();
    }

    void CreateAllSafeDockObjects() {
        // Harbors with any other City value are ignored here.
        for (int i = 0; i < gameDB.NonCityHarbors.Harbors.Count; i++) {
            NonCityHarbor safeDock = gameDB.NonCityHarbors.Harbors[i];
            if (safeDock.City == CityDB.CityID.CustomSafeDock) {
                CreateSafeDockGameObject(safeDock);
            }
        }
    }

    public void CreateSafeDock(int ID, string Name) {
        NonCityHarbor table = AddSafeDockToDB(ID, Name);
        CreateSafeDockGameObject(table);
        PayForSafeDock();
        SimEventManager.Fire(SimulationEvent.SafeDockCreated);
        Singleton<DBUtils>.Instance.Stats.AddHarborStat(HarborEventStat.HarborEventType.Created, CityDB.CityID.CustomSafeDock, ID);
    }

    CityComponent CreateSafeDockGameObject(NonCityHarbor safeDock) {
        GameObject obj = Factory.CreateObject();
        // First throws if no static slot has this ID.
        Vector3 loadedPosition = gameStaticDB.SafeDocks.Slots.First(s => s.ID == safeDock.IDSafeDock).Position;
        obj.transform.localPosition = loadedPosition;
        CityComponent city = obj.GetComponent<CityComponent>();
        city.City = CityDB.CityID.CustomSafeDock;
        city.IDSafeDock = safeDock.IDSafeDock;
        // Takes the first TextMesh found under the object; First throws if there is none.
        TextMesh text = city.gameObject.GetAllComponentsInChildren<TextMesh>().First();
        text.text = safeDock.Name;
        // Init runs only after City, IDSafeDock and the label are set.
        city.Init();
        return city;
    }

    NonCityHarbor AddSafeDockToDB(int ID, string Name) {
        NonCityHarbor table = new NonCityHarbor();
        table.City = CityDB.CityID.CustomSafeDock;
        table.IDSafeDock = ID;
        table.Name = Name;
        gameDB.NonCityHarbors.Harbors.Add(table);
        return table;
    }

    void PayForSafeDock() {
        // The cost is negated so AddResource subtracts it; Wood_Prerequisite is where the shown
        // code compares ship wood against this cost.
        Singleton<DBUtils>.Instance.AddResource(ShipDB.ResourceType.Wood, -gameStaticDB.SafeDocks.SafeDockWoodCost);
    }

    [ContextMenu("Test Safe Dock")]
    private void Test() {
        // Runs the full creation path for slot 0, including the wood payment and the event.
        CreateSafeDock(0, "Test");
    }
}
