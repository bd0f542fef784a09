/*
 * Physics scene tests for pushing bodies, falling, capture in a web, trigger entry and exit rules,
 * and the components that react when something enters a trigger volume. Bodies are moved by
 * setting their positions or by calling CharacterController.Move. A step later the tests check
 * which AudioTrigger sources play, where objects were sent and which bodies gained velocity. Sound
 * builds an AudioTrigger that answers only to the PlayerMoth tag, and its source playing is the
 * sign that the trigger fired.
 */
using UnityEngine;
using Xunit;

public class PhysicsTests : SceneTest
{
    /// A body that sets off triggers: a character controller, moved by setting its position.
    static Transform Mover(string tag, Vector3 position)
    {
        CharacterController c = Add<CharacterController>(tag, position);
        // The tag is what lets triggers tell the moth from its head.
        c.tag = tag;
        return c.transform;
    }

    static T Trigger<T>(Vector3 position, float size = 2) where T : Component
    {
        // The box is centred on position and is size units wide on each axis, so the default of 2
        // covers 1 unit either way.
        BoxCollider box = Add<BoxCollider>(typeof(T).Name, position);
        box.isTrigger = true;
        box.size = Vector3.one * size;
        return box.gameObject.AddComponent<T>();
    }

    /// An AudioTrigger whose source plays when it fires.
    static AudioTrigger Sound(Vector3 position, BaseTrigger.TriggerType type)
    {
        AudioTrigger t = Trigger<AudioTrigger>(position);
        t.triggerType = type;
        t.triggerTag = "PlayerMoth";
        t.source = t.gameObject.AddComponent<AudioSource>();
        // Any clip gives the source something to play, so isPlaying shows whether the trigger
        // fired.
        t.clip = new AudioClip();
        return t;
    }

    static Rigidbody Crate(Vector3 position, Vector3 size)
    {
        BoxCollider box = Add<BoxCollider>("Crate", position);
        box.size = size;
        Rigidbody body = box.gameObject.AddComponent<Rigidbody>();
        // With gravity off, any velocity a crate has can only come from being pushed.
        body.useGravity = false;
        return body;
    }

    [Fact]
    public void HeadAndMothPushBodiesAndPushBoundsPullsTheMothBack()
    {
        PlayerRig rig = PlayerRig.Build();
        Rigidbody kicked = Crate(new Vector3(0, 0.6f, 2), Vector3.one);
        // Holding Vertical for 1 s walks the player into the crate at z 2, which must then move
        // forward faster than 1 unit per second.
        Input.SetAxis("Vertical", 1);
        Engine.Run(1);
        Input.SetAxis("Vertical", 0);
        Assert.True(kicked.velocity.z > 1);
        Engine.Run(0.1f);

        Input.SetButton("Jump", true);
        Engine.Step();
        Input.SetButton("Jump", false);
        Vector3 p = rig.moth.transform.position;
        Rigidbody crate = Crate(p + new Vector3(0, 0, 1.5f), new Vector3(1, 4, 1));
        Rigidbody other = Crate(p + new Vector3(0, 0, -1.5f), new Vector3(1, 4, 1));
        // The three crates around the moth are one ahead on the default layer, one behind on the
        // NonMothInteractive layer, and one to the side tagged as the head. Only the first may
        // gain velocity.
        other.gameObject.layer = LayerMask.NameToLayer("NonMothInteractive");
        Rigidbody head = Crate(p + new Vector3(1.5f, 0, 0), new Vector3(1, 4, 4));
        head.tag = "PlayerMothHead";
        // The PushBounds volume reaches 3 units each way around p.
        Trigger<PushBounds>(p, 6);
        // The moth is pushed 20 steps in each direction: 2 units forward, 4 back and 2 right, far
        // enough to reach each crate in turn.
        foreach (Vector3 push in new[] { Vector3.forward, Vector3.back * 2, Vector3.right })
            for (int i = 0; i < 20; i++) { rig.mothController.Push(push * 0.1f); Engine.Step(); }
        Assert.True(crate.velocity.z > 1);
        Assert.Equal(Vector3.zero, other.velocity);
        Assert.Equal(Vector3.zero, head.velocity);

        // Placed 8 units behind p, outside the 3-unit bounds, the moth is back within 3.5 units of
        // p in z after 0.2 s.
        rig.moth.transform.position = p + new Vector3(0, 0, -8);
        Engine.Run(0.2f);
        Assert.True(rig.moth.transform.position.z > p.z - 3.5f);
    }

