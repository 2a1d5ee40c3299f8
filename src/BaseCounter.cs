/*
 * Counts discrete calls to Count, made by subclasses, toward a sequence of byte targets, with a
 * cooldown between counts and only while CheckStateValues passes. Reaching a target sends Event
 * with that target's index to this GameObject, optionally raises the target by a random amount,
 * restarts the count at 0 and moves to the next target. After the last target it either wraps to
 * the first or disables the component, which stops all counting.
 */
using UnityEngine;
using System;

public abstract class BaseCounter : StateChecker {

    public bool debugLog = false;
    public byte[] targetValues;
    public bool addRandom = false;
    public int minRandom = 0;
    public int maxRandom = 0;
    public bool resetUponFinish = false;
    public float counterCD;

    private int currentTargetValue = 0;
    private byte counter = 0;
    private float lastCountedTime;

    private void Start()
    {
        if (targetValues == null || targetValues.Length == 0)
        {
            targetValues = new byte[]{1};
        }
        if (addRandom)
        {
            // The random extra is truncated to whole numbers: min 2, max 5 and a value of 0.5 add
            // 3; byte arithmetic wraps past 255.
            targetValues[0] += (byte) (UnityEngine.Random.value*(maxRandom - minRandom) + minRandom);
        }
    }
	
    protected void Count()
    {
        // lastCountedTime starts at 0, so the first count needs Time.time to have reached
        // counterCD.
        if (enabled && CheckStateValues() && (Time.time - lastCountedTime >= counterCD))
        {
            lastCountedTime = Time.time;
            counter++;
            if (debugLog) Debug.Log("Counter - at: " + counter);

            if (counter >= targetValues[currentTargetValue])
            {
                gameObject.SendMessage("Event", currentTargetValue, SendMessageOptions.RequireReceiver);

                if (addRandom)
                {
                    if (debugLog)
                    {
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
