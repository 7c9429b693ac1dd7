/*
 * Shared sprites, colours and the captain name format string that GameOverGUIManager reads to
 * style the game-over buttons and name line.
 */
using UnityEngine;
public class GameOverGUISingleton : Singleton<GameOverGUISingleton>
{
    public Sprite ButtonHighlight;
    public Color ActiveButtonTextColor;
    public Color InactiveButtonTextColor;
    public Color DisabledButtonTextColor;
    public Sprite ActiveButtonSprite;
    public Sprite InactiveButtonSprite;
    public Sprite DisabledButtonSprite;

    public string CaptainNamePattern;

    protected GameOverGUISingleton()
    {
    }
}
