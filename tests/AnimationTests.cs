/*
 * Scene tests that build small setups in code, step the engine and check which animation clips
 * play, where objects move and which audio clips their sources were handed. Anim, Clip, Heard and
 * Walker assemble the pieces each test needs. The tests then advance time with Engine.Step or
 * Engine.Run and assert on the state that results. Heard clears each source's clip after recording
 * it, so a test sees one entry for each step in which a clip was assigned, not how long that clip
 * played.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class AnimationTests : SceneTest
{
    /// <summary>
    /// Adds every clip under its own name and makes the first one the default, so clips[0] is what
    /// starts when playAutomatically is true. An empty clips array throws at clips[0].
    /// </summary>
    static Animation Anim(GameObject go, bool playAutomatically, params AnimationClip[] clips)
    {
        Animation animation = go.AddComponent<Animation>();
        foreach (AnimationClip clip in clips) animation.AddClip(clip, clip.name);
        animation.clip = clips[0];
        animation.playAutomatically = playAutomatically;
        return animation;
    }

    /// <summary>
    /// Loop is used for clips that must keep cycling, and Default for clips the tests expect to run
    /// out and stop.
    /// </summary>
    static AnimationClip Clip(string name, float length = 1f, WrapMode wrapMode = WrapMode.Default)
    {
        AnimationClip clip = PlayerRig.Clip(name, length);
        clip.wrapMode = wrapMode;
        return clip;
    }

    /// Steps the engine and lists the clips the sources were given, in order.
    static string Heard(float seconds, params AudioSource[] sources)
    {
        string heard = "";
        // Converts seconds to whole steps at 60 per second, rounded: 1.3 s gives 78 steps and 0.04
        // s gives 2.
        for (int i = 0; i < (int)Math.Round(seconds * 60); i++)
        {
            Engine.Step();
            // Clearing the clip after reading it means the next step records only a newly assigned
            // clip. Several assignments to one source within the same step therefore show as a
            // single entry.
            foreach (AudioSource s in sources)
                if (s.clip) { heard += s.clip.name + " "; s.clip = null; }
        }
        return heard.Trim();
    }

    /// A character on a "Grass" ground whose looping 1 s walk clip has steps at 0.2 s and 0.7 s,
    /// slides at 0.4 s and 0.9 s (0 when slideFrames is false).
    static FootstepAudioController Walker(FootstepAudioController.PlayType playType, bool slideFrames = true)
    {
        // The ground box spans y -1 to 0, so its top is at 0. Its Grass tag is what selects the
        // grass entry below.
        GameObject ground = new GameObject("Ground");
        ground.tag = "Grass";
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(10, 1, 10);
        CharacterController body = Add<CharacterController>("Moth", new Vector3(0, 0.5f, 0));
        body.center = new Vector3(0, 1, 0);
        AnimationClip walk = Clip("walk", 1, WrapMode.Loop);
        Anim(body.gameObject, true, walk);
        FootstepAudioController steps = body.gameObject.AddComponent<FootstepAudioController>();
        steps.footStepSource = Add<AudioSource>("Steps");
        steps.slideSource = Add<AudioSource>("Slides");
        FootstepAudio grass = new FootstepAudio { groundTag = "Grass" };
        // Grass has two step clips, a and b, so sequential play alternates a, b, a. The untagged
        // entry with clip x comes first in the list and is never heard, so the ground tag, not
        // list order, picks the entry.
        foreach (string n in new[] { "a", "b" }) grass.footstepAudio.Add(new AudioClipList { clip = PlayerRig.Sound(n) });
        grass.slideAudio.Add(new AudioClipList { clip = PlayerRig.Sound("s") });
        FootstepAudio other = new FootstepAudio();
        other.footstepAudio.Add(new AudioClipList { clip = PlayerRig.Sound("x") });
        steps.footstepAudio = new List<FootstepAudio> { other, grass };
        steps.animationTimes = new List<FootstepAnimationTimes> { new FootstepAnimationTimes {
            // The frame values read as seconds and frames at 30 fps: 0.06 is 6 frames, or 0.2 s;
            // 0.21 is 21 frames, or 0.7 s; 0.12 is 0.4 s; and 0.27 is 0.9 s.
            animClip = walk, frameLeftFoot = 0.06f, frameRightFoot = 0.21f,
            frameSlideLeftFoot = slideFrames ? 0.12f : 0, frameSlideRightFoot = slideFrames ? 0.27f : 0 } };
        steps.playType = playType;
        // One Move down puts the controller in contact with the ground before the first step.
        body.Move(Vector3.down);
        return steps;
    }

    // Footsteps need the physics stand-in (ground contact and the ray down).
    [Fact]
    public void FootstepsPlayTheGroundsStepAndSlideClipsInTurn()
    {
        FootstepAudioController steps = Walker(FootstepAudioController.PlayType.SEQUENTIAL);
        // In 1.3 s the events fall at 0.2 (a), 0.4 (s), 0.7 (b), 0.9 (s) and, after the loop
        // restarts, at 1.2 (a). The next slide, at 1.4 s, lies past the window.
        Assert.Equal("a s b s a", Heard(1.3f, steps.footStepSource, steps.slideSource));
    }

    [Fact]
    public void FootstepsPickRandomlyAndOnlyWhenGroundedWithBothSources()
    {
        // Slide frames left at 0 fire at each start of the clip (both in one frame).
        FootstepAudioController steps = Walker(FootstepAudioController.PlayType.RANDOMIZE, false);
        string[] heard = Heard(4f, steps.footStepSource, steps.slideSource).Split(' ');
        // 240 steps cover loop starts at 0, 1, 2 and 3 s. Each loop adds one slide entry, because
        // both zero-time slides land in one step, plus two steps, so 4 × 3 = 12 entries. The slide
        // comes first in each group, which the index % 3 check relies on.
        Assert.Equal(12, heard.Length);
        Assert.Equal(new[] { "s", "s", "s", "s" }, heard.Where((w, i) => i % 3 == 0));
        // Eight picks include both grass clips.
        Assert.Contains("a", heard);
        Assert.Contains("b", heard);

        // Lifting the body off the ground silences both sources for a full loop.
        steps.GetComponent<CharacterController>().Move(Vector3.up);
        Assert.Equal("", Heard(1f, steps.footStepSource, steps.slideSource));

        Engine.Reset();
        steps = Walker(FootstepAudioController.PlayType.SEQUENTIAL);
        // Without a slide source the controller plays nothing and disables itself.
        steps.slideSource = null;
        Assert.Equal("", Heard(1f, steps.footStepSource));
        Assert.False(steps.enabled);
    }

    [Fact]
    public void BodySpotlightPulsesItsSoundAtTheClipEventTime()
    {
        GameObject go = new GameObject("BodyLight");
        Light light = go.AddComponent<Light>();
        light.enabled = false;
        AudioSource audio = go.AddComponent<AudioSource>();
        AnimationClip pulse = Clip("pulse", 1, WrapMode.Loop);
        Animation anim = Anim(go, false, pulse);
        BodySpotlight spot = go.AddComponent<BodySpotlight>();
        spot.clip = pulse;
        spot.pulseSound = PlayerRig.Sound("pulse");
        // The pulse is due 0.5 s into the clip. It is not playing at 0.4 s, is playing by 0.6 s,
        // and the source then holds the pulse sound.
        spot.time = 0.5f;
        Engine.Step();
        spot.StartLight();
        Assert.True(light.enabled && anim.isPlaying);
        Engine.Run(0.4f);
        Assert.False(audio.isPlaying);
        Engine.Run(0.2f);
        Assert.True(audio.isPlaying);
        Assert.Same(spot.pulseSound, audio.clip);
        // StopLight undoes StartLight: the light goes off and the animation stops.
        spot.StopLight();
        Assert.False(light.enabled || anim.isPlaying);
    }

    [Fact]
    public void AnimationTriggerPlaysItsClipsThenReturnsToTheDefaults()
    {
        Animation gate = Anim(new GameObject("Gate"), true, Clip("closed", 1, WrapMode.Loop), Clip("open"));
        Animation bell = Anim(new GameObject("Bell"), false, Clip("still"), Clip("ring", 0.5f));
        AnimationTrigger trigger = Add<AnimationTrigger>("Trigger");
        trigger.triggerType = BaseTrigger.TriggerType.OTHER;
        trigger.animation = gate;
        trigger.clip = gate["open"].clip;
        trigger.animationList = new[] { bell };
        trigger.clipList = new[] { bell["ring"].clip };
        trigger.returnToDefault = true;
        // Half a second passes first, so the gate's looping closed clip is already running when
        // the trigger fires.
        Engine.Run(0.5f);
        trigger.OutsideTrigger();
        Assert.True(gate.IsPlaying("open") && bell.IsPlaying("ring"));
        // At 0.6 s the 0.5 s ring has ended and the bell is back on its default still clip, while
        // the 1 s open clip still runs.
        Engine.Run(0.6f);
        Assert.True(gate.IsPlaying("open") && bell.IsPlaying("still"));
        // At 1.1 s open has ended and the gate is back on closed. The bell's still clip, started
        // at about 0.5 s, is still within its 1 s.
        Engine.Run(0.5f);
        Assert.True(gate.IsPlaying("closed") && bell.isPlaying);
        // At 1.6 s the non-looping still clip has run out, so the bell is idle.
        Engine.Run(0.5f);
        Assert.False(bell.isPlaying);
    }

    [Fact]
    public void LeverFlyEventWakesTheFlyingAmbientsBelowIt()
    {
        GameObject lever = new GameObject("Lever");
        lever.AddComponent<LadyBugLeverTrigger>();
        AnimationClip pull = Clip("pull");
        // The Fly event 0.5 s into pull is what wakes the bugs; nothing enables them before that.
        pull.AddEvent(new AnimationEvent { time = 0.5f, functionName = "Fly" });
        Animation anim = Anim(lever, false, pull);
        List<SimpleFlyingAmbient> bugs = new List<SimpleFlyingAmbient>();
        for (int i = 0; i < 3; i++)
        {
            SimpleFlyingAmbient bug = Add<SimpleFlyingAmbient>("LadyBug");
            // Bug 0 is a child of the lever and bug 1 a child of bug 0, while bug 2 stays at the
            // root. The test therefore shows that the wake-up reaches grandchildren but not
            // objects outside the lever's hierarchy.
            if (i < 2) bug.transform.parent = i == 0 ? lever.transform : bugs[0].transform;
            bug.enabled = false;
            bugs.Add(bug);
        }
        Engine.Step();
        anim.Play();
        Engine.Run(0.4f);
        Assert.DoesNotContain(bugs, b => b.enabled);
        Engine.Run(0.2f);
        Assert.True(bugs[0].enabled && bugs[1].enabled && !bugs[2].enabled);
        Engine.Run(1f);
        // A second later the woken grandchild has moved off the origin, while the unparented bug
        // is still where it started.
        Assert.NotEqual(Vector3.zero, bugs[1].transform.position);
        Assert.Equal(Vector3.zero, bugs[2].transform.position);
    }

    [Fact]
    public void FlyingAmbientWandersRestsAndFliesBack()
    {
        SimpleFlyingAmbient bug = Add<SimpleFlyingAmbient>("Bug");
        AudioSource audio = bug.gameObject.AddComponent<AudioSource>();
        bug.idle = Clip("idle", 1, WrapMode.Loop);
        bug.fly = Clip("fly", 1, WrapMode.Loop);
        Animation anim = Anim(bug.gameObject, false, bug.fly, bug.idle);
        bug.idleSound = PlayerRig.Sound("idleSound");
        bug.flySound = PlayerRig.Sound("flySound");
        bug.restPosition = new GameObject("Rest").transform;
        bug.restPosition.position = new Vector3(3, 0.5f, 0);
        float farthest = 0;
        int phase = 0;
        // Runs up to 60 s of steps. Phase goes from 0 to 1 once the bug rests within 0.1 of the
        // rest point with the idle clip and idle sound. It goes from 1 to 2 once the bug has left
        // with the fly clip and fly sound, and the loop stops at phase 2.
        for (int i = 0; i < 60 * 60 && phase < 2; i++)
        {
            Engine.Step();
            farthest = Math.Max(farthest, bug.transform.position.magnitude);
            bool resting = Vector3.Distance(bug.transform.position, bug.restPosition.position) <= 0.1f;
            if (phase == 0 && resting && anim.IsPlaying("idle") && audio.clip == bug.idleSound) phase = 1;
            if (phase == 1 && !resting && anim.IsPlaying("fly") && audio.clip == bug.flySound) phase = 2;
        }
        Assert.Equal(2, phase);
        // farthest is measured from the origin, where the bug starts; the rest point lies about 3
        // units away.
        Assert.True(farthest > 1 && farthest < 11);
    }

    [Fact]
    public void CrawlingAmbientHidesFromTheMothNearby()
    {
        GameObject moth = new GameObject("Moth");
        moth.tag = "PlayerMoth";
        moth.transform.position = new Vector3(20, 0, 0);
        SimpleCrawlingAmbient bug = Add<SimpleCrawlingAmbient>("Bug");
        bug.idle = Clip("idle", 1, WrapMode.Loop);
        bug.crawl = Clip("crawl", 1, WrapMode.Loop);
        bug.hideIn = Clip("hideIn");
        bug.hideOut = Clip("hideOut");
        Animation anim = Anim(bug.gameObject, false, bug.crawl, bug.idle, bug.hideIn, bug.hideOut);
        // With the moth 20 units away, the bug crawls for 3 s and ends between 0.01 and 2.5 units
        // from its start.
        Engine.Run(3f);
        Assert.True(anim.IsPlaying("crawl"));
        Assert.InRange(bug.transform.position.magnitude, 0.01f, 2.5f);

        // With the moth 1 unit away, the bug switches to idle within one step and crawl's speed is
        // set to 0.
        moth.transform.position = bug.transform.position + Vector3.right;
        Engine.Step();
        Assert.True(anim.IsPlaying("idle"));
        Assert.Equal(0, anim["crawl"].speed);
        Engine.Run(2.5f);
        // By the time the moth leaves, after 2.5 s, the bug is playing hideIn. 11 s later it
        // crawls again at speed 1 from a different spot.
        moth.transform.position = new Vector3(20, 0, 0);
        Vector3 hidden = bug.transform.position;
        Assert.True(anim.IsPlaying("hideIn"));
        Engine.Run(11f);
        Assert.True(anim.IsPlaying("crawl"));
        Assert.Equal(1, anim["crawl"].speed);
        Assert.NotEqual(hidden, bug.transform.position);
    }

    [Fact]
    public void GlowWormsStartWithinASecondEachAtItsOwnTime()
    {
        GlowWormDesync desync = Add<GlowWormDesync>("Worms");
        List<Animation> worms = new List<Animation>();
        for (int i = 0; i < 4; i++)
        {
            GameObject worm = new GameObject("Worm");
            worm.transform.parent = desync.transform;
            // Each glow clip runs 5 s, so its time never wraps within the 90 stepped frames. A
            // time of at most one frame (1/60 s plus a small float tolerance) marks the frame in
            // which it started.
            worms.Add(Anim(worm, false, Clip("glow", 5, WrapMode.Loop)));
        }
        // The fourth worm is inactive throughout, so at most three start frames can appear.
        worms[3].gameObject.SetActive(false);
        HashSet<int> startFrames = new HashSet<int>();
        for (int frame = 1; frame <= 90; frame++)
        {
            Engine.Step();
            foreach (Animation w in worms)
                if (w.isPlaying && w["glow"].time <= 1 / 60f + 1e-5f) startFrames.Add(frame);
        }
        // Three distinct frames show that the three active worms started at different times, and
        // frame 62 or earlier keeps every start within about a second.
        Assert.Equal(3, startFrames.Count);
        Assert.True(startFrames.Max() <= 62);
        Assert.Null(desync.GetComponent<GlowWormDesync>());
        // The desync component has removed itself, so reactivating the fourth worm does not start
        // its clip.
        worms[3].gameObject.SetActive(true);
        Assert.False(worms[3].isPlaying);
    }

    [Fact]
    public void SecondMothAnimationStartsAfterTwelveHundredths()
    {
        Animation second = Anim(new GameObject("SecondMoth"), false, Clip("flap", 1, WrapMode.Loop));
        Add<ActivateSecondMoth>("FirstMoth").secondMoth = second.gameObject;
        Engine.Run(0.1f);
        Assert.False(second.isPlaying);
        // Not playing at 0.10 s but playing by 0.15 s brackets the 0.12 s start named in the test.
        Engine.Run(0.05f);
        Assert.True(second.isPlaying);
    }

    [Fact]
    public void SyncedAudioPlaysAtTheConvertedFrameTimesWithinTheClip()
    {
        // 0.15 and 1.06 at 30 fps are 0.5 s and 1.2 s; 3.0 s lies past the 2 s clip.
        AnimationClip intro = Clip("intro", 2, WrapMode.Loop);
        GameObject stage = new GameObject("Stage");
        Anim(stage, true, intro);
        AudioSource audio = stage.AddComponent<AudioAnimationKeySync>().audio;
        // Each sync entry stores its time in the clip's frame form, and the manager converts it
        // before matching it against the running intro clip.
        AudioAnimationSettings settings = new AudioAnimationSettings { animClip = intro, audioClipsList = new List<AudioAnimationSyncClips>() };
        foreach (float frame in new[] { 0.15f, 1.06f, 3f })
            settings.audioClipsList.Add(new AudioAnimationSyncClips { audioClip = PlayerRig.Sound("at" + frame), time = frame });
        Add<AudioAnimationSyncManager>("Sync").audioAnimationSyncList = new List<AudioAnimationSettings> { settings };
        // The Heard windows run back to back. 29 steps (about 0.48 s) hear nothing. The next 2
        // steps reach about 0.52 s and catch at0.15 at 0.5 s. The next 40 steps reach about 1.18
        // s, still short of 1.2 s.
        Assert.Equal("", Heard(0.48f, audio));
        Assert.Equal("at0.15", Heard(0.04f, audio));
        Assert.Equal("", Heard(0.66f, audio));
        // The 3 s window, which runs to about 4.18 s, hears 1.2 s and then the second loop's 2.5 s
        // and 3.2 s; at3 never plays in any loop.
        Assert.Equal("at1.06 at0.15 at1.06", Heard(3f, audio));
    }
}
