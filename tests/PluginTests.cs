/*
 * Exercises the tween and menu scripts: path and transition triggers moving objects over time, the
 * intro sequence with its panels and fade, the main menu's first panel and the pause panel behind
 * Escape. Each test adds its components to the scene, lets time pass, then drives them by direct
 * calls, messages or input. It checks positions, active flags and screen state after set spans.
 * Expected positions are worked out from the ease curve or from the nearest point on a character
 * controller's bounds.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs on iTween and EZ GUI: the path and transition triggers, the intro and the menus.
/// </summary>
public class PluginTests : SceneTest
{
    /// <summary>
    /// Default tolerance of 0.01 units.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float within = 0.01f)
    {
        Assert.True(Vector3.Distance(expected, actual) < within, "expected " + expected + ", got " + actual);
    }

    /// <summary>
    /// The tests read the panel's activeSelf to see what the code under test switched.
    /// </summary>
    static UIPanel Panel(string name, bool shown)
    {
        UIPanel panel = Add<UIPanel>(name);
        panel.gameObject.SetActive(shown);
        return panel;
    }

    /// <summary>
    /// An INTERACTIVE transition, so it moves only when InteractiveTrigger is called; targets lists
    /// objects moved along with it.
    /// </summary>
    static TransitionTrigger Transition(string name, float time, params GameObject[] targets)
    {
        TransitionTrigger trigger = Add<TransitionTrigger>(name);
        trigger.triggerType = BaseTrigger.TriggerType.INTERACTIVE;
        trigger.time = time;
        trigger.targets = targets;
        return trigger;
    }

    // A character controller of radius 0.5 and height 2 at (10, 0, 0): its bounds span x 9.5..10.5.
    static CharacterController Controller()
    {
        return Add<CharacterController>("Controller", new Vector3(10, 0, 0));
    }

    [Fact]
    public void PathTriggerMovesItsObjectAlongTheNamedPath()
    {
        iTweenPath path = Add<iTweenPath>("Path");
        path.pathName = "Cave";
        path.nodes.AddRange(new[] { new Vector3(0, 0, 2), new Vector3(2, 0, 2) });
        GameObject bat = new GameObject("Bat");
        PathTrigger trigger = Add<PathTrigger>("PathTrigger");
        trigger.triggerType = BaseTrigger.TriggerType.STARTUP;
        trigger.pathName = "Cave";
        trigger.objectToFollowPath = bat;
        trigger.time = 2;
        trigger.easeType = iTween.EaseType.easeInQuad;

        // The path starts from the bat's place at the origin and runs (0,0,0) to (0,0,2) to
        // (2,0,2), 4 units in all. With easeInQuad over 2 s, at 0.5 s the fraction is 0.25² =
        // 0.0625 of 4, which is 0.25 along z. At 1.5 s it is 0.75² × 4 = 2.25, past the corner by
        // 0.25 along x. The bat faces its direction of travel and carries a single tween.
        Engine.Run(0.5f);
        Assert.Single(bat.GetComponents<iTween>());
        Near(new Vector3(0, 0, 0.25f), bat.transform.position, 0.05f);
        Near(Vector3.forward, bat.transform.forward);
        Engine.Run(1);
        Near(new Vector3(0.25f, 0, 2), bat.transform.position, 0.05f);
        Near(Vector3.right, bat.transform.forward);
        // By 2.5 s the bat rests on the last node.
        Engine.Run(1);
        Near(new Vector3(2, 0, 2), bat.transform.position, 1e-4f);
    }

    [Fact]
    public void TransitionTriggerTweensTargetsToObjPositionOverTime()
    {
        GameObject stone = new GameObject("Stone"), leaf = new GameObject("Leaf");
        TransitionTrigger trigger = Transition("Transition", 1, leaf);
        trigger.target = stone;
        trigger.objPosition = new GameObject("Spot");
        trigger.objPosition.transform.position = new Vector3(0, 4, 0);
        trigger.easeType = EaseType.easeInQuad;
        Engine.Step();

        trigger.InteractiveTrigger();
        // With easeInQuad over 1 s, at 0.5 s the stone has covered 0.25 of the 4 units, about y 1.
        // By 1.1 s both it and the listed leaf sit on the spot.
        Engine.Run(0.5f);
        Assert.InRange(stone.transform.position.y, 0.9f, 1.1f);
        Engine.Run(0.6f);
        Near(new Vector3(0, 4, 0), stone.transform.position, 1e-4f);
        Near(new Vector3(0, 4, 0), leaf.transform.position, 1e-4f);
    }

    [Fact]
    public void TransitionTriggerPrefersObjPositionThenControllerThenPosition()
    {
        CharacterController controller = Controller();
        GameObject a = new GameObject("A"), b = new GameObject("B"), c = new GameObject("C"), d = new GameObject("D");
        b.transform.position = new Vector3(0, 0.5f, 3);
        TransitionTrigger toSpot = Transition("ToSpot", 0.5f, a);
        toSpot.objPosition = new GameObject("Spot");
        toSpot.controller = controller;
        TransitionTrigger toController = Transition("ToController", 0.5f, b);
        toController.target = c;
        toController.controller = controller;
        toController.position = new Vector3(5, 5, 5);
        TransitionTrigger toPosition = Transition("ToPosition", 0.5f, d);
        toPosition.position = new Vector3(5, 5, 5);
        toSpot.objPosition.transform.position = new Vector3(-3, 0, 0);
        Engine.Step();

        // toSpot also has a controller yet goes to objPosition, and toController also has a
        // position yet goes to the controller.
        toSpot.InteractiveTrigger();
        toController.InteractiveTrigger();
        toPosition.InteractiveTrigger();
        Engine.Run(1);
        Near(new Vector3(-3, 0, 0), a.transform.position);
        // Each goes to the point of the controller's bounds nearest to where it started.
        Near(new Vector3(9.5f, 0.5f, 0.5f), b.transform.position);
        Near(new Vector3(9.5f, 0, 0), c.transform.position);
        Near(new Vector3(5, 5, 5), d.transform.position);
        // Without attachTo, the move leaves the target unparented.
        Assert.Null(b.transform.parent);
    }

    [Fact]
    public void TransitionTriggerAttachToParentsTargetsToTheController()
    {
        CharacterController controller = Controller();
        GameObject moth = new GameObject("Moth");
        TransitionTrigger trigger = Transition("Attach", 0.5f, moth);
        trigger.controller = controller;
        trigger.attachTo = true;
        Engine.Step();

        // attachTo parents the target to the controller at once, so after the move it rides along
        // when the controller rises by 3.
        trigger.InteractiveTrigger();
        Assert.Same(controller.transform, moth.transform.parent);
        Engine.Run(1);
        Near(new Vector3(9.5f, 0, 0), moth.transform.position);
        controller.transform.position += new Vector3(0, 3, 0);
        Engine.Step();
        Near(new Vector3(9.5f, 3, 0), moth.transform.position);
    }

    [Fact]
    public void TransitionTriggerMoveUpdateFollowsTheControllerEveryFrame()
    {
        CharacterController controller = Controller();
        GameObject moth = new GameObject("Moth");
        TransitionTrigger trigger = Transition("Follow", 1, moth);
        trigger.controller = controller;
        trigger.moveUpdate = true;
        Engine.Step();

        // With moveUpdate no iTween component is added, yet the first step already moves the
        // object a little.
        trigger.InteractiveTrigger();
        Assert.Null(moth.GetComponent<iTween>());
        Engine.Step();
        float x = moth.transform.position.x;
        Assert.InRange(x, 0.01f, 1);
        Engine.Run(1);
        Assert.InRange(moth.transform.position.x, 5, 8);
        // It arrives exactly (Vector3 ==), in finite time, and follows the controller when it moves.
        Engine.Run(8);
        Assert.True(moth.transform.position == new Vector3(9.5f, 0, 0));
        // Moved to (10, 0, 6), the controller's bounds span z 5.5..6.5, so the nearest point to
        // (9.5, 0, 0) is (9.5, 0, 5.5).
        controller.transform.position = new Vector3(10, 0, 6);
        Engine.Run(8);
        Assert.True(moth.transform.position == new Vector3(9.5f, 0, 5.5f));
    }

    [Fact]
    public void IntroSceneEndRunsTheIntroAndEndsIt()
    {
        // The fade starts clear and does not fade into the scene, so any opacity seen later comes
        // from FadeOut.
        CameraFade fade = Add<CameraFade>("Fade");
        fade.fadeMaterial = new Material(new Shader());
        fade.startAlpha = 0;
        fade.fadeIntoScene = false;
        IntroSceneEnd intro = Add<IntroSceneEnd>("Intro");
        intro.gameObject.AddComponent<Animation>();
        intro.audio1 = intro.gameObject.AddComponent<AudioSource>();
        intro.skip = intro.gameObject.AddComponent<SkipIntro>();
        intro.skip.enabled = false;
        intro.moth = new GameObject("Moth");
        GameObject wing = new GameObject("Wing");
        wing.transform.parent = intro.moth.transform;
        // The moth starts wholly inactive, so the test can see StartIntro switch its child on.
        intro.moth.SetActiveRecursively(false);
        intro.beeKeeper = new GameObject("BeeKeeper");
        intro.beeKeeper.AddComponent<Animation>();
        intro.menuPanel = Panel("Menu", true);
        intro.titlePanel = Panel("Title", false);
        Engine.Step();

        // StartIntro starts the audio, activates the moth, enables skipping and shows the title.
        // The menu panel goes after 0.6 s and the title by 1.2 s.
        intro.SendMessage("StartIntro");
        Engine.Step();
        Assert.True(intro.audio1.isPlaying);
        Assert.True(wing.activeInHierarchy);
        Assert.True(intro.skip.enabled);
        Assert.True(intro.titlePanel.gameObject.activeSelf);
        Assert.True(intro.menuPanel.gameObject.activeSelf);
        Engine.Run(0.6f);
        Assert.False(intro.menuPanel.gameObject.activeSelf);
        Assert.True(intro.titlePanel.gameObject.activeSelf);
        Engine.Run(0.6f);
        Assert.False(intro.titlePanel.gameObject.activeSelf);

        // FadeOut marks the intro as ending and brings the fade to full opacity within 0.55 s,
        // with the green channel at 1. EndIntro then loads the next level by name.
        intro.SendMessage("BeeKeeperPoint");
        intro.SendMessage("FadeOut");
        Assert.True(intro.isEnding);
        Engine.Run(0.55f);
        Assert.Equal(1f, fade.fadeMaterial.color.a, 3);
        Assert.Equal(1f, fade.fadeMaterial.color.g);
        intro.SendMessage("EndIntro");
        Assert.Equal("GrottoMasterScene", Application.loadedLevelName);
    }

    [Fact]
    public void MainMenuManagerBringsTheFirstPanelIn()
    {
        // The initial panel is shown on the first step and is still shown a second later.
        MainMenuManager menu = Add<MainMenuManager>("Menu");
        menu.initialPanel = Panel("First", false);
        Engine.Step();
        Assert.True(menu.initialPanel.gameObject.activeSelf);
        Engine.Run(1);
        Assert.True(menu.initialPanel.gameObject.activeSelf);
    }

    [Fact]
    public void QuitGameEscapeTogglesThePausePanelAndCursor()
    {
        Screen.lockCursor = true;
        Screen.showCursor = false;
        QuitGame quit = Add<QuitGame>("Quit");
        quit.panel = Panel("Pause", false);
        Engine.Step();

        // Each Escape press is a down step and an up step followed by 0.6 s. The first press shows
        // the panel, unlocks the cursor and makes it visible, and the second press undoes all
        // three.
        for (int press = 1; press <= 2; press++)
        {
            Input.SetKey(KeyCode.Escape, true);
            Engine.Step();
            Input.SetKey(KeyCode.Escape, false);
            Engine.Step();
            Engine.Run(0.6f);
            bool paused = press == 1;
            Assert.Equal(paused, quit.panel.gameObject.activeSelf);
            Assert.Equal(!paused, Screen.lockCursor);
            Assert.Equal(paused, Screen.showCursor);
        }
        // The Quit message ends the application.
        quit.SendMessage("Quit");
        Assert.True(Application.hasQuit);
    }
}
