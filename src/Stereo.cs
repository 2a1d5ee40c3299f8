/*
 * Plays one clip on two speaker sources at once; Interact toggles between stopping playback and
 * starting the first song.
 */
using UnityEngine;

public class Stereo : MonoBehaviour {

	public AudioSource leftSpeaker;
	public AudioSource rightSpeaker;
	public AudioClip[] songs;
	private bool isPlaying = false;

	public void StartSong(int song) {
		leftSpeaker.clip = songs[song];
		rightSpeaker.clip = songs[song];

		leftSpeaker.Play();
		rightSpeaker.Play();
		isPlaying = true;
	}

	public void StopSong() {
		leftSpeaker.Stop();
		rightSpeaker.Stop();
		isPlaying = false;
	}

	/// <summary>
	/// Receives the Interact message that DragRigidbody sends upward when the player grabs a
	/// collider on this object or one of its children.
	/// </summary>
	public void Interact() {
		if(isPlaying) {
			StopSong();
		} else {
			StartSong(0);
		}
	}

	public void OnDrawGizmosSelected() {
		Gizmos.DrawLine(transform.position, leftSpeaker.transform.position);
		Gizmos.DrawLine(transform.position, rightSpeaker.transform.position);
	}
}