    [Fact]
    public void HeadStandsOnItsGroundAndFallsPastItsEdge()
    {
        PlayerRig rig = PlayerRig.Build();
        Input.SetAxis("Vertical", 1);
        Engine.Run(1);
        // After 1 s of forward input the head is past z 1 while staying on its ground at y 0.
        Assert.True(rig.head.transform.position.z > 1);
        Assert.Equal(0f, rig.head.transform.position.y, 4);
        // past the edge it falls from rest, not with the speed gathered on the ground
        Engine.Run(6.5f);
        Assert.InRange(rig.head.transform.position.y, -1, -0.1f);
    }

    [Fact]
    public void CaughtInWebHandsTheMothToPhysics()
    {
        PlayerRig rig = PlayerRig.Build(PlayerManager.StartState.DETACHED);
        InteractiveCloth web = new GameObject("Web").AddComponent<InteractiveCloth>();
        Engine.Run(0.1f);
        rig.moth.transform.position = new Vector3(3, 2, 0);
        // Catching hands the moth to the web: its CharacterController is off, and a 0.5-radius
        // SphereCollider is the web's attached collider.
        rig.mothController.CaughtInWeb(web);
        Assert.False(rig.moth.GetComponent<CharacterController>().enabled);
        Assert.Equal(0.5f, rig.moth.GetComponent<SphereCollider>().radius);
        Assert.Same(rig.moth.GetComponent<SphereCollider>(), web.attachedCollider);
        // Forward input no longer moves the moth in x or z; it ends at (3, 0.5, 0), having started
        // at (3, 2, 0).
        Input.SetAxis("Vertical", 1);
        Engine.Run(1);
        Assert.Equal(new Vector3(3, 0.5f, 0), rig.moth.transform.position);
    }

    [Fact]
    public void TriggerEnterExitBothAndTag()
    {
        AudioTrigger enter = Sound(Vector3.zero, BaseTrigger.TriggerType.TRIGGER);
        AudioTrigger exit = Sound(Vector3.zero, BaseTrigger.TriggerType.TRIGGER);
        AudioTrigger both = Sound(Vector3.zero, BaseTrigger.TriggerType.TRIGGER);
        exit.triggerColliderType = BaseTrigger.TriggerColliderType.ONEXIT;
        both.triggerColliderType = BaseTrigger.TriggerColliderType.BOTH;
        // The head-tagged mover starts inside all three triggers and then leaves, and none of them
        // fires because they answer only to PlayerMoth.
        Transform head = Mover("PlayerMothHead", Vector3.zero);
        Transform moth = Mover("PlayerMoth", new Vector3(5, 0, 0));
        Engine.Step();
        head.position = new Vector3(-5, 0, 0);
        Engine.Step();
        Assert.False(enter.source.isPlaying || exit.source.isPlaying || both.source.isPlaying);
        // On the moth's entry the default-mode trigger and the BOTH trigger fire, while the exit
        // trigger waits.
        moth.position = Vector3.zero;
        Engine.Step();
        Assert.Equal(new[] { true, false, true }, new[] { enter.source.isPlaying, exit.source.isPlaying, both.source.isPlaying });
        // The sources are stopped so that the exit check sees only what fires on leaving: the exit
        // trigger and the BOTH trigger.
        enter.source.Stop(); both.source.Stop();
        moth.position = new Vector3(5, 0, 0);
        Engine.Step();
        Assert.Equal(new[] { false, true, true }, new[] { enter.source.isPlaying, exit.source.isPlaying, both.source.isPlaying });
    }

