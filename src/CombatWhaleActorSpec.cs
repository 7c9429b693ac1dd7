/*
 * Serializable enemy spec that adds a whale age, meat and blubber amounts, and attack dice.
 */
using System;

[Serializable]
public class CombatWhaleActorSpec : CombatEnemyActorSpec
{
    public EnemiesDB.EnemyAge WhaleAge;
    public int Meat;
    public int Blubber;
    public CombatAttackDice AttackDice;
}
