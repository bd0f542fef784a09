using UnityEngine;
using Xunit;

/// <summary>
/// The player's jobs on the example's rig: head walk, detach, flight, re-attach, death and
/// respawn, triggers, the cut-scene cameras and the flock.
/// </summary>
public class PlayerTests : SceneTest
{
    const PlayerManager.StartState Detached = PlayerManager.StartState.DETACHED;

    static PlayerRig Rig(PlayerManager.StartState start = PlayerManager.StartState.ATTACHED,
        PlayerManager.ControlScheme scheme = PlayerManager.ControlScheme.CAMERARELATIVE,
        MothController.ControlType flight = MothController.ControlType.CAMERARELATIVE)
    {
        PlayerRig rig = PlayerRig.Build(start, scheme);
        rig.mothController.controlType = flight;
        Engine.Step();
        return rig;
    }

    static void Hold(string axis, float seconds)
    {
        Input.SetAxis(axis, 1);
        Engine.Run(seconds);
        Input.SetAxis(axis, 0);
    }

    static void Press(string button)
    {
        Input.SetButton(button, true);
        Engine.Step();
        Input.SetButton(button, false);
    }

    static void Near(Vector3 expected, Vector3 actual, float within = 0.1f)
    {
        Assert.True(Vector3.Distance(expected, actual) < within, "expected " + expected + ", was " + actual);
    }

    static Vector3 Flat(Vector3 v)
    {
        v.y = 0;
        return v.normalized;
    }

    static bool Plays(GameObject go, string clip) { return go.animation.IsPlaying(clip); }

    static float Fade(PlayerRig rig) { return rig.fade.fadeMaterial.color.a; }

    [Fact]
    public void DetachedStartLeavesTheHeadDormantAndTheCameraOnTheMoth()
    {
        PlayerRig rig = Rig(Detached);
        Assert.False(rig.headController.IsAttached);
        Assert.True(rig.head.GetComponent<CapsuleCollider>() && !rig.head.GetComponent<CharacterController>().enabled);
        Assert.True(rig.bodyLight.enabled && !rig.stomachLight.enabled);
        Assert.True(rig.moth.GetComponent<CharacterController>().enabled);
        Near(rig.moth.transform.position + new Vector3(0, 2, -4), rig.camera.transform.position);
        // Dormant at once: Jump with the moth in reach attaches.
        Press("Jump");
        Assert.True(rig.headController.IsAttached);
    }

    [Fact]
    public void CameraRelativeWalkFollowsTheCameraAndTrotsAfterItsTime()
    {
        PlayerRig rig = Rig();
        Hold("RightHorizontal", 0.5f);
        Engine.Run(1);
        Vector3 start = rig.head.transform.position, along = Flat(rig.camera.transform.forward);
        Input.SetAxis("Vertical", 1);
        Engine.Run(1);
        Near(along, Flat(rig.head.transform.position - start));
        Near(along, rig.head.transform.forward);
        Assert.InRange(rig.head.transform.position.y, -0.01f, 0.01f);
        Assert.True(Plays(rig.head, "head_walk") && Plays(rig.moth, "moth_walk"));
        Engine.Run(3);
        Assert.True(Plays(rig.head, "head_run") && Plays(rig.moth, "moth_run"));
        Assert.Equal(rig.headController.trotSpeed, rig.headController.GetSpeed(), 1);
        Input.SetKey(KeyCode.LeftShift, true);
        Engine.Run(1);
        Assert.True(Plays(rig.head, "head_walk") && Plays(rig.moth, "moth_walk"));
        Assert.Equal(rig.headController.walkSpeed, rig.headController.GetSpeed(), 1);
        Input.SetAxis("Vertical", 0);
        Engine.Run(0.1f);
        Assert.True(Plays(rig.head, "head_idle") && Plays(rig.moth, "moth_idle"));
        Near(rig.headController.mothController.attachmentPoint.position, rig.moth.transform.position, 0.01f);
    }

