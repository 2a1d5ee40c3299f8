/*
 * Every object is made through Make and wired only through components and public fields, so no
 * script code runs until the first Engine.Step wakes and starts them all. The steps table then
 * drives that loop. Each entry sets its one axis or button, runs its frame count at 0.02 seconds a
 * frame, and afterwards puts the axis back to 0 and releases the button. After every frame one
 * status line is built from the drawn crosshair textures, the drag state, the archive list, the
 * lit lamps and the hall switch angle, and it is printed only when it differs from the previous
 * frame's.
 */
using System;
using System.Linq;
using UnityEngine;

// The example: does the engine's part. It builds one scene in code as the scripts expect it loaded,
// steps the frame loop while feeding what a player does, and prints the scripts' log beside what
// it sees happen.
static class Program
{
    /// <summary>
    /// Sets the parent first and then the world position. With no parent the object stays at the
    /// root.
    /// </summary>
    static GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    // A switch on the wall, with one lamp, that a player can flip.
    static LightSwitch Switch(string name, Vector3 position, Vector3 lampPosition)
    {
        // Each switch is its own root object with a small box collider, a rigidbody and a hinge
        // joint beside its LightSwitch, and its single lamp is another root object at
        // lampPosition.
        GameObject go = Make(name, position);
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        go.AddComponent<Rigidbody>();
        go.AddComponent<HingeJoint>();
        LightSwitch lightSwitch = go.AddComponent<LightSwitch>();
        lightSwitch.switchRotate = 30;
        lightSwitch.flipSound = new AudioClip { name = "flip", length = 0.2f };
        // The lamp's name ends in " lamp", the suffix the status line in Main counts by, which
        // keeps the Sun's Light out of that count.
        lightSwitch.lights.Add(Make(name + " lamp", lampPosition).AddComponent<Light>());
        return lightSwitch;
    }

