/*
 * Holds state names with minimum and maximum lists matched by index, so subclasses can check
 * whether every named state is within its inclusive range.
 */
using UnityEngine;
using System.Collections.Generic;


public class StateChecker : MonoBehaviour {

    [HideInInspector]
    public List<string> requiredStates;
    [HideInInspector]
    public List<int> requiredStateValuesMin;
	[HideInInspector]
    public List<int> requiredStateValuesMax;

    void Start() {
        // Missing bounds are filled with 1, so a state with no configured bounds must equal
        // exactly 1.
        while (requiredStateValuesMin.Count < requiredStates.Count) { // add stateValue for each required state
            requiredStateValuesMin.Add(1);
        }
		while (requiredStateValuesMax.Count < requiredStates.Count) { // add stateValue for each required state
            requiredStateValuesMax.Add(1);
        }
    }


    /// <summary>
    /// Returns false at the first state outside its range. With no required states it returns true.
    /// </summary>
    protected bool CheckStateValues() {
        for (int i = 0; i < requiredStates.Count; i++) {
            if (Helper.COMPONENTS_StateHolder.GetValue(requiredStates[i]) < requiredStateValuesMin[i]
				|| Helper.COMPONENTS_StateHolder.GetValue(requiredStates[i]) > requiredStateValuesMax[i]) { // if user is in wrong condition
                return false;
            }
        }
        return true;
    }


}
