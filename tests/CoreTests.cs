/*
 * Scene tests for trigger components, sound hooks, fades followed by level loads, and a few
 * components that move or change by themselves. Each test is built in code, stepped, and checked
 * against the values the component should reach. Startup makes a trigger fire on the first engine
 * step. Fade supplies the camera overlay that the fading and level-loading tests add, and their
 * loads land about 2 s after the fade starts.
 */
using UnityEngine;
using Xunit;

public class CoreTests : SceneTest
{
    /// <summary>
    /// STARTUP triggers fire on the first step, so the tests only need Engine.Step to set them off.
    /// </summary>
    static T Startup<T>(string name) where T : BaseTrigger
    {
        T trigger = Add<T>(name);
        trigger.triggerType = BaseTrigger.TriggerType.STARTUP;
        return trigger;
    }

    static CameraFade Fade()
    {
        CameraFade fade = Add<CameraFade>("Camera");
        fade.fadeMaterial = new Material(new Shader());
        fade.fadeIntoScene = false;
        // The overlay starts fully clear and does not fade in on entry, so the first alpha change
        // a test sees comes from the component under test.
        fade.startAlpha = 0;
        return fade;
    }

    static AudioClip Sound(string name) { return PlayerRig.Sound(name); }

    [Fact]
    public void SoundHooksPlayTheirListsEachWithItsOwnIndex()
    {
        MothSoundHookController moth = Add<MothSoundHookController>("MothSound");
        AudioSource mothSource = moth.gameObject.AddComponent<AudioSource>();
        moth.flyCycle = new[] { Sound("fly") };
        MothheadSoundHookController head = Add<MothheadSoundHookController>("HeadSound");
        AudioSource headSource = head.gameObject.AddComponent<AudioSource>();
        head.playType = MothheadSoundHookController.PlayType.SEQUENTIAL;
        head.attach = new[] { Sound("a0"), Sound("a1") };
        head.detach = new[] { Sound("d0"), Sound("d1"), Sound("d2") };
        Engine.Step();

        moth.Fly();
        Assert.True(mothSource.isPlaying && mothSource.loop && mothSource.clip.name == "fly");
        moth.Land();
        Assert.False(mothSource.isPlaying);

        string played = "";
        // Attach and detach keep separate sequential indices. Attaches play a0, a1 and then wrap
        // to a0, while detaches play d0 and then d1.
        foreach (bool attach in new[] { true, false, true, true, false })
        {
            if (attach) head.Attach(); else head.Detach();
            played += headSource.clip.name + " ";
        }
        Assert.Equal("a0 d0 a1 a0 d1 ", played);
        // An empty clip list yields 0 as the next index instead of throwing.
        Assert.Equal(0, head.PlayAudio(new AudioClip[0], 1));
    }

    [Fact]
    public void AudioTriggerPlaysItsClipOnItsSource()
    {
        AudioTrigger trigger = Startup<AudioTrigger>("AudioTrigger");
        trigger.source = trigger.gameObject.AddComponent<AudioSource>();
        trigger.clip = Sound("drip");
        Engine.Step();
        Assert.True(trigger.source.isPlaying);
        Assert.Same(trigger.clip, trigger.source.clip);
    }

    [Fact]
    public void ComponentTriggerSetsItsComponentsAndFlipsThemBackAfterItsTime()
    {
        ComponentTrigger trigger = Startup<ComponentTrigger>("ComponentTrigger");
        SmoothFollow2 script = Add<SmoothFollow2>("Follower");
        script.target = script.transform;
        script.enabled = false;
        Light light = Add<Light>("Lamp");
        trigger.coms = new MonoBehaviour[] { script };
        trigger.bComs = new Behaviour[] { light };
        // setTo true enables both the MonoBehaviour and the Light on the first step. After
        // deactivateAfterTime (1 s) both are flipped to the opposite, so they are still on at 0.9
        // s and both off at 1.1 s.
        trigger.setTo = true;
        trigger.deactivateAfterTime = 1;
        light.enabled = false;
        Engine.Step();
        Assert.True(script.enabled && light.enabled);
        Engine.Run(0.9f);
        Assert.True(script.enabled);
        Engine.Run(0.2f);
        Assert.False(script.enabled || light.enabled);
    }