    [Fact]
    public void CameraLockedHeadTurnsWithTheCameraAndWalksAlongIt()
    {
        PlayerRig rig = Rig(PlayerManager.StartState.ATTACHED, PlayerManager.ControlScheme.CAMERALOCKED);
        Engine.Run(3);
        Vector3 start = rig.head.transform.position;
        Hold("RightHorizontal", 0.9f);
        Assert.True(rig.camera.transform.forward.x > 0.5f);
        Near(Flat(rig.camera.transform.forward), rig.head.transform.forward);
        Near(start, rig.head.transform.position, 0.01f);
        Vector3 along = Flat(rig.camera.transform.forward);
        Hold("Vertical", 1);
        Near(along, Flat(rig.head.transform.position - start), 0.15f);
        Near(Flat(rig.camera.transform.forward), rig.head.transform.forward);
        // Past trotAfterSeconds of game time, the locked walk trots from its first frames.
        Assert.True(Plays(rig.head, "head_run"));
        Engine.Run(0.1f);
        Assert.True(Plays(rig.head, "head_idle"));
    }

    [Fact]
    public void JumpWhileGroundedDetachesTheMothAndTheHeadGoesDormant()
    {
        PlayerRig rig = Rig();
        Press("Jump");
        Assert.False(rig.headController.IsAttached);
        Assert.True(rig.moth.GetComponent<CharacterController>().enabled);
        Assert.True(rig.mothAudio.isPlaying && rig.mothAudio.loop && rig.mothAudio.clip.name == "fly");
        Assert.True(Plays(rig.moth, "moth_idleFly") && Plays(rig.head, "head_idle2Dormant"));
        Assert.True(rig.head.GetComponent<CapsuleCollider>() && !rig.head.GetComponent<CharacterController>().enabled);
        Assert.True(rig.bodyLight.enabled && !rig.stomachLight.enabled);
        // Dormant only once the clip is over: until then Jump does not attach.
        Engine.Run(0.5f);
        Press("Jump");
        Assert.False(rig.headController.IsAttached);
        Engine.Run(0.5f);
        Press("Jump");
        Assert.True(rig.headController.IsAttached);
    }

    [Fact]
    public void CameraRelativeFlightFlapsSteersGlidesAndWalksOnTheGround()
    {
        PlayerRig rig = Rig();
        Transform moth = rig.moth.transform;
        Press("Jump");
        float y = moth.position.y;
        Input.SetMouseButton(0, true);
        Engine.Run(1);
        Input.SetMouseButton(0, false);
        Assert.True(moth.position.y > y + 1);
        Hold("Horizontal", 1);
        Assert.True(moth.position.x > 2 && moth.forward.x > 0.8f);
        y = moth.position.y;
        Engine.Run(1);
        Assert.InRange(y - moth.position.y, 0.01f, 0.2f);
        Hold("Down", 3);
        Assert.InRange(moth.position.y, 0.19f, 0.21f);
        Assert.True(Plays(rig.moth, "moth_idleWalk_OFF") && !rig.mothAudio.isPlaying);
        float x = moth.position.x;
        Hold("Horizontal", 0.5f);
        Assert.True(Plays(rig.moth, "moth_walk_OFF") && moth.position.x > x + 0.3f);
        Assert.InRange(moth.position.y, 0.19f, 0.21f);
        Hold("Up", 0.2f);
        Assert.True(Plays(rig.moth, "moth_idleFly") && rig.mothAudio.isPlaying && moth.position.y > 0.3f);
    }

