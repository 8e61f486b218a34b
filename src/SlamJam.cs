using UnityEngine;

/// <summary>
/// The car's stereo: plays a song loaded from Resources by name on this object's AudioSource.
/// </summary>
public class SlamJam : MonoBehaviour {

	public void PlaySong (string songname) {
		audio.clip = (AudioClip)Resources.Load (songname, typeof (AudioClip));
		audio.Play ();
	}

	public void StopSong () {
		audio.Stop ();
	}
}