    [Fact]
    public void GameObjectTriggerSetsItsObjectsAndFades()
    {
        CameraFade fade = Fade();
        GameObjectTrigger trigger = Startup<GameObjectTrigger>("GameObjectTrigger");
        GameObject parent = new GameObject("Parent");
        GameObject child = new GameObject("Child");
        child.transform.parent = parent.transform;
        GameObject single = new GameObject("Single");
        GameObject singleChild = new GameObject("SingleChild");
        singleChild.transform.parent = single.transform;
        // Parent and child both start inactive; the trigger turns on the whole hierarchy, child
        // included.
        parent.SetActiveRecursively(false);
        trigger.objs = new[] { parent };
        trigger.fade = true;
        Engine.Step();
        Assert.True(parent.activeSelf && child.activeSelf);

        // The overlay fades out over the default 2 s, then back in.
        Engine.Run(1.8f);
        // 1.8 s into the 2 s fade, a linear ramp gives an alpha of 1.8 / 2 = 0.9, inside the
        // 0.85–0.95 window.
        Assert.InRange(fade.fadeMaterial.color.a, 0.85f, 0.95f);
        // By 4.3 s the fade has run out and back in, and the alpha is 0 again.
        Engine.Run(2.5f);
        Assert.Equal(0f, fade.fadeMaterial.color.a);

        trigger.objs = new[] { single };
        trigger.includeChildren = false;
        trigger.setTo = false;
        // With includeChildren off and setTo false, HackyActivation deactivates only the listed
        // object. Its child keeps activeSelf true, though it is hidden along with its parent.
        trigger.HackyActivation();
        Assert.False(single.activeSelf);
        Assert.True(singleChild.activeSelf);
    }

    [Fact]
    public void LoadLevelTriggerLoadsItsLevelOnceTheFadeIsDone()
    {
        Fade();
        LoadLevelTrigger trigger = Startup<LoadLevelTrigger>("LoadLevel");
        trigger.levelName = "Grotto2";
        // No level is loaded at 1.9 s and Grotto2 is loaded by 2.1 s, so the load waits for the
        // roughly 2 s fade.
        Engine.Run(1.9f);
        Assert.Null(Application.loadedLevelName);
        Engine.Run(0.2f);
        Assert.Equal("Grotto2", Application.loadedLevelName);
    }

    [Fact]
    public void SmoothFollow2EasesBehindOrBeforeItsTarget()
    {
        Transform target = new GameObject("Target").transform;
        target.position = new Vector3(0, 0, 10);
        SmoothFollow2 follow = Add<SmoothFollow2>("Camera");
        follow.target = target;
        // After 3 s the follower settles 3 up and 3 behind the target at z 10, at (0, 3, 7),
        // facing it to within a degree.
        Engine.Run(3);
        Assert.True(Vector3.Distance(follow.transform.position, new Vector3(0, 3, 7)) < 0.01f);
        Assert.True(Vector3.Angle(follow.transform.forward, target.position - follow.transform.position) < 1f);

        // With followBehind off the follower moves to the far side, (0, 3, 13). With
        // smoothRotation off it faces the target to within 0.1°.
        follow.followBehind = false;
        follow.smoothRotation = false;
        Engine.Run(3);
        Assert.True(Vector3.Distance(follow.transform.position, new Vector3(0, 3, 13)) < 0.01f);
        Assert.True(Vector3.Angle(follow.transform.forward, target.position - follow.transform.position) < 0.1f);
    }

