/*
 * Serializable record pairing a quest with a step number.
 */
using System;

[Serializable]
public class QuestStepChange
{
    public Quest Quest;
    public int Step;
}