    [Fact]
    public void HelicopterAndPlaneFlightAndPublicUpdateFlying()
    {
        foreach (MothController.ControlType type in new[] { MothController.ControlType.HELICOPTER, MothController.ControlType.PLANE })
        {
            Engine.Reset();
            PlayerRig rig = Rig(PlayerManager.StartState.ATTACHED, PlayerManager.ControlScheme.CAMERARELATIVE, type);
            Transform moth = rig.moth.transform;
            Press("Jump");
            Vector3 start = moth.position;
            Hold("Horizontal", 1);
            Assert.InRange(moth.position.x - start.x, 4.5f, 5.01f);
            Assert.Equal(start.y, moth.position.y, 2);
            // The helicopter faces the camera's level forward, the plane its forward itself.
            Vector3 look = rig.camera.transform.forward;
            Near(type == MothController.ControlType.PLANE ? look : Flat(look), moth.forward);
            if (type == MothController.ControlType.PLANE) Assert.True(look.y < -0.2f);
            else
            {
                start = moth.position;
                Hold("Vertical", 1);
                Assert.InRange(moth.position.z - start.z, 4.5f, 5.01f);
            }
        }

        // UpdateFlying, called by a host while the controller is off: pitch up to 45, yaw, Up goes forward.
        PlayerRig r = PlayerRig.Build();
        Engine.Step();
        Press("Jump");
        r.mothController.enabled = false;
        Transform m = r.moth.transform;
        Input.SetAxis("Vertical", 1);
        for (int i = 0; i < 60; i++) { Engine.Step(); r.mothController.UpdateFlying(); }
        Assert.InRange(m.eulerAngles.x, 43f, 45f);
        Input.SetAxis("Vertical", 0);
        for (int i = 0; i < 60; i++) { Engine.Step(); r.mothController.UpdateFlying(); }
        Near(Vector3.forward, m.forward, 0.01f);
        Input.SetAxis("Horizontal", 1);
        for (int i = 0; i < 30; i++) { Engine.Step(); r.mothController.UpdateFlying(); }
        Assert.InRange(m.eulerAngles.y, 49f, 51f);
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Up", 1);
        Vector3 from = m.position;
        for (int i = 0; i < 60; i++) { Engine.Step(); r.mothController.UpdateFlying(); }
        Near(from + m.forward * 5, m.position, 0.2f);
    }

    [Fact]
    public void JumpWhileDormantWithTheMothInReachReattaches()
    {
        PlayerRig rig = Rig();
        Press("Jump");
        Hold("Horizontal", 0.3f);
        Engine.Run(0.8f);
        Transform point = rig.mothController.attachmentPoint;
        Assert.True(Vector3.Distance(point.position, rig.moth.transform.position) > 0.3f);
        Press("Jump");
        Assert.True(rig.headController.IsAttached && !rig.moth.GetComponent<CharacterController>().enabled);
        Assert.True(Plays(rig.head, "head_dormant2Idle") && !rig.mothAudio.isPlaying);
        Assert.True(rig.headAudio.isPlaying && rig.headAudio.clip.name == "attach");
        Assert.True(!rig.bodyLight.enabled && rig.stomachLight.enabled);
        // The moth tweens toward the point; the head's AttachDone (after its clip) idles it on it.
        float away = Vector3.Distance(point.position, rig.moth.transform.position);
        Engine.Run(0.9f);
        Assert.True(Vector3.Distance(point.position, rig.moth.transform.position) < away - 0.1f);
        Assert.True(rig.head.GetComponent<CapsuleCollider>() && !rig.head.GetComponent<CharacterController>().enabled);
        Engine.Run(0.2f);
        Near(point.position, rig.moth.transform.position, 0.01f);
        Assert.True(Plays(rig.moth, "moth_idle"));
        CharacterController shape = rig.head.GetComponent<CharacterController>();
        Assert.True(shape.enabled && shape.height == 1 && shape.center.y == 0.5f);
        Assert.Null(rig.head.GetComponent<CapsuleCollider>());
        Engine.Run(1);
        Near(rig.head.transform.position + new Vector3(0, 2, -4), rig.camera.transform.position, 0.5f);
    }

    [Fact]
    public void DetachNeedsGroundAndAttachNeedsTheMothInReach()
    {
        PlayerRig rig = PlayerRig.Build();
        rig.head.transform.position = new Vector3(0, 5, 0);
        Engine.Step();
        Press("Jump");
        Assert.True(rig.headController.IsAttached);

        rig = Rig();
        Press("Jump");
        Engine.Run(1);
        Hold("Up", 2);
        Press("Jump");
        Assert.False(rig.headController.IsAttached);
    }

