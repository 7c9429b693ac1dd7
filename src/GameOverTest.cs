/*
 * Adds an inspector context-menu command that opens the game-over screen for the selected
 * condition with parameter 0.
 */
using UnityEngine;
public class GameOverTest : MonoBehaviour
{
    public GameOverGUIManager   GameOverGUI;
    public GameOverSpecsDB.GameOverCondition     GameOverType;


    [ContextMenu("Fire Game Over")]
    private void FireGameOver()
    {
        this.GameOverGUI.ShowGameOver(this.GameOverType, 0);
    }

}
