using UnityEngine;

/// <summary>
/// Data for one plain map modifier that GameDBTestFiller turns into a Modifier of the test game.
/// </summary>
[System.Serializable]
public class ModifierEntry
{
    public ModifierInfo.ModifierType Type;
    public Vector2 Position;
}