    [Fact]
    public void DeathFadesOutThenRespawnsMothHeadAndCamera()
    {
        PlayerRig rig = Rig();
        Engine.Run(3);
        Hold("Vertical", 1);
        Engine.Run(1);
        Vector3 saved = rig.head.transform.position;
        Assert.True(saved.z > 2);
        Press("Jump");
        Hold("Horizontal", 1);
        rig.manager.Death(PlayerManager.PlayerType.MOTH, PlayerManager.DeathType.DEFAULT);
        Vector3 dead = rig.moth.transform.position;
        Engine.Run(1);
        Near(dead, rig.moth.transform.position, 0.01f);
        Assert.InRange(Fade(rig), 0.4f, 0.6f);
        Engine.Run(1.1f);
        Near(new Vector3(0, 1.2f, 0), rig.moth.transform.position);
        Near(saved, rig.head.transform.position, 0.01f);
        Assert.False(rig.headController.IsAttached);
        Near(rig.moth.transform.position + new Vector3(0, 2, -4), rig.camera.transform.position, 0.2f);
        // The moth starts flying again after 2 s, while the screen fades back in.
        Hold("Horizontal", 1);
        Near(new Vector3(0, 1.2f, 0), rig.moth.transform.position, 0.05f);
        Hold("Horizontal", 1.6f);
        Assert.True(rig.moth.transform.position.x > 0.5f);
        Assert.Equal(0f, Fade(rig));
    }

    [Fact]
    public void MothDeathCountsOnlyWhileDetachedAndGForcesARespawn()
    {
        PlayerRig rig = Rig();
        Engine.Run(3);
        rig.manager.Death(PlayerManager.PlayerType.MOTH, PlayerManager.DeathType.DEFAULT);
        Engine.Run(2.5f);
        Assert.True(rig.headController.IsAttached);
        Assert.Equal(0f, Fade(rig));

        rig.manager.Death(PlayerManager.PlayerType.MOTHHEAD, PlayerManager.DeathType.DEFAULT);
        Engine.Step();
        Assert.True(Plays(rig.head, "head_dieLeft") && Fade(rig) > 0);
        Engine.Run(2.1f);
        Assert.False(rig.headController.IsAttached);

        Engine.Run(4);
        Input.SetKey(KeyCode.G, true);
        Engine.Step();
        Assert.True(Fade(rig) > 0);
    }

    [Fact]
    public void RespawnPointsAreSavedOnlyWhenGroundedAndClear()
    {
        // Water (a no-respawn layer) all around: no point is saved while walking in it.
        PlayerRig rig = PlayerRig.Build();
        BoxCollider water = new GameObject("Water").AddComponent<BoxCollider>();
        water.gameObject.layer = 4;
        water.isTrigger = true;
        water.size = new Vector3(10, 2, 10);
        rig.root.GetComponent<CharacterReSpawn>().noReSpawnLayers = 1 << 4;
        Engine.Step();
        Hold("Vertical", 1.2f);
        Engine.Run(1);
        Near(Vector3.zero, rig.root.GetComponent<CharacterReSpawn>().GetSpawnNode().transform.position, 0.01f);

        // Off the edge of a small ground: no point is saved while falling.
        Engine.Reset();
        rig = PlayerRig.Build();
        rig.ground.GetComponent<BoxCollider>().size = new Vector3(2, 1, 2);
        Engine.Step();
        Hold("Vertical", 1.2f);
        Engine.Run(1);
        Assert.True(rig.head.transform.position.y < 0);
        Near(Vector3.zero, rig.root.GetComponent<CharacterReSpawn>().GetSpawnNode().transform.position, 0.01f);
    }

