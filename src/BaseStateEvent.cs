/*
 * Carries a state name and an integer value, both hidden from the inspector.
 */
using UnityEngine;

public class BaseStateEvent : MonoBehaviour
{
    [HideInInspector] public string state;
    [HideInInspector] public int value;
}
