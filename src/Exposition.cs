/*
 * Holds one piece of exposition content, a text, video, image or sound plus caption, selected by
 * typeOfInfo, and draws a matching gizmo icon in the editor.
 */
using UnityEngine;

public class Exposition : MonoBehaviour
{

	public enum InfoTypes { text, video, image, sound }
	public AudioClip sound;
	public MovieTexture video;
	public Texture image;
	public InfoTypes typeOfInfo;
	public string text = string.Empty;
	public string caption = string.Empty;

	void OnDrawGizmos()
	{
		switch (typeOfInfo)
		{
			case InfoTypes.text: Gizmos.DrawIcon(transform.position, "expotext");
			break;
			case InfoTypes.video: Gizmos.DrawIcon(transform.position, "expovideo");
			break;
			case InfoTypes.image: Gizmos.DrawIcon(transform.position, "expoimage");
			break;
			case InfoTypes.sound: Gizmos.DrawIcon(transform.position, "exposound");
			break;
		}
	}

}
