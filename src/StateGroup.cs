/*
 * Names a group of states whose member titles SetGroupValue sets together.
 */
using UnityEngine;
using System.Collections.Generic;

public class StateGroup : ScriptableObject {

	public string title;
	public List<string> stateMembers;
	public List<int> stateIndices;

}
