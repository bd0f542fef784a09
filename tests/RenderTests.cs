/*
 * Each test builds a small scene with the visual-effect components and their required parts
 * (renderer, camera, light, audio), then advances the engine with Engine.Step or Engine.Run. It
 * then reads back what was drawn, through Graphics.Drawn and GUI.labels, and the material values,
 * globals and console output the components set. The helpers here capture console output and build
 * the mushroom, psychedelic-camera, movie and ripple set-ups used by several tests. SceneTest
 * resets the engine before each test, so scenes never carry over between tests.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// The [render] jobs: effects, fade, movie, counter and ambience read back from the renderer stand-in.
public class RenderTests : SceneTest
{
    /// <summary>
    /// Absolute-tolerance check: passes when actual lies in [expected − tolerance, expected +
    /// tolerance], with a default tolerance of 0.001.
    /// </summary>
    static void Near(float expected, float actual, float tolerance = 1e-3f) { Assert.InRange(actual, expected - tolerance, expected + tolerance); }
    static void Near(Vector4 expected, Vector4 actual, float tolerance = 1e-3f)
    {
        // Applies the scalar check to each of the four components, so one component out of range
        // fails the whole vector.
        for (int i = 0; i < 4; i++) Near(expected[i], actual[i], tolerance);
    }
    /// <summary>
    /// Returns the most recent drawing made onto the given target. Null is passed for drawings made
    /// straight to the screen.
    /// </summary>
    static Drawing Last(RenderTexture target) { var d = Graphics.Drawn(target); return d[d.Count - 1]; }
    /// <summary>
    /// Runs the action with Console.Out redirected into a StringWriter and returns everything
    /// written during it.
    /// </summary>
    static string Logged(Action run)
    {
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try { run(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    /// <summary>
    /// Gives the trigger the particle emitter and sphere collider it works with; the glow objects
    /// passed in are the ones whose layers it switches.
    /// </summary>
    static MushroomTrigger Mushroom(Vector3 position, params GameObject[] mushrooms)
    {
        MushroomTrigger m = Add<MushroomTrigger>("Mushroom", position);
        m.gameObject.AddComponent<ParticleEmitter>();
        m.gameObject.AddComponent<SphereCollider>();
        m.mushrooms = mushrooms;
        return m;
    }

    /// <summary>
    /// Camera-side psychedelic set-up with every required asset filled in; tests clear single
    /// fields afterwards to exercise the switch-off paths.
    /// </summary>
    static PsychedelicEffect Psycho(Transform moth)
    {
        PsychedelicEffect fx = Add<PsychedelicEffect>("Camera");
        fx.gameObject.AddComponent<Camera>();
        fx.mothTransform = moth;
        fx.psychoFx = new Shader();
        fx.substanceNoiseMaterial = new ProceduralMaterial();
        fx.mushroomsReplacement = new Shader();
        // Bit 9 set, so the mask is 512; the mask-rendering drawings are later checked for exactly
        // this culling mask.
        fx.mushroomLayers = 1 << 9;
        return fx;
    }

    [Fact]
    public void MushroomTriggerEasesAndSwapsLayers()
    {
        GameObject glow = new GameObject("Glow");
        Transform child = new GameObject("Cap").transform;
        child.parent = glow.transform;
        MushroomTrigger m = Mushroom(Vector3.zero, glow);
        Engine.Step();
        m.Intensity(1);
        Engine.Step();
        // After one step at full target, intensity should be 1/60 × 0.75 = 0.0125, checked to
        // 1e-4.
        Near(1 / 60f * 0.75f, m.GetIntensity(), 1e-4f);
        Assert.True(m.particleEmitter.emit);
        // The layer change must reach the child as well, so it is checked on the child rather than
        // on the glow root.
        Assert.Equal(LayerMask.NameToLayer("Mushrooms"), child.gameObject.layer);
        m.Intensity(0);
        // Ten seconds at target 0 lets the intensity ease down far enough for emission to stop and
        // the child's layer to return to 0.
        Engine.Run(10);
        Assert.False(m.particleEmitter.emit);
        Assert.Equal(0, child.gameObject.layer);
    }

    [Fact]
    public void CameraFadeHoldsBlackThenFadesInUnderItsOverlay()
    {
        // no fade material: the overlay alone shows the fade
        Add<CameraFade>("Camera");
        // At 0.9 s the screen is still held fully black: one overlay label at alpha 1.
        Engine.Run(0.9f);
        DrawnLabel overlay = Assert.Single(GUI.labels);
        Near(1, overlay.color.a);
        // Depth −1000 keeps the overlay above other GUI, and its background is expected to be a
        // white texture tinted by the label colour.
        Assert.Equal(-1000, overlay.depth);
        Assert.Equal(Color.white, overlay.style.normal.background.GetPixel(0, 0));
        // By 2.0 s in total the fade-in is about halfway, and by 3.1 s the overlay is gone.
        Engine.Run(1.1f);
        Near(0.5f, GUI.labels[0].color.a, 0.02f);
        Engine.Run(1.1f);
        Assert.Empty(GUI.labels);
    }

    [Fact]
    public void CameraFadeRatesStaticsAndErrors()
    {
        CameraFade fade = Add<CameraFade>("Camera");
        // With a fade material assigned, its colour's alpha is read as the fade level; startAlpha
        // 0 and fadeIntoScene false start the scene clear.
        fade.fadeMaterial = new Material(new Shader());
        fade.fadeIntoScene = false;
        fade.startAlpha = 0;
        Engine.Step();
        // A 2-second fade to red: one second in, alpha should be about 0.5, and the overlay colour
        // is red with that same alpha.
        CameraFade.FadeOutMain(2, new Color(1, 0, 0));
        Engine.Run(1);
        Near(0.5f, fade.fadeMaterial.color.a, 0.02f);
        Assert.Equal(new Color(1, 0, 0, fade.fadeMaterial.color.a), GUI.labels[0].color);
        Engine.Run(1.1f);
        Near(1, fade.fadeMaterial.color.a);
        // the hold on black came once, after load: this fade-in starts at once
        CameraFade.FadeInMain(1);
        Engine.Run(0.5f);
        Near(0.5f, fade.fadeMaterial.color.a, 0.02f);
        Engine.Run(0.6f);
        // FadeInOut is expected to reach full black after 2 s, be halfway back after another 1 s,
        // and be clear 1.1 s after that.
        CameraFade.FadeInOut();
        Engine.Run(2);
        Near(1, fade.fadeMaterial.color.a);
        Engine.Run(1);
        Near(0.5f, fade.fadeMaterial.color.a, 0.03f);
        Engine.Run(1.1f);
        Near(0, fade.fadeMaterial.color.a);

        // With the scene emptied there is no CameraFade left, so the static call logs its message
        // and then throws NullReferenceException.
        Engine.Reset();
        Assert.Contains("No Camerfade in scene.", Logged(() => Assert.Throws<NullReferenceException>(() => CameraFade.FadeOutMain())));
    }

    static MassiveMovie Movie(Material shared)
    {
        MassiveMovie mm = Add<MassiveMovie>("Screen");
        mm.gameObject.AddComponent<Renderer>().sharedMaterial = shared;
        mm.movie = new GameObject("Quad");
        // A 640×480 movie whose sound lasts 5 s, played after a 2-second logo animation.
        mm.movTexture = new MovieTexture { width = 640, height = 480, audioClip = new AudioClip { length = 5 } };
        mm.unityLogo = new GameObject("Logo").AddComponent<Animation>();
        mm.unityLogo.clip = new AnimationClip { length = 2 };
        mm.sceneAfterMovie = "Intro";
        return mm;
    }

    [Fact]
    public void MassiveMovieFitsPlaysThenLoads()
    {
        Material shared = new Material(new Shader());
        MassiveMovie mm = Movie(shared);
        Engine.Step();
        // The quad is scaled to the movie's aspect ratio: 480 / 640 gives y = 0.75.
        Assert.True(mm.movie.transform.localScale == new Vector3(1, 0.75f, 1));
        // The movie lands on the renderer's own material, so the shared material passed in keeps
        // no main texture.
        Assert.Same(mm.movTexture, mm.renderer.material.mainTexture);
        Assert.Null(shared.mainTexture);
        // Not playing at 1.9 s but playing at 2.1 s: the movie starts once the 2-second logo clip
        // ends.
        Engine.Run(1.9f);
        Assert.False(mm.movTexture.isPlaying);
        Engine.Run(0.2f);
        Assert.True(mm.movTexture.isPlaying);
        // At 6.9 s no level has loaded yet, but by 7.2 s "Intro" has: logo 2 s plus audio 5 s puts
        // the switch at 7 s.
        Engine.Run(4.8f);
        Assert.Null(Application.loadedLevelName);
        Engine.Run(0.3f);
        Assert.Equal("Intro", Application.loadedLevelName);
        Assert.False(mm.movTexture.isPlaying);
        // After loading, the component compares equal to null.
        Assert.True(mm == null);

        Engine.Reset();
        mm = Movie(shared);
        Engine.Run(0.5f);
        // Second case: holding Space half a second in skips straight to the next level on the
        // following step.
        Input.SetKey(KeyCode.Space, true);
        Engine.Step();
        Assert.Equal("Intro", Application.loadedLevelName);
        Assert.True(mm == null);
    }

    [Fact]
    public void GameCounterCountsWrapsAndShows()
    {
        // The stored count of 20 is shown as "20/5" and does not turn white noise on yet.
        PlayerPrefs.SetInt("GameCounter", 20);
        GameCounter a = Add<GameCounter>("Counter");
        Engine.Step();
        Assert.False(a.GetWhiteNoise());
        Assert.Equal("20/5", GUI.labels[0].text);
        // Five finished games take the shown count to "5/5", and a counter added afterwards
        // reports white noise.
        for (int i = 0; i < 5; i++) a.FinishedGame();
        Engine.Step();
        Assert.Equal("5/5", GUI.labels[0].text);
        GameCounter b = Add<GameCounter>("Counter");
        Engine.Step();
        Assert.True(b.GetWhiteNoise());
    }

    [Fact]
    public void InterlaceRollerScrollsAndFlickers()
    {
        interlaceRoller roller = Add<interlaceRoller>("Screen");
        Material shared = new Material(new Shader());
        shared.SetColor("_TintColor", new Color(1, 0.5f, 0.25f));
        roller.gameObject.AddComponent<Renderer>().sharedMaterial = shared;
        Light light = roller.gameObject.AddComponent<Light>();
        AudioSource audio = roller.gameObject.AddComponent<AudioSource>();
        Engine.Run(1);
        Material m = roller.renderer.sharedMaterial;
        // The roller replaces the shared material with its own instance, so values are read from
        // the new one.
        Assert.NotSame(shared, m);
        // Offset scrolls at 0.1 per second; scale and audio pitch follow sin(time) × 0.2, around
        // 1.6 and 1 respectively.
        Near(Time.time * 0.1f, m.GetTextureOffset("_Interlace").y);
        float scale = Mathf.Sin(Time.time) * 0.2f;
        Near(scale + 1.6f, m.GetTextureScale("_Interlace").y);
        Near(scale + 1, audio.pitch);
        // The light flickers within [0.2, 1.2], and the tint's green channel (0.5 originally) is
        // scaled by that intensity.
        Assert.NotEqual(1, light.intensity);
        Assert.InRange(light.intensity, 0.2f, 1.2f);
        Near(light.intensity * 0.5f, m.GetColor("_TintColor").g);
    }

    [Fact]
    public void PatioWindAndSunLightPublishGlobals()
    {
        PatioWind wind = Add<PatioWind>("Wind");
        Transform sun = Add<SunLight>("Sun").transform;
        sun.rotation = Quaternion.Euler(30, 45, 0);
        // low starts at 9 and high at 0 so the first sample replaces both; last starts at 1, so
        // the first wind value must already be within 0.02 of 1.
        float low = 9, high = 0, last = 1;
        // 3600 steps, with every step checked: all four wind components equal, and the value never
        // jumps by more than 0.02 between steps.
        for (int i = 0; i < 3600; i++)
        {
            Engine.Step();
            Vector4 w = Shader.GetGlobalVector("_MNWindData");
            Assert.True(w.x == w.y && w.y == w.z && w.z == w.w);
            Assert.InRange(Mathf.Abs(w.x - last), 0, 0.02f);
            last = w.x;
            low = Mathf.Min(low, w.x);
            high = Mathf.Max(high, w.x);
        }
        // Across the run the wind must dip into [0.5, 1] and peak within [1.2, 2.75].
        Assert.InRange(low, 0.5f, 1);
        Assert.InRange(high, 1.2f, 2.75f);
        // The sun's forward direction is published as the global _WorldSunLight.
        Assert.True((Vector3)Shader.GetGlobalVector("_WorldSunLight") == sun.forward);
    }

    [Fact]
    public void CloudsCookieRedrawsEachFrame()
    {
        CloudsCookieGenerator gen = Add<CloudsCookieGenerator>("Sun");
        Light light = gen.gameObject.AddComponent<Light>();
        Texture original = light.cookie = new Texture2D(4, 4);
        gen.textureIn = new Texture2D(4, 4);
        gen.vignette = new Texture2D(4, 4);
        gen.cookieOut = new RenderTexture(64, 64, 0);
        gen.fxShader = new Shader();
        Engine.Run(0.1f);
        // The light's cookie is swapped for the output render texture, while the original cookie
        // is still handed to the material.
        Assert.Same(gen.cookieOut, light.cookie);
        Drawing blit = Assert.Single(Graphics.Drawn(gen.cookieOut));
        // Exactly one blit into the output, made on the current frame from textureIn with pass 6.
        Assert.Equal(Time.frameCount, blit.frame);
        Assert.Same(gen.textureIn, blit.source);
        Assert.Equal(6, blit.pass);
        Assert.Same(gen.vignette, blit.material.GetTexture("_Vignette"));
        Assert.Same(original, blit.material.GetTexture("_OriginalCookie"));
        Assert.Equal(new Vector4(0.5f, 0.5f, 0.25f, 1), blit.material.GetVector("_Parameter"));
    }

    [Fact]
    public void GrottoCausticsDrawsTheFrustumQuad()
    {
        // The caustics read the position of the object named MainWaterTile; it comes back as
        // _CenterForAttenuation.
        new GameObject("MainWaterTile").transform.position = new Vector3(1, 2, 3);
        GrottoCaustics gc = Add<GrottoCaustics>("Camera", new Vector3(0, 1, 0));
        Camera cam = gc.gameObject.AddComponent<Camera>();
        cam.nearClipPlane = 0.5f;
        cam.farClipPlane = 50;
        gc.transform.rotation = Quaternion.Euler(0, 90, 0);
        gc.causticsShader = new Shader();
        Texture caustics = new Texture2D(8, 8);
        gc.substanceCausticMaterial = new ProceduralMaterial { mainTexture = caustics };
        Engine.Step();
        Drawing quad = Last(null);
        Assert.Equal(GL.QUADS, quad.mode);
        // Screen-space quad corners, with z carrying the frustum-corner row index (3, 2, 1, 0) for
        // each vertex.
        Assert.Equal(new[] { new Vector3(0, 0, 3), new Vector3(1, 0, 2), new Vector3(1, 1, 1), new Vector3(0, 1, 0) }, quad.vertices);
        Material m = quad.material;
        // The material's main texture is sized to the screen.
        Assert.Equal(Screen.width, m.mainTexture.width);
        Matrix4x4 corners = m.GetMatrix("_FrustumCornersWS");
        // TL, BR: far × (forward ∓ right·tan30·aspect ± up·tan30); looking down +x, right is -z
        Near(new Vector4(50, 28.8675f, 51.3200f, 0), corners.GetRow(0), 0.01f);
        Near(new Vector4(50, -28.8675f, -51.3200f, 0), corners.GetRow(2), 0.01f);
        Assert.Equal(new Vector4(0, 1, 0, 0), m.GetVector("_CameraWS"));
        Assert.Equal(new Vector4(1, 2, 3, 0), m.GetVector("_CenterForAttenuation"));
        Assert.Same(caustics, m.GetTexture("_Caustics"));
        // The component switches the camera to render a depth texture.
        Assert.Equal(DepthTextureMode.Depth, cam.depthTextureMode);
    }

    [Fact]
    public void PsychedelicEffectRendersMaskAndComposes()
    {
        Transform moth = new GameObject("Moth").transform;
        MushroomTrigger shroom = Mushroom(new Vector3(3, 0, 0));
        PsychedelicEffect fx = Psycho(moth);
        Engine.Run(0.5f);
        // One mushroom at distance 3 gives 10^0.375 / 10 ≈ 0.2371.
        Near(Mathf.Pow(10, 0.375f) / 10, fx.intensity);
        Assert.InRange(shroom.GetIntensity(), 0.001f, fx.intensity);
        // The noise substance's Disorder input ping-pongs time × 5 between 0 and 100.
        Near(Mathf.PingPong(Time.time * 5, 100), fx.substanceNoiseMaterial.GetProceduralFloat("Disorder"));
        Drawing compose = Last(null);
        Assert.Equal(2, compose.pass);
        Material m = compose.material;
        Vector4 i = m.GetVector("_Intensity");
        Assert.InRange(i.x, 0.01f, fx.intensity);
        // _Intensity packs (i, 1 − i, i², ·), where i is at most the effect's overall intensity.
        Near(1 - i.x, i.y);
        Near(i.x * i.x, i.z);
        // Traces the mask back: the _Mushrooms texture's first drawing took its source from the
        // texture the replacement shader rendered into.
        RenderTexture mask = (RenderTexture)Graphics.Drawn((RenderTexture)m.GetTexture("_Mushrooms"))[0].source;
        Drawing render = Last(mask);
        Assert.Same(fx.mushroomsReplacement, render.shader);
        Assert.Equal(1 << 9, render.cullingMask);
        // The temporary camera must not remain in the scene after rendering.
        Assert.Null(GameObject.Find("TmpCamera2"));
    }

    [Fact]
    public void PsychedelicIntensityCurveAndSanitising()
    {
        Transform moth = new GameObject("Moth").transform;
        MushroomTrigger near = Mushroom(new Vector3(0.5f, 0, 0));
        // The near mushroom is excluded from the overall intensity but still gets its own, larger
        // value.
        near.doNotCalculate = true;
        MushroomTrigger mid = Mushroom(new Vector3(3, 0, 0));
        MushroomTrigger far = Mushroom(new Vector3(6, 0, 0));
        PsychedelicEffect fx = Psycho(moth);
        Engine.Run(0.5f);
        Near(0.2371f, fx.intensity);
        // 0.5623 is 10^−0.25; the near-to-mid ratio is expected to match 0.5623 / 0.2371 ≈ 2.37.
        Near(0.5623f / 0.2371f, near.GetIntensity() / mid.GetIntensity(), 0.01f);
        Assert.Equal(0, far.GetIntensity());
        // An inverted range (min 4 > max 2) is corrected to max = 4 × 1.1 = 4.4. Intensity then
        // becomes 0.5623, and by the next step the mushroom at 6 gets a share.
        fx.minMaxDistance = new Vector2(4, 2);
        Engine.Step();
        Near(4.4f, fx.minMaxDistance.y);
        Near(0.5623f, fx.intensity);
        Engine.Step();
        Assert.True(far.GetIntensity() > 0);
    }

    [Fact]
    public void PsychedelicEffect2MasksThroughItsCameraAndComposes()
    {
        PsychedelicEffect2 fx = Add<PsychedelicEffect2>("Camera");
        Camera cam = fx.gameObject.AddComponent<Camera>();
        cam.cullingMask = 5;
        fx.gameObject.AddComponent<PsychedelicEffect>().intensity = 0.2f;  // no noise material: off, its intensity as set
        fx.psychoFx = new Shader();
        fx.substanceNoiseMaterial = new ProceduralMaterial();
        fx.mushroomsReplacement = new Shader();
        fx.mushroomLayers = 1 << 9;
        Engine.Step();
        // Rendering the mask through this camera must leave its culling mask and target texture as
        // they were.
        Assert.Equal(5, cam.cullingMask);
        Assert.Null(cam.targetTexture);
        Drawing compose = Last(null);
        Material m = compose.material;
        Assert.Equal(2, compose.pass);
        // Expected _Intensity is (0.5, 0.5, 0, 0), read with the default 0.001 tolerance.
        Near(new Vector4(0.5f, 0.5f, 0, 0), m.GetVector("_Intensity"));
        Drawing render = Last((RenderTexture)compose.source);
        Assert.Same(fx.mushroomsReplacement, render.shader);
        Assert.Equal(1 << 9, render.cullingMask);
        Assert.Same(compose.source, Graphics.Drawn((RenderTexture)m.GetTexture("_Mushrooms"))[0].source);

        // Without the shader, the next step makes a single material-less draw to the screen and
        // the component disables itself.
        fx.psychoFx = null;
        Engine.Step();
        Assert.Null(Assert.Single(Graphics.Drawn(null)).material);
        Assert.False(fx.enabled);
    }

    static RippleGen Ripples(Material water, int textures)
    {
        RippleGen gen = Add<RippleGen>("Water");
        gen.gameObject.AddComponent<WaterBase>().sharedMaterial = water;
        gen.fxShader = new Shader();
        gen.ripplesRts = new RenderTexture[textures];
        // 128×128 textures; the tests use three, and two textures is one of the failing set-ups.
        for (int i = 0; i < textures; i++) gen.ripplesRts[i] = new RenderTexture(128, 128, 0);
        gen.waterTile = new GameObject("Tile").transform;
        return gen;
    }

    [Fact]
    public void RippleGenSplashesRocksAndFishIntoTheWater()
    {
        Material water = new Material(new Shader());
        RippleGen gen = Ripples(water, 3);
        gen.spawnBox = Add<BoxCollider>("Box", new Vector3(20, 0, 20));
        gen.spawnBox.center = new Vector3(1, 0, 1);
        gen.spawnBox.size = new Vector3(4, 1, 4);
        RippleProducer rock = Add<RippleProducer>("Rock", new Vector3(5, 0.05f, -5));
        rock.gameObject.AddComponent<TrailRenderer>();
        AudioSource splash = rock.gameObject.AddComponent<AudioSource>();
        AIFish fish = Add<AIFish>("Fish", new Vector3(-5, 0, 5));
        fish.centerAround = new GameObject("Pond").transform;
        RenderTexture[] rts = gen.ripplesRts;
        Engine.Step();
        Assert.Same(rts[2], water.GetTexture("_Ripples"));
        while (rock.transform.position.y < 1) Engine.Step();
        Vector3 p = rock.transform.position;
        // The box spans its position plus a centre of (1,0,1) ± 2, so x and z lie in 19–23, and
        // the height in 5–18.
        Assert.True(p.x >= 19 && p.x <= 23 && p.z >= 19 && p.z <= 23 && p.y >= 5 && p.y <= 18);
        Assert.True(splash.isPlaying);
        // The trail time is 0 right after respawn, and is expected back at 0.5 some steps later.
        Assert.Equal(0, rock.GetComponent<TrailRenderer>().time);
        int f = Time.frameCount;
        // The splash batches go into rts[frame % 2] and are simulated into the other one with pass
        // 7; rts[2] receives the output with pass 9.
        var batches = Graphics.Drawn(rts[f % 2]);
        Assert.Equal(3, batches.Count);
        // The rock at (5, −5) shows up near (0.75, 0.25), one texel of 1/128 below and left.
        Assert.True(batches[1].vertices[0] == new Vector3(0.75f - 1 / 128f, 0.25f - 1 / 128f, 0));
        Vector3 fishRipple = batches[2].vertices[2];
        Assert.InRange(fishRipple.x, 0.25f, 0.26f);
        Assert.InRange(fishRipple.y, 0.75f, 0.76f);
        Drawing sim = Last(rts[1 - f % 2]);
        Assert.Same(rts[f % 2], sim.source);
        Assert.Equal(7, sim.pass);
        Drawing output = Last(rts[2]);
        Assert.Equal(9, output.pass);
        Assert.Same(rts[1 - f % 2], output.source);
        // Over the next seven frames the rock's quad must be drawn again exactly once.
        int echoes = 0;
        for (int i = 0; i < 7; i++)
        {
            Engine.Step();
            var echo = Graphics.Drawn(rts[Time.frameCount % 2])[0].vertices;
            if (echo.Count == 4 && echo[0] == batches[1].vertices[0]) echoes++;
        }
        Assert.Equal(1, echoes);
        Assert.Equal(0.5f, rock.GetComponent<TrailRenderer>().time);
        gen.enabled = false;
        // Disabling the generator clears _Ripples from the water material.
        Assert.Null(water.GetTexture("_Ripples"));
    }

    [Fact]
    public void EffectsSwitchOffOnAWrongSetUp()
    {
        CloudsCookieGenerator cookie = Add<CloudsCookieGenerator>("Sun");
        Texture original = cookie.gameObject.AddComponent<Light>().cookie = new Texture2D(4, 4);
        cookie.fxShader = new Shader();
        GrottoCaustics caustics = Add<GrottoCaustics>("Camera");
        caustics.gameObject.AddComponent<Camera>();
        caustics.causticsShader = new Shader();
        PsychedelicEffect psycho = Psycho(null);
        psycho.substanceNoiseMaterial = null;
        RippleGen twoTextures = Ripples(new Material(new Shader()), 2);
        RippleGen noTile = Ripples(new Material(new Shader()), 3);
        noTile.waterTile = null;
        RippleGen noShader = Ripples(new Material(new Shader()), 3);
        noShader.fxShader = null;
        // All wrong set-ups step at once while output is captured, so each one's message must
        // appear and none may contain "Error".
        string log = Logged(() => Engine.Step());
        Assert.False(cookie.enabled);
        // The failing cookie generator must leave the light's original cookie in place.
        Assert.Same(original, cookie.light.cookie);
        Assert.False(caustics.enabled);
        Assert.False(psycho.enabled);
        Assert.False(twoTextures.enabled || noTile.enabled || noShader.enabled);
        Assert.DoesNotContain("Error", log);
        foreach (string said in new[] { "Animated cookie fail!", "MothNoise", "assign 3 render textures", "water tile transform", "Missing shader" })
            Assert.Contains(said, log);
    }
}
