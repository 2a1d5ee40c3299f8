/*
 * When the event counter finishes, sends "Event" to this object's own components.
 */
using UnityEngine;

public class LivingRoomTV : EventCounterListener
{
	protected override void Finished()
	{
        print("tv");
		SendMessage("Event", true);
	}
}
