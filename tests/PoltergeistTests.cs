/*
 * Exercises the Poltergeist's anger and the things that feed or act on it: reporting and forgiving
 * mistakes, cooling, eruption, the random angry actions, haunted objects, lifts, and possession
 * that moves between tagged props. Every test reaches the same Poltergeist through Helper and sets
 * its tuning fields directly, and most then zero or clear the levels, rates and item lists they
 * raised before returning. Mistakes are tied to a transform, and forgiving the same amount for
 * that transform removes them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PoltergeistTests : RigTest
{
    static Poltergeist Rosalie { get { return Helper.COMPONENTS_Poltergeist; } }

    /// <summary>
    /// A two-key curve from `from` at time 0 to `to` at time 1; equal ends give a constant, as in
    /// Line(100, 100).
    /// </summary>
    static AnimationCurve Line(float from, float to)
    {
        return new AnimationCurve(new Keyframe(0, from), new Keyframe(1, to));
    }

    [Fact]
    public void AngerRisesWithMistakesAndErupts()
    {
        Recorder recorder = Rosalie.gameObject.AddComponent<Recorder>();
        Haunted mirror = Make("Mirror", new Vector3(0, 1, 40)).AddComponent<Haunted>();
        // With one second to eruption, a mistake of power 2 brings anger to about 0.4 after ten
        // steps, the centre of the checked window (2 × 10 × 0.02); the head's vignetting and fog
        // move with it.
        Rosalie.secondsToEruption = 1;
        Rosalie.angerShader = Line(0, 1);
        Step();
        Rosalie.ReportMistake(2, mirror.transform);
        Step(10);
        Assert.InRange(Rosalie.anger, 0.35f, 0.45f);
        Assert.InRange(Head.GetComponent<Vignetting>().intensity, 0.2f, 0.25f);
        Assert.InRange(Head.GetComponent<GlobalFog>().startDistance, 3.9f, 3.95f);
        // Twenty more steps reach eruption: the recorder gets one event carrying the Poltergeist,
        // anger and increasePower both drop to zero, and the mirror's Haunted is switched off.
        Step(20);
        Assert.Equal(new List<object> { Rosalie }, recorder.events);
        Assert.Equal(0, Rosalie.anger + Rosalie.increasePower);
        Assert.False(mirror.enabled);
        // Puts back the eruption time and removes the recorder from the shared Poltergeist.
        Rosalie.secondsToEruption = 30;
        Object.DestroyImmediate(recorder);
    }

    [Fact]
    public void AngerCoolsOnlyWhenEveryMistakeIsForgivenAndAngryActionsRun()
    {
        // Every angry action runs at full strength: bump power 100, flicker chance 1, action rate
        // 0.1, with bumps allowed up to level 1.
        Rosalie.coolSpeed = 1;
        Rosalie.bumpItem.maxLevel = 1;
        Rosalie.angerBumpPower = Line(100, 100);
        Rosalie.angerFlickerChance = Line(1, 1);
        Rosalie.angerActionRate = Line(0.1f, 0.1f);
        GameObject vase = Prop("Vase", new Vector3(0, 1.6f, 3)), jar = Prop("Jar", new Vector3(0.3f, 1.6f, 3));
        foreach (GameObject item in new[] { vase, jar })
        {
            item.AddComponent<MeshRenderer>();
            item.AddComponent<Item>();
        }
        Make("Curtain", new Vector3(0.5f, 1.6f, 3)).AddComponent<InteractiveCloth>().gameObject.AddComponent<MeshRenderer>();
        LightSwitch lamp = Make("Lamp", new Vector3(1, 1, 1)).AddComponent<LightSwitch>();
        lamp.flicker = Line(1, 1);
        Step();
        // Two mistakes on the vase, 1 and 0.1, but only 1 is forgiven, so one stays open and anger
        // does not cool.
        Rosalie.ReportMistake(1, vase.transform);
        Rosalie.ReportMistake(0.1f, vase.transform);
        Rosalie.ForgiveMistake(1, vase.transform);
        // After twenty steps the lamp flickers, both items were bumped upward, and anger is still
        // above zero.
        Step(20);
        Assert.True(lamp.flickering);
        Assert.True(vase.rigidbody.velocity.y > 0 && jar.rigidbody.velocity.y > 0);
        Assert.True(Rosalie.anger > 0);
        Rosalie.flipLight.maxLevel = 1;
        int flips = 0;
        // Ten random actions with flipLight allowed must choose it at least once.
        for (int i = 0; i < 10; i++)
        {
            Rosalie.RandomAction();
            if (Rosalie.chosenAction == Rosalie.flipLight) flips++;
        }
        Assert.True(flips > 0);
        // Forgiving the remaining 0.1 clears every mistake; cooling at coolSpeed 1 for five
        // 0.02-second steps then takes anger from 0.5 to 0.4.
        Rosalie.ForgiveMistake(0.1f, vase.transform);
        Rosalie.anger = 0.5f;
        Step(5);
        Assert.Equal(0.4f, Rosalie.anger, 3);
        // Turns the actions and cooling back off and replaces the flicker curve with an empty one.
        Rosalie.bumpItem.maxLevel = Rosalie.flipLight.maxLevel = Rosalie.coolSpeed = 0;
        Rosalie.angerFlickerChance = new AnimationCurve();
    }

    [Fact]
    public void TidyUpPutsUnseenItemsHomeAndRandomActionFlipsALight()
    {
        // The chair's position is taken as home on the first step; it is then moved two units, and
        // after twenty steps in availableItems it is back at (0, 1, -5), behind the player.
        GameObject chair = Prop("Chair", new Vector3(0, 1, -5));
        Item item = chair.AddComponent<Item>();
        Step();
        chair.transform.position = new Vector3(2, 1, -5);
        Rosalie.availableItems.Add(item);
        Step(20);
        Rosalie.availableItems.Clear();
        Assert.Equal(new Vector3(0, 1, -5), chair.transform.position);

        LightSwitch lamp = Make("Lamp").AddComponent<LightSwitch>();
        lamp.lights.Add(lamp.gameObject.AddComponent<Light>());
        // With flipLight the only allowed action and anger at 0.5, RandomAction picks it and the
        // lamp's light goes off at once.
        Rosalie.flipLight.maxLevel = 1;
        Rosalie.anger = 0.5f;
        Rosalie.RandomAction();
        Assert.Same(Rosalie.flipLight, Rosalie.chosenAction);
        Assert.False(lamp.lights[0].enabled);
        Rosalie.flipLight.maxLevel = 0;

        // Six cups in both item lists; each hostile throw action, enabled on its own, must set
        // exactly one cup moving. Velocities are cleared first so the check counts only that
        // throw.
        var cups = new List<Item>();
        for (int i = 0; i < 6; i++) cups.Add(Prop("Cup", new Vector3(i, 1, 3)).AddComponent<Item>());
        Step();
        Rosalie.lightItems.AddRange(cups);
        Rosalie.heavyItems.AddRange(cups);
        foreach (Poltergeist.Action hostile in new[] { Rosalie.throwItemHostile, Rosalie.throwHeavyHostile })
        {
            foreach (Item cup in cups) cup.rigidbody.velocity = Vector3.zero;
            hostile.maxLevel = 1;
            Rosalie.anger = 0.5f;
            Rosalie.RandomAction();
            hostile.maxLevel = 0;
            Assert.Single(cups, cup => cup.rigidbody.velocity != Vector3.zero);
        }
        Rosalie.lightItems.Clear();
        Rosalie.heavyItems.Clear();
    }

    [Fact]
    public void HauntedReportsWhileCloseGlowsAndForgivesWhenCalm()
    {
        // The doll at z 2 is inside radius 3, so within five steps it reports angerMultiplier 2 as
        // increasePower, lists itself among angryParts and glows.
        Haunted doll = Make("Doll", new Vector3(0, 1, 2)).AddComponent<Haunted>();
        doll.reactsToBeingClose = true;
        doll.radius = 3;
        doll.angerMultiplier = 2;
        Step(5);
        Assert.Equal(2, Rosalie.increasePower);
        Assert.Equal(new List<Transform> { doll.transform }, Rosalie.angryParts);
        Assert.InRange(doll.light.intensity, 0.04f, 0.06f);
        // Moving it to z 20 withdraws the report on the next step, while the glow only falls
        // partway.
        doll.transform.position = new Vector3(0, 1, 20);
        Step();
        Assert.Equal(0, Rosalie.increasePower);
        Assert.Empty(Rosalie.angryParts);
        Assert.InRange(doll.light.intensity, 0.02f, 0.04f);
    }

    [Fact]
    public void HauntedReactsToBeingSeenHeldMovedFarOrNearItsOtherThing()
    {
        // One pass per reaction. Only the seen pass has an enabled renderer, so reactsToBeingSeen
        // can fire there alone; the other passes each turn on one flag, and every pass must give
        // increasePower exactly 1.
        foreach (string reaction in new[] { "seen", "held", "moved", "far", "other" })
        {
            GameObject thing = Prop("Thing", new Vector3(0, 1.6f, 0.8f));
            thing.AddComponent<MeshRenderer>().enabled = reaction == "seen";
            Haunted haunted = thing.AddComponent<Haunted>();
            haunted.reactsToBeingSeen = true;
            haunted.reactsToBeingHeld = reaction == "held";
            haunted.reactsToBeingMoved = reaction == "moved";
            haunted.reactsToBeingClose = haunted.closeReverse = reaction == "far";
            haunted.reactsToOtherThing = reaction == "other";
            // The other item sits 0.2 away, inside otherThingRadius 1, and in the other pass it
            // must glow.
            haunted.otherThing = Prop("Other", new Vector3(0, 1.6f, 1)).AddComponent<Item>();
            haunted.otherThingRadius = 1;
            if (reaction == "moved") thing.rigidbody.velocity = Vector3.one;
            Input.SetButton("PickUp", reaction == "held");
            Step(2);
            Assert.Equal(1, Rosalie.increasePower);
            if (reaction == "other") Assert.True(haunted.otherThing.light.intensity > 0);
            // The Haunted is destroyed before the mistake of 1 is forgiven, then the prop goes and
            // one step passes, leaving increasePower at 0 for the next pass's assertion.
            Input.SetButton("PickUp", false);
            Object.DestroyImmediate(haunted);
            Rosalie.ForgiveMistake(1, thing.transform);
            Object.DestroyImmediate(thing);
            Step();
        }
    }

    [Fact]
    public void LiftsRaiseBodiesInsideTheirTrigger()
    {
        // A balanced lift at y 5 with power 10: after one step the body at y 3 below it rises at
        // 0.4, and the one at y 6 above it gets nothing.
        var lift = Make("Lift", new Vector3(0, 5, 0)).AddComponent<PoltergeistLift>();
        lift.liftPower = 10;
        lift.liftBalanced = true;
        GameObject low = Prop("Low", new Vector3(0, 3, 0)), high = Prop("High", new Vector3(0, 6, 0));
        lift.SendMessage("OnTriggerStay", low.collider);
        lift.SendMessage("OnTriggerStay", high.collider);
        Step();
        Assert.Equal(new Vector3(0, 0.4f, 0), low.rigidbody.velocity);
        Assert.Equal(Vector3.zero, high.rigidbody.velocity);
        // Unbalanced, an off-centre body gets more than 0.4 of lift and starts to spin.
        lift.liftBalanced = false;
        low.transform.position = new Vector3(0.5f, 3, 0);
        lift.SendMessage("OnTriggerStay", low.collider);
        Step();
        Assert.True(low.rigidbody.velocity.y > 0.4f && low.rigidbody.angularVelocity != Vector3.zero);

        // The HunterColl is given a collider on a child of High; the push lands on High's
        // rigidbody, 0.04 upward after one step.
        var hunter = Make("Hunter", new Vector3(0, 5, 0)).AddComponent<HunterColl>();
        GameObject part = Make("Part", new Vector3(0, 2, 0), high.transform);
        hunter.SendMessage("OnTriggerStay", part.AddComponent<BoxCollider>());
        Step();
        Assert.Equal(0.04f, high.rigidbody.velocity.y, 4);
    }

    /// <summary>
    /// Builds a possession with a rendered dummy child, starting at start, with reach 10, fast
    /// gradual movement, racket strength 2, and interaction only.
    /// </summary>
    static PoltergeistPossess Possess(GameObject start)
    {
        GameObject go = Make("Possession");
        Make("Dummy", Vector3.zero, go.transform).AddComponent<MeshRenderer>();
        var possess = go.AddComponent<PoltergeistPossess>();
        possess.target = start;
        possess.reach = 10;
        possess.gradualSpeed = 200;
        possess.racketStrength = 2;
        possess.preference = PoltergeistPossess.Preference.InteractOnly;
        return possess;
    }

    [Fact]
    public void PossessionMovesBetweenPropsAndRackets()
    {
        // Two tagged props 3 apart, both within reach 10: the possession reaches B in two steps
        // and sends it Event -1, then goes back to A and does the same; the dummy's renderer is
        // hidden.
        GameObject a = Make("A", new Vector3(0, 1, 5)), b = Make("B", new Vector3(3, 1, 5));
        a.tag = b.tag = "PoltergeistPossess";
        Recorder atA = a.AddComponent<Recorder>(), atB = b.AddComponent<Recorder>();
        PoltergeistPossess possess = Possess(a);
        Step(2);
        Assert.Equal(b.transform.position, possess.transform.position);
        Assert.Equal(new List<object> { -1 }, atB.events);
        Step(2);
        Assert.Equal(new List<object> { -1 }, atA.events);
        Assert.False(possess.GetComponentInChildren<MeshRenderer>().enabled);

        // With reach cut to 1, the props are out of reach. After 20 steps (0.4 s, under
        // lifelineTime 0.5) it is not at the cup; by 30 steps the cup has been sent at
        // racketStrength 2 along -z, back toward the origin.
        GameObject cup = Prop("Cup", new Vector3(0, 1, 8));
        possess.useLifeline = true;
        possess.lifelineTarget = cup;
        possess.racketVSPlayerFreq = 1;
        possess.lifelineTime = 0.5f;
        possess.reach = 1;
        Step(20);
        Assert.NotEqual(cup.transform.position, possess.transform.position);
        Step(10);
        Assert.Equal(new Vector3(0, 0, -2), cup.rigidbody.velocity);
    }

    [Fact]
    public void PossessionJumpsAtOnceAfterItsCooldowns()
    {
        GameObject a = Make("A", new Vector3(0, 1, 5)), b = Make("B", new Vector3(4, 1, 5));
        a.tag = b.tag = "PoltergeistPossess";
        PoltergeistPossess possess = Possess(a);
        // With immediate movement the first step picks B but leaves the body at A; after cooldowns
        // of 0.02 and 0.01, the next step puts it at B.
        possess.immediateMovement = true;
        possess.immediateInitCD = 0.02f;
        possess.immediateDistCD = 0.01f;
        Step();
        Assert.Same(b, possess.target);
        Assert.Equal(a.transform.position, possess.transform.position);
        Step();
        Assert.Equal(b.transform.position, possess.transform.position);
    }
}