    [Fact]
    public void TriggerStartupInteractiveOtherDelayOneShotAndActivation()
    {
        AudioTrigger startup = Sound(Vector3.zero, BaseTrigger.TriggerType.STARTUP);
        AudioTrigger interactive = Sound(Vector3.zero, BaseTrigger.TriggerType.INTERACTIVE);
        AudioTrigger other = Sound(Vector3.zero, BaseTrigger.TriggerType.OTHER);
        other.startDelay = 0.5f;
        other.oneShot = true;
        AudioTrigger waiting = Sound(Vector3.zero, BaseTrigger.TriggerType.INTERACTIVE);
        waiting.activatedAtStart = false;
        Engine.Step();
        Assert.True(startup.source.isPlaying);
        // The STARTUP trigger fires on the first step and disables its collider. The trigger not
        // activated at start has its collider off.
        Assert.False(startup.collider.enabled || waiting.collider.enabled);
        startup.source.Stop();
        // Each trigger gets both kinds of call, and only the INTERACTIVE one plays now. Startup
        // has already fired, other waits 0.5 s and waiting is not activated.
        foreach (AudioTrigger t in new[] { startup, interactive, other, waiting }) { t.InteractiveTrigger(); t.OutsideTrigger(); }
        Assert.Equal(new[] { false, true, false, false }, new[] { startup.source.isPlaying, interactive.source.isPlaying, other.source.isPlaying, waiting.source.isPlaying });
        Engine.Run(0.4f);
        // A second OutsideTrigger at 0.4 s leaves the source silent, and the first call's delay
        // ends by 0.6 s.
        other.OutsideTrigger();
        Assert.False(other.source.isPlaying);
        Engine.Run(0.2f);
        Assert.True(other.source.isPlaying);
        // After firing, the oneShot trigger is deactivated with its collider off, so the
        // OutsideTrigger that follows plays nothing over 1 s.
        Assert.False(other.IsActivated() || other.collider.enabled);
        other.source.Stop();
        other.OutsideTrigger();
        Engine.Run(1);
        Assert.False(other.source.isPlaying);
        // disabled while its delay runs, it does not fire
        other.Activate();
        other.OutsideTrigger();
        other.Disable();
        Engine.Run(1);
        Assert.False(other.source.isPlaying);
        // Once activated, the waiting trigger fires on an interactive call and its collider is
        // back on.
        waiting.Activate();
        waiting.InteractiveTrigger();
        Assert.True(waiting.source.isPlaying && waiting.collider.enabled);
    }

    [Fact]
    public void TriggerChainActivatesThenFiresThenDisables()
    {
        AudioTrigger first = Sound(Vector3.zero, BaseTrigger.TriggerType.INTERACTIVE);
        AudioTrigger next = Sound(Vector3.zero, BaseTrigger.TriggerType.OTHER);
        next.activatedAtStart = false;
        // One link sits in all three lists. Firing first activates next, fires it and then
        // disables it, so next plays yet ends neither activated nor with its collider on.
        AfterStartTrigger link = new AfterStartTrigger { trigger = next.gameObject };
        first.activateOtherTriggers.Add(link);
        first.triggerOtherTriggers.Add(link);
        first.disableOtherTriggers.Add(link);
        Engine.Step();
        first.InteractiveTrigger();
        Assert.True(next.source.isPlaying);
        Assert.False(next.IsActivated() || next.collider.enabled);
    }

    [Fact]
    public void WaterValveFiresEachTargetOnceOnFirstEntry()
    {
        WaterValveHandleTrigger valve = Trigger<WaterValveHandleTrigger>(Vector3.zero);
        AudioTrigger a = Sound(new Vector3(10, 0, 0), BaseTrigger.TriggerType.OTHER);
        AudioTrigger b = Sound(new Vector3(20, 0, 0), BaseTrigger.TriggerType.OTHER);
        valve.targets = new[] { a.gameObject, b.gameObject };
        Transform moth = Mover("PlayerMoth", new Vector3(5, 0, 0));
        Engine.Step();
        // The moth's first entry into the valve fires both targets; leaving and entering again
        // fires neither.
        moth.position = Vector3.zero;
        Engine.Step();
        Assert.True(a.source.isPlaying && b.source.isPlaying);
        a.source.Stop(); b.source.Stop();
        moth.position = new Vector3(5, 0, 0);
        Engine.Step();
        moth.position = Vector3.zero;
        Engine.Step();
        Assert.False(a.source.isPlaying || b.source.isPlaying);
    }

