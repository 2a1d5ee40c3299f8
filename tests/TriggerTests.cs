/*
 * Tests the trigger, counter, state and position components by driving them with Unity messages
 * sent through SendMessage and checking what a Recorder on the same object collected. Each test
 * builds its objects, calls Step so their start-up code runs, then sends trigger, look or Event
 * messages in a set order. The assertions describe which messages advance a counter, which are
 * ignored, and when a component reports and disables itself.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TriggerTests : RigTest
{
    /// <summary>
    /// Creates an object named after T at a fixed spot, with a Recorder beside the new T component,
    /// and hands the Recorder back so the caller can read its events.
    /// </summary>
    static T Trigger<T>(out Recorder recorder) where T : Component
    {
        GameObject go = Make(typeof(T).Name, new Vector3(0, 1, 20));
        recorder = go.AddComponent<Recorder>();
        return go.AddComponent<T>();
    }

    [Fact]
    public void AreaCountersSendEventAtEachTargetThenStop()
    {
        Recorder events;
        var enter = Trigger<AreaCounterEnter>(out events);
        enter.targetValues = new byte[] { 2, 1 };
        Step();
        // With targets {2, 1}, the first two enters report index 0 and the third reports index 1.
        // The fourth arrives after the counter has disabled itself and adds nothing.
        foreach (int i in new[] { 1, 2, 3, 4 }) enter.SendMessage("OnTriggerEnter", PlayerCollider);
        Assert.Equal(new List<object> { 0, 1 }, events.events);
        Assert.False(enter.enabled);

        var exit = Trigger<AreaCounterExit>(out events);
        exit.resetUponFinish = true;
        Step();
        // With resetUponFinish set, the counter starts over after finishing, so each exit reports
        // index 0 again instead of going silent.
        exit.SendMessage("OnTriggerExit", PlayerCollider);
        exit.SendMessage("OnTriggerExit", PlayerCollider);
        Assert.Equal(new List<object> { 0, 0 }, events.events);
    }

    [Fact]
    public void CountersHonourTagCooldownAndRandomBonus()
    {
        Recorder events;
        var counter = Trigger<AreaCounterEnter>(out events);
        counter.counterCD = 0.1f;
        counter.targetValues = new byte[] { 1, 1 };
        counter.addRandom = true;
        counter.minRandom = counter.maxRandom = 2;
        Step();
        // The BoxCollider added here is not the player's collider, so this enter is expected not
        // to count.
        counter.SendMessage("OnTriggerEnter", counter.gameObject.AddComponent<BoxCollider>());
        // Each pair of enters falls inside the 0.1 second counterCD, so at most one enter per pair
        // can count. Step(6) lets the cooldown pass before the next pair.
        for (int i = 0; i < 3; i++) { counter.SendMessage("OnTriggerEnter", PlayerCollider); counter.SendMessage("OnTriggerEnter", PlayerCollider); Step(6); }
        Assert.Equal(new List<object> { 0 }, events.events);
        // Three counted enters give only one event, and the first target changes from 1 to 5. This
        // shows that addRandom rewrites targetValues in place.
        Assert.Equal(new byte[] { 5, 1 }, counter.targetValues);
    }

    [Fact]
    public void AreaCounterStayAddsSecondsAndPausesAtTarget()
    {
        Recorder events;
        var stay = Trigger<AreaCounterStay>(out events);
        stay.targetValues = new[] { 0.1f, 0.1f };
        Step();
        for (int i = 0; i < 4; i++) stay.SendMessage("OnTriggerStay", PlayerCollider);
        // The exit discards the time built up by the first four stays. The next four stays then
        // start from zero, so neither run reaches 0.1.
        stay.SendMessage("OnTriggerExit", PlayerCollider);
        for (int i = 0; i < 4; i++) stay.SendMessage("OnTriggerStay", PlayerCollider);
        Assert.Empty(events.events);
        for (int i = 0; i < 10; i++) stay.SendMessage("OnTriggerStay", PlayerCollider);
        // Ten stays in a row reach the first target and report index 0 only once. The extra stays
        // do not roll over into the second target.
        Assert.Equal(new List<object> { 0 }, events.events);
        stay.SendMessage("OnTriggerExit", PlayerCollider);
        // After another exit, six fresh stays reach the second 0.1 target. That is the last
        // target, so the component reports index 1 and disables itself.
        for (int i = 0; i < 6; i++) stay.SendMessage("OnTriggerStay", PlayerCollider);
        Assert.Equal(new List<object> { 0, 1 }, events.events);
        Assert.False(stay.enabled);
    }

    [Fact]
    public void AreaOneShotsFireOnce()
    {
        Recorder events;
        var enter = Trigger<AreaOneShotEnter>(out events);
        Step();
        enter.SendMessage("OnTriggerEnter", PlayerCollider);
        enter.SendMessage("OnTriggerEnter", PlayerCollider);
        // AreaOnShotExit sits on the same object, so its -1 lands in the same Recorder. Each
        // one-shot reports once even though it gets two messages.
        var exit = enter.gameObject.AddComponent<AreaOnShotExit>();
        Step();
        exit.SendMessage("OnTriggerExit", PlayerCollider);
        exit.SendMessage("OnTriggerExit", PlayerCollider);
        Assert.Equal(new List<object> { -1, -1 }, events.events);
    }

    [Fact]
    public void AimSendsLookMessagesToTheCounters()
    {
        GameObject target = Make("Painting", new Vector3(0, 1.6f, 3));
        target.AddComponent<BoxCollider>();
        Recorder events = target.AddComponent<Recorder>();
        target.AddComponent<LookOneShotEnter>();
        target.AddComponent<LookOneShotExit>();
        target.AddComponent<LookCounterEnter>().targetValues = new byte[] { 2 };
        var stay = target.AddComponent<LookCounterStay>();
        stay.targetValues = new[] { 0.05f };
        stay.requireDistance = true;
        stay.requiredDistance = 3;
        Step(5);
        // After five steps of looking at the painting, a one-shot has reported -1 and a counter
        // has reported 0.
        Assert.Equal(new List<object> { -1, 0 }, events.events);

        // Moving the target ten units sideways takes it out of the aim, which adds one more -1.
        target.transform.position = new Vector3(10, 1.6f, 3);
        Step();
        Assert.Equal(new List<object> { -1, 0, -1 }, events.events);
        var aimed = target.AddComponent<LookCounterStay>();
        aimed.requireDirection = true;
        aimed.requiredDirection = new Vector3(0, 0, 1.4f);
        aimed.directionSensitivity = 0.1f;
        target.transform.position = new Vector3(0, 1.6f, 3);
        Step(5);
        Assert.Equal(new List<object> { -1, 0, -1, -1, 0 }, events.events);
        // The directional counter has not finished, so it stays enabled after the target moves
        // back into view.
        Assert.True(aimed.enabled);
    }

    [Fact]
    public void StateCheckerHoldsTriggersBackOutsideMinAndMax()
    {
        Recorder events;
        var counter = Trigger<AreaCounterEnter>(out events);
        counter.targetValues = new byte[] { 1, 1, 1 };
        counter.requiredStates = new List<string> { "Weather" };
        counter.requiredStateValuesMin = new List<int> { 1 };
        counter.requiredStateValuesMax = new List<int> { 2 };
        Step();
        // Only Weather values 1 and 2 lie within min 1 and max 2, so only two of the three targets
        // are reached. Values 0 and 3 hold the enter back.
        foreach (int weather in new[] { 0, 1, 2, 3 })
        {
            States.SetValue("Weather", weather);
            counter.SendMessage("OnTriggerEnter", PlayerCollider);
        }
        Assert.Equal(new List<object> { 0, 1 }, events.events);
    }

    [Fact]
    public void StateHolderReadsAndWritesByTitle()
    {
        var holder = Make("Holder").AddComponent<StateHolder>();
        foreach (string title in new[] { "Count", "Lit" })
        {
            State state = ScriptableObject.CreateInstance<State>();
            state.title = title;
            state.isBool = title == "Lit";
            holder.states.Add(state);
        }
        StateGroup group = ScriptableObject.CreateInstance<StateGroup>();
        group.title = "All";
        group.stateMembers = new List<string> { "Count", "Lit" };
        holder.stateGroups.Add(group);
        var setter = holder.gameObject.AddComponent<StateSetter>();
        setter.state = "Lit";
        setter.value = 4;
        var change = holder.gameObject.AddComponent<StateChange>();
        change.state = "Count";
        change.value = 5;
        Step();
        holder.SetValue("Count", 2);
        // One Event message runs both components. StateChange adds 5 to Count, so 2 becomes 7, and
        // StateSetter writes 4 into the bool state Lit.
        holder.SendMessage("Event", null);
        Assert.Equal(7, holder.GetValue("Count"));
        // Lit is a bool state, so the 4 written to it is expected to read back as 1.
        Assert.Equal(1, holder.GetValue("Lit"));
        // Asking for an unknown title logs an error and returns 0 rather than throwing.
        Assert.Contains("There is no state: Nothing", Logged(() => Assert.Equal(0, holder.GetValue("Nothing"))));
        holder.SetGroupValue("All", 7);
        // Setting the group writes 7 to every member. Count becomes 7, while the bool state Lit
        // still reads 1.
        Assert.Equal(new[] { 7, 1 }, new[] { holder.GetValue("Count"), holder.GetValue("Lit") });
        holder.Reset();
        Assert.Empty(holder.states);
        Assert.Empty(holder.StateNames);
    }

    [Fact]
    public void CorrectPositionReportsOnceInPlaceAndOnceOnLeaving()
    {
        GameObject vase = Prop("Vase", new Vector3(2.3f, 0.5f, -6));
        vase.transform.rotation = Quaternion.Euler(0, 90, 0);
        Recorder events = vase.AddComponent<Recorder>();
        var correct = vase.AddComponent<CorrectPosition>();
        correct.useTargetPosition = correct.useTargetAngle = true;
        correct.positionTarget = new Vector3(2, 0.5f, -6);
        correct.angleTarget = new Vector3(0, 90, 0);
        Step(2);
        // The vase sits 0.3 units off positionTarget but still counts as in place, and two steps
        // give exactly one true.
        Assert.Equal(new List<object> { true }, events.events);
        GameObject target = GameObject.Find("TargetLocation - Vase");
        // CorrectPosition creates a separate object named after the prop, and its collider is
        // centred on positionTarget.
        Assert.Equal(correct.positionTarget, target.collider.bounds.center);
        vase.transform.position = new Vector3(9, 0, 0);
        target.SendMessage("OnTriggerExit", vase.collider);
        // Two exits in a row produce a single false. Moving the vase back then produces a new
        // true.
        target.SendMessage("OnTriggerExit", vase.collider);
        Step();
        vase.transform.position = correct.positionTarget;
        Step();
        Assert.Equal(new List<object> { true, false, true }, events.events);
    }

    [Fact]
    public void EventCounterListenerFinishesOnceTheRulesHold()
    {
        GameObject a = Prop("A", new Vector3(3, 0, 0)), b = Prop("B", new Vector3(9, 0, 0)), c = Make("C");
        foreach (GameObject item in new[] { a, b })
        {
            var correct = item.AddComponent<CorrectPosition>();
            correct.useTargetPosition = true;
            correct.positionTarget = new Vector3(3, 0, 0);
        }
        GameObject tv = Make("TV");
        Recorder events = tv.AddComponent<Recorder>();
        var listener = tv.AddComponent<LivingRoomTV>();
        listener.allAlways.AddRange(new[] { a, b });
        listener.someOnce.Add(c);
        listener.someOnceAmount = 1;
        Step();
        // One true from c meets someOnceAmount 1, and that count is kept through the later steps.
        c.SendMessage("Event", true);
        Step(2);
        a.SendMessage("Event", false);
        b.transform.position = new Vector3(3, 0, 0);
        Step();
        // The false from a blocks completion even after b moves into place, because allAlways
        // needs every member to hold at the same moment.
        Assert.Empty(events.events);
        a.SendMessage("Event", true);
        // Once a reports true again, every rule holds together and the listener reports true once.
        Assert.Equal(new List<object> { true }, events.events);
    }
}
