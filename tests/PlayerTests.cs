/*
 * Exercises the player rig end to end: the cursor, walking, the flashlight, grabbing, lifting,
 * dragging and throwing props, the archive and pause, and a set of small interactive behaviours
 * such as pick-ups, the stereo, piano keys, breakables and items. Each test builds objects with
 * Make and Prop, drives the simulated Input buttons and axes, advances the scene with Step, and
 * asserts on component state and on what the GUI stub drew. Props placed at (0, 1.6, 0.8) sit
 * where the player's grab reaches them, as the grab assertions show. Where a test loops over
 * cases, it resets the player's pose, velocities and cursor between passes so each case starts
 * alike.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : RigTest
{
    /// <summary>
    /// Shorthand for the rig's DragRigidbody, whose isGrabbing, isLifting, isDragging and
    /// isDraggingJointed flags the grab tests read.
    /// </summary>
    static DragRigidbody Drag { get { return Helper.COMPONENTS_DragRigidbody; } }

    /// <summary>
    /// True if any texture drawn through the GUI stub carries the given name; the crosshair states
    /// aiming, grabbable and grabbing are checked this way, and null entries are skipped.
    /// </summary>
    static bool Drawn(string texture)
    {
        return GUI.drawnTextures.Any(t => t != null && t.name == texture);
    }

    /// <summary>
    /// Builds an inactive template object holding a SoundPrefab whose AudioSource carries the clip,
    /// and returns that component for a Breakable to use as its break sound.
    /// </summary>
    static SoundPrefab Prefab(AudioClip clip)
    {
        GameObject template = Make("Template");
        template.active = false;
        template.AddComponent<SoundPrefab>().audio.clip = clip;
        return template.GetComponent<SoundPrefab>();
    }

    [Fact]
    public void CursorFollowsTheMouseStaysOnScreenAndCanBeLocked()
    {
        // Starts unlocked so the assertion below shows that one step of mouse movement locks the
        // cursor.
        Screen.lockCursor = false;
        Input.SetAxis("Mouse X", 1);
        Input.SetAxis("Mouse Y", -1);
        Step();
        Assert.True(Screen.lockCursor);
        // One step with Mouse X at 1 and Mouse Y at -1 is expected to move the cursor 6 right and
        // 6 down from mid-screen.
        var move = new Vector3(6, -6, 0);
        Assert.Equal(Helper.MidScreen + move, InputHandler.MousePosition);
        // While locked the cursor stays put: the raw motion still shows in
        // DeltaActualMousePosition, but DeltaMousePosition is zero.
        InputHandler.LockMouse(true);
        Step();
        Assert.Equal(Helper.MidScreen + move, InputHandler.MousePosition);
        Assert.Equal(move, InputHandler.DeltaActualMousePosition);
        Assert.Equal(Vector3.zero, InputHandler.DeltaMousePosition);
        InputHandler.LockMouse(false);
        // An axis of 1000 pushes the cursor far past the right edge; its x must stop at
        // Screen.width, and SetMousePosition below likewise clamps x -5 to 0.
        Input.SetAxis("Mouse X", 1000);
        Step();
        Assert.Equal(Screen.width, InputHandler.MousePosition.x);
        InputHandler.SetMousePosition(new Vector3(-5, 10, 0));
        Assert.Equal(new Vector3(0, 10, 0), InputHandler.MousePosition);
    }

    [Fact]
    public void WalkerMovesThePlayerWhileItHasControlAndAimTogglesTheFlashlight()
    {
        FPSWalker walker = Helper.COMPONENTS_Walker;
        Input.SetAxis("Vertical", 1);
        Step(10);
        // Compares z + 1 to 1.6, so z must be 0.6 after ten steps of full forward input, within
        // three decimals.
        Assert.Equal(1.6f, Player.transform.position.z + 1, 3);
        Assert.True(walker.IsMoving && walker.WantsToGoForward && !walker.WantsToGoBackward);
        Assert.True(Drawn("aiming"));
        // Three ways to stop walking, one per pass: way 0 sets LockControl, way 1 calls
        // SetControl(false), way 2 disables the walker. Each pass also undoes the other two, and
        // with Vertical still held the velocity must stay zero.
        foreach (int way in new[] { 0, 1, 2 })
        {
            walker.LockControl = way == 0;
            walker.SetControl(way != 1);
            walker.enabled = way != 2;
            Player.rigidbody.velocity = Vector3.zero;
            Step(2);
            Assert.Equal(Vector3.zero, Player.rigidbody.velocity);
        }
        walker.enabled = true;

        // lockBodyRotation must cancel the angular velocity within one step, leaving the body
        // upright.
        Helper.COMPONENTS_PlayerPhysics.lockBodyRotation = true;
        Player.rigidbody.angularVelocity = Vector3.one;
        Step();
        Assert.Equal(Quaternion.identity, Player.transform.rotation);

        Aim aim = Helper.COMPONENTS_Aim;
        aim.light.enabled = aim.wantsToBeEnabled = false;
        Input.SetButton("Flashlight", true);
        Step(2);
        Assert.True(aim.light.enabled && aim.wantsToBeEnabled);
        // With canToggleLight off, a fresh press of Flashlight must not switch the light off
        // again.
        aim.canToggleLight = false;
        Input.SetButton("Flashlight", false);
        Input.SetButton("Flashlight", true);
        Step();
        Assert.True(aim.light.enabled);
    }

    [Fact]
    public void PlayerGrabsLiftsSpinsAndThrowsALightItem()
    {
        // Placed right in front of the player's view, so one step shows the grabbable crosshair.
        GameObject book = Prop("Book", new Vector3(0, 1.6f, 0.8f));
        Item item = book.AddComponent<Item>();
        item.archive = true;
        Recorder recorder = book.AddComponent<Recorder>();
        Step();
        Assert.True(Drawn("grabbable"));
        // Grabbing the light book lifts it at once, sends it Interact, and, because item.archive
        // is set, adds it to Johnny's Archive.
        Input.SetButton("PickUp", true);
        Step();
        Assert.True(Drawn("grabbing") && Drag.isLifting);
        Assert.Same(book.rigidbody, Drag.grabbedObject);
        Assert.Equal(new List<string> { "Interact" }, recorder.messages);
        Assert.Equal(new List<Item> { item }, Johnny.GetComponent<Archive>().archiveItems);
        // Fifty steps of upward mouse motion raise the held book above y 1.65, from its start at
        // 1.6.
        Input.SetAxis("Mouse Y", 1);
        Step(50);
        Input.SetAxis("Mouse Y", 0);
        Assert.True(book.transform.position.y > 1.65f);

        // Holding Rotate and moving the mouse spins the held book by more than one degree and
        // takes walking control away meanwhile.
        Input.SetButton("Rotate", true);
        Input.SetAxis("Mouse X", 1);
        Step(5);
        Assert.True(Quaternion.Angle(Quaternion.identity, book.transform.rotation) > 1);
        Assert.True(Helper.COMPONENTS_Walker.LockControl);
        Input.SetButton("Rotate", false);
        Input.SetAxis("Mouse X", 0);
        Step();

        // Releasing throws: the velocity must equal the last step's displacement divided by 0.02,
        // the per-step time this check uses, times throwPower, within 1e-3.
        Vector3 before = book.transform.position;
        Input.SetButton("PickUp", false);
        Step();
        Assert.True(Vector3.Distance((book.transform.position - before) / 0.02f * Drag.throwPower, book.rigidbody.velocity) < 1e-3f);
        Assert.False(Drag.isGrabbing || Drag.isLifting || Helper.COMPONENTS_Walker.LockControl);
        Assert.Equal(new List<string> { "Interact", "CeaseInteract" }, recorder.messages);

        // Rotate is pressed before PickUp and stays held through the release; the grab must still
        // lift and lock control, and letting go of PickUp alone must free both.
        book.transform.position = new Vector3(0, 1.6f, 0.8f);
        book.rigidbody.velocity = Vector3.zero;
        InputHandler.SetMousePosition(Helper.MidScreen);
        Input.SetButton("Rotate", true);
        Input.SetButton("PickUp", true);
        Step(2);
        Assert.True(Drag.isLifting && Helper.COMPONENTS_Walker.LockControl);
        Input.SetButton("PickUp", false);
        Step();
        Assert.False(Drag.isGrabbing || Helper.COMPONENTS_Walker.LockControl);
    }

    [Fact]
    public void DragRigidbodyDragsHeavyHoldsHeaviestAndPushesHinged()
    {
        // Three bodies in turn: mass 5 with a hinge is dragged as jointed and locks control, 20 is
        // dragged with its rotation frozen, and 30 is only held. None of them is lifted.
        foreach (float mass in new[] { 5f, 30f, 20f })
        {
            GameObject thing = Prop("Thing", new Vector3(0, 1.6f, 0.8f), mass);
            if (mass == 5) thing.AddComponent<HingeJoint>();
            Input.SetButton("PickUp", true);
            Step(2);
            Assert.Equal(mass == 20, Drag.isDragging && thing.rigidbody.freezeRotation);
            Assert.Equal(mass == 5, Drag.isDraggingJointed && Helper.COMPONENTS_Walker.LockControl);
            Assert.True(Drag.isGrabbing && !Drag.isLifting);
            // Walking backward for fifty steps while holding the 30-unit body must keep the player
            // ahead of z -1; the previous pass reset the player to z 0.
            if (mass == 30)
            {
                Player.rigidbody.freezeRotation = true;
                Input.SetAxis("Vertical", -1);
                Step(50);
                Input.SetAxis("Vertical", 0);
                Player.rigidbody.freezeRotation = false;
                Assert.True(Player.transform.position.z > -1);
            }
            Input.SetButton("PickUp", false);
            Step();
            // Release must clear every drag flag and give the body its rotation back.
            Assert.False(Drag.isGrabbing || Drag.isDragging || Drag.isDraggingJointed || thing.rigidbody.freezeRotation);
            // Removes the body and resets the player's pose, velocities and cursor, so each mass
            // starts from the same state.
            Object.DestroyImmediate(thing);
            Player.transform.position = new Vector3(0, 1, 0);
            Player.transform.rotation = Quaternion.identity;
            Player.rigidbody.velocity = Player.rigidbody.angularVelocity = Vector3.zero;
            InputHandler.SetMousePosition(Helper.MidScreen);
        }
        // A cloth with a collider in the same spot is not grabbed; the crosshair stays on aiming
        // and grabbedCloth stays false.
        GameObject drape = Make("Drape", new Vector3(0, 1.6f, 0.8f));
        drape.AddComponent<BoxCollider>();
        drape.AddComponent<InteractiveCloth>();
        Input.SetButton("PickUp", true);
        Step();
        Assert.True(Drawn("aiming") && !Drag.isGrabbing && !Drag.grabbedCloth);
    }

    [Fact]
    public void ArchiveKeepsItemsOnceAndPauseTakesControl()
    {
        Archive archive = Johnny.GetComponent<Archive>();
        archive.addSound = new AudioClip { length = 1 };
        archive.tex = new Texture { name = "new item" };
        archive.itemHeight = 30;
        Item letter = Make("Letter").AddComponent<Item>();
        // The second call with the same item is ignored: one entry and a single play of addSound.
        archive.AddToArchive(letter);
        archive.AddToArchive(letter);
        Assert.Single(archive.archiveItems);
        Assert.Single(Playing(archive.addSound));
        // The notice drawn with archive.tex shows on the next step and is gone within a hundred
        // more.
        Step();
        Assert.True(Drawn("new item"));
        Step(100);
        Assert.False(Drawn("new item"));

        // Pause is pressed with forward input held; after the player is put back at z 0, three
        // steps must not move it, and archive.tex is drawn at the top of the screen (y 0).
        Input.SetButton("Pause", true);
        Input.SetAxis("Vertical", 1);
        Step();
        Player.transform.position = new Vector3(0, 1, 0);
        Player.rigidbody.velocity = Vector3.zero;
        Step(3);
        Assert.Equal(0, Player.transform.position.z);
        Assert.Equal(0, GUI.drawnRects[GUI.drawnTextures.IndexOf(archive.tex)].y);
        // Releasing and pressing Pause again unpauses, so the held forward input moves the player
        // again.
        Input.SetButton("Pause", false);
        Input.SetButton("Pause", true);
        Step(3);
        Assert.True(Player.transform.position.z > 0);
    }

    [Fact]
    public void PickUpDrawsTheObjectInThenDestroysItAndSendsEvent()
    {
        // Interact starts the pick-up: collider and gravity go off at once, three steps draw the
        // key toward the player below z 1.9, and five more end it with exactly one event and the
        // object destroyed.
        GameObject key = Prop("Key", new Vector3(0, 1.6f, 2));
        Recorder recorder = key.AddComponent<Recorder>();
        var pickUp = key.AddComponent<PickUp>();
        pickUp.pickupTime = 0.1f;
        pickUp.initialMoveSpeed = 5;
        pickUp.SendMessage("Interact");
        Assert.False(key.collider.enabled || key.rigidbody.useGravity);
        Step(3);
        Assert.True(key.transform.position.z < 1.9f);
        Assert.Empty(recorder.events);
        Step(5);
        Assert.Single(recorder.events);
        Assert.Null(GameObject.Find("Key"));
    }

    [Fact]
    public void StereoStartsTheFirstSongOnBothSpeakersOrStops()
    {
        // The first Interact starts songs[0] on both speakers, so two sources play it; the second
        // Interact stops them.
        var stereo = Make("Stereo").AddComponent<Stereo>();
        stereo.leftSpeaker = Make("Left").AddComponent<AudioSource>();
        stereo.rightSpeaker = Make("Right").AddComponent<AudioSource>();
        stereo.songs = new[] { new AudioClip { length = 60 }, new AudioClip { length = 60 } };
        stereo.SendMessage("Interact");
        Assert.Equal(2, Playing(stereo.songs[0]).Length);
        stereo.SendMessage("Interact");
        Assert.Empty(Playing(stereo.songs[0]));
    }

    [Fact]
    public void PianoKeysPlaySemitonesAndSinkWhilePressed()
    {
        var piano = Make("Piano").AddComponent<Piano>();
        piano.pianoSound = new AudioClip { length = 1 };
        // Twenty-three keys as children of the piano; only keys 21 and 22 are used, one pressed by
        // Interact and one by the player's collider entering its trigger.
        piano.keys = Enumerable.Range(0, 23).Select(i => Make("Key " + i, Vector3.zero, piano.transform).AddComponent<PianoKey>()).ToArray();
        Step();
        piano.keys[21].SendMessage("Interact");
        piano.keys[22].SendMessage("OnTriggerEnter", PlayerCollider);
        Step(10);
        // The two pitches are sorted before comparing, so the test does not fix which key plays
        // which: one plays at 1 and the other one semitone up, 2^(1/12), about 1.0595.
        Assert.Equal(new[] { 1f, Mathf.Pow(2, 1 / 12f) }, Playing(piano.pianoSound).Select(a => a.pitch).OrderBy(p => p), new FloatComparer());
        // A pressed key sinks 0.1; CeaseInteract lifts key 21 back to 0, while key 22 stays down,
        // since no trigger exit is sent.
        Assert.Equal(-0.1f, piano.keys[21].transform.localPosition.y, 4);
        piano.keys[21].SendMessage("CeaseInteract");
        Step(10);
        Assert.Equal(0, piano.keys[21].transform.localPosition.y, 4);
        Assert.Equal(-0.1f, piano.keys[22].transform.localPosition.y, 4);
    }

    /// <summary>
    /// Treats floats within 1e-4 as equal. GetHashCode returns a constant because values that
    /// compare equal here can differ in their bits, so a hash taken from the value would break the
    /// Equals contract.
    /// </summary>
    class FloatComparer : IEqualityComparer<float>
    {
        public bool Equals(float a, float b) { return System.Math.Abs(a - b) < 1e-4f; }
        public int GetHashCode(float f) { return 0; }
    }

    [Fact]
    public void ABreakableBreaksOnAHardHitAndTheBankSpillsItsContents()
    {
        // The coins start far away; the PiggyBank deactivates them, as the first assertion shows.
        GameObject bank = Prop("Bank", new Vector3(0, 1.6f, 0.8f));
        GameObject coins = Prop("Coins", new Vector3(9, 9, 9));
        bank.AddComponent<PiggyBank>().contents = coins;
        var breakable = bank.AddComponent<Breakable>();
        breakable.requiredSpeed = 2;
        breakable.breakSound = Prefab(new AudioClip { length = 1 });
        breakable.sendMessage = true;
        Input.SetButton("PickUp", true);
        Step();
        Assert.False(coins.active);
        Assert.True(Drag.isGrabbing);
        // The two impacts differ in Hit's third argument: 1.9 stays below requiredSpeed 2 and the
        // bank survives, still grabbed, while 2 breaks it.
        bank.SendMessage("OnCollisionEnter", Hit(bank.collider, null, new Vector3(0, 1.9f, 0)));
        Step();
        Assert.True(bank && Drag.isGrabbing);

        // The velocity given to the bank before the breaking hit is passed on to the freed coins,
        // which also take the bank's position.
        bank.rigidbody.velocity = new Vector3(1, 0, 0);
        bank.SendMessage("OnCollisionEnter", Hit(bank.collider, null, new Vector3(0, 2, 0)));
        Assert.False(Drag.isGrabbing);
        Assert.True(coins.active);
        Assert.Equal(bank.transform.position, coins.transform.position);
        Assert.Equal(new Vector3(1, 0, 0), coins.rigidbody.velocity);
        // The bank is gone only after the next step, when Unity's object bool gives false, and the
        // break sound has played once.
        Step();
        Assert.False(bank);
        Assert.Single(Playing(breakable.breakSound.audio.clip));
    }

    [Fact]
    public void SmallBehavioursFollowSpinHideFlickerAndWave()
    {
        // An offset one unit ahead with a fixed height of 3 should land at (0, 3, 1) for a player
        // at x 0, z 0 facing +z.
        var follow = Make("Lantern").AddComponent<FollowPlayer>();
        follow.localOffset = new Vector3(0, 0, 1);
        follow.staticHeight = true;
        follow.height = 3;
        var spinner = Make("Fan").AddComponent<Spinner>();
        spinner.rotateSpeed = 90;
        GameObject hidden = Make("Hidden");
        GameObject child = Make("Child", Vector3.zero, hidden.transform);
        hidden.AddComponent<DeactivateOnStartup>().kidsToo = true;
        var fire = Make("Fire").AddComponent<FireFlicker>();
        // With start and die times of 0.1 s, three steps give intensity 0.6 (0.06 / 0.1 with
        // 0.02-second steps) and six give the full 1; six steps after Extinguish the light is off,
        // and Kindle enables it without a step.
        fire.startTime = fire.dieTime = 0.1f;
        var flag = Make("Flag").AddComponent<Flag>();
        InteractiveCloth cloth = Make("Cloth", Vector3.zero, flag.transform).AddComponent<InteractiveCloth>();
        Step(3);
        Assert.Equal(new Vector3(0, 3, 1), follow.transform.position);
        // The yaw of 5.4 degrees is rotateSpeed 90 times three 0.02-second steps.
        Assert.Equal(Quaternion.Euler(10, 5.4f, 0), spinner.transform.rotation);
        // kidsToo makes the startup deactivation reach the child as well.
        Assert.False(hidden.active || child.active);
        Assert.Equal(0.6f, fire.light.intensity, 3);
        Step(3);
        Assert.Equal(1, fire.light.intensity, 3);
        fire.Extinguish();
        Step(6);
        Assert.False(fire.light.enabled);
        fire.Kindle();
        Assert.True(fire.light.enabled);
        // SetWind passes the vector straight on to the child cloth's externalAcceleration.
        flag.SetWind(Vector3.one);
        Assert.Equal(Vector3.one, cloth.externalAcceleration);
    }

    [Fact]
    public void ItemFindsItsPrimaryBodyPoseJointsShadowsAndVisibility()
    {
        // A collection of two pieces of mass 2 and 3 ahead of the player at z 3, and a lamp behind
        // at z -3 whose only body is a jointed shade.
        GameObject set = Make("Chess set", new Vector3(0, 1.6f, 3));
        foreach (float mass in new[] { 2f, 3f })
            Make("Piece", set.transform.position, set.transform).AddComponent<Rigidbody>().mass = mass;
        set.AddComponent<MeshRenderer>();
        Item collection = set.AddComponent<Item>();
        collection.collection = true;
        GameObject lamp = Make("Lamp", new Vector3(0, 1.6f, -3));
        Rigidbody shade = Make("Shade", new Vector3(0, 2, -3), lamp.transform).AddComponent<Rigidbody>();
        shade.gameObject.AddComponent<FixedJoint>();
        lamp.AddComponent<MeshRenderer>();
        Item single = lamp.AddComponent<Item>();
        // Fast quality turns item shadows off on the first step.
        QualitySettings.currentLevel = QualityLevel.Fast;
        Step();
        // The heaviest child becomes the primary body, and massRef sums all of them: 2 + 3 = 5.
        Assert.Equal(3, collection.primaryRigidbody.mass);
        Assert.Equal(5, collection.massRef);
        Assert.Same(shade, single.primaryRigidbody);
        // The lamp item's originalPosition comes from its primary body, the shade at y 2, not from
        // the lamp at 1.6.
        Assert.Equal(new Vector3(0, 2, -3), single.originalPosition);
        Assert.True(single.HasJoint() && !collection.HasJoint());
        Assert.False(set.renderer.castShadows);
        // Disabling and re-enabling the item makes it read Good quality and turn shadows back on
        // without a step.
        QualitySettings.currentLevel = QualityLevel.Good;
        collection.enabled = false;
        collection.enabled = true;
        Assert.True(set.renderer.castShadows);
        // The set at z 3 counts as visible and the lamp at z -3, behind the player, does not.
        Assert.True(collection.IsVisible() && !single.IsVisible());
        // An item with no rigidbody at all logs a message naming the primary rigidbody.
        Assert.Contains("primary rigidbody", Logged(() => { Make("Empty").AddComponent<Item>(); Step(); }));
    }
}