    [Fact]
    public void JarTrippedByColliderRunsTheEnding()
    {
        new GameObject("Camera").AddComponent<CameraFade>().fadeMaterial = new Material(new Shader());
        JarTripped jar = Add<JarTripped>("Jar");
        jar.gameObject.AddComponent<BoxCollider>();
        jar.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        GameObject ending = new GameObject("Ending");
        ending.SetActive(false);
        jar.objectsToTurnOn = new[] { ending };
        Transform stone = Add<BoxCollider>("Stone", new Vector3(0, 0, 0.5f)).transform;
        // For 4 s, with the stone overlapping the jar at z 0.5, the ending stays off.
        Engine.Run(4);
        Assert.False(ending.activeSelf);
        stone.position = new Vector3(5, 0, 0);
        // After the stone moves away and a collider appears at z -1, the ending is on within 3.1
        // s. loadedLevel goes from -1 to 0 between 13.9 s and 14.2 s after that.
        Add<BoxCollider>("Collider", new Vector3(0, 0, -1));
        Engine.Run(3.1f);
        Assert.True(ending.activeSelf);
        Engine.Run(10.8f);
        Assert.Equal(-1, Application.loadedLevel);
        Engine.Run(0.3f);
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void LanriVikSendsWhatEntersToStart()
    {
        lanriVik pit = Trigger<lanriVik>(new Vector3(0, -1, 0));
        pit.startPosition = new GameObject("Start").transform;
        pit.startPosition.position = new Vector3(0, 10, 0);
        CharacterController walker = Add<CharacterController>("Walker", new Vector3(5, 0, 0));
        Engine.Step();
        // Moving the walker into the pit sends it straight to the start point at (0, 10, 0).
        walker.Move(new Vector3(-5, -1, 0));
        Engine.Step();
        Assert.Equal(new Vector3(0, 10, 0), walker.transform.position);
        Engine.Step();
        // With the pit component disabled and both pit and start moved, the walker, now inside the
        // pit at y 10, is still sent to the new start at y 20.
        pit.enabled = false;
        pit.startPosition.position = new Vector3(0, 20, 0);
        pit.transform.position = new Vector3(0, 10, 0);
        Engine.Step();
        Assert.Equal(new Vector3(0, 20, 0), walker.transform.position);
    }

    [Fact]
    public void GayBeemDropsAFlyingAmbient()
    {
        // The beam is a kinematic box 0.8 units ahead of the fly, which has a sphere collider and
        // an Animation.
        Add<GayBeem>("Beam", new Vector3(0, 0, 0.8f)).gameObject.AddComponent<BoxCollider>().gameObject.AddComponent<Rigidbody>().isKinematic = true;
        SimpleFlyingAmbient fly = Add<SimpleFlyingAmbient>("Fly");
        fly.gameObject.AddComponent<SphereCollider>();
        fly.gameObject.AddComponent<Animation>();
        Engine.Run(1);
        // Within 1 s the fly is disabled. Over the next second it falls more than 3 units under
        // gravity, with x and z unchanged.
        Assert.False(fly.enabled);
        Vector3 p = fly.transform.position;
        Engine.Run(1);
        // Its flight is over: it only falls.
        Assert.True(fly.rigidbody.useGravity && fly.transform.position.y < p.y - 3);
        Assert.Equal(new Vector2(p.x, p.z), new Vector2(fly.transform.position.x, fly.transform.position.z));
    }

    [Fact]
    public void SpiderSitsOnTheQuarterVertex()
    {
        Cloth web = new GameObject("Web").AddComponent<Cloth>();
        // With five vertices the spider sits on index 1, a quarter of five rounded down, and it
        // follows that vertex when it moves.
        web.vertices = new[] { Vector3.zero, Vector3.one, Vector3.up, Vector3.right, Vector3.left };
        SpiderToWeb spider = Add<SpiderToWeb>("Spider");
        spider.cloth = web;
        // A spider with no cloth set disables itself.
        SpiderToWeb lost = Add<SpiderToWeb>("Lost", Vector3.back);
        Engine.Step();
        Assert.Equal(Vector3.one, spider.transform.position);
        web.vertices[1] = Vector3.forward;
        Engine.Step();
        Assert.Equal(Vector3.forward, spider.transform.position);
        Assert.False(lost.enabled);
    }

    [Fact]
    public void VolumetricSoundSitsOnTheNearestBoundsPoint()
    {
        // With no player rig and no child colliders, the component disables itself.
        VolumetricSound alone = Add<VolumetricSound>("Alone");
        Engine.Step();
        Assert.False(alone.enabled);

        Engine.Reset();
        PlayerRig rig = PlayerRig.Build();
        VolumetricSound sound = Add<VolumetricSound>("Sound");
        Add<BoxCollider>("Far", new Vector3(10, 0, 0)).transform.parent = sound.transform;
        // Near's bounds span x -1 to 1, y -2 to 2 and z -6 to -4. The source ends on that box
        // rather than on Far at x 10: at its face z -4, with y 1.2 inside the y range.
        BoxCollider near = Add<BoxCollider>("Near", new Vector3(0, 0, -5));
        near.transform.parent = sound.transform;
        near.size = new Vector3(2, 4, 2);
        AudioSource source = Add<AudioSource>("Source");
        source.transform.parent = sound.transform;
        Engine.Run(0.1f);
        Assert.Equal(new Vector3(0, 1.2f, -4), source.transform.position);
    }
}