    [Fact]
    public void SkipIntroFadesToWhiteAndLoadsTheGrottoUnlessTheIntroIsEnding()
    {
        Fade();
        SkipIntro skip = Add<SkipIntro>("Intro");
        IntroSceneEnd intro = skip.gameObject.AddComponent<IntroSceneEnd>();
        Engine.Step();
        // While isEnding is set, 3 s of holding Return loads nothing.
        intro.isEnding = true;
        Input.SetKey(KeyCode.Return, true);
        Engine.Run(3);
        Assert.Null(Application.loadedLevelName);

        intro.isEnding = false;
        Input.SetKey(KeyCode.Return, false);
        // With the intro no longer ending, mouse button 0 starts the skip, and the grotto scene
        // loads between 1.9 s and 2.1 s.
        Input.SetMouseButton(0, true);
        Engine.Run(1.9f);
        Assert.Null(Application.loadedLevelName);
        Engine.Run(0.2f);
        Assert.Equal("GrottoMasterScene", Application.loadedLevelName);
    }

    [Fact]
    public void AIFishSwimsAroundItsCentreOnItsOwnHeight()
    {
        Transform centre = new GameObject("Centre").transform;
        centre.position = new Vector3(5, -3, 5);
        // The fish starts 2 units above its centre, and each step it must keep y = -1 to three
        // decimals, so it swims only in its own horizontal plane.
        AIFish fish = Add<AIFish>("Fish", new Vector3(5, -1, 5));
        fish.centerAround = centre;
        // A fish with no centerAround set disables itself.
        AIFish lost = Add<AIFish>("Lost");
        Vector3 start = fish.transform.position;
        float farthest = 0;
        for (int i = 0; i < 600; i++)
        {
            Engine.Step();
            Vector3 p = fish.transform.position;
            Assert.Equal(-1f, p.y, 3);
            farthest = Mathf.Max(farthest, Vector3.Distance(p, start));
        }
        Assert.True(Vector3.Distance(start, fish.transform.position) > 0.1f);
        // Over 600 steps (10 s) the fish must stray at least 0.5 from its start but no farther
        // than swimRadius plus 1.
        Assert.InRange(farthest, 0.5f, fish.swimRadius + 1f);
        Assert.False(lost.enabled);
    }

    [Fact]
    public void TreeBarkSwaysAroundItsStartAngles()
    {
        TreeBarkAnimator tree = Add<TreeBarkAnimator>("Tree");
        tree.transform.eulerAngles = new Vector3(10, 30, 20);
        float minX = 99, maxX = -99, minZ = 99, maxZ = -99;
        for (int i = 0; i < 20 * 60; i++)
        {
            Engine.Step();
            Vector3 e = tree.transform.eulerAngles;
            minX = Mathf.Min(minX, e.x); maxX = Mathf.Max(maxX, e.x);
            minZ = Mathf.Min(minZ, e.z); maxZ = Mathf.Max(maxZ, e.z);
            Assert.Equal(30f, e.y, 2);
        }
        // From the 10, 30, 20 start, x sways 1° either way (9–11) and z sways 0.75° either way
        // (19.25–20.75) over 20 s, while y holds at 30.
        Assert.InRange(minX, 8.99f, 9.01f); Assert.InRange(maxX, 10.99f, 11.01f);
        Assert.InRange(minZ, 19.24f, 19.26f); Assert.InRange(maxZ, 20.74f, 20.76f);
    }

    [Fact]
    public void GrottoSunDriftsBetweenAnEighthAndTwiceItsStart()
    {
        GrottoSunAnimation sun = Add<GrottoSunAnimation>("Sun");
        Light light = sun.gameObject.AddComponent<Light>();
        light.intensity = 2;
        float min = 2, max = 2;
        for (int i = 0; i < 60 * 60; i++)
        {
            Engine.Step();
            min = Mathf.Min(min, light.intensity);
            max = Mathf.Max(max, light.intensity);
        }
        // An eighth of 2 is 0.25 and twice 2 is 4. Over 60 s the intensity stays inside that band
        // and varies by more than 0.2.
        Assert.True(min >= 0.25f && max <= 4f);
        Assert.True(max - min > 0.2f);
    }
}
