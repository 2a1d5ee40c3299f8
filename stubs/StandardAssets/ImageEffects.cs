// A plain stand-in for Unity's Standard Assets, written for these scripts: the image effects and
// the water that the scripts read and set. Nothing is rendered.
using UnityEngine;

public class GlobalFog : MonoBehaviour
{
    public float globalDensity, startDistance;
}

public class Vignetting : MonoBehaviour
{
    public float intensity;
}

public class WaterSimple : MonoBehaviour { }
