/*
 * Exercises the objects that answer an Event message or a direct call: blackouts, flashlight
 * control, doors and their openers, light switches, lightning and weather, sounds, animation,
 * joints, pushes and flashbacks, and, in a separate class, a deadly impact that changes the scene.
 * Tests build each responder with Make, send Event (mostly with -1) or Interact through
 * SendMessage, advance time with Step, and check lights, States values, sounds from Playing, and
 * the player rig. Shared helpers build a switch with one lamp, a hinged door, and a WeatherMan
 * with a sun light.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ResponderTests : RigTest
{
    /// <summary>
    /// The lamp is a child of the switch at the same position, so lights[0] is its only light.
    /// </summary>
    static LightSwitch Switch(string name, Vector3 position)
    {
        LightSwitch lightSwitch = Make(name, position).AddComponent<LightSwitch>();
        lightSwitch.lights.Add(Make(name + " lamp", position, lightSwitch.transform).AddComponent<Light>());
        return lightSwitch;
    }

    // A door frame with its leaf on a hinge, in front of the player.
    static Door MakeDoor(float z = 0.8f)
    {
        // The Door sits on the frame, and the body, the hinge opening up to 90 and the collider
        // sit on the leaf; later tests reach the leaf as door.item.primaryRigidbody.
        GameObject frame = Make("Door", new Vector3(0, 1.6f, z));
        GameObject leaf = Make("Leaf", frame.transform.position, frame.transform);
        leaf.AddComponent<Rigidbody>();
        leaf.AddComponent<HingeJoint>().limits = new JointLimits { max = 90 };
        leaf.AddComponent<BoxCollider>().size = new Vector3(1, 2, 0.1f);
        return frame.AddComponent<Door>();
    }

    static WeatherMan Weather()
    {
        // The sun is a child light, which the weather test later finds with
        // GetComponentInChildren.
        GameObject go = Make("WeatherMan");
        Make("Sun", Vector3.zero, go.transform).AddComponent<Light>();
        return go.AddComponent<WeatherMan>();
    }

    [Fact]
    public void BlackoutPutsTheFarthestLightOutFirstThenShowsTheFlashlight()
    {
        // Lamps at z 2 and z 9; the event puts the farther one out at once and the nearer one
        // after secondsBetweenLightOut 0.1, within six steps.
        LightSwitch near = Switch("Near", new Vector3(0, 1, 2)), far = Switch("Far", new Vector3(0, 1, 9));
        var blackout = Make("Blackout").AddComponent<Blackout>();
        blackout.secondsBetweenLightOut = 0.1f;
        blackout.spawnFlashlight = true;
        blackout.flashlight = Make("Flashlight").transform;
        blackout.flashlightClick = new AudioClip { length = 1 };
        GameObject bulb = Make("Bulb", Vector3.zero, blackout.flashlight);
        bulb.active = blackout.flashlight.gameObject.active = false;
        Step();
        blackout.SendMessage("Event", -1);
        Assert.True(far.dead && !far.lights[0].enabled && !near.dead);
        Step(6);
        Assert.True(near.dead && !near.lights[0].enabled);
        // The Blackout state turns 1 only six steps after the last light; the flashlight's bulb
        // shows up later, within 55 steps, with a single click.
        Assert.Equal(0, States.GetValue("Blackout"));
        Step(6);
        Assert.Equal(1, States.GetValue("Blackout"));
        Assert.False(bulb.active);
        Step(55);
        Assert.True(bulb.active && blackout.flashlight.gameObject.active);
        Assert.Single(Playing(blackout.flashlightClick));

        // KillImmediate puts out even a light revived after the blackout, without a step.
        near.Revive();
        blackout.KillImmediate();
        Assert.False(near.lights[0].enabled);
    }

    [Fact]
    public void FlashlightIsDisabledForAWhileOrToggledForGood()
    {
        Aim aim = Helper.COMPONENTS_Aim;
        aim.wantsToBeEnabled = aim.light.enabled = true;
        var disable = Make("Disable").AddComponent<DisableFlashlight>();
        disable.timeDisabled = 0.1f;
        Step();
        // Flashlight is pressed during the disabled 0.1 s: the press does nothing, and six steps
        // later the light and toggling are both back.
        disable.SendMessage("Event", -1);
        Input.SetButton("Flashlight", true);
        Step();
        Assert.False(aim.light.enabled || aim.canToggleLight);
        Step(6);
        Assert.True(aim.light.enabled && aim.canToggleLight);

        // Each event flips the flashlight for good, together with States[3]: first off and false,
        // then on and true.
        var toggle = Make("Toggle").AddComponent<ToggleFlashlightPerm>();
        toggle.SendMessage("Event", -1);
        Assert.False(aim.canToggleLight || aim.light.enabled || States.states[3].ValueBool);
        toggle.SendMessage("Event", -1);
        Assert.True(aim.canToggleLight && aim.light.enabled && States.states[3].ValueBool);
    }

    [Fact]
    public void DoorOpenerUnlocksAndOpensOrLocksAndCloses()
    {
        // A locked door at z 5 with its hinge limit turned to -90. With unlocks and opens set, the
        // event unlocks it and swings it until isOpening ends, capped at fifty steps.
        Door door = MakeDoor(5);
        door.GetComponentInChildren<HingeJoint>().limits = new JointLimits { max = -90 };
        door.closeSound = new AudioClip { length = 9 };
        door.locked = true;
        var opener = door.gameObject.AddComponent<DoorOpener>();
        opener.door = door;
        opener.unlocks = opener.opens = true;
        opener.openAngle = 30;
        opener.force = 50;
        Step();
        opener.SendMessage("Event", -1);
        for (int i = 0; i < 50 && door.isOpening; i++) Step();
        Transform leaf = door.item.primaryRigidbody.transform;
        Assert.False(door.locked || door.closed || door.isOpening);
        // The leaf must end between 30 and 60 degrees from the frame's forward, at least
        // openAngle, and no close sound plays.
        Assert.InRange(Vector3.Angle(door.transform.forward, leaf.forward), 30, 60);
        Assert.Empty(Playing(door.closeSound));

        // Switched to locks and closes, the same event locks the door and starts closing it at
        // once.
        opener.unlocks = opener.opens = false;
        opener.locks = opener.closes = true;
        opener.SendMessage("Event", -1);
        Assert.True(door.locked && door.isClosing);
    }

    [Fact]
    public void GrabbingTheDoorOpensItAndReleasingItShutClosesIt()
    {
        var weather = Weather();
        Door door = MakeDoor();
        door.openSound = new AudioClip { length = 1 };
        door.closeSound = new AudioClip { length = 1 };
        door.slamSound = new AudioClip { length = 1 };
        door.openedSoundVolume = 1;
        // cursedOpen and overrideSoundWithWeather tie the door to the Poltergeist and the
        // WeatherMan; after the first step the WeatherMan's audio list holds exactly the door's
        // source.
        door.cursedOpen = door.overrideSoundWithWeather = true;
        door.gameObject.AddComponent<AudioSource>();
        weather.clear.windStrength = 2;
        door.curtains = new[] { Make("Curtain").AddComponent<InteractiveCloth>() };
        Step();
        Assert.Equal(new List<AudioSource> { door.audio }, weather.audios);
        // Grabbing opens the door within three steps: the leaf's FixedJoint is gone, the open
        // sound plays once at a volume strictly between 0 and 1, the curtain gets wind strength 2
        // along +z, and the Poltergeist gets increasePower 1.
        Input.SetButton("PickUp", true);
        Step(3);
        Assert.False(door.closed);
        Assert.Null(door.item.primaryRigidbody.GetComponent<FixedJoint>());
        Assert.Single(Playing(door.openSound));
        Assert.InRange(door.audio.volume, 0.01f, 0.99f);
        Assert.Equal(new Vector3(0, 0, 2), door.curtains[0].externalAcceleration);
        Assert.Equal(1, Helper.COMPONENTS_Poltergeist.increasePower);

        // Letting go shuts it within three steps: the FixedJoint comes back, close and slam sounds
        // play once each, and increasePower returns to 0.
        Input.SetButton("PickUp", false);
        Step(3);
        Assert.True(door.closed);
        Assert.NotNull(door.item.primaryRigidbody.GetComponent<FixedJoint>());
        Assert.Single(Playing(door.closeSound));
        Assert.Single(Playing(door.slamSound));
        Assert.Equal(0, Helper.COMPONENTS_Poltergeist.increasePower);

        // A locked door answers Interact with cantOpenSound.
        door.cantOpenSound = new AudioClip { length = 1 };
        door.locked = true;
        door.SendMessage("Interact");
        Assert.Single(Playing(door.cantOpenSound));

        // A plain door with no sounds or curse, given the same curtain, still passes the wind on
        // when it is opened.
        Object.DestroyImmediate(door.gameObject);
        Door bare = MakeDoor();
        bare.curtains = door.curtains;
        Step();
        Input.SetButton("PickUp", true);
        Step(3);
        Assert.Equal(new Vector3(0, 0, 2), bare.curtains[0].externalAcceleration);
    }

    [Fact]
    public void EnableGameObjectSwitchesItsTarget()
    {
        var enable = Make("Switcher").AddComponent<EnableGameObject>();
        // Here gameObject is the target that Event switches, Ghost, read back through the same
        // field; the first event enables it, and after effect is set to Disable the next one
        // deactivates it.
        enable.gameObject = Make("Ghost");
        enable.gameObject.active = false;
        enable.SendMessage("Event", -1);
        Assert.True(enable.gameObject.active);
        enable.effect = EnableGameObject.enabledisable.Disable;
        enable.SendMessage("Event", -1);
        Assert.False(enable.gameObject.active);
    }

    [Fact]
    public void FogFadeOutFadesThenGivesControlBack()
    {
        var fade = Make("Fade").AddComponent<FogFadeOut>();
        // The curves run over 0.2 s: fog start 10 to 20, volume 1 to 0, pitch 1 to 2. Five steps,
        // 0.1 s, land midway: fog about 15, pitch about 1.5.
        fade.fogStartDistance = new AnimationCurve(new Keyframe(0, 10), new Keyframe(0.2f, 20));
        fade.soundVolume = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.2f, 0));
        fade.soundPitch = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.2f, 2));
        // The walker is off before the fade and stays off during it.
        Helper.COMPONENTS_Walker.enabled = false;
        Step();
        fade.SendMessage("Event", -1);
        Step(5);
        GlobalFog fog = Head.GetComponent<GlobalFog>();
        Assert.InRange(fog.startDistance, 14, 16);
        Assert.InRange(fade.audio.pitch, 1.4f, 1.6f);
        Assert.False(Helper.COMPONENTS_Walker.enabled);
        // Once the fade is over, control comes back with body rotation locked and frozen and the
        // player turned to 90 degrees, and angular velocity no longer turns it.
        Step(10);
        Assert.True(Helper.COMPONENTS_Walker.enabled && Helper.COMPONENTS_PlayerPhysics.lockBodyRotation);
        Assert.Equal(RigidbodyConstraints.FreezeRotation, Player.rigidbody.constraints);
        Assert.Equal(90, Player.transform.eulerAngles.y, 2);
        Player.rigidbody.angularVelocity = Vector3.one;
        Step();
        Assert.Equal(90, Player.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void LightningFlashesAlongTheCurveThenThunders()
    {
        var weather = Weather();
        // The curve peaks at 1 at 0.1 s and ends at 0.2 s, so five steps sit at the peak.
        weather.clear.ambientColor = new Color(0.1f, 0.1f, 0.1f);
        var blast = Make("Lightning").AddComponent<LightningBlast>();
        blast.lightning = new[] { Make("Flash", new Vector3(4, 0, 0)).AddComponent<Light>() };
        blast.lightningTime = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.1f, 1), new Keyframe(0.2f, 0));
        blast.lightPower = 2;
        blast.ambientLightPower = 1;
        blast.thunderDelay = 0.05f;
        blast.thunder = new AudioClip { length = 1 };
        blast.hiddenScream = true;
        blast.scream = new AudioClip { length = 1 };
        Renderer window = Make("Window").AddComponent<MeshRenderer>();
        window.material = new Material();
        blast.texturesToChange = new[] { window };
        Step();
        Assert.False(blast.lightning[0].enabled);
        blast.SendMessage("Event", -1);
        // At the peak the flash is near lightPower 2, ambient red rises from 0.1 to near 1, the
        // window's _ratio is high, thunder has played after its 0.05 s delay, and the hidden
        // scream plays at the flash's position.
        Step(5);
        Assert.True(blast.lightning[0].enabled);
        Assert.InRange(blast.lightning[0].intensity, 1.5f, 2);
        Assert.InRange(RenderSettings.ambientLight.r, 0.85f, 1.1f);
        Assert.InRange(window.material.GetFloat("_ratio"), 0.75f, 1);
        Assert.Single(Playing(blast.thunder));
        Assert.Equal(new Vector3(4, 0, 0), Playing(blast.scream).Single().transform.position);
        // Fifteen steps in, past the curve's end, the flash is off.
        Step(10);
        Assert.False(blast.lightning[0].enabled);
    }

    [Fact]
    public void PlaySoundComponentsPlayAtTheirPosition()
    {
        var clip = Make("Clip").AddComponent<PlaySoundClip>();
        clip.soundClip = new AudioClip { length = 1 };
        clip.soundPosition = new Vector3(1, 2, 3);
        clip.soundPitch = 0.5f;
        GameObject template = Make("Creak");
        template.active = false;
        var prefab = template.AddComponent<SoundPrefab>();
        var wood = new AudioClip { length = 1 };
        // Slot 0 holds null and slot 1 the wood clip; the Wood material must pick the wood clip
        // for the last assertion to hold.
        prefab.materialSounds.AddRange(new[] { null, wood });
        var fromPrefab = clip.gameObject.AddComponent<PlaySoundPrefab>();
        fromPrefab.soundPrefab = prefab;
        fromPrefab.soundPosition = new Vector3(3, 2, 1);
        fromPrefab.soundMaterial = SoundPrefab.Materials.Wood;
        // One Event reaches both sound components on the object, since SendMessage calls the
        // method on every component of it.
        clip.SendMessage("Event", -1);
        Step();
        AudioSource played = Playing(clip.soundClip).Single();
        Assert.Equal(new Vector3(1, 2, 3), played.transform.position);
        Assert.Equal(0.5f, played.pitch);
        Assert.Equal(new Vector3(3, 2, 1), Playing(wood).Single().transform.position);
    }

    [Fact]
    public void PushDownStairsTakesControlThenPushes()
    {
        // Event is sent here without an argument. Each one adds the same push: the z speed after
        // the second is twice that after the first, within four decimals, and the player loses
        // walking control, the rotation lock and every constraint.
        var push = Make("Stairs").AddComponent<PushDownStairs>();
        push.force = new Vector3(0, 0, 50);
        Helper.COMPONENTS_PlayerPhysics.lockBodyRotation = true;
        Player.rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        push.SendMessage("Event");
        Step();
        float first = Player.rigidbody.velocity.z;
        push.SendMessage("Event");
        Step();
        Assert.False(Helper.COMPONENTS_Walker.enabled || Helper.COMPONENTS_PlayerPhysics.lockBodyRotation);
        Assert.Equal(RigidbodyConstraints.None, Player.rigidbody.constraints);
        Assert.True(first > 0);
        Assert.Equal(2 * first, Player.rigidbody.velocity.z, 4);
    }

    [Fact]
    public void RemoveJointDestroysOneOrAllJointsAfterTheDelay()
    {
        GameObject chandelier = Make("Chandelier");
        var remove = chandelier.AddComponent<RemoveJoint>();
        remove.joint = chandelier.AddComponent<HingeJoint>();
        Joint chain = Make("Chain", Vector3.zero, chandelier.transform).AddComponent<SpringJoint>();
        // With a 0.05 s delay the hinge survives one step and is gone three steps later, while the
        // chain's spring joint on the child stays.
        remove.timeDelay = 0.05f;
        remove.SendMessage("Event", -1);
        Step();
        Assert.True(remove.joint && chain);
        Step(3);
        Assert.False(remove.joint);
        Assert.True(chain);

        // With detachAll, the new FixedJoint and the child's spring joint both go within four
        // steps.
        remove.joint = chandelier.AddComponent<FixedJoint>();
        remove.detachAll = true;
        remove.SendMessage("Event", -1);
        Step(4);
        Assert.False(remove.joint || chain);
    }

    [Fact]
    public void LightSwitchTogglesItsLightsStateAndTarget()
    {
        LightSwitch lightSwitch = Switch("Switch", new Vector3(0, 1, 3));
        // switchRotate 20 leaves the switch at x 340 degrees, a turn of -20, and the flip sound
        // plays at pitch 0.8 as the light goes off.
        lightSwitch.switchRotate = 20;
        lightSwitch.flipSound = new AudioClip { length = 1 };
        lightSwitch.connectedToState = true;
        lightSwitch.connectedState = 2;
        // With sendOnlyOnce, a later Event and a collision leave the angle at 340 and the target
        // with one event.
        lightSwitch.sendEventTo = Make("Target");
        lightSwitch.sendOnlyOnce = true;
        Recorder target = lightSwitch.sendEventTo.AddComponent<Recorder>();
        lightSwitch.SendMessage("Interact");
        Step();
        Assert.False(lightSwitch.lights[0].enabled);
        Assert.True(States.states[2].ValueBool);
        Assert.Equal(340, lightSwitch.transform.eulerAngles.x, 2);
        Assert.Equal(0.8f, Playing(lightSwitch.flipSound).Single().pitch);
        lightSwitch.SendMessage("Event", -1);
        lightSwitch.SendMessage("OnCollisionEnter", new Collision());
        Assert.Equal(340, lightSwitch.transform.eulerAngles.x, 2);
        Assert.Single(target.events);

        // States[2] read true while the light was off; SetLights with on set turns the light back
        // on and the state to false.
        var set = Make("Setter").AddComponent<SetLights>();
        set.lightSwitch = lightSwitch;
        set.on = true;
        set.SendMessage("Event", -1);
        Assert.True(lightSwitch.lights[0].enabled);
        Assert.False(States.states[2].ValueBool);
    }

    [Fact]
    public void LightSwitchFlickersDiesOnceAndRevives()
    {
        LightSwitch lightSwitch = Switch("Switch", new Vector3(0, 1, 3));
        lightSwitch.lights[0].intensity = 2;
        // A flicker curve from 1 to 0 over 0.2 s on a light of intensity 2; six steps in, it is
        // flickering at about 1.
        lightSwitch.flicker = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.2f, 0));
        lightSwitch.deathSound = new AudioClip { length = 1 };
        lightSwitch.StartCoroutine(lightSwitch.Flicker());
        Step(6);
        Assert.True(lightSwitch.flickering);
        Assert.InRange(lightSwitch.lights[0].intensity, 0.9f, 1.1f);
        // Killing twice plays the death sound once; while dead, Interact does not turn the light
        // on, and Revive does at once.
        lightSwitch.Kill();
        lightSwitch.Kill();
        Assert.Single(Playing(lightSwitch.deathSound));
        lightSwitch.SendMessage("Interact");
        Assert.False(lightSwitch.lights[0].enabled);
        lightSwitch.Revive();
        Assert.True(lightSwitch.lights[0].enabled && !lightSwitch.dead);
        // Ten more steps carry the flicker past the curve's end, and it stops.
        Step(10);
        Assert.False(lightSwitch.flickering);
    }

    [Fact]
    public void SetWeatherFadesToTheWeatherAndSwapsTheSkybox()
    {
        var weather = Weather();
        weather.rainy.directionalColor = new Color(0.2f, 0.3f, 0.4f);
        weather.rainy.fogAmount = 0.5f;
        weather.rainy.windowSound = new AudioClip { length = 9 };
        weather.rainy.skybox = new Material();
        weather.clear.particles = Make("Dust").AddComponent<ParticleEmitter>();
        weather.rainy.particles = Make("Rain").AddComponent<ParticleEmitter>();
        // Clear's dust starts enabled and rainy's rain disabled.
        weather.rainy.particles.enabled = false;
        AudioSource window = Make("Window").AddComponent<AudioSource>();
        var set = weather.gameObject.AddComponent<SetWeather>();
        set.weather = WeatherMan.WeatherTypes.rainy;
        Step();
        // The window source is registered after the first step; the event then sets Weather to 2,
        // plays the rainy window sound on it and stops both particle sets at once.
        weather.audios.Add(window);
        set.SendMessage("Event", -1);
        Assert.Equal(2, States.GetValue("Weather"));
        Assert.True(window.isPlaying && window.clip == weather.rainy.windowSound);
        Assert.False(weather.clear.particles.enabled || weather.rainy.particles.enabled);
        // The skybox swaps one step later while the sun's colour is still fading; forty more
        // steps, with 0.5 passed as Step's second argument, finish the fade, set fog density to
        // 0.5 and start the rain.
        Step();
        Assert.Same(weather.rainy.skybox, Head.GetComponent<Skybox>().material);
        Light sun = weather.GetComponentInChildren<Light>();
        Assert.NotEqual(weather.rainy.directionalColor, sun.color);
        Step(40, 0.5f);
        Assert.Equal(weather.rainy.directionalColor, sun.color);
        Assert.Equal(0.5f, RenderSettings.fogDensity);
        Assert.True(weather.rainy.particles.enabled);
    }

    [Fact]
    public void StartAnimationPlaysTheClipAtItsSpeedUnlessPlaying()
    {
        Animation target = Make("Clock").AddComponent<Animation>();
        var start = target.gameObject.AddComponent<StartAnimation>();
        start.target = target;
        start.specificAnimation = new AnimationClip { length = 1 };
        start.animationSpeed = 2;
        // The first event plays specificAnimation at speed 2; a second one while it plays leaves a
        // single state at speed 2, ignoring the new speed 3.
        start.SendMessage("Event", -1);
        Assert.True(target.isPlaying);
        Assert.Same(start.specificAnimation, target.clip);
        start.animationSpeed = 3;
        start.SendMessage("Event", -1);
        Assert.Equal(new[] { 2f }, target.Cast<AnimationState>().Select(s => s.speed));
    }

    [Fact]
    public void FlashbackAdoptsAndResetsThingsAndPlays()
    {
        // The chair under Room, with a kinematic child leg, is remembered at (1, 0, 1);
        // remembering it twice keeps one entry.
        GameObject chair = Prop("Chair", new Vector3(1, 0, 1));
        GameObject room = Make("Room");
        chair.transform.parent = room.transform;
        Rigidbody leg = Make("Leg", Vector3.zero, chair.transform).AddComponent<Rigidbody>();
        leg.isKinematic = true;
        var flashback = Make("Flashback").AddComponent<Flashback1>();
        flashback.thingsToAnimate.Add(chair.transform);
        flashback.gameObject.AddComponent<Animation>().clip = new AnimationClip { length = 5 };
        flashback.Remember(new[] { chair.transform }, false);
        flashback.Remember(new[] { chair.transform }, false);
        Assert.Single(flashback.thingsToReset);
        // After the chair moves, the Flashback event puts it back at (1, 0, 1) under the
        // Flashback, kinematic, with the animation playing and the player's mass at 0.001.
        chair.transform.position = new Vector3(4, 0, 4);
        Step();
        flashback.SendMessage("Event");
        Assert.Equal(new Vector3(1, 0, 1), chair.transform.position);
        Assert.Same(flashback.transform, chair.transform.parent);
        Assert.True(chair.rigidbody.isKinematic && flashback.animation.isPlaying);
        Assert.Equal(0.001f, Player.rigidbody.mass);
        // Ending and returning all makes Room the parent again and the chair's body non-kinematic,
        // while the leg stays kinematic as before, and the player's mass goes to 0.2.
        flashback.SendMessage("EndFlashback");
        flashback.ReturnAllToParents();
        Assert.Same(room.transform, chair.transform.parent);
        Assert.True(!chair.rigidbody.isKinematic && leg.isKinematic);
        Assert.Equal(0.2f, Player.rigidbody.mass);
        // Forget drops the chair from thingsToReset.
        flashback.Forget(new[] { chair.transform });
        Assert.Empty(flashback.thingsToReset);
    }

    [Fact]
    public void FlashbackAnimationEventsWorkTheDoorLightsAndSound()
    {
        var flashback = Make("Flashback").AddComponent<Flashback1>();
        flashback.door = MakeDoor(5);
        flashback.door.locked = true;
        flashback.lightswitch = Switch("One", Vector3.zero);
        flashback.lightswitch2 = Switch("Two", Vector3.zero);
        flashback.lockEditorMovement = true;
        Step();
        // Animation events: OpenDoor unlocks and opens the locked door, and LightsOff and
        // LightsOff2 put out each switch, leaving the first light at shadowStrength 1.
        foreach (string e in new[] { "OpenDoor", "LightsOff", "LightsOff2" }) flashback.SendMessage(e);
        Assert.False(flashback.door.locked || flashback.lightswitch.lights[0].enabled || flashback.lightswitch2.lights[0].enabled);
        Assert.True(flashback.door.isOpening);
        Assert.Equal(1, flashback.lightswitch.lights[0].shadowStrength);
        flashback.SendMessage("LightsOn");
        flashback.SendMessage("LightsOn2");
        Assert.True(flashback.lightswitch.lights[0].enabled && flashback.lightswitch2.lights[0].enabled);
        var clip = new AudioClip { length = 1 };
        // PlaySound plays the clip passed as its argument once.
        flashback.SendMessage("PlaySound", clip);
        Assert.Single(Playing(clip));
        // lockEditorMovement pulls the Flashback back to the origin on the next step.
        flashback.transform.position = new Vector3(3, 0, 0);
        Step();
        Assert.Equal(Vector3.zero, flashback.transform.position);
    }
}

/// <summary>
/// xUnit runs the tests of one named collection one after another, never in parallel with each
/// other.
/// </summary>
[Collection("SceneChange")]
public class SceneChangeTests : RigTest
{
    [Fact]
    public void AHardEnoughImpactChangesTheScene()
    {
        // An impact of magnitude 9 on the player's collider is below deathImpactMagnitude 10 and
        // leaves the level name unchanged; 10 loads Credits, after which no Player object is
        // found.
        var death = Make("Chandelier").AddComponent<Death>();
        death.deathImpactMagnitude = 10;
        death.SendMessage("OnCollisionEnter", Hit(PlayerCollider, null, new Vector3(0, 9, 0)));
        Assert.Equal("", Application.loadedLevelName);
        death.SendMessage("OnCollisionEnter", Hit(PlayerCollider, null, new Vector3(0, 10, 0)));
        Assert.Equal("Credits", Application.loadedLevelName);
        Assert.Null(GameObject.Find("Player"));
    }
}
