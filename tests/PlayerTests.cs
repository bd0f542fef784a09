/*
 * Drives the player rig through scripted input and simulated time, then asserts on positions,
 * facings, animation clips, audio, lights, colliders and the screen fade. Most tests start from
 * Rig or PlayerRig.Build, then set input axes, buttons and keys. They advance the engine by single
 * steps or by whole seconds, so most expectations are timing windows rather than exact frames. The
 * small helpers wrap the common patterns: holding an axis for a span, pressing a button for one
 * step, comparing vectors within a distance, and flattening a direction onto the ground plane.
 * Later tests add triggers, death zones, a point-of-interest cut-scene, a second camera and a boid
 * flock beside the rig.
 */
using UnityEngine;
using Xunit;
using Scheme = PlayerManager.ControlScheme;
using Flight = MothController.ControlType;
using Body = PlayerManager.PlayerType;
using State = PlayerManager.StartState;

/// <summary>
/// The player's jobs, on the example's rig.
/// </summary>
public class PlayerTests : SceneTest
{
    /// <summary>
    /// Builds the rig in the given start state and control scheme, and sets the moth's flight type
    /// before the first engine step, so that type is in place when the rig runs its first frame.
    /// The defaults give an attached head with camera-relative walking and camera-relative flight.
    /// </summary>
    static PlayerRig Rig(State start = State.ATTACHED,
        Scheme scheme = Scheme.CAMERARELATIVE, Flight flight = Flight.CAMERARELATIVE)
    {
        PlayerRig rig = PlayerRig.Build(start, scheme);
        rig.mothController.controlType = flight;
        Engine.Step();
        return rig;
    }

    /// <summary>
    /// Holds an axis at full value 1 for the span, then sets it back to 0. Because the release is
    /// built in, a test that wants an axis to stay held sets it with Input.SetAxis itself, as the
    /// walking tests do with Vertical.
    /// </summary>
    static void Hold(string axis, float seconds)
    {
        Input.SetAxis(axis, 1);
        Engine.Run(seconds);
        Input.SetAxis(axis, 0);
    }

    /// <summary>
    /// A press lasts exactly one engine step: down, one step, up. Each call is therefore a single
    /// press rather than a held button.
    /// </summary>
    static void Press(string button)
    {
        Input.SetButton(button, true);
        Engine.Step();
        Input.SetButton(button, false);
    }

    /// <summary>
    /// Passes when the straight-line distance is under within, which defaults to 0.1 units. For the
    /// unit direction vectors compared here, 0.1 is about a 5.7 degree tolerance, since
    /// 2·asin(0.05) ≈ 5.7°.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float within = 0.1f)
    {
        Assert.True(Vector3.Distance(expected, actual) < within, "expected " + expected + ", was " + actual);
    }

    /// <summary>
    /// Drops the height and renormalises, giving a ground-plane direction of length 1; for example
    /// (0.6, -0.5, 0.8) becomes (0.6, 0, 0.8). A straight-up vector flattens to zero length, which
    /// Unity's normalized returns as the zero vector.
    /// </summary>
    static Vector3 Flat(Vector3 v) { v.y = 0; return v.normalized; }
    static bool Plays(GameObject go, string clip) { return go.animation.IsPlaying(clip); }
    /// <summary>
    /// The fade's opacity: 0 is a clear screen, and the tests expect it to rise during deaths and
    /// cut-scenes.
    /// </summary>
    static float Fade(PlayerRig rig) { return rig.fade.fadeMaterial.color.a; }
    /// <summary>
    /// The head's walking shape. The tests expect it off while detached and during the reattach
    /// tween, and on once AttachDone has run.
    /// </summary>
    static bool Shape(PlayerRig rig) { return rig.head.GetComponent<CharacterController>().enabled; }
    static Transform At(string name, Vector3 position)
    {
        Transform t = new GameObject(name).transform;
        t.position = position;
        return t;
    }

    /// <summary>
    /// Kills the given body with the DEFAULT death type straight through the manager, with no
    /// trigger involved.
    /// </summary>
    static void Die(PlayerRig rig, Body body) { rig.manager.Death(body, PlayerManager.DeathType.DEFAULT); }