    static AudioTrigger Interactive(Vector3 at, BaseTrigger.MothAction action, Vector3 point)
    {
        AudioTrigger trigger = Add<AudioTrigger>("Interactive", at);
        trigger.tag = "Trigger";
        BoxCollider box = trigger.gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(3, 3, 3);
        trigger.triggerType = BaseTrigger.TriggerType.INTERACTIVE;
        trigger.mothAction = action;
        trigger.mothInteractionPoint = new GameObject("Point");
        trigger.mothInteractionPoint.transform.position = point;
        trigger.source = trigger.gameObject.AddComponent<AudioSource>();
        trigger.clip = PlayerRig.Sound("chime");
        return trigger;
    }

    [Fact]
    public void MothLandsOnOrAttacksAnInteractiveTrigger()
    {
        PlayerRig rig = Rig(Detached);
        Transform moth = rig.moth.transform;
        AudioTrigger land = Interactive(new Vector3(5, 1.5f, 0), BaseTrigger.MothAction.LAND, new Vector3(5, 0.5f, 0));
        moth.position = new Vector3(5, 1.5f, 0);
        Engine.Step();
        Press("Jump");
        Engine.Run(2.1f);
        Near(new Vector3(5, 0.5f, 0), moth.position, 0.01f);
        Assert.False(land.source.isPlaying);
        Engine.Run(0.5f);
        Assert.True(land.source.isPlaying);
        Hold("Horizontal", 0.5f);
        Near(new Vector3(5, 0.5f, 0), moth.position, 0.01f);
        Press("Jump");
        Hold("Horizontal", 1);
        Assert.True(moth.position.x > 5.5f);

        AudioTrigger attack = Interactive(new Vector3(-5, 1.5f, 0), BaseTrigger.MothAction.ATTACK, new Vector3(-5, 1.5f, 2));
        moth.position = new Vector3(-5, 1.5f, 0);
        Engine.Step();
        Press("Jump");
        Engine.Run(0.2f);
        Near(new Vector3(-5, 1.5f, 2), moth.position, 0.05f);
        Assert.False(attack.source.isPlaying);
        Engine.Run(0.22f);
        Near(new Vector3(-5, 1.5f, 0), moth.position, 0.05f);
        Assert.True(attack.source.isPlaying);
    }

    [Fact]
    public void OnlyTheCurrentActiveInteractiveTriggerOfTheMothIsFired()
    {
        PlayerRig rig = Rig(Detached);
        AudioTrigger trigger = Interactive(new Vector3(5, 1.5f, 0), BaseTrigger.MothAction.NONE, Vector3.zero);
        rig.moth.transform.position = new Vector3(5, 1.5f, 0);
        Engine.Step();
        trigger.triggerBody = BaseTrigger.TriggerBody.MOTHHEAD;
        Press("Jump");
        trigger.triggerBody = BaseTrigger.TriggerBody.BOTH;
        trigger.triggerType = BaseTrigger.TriggerType.TRIGGER;
        Press("Jump");
        trigger.triggerType = BaseTrigger.TriggerType.INTERACTIVE;
        Assert.False(trigger.source.isPlaying);
        Press("Jump");
        Assert.True(trigger.source.isPlaying);

        trigger.source.Stop();
        trigger.Disable();
        Press("Jump");
        Assert.False(trigger.source.isPlaying);
        trigger.Activate();
        Engine.Step();
        rig.moth.transform.position = new Vector3(10, 1.5f, 0);
        Engine.Step();
        Press("Jump");
        Assert.False(trigger.source.isPlaying);
    }

    [Fact]
    public void TurnCameraFollowsItsTargetTurnsAroundItAndIsHandedAway()
    {
        PlayerRig rig = Rig();
        Transform cam = rig.camera.transform;
        Vector3 behind = new Vector3(-4, 2, 0);
        Hold("RightHorizontal", 0.9f);
        Engine.Run(1);
        Near(behind, cam.position, 0.2f);
        Assert.True(cam.forward.x > 0.8f);
        Press("Jump");
        Engine.Run(1.5f);
        Near(rig.moth.transform.position + behind, cam.position, 0.2f);
        Press("Jump");
        Engine.Run(2);
        Near(rig.head.transform.position + behind, cam.position, 0.2f);
        rig.turnCamera.Deactivate();
        Vector3 held = cam.position;
        Hold("Vertical", 1);
        Near(held, cam.position, 0.001f);
        rig.turnCamera.Activate();
        Engine.Run(2);
        Near(rig.head.transform.position + behind, cam.position, 0.2f);
    }

