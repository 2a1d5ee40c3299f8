/*
 * Each frame, places this object at the player's head plus an offset that turns with the head,
 * optionally pinned to a fixed world height.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour 
{
	private Transform player;
	public Vector3 localOffset;
	public bool staticHeight;
	public float height;

	void Start () 
	{
		player = Helper.OBJECTS_PlayerHead.transform;
	}

	void Update () 
	{
		var t = player.transform.position + player.transform.TransformDirection (localOffset);
		if (staticHeight) {
			t.y = height;
		}
		transform.position = t;
	}
}
