using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 
/// Not really connected to a main menu, controls music for all relevant parts of game.
/// Change volume wherever you want.
/// 
/// </summary>
public class MainMenuMusicController : MonoBehaviour
{
    /// <summary>
    /// Every source is started and stopped together.
    /// </summary>
    public List<AudioSource> AudioSources;

    private void Start()
    {
        SplashScreenManager splashScreenManager = FindObjectOfType<SplashScreenManager>();
        // The splash already ran, so nothing will call OnSplashScreenEnd; start the music here.
        if(splashScreenManager != null && splashScreenManager.IsPlayed)
        {
            AudioSources.ForEach(a => a.Play());
        }
    }

    public void OnSplashScreenEnd()
    {
        AudioSources.ForEach(a => a.Play());
    }

    public void OnIntroVideoStart()
    {
        AudioSources.ForEach(a => a.Stop());
    }
}