    [Fact]
    public void DetachedStartLeavesTheHeadDormant()
    {
        // A detached start: the head is dormant without its walking shape but keeps a capsule, the
        // body light is on and the stomach light off, the moth's controller is enabled, and the
        // camera sits 2 up and 4 back along z from the moth.
        PlayerRig rig = Rig(State.DETACHED);
        Assert.False(rig.headController.IsAttached || Shape(rig));
        Assert.True(rig.head.GetComponent<CapsuleCollider>() && rig.bodyLight.enabled && !rig.stomachLight.enabled);
        Assert.True(rig.moth.GetComponent<CharacterController>().enabled);
        Near(rig.moth.transform.position + new Vector3(0, 2, -4), rig.camera.transform.position);
        // Dormant at once: Jump with the moth in reach attaches.
        Press("Jump");
        Assert.True(rig.headController.IsAttached);
    }

    [Fact]
    public void RelativeWalkFollowsTheCameraAndTrots()
    {
        PlayerRig rig = Rig();
        Transform head = rig.head.transform;
        // Turning the camera first makes the walk direction differ from world forward, so matching
        // the camera's flattened forward shows the walk is camera-relative.
        Hold("RightHorizontal", 0.5f);
        Engine.Run(1);
        Vector3 start = head.position, along = Flat(rig.camera.transform.forward);
        // Vertical is set directly so it stays held through the following checks until it is
        // reversed and released.
        Input.SetAxis("Vertical", 1);
        Engine.Run(1);
        Near(along, Flat(head.position - start));
        Near(along, head.forward);
        // The head stays on the ground plane, within ±0.01, while walking.
        Assert.InRange(head.position.y, -0.01f, 0.01f);
        Assert.True(Plays(rig.head, "head_walk") && Plays(rig.moth, "moth_walk"));
        // After 4 s of continuous walking the trot clips play on both bodies; holding LeftShift
        // returns both to the walk clips.
        Engine.Run(3);
        Assert.True(Plays(rig.head, "head_run") && Plays(rig.moth, "moth_run"));
        Input.SetKey(KeyCode.LeftShift, true);
        Engine.Run(1);
        Assert.True(Plays(rig.head, "head_walk") && Plays(rig.moth, "moth_walk"));
        // reversed on the move, it turns round and comes back on the ground
        start = head.position;
        Input.SetAxis("Vertical", -1);
        Engine.Run(1);
        Near(-along, head.forward);
        Assert.True(Vector3.Dot(head.position - start, along) < 0);
        Assert.InRange(head.position.y, -0.01f, 0.01f);
        Input.SetAxis("Vertical", 0);
        // Releasing the axis for 0.1 s is enough to drop both bodies to their idle clips.
        Engine.Run(0.1f);
        Assert.True(Plays(rig.head, "head_idle") && Plays(rig.moth, "moth_idle"));
    }

    [Fact]
    public void LockedHeadTurnsAndWalksWithTheCameraThatSwingsBack()
    {
        PlayerRig rig = Rig(State.ATTACHED, Scheme.CAMERALOCKED);
        Transform head = rig.head.transform, cam = rig.camera.transform;
        // Three seconds of play pass before any input, and the walk-to-trot timing below is
        // measured from a walk begun after them.
        Engine.Run(3);
        Vector3 start = head.position;
        // In the locked scheme the turn axis turns the head with the camera. After 0.9 s the
        // camera's forward has x above 0.5, which for a level forward means a turn of more than 30
        // degrees toward +x, and the head faces the same flattened direction.
        Hold("RightHorizontal", 0.9f);
        Assert.True(cam.forward.x > 0.5f);
        Near(Flat(cam.forward), head.forward);
        Vector3 along = Flat(cam.forward);
        Input.SetAxis("Vertical", 1);
        Engine.Run(1);
        // The walk follows the turned direction, checked with a looser 0.15 tolerance.
        Near(along, Flat(head.position - start), 0.15f);
        Near(Flat(cam.forward), head.forward);
        // A walk begun after 3 s of play walks for its first trotAfterSeconds, then trots.
        Engine.Run(1.9f);
        Assert.True(Plays(rig.head, "head_walk"));
        Engine.Run(0.6f);
        Assert.True(Plays(rig.head, "head_run"));
        Input.SetAxis("Vertical", 0);
        Engine.Run(0.1f);
        Assert.True(Plays(rig.head, "head_idle"));
        // Without turn input the camera swings back behind the head's facing.
        head.rotation = Quaternion.Euler(0, -90, 0);
        Engine.Run(2);
        // Facing -x (yaw -90), behind is +x: the camera settles 4 along +x and 2 up from the head,
        // within 0.2, after 2 s.
        Near(head.position + new Vector3(4, 2, 0), cam.position, 0.2f);
    }

