/*
 * Keeps the scene's states in a dictionary keyed by title and gets, changes or sets them by name;
 * unknown names log an error and read as 0 or change nothing. OnEnable registers this as the
 * shared Helper holder and rebuilds the dictionary from the states list, so name lookups work only
 * after it has run. Reset destroys every State and StateGroup object found and empties the lists
 * and dictionary.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

[ExecuteInEditMode]
public class StateHolder : MonoBehaviour
{

	public List<State> states;
	[HideInInspector]
	public List<string> storedStateNames;
	[HideInInspector]
	public List<byte[]> storedStates;
	public List<StateGroup> stateGroups;
	public Dictionary<string, State> stateDict;

	public string[] StateNames
	{
		get
		{
			return stateDict.Keys.ToArray();
		}
	}
	public void OnEnable()
	{
		Helper.COMPONENTS_StateHolder=this;
		stateDict = new Dictionary<string, State>();

		foreach (State state in states)
		{
			// Dictionary.Add throws on a repeated key, so each state title must be unique.
			stateDict.Add(state.title, state);
		}
		Debug.Log("Stateholder deserialization: " + states.Count + " states loaded.");
	}
	public int GetValue(string state)
	{
		if(stateDict.ContainsKey(state))
		{
			return stateDict[state].Value;
		}
		else
		{
			Debug.LogError("There is no state: " + state);
			return 0;
		}
	}
	public void ChangeValue(string state, int change)
	{
		if(stateDict.ContainsKey(state))
		{
			// Goes through the Value setter, so a bool state at 1 stays 1 after +1 and becomes 0
			// after -1.
			stateDict[state].Value+=change;
		}
		else
		{
			Debug.LogError("There is no state: " + state);
		}
	}
	public void SetValue(string state, int value)
	{
		if(stateDict.ContainsKey(state))
		{
			stateDict[state].Value = value; 
		}
		else
		{
			Debug.LogError("There is no state: " + state);
		}
	}
	public void SetGroupValue(string groupName, int value)
	{
		// Only the first group with a matching title is used.
		StateGroup foundGroup = stateGroups.Find(x => x.title==groupName);
		if(foundGroup!=null)
			foundGroup.stateMembers.ForEach(x=>SetValue(x, value));
		else
            Debug.LogError("Couldn't find a state group with the name: " + groupName);
	}
	public void Reset()
	{
		states.Clear();
	    UnityEngine.Object[] statesC  = FindObjectsOfType(typeof(State));
	    foreach (var item in statesC)
	        DestroyImmediate(item);
	    stateDict.Clear();

	    stateGroups.Clear();
	    UnityEngine.Object[] groups = FindObjectsOfType(typeof(StateGroup));
	    foreach (var item in groups)
	        DestroyImmediate(item);
	}

}
