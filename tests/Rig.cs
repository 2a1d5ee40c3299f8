/*
 * Builds one shared player rig, its managers and four states in a static constructor, then returns
 * each xunit test to the same starting point and removes the root objects that test created. Tests
 * run one at a time, and any collection whose name contains SceneChange is ordered last. Derived
 * tests build objects with the static helpers, advance frames in fixed 0.02-second steps, fake
 * collisions, and inspect playing audio sources or captured console output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The engine's state is global, and Helper resolves its objects once per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("LastSceneChange", "Tests")]

// Loading a level destroys the scene, so the collection that does it runs last.
public class LastSceneChange : ITestCollectionOrderer
{
    /// <summary>
    /// OrderBy on a bool puts false before true and keeps the original order within each group, so
    /// only collections whose display name contains "SceneChange" move to the end.
    /// </summary>
    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
    {
        return collections.OrderBy(c => c.DisplayName.Contains("SceneChange"));
    }
}

// Records the messages that the scripts send to its object.
public class Recorder : MonoBehaviour
{
    public List<object> events = new List<object>();
    public List<string> messages = new List<string>();
    /// <summary>
    /// These handlers are private and are found by name through Unity's message dispatch, such as
    /// SendMessage, so they must keep their names to receive anything.
    /// </summary>
    void Event(object o) { events.Add(o); }
    void Interact() { messages.Add("Interact"); }
    void CeaseInteract() { messages.Add("CeaseInteract"); }
}

// The player rig and the managers, built once before Helper is first touched, as a scene loads
// them; each test starts from it at rest and its own objects go when it ends.
public abstract class RigTest : IDisposable
{
    /// <summary>
    /// These are set once by the static constructor and never replaced, so every test works on the
    /// same Player, Head, Body, Ghost and Johnny objects.
    /// </summary>
    public static readonly GameObject Player, Head, Body, Ghost, Johnny;
    public static readonly Collider PlayerCollider;
    public static readonly StateHolder States;
    /// <summary>
    /// This holds every GameObject that existed when this test's constructor began, and Dispose
    /// destroys only root objects missing from it.
    /// </summary>
    private readonly HashSet<GameObject> before;

    static RigTest()
    {
        Player = Make("Player", new Vector3(0, 1, 0));
        Player.AddComponent<Rigidbody>();
        Player.AddComponent<PlayerPhysics>();
        Player.AddComponent<PlayerInput>();
        Head = Make("Player head", new Vector3(0, 1.6f, 0), Player.transform);
        // The Head carries the MainCamera tag and the Body carries the Player tag, so lookups by
        // tag find these two objects.
        Head.tag = "MainCamera";
        Head.AddComponent<Camera>();
        Head.AddComponent<GlobalFog>();
        Head.AddComponent<Vignetting>();
        Head.AddComponent<Skybox>();
        Head.AddComponent<DragRigidbody>().grabMask = Physics.DefaultRaycastLayers;
        GameObject aim = Make("Aim", Head.transform.position, Head.transform);
        aim.AddComponent<Aim>();
        Crosshair crosshair = Make("Crosshair", Vector3.zero, aim.transform).AddComponent<Crosshair>();
        crosshair.aimingTexture = new Texture { name = "aiming" };
        crosshair.grabbableTexture = new Texture { name = "grabbable" };
        crosshair.grabbingTexture = new Texture { name = "grabbing" };
        Body = Make("Player body", new Vector3(0, 1, 0), Player.transform);
        Body.tag = "Player";
        Body.AddComponent<FPSWalker>();
        PlayerCollider = Body.AddComponent<BoxCollider>();
        ((BoxCollider)PlayerCollider).size = new Vector3(0.6f, 2, 0.6f);
        Make("GrabbedObjectDummy", Vector3.zero, Player.transform);
        Johnny = Make("Johnny");
        Johnny.AddComponent<Archive>().itemsPerRow = 3;
        Johnny.AddComponent<SceneChange>().sceneName = "Credits";
        States = Make("States").AddComponent<StateHolder>();
        foreach (string title in new[] { "Weather", "Blackout", "Door", "Flashlight" })
        {
            State state = ScriptableObject.CreateInstance<State>();
            state.title = title;
            // Only Weather holds a non-boolean value; Blackout, Door and Flashlight are flags.
            state.isBool = title != "Weather";
            States.states.Add(state);
        }
        Make("AudioSystem").AddComponent<AudioSystem>().poolSize = 8;
        Ghost = Make("Poltergeist");
        Ghost.AddComponent<Poltergeist>().secondsToEruption = 30;
        Make("Probe", Vector3.zero, Ghost.transform).AddComponent<MeshRenderer>();
        // Console output is discarded for the whole process. Logged swaps in a buffer only while
        // its action runs.
        Console.SetOut(TextWriter.Null);
        // A single 0.02-second step runs after the rig is built and before any test constructor
        // takes its snapshot.
        Engine.Step(0.02f);
    }

    protected RigTest()
    {
        // The snapshot comes first, so any root object created after it, including during the
        // reset step below, counts as this test's own and is removed by Dispose.
        before = new HashSet<GameObject>(UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>());
        foreach (string axis in new[] { "Horizontal", "Vertical", "Mouse X", "Mouse Y" }) Input.SetAxis(axis, 0);
        foreach (string button in new[] { "PickUp", "Rotate", "Flashlight", "Pause" }) Input.SetButton(button, false);
        // Axes and buttons are cleared before this step, so the step sees no held input; positions
        // and rotations are reset after it.
        Step();
        // The seed is set after the step, so each test's random draws start from the same
        // sequence.
        UnityEngine.Random.seed = 0;
        Player.transform.position = new Vector3(0, 1, 0);
        // GetComponentsInChildren includes the Player's own transform, so the root and every child
        // lose any rotation left by an earlier test.
        foreach (Transform t in Player.GetComponentsInChildren<Transform>()) t.localRotation = Quaternion.identity;
        // The chained assignment sets both velocities to zero.
        Player.rigidbody.velocity = Player.rigidbody.angularVelocity = Vector3.zero;
        Player.rigidbody.mass = 1;
        Helper.COMPONENTS_Walker.enabled = true;
        Helper.COMPONENTS_Walker.SetControl(true);
        Helper.COMPONENTS_PlayerPhysics.lockBodyRotation = false;
        Helper.COMPONENTS_PlayerPhysics.SetupStart();
        Helper.COMPONENTS_Aim.canToggleLight = true;
        // The holder is assigned again because a test may point Helper at a different one.
        Helper.COMPONENTS_StateHolder = States;
        foreach (State s in States.states) s.Value = 0;
        Helper.COMPONENTS_Poltergeist.anger = Helper.COMPONENTS_Poltergeist.increasePower = 0;
        Helper.COMPONENTS_Poltergeist.angryParts.Clear();
        Johnny.GetComponent<Archive>().archiveItems.Clear();
        InputHandler.SetMousePosition(Helper.MidScreen);
    }

    public void Dispose()
    {
        // Only root objects are destroyed, and destroying them also removes their children. An
        // object a test parents under an existing rig object is therefore left in place.
        foreach (GameObject g in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
            if (!before.Contains(g) && g.transform.parent == null) UnityEngine.Object.DestroyImmediate(g);
    }

    public static GameObject Make(string name, Vector3 position = default(Vector3), Transform parent = null)
    {
        var go = new GameObject(name);
        // The parent is set before the world position, so the object ends at the given world point
        // whatever the parent's position is. For example, Head placed at (0, 1.6, 0) under Player
        // at (0, 1, 0) gets a local position of (0, 0.6, 0).
        go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    // A box with a rigidbody that the player can grab.
    public static GameObject Prop(string name, Vector3 position, float mass = 1)
    {
        GameObject go = Make(name, position);
        go.AddComponent<Rigidbody>().mass = mass;
        // The collider is a cube 0.3 units on each side.
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        return go;
    }

    public static void Step(int frames = 1, float deltaTime = 0.02f)
    {
        // Each frame advances the engine by deltaTime, so Step(50) moves one second ahead.
        for (int i = 0; i < frames; i++) Engine.Step(deltaTime);
    }

    // The sound effect objects that play the clip.
    public static AudioSource[] Playing(AudioClip clip)
    {
        // A source matches only if its clip is the same reference and it is currently playing. The
        // result is an empty array when no source matches.
        return UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Where(a => a.clip == clip && a.isPlaying).ToArray();
    }

    public static Collision Hit(Collider self, Collider other, Vector3 relativeVelocity)
    {
        // The impact force is set equal to the relative velocity, and the single contact sits at
        // self's position. gameObject is null when other is null.
        return new Collision {
            relativeVelocity = relativeVelocity, impactForceSum = relativeVelocity, gameObject = other != null ? other.gameObject : null,
            contacts = new[] { new ContactPoint { thisCollider = self, otherCollider = other, point = self.transform.position } }
        };
    }

    public static string Logged(Action action)
    {
        var log = new StringWriter();
        Console.SetOut(log);
        // The finally block silences the console again even if the action throws; the exception
        // still reaches the caller.
        try { action(); } finally { Console.SetOut(TextWriter.Null); }
        return log.ToString();
    }
}