    [Fact]
    public void JumpDetachesTheMoth()
    {
        PlayerRig rig = Rig();
        Press("Jump");
        // One Jump press detaches. The head loses its walking shape but keeps a capsule, the moth
        // takes over with its own controller, looping fly audio and the fly idle clip, and the
        // head plays its clip into dormancy.
        Assert.False(rig.headController.IsAttached || Shape(rig));
        Assert.True(rig.moth.GetComponent<CharacterController>().enabled && rig.head.GetComponent<CapsuleCollider>());
        Assert.True(rig.mothAudio.isPlaying && rig.mothAudio.loop && rig.mothAudio.clip.name == "fly");
        Assert.True(Plays(rig.moth, "moth_idleFly") && Plays(rig.head, "head_idle2Dormant"));
        Assert.True(rig.bodyLight.enabled && !rig.stomachLight.enabled);
        // Dormant only once the clip is over: until then Jump does not attach.
        Engine.Run(0.5f);
        Press("Jump");
        // Half a second in, the dormancy clip still runs and the press is ignored; one second in,
        // it has ended and the same press reattaches.
        Assert.False(rig.headController.IsAttached);
        Engine.Run(0.5f);
        Press("Jump");
        Assert.True(rig.headController.IsAttached);
    }

    [Fact]
    public void RelativeFlightFlapsSteersGlidesAndWalks()
    {
        PlayerRig rig = Rig();
        Transform moth = rig.moth.transform;
        Press("Jump");
        float y = moth.position.y;
        // Mouse button 0 flaps: one second of it lifts the moth by more than 1 unit.
        Input.SetMouseButton(0, true);
        Engine.Run(1);
        Input.SetMouseButton(0, false);
        Assert.True(moth.position.y > y + 1);
        // In camera-relative flight Horizontal carries the moth toward +x, more than 2 units in
        // one second, facing mostly +x (x above 0.8).
        Hold("Horizontal", 1);
        Assert.True(moth.position.x > 2 && moth.forward.x > 0.8f);
        // Out of the attachment sphere: Jump does not attach.
        Press("Jump");
        Assert.False(rig.headController.IsAttached);
        // With no input the moth glides, sinking between 0.01 and 0.2 units over one second.
        y = moth.position.y;
        Engine.Run(1);
        Assert.InRange(y - moth.position.y, 0.01f, 0.2f);
        // Holding Down brings it to rest at height 0.2. There it uses the _OFF walking clips and
        // the fly loop stops.
        Hold("Down", 3);
        Assert.InRange(moth.position.y, 0.19f, 0.21f);
        Assert.True(Plays(rig.moth, "moth_idleWalk_OFF") && !rig.mothAudio.isPlaying);
        float x = moth.position.x;
        // Walking on the ground still moves it more than 0.3 along x in half a second while it
        // stays at or below 0.21.
        Hold("Horizontal", 0.5f);
        Assert.True(Plays(rig.moth, "moth_walk_OFF") && moth.position.x > x + 0.3f && moth.position.y < 0.21f);
        // A short Up lifts it back into flight, restarting the fly clip and audio.
        Hold("Up", 0.2f);
        Assert.True(Plays(rig.moth, "moth_idleFly") && rig.mothAudio.isPlaying && moth.position.y > 0.3f);
    }

    /// <summary>
    /// Steps the engine and then calls UpdateFlying directly once per frame with the axis held, so
    /// flight can be driven while the controller is disabled. The test passes "None" for frames
    /// without steering input.
    /// </summary>
    static void UpdateFlying(PlayerRig rig, string axis, int frames)
    {
        Input.SetAxis(axis, 1);
        for (int i = 0; i < frames; i++) { Engine.Step(); rig.mothController.UpdateFlying(); }
        Input.SetAxis(axis, 0);
    }

