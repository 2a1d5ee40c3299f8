/*
 * Gives the rest of the game shared access to key scene objects and components, and offers small
 * physics and angle helpers. The object fields are looked up by scene path once, when the class is
 * first used, so the scene must contain those objects by then. The component fields start null and
 * are filled in by their owners, as WeatherMan does in Awake.
 */
using System.Linq;
using UnityEngine;

public static class Helper {//simple static class for retriving and referencing special objects and components at runtime
    #region Objects

    public static readonly GameObject OBJECTS_PlayerHead = GameObject.Find("Player/Player head");
    public static readonly GameObject OBJECTS_Aim = GameObject.Find("Player/Player head/Aim");
    public static readonly GameObject OBJECTS_Johnny = GameObject.Find("Johnny");
    public static readonly GameObject OBJECTS_Player = GameObject.Find("Player");
    public static readonly GameObject OBJECTS_PlayerBody = GameObject.Find("Player/Player body");
    public static readonly GameObject OBJECTS_Poltergeist = GameObject.Find("Poltergeist");

    #endregion
    #region Components

    public static DragRigidbody COMPONENTS_DragRigidbody;
    public static Poltergeist COMPONENTS_Poltergeist;
    public static AudioSystem COMPONENTS_AudioSystem;
    public static FPSWalker COMPONENTS_Walker;
    public static PlayerPhysics COMPONENTS_PlayerPhysics;
    public static StateHolder COMPONENTS_StateHolder;
    public static Aim COMPONENTS_Aim;
    public static TextPrompt COMPONENTS_TextPrompt; 
    public static WeatherMan COMPONENTS_Weatherman; 

    #endregion

    public static Vector3 MidScreen {
        // Uses integer division, so a screen 1921 pixels wide gives x = 960.
        get { return new Vector3(Screen.width / 2, Screen.height / 2, 0); }
    }

    public static void IgnoreCollisions(GameObject go1, GameObject go2, bool ignore = true)//used for making multiple colliders ignore eachother
    {
        // Inactive children are included. The shorter list drives the outer loop, and a collider
        // is never paired with itself when both objects share it.
        var cols1 = go1.GetComponentsInChildren<Collider>(true);
        var cols2 = go2.GetComponentsInChildren<Collider>(true);
        if (cols1.Length < cols2.Length) {
            for (var iA = 0; iA < cols1.Length; iA++)
                for (var iB = 0; iB < cols2.Length; iB++)
                    if (cols1[iA] != cols2[iB])
                        Physics.IgnoreCollision(cols1[iA], cols2[iB], ignore);
        } else {
            for (var iA = 0; iA < cols2.Length; iA++)
                for (var iB = 0; iB < cols1.Length; iB++)
                    if (cols1[iB] != cols2[iA])
                        Physics.IgnoreCollision(cols1[iB], cols2[iA], ignore);
        }
    }

    public static float KineticForceImpact(Rigidbody r1, Rigidbody r2) {
        return KineticForce(r1) + KineticForce(r2);
    }

    public static float KineticForce(Rigidbody r) {
        if (r == null) return 0;
        var vel = r.velocity.magnitude;
        // Computes kinetic energy as ½mv²: mass 2 at speed 3 gives 9. A null body counts as 0, so
        // KineticForceImpact still works when one side is missing.
        return r.mass * vel * vel * 0.5f;
    }

    public static SoundPrefab.Materials FindColliderMaterial(this Rigidbody grabbedObject) {
        // Checks the body's own collider first, then the first collider among its children, and
        // returns None when there is neither.
        if (grabbedObject.collider != null) {
            return SFXMaster.MaterialPhysicsToSound(grabbedObject.collider.sharedMaterial);
        }
        Collider col = grabbedObject.GetComponentInChildren<Collider>();
        if (col != null) {
            return SFXMaster.MaterialPhysicsToSound(col.sharedMaterial);
        }
        return SoundPrefab.Materials.None;
    }

    public static bool VectorAngleLeftOf(Vector3 firstVector, Vector3 secondVector, Vector3 up) {
        Vector3 cross = Vector3.Cross(firstVector, secondVector);
        // True when the cross product of the two vectors points to the same side as up.
        return Vector3.Dot(cross, up) > 0;
    }

    public static float ClampAngle(float from, float to, float angle) {
        // With from 300 and to 60, the allowed range wraps through 0. An angle of 200 lies outside
        // it and is nearer 300 (100 away, against 140 from 60), so 300 is returned. Angles inside
        // the range come back unchanged.
        if (from > to) { //Special case of wrap-around
			if (angle < from && angle > to)
                return from - angle < angle - to ? from : to;
        } else {
            if (angle < from)
                return from;
            if (angle > to)
                return to;
        }
        return angle;
    }

    public static float MaxDirection(this Vector3 vector) {
        // Returns the largest component, not the one with the largest magnitude; (-5, 1, 2) gives
        // 2.
        return Mathf.Max(vector.x, vector.y, vector.z);
    }
}