    static void Main()
    {
        // The player rig that Helper and the scripts look up.
        GameObject player = Make("Player", new Vector3(0, 1, 0));
        player.AddComponent<Rigidbody>();
        player.AddComponent<PlayerPhysics>().lockBodyRotation = true;
        player.AddComponent<PlayerInput>();
        GameObject head = Make("Player head", new Vector3(0, 1.6f, 0), player.transform);
        head.tag = "MainCamera";
        head.AddComponent<Camera>();
        head.AddComponent<GlobalFog>();
        head.AddComponent<Vignetting>();
        head.AddComponent<Skybox>();
        DragRigidbody drag = head.AddComponent<DragRigidbody>();
        drag.grabMask = Physics.DefaultRaycastLayers;
        GameObject aim = Make("Aim", head.transform.position, head.transform);
        aim.AddComponent<Aim>();
        Crosshair crosshair = Make("Crosshair", aim.transform.position, aim.transform).AddComponent<Crosshair>();
        crosshair.aimingTexture = new Texture { name = "aiming" };
        crosshair.grabbableTexture = new Texture { name = "grabbable" };
        crosshair.grabbingTexture = new Texture { name = "grabbing" };
        GameObject body = Make("Player body", new Vector3(0, 1, 0), player.transform);
        body.tag = "Player";
        body.AddComponent<FPSWalker>();
        // The body collider is kept in a local because it is the one handed to the hallway's
        // OnTriggerEnter below.
        BoxCollider bodyCollider = body.AddComponent<BoxCollider>();
        bodyCollider.size = new Vector3(0.6f, 2, 0.6f);
        Make("GrabbedObjectDummy", Vector3.zero, player.transform);

        GameObject johnny = Make("Johnny", Vector3.zero);
        Archive archive = johnny.AddComponent<Archive>();
        archive.itemsPerRow = 3;
        johnny.AddComponent<SceneChange>().sceneName = "Credits";

        StateHolder holder = Make("States", Vector3.zero).AddComponent<StateHolder>();
        foreach (string title in new[] { "Weather", "Blackout", "Door", "Flashlight" })
        {
            State state = ScriptableObject.CreateInstance<State>();
            state.title = title;
            // Weather is the only state that is not a bool, and Blackout's value is what the last
            // line of output reports.
            state.isBool = title != "Weather";
            holder.states.Add(state);
        }
        Make("AudioSystem", Vector3.zero).AddComponent<AudioSystem>().poolSize = 4;
        GameObject weather = Make("WeatherMan", Vector3.zero);
        weather.AddComponent<WeatherMan>();
        Make("Sun", Vector3.zero, weather.transform).AddComponent<Light>();
        GameObject ghost = Make("Poltergeist", Vector3.zero);
        // The run lasts 350 frames of 0.02 seconds, 7 seconds of game time, far short of these 30.
        ghost.AddComponent<Poltergeist>().secondsToEruption = 30;
        Make("Probe", Vector3.zero, ghost.transform).AddComponent<MeshRenderer>();

        // The room: three switches with a lamp each, a door, a book for the archive, and the
        // hallway, a trigger area whose AreaOneShotEnter starts a Blackout.
        LightSwitch hallSwitch = Switch("Hall switch", new Vector3(-0.54f, 1.6f, 3.7f), new Vector3(0, 2.5f, 3));
        Switch("Kitchen switch", new Vector3(3, 1.6f, 6), new Vector3(3, 2.5f, 7));
        Switch("Stairs switch", new Vector3(-3, 1.6f, 0), new Vector3(-3, 2.5f, -1));
        GameObject door = Make("Door", new Vector3(2, 1, 1));
        door.AddComponent<Door>();
        GameObject leaf = Make("Door leaf", door.transform.position, door.transform);
        leaf.AddComponent<Rigidbody>().mass = 20;
        leaf.AddComponent<HingeJoint>().limits = new JointLimits { max = 90 };
        leaf.AddComponent<BoxCollider>().size = new Vector3(1, 2, 0.1f);
        GameObject book = Make("Book", new Vector3(0.2f, 1.6f, 2.3f));
        book.AddComponent<Rigidbody>();
        book.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        book.AddComponent<Item>().archive = true;
        GameObject hallway = Make("Hallway", new Vector3(0, 1, 3));
        hallway.layer = LayerMask.NameToLayer("Ignore Raycast");
        BoxCollider area = hallway.AddComponent<BoxCollider>();
        area.isTrigger = true;
        area.size = new Vector3(2, 3, 0.5f);
        hallway.AddComponent<AreaOneShotEnter>();
        hallway.AddComponent<Blackout>().secondsBetweenLightOut = 0.5f;

        // What a player does, a step at a time: frames to run, and the input held meanwhile.
        var steps = new (string what, int frames, string axis, float value, string button)[] {
            ("stands", 10, null, 0, null),
            ("walks forward", 25, "Vertical", 1, null),
            ("moves the cursor onto the book", 30, "Mouse X", 1, null),
            ("holds PickUp", 25, null, 0, "PickUp"),
            ("walks into the hallway", 25, "Vertical", 1, null),
            ("waits in the dark", 100, null, 0, null),
            ("moves the cursor onto the switch", 100, "Mouse X", -1, null),
            ("clicks the switch", 10, null, 0, "PickUp"),
            ("stands", 25, null, 0, null),
        };
        // Starts empty so the first frame's status line, which is never empty, always prints.
        string seen = "";
        foreach (var step in steps)
        {
            Console.WriteLine("[" + Time.time.ToString("F2") + "] the player " + step.what);
            // Matched by the label's exact text, so the trigger message is sent once, at the start
            // of this step, right after the walk into the hallway; changing the label silently
            // stops it.
            if (step.what == "waits in the dark")
            {
                // The engine would send this as the body enters the trigger area.
                hallway.SendMessage("OnTriggerEnter", bodyCollider);
            }
            if (step.axis != null) Input.SetAxis(step.axis, step.value);
            // Input.SetButton counts a press as down only when the button was not already held,
            // and Engine.Step clears that at frame end, so GetButtonDown is true in the first
            // frame of the step and GetButton in all of them.
            if (step.button != null) Input.SetButton(step.button, true);
            for (int i = 0; i < step.frames; i++)
            {
                Engine.Step(0.02f);
                // Null entries in the drawn textures are skipped, and grabbedObject is read only
                // while isGrabbing. The angle is eulerAngles.x, wrapped to 0 to 360, so a small
                // tilt one way reads as about 330 rather than -30.
                string now = "crosshair " + string.Join(",", GUI.drawnTextures.Where(t => t != null).Select(t => t.name))
                    + ", " + (drag.isGrabbing ? "grabbing " + drag.grabbedObject.name : "not grabbing")
                    + ", archive " + string.Join(",", archive.archiveItems.Select(x => x.name))
                    + ", lights on " + UnityEngine.Object.FindObjectsOfType(typeof(Light)).Count(l => ((Light)l).enabled && l.name.EndsWith("lamp"))
                    + ", hall switch at " + Math.Round(hallSwitch.transform.eulerAngles.x) + " degrees";
                if (now != seen) Console.WriteLine("[" + Time.time.ToString("F2") + "] " + now);
                seen = now;
            }
            // Axes go back to 0 and buttons are released after every step, so no input carries
            // into the next one.
            if (step.axis != null) Input.SetAxis(step.axis, 0);
            if (step.button != null) Input.SetButton(step.button, false);
        }
        Console.WriteLine("Blackout state: " + holder.GetValue("Blackout"));
    }
}
