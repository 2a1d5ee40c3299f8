/*
 * On Event, passes the inherited state and value to StateHolder.ChangeValue.
 */
using UnityEngine;

[AddComponentMenu("Events/State Changer")]
public class StateChange : BaseStateEvent {

    public void Event (object o) {
        Helper.COMPONENTS_StateHolder.ChangeValue(state,value);
    }
}
