/*
 * Resolves a combat without player input from a single random roll. DoAutoCombat auto-deploys the
 * player's actors and turns crew levels and harpoon upgrades into a hunting value. It scales that
 * value by the manager's CCR to pick a risk dice and draws one roll from it. It then steps the
 * combat manager's phases up to the player turn to kill enemy actors, then on to the enemy turn to
 * injure and kill player crew. Finally it stores the roll's result on the manager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class AutoCombatRoll
{
  public NewCombatManager.CombatResult Result;
  public int CrewInjuredPerc;
  public int CrewDeadPerc;
}

[System.Serializable]
public class AutoCombatDice
{
  public AutoCombatManager.RiskType Risk;
  public AutoCombatRoll[] Dice;
  public float MinChallengeRisk;
  public float MaxChallengeRisk;
}

public class AutoCombatManager : MonoBehaviour {

  public enum RiskType {
    Low = 0,
    Medium = 1,
    High = 2
  }

  public AutoCombatDice[] Dices;

  public NewCombatManager Manager;
  public NewCombatSpecs Specs;
  public NewCombatUtils CombatUtils;
  public Combat2GUIManager GuiManager;

  float GetHuntingValue()
  {
    var AverageShipLevel = Singleton<DBUtils>.Instance.GetMembersAverageLevel(Singleton<LevelManager>.Instance.gameDB.HiredCrew);

    var HarpointerClassSlots = Singleton<LevelManager>.Instance.gameDB.HiredCrew.Where(h => Singleton<DBUtils>.Instance.IsMemberOfClass(h, CrewClassDB.ClassType.Harpooner)).ToList();
    var HarpointerClassAverageLevel = Singleton<DBUtils>.Instance.GetMembersAverageLevel(HarpointerClassSlots);

    var WeaponUpgradeLevel = Singleton<DBUtils>.Instance.GetUpgradeLevel(ShipsDB.ShipUpgradeType.Harpoons);

    // Average level of all hired crew divided by the harpooner average plus the harpoon upgrade
    // level: averages of 6 and 2 with upgrade level 1 give 6 / 3 = 2.
    return ( AverageShipLevel / (HarpointerClassAverageLevel + WeaponUpgradeLevel) );
  }

  AutoCombatDice GetRiskDice(float huntingValue)
  {
    foreach( var dice in Dices )
    {
      // Ranges are open below and closed above, so a value of 2 matches a dice spanning 1 to 2 but
      // not one spanning 2 to 3; with no match the method returns null.
      if( huntingValue > dice.MinChallengeRisk &&  huntingValue <= dice.MaxChallengeRisk)
        return dice;
    }

    return null;
  }

  void DoPlayerCombatDamage(AutoCombatRoll roll)
  {
    var crewToSink = Manager.Actors.Where( a => a.Side == NewCombatManager.CombatSide.Enemy ).ToList();
    var whaleBoat  = Manager.Actors.Where( a => a.Side == NewCombatManager.CombatSide.Player && a.Actor != NewCombatActorSpec.ActorType.Whaleboat ).ToList();

    List<NewCombatActor> crewStillStanding;
    if( roll.Result == NewCombatManager.CombatResult.Win )
    {
      crewStillStanding = new List<NewCombatActor>( crewToSink );
    }
    else
    {
      // Integer Random.Range excludes its maximum, so on a non-win between zero and Count-2
      // enemies, taken from the front of the list, are killed: five enemies give zero to three
      // kills.
      crewStillStanding = crewToSink.GetRange(0,Random.Range(0,crewToSink.Count-1));
    }

    foreach( var member in crewStillStanding  )
    {
      member.HP = 0;

      // instigated by a crew, or by no one?
      if( whaleBoat.Count > 0 )
      {
        // Each kill is credited to a random player actor; with none available, the killer ID is
        // -1.
        var randomCrewMember = whaleBoat.GetRandomListElement();
        Manager.AddStatusNoCheck(NewCombatStatusSpec.StatusType.Dead,randomCrewMember.ID,member.ID,new List<int>(),-1);
      }
      else
      {
        Manager.AddStatusNoCheck(NewCombatStatusSpec.StatusType.Dead,-1,member.ID,new List<int>(),-1);
      }
    }
  }

  void DoEnemyCombatDamage(AutoCombatRoll roll)
  {
    var whaleBoat = Manager.Actors.Where( a => a.Side == NewCombatManager.CombatSide.Enemy ).ToList();
    var crew      = Manager.Actors.Where( a => a.Side == NewCombatManager.CombatSide.Player && a.Actor != NewCombatActorSpec.ActorType.Whaleboat).ToList();

    var minInjured      = roll.CrewInjuredPerc == 0 ? 0 : 1;
    // At least one crew member is injured whenever the percentage is non-zero: 10% of five crew
    // floors to 0 and is raised to 1, while 30% gives floor(1.5) = 1.
    var numCrewToInjure = Mathf.Max(minInjured, Mathf.FloorToInt((roll.CrewInjuredPerc * 0.01f) * crew.Count));

    var crewToInjure = crew.GetRandomRangeInList( numCrewToInjure );
    // Injured members keep between 1 and HP-2 hit points, since the integer range excludes its
    // upper bound.
    foreach( var member in crewToInjure )
      member.HP = Random.Range(1,member.HP-1);


    // Deaths are drawn only from crew who were not injured, with the same at-least-one rule
    // applied to CrewDeadPerc.
    var crewStillStanding = crew.Where(m => !crewToInjure.Contains(m)).ToList();

    var minDead     = roll.CrewDeadPerc == 0 ? 0 : 1;
    var numCrewDead = Mathf.Max(minDead,Mathf.FloorToInt( (roll.CrewDeadPerc*0.01f)* crewStillStanding.Count));
    var crewDead    = crewStillStanding.GetRandomRangeInList( numCrewDead );

    foreach( var member in crewDead )
    {
      var randomWhaleBoat = whaleBoat.GetRandomListElement();
      member.HP = 0;
      Manager.AddStatusNoCheck(NewCombatStatusSpec.StatusType.Dead,randomWhaleBoat.ID,member.ID,new List<int>(),-1);
    }
  }

  public void DoAutoCombat()
  {
    GuiManager.InitDeployingActors();
    GuiManager.AutoAssign(false);

    float huntingValue = GetHuntingValue();
    var dice = GetRiskDice(Manager.CCR * huntingValue);
    var roll = Utils.GetRandomArrayElement(dice.Dice);

    Debug.Log( "[AUTOCOMBAT] huntingValue: " + huntingValue + " / result: " + roll.Result + " / dead: " + roll.CrewDeadPerc + "% / injured: " + roll.CrewInjuredPerc + "%" );

    GuiManager.ContinueNoGUI();

    // raise combat and do the player damage
    while( Manager.Round != NewCombatManager.CombatRound.PlayerTurn)
    {
      Manager.AdvanceCombatPhase();
      GuiManager.ResolveNextEffects(false);
    }

    // do player damage
    DoPlayerCombatDamage(roll);

    // advance to enemy phase and apply enemy damage
    while( Manager.Round != NewCombatManager.CombatRound.EnemyTurn)
    {
      Manager.AdvanceCombatPhase();
      GuiManager.ResolveNextEffects(false);
    }

    // do enemy damage
    DoEnemyCombatDamage(roll);

    Manager.Result = roll.Result;
  }
}