    [Fact]
    public void LockedCameraSwingsBehindItsTargetAndReSpawnPutsItThereAtOnce()
    {
        foreach (PlayerManager.ControlScheme scheme in new[] { PlayerManager.ControlScheme.CAMERALOCKED, PlayerManager.ControlScheme.CAMERARELATIVE })
        {
            Engine.Reset();
            PlayerRig rig = Rig(PlayerManager.StartState.ATTACHED, scheme);
            rig.head.transform.rotation = Quaternion.Euler(0, 90, 0);
            Engine.Run(2);
            bool locked = scheme == PlayerManager.ControlScheme.CAMERALOCKED;
            Near(locked ? new Vector3(-4, 2, 0) : new Vector3(0, 2, -4), rig.camera.transform.position, 0.2f);
            rig.turnCamera.ReSpawn();
            Near(new Vector3(-4, 2, 0), rig.camera.transform.position, 0.001f);
        }
    }

    [Fact]
    public void DeathTriggerKillsItsBodyThroughThePlayerManager()
    {
        PlayerRig rig = Rig();
        DeathTrigger trap = Add<DeathTrigger>("Trap", new Vector3(0, 0.5f, 3));
        trap.triggerType = BaseTrigger.TriggerType.TRIGGER;
        trap.triggerTag = "PlayerMothHead";
        trap.deathBody = PlayerManager.PlayerType.MOTHHEAD;
        trap.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        Hold("Vertical", 1);
        Assert.True(Plays(rig.head, "head_dieLeft"));
        Engine.Run(2.1f);
        Assert.False(rig.headController.IsAttached);
    }

    static void Zone(float z, bool moth, bool head)
    {
        DeathZone zone = Add<DeathZone>("DeathZone");
        zone.deathForMoth = moth;
        zone.deathForMothHead = head;
        BoxCollider volume = new GameObject("Volume").AddComponent<BoxCollider>();
        volume.transform.parent = zone.transform;
        volume.transform.position = new Vector3(0, 1, z);
        volume.size = new Vector3(4, 2, 1);
        volume.isTrigger = true;
        volume.gameObject.AddComponent<DeathZoneHelper>();
    }

    [Fact]
    public void DeathZonesKillTheMothOrTheHeadByTagUnlessExempt()
    {
        PlayerRig rig = Rig();
        Zone(3, true, false);
        Zone(6, false, true);
        Hold("Vertical", 2.5f);
        Assert.InRange(rig.head.transform.position.z, 5, 6);
        Assert.True(Plays(rig.head, "head_dieLeft"));
        Engine.Run(4.1f);
        Assert.False(rig.headController.IsAttached);
        Hold("Vertical", 1.5f);
        Vector3 dead = rig.moth.transform.position;
        Assert.InRange(dead.z, 2, 3);
        Hold("Vertical", 0.2f);
        Near(dead, rig.moth.transform.position, 0.001f);
        Assert.True(Fade(rig) > 0);
    }

