using UnityEngine;

/// <summary>
/// Only Helper names this component, and nothing reads it, so it adds no behaviour.
/// </summary>
public class TextPrompt : MonoBehaviour {

}