    [Fact]
    public void HelicopterPlaneAndUpdateFlying()
    {
        // The engine is reset for each flight type, so each type runs on its own rig.
        foreach (Flight flight in new[] { Flight.HELICOPTER, Flight.PLANE })
        {
            Engine.Reset();
            PlayerRig rig = Rig(State.ATTACHED, Scheme.CAMERARELATIVE, flight);
            Transform moth = rig.moth.transform;
            Press("Jump");
            Vector3 start = moth.position;
            Hold(flight == Flight.PLANE ? "Horizontal" : "Vertical", 1);
            // The plane is pushed with Horizontal and the helicopter with Vertical; both cover
            // about 5 units, between 4.9 and 5.01, in one second.
            Assert.InRange(Vector3.Distance(start, moth.position), 4.9f, 5.01f);
            // The helicopter faces the camera's level forward and strafes level, the plane its forward itself.
            Vector3 look = rig.camera.transform.forward;
            Near(flight == Flight.PLANE ? look : Flat(look), moth.forward);
            // The plane's forward keeps the camera's downward tilt (y below -0.2), while the
            // helicopter's height stays exactly unchanged.
            Assert.True(flight == Flight.PLANE ? look.y < -0.2f : moth.position.y == start.y);
        }

        // Called by a host while the controller is off: pitch up to 45 and back, yaw.
        Engine.Reset();
        PlayerRig r = Rig();
        Press("Jump");
        r.mothController.enabled = false;
        Transform m = r.moth.transform;
        // Sixty frames of Vertical pitch the moth to between 43 and 45 degrees. Sixty frames
        // without steering bring it back to level, which the yaw check then relies on.
        UpdateFlying(r, "Vertical", 60);
        Assert.InRange(m.eulerAngles.x, 43f, 45f);
        UpdateFlying(r, "None", 60);
        UpdateFlying(r, "Horizontal", 30);
        // After 30 frames of Horizontal the forward is level and yawed 50 degrees, within 0.01.
        Near(Quaternion.Euler(0, 50, 0) * Vector3.forward, m.forward, 0.01f);
    }

    [Fact]
    public void JumpWithTheMothInReachReattaches()
    {
        PlayerRig rig = Rig();
        Transform point = rig.mothController.attachmentPoint, moth = rig.moth.transform;
        Press("Jump");
        // The moth flies aside and coasts for 0.8 s, ending more than 0.3 from the attachment
        // point, so the reattach has a distance to cover.
        Hold("Horizontal", 0.3f);
        Engine.Run(0.8f);
        float away = Vector3.Distance(point.position, moth.position);
        Assert.True(away > 0.3f);
        // The reattach changes state at once. The head is attached and the moth's controller off,
        // the head plays its waking clip with the attach sound, the fly loop stops and the two
        // lights swap.
        Press("Jump");
        Assert.True(rig.headController.IsAttached && !rig.moth.GetComponent<CharacterController>().enabled);
        Assert.True(Plays(rig.head, "head_dormant2Idle") && !rig.mothAudio.isPlaying);
        Assert.True(rig.headAudio.isPlaying && rig.headAudio.clip.name == "attach");
        Assert.True(!rig.bodyLight.enabled && rig.stomachLight.enabled);
        // The moth tweens toward the point; the head's AttachDone (after its clip) idles it on it.
        Engine.Run(0.9f);
        // After 0.9 s the moth is at least 0.1 closer, but the head's walking shape is still off
        // because AttachDone has not yet run.
        Assert.True(Vector3.Distance(point.position, moth.position) < away - 0.1f && !Shape(rig));
        Engine.Run(0.2f);
        // By 1.1 s the moth sits on the point within 0.01. The head has its walking shape at
        // height 1 and no capsule.
        Near(point.position, moth.position, 0.01f);
        Assert.True(Plays(rig.moth, "moth_idle") && Shape(rig) && !rig.head.GetComponent<CapsuleCollider>());
        Assert.True(rig.head.GetComponent<CharacterController>().height == 1);
        Engine.Run(1);
        // Another second later, the camera is back 2 up and 4 behind the head, within 0.5.
        Near(rig.head.transform.position + new Vector3(0, 2, -4), rig.camera.transform.position, 0.5f);
    }