    [Fact]
    public void PoiCutSceneTakesTheCameraShowsItsTargetAndGivesItBack()
    {
        PlayerRig rig = Rig();
        Engine.Run(3);
        rig.dof.focalSize = 0.2f;
        rig.dof.aperture = 3;
        rig.dof.target = rig.head.transform;
        ActivatePoi poi = Add<ActivatePoi>("Poi", new Vector3(10, 0, 5));
        poi.showTarget = new GameObject("Show").transform;
        poi.showTarget.position = new Vector3(10, 0, 10);
        poi.clip2Play = PlayerRig.Clip("pan", 5);
        Engine.Step();
        Assert.Same(poi.showTarget, rig.dof.target);
        Vector3 held = rig.camera.transform.position;
        Hold("Vertical", 1);
        Near(held, rig.camera.transform.position, 0.001f);
        Engine.Run(1.3f);
        Assert.False(rig.mothController.enabled || rig.headController.enabled);
        Assert.True(Fade(rig) > 0.5f);
        Engine.Run(0.7f);
        Assert.Null(rig.camera.transform.parent);
        Assert.True(Plays(rig.camera, "pan"));
        Assert.Equal(5, rig.dof.focalLength, 3);
        Engine.Run(7);
        Assert.Same(rig.root.transform, rig.camera.transform.parent);
        Assert.True(rig.mothController.enabled && rig.headController.enabled && !rig.camera.animation.isPlaying);
        Assert.True(rig.dof.aperture == 1 && rig.dof.blur == 5.5f && rig.dof.focalSize == 0.2f && rig.dof.target == rig.head.transform);
        Engine.Run(0.5f);
        Assert.False(poi.gameObject.active);

        // Escape aborts into Finish; a poi that is not one-shot stays on.
        poi = Add<ActivatePoi>("Poi2", new Vector3(10, 0, 5));
        poi.showTarget = rig.head.transform;
        poi.clip2Play = PlayerRig.Clip("pan", 5);
        poi.oneShot = false;
        Engine.Run(3);
        Input.SetKey(KeyCode.Escape, true);
        Engine.Run(2.3f);
        Assert.Same(rig.root.transform, rig.camera.transform.parent);
        Assert.True(rig.mothController.enabled && !rig.camera.animation.isPlaying && poi.gameObject.active);
    }

    [Fact]
    public void PoiCameraSwapsWithTheMothCameraOnceEachWay()
    {
        PlayerRig rig = Rig();
        Camera moth = rig.camera.camera, cam = Add<Camera>("PoiCamera", new Vector3(0, 4, -4));
        cam.gameObject.AddComponent<DofController>();
        PoiCamera poi = cam.gameObject.AddComponent<PoiCamera>();
        poi.mothCamera = moth;
        poi.target = rig.head.transform;
        moth.cullingMask = 5;
        Engine.Step();
        Assert.True(!cam.enabled && moth.enabled && cam.cullingMask == 5);
        poi.Activate();
        Assert.True(cam.enabled && !moth.enabled);
        moth.enabled = true;
        poi.Activate();
        Assert.True(moth.enabled);
        moth.enabled = false;
        poi.Deactivate();
        Assert.True(!cam.enabled && moth.enabled);
        poi.Deactivate();
        Hold("Vertical", 1);
        Assert.Equal(Vector3.Distance(cam.transform.position, rig.head.transform.position), cam.GetComponent<DofController>().focalLength, 2);
    }

    [Fact]
    public void BoidsSpawnInTheControllerAndFlockTowardTheTargetWithinTheirSpeeds()
    {
        BoidController flock = Add<BoidController>("Flock", new Vector3(0, 5, 0));
        flock.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 2, 4);
        flock.prefab = Add<BoidFlocking>("Boid", new Vector3(50, 0, 0));
        flock.target = new GameObject("Target").transform;
        flock.target.position = new Vector3(0, 5, 20);
        flock.flockSize = 10;
        flock.minVelocity = 1;
        flock.maxVelocity = 3;
        Engine.Step();
        BoidFlocking[] boids = flock.GetComponentsInChildren<BoidFlocking>();
        Assert.Equal(10, boids.Length);
        foreach (BoidFlocking boid in boids)
            Assert.True(Vector3.Distance(Vector3.zero, boid.transform.localPosition) < 3 && boid.controller == flock);
        Engine.Run(3);
        Vector3 center = Vector3.zero;
        foreach (BoidFlocking boid in boids)
        {
            Assert.InRange(boid.velocity.magnitude, 0.99f, 3.01f);
            center += boid.transform.localPosition / 10;
        }
        Assert.True(center.z > 3);
        Near(new Vector3(50, 0, 0), flock.prefab.transform.position, 0.001f);
    }
}
