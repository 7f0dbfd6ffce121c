using UnityEngine;

// Plays the game's music tracks on the AudioSource beside it.
public class LevelMusicManager : MonoBehaviour {
	public AudioClip[] tracks;
	private float vol = 1.0f;

	// A change reaches the playing source at once.
	public float volume {
		get { return vol; }
		set {
			vol = value;
			GetComponent<AudioSource>().volume = vol;
		}
	}

	// Starts that track and returns its source, or null when there is no such track.
	public AudioSource PlayAmbientSound(int track) {
		if (track < 0 || track >= tracks.Length || tracks[track] == null)
			return null;
		AudioSource source = GetComponent<AudioSource>();
		source.clip = tracks[track];
		source.volume = vol;
		source.Play();
		return source;
	}

	public void Stop() {
		GetComponent<AudioSource>().Stop();
	}
}