    [Fact]
    public void DeathFadesOutAndRespawns()
    {
        PlayerRig rig = Rig();
        Transform moth = rig.moth.transform;
        Engine.Run(3);
        Hold("Vertical", 1);
        Engine.Run(1);
        // The head is left at saved, more than 2 along z; home is where the checks below expect
        // the moth to reappear.
        Vector3 saved = rig.head.transform.position, home = new Vector3(0, 1.2f, 0);
        Assert.True(saved.z > 2);
        Press("Jump");
        Hold("Horizontal", 1);
        // Killing the detached moth freezes it where it died for the first second, while the fade
        // reaches about half (0.4 to 0.6).
        Die(rig, Body.MOTH);
        Vector3 dead = moth.position;
        Engine.Run(1);
        Near(dead, moth.position, 0.01f);
        Assert.InRange(Fade(rig), 0.4f, 0.6f);
        // By 2.1 s the moth is back at home. The head is unmoved within 0.01 and still detached,
        // and the camera sits 2 up and 4 behind home.
        Engine.Run(1.1f);
        Near(home, moth.position);
        Near(saved, rig.head.transform.position, 0.01f);
        Assert.False(rig.headController.IsAttached);
        Near(home + new Vector3(0, 2, -4), rig.camera.transform.position, 0.2f);
        // The moth flies again after 2 s, while the screen fades back in.
        Hold("Horizontal", 1);
        // A second of Horizontal right after respawn leaves the moth within 0.05 of home. 1.6 s
        // more carries it past x 0.5, and by then the fade is fully clear.
        Near(home, moth.position, 0.05f);
        Hold("Horizontal", 1.6f);
        Assert.True(moth.position.x > 0.5f && Fade(rig) == 0);
    }

    [Fact]
    public void MothDeathOnlyCountsDetachedAndGRespawns()
    {
        PlayerRig rig = Rig();
        Engine.Run(3);
        // A MOTH death while the head is attached changes nothing: after 2.5 s the head is still
        // attached and there is no fade.
        Die(rig, Body.MOTH);
        Engine.Run(2.5f);
        Assert.True(rig.headController.IsAttached && Fade(rig) == 0);

        // A MOTHHEAD death plays the head's death clip and starts the fade within a step, and the
        // head is detached 2.1 s later.
        Die(rig, Body.MOTHHEAD);
        Engine.Step();
        Assert.True(Plays(rig.head, "head_dieLeft") && Fade(rig) > 0);
        Engine.Run(2.1f);
        Assert.False(rig.headController.IsAttached);

        // Four seconds after that, holding G starts a fade again within one step.
        Engine.Run(4);
        Input.SetKey(KeyCode.G, true);
        Engine.Step();
        Assert.True(Fade(rig) > 0);
    }

    [Fact]
    public void RespawnPointsNeedGroundAndClearDetachNeedsGround()
    {
        // Water (a no-respawn layer) all around, then a ground the head walks off.
        for (int water = 1; water >= 0; water--)
        {
            Engine.Reset();
            PlayerRig rig = PlayerRig.Build();
            CharacterReSpawn reSpawn = rig.root.GetComponent<CharacterReSpawn>();
            if (water == 1)
            {
                // The water is a 10 by 2 by 10 trigger box on layer 4. The mask 1 << 4 (16) sets
                // only that layer's bit, so the no-respawn mask names exactly the water's layer.
                BoxCollider pool = Add<BoxCollider>("Water");
                pool.gameObject.layer = 4;
                pool.isTrigger = true;
                pool.size = new Vector3(10, 2, 10);
                reSpawn.noReSpawnLayers = 1 << 4;
            }
            else rig.ground.GetComponent<BoxCollider>().size = new Vector3(2, 1, 2);
            Engine.Step();
            Hold("Vertical", 1.2f);
            Engine.Run(1);
            Assert.True(rig.head.transform.position.z > 2 && (water == 1 || rig.head.transform.position.y < 0));
            // After either walk, the spawn node is still at the origin.
            Near(Vector3.zero, reSpawn.GetSpawnNode().transform.position, 0.01f);
            Press("Jump");
            // Jump detaches in the water run, where the head still stands on the ground, and does
            // nothing while the head is in the air.
            Assert.Equal(water == 1, !rig.headController.IsAttached);
        }
    }

    /// <summary>
    /// Builds an interactive audio trigger. It is tagged Trigger and has a trigger box, a target
    /// point for the moth's action, and its own source with the chime clip. The tests read that
    /// source to see whether the trigger fired.
    /// </summary>
    static AudioTrigger Interactive(Vector3 at, BaseTrigger.MothAction action, Vector3 point)
    {
        AudioTrigger trigger = Add<AudioTrigger>("Interactive", at);
        trigger.tag = "Trigger";
        trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        trigger.triggerType = BaseTrigger.TriggerType.INTERACTIVE;
        trigger.mothAction = action;
        trigger.mothInteractionPoint = At("Point", point).gameObject;
        trigger.source = trigger.gameObject.AddComponent<AudioSource>();
        trigger.clip = PlayerRig.Sound("chime");
        return trigger;
    }

