using UnityEngine;

/// <summary>
/// Plays one full-screen movie for whoever asks (the intro after character creation, the end of
/// the tutorial) and sends that caller OnCutsceneFinished once the movie has ended.
/// </summary>
public class SimpleVideoPlayer : MonoBehaviour {

	public MovieTexture Movie;
	public GameObject MovieObject;
	public AudioSource MovieAudioSource;

	MonoBehaviour caller;
	bool started;

	public void StartVideo(MonoBehaviour caller) {
		this.caller = caller;
		if(MovieObject != null) {
			MovieObject.SetActive(true);
		}
		// Stop before Play restarts the movie from the beginning if it ran before.
		Movie.Stop();
		Movie.Play();
		if(MovieAudioSource != null) {
			MovieAudioSource.clip = Movie.audioClip;
			MovieAudioSource.Stop();
			MovieAudioSource.Play();
		}
		started = true;
	}

	public bool IsVideoPlaying() {
		return started && Movie.isPlaying;
	}

	void Update() {
		if(started && !Movie.isPlaying) {
			started = false;
			if(MovieAudioSource != null) {
				MovieAudioSource.Stop();
			}
			if(MovieObject != null) {
				MovieObject.SetActive(false);
			}
			MonoBehaviour finishedCaller = caller;
			caller = null;
			if(finishedCaller != null) {
				finishedCaller.SendMessage("OnCutsceneFinished");
			}
		}
	}
}
