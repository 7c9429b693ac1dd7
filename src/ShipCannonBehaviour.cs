/*
 * Fires the player's cannon at most once per game date at a random tracked pirate in range.
 * Pirates join and leave the list through OnPirateCreated and OnPirateDestroyed. A hit increments
 * the pirate's HitsTaken and plays the hit sound; a miss plays the miss sound. If no pirate is in
 * range, LastShot is not updated, so the check repeats on the next frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShipCannonBehaviour : MonoBehaviour
{
    public TimeStamp LastShot;
    public NavigationSoundController Sound;

    List<PirateBehaviour> pirates;

    GameDB gameDB;

    private void Awake() {
        pirates = new List<PirateBehaviour>();
    }

    private void OnLevelLoaded() {
        gameDB = LevelManager.Instance.gameDB;
    }

    public void OnPirateCreated(PirateBehaviour pirate) {
        pirates.Add(pirate);
    }

    public void OnPirateDestroyed(PirateBehaviour pirate) {
        pirates.Remove(pirate);
    }

    List<PirateBehaviour> GetPiratesInCannonRange() {
        float cannonRange = Singleton<DBUtils>.Instance.GetCannonRange();
        // The range test is strict, and positions are converted to Vector2, which drops z.
        return pirates.Where(p => Vector2.Distance(transform.position, p.transform.position) < cannonRange).ToList();
    }
    
    private void Update() {
        if (!LastShot.IsSameDate(gameDB.CurrentTime)) {
            var piratesInRange = GetPiratesInCannonRange();
            if (piratesInRange.Count == 0) {
                return;
            }
            var randomPirate = Utils.GetRandomListElement(piratesInRange);
            // Random.Range with integers returns 0 to 99, so a hit chance of 30 hits on 0 to 29,
            // which is 30 percent.
            if (Random.Range(0, 100) < Singleton<DBUtils>.Instance.GetCannonHitChance()) {
                var pirate = randomPirate.Pirate;
                pirate.HitsTaken++;
                Debug.Log("User cannon hits the pirate");
                Sound.PlayCannonHit();
            }
            else {
                Sound.PlayCannonMiss();
            }

            LastShot = new TimeStamp(gameDB.CurrentTime);
        }
    }
}