    [Fact]
    public void MothLandsOnOrAttacksATrigger()
    {
        PlayerRig rig = Rig(State.DETACHED);
        Transform moth = rig.moth.transform;
        Vector3 at = new Vector3(5, 1.5f, 0), point = new Vector3(5, 0.5f, 0);
        AudioTrigger land = Interactive(at, BaseTrigger.MothAction.LAND, point);
        // The moth is placed inside the box and a step runs before Jump, so the moth is already
        // within the trigger when it presses.
        moth.position = at;
        Engine.Step();
        Press("Jump");
        // LAND takes the moth to the interaction point within 2.1 s, and the sound starts only
        // during the next half second.
        Engine.Run(2.1f);
        Near(point, moth.position, 0.01f);
        Assert.False(land.source.isPlaying);
        Engine.Run(0.5f);
        Assert.True(land.source.isPlaying);
        // While landed, Horizontal does not move it; Jump releases it, and it then flies past x
        // 5.5.
        Hold("Horizontal", 0.5f);
        Near(point, moth.position, 0.01f);
        Press("Jump");
        Hold("Horizontal", 1);
        Assert.True(moth.position.x > 5.5f);

        at = new Vector3(-5, 1.5f, 0);
        point = new Vector3(-5, 1.5f, 2);
        // ATTACK dives to the point within 0.2 s and is back where it started by 0.42 s, and only
        // then plays the sound.
        AudioTrigger attack = Interactive(at, BaseTrigger.MothAction.ATTACK, point);
        moth.position = at;
        Engine.Step();
        Press("Jump");
        Engine.Run(0.2f);
        Near(point, moth.position, 0.05f);
        Assert.False(attack.source.isPlaying);
        Engine.Run(0.22f);
        Near(at, moth.position, 0.05f);
        Assert.True(attack.source.isPlaying);
    }

    [Fact]
    public void OnlyTheCurrentActiveMothTriggerFires()
    {
        PlayerRig rig = Rig(State.DETACHED);
        AudioTrigger trigger = Interactive(new Vector3(5, 1.5f, 0), BaseTrigger.MothAction.NONE, Vector3.zero);
        rig.moth.transform.position = new Vector3(5, 1.5f, 0);
        Engine.Step();
        // The first two presses must not fire. In the first the trigger answers only the head
        // body, and in the second it is of TRIGGER type rather than INTERACTIVE. The silence check
        // after the third press covers all three.
        trigger.triggerBody = BaseTrigger.TriggerBody.MOTHHEAD;
        Press("Jump");
        trigger.triggerBody = BaseTrigger.TriggerBody.BOTH;
        trigger.triggerType = BaseTrigger.TriggerType.TRIGGER;
        Press("Jump");
        // Disabled, it stays current (no exit message) but does not fire.
        trigger.triggerType = BaseTrigger.TriggerType.INTERACTIVE;
        trigger.Disable();
        Press("Jump");
        Assert.False(trigger.source.isPlaying);
        trigger.Activate();
        Press("Jump");
        Assert.True(trigger.source.isPlaying);

        trigger.source.Stop();
        // Moving the moth 5 units away and stepping once takes it out of the trigger, so a later
        // Jump no longer fires it.
        rig.moth.transform.position = new Vector3(10, 1.5f, 0);
        Engine.Step();
        Press("Jump");
        Assert.False(trigger.source.isPlaying);
    }

    [Fact]
    public void TurnCameraFollowsTurnsIsHandedAwayAndReSpawns()
    {
        PlayerRig rig = Rig();
        Transform cam = rig.camera.transform;
        // Behind, for a camera facing +x, is 4 along -x and 2 up.
        Vector3 behind = new Vector3(-4, 2, 0);
        // Turning for 0.9 s and settling for 1 s leaves the camera facing +x, behind the head at
        // the origin.
        Hold("RightHorizontal", 0.9f);
        Engine.Run(1);
        Near(behind, cam.position, 0.2f);
        // The camera follows whichever body is active: the moth after detaching, the head after
        // reattaching.
        Press("Jump");
        Engine.Run(1.5f);
        Near(rig.moth.transform.position + behind, cam.position, 0.2f);
        Press("Jump");
        Engine.Run(2);
        Near(rig.head.transform.position + behind, cam.position, 0.2f);
        // Deactivate holds the camera exactly still while the head walks. Activate moves it again
        // on the next step, and ReSpawn snaps it straight back behind the head.
        rig.turnCamera.Deactivate();
        Vector3 held = cam.position;
        Hold("Vertical", 1);
        Near(held, cam.position, 0.001f);
        rig.turnCamera.Activate();
        Engine.Step();
        Assert.True(Vector3.Distance(held, cam.position) > 0.01f);
        rig.turnCamera.ReSpawn();
        Near(rig.head.transform.position + behind, cam.position, 0.001f);
    }

