/*
 * On Event, stores the inherited state and value through StateHolder.SetValue.
 */
using UnityEngine;

[AddComponentMenu("Events/State Setter")]
public class StateSetter : BaseStateEvent {
	
	public void Event (object o) {
		Helper.COMPONENTS_StateHolder.SetValue(state, value);
	}
}
