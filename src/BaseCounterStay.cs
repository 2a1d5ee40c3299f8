/*
 * Accumulates Time.deltaTime while Count is called and CheckStateValues passes, toward a sequence
 * of time targets. Each reached target sends Event with its index, optionally raises that target
 * by a random amount, and restarts the timer. With pauseUponReachingTarget set, counting then
 * pauses until Reset. Past the last target it either wraps or disables the component.
 */
using UnityEngine;

public abstract class BaseCounterStay : StateChecker
{
    public bool debugLog = false;
    public float[] targetValues;
    public bool addRandom = false;
    public float minRandom = 0;
    public float maxRandom = 0;
    public bool resetUponFinish = false;
    public bool resetUponLeave = true;
    public bool pauseUponReachingTarget = true;

    private int currentTargetValue = 0;
    private float counter = 0;
    protected bool paused = false;

    private void Start()
    {
        if (targetValues == null || targetValues.Length == 0)
        {
            targetValues = new []{1F};
        }
        if (addRandom)
        {
            targetValues[0] += UnityEngine.Random.value * (maxRandom - minRandom) + minRandom;
        }
    }

    /// <summary>
    /// Clears the timer when resetUponLeave is set and lifts a pause; when the component is
    /// disabled it does neither.
    /// </summary>
    protected void Reset()
    {
        if (enabled)
        {
            if (resetUponLeave) counter = 0;
            if (pauseUponReachingTarget) if (paused) paused = false;
        }
    }

    protected void Count()
    {
        if (enabled && !paused && CheckStateValues())
        {
            // Each call adds one frame's time, so Count must be called once per frame for the
            // total to track elapsed seconds.
            counter += Time.deltaTime;
            if (debugLog) Debug.Log("Counter - at: " + counter);

            if (counter >= targetValues[currentTargetValue])
            {
                gameObject.SendMessage("Event", currentTargetValue, SendMessageOptions.RequireReceiver);

                if (addRandom)
                {
                    if (debugLog)
                    {
                        // Unlike Start, which adds a float amount, the byte cast here truncates:
                        // min 0.5, max 2.5 and a value of 0.5 add 1, not 1.5.
                        byte rand = (byte)(UnityEngine.Random.value * (maxRandom - minRandom) + minRandom);
                        targetValues[currentTargetValue] += rand;
                        Debug.Log("Counter - add rand: " + rand);
                    }
                    else
                    {
                        targetValues[currentTargetValue] += (byte)(UnityEngine.Random.value * (maxRandom - minRandom) + minRandom);
                    }
                }

                counter = 0;
                currentTargetValue++;
                if (pauseUponReachingTarget) paused = true;
                if (debugLog) Debug.Log("Counter - sent: " + currentTargetValue);

                if (currentTargetValue >= targetValues.Length)
                {
                    if (debugLog) Debug.Log("Counter - resetting: " + resetUponFinish);
                    if (resetUponFinish)
                    {
                        currentTargetValue = 0;
                    }
                    else
                    {
                        enabled = false;
                    }
                }
            }
        }
    }
}