    [Fact]
    public void DeathTriggerKillsItsBody()
    {
        PlayerRig rig = Rig();
        // The trap sits 3 along the head's walk, reacts to the head's tag and kills the MOTHHEAD
        // body; a one-second walk reaches it.
        DeathTrigger trap = Add<DeathTrigger>("Trap", new Vector3(0, 0.5f, 3));
        trap.triggerType = BaseTrigger.TriggerType.TRIGGER;
        trap.triggerTag = "PlayerMothHead";
        trap.deathBody = Body.MOTHHEAD;
        trap.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        Hold("Vertical", 1);
        Assert.True(Plays(rig.head, "head_dieLeft"));
        Engine.Run(2.1f);
        Assert.False(rig.headController.IsAttached);
    }

    /// <summary>
    /// A death zone with one child trigger volume 4 wide, 2 high and 1 deep, centred at (0, 1, z),
    /// so it spans z - 0.5 to z + 0.5. The two flags pick which bodies it kills.
    /// </summary>
    static void Zone(float z, bool moth, bool head)
    {
        DeathZone zone = Add<DeathZone>("DeathZone");
        zone.deathForMoth = moth;
        zone.deathForMothHead = head;
        BoxCollider volume = Add<BoxCollider>("Volume", new Vector3(0, 1, z));
        volume.transform.parent = zone.transform;
        volume.size = new Vector3(4, 2, 1);
        volume.isTrigger = true;
        volume.gameObject.AddComponent<DeathZoneHelper>();
    }

    [Fact]
    public void DeathZonesKillByTagUnlessExempt()
    {
        PlayerRig rig = Rig();
        // The zone at z 3 kills only the moth and the zone at z 6 only the head. The walking head
        // therefore crosses the first and dies in the second, between z 5 and 6.
        Zone(3, true, false);
        Zone(6, false, true);
        Hold("Vertical", 2.5f);
        Assert.InRange(rig.head.transform.position.z, 5, 6);
        Assert.True(Plays(rig.head, "head_dieLeft"));
        Engine.Run(4.1f);
        Assert.False(rig.headController.IsAttached);
        // The detached moth then flies into the first zone and stops between z 2 and 3, and the
        // fade starts.
        Hold("Vertical", 1.5f);
        Vector3 dead = rig.moth.transform.position;
        Assert.InRange(dead.z, 2, 3);
        Hold("Vertical", 0.2f);
        Near(dead, rig.moth.transform.position, 0.001f);
        Assert.True(Fade(rig) > 0);
    }

    [Fact]
    public void PoiCutSceneTakesAndGivesBackTheCamera()
    {
        PlayerRig rig = Rig();
        Transform cam = rig.camera.transform;
        Engine.Run(3);
        // These depth-of-field values are set so the later checks can see which of them the
        // cut-scene restores.
        rig.dof.focalSize = 0.2f;
        rig.dof.aperture = 3;
        rig.dof.target = rig.head.transform;
        ActivatePoi poi = Add<ActivatePoi>("Poi", new Vector3(10, 0, 5));
        poi.showTarget = At("Show", new Vector3(10, 0, 10));
        poi.clip2Play = PlayerRig.Clip("pan", 5);
        Engine.Step();
        // The point of interest takes the depth-of-field target on the first step, before any
        // fade.
        Assert.Same(poi.showTarget, rig.dof.target);
        Vector3 held = cam.position;
        // During the delay the camera stays frozen while the head walks.
        Hold("Vertical", 1);
        Near(held, cam.position, 0.001f);
        // By 2.3 s both controllers are off and the screen is more than half faded. By 3 s the
        // camera is unparented, plays the pan clip and has focal length 5.
        Engine.Run(1.3f);
        Assert.False(rig.mothController.enabled || rig.headController.enabled);
        Assert.True(Fade(rig) > 0.5f);
        Engine.Run(0.7f);
        Assert.True(cam.parent == null && Plays(rig.camera, "pan") && rig.dof.focalLength == 5);
        // After the clip the camera is back under the rig root and both controllers are on again.
        // Focal size and target are restored, while aperture reads 1 and blur 5.5. Half a second
        // later the one-shot poi has switched its own object off.
        Engine.Run(7);
        Assert.True(cam.parent == rig.root.transform && !rig.camera.animation.isPlaying);
        Assert.True(rig.mothController.enabled && rig.headController.enabled);
        Assert.True(rig.dof.aperture == 1 && rig.dof.blur == 5.5f && rig.dof.focalSize == 0.2f && rig.dof.target == rig.head.transform);
        Engine.Run(0.5f);
        Assert.False(poi.gameObject.active);

        // Escape aborts into Finish, even before the camera was taken; a poi that is not one-shot stays on.
        poi = Add<ActivatePoi>("Poi2", new Vector3(10, 0, 5));
        poi.showTarget = rig.head.transform;
        poi.clip2Play = PlayerRig.Clip("pan", 5);
        poi.oneShot = false;
        poi.delay = 0.5f;
        // pressed in the frame after the delay's time has run out
        Engine.Run(0.5f, 0.25f);
        // Escape fades out and, 1.3 s after that, hands back the camera and controls; the poi that
        // is not one-shot stays active.
        Input.SetKey(KeyCode.Escape, true);
        Engine.Run(1);
        Assert.True(Fade(rig) > 0.5f);
        Engine.Run(1.3f);
        Assert.True(cam.parent == rig.root.transform && rig.mothController.enabled && poi.gameObject.active);
    }

