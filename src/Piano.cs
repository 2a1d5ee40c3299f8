/*
 * Gives each key a pitch ratio one semitone above the previous key, and plays the shared clip at
 * that pitch when a key reports a press.
 */
using UnityEngine;

public class Piano : MonoBehaviour {
	
	public PianoKey[] keys;
	
	public float noteInterval;
	public float lowestNote;
	
	/// <summary>
	/// Key index 21 gets ratio 1, the clip's own pitch; index 33 gets 2, an octave up; index 9 gets
	/// 0.5.
	/// </summary>
	private float twelfthRootOfTwo = Mathf.Pow (2, 1/12f);
	
	public AudioClip pianoSound;

	void Start () {
		for (int i = 0; i < keys.Length; i++) {
			keys[i].SetNote (Mathf.Pow (twelfthRootOfTwo, i - 21));
		}
	}
	
	public void PlayNote (float note)
	{
		SFXMaster.Create (pianoSound, transform.position, 1f, note);
	}
	
	public void StopNote (float note)
	{
	}
	
	void Update () {
	
	}
}
