/*
 * Lets other code set the wind on the cloth found among this object's children.
 */
using UnityEngine;

public class Flag : MonoBehaviour
{
	private InteractiveCloth cloth;

	void Start ()
	{
		cloth = GetComponentInChildren <InteractiveCloth>();
	}
	
	
	public void SetWind (Vector3 wind)
	{
		cloth.externalAcceleration = wind;
	}
}
