/*
 * Assembles the player from new GameObjects and components in a single static call, Build, and
 * returns a PlayerRig whose public fields give callers direct handles on what was made. Clip,
 * Sound, Child and AddAnimation are small factories that Build relies on; the clips they make
 * carry only a name, a length and a wrap mode. Build creates each part first and then wires the
 * cross-references between the head, the moth and the camera. Because of that, a component must
 * exist before another one is handed a reference to it.
 */
using UnityEngine;

/// <summary>
/// Builds the player as a scene holds it: the root with PlayerManager and CharacterReSpawn, the
/// moth head, the moth, the moth camera, and a ground to stand on. The example and the tests use it.
/// </summary>
public class PlayerRig
{
    /// <summary>
    /// Filled in only by Build; a rig made with the constructor alone leaves every field null.
    /// </summary>
    public GameObject root, head, moth, camera, ground;
    public PlayerManager manager;
    public MothHeadController headController;
    public MothController mothController;
    public ThirdPersonTurnCamera turnCamera;
    public CameraFade fade;
    public DofController dof;
    public Light bodyLight, stomachLight;
    public AudioSource headAudio, mothAudio;

    /// <summary>
    /// With WrapMode.Default, an AnimationState falls back to the clip's mode, then the Animation
    /// component's mode, then Once. So a clip from Clip("x") plays one second once and then stops.
    /// </summary>
    public static AnimationClip Clip(string name, float length = 1f, WrapMode wrapMode = WrapMode.Default)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.length = length;
        clip.wrapMode = wrapMode;
        return clip;
    }

    // The cycles loop; the transitions play once.
    static AnimationClip Loop(string name) { return Clip(name, 1f, WrapMode.Loop); }

    public static AudioClip Sound(string name, float length = 1f)
    {
        AudioClip clip = new AudioClip();
        clip.name = name;
        clip.length = length;
        return clip;
    }

    /// <summary>
    /// The first clip becomes the default clip, which starts by itself while playAutomatically is
    /// set. States are keyed by clip name, so a second clip with the same name replaces the first.
    /// An empty clip list throws at clips[0].
    /// </summary>
    static Animation AddAnimation(GameObject go, params AnimationClip[] clips)
    {
        Animation animation = go.AddComponent<Animation>();
        foreach (AnimationClip clip in clips) animation.AddClip(clip, clip.name);
        animation.clip = clips[0];
        return animation;
    }

    /// <summary>
    /// The local position is set after parenting, so it is measured from the parent.
    /// </summary>
    static GameObject Child(string name, GameObject parent, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = localPosition;
        return go;
    }

    public static PlayerRig Build(PlayerManager.StartState startState = PlayerManager.StartState.ATTACHED,
        PlayerManager.ControlScheme controlScheme = PlayerManager.ControlScheme.CAMERARELATIVE)
    {
        PlayerRig rig = new PlayerRig();

        rig.ground = new GameObject("Ground");
        // A box one unit tall centred at y = -0.5 has its top face at y = 0, spanning -20 to 20 on
        // x and z.
        rig.ground.transform.position = new Vector3(0, -0.5f, 0);
        rig.ground.AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);

        rig.root = new GameObject("Player");
        rig.manager = rig.root.AddComponent<PlayerManager>();
        rig.manager.startState = startState;
        rig.manager.controlScheme = controlScheme;
        rig.root.AddComponent<CharacterReSpawn>();

        // The moth rides on the head until it detaches; its behaviours start before the head's, as
        // the head's start may detach it.
        rig.head = Child("MothHead", rig.root, Vector3.zero);
        GameObject attachmentPoint = Child("AttachmentPoint", rig.head, new Vector3(0, 1.2f, 0));
        // Root and head both sit at the origin, so the attachment point's world position, (0, 1.2,
        // 0), is also a valid local position under the root.
        rig.moth = Child("Moth", rig.root, attachmentPoint.transform.position);
        // ThirdPersonTurnCamera finds its targets with FindWithTag on this tag and on
        // PlayerMothHead.
        rig.moth.tag = "PlayerMoth";
        CharacterController mothShape = rig.moth.AddComponent<CharacterController>();
        mothShape.height = 0.4f;
        mothShape.radius = 0.2f;
        rig.mothController = rig.moth.AddComponent<MothController>();
        rig.mothController.controlType = MothController.ControlType.CAMERARELATIVE;
        rig.mothController.attachmentPoint = attachmentPoint.transform;
        // This relies on a MothAnimationController already being on the moth once MothController
        // is added. Otherwise GetComponent yields null and the next line throws.
        MothAnimationController mothAnimations = rig.moth.GetComponent<MothAnimationController>();
        mothAnimations.idle = Loop("moth_idle");
        mothAnimations.walk = Loop("moth_walk");
        mothAnimations.idleFly = Loop("moth_idleFly");
        mothAnimations.run = Loop("moth_run");
        mothAnimations.idleWalk_OFF = Loop("moth_idleWalk_OFF");
        mothAnimations.walk_OFF = Loop("moth_walk_OFF");
        AddAnimation(rig.moth, mothAnimations.idle, mothAnimations.walk, mothAnimations.idleFly,
            mothAnimations.run, mothAnimations.idleWalk_OFF, mothAnimations.walk_OFF);
        GameObject mothSound = Child("MothSound", rig.moth, Vector3.zero);
        rig.mothAudio = mothSound.AddComponent<AudioSource>();
        mothSound.AddComponent<MothSoundHookController>().flyCycle = new AudioClip[] { Sound("fly") };
        GameObject bodyLight = Child("BodyLight", rig.moth, Vector3.zero);
        rig.bodyLight = bodyLight.AddComponent<Light>();
        rig.bodyLight.enabled = false;
        AddAnimation(bodyLight, Loop("bodylight_pulse"));
        BodySpotlight bodySpotlight = bodyLight.AddComponent<BodySpotlight>();

        // The moth head walks on the ground and carries the moth on its attachment point.
        rig.head.tag = "PlayerMothHead";
        CharacterController headShape = rig.head.AddComponent<CharacterController>();
        headShape.height = 1.0f;
        headShape.radius = 0.4f;
        // With height 1 and its centre at 0.5, the capsule spans y 0 to 1, so its bottom rests on
        // the ground's top face.
        headShape.center = new Vector3(0, 0.5f, 0);
        rig.headController = rig.head.AddComponent<MothHeadController>();
        rig.headController.detachedCollisionHeight = 0.8f;
        rig.headController.detachedCollisionRadius = 0.4f;
        rig.headController.detachedCollisionOffset = 0.4f;
        MothHeadAnimationController headAnimations = rig.head.GetComponent<MothHeadAnimationController>();
        headAnimations.idle = Loop("head_idle");
        headAnimations.walk = Loop("head_walk");
        headAnimations.run = Loop("head_run");
        headAnimations.idle2Dormant = Clip("head_idle2Dormant");
        headAnimations.dormant2Idle = Clip("head_dormant2Idle");
        headAnimations.dieLeft = Clip("head_dieLeft");
        AddAnimation(rig.head, headAnimations.idle, headAnimations.walk, headAnimations.run,
            headAnimations.idle2Dormant, headAnimations.dormant2Idle, headAnimations.dieLeft);
        GameObject headSound = Child("MothHeadSound", rig.head, Vector3.zero);
        rig.headAudio = headSound.AddComponent<AudioSource>();
        MothheadSoundHookController headHook = headSound.AddComponent<MothheadSoundHookController>();
        headHook.attach = new AudioClip[] { Sound("attach") };
        headHook.detach = new AudioClip[] { Sound("detach") };
        MothHeadAttachment attachment = Child("MothHeadAttachment", rig.head, new Vector3(0, 1, 0)).AddComponent<MothHeadAttachment>();
        attachment.radius = 1.0f;
        rig.headController.attachment = attachment;
        rig.stomachLight = Child("StomachLight", rig.head, new Vector3(0, 0.5f, 0)).AddComponent<Light>();
        rig.headController.stomachPointLight = rig.stomachLight;
        rig.headController.bodySpotLight = bodySpotlight;
        rig.headController.mothController = rig.mothController;

        // The camera follows the head, or the moth while it flies.
        rig.camera = Child("MothCamera", rig.root, new Vector3(0, 2, -4));
        // Camera.main returns the first enabled camera with this tag.
        rig.camera.tag = "MainCamera";
        rig.camera.AddComponent<Camera>();
        rig.turnCamera = rig.camera.AddComponent<ThirdPersonTurnCamera>();
        rig.fade = rig.camera.AddComponent<CameraFade>();
        rig.fade.fadeMaterial = new Material(new Shader());
        rig.dof = rig.camera.AddComponent<DofController>();
        // Added directly instead of through AddAnimation, which reads clips[0] and so needs at
        // least one clip.
        rig.camera.AddComponent<Animation>();
        rig.headController.turnCamera = rig.turnCamera;

        return rig;
    }
}
