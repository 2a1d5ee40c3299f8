using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Counts signals from the objects in four lists and calls Finished once every rule is met: each
/// object in allAlways and allOnce counted, and at least someAlwaysAmount and someOnceAmount of the
/// other two.
/// </summary>
public abstract class EventCounterListener : MonoBehaviour {
    public List<GameObject> allAlways;
    public List<GameObject> allOnce;
    public List<GameObject> someAlways;
    public List<GameObject> someOnce;

    private int allAlwaysCompleted;
    private int allOnceCompleted;
    private int someAlwaysCompleted;
    private int someOnceCompleted;

    public int someAlwaysAmount;
    public int someOnceAmount;

    private bool finished = false;

    protected abstract void Finished();
	
	void Awake () {
		
		// Adds an EventCounter to every listed object, so a GameObject placed in two lists gets
		// two counters.
		foreach(GameObject go in allOnce) {
			AttachEventCounter(go);
		}
		foreach(GameObject go in allAlways) {
			AttachEventCounter(go);
		}
		foreach(GameObject go in someOnce) {
			AttachEventCounter(go);
		}
		foreach(GameObject go in someAlways) {
			AttachEventCounter(go);
		}
	}
	
	void AttachEventCounter (GameObject go) {
		EventCounter c = go.AddComponent(typeof(EventCounter)) as EventCounter;
		c.listeningObject = this;
	}
	
	public void EventUncounter (GameObject caller) {
		
		if (finished)
			return;
		
		// Checks go in list order, so an object in more than one list only ever moves the first
		// list's count.
		if (allAlways.Contains(caller)) {
			allAlwaysCompleted --;
		} else if (allOnce.Contains(caller)) {
			allOnceCompleted --;
		} else if (someAlways.Contains(caller)) {
			someAlwaysCompleted --;
		} else if (someOnce.Contains(caller)) {
			someOnceCompleted --;
		}
	}
	
	public void EventCounter (GameObject caller) {
		
		if (finished)
			return;
		
		if (allAlways.Contains(caller)) {
			allAlwaysCompleted ++;
		} else if (allOnce.Contains(caller)) {
			allOnceCompleted ++;
		} else if (someAlways.Contains(caller)) {
			someAlwaysCompleted ++;
		} else if (someOnce.Contains(caller)) {
			someOnceCompleted ++;
		}
		
		// Uses == for the "all" lists, so a repeated signal from one object can push a count past
		// Count and stop it matching until it is uncounted.
		if (allAlwaysCompleted == allAlways.Count
			&& allOnceCompleted == allOnce.Count
			&& someAlwaysCompleted >= someAlwaysAmount
			&& someOnceCompleted >= someOnceAmount) {
			
			// Once this is set, later counts and uncounts are ignored and Finished never runs
			// again.
			finished = true;
			Finished();
		}
	}
}