    [Fact]
    public void PoiCameraSwapsOnceEachWay()
    {
        PlayerRig rig = Rig();
        Camera moth = rig.camera.camera, cam = Add<Camera>("PoiCamera", new Vector3(0, 4, -4));
        DofController dof = cam.gameObject.AddComponent<DofController>();
        PoiCamera poi = cam.gameObject.AddComponent<PoiCamera>();
        poi.mothCamera = moth;
        poi.target = rig.head.transform;
        // A culling mask of 5 on the moth camera is copied to the poi camera on the first step.
        moth.cullingMask = 5;
        Engine.Step();
        Assert.True(!cam.enabled && moth.enabled && cam.cullingMask == 5);
        poi.Activate();
        Assert.True(cam.enabled && !moth.enabled);
        // Re-enabling the moth camera between two Activate calls survives the second call, so only
        // the first Activate swaps. Deactivate then swaps back.
        moth.enabled = true;
        poi.Activate();
        Assert.True(moth.enabled);
        moth.enabled = false;
        poi.Deactivate();
        Assert.True(!cam.enabled && moth.enabled);
        Hold("Vertical", 1);
        // While the head walks, the poi camera's focal length tracks the camera-to-head distance
        // to two decimal places.
        Assert.Equal(Vector3.Distance(cam.transform.position, rig.head.transform.position), dof.focalLength, 2);
    }

    [Fact]
    public void BoidsSpawnInsideAndFlockToTheTarget()
    {
        BoidController flock = Add<BoidController>("Flock", new Vector3(0, 5, 0));
        // The spawn box is 4 by 2 by 4, so a point inside it lies at most sqrt(2² + 1² + 2²) = 3
        // from the centre, the bound the spawn check uses.
        flock.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 2, 4);
        flock.prefab = Add<BoidFlocking>("Boid", new Vector3(50, 0, 0));
        flock.target = At("Target", new Vector3(0, 5, 20));
        flock.flockSize = 10;
        flock.minVelocity = 1;
        flock.maxVelocity = 3;
        Engine.Step();
        BoidFlocking[] boids = flock.GetComponentsInChildren<BoidFlocking>();
        Assert.Equal(10, boids.Length);
        foreach (BoidFlocking boid in boids)
            Assert.True(boid.transform.localPosition.magnitude < 3 && boid.controller == flock);
        // After 3 s every boid's speed lies between the minimum and maximum velocity, and the
        // flock's mean local z has moved more than 3 toward the target 20 ahead.
        Engine.Run(3);
        float z = 0;
        foreach (BoidFlocking boid in boids)
        {
            Assert.InRange(boid.velocity.magnitude, 0.99f, 3.01f);
            z += boid.transform.localPosition.z / 10;
        }
        Assert.True(z > 3);
        // The prefab, placed far off at (50, 0, 0), is not moved by the spawning.
        Near(new Vector3(50, 0, 0), flock.prefab.transform.position, 0.001f);
    }
}
