/*
 * When the configured key is pressed, activates VideoObject and restarts both its movie texture
 * and its audio track, unless any KeyboardInputManager in the scene reports that the user is
 * typing.
 */
using UnityEngine;
using System.Linq;

public class TestVideo : MonoBehaviour {

	public KeyCode Key;
	public GameObject VideoObject;
	
	void Update () {
		if (Input.GetKeyDown(Key))
		{
			KeyboardInputManager[] managers = FindObjectsOfType<KeyboardInputManager>();
			if (managers.FirstOrDefault(k => k.IsUserTyping()) != null)
			{
				return;
			}

			VideoObject.SetActive(true);
			GUITexture gt = VideoObject.GetComponent<GUITexture>();
            MovieTexture movie = (MovieTexture)gt.texture;
            // Calling Stop before Play restarts the movie from the beginning, even if it is
            // already playing.
            movie.Stop();
            movie.Play();
			AudioSource ads = VideoObject.GetComponent<AudioSource>();
			// The audio source is given the movie's own audio track before it is restarted.
			ads.clip = movie.audioClip;
			ads.Stop();
			ads.Play();
		}
	}
}
