/*
 * Drives the moth head as a small state machine: each frame Update clears the per-frame direction
 * vectors and, by the control scheme given through SetControlScheme, dispatches to the handler for
 * currentState. SwitchState sets startOfState so the next handler run does its entry work once.
 * Idle and walk handlers read the input axes, build a direction from the transform or the
 * flattened main camera, smooth the speed and move the CharacterController with gravity. Detaching
 * disables the CharacterController behind an added CapsuleCollider, shows the attachment, switches
 * the camera to flying and starts the body light; attaching reverses camera and lights, and
 * DetachDone and AttachDone finish each change.
 */
using UnityEngine;

/// <summary>
/// Both components are fetched in Awake and used every update, so these attributes make Unity add
/// them alongside this script.
/// </summary>
[RequireComponent(typeof(MothHeadAnimationController))]
[RequireComponent(typeof(CharacterController))]

public class MothHeadController : MonoBehaviour
{
    #region Variable declarations
    private Vector3 moveDirection; // The moving direction for camera relative movement
    private float moveSpeed;
    /// <summary>
    /// Vertical velocity in units per second; ApplyGravity lowers it and Move and the idle handlers
    /// apply it through the CharacterController.
    /// </summary>
    private float verticalSpeed;
    private bool movingBack; // Facing away or towards camera
    private bool isMoving; // Is the player moving?
    /// <summary>
    /// Holds Time.time at the start of a walk; UpdateMoveSpeed compares it with trotAfterSeconds to
    /// begin trotting.
    /// </summary>
    private float walkTimeStart; // How long have the player walked
    private float lockCameraTimer; // A timer that can lock the camera behind the player

    public float walkSpeed = 3;
    public float trotSpeed = 4;
    public float runSpeed = 6;
    public float gravity = 0.5f;
    public float pushForce = 5;

    /// <summary>
    /// Multiplied by the frame time to form the Lerp factor in UpdateMoveSpeed; 10 at 60 frames per
    /// second closes about a sixth of the speed gap each frame.
    /// </summary>
    public float speedSmoothing = 10.0f;
    /// <summary>
    /// Degrees per second, converted to radians for Vector3.RotateTowards; at 500 a half turn takes
    /// 0.36 s.
    /// </summary>
    public float rotateSpeed = 500.0f;
    public float trotAfterSeconds = 3.0f; // How many seconds until the moth trots

    public ThirdPersonTurnCamera turnCamera; // Camera used for the body
    public MothController mothController;

    private bool isControllable = true;
    /// <summary>
    /// Set by SwitchState and cleared by each handler's entry block, so entry work such as starting
    /// animations runs once per state change.
    /// </summary>
    private bool startOfState = true;
    private bool isAttached = true;

    public float bodyLightFadeTime = 1f;
    public float stomachLightFadeTime = 1f;

    private CharacterController controller;
    private MothHeadAnimationController animationController;
    // The body's animation controller

    private MothheadSoundHookController soundHook; // The body's sound controller

    public MothHeadAttachment attachment; // The attachment object to the body

    // Some states moth head can be in
    private enum MothHeadControllerState
    {
        IDLE,
        WALK,
        TURNING,
        IDLE2DORMANT,
        DORMANT,
        DORMANT2IDLE,
        /// <summary>
        /// No handler has a case for DEAD, so after Dead the head ignores input until another
        /// SwitchState.
        /// </summary>
        DEAD
    };

    private MothHeadControllerState currentState; // The state moth head is in
    private MothHeadControllerState previousState;

    public float detachedCollisionHeight; // Values for if moth head is detached from body
    public float detachedCollisionOffset;
    public float detachedCollisionRadius;

    /// <summary>
    /// Sizes the CharacterController had while attached; AttachDone puts them back.
    /// </summary>
    private float attachedCollHeight; // Default values for when attached
    private float attachedCollOffset;
    private float attachedCollRadius;

    private Vector3 targetDirection; // Interpolare denna med lookDirection för mjuk rotation
    private Vector3 lookDirection;

    private enum TurnDirection
    {
        DEFAULT,
        LEFT,
        RIGHT
    }

    private enum WalkDirection
    {
        DEFAULT,
        FORWARD,
        BACK
    }

    private enum StrafeDirection
    {
        DEFAULT,
        LEFT,
        RIGHT
    }

    // Moth head have different walk states
    private enum WalkState
    {
        WALKING,
        RUNNING
    }

    private TurnDirection currentTurnDirection;
    private WalkDirection currentWalkDirection;
    private StrafeDirection currentStrafeDirection;
    private WalkState walkState;

    /// <summary>
    /// Read in Start, so SetStartState has to be called before Start runs for a detached start to
    /// apply.
    /// </summary>
    private PlayerManager.StartState startState; // What state does the player start in?
    private PlayerManager.ControlScheme controlScheme; // Camera relative or locked movement?

    public BodySpotlight bodySpotLight;
    public Light stomachPointLight;
    private PlayerManager playerManager;
    #endregion

    private void Awake()
    {
        playerManager = FindObjectOfType(typeof(PlayerManager)) as PlayerManager;

        moveDirection = transform.forward;
        lookDirection = transform.forward;

        controller = GetComponent<CharacterController>();
        animationController = GetComponent<MothHeadAnimationController>();
        soundHook = GetComponentInChildren<MothheadSoundHookController>();
    }

    private void Start()
    {
        attachment.gameObject.active = false;

        // Captured before the detached branch below sets the height to 0, otherwise AttachDone
        // would restore the detached size.
        attachedCollHeight = controller.height;
        attachedCollRadius = controller.radius;
        attachedCollOffset = controller.center.y;

        if(stomachPointLight)
        {
            stomachPointLight.enabled = true;
        }

        // A detached start repeats DetachMothHead's steps but skips the detach animation and the
        // IDLE2DORMANT wait, going straight to DORMANT.
        if (startState == PlayerManager.StartState.DETACHED)
        {
            DetachMoth();
            attachment.gameObject.active = true;

            controller.height = 0;
            isControllable = false;
            // Zeroes every axis and button for one frame so input held while detaching is not read
            // by the next state.
            Input.ResetInputAxes();

            turnCamera.ChangeToFlying();

            SwitchState(MothHeadControllerState.DORMANT);

            // Same collider swap as in DetachMothHead.
            capsule = gameObject.AddComponent<CapsuleCollider>();
            capsule.height = detachedCollisionHeight;
            capsule.radius = detachedCollisionRadius;
            capsule.center = new Vector3(0, detachedCollisionOffset, 0);
            controller.enabled = false;

            if (bodySpotLight)
            {
                bodySpotLight.StartLight();
            }
            if(stomachPointLight)
            {
                stomachPointLight.enabled = false;
            }
            isAttached = false;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Both vectors are rebuilt from input every frame; zeroing first keeps the additive
        // direction helpers from summing across frames.
        targetDirection = Vector3.zero;
        moveDirection = Vector3.zero;

        if (controlScheme == PlayerManager.ControlScheme.CAMERARELATIVE)
        {
            UpdateRelativeCameraMovement();
        }
        else if (controlScheme == PlayerManager.ControlScheme.CAMERALOCKED)
        {
            UpdateLockedCameraMovement();
        }
    }

    private void UpdateLockedCameraMovement()
    {
        // WALK here uses the camera-flattened walk and TURNING faces the camera's flat forward;
        // DEAD has no case, so a dead head runs no update.
        switch (currentState)
        {
            case MothHeadControllerState.IDLE:
                UpdateIdle();
                break;
            case MothHeadControllerState.WALK:
                UpdateWalkFree();
                break;
            case MothHeadControllerState.TURNING:
                UpdateTurning();
                break;
            case MothHeadControllerState.DORMANT:
                UpdateDormant();
                break;
            case MothHeadControllerState.DORMANT2IDLE:
                UpdateDormant2Idle();
                break;
            case MothHeadControllerState.IDLE2DORMANT:
                UpdateIdle2Dormant();
                break;
        }
    }

    private void UpdateRelativeCameraMovement()
    {
        // Same states as the locked scheme, but walking steers toward camera-relative input with a
        // turn limit, and this scheme's idle handler only switches to WALK.
        switch (currentState)
        {
            case MothHeadControllerState.IDLE:
                UpdateIdleRelativeCamera();
                break;
            case MothHeadControllerState.WALK:
                UpdateWalkRelativeCamera();
                break;
            case MothHeadControllerState.TURNING:
                UpdateTurningRelativeCamera();
                break;
            case MothHeadControllerState.DORMANT:
                UpdateDormant();
                break;
            case MothHeadControllerState.DORMANT2IDLE:
                UpdateDormant2Idle();
                break;
            case MothHeadControllerState.IDLE2DORMANT:
                UpdateIdle2Dormant();
                break;
        }
    }

    private void UpdateIdleRelativeCamera()
    {
        if (startOfState)
        {
            mothController.Idle();
            animationController.Idle();
            startOfState = false;
        }

        // Detach fires only on a grounded Jump press; the else keeps a detaching frame from also
        // moving or applying gravity.
        if (GetDetachInput())
        {
            Detach();
        }
        else
        {
            CheckForMovementFree();
            ApplyGravity();
            // Only vertical motion while idle, scaled by frame time; e.g. verticalSpeed -0.01 over
            // a 0.02 s frame moves down 0.0002, keeping the controller pressed on the ground so
            // isGrounded stays set.
            Vector3 v = new Vector3(0, verticalSpeed, 0);
            v *= Time.deltaTime;
            controller.Move(v);
        }
    }

    private void UpdateTurningRelativeCamera()
    {
    }

    private void UpdateWalkRelativeCamera()
    {
        // Entry frame: the head snaps at once to face the raw camera-relative input, before the
        // turn-limited steering of later frames, and the trot timer starts.
        if (startOfState)
        {
            mothController.Walk();
            animationController.Walk();
            currentWalkDirection = WalkDirection.DEFAULT;
            startOfState = false;

            float verticalInput = GetForwardInput();
            float horizontalInput = GetStrafeInput();
            
            // The camera forward is not flattened here; UpdateRotationCameraRelative zeroes y
            // before facing it.
            moveDirection = horizontalInput * Camera.main.transform.right + verticalInput * Camera.main.transform.forward;
            
            UpdateRotationCameraRelative();

            walkTimeStart = Time.time;
            walkState = WalkState.WALKING;
        }

        if (CanMove())
        {
            float verticalInput = GetForwardInput();
            float horizontalInput = GetStrafeInput();

            // A 0.1 dead zone on both axes; input below it on both sends the head back to IDLE.
            if (Mathf.Abs(verticalInput) > 0.1 || Mathf.Abs(horizontalInput) > 0.1)
            {
                if (verticalInput < -0.1)
                {
                    if (currentWalkDirection != WalkDirection.BACK)
                    {
                        currentWalkDirection = WalkDirection.BACK;
                    }
                }
                else if (verticalInput > 0.1)
                {
                    if (currentWalkDirection != WalkDirection.FORWARD)
                    {
                        currentWalkDirection = WalkDirection.FORWARD;
                    }
                }
                else if (horizontalInput < -0.1)
                {
                    if (currentStrafeDirection != StrafeDirection.LEFT)
                    {
                        currentStrafeDirection = StrafeDirection.LEFT;
                    }
                }
                else if (horizontalInput > 0.1)
                {

                    if (currentStrafeDirection != StrafeDirection.RIGHT)
                    {
                        currentStrafeDirection = StrafeDirection.RIGHT;
                    }
                }

                // Steering, speed and gravity are computed before Move so this frame's motion uses
                // them, and facing then follows the new moveDirection.
                UpdateWalkDirectionCameraRelative(horizontalInput, verticalInput);

                UpdateMoveSpeed();
                ApplyGravity();

                Move();
                UpdateRotationCameraRelative();
            }
            else
            {
                SwitchState(MothHeadControllerState.IDLE);
            }
        }
        else
        {
            SwitchState(MothHeadControllerState.IDLE);
        }
    }

    /// <summary>
    /// Builds the target from the flattened camera forward and the unflattened camera right, then
    /// turns the current facing toward it by at most rotateSpeed degrees this frame; the 1000 limit
    /// lets the length change freely. Example: reversing direction at 500 degrees per second
    /// spreads 180 degrees over 0.36 s.
    /// </summary>
    private void UpdateWalkDirectionCameraRelative(float h, float v)
    {
        Vector3 camForward = Camera.main.transform.forward;
		Vector3 camRight = Camera.main.transform.right;
        // Flattened and renormalised as in the free scheme, so camera pitch does not tilt the move.
        camForward.y = 0;
        camForward.Normalize();

        targetDirection = h * camRight + v * camForward;

        moveDirection = transform.forward;
        moveDirection = Vector3.RotateTowards(moveDirection, targetDirection, rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 1000);
        moveDirection = moveDirection.normalized;
    }

    /// <summary>
    /// Zeroing y keeps the head upright when the camera pitches, so LookRotation faces
    /// moveDirection within the ground plane.
    /// </summary>
    private void UpdateRotationCameraRelative()
    {
        moveDirection.y = 0;
        transform.rotation = Quaternion.LookRotation(moveDirection);
    }

    /// <summary>
    /// Locked-scheme idle check: walking input wins over turn input, and the switch takes effect on
    /// the next frame's dispatch.
    /// </summary>
    private void CheckForMovement()
    {
        if (CanMove())
        {
            float verticalInput = GetForwardInput();
            float horizontalInput = GetStrafeInput();
            float turnInput = GetTurnInput();

            if (Mathf.Abs(verticalInput) > 0.1 || Mathf.Abs(horizontalInput) > 0.1)
            {
                SwitchState(MothHeadControllerState.WALK);
                return;
            }
            else if (Mathf.Abs(turnInput) > 0.1)
            {
                SwitchState(MothHeadControllerState.TURNING);
                return;
            }
        }
    }
    
    /// <summary>
    /// Only walking input leaves IDLE here; the turn axis is not read.
    /// </summary>
    private void CheckForMovementFree()
    {
        if(CanMove())
        {
            float verticalInput = GetForwardInput();
            float horizontalInput = GetStrafeInput();

            if(Mathf.Abs(verticalInput) > 0.1 || Mathf.Abs(horizontalInput) > 0.1)
            {
                SwitchState(MothHeadControllerState.WALK);
            }
        }
    }

    private void UpdateTurning()
    {
        // Forward will always be equal to the camera

        if (startOfState)
        {
            currentTurnDirection = TurnDirection.DEFAULT;
            startOfState = false;
        }

        if (CanMove())
        {
            float turnInput = GetTurnInput();
            
            if (Mathf.Abs(turnInput) > 0.1)
            {
                // Positive turn input is recorded as LEFT; the facing itself comes from the
                // camera, not from the input value.
                if (turnInput > 0.1)
                {
                    if (currentTurnDirection != TurnDirection.LEFT)
                    {
                        currentTurnDirection = TurnDirection.LEFT;
                    }
                }
                else if (turnInput < -0.1)
                {
                    if (currentTurnDirection != TurnDirection.RIGHT)
                    {
                        currentTurnDirection = TurnDirection.RIGHT;
                    }
                }

                // Faces the camera's flat forward, so turning follows the camera rather than
                // rotating by the turn axis.
                UpdateLookDirectionFree();
                UpdateRotation();
            }
            else
            {
                SwitchState(MothHeadControllerState.IDLE);
            }
        }
        else
        {
            SwitchState(MothHeadControllerState.IDLE);
        }

        ApplyGravity();
    }

    /// <summary>
    /// Raw axes give unsmoothed values from -1 to 1, so the 0.1 dead zones react at once; the turn
    /// axis uses smoothed GetAxis instead.
    /// </summary>
    private float GetForwardInput()
    {
        return Input.GetAxisRaw("Vertical");
    }

    private float GetStrafeInput()
    {
        return Input.GetAxisRaw("Horizontal");
    }

    private float GetTurnInput()
    {
        return Input.GetAxis("RightHorizontal");
    }

    private bool CanMove()
    {
        return true;
    }

    private bool GetAttachInput()
    {
        if (Input.GetButtonDown("Jump"))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    
    /// <summary>
    /// Attach needs only a Jump press, while detach also needs the controller grounded, so the head
    /// can detach only from the ground.
    /// </summary>
    private bool GetDetachInput()
    {
        if (Input.GetButtonDown("Jump") && controller.isGrounded)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Adds a sideways target to this frame's zeroed targetDirection; e.g. input 0.5 points it at
    /// half of transform.right.
    /// </summary>
    private void UpdateTurnDirection(float horizontal)
    {
        targetDirection = targetDirection + horizontal * transform.right;
    }

    /// <summary>
    /// Turns lookDirection toward targetDirection at rotateSpeed scaled by the absolute input; e.g.
    /// input 0.5 with rotateSpeed 500 turns at 250 degrees per second. A zero target leaves
    /// lookDirection unchanged.
    /// </summary>
    private void UpdateLookDirection(float mouseX)
    {
        mouseX = Mathf.Abs(mouseX);

        if (targetDirection != Vector3.zero)
        {
            lookDirection = Vector3.RotateTowards(lookDirection, targetDirection, mouseX * rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 1000);
            lookDirection = lookDirection.normalized;
        }
    }

    private void UpdateLookDirectionFree()
    {
        // Copies the camera forward and drops its y without renormalising; UpdateRotation's
        // LookRotation takes the non-unit vector as a direction.
        lookDirection = Camera.main.transform.forward;
        print(lookDirection); 
        lookDirection.y = 0;
    }

    private void UpdateRotation()
    {
        transform.rotation = Quaternion.LookRotation(lookDirection);
    }

    /// <summary>
    /// Shift pins the target to walkSpeed; otherwise it rises to trotSpeed once trotAfterSeconds
    /// have passed since walkTimeStart. moveSpeed eases toward it, and crossing the midpoint of
    /// walk and trot speed switches walkState and the body and head animations. Example: walk 3 and
    /// trot 4 give a 3.5 threshold.
    /// </summary>
    private void UpdateMoveSpeed()
    {
        // Smooth the speed based on the current target direction

        float smoothing = speedSmoothing * Time.deltaTime;
        float targetSpeed = 0;

        if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            targetSpeed = walkSpeed;
        }
        else if(walkTimeStart + trotAfterSeconds < Time.time)
        {
            targetSpeed = trotSpeed;
        }
        else
        {
            targetSpeed = walkSpeed;
        }

        // Mathf.Lerp clamps its factor to 1, so at smoothing 10 any frame longer than 0.1 s jumps
        // straight to the target speed.
        moveSpeed = Mathf.Lerp(moveSpeed, targetSpeed, smoothing);

        // Both branches use the same threshold, so the animation changes each time moveSpeed
        // crosses it in either direction.
        if (walkState == WalkState.WALKING)
        {
            if (moveSpeed > (walkSpeed + (trotSpeed - walkSpeed) * 0.5f))
            {
                walkState = WalkState.RUNNING;
                animationController.Run();
                mothController.Run();
            }
        }
        else if (walkState == WalkState.RUNNING)
        {
            if (moveSpeed < (walkSpeed + (trotSpeed - walkSpeed) * 0.5f))
            {
                walkState = WalkState.WALKING;
                animationController.Walk();
                mothController.Walk();
            }
        }
    }

    /// <summary>
    /// Adds strafe along the head's own right to moveDirection; Move normalises the sum later.
    /// </summary>
    private void UpdateStrafeDirection(float horizontal)
    {
        moveDirection = moveDirection + horizontal * transform.right;
    }

    private void UpdateStrafeDirectionFree(float horizontal)
    {
        Vector3 camStrafe = Camera.main.transform.right;
        camStrafe.y = 0;
        camStrafe.Normalize();

        moveDirection = moveDirection + horizontal * camStrafe;
    }

    private void UpdateWalkDirection(float vertical)
    {
        moveDirection = moveDirection + vertical * transform.forward;
    }
    
    /// <summary>
    /// Flattening and renormalising the camera forward keeps forward input full length when the
    /// camera looks down; e.g. v 1 and h 1 sum to a diagonal about 1.41 long that Move normalises
    /// to 1.
    /// </summary>
    private void UpdateWalkDirectionFree(float vertical)
    {
        Vector3 camForward = Camera.main.transform.forward;
        camForward.y = 0;
        camForward.Normalize();
        
        moveDirection = moveDirection + vertical * camForward;
    }

    private void ApplyGravity()
    {
        // Gravity is subtracted once per frame per call; it starts again from zero while the head
        // stands on the ground.
        if (controller.isGrounded)
            verticalSpeed = 0;
        // Subtracting after the reset leaves a small downward speed on the ground, e.g. 0.5 × 0.02
        // = 0.01, so each Move still presses into the floor.
        verticalSpeed -= gravity * Time.deltaTime;
    }

    /// <summary>
    /// Current smoothed horizontal speed for other components.
    /// </summary>
    public float GetSpeed()
    {
        return moveSpeed;
    }

    /// <summary>
    /// Body and sound detach first, then the head swaps its collider, camera and lights.
    /// </summary>
    public void Detach()
    {
        DetachMoth();
        DetachMothHead();
    }

    public void DetachMoth()
    {
        mothController.Detach();
        soundHook.Detach();
    }

    /// <summary>
    /// Moves the head into its detached setup and enters IDLE2DORMANT, which waits for DetachDone
    /// to reach DORMANT.
    /// </summary>
    public void DetachMothHead()
    {
        attachment.gameObject.active = true;

        controller.height = 0;
        isControllable = false;
        Input.ResetInputAxes();

        animationController.Detach();
        turnCamera.ChangeToFlying();

        SwitchState(MothHeadControllerState.IDLE2DORMANT);

        // The disabled CharacterController no longer collides, so this capsule takes over
        // collision while detached; keeping the reference lets AttachDone destroy it.
        capsule = gameObject.AddComponent<CapsuleCollider>();
        capsule.height = detachedCollisionHeight;
        capsule.radius = detachedCollisionRadius;
        capsule.center = new Vector3(0, detachedCollisionOffset, 0);
        controller.enabled = false;

        if (bodySpotLight)
        {
            bodySpotLight.StartLight();
        }
        if(stomachPointLight)
        {
            stomachPointLight.enabled = false;
        }
        isAttached = false;
    }

    /// <summary>
    /// Does nothing when the attachment reports it cannot attach, leaving the head DORMANT; on
    /// success the CharacterController stays disabled and the capsule stays until AttachDone.
    /// </summary>
    public void Attach()
    {
        if (attachment.CanAttach())
        {
            attachment.gameObject.active = false;

            isControllable = true;
            mothController.Attach();
            animationController.Attach();

            turnCamera.ChangeToGrounded();

            if (bodySpotLight)
            {
                bodySpotLight.StopLight();
            }
            if(stomachPointLight)
            {
                stomachPointLight.enabled = true;
            }
            isAttached = true;
            soundHook.Attach();
            SwitchState(MothHeadControllerState.DORMANT2IDLE);
        }
    }

    /// <summary>
    /// Settable from outside; ReSpawn reads it to choose between detaching and going straight to
    /// DORMANT.
    /// </summary>
    public bool IsAttached
    {
        get { return isAttached; }
        set { isAttached = value; }
    }

    /// <summary>
    /// Locked-scheme idle: entry animations, then detach or a movement and turn check, then a
    /// gravity-only move.
    /// </summary>
    private void UpdateIdle()
    {
        if(startOfState)
        {
            mothController.Idle();
            animationController.Idle();
            startOfState = false;
        }

        // As in the relative-camera idle, a detach skips movement and gravity for this frame.
        if (GetDetachInput())
        {
            Detach();
            return;
        }

        CheckForMovement();
        ApplyGravity();

        Vector3 v = new Vector3(0, verticalSpeed, 0);
        v *= Time.deltaTime;

        controller.Move(v);
    }

    /// <summary>
    /// Unlike UpdateIdle, a detach here does not return, so the movement check and gravity still
    /// run that frame.
    /// </summary>
    private void UpdateIdleFree()
    {
        if (startOfState)
        {
            mothController.Idle();
            animationController.Idle();
            startOfState = false;
        }

        if (GetDetachInput())
        {
            Detach();
        }

        CheckForMovementFree();
        ApplyGravity();

        Vector3 v = new Vector3(0, verticalSpeed, 0);
        v *= Time.deltaTime;

        controller.Move(v);
    }

    /// <summary>
    /// Walks along the head's own axes while the turn axis steers lookDirection; turn-only input
    /// moves to TURNING.
    /// </summary>
    private void UpdateWalk()
    {
        if (startOfState)
        {
            mothController.Walk();
            animationController.Walk();
            currentWalkDirection = WalkDirection.DEFAULT;
            startOfState = false;
        }

        if (CanMove())
        {
            float verticalInput = GetForwardInput();
            float horizontalInput = GetStrafeInput();
            float turnInput = GetTurnInput();

            if (Mathf.Abs(verticalInput) > 0.1 || Mathf.Abs(horizontalInput) > 0.1)
            {

                if (verticalInput < -0.1)
                {
                    if (currentWalkDirection != WalkDirection.BACK)
                    {
                        currentWalkDirection = WalkDirection.BACK;
                    }
                }
                else if (verticalInput > 0.1)
                {

                    if (currentWalkDirection != WalkDirection.FORWARD)
                    {
                        currentWalkDirection = WalkDirection.FORWARD;
                    }
                }
                else if (horizontalInput < -0.1)
                {
                    if (currentStrafeDirection != StrafeDirection.LEFT)
                    {
                        currentStrafeDirection = StrafeDirection.LEFT;
                    }
                }
                else if (horizontalInput > 0.1)
                {

                    if (currentStrafeDirection != StrafeDirection.RIGHT)
                    {
                        currentStrafeDirection = StrafeDirection.RIGHT;
                    }
                }

                // UpdateTurnDirection must fill targetDirection before UpdateLookDirection reads
                // it.
                UpdateTurnDirection(turnInput);
                UpdateWalkDirection(verticalInput);
                UpdateStrafeDirection(horizontalInput);
                UpdateLookDirection(turnInput);

                UpdateMoveSpeed();
                ApplyGravity();

                Move();
                UpdateRotation();
            }
            else if (Mathf.Abs(turnInput) > 0.1)
            {
                SwitchState(MothHeadControllerState.TURNING);
            }
            else
            {
                SwitchState(MothHeadControllerState.IDLE);
            }
        }
        else
        {
            SwitchState(MothHeadControllerState.IDLE);
        }
    }

    /// <summary>
    /// Moves along the flattened camera axes and faces the camera's flat forward each frame, so
    /// backing up and strafing keep the head looking where the camera looks.
    /// </summary>
    private void UpdateWalkFree()
    {
        if (startOfState)
        {
            mothController.Walk();
            animationController.Walk();
            currentWalkDirection = WalkDirection.DEFAULT;
            startOfState = false;
            // Trot timer and walk state reset on each entry, so every new walk begins at walking
            // pace.
            walkTimeStart = Time.time;
            walkState = WalkState.WALKING;
        }
        
        if (CanMove())
        {
            float verticalInput = GetForwardInput();
            float horizontalInput = GetStrafeInput();

            if (Mathf.Abs(verticalInput) > 0.1 || Mathf.Abs(horizontalInput) > 0.1)
            {

                if (verticalInput < -0.1)
                {
                    if (currentWalkDirection != WalkDirection.BACK)
                    {
                        currentWalkDirection = WalkDirection.BACK;
                    }
                }
                else if (verticalInput > 0.1)
                {

                    if (currentWalkDirection != WalkDirection.FORWARD)
                    {
                        currentWalkDirection = WalkDirection.FORWARD;
                    }
                }
                else if (horizontalInput < -0.1)
                {
                    if (currentStrafeDirection != StrafeDirection.LEFT)
                    {
                        currentStrafeDirection = StrafeDirection.LEFT;
                    }
                }
                else if (horizontalInput > 0.1)
                {

                    if (currentStrafeDirection != StrafeDirection.RIGHT)
                    {
                        currentStrafeDirection = StrafeDirection.RIGHT;
                    }
                }

                UpdateWalkDirectionFree(verticalInput);
                UpdateStrafeDirectionFree(horizontalInput);
                UpdateLookDirectionFree();
                // Facing is set before Move but does not change the path, which comes from the
                // camera axes.
                UpdateRotation();

                UpdateMoveSpeed();
                ApplyGravity();

                Move();
            }
            else
            {
                SwitchState(MothHeadControllerState.IDLE);
            }
        }
        else
        {
            SwitchState(MothHeadControllerState.IDLE);
        }
    }

    /// <summary>
    /// Normalising keeps diagonal input no faster than straight input, and a zero direction stays
    /// zero. Example: moveSpeed 3, verticalSpeed -0.01 and a 0.02 s frame move 0.06 across and
    /// 0.0002 down.
    /// </summary>
    private void Move()
    {
        moveDirection.Normalize();

        Vector3 v = moveDirection * moveSpeed + new Vector3(0, verticalSpeed, 0);
        v *= Time.deltaTime;

        controller.Move(v);
    }

    /// <summary>
    /// Jump tries to reattach; if Attach refuses, the head stays DORMANT and can try again on the
    /// next press.
    /// </summary>
    private void UpdateDormant()
    {
        if (startOfState)
        {
            startOfState = false;
        }

        if (GetAttachInput())
        {
            Attach();
        }
    }
    /// <summary>
    /// No per-frame work: this state lasts until AttachDone is called.
    /// </summary>
    private void UpdateDormant2Idle()
    {
    }

    /// <summary>
    /// No per-frame work: this state lasts until DetachDone is called.
    /// </summary>
    private void UpdateIdle2Dormant()
    {
    }

    /// <summary>
    /// The new state's handler runs from the next Update, and startOfState makes it run its entry
    /// block first.
    /// </summary>
    private void SwitchState(MothHeadControllerState nextState)
    {
        previousState = currentState;
        currentState = nextState;
        startOfState = true;
    }

    private CapsuleCollider capsule;
    /// <summary>
    /// Finishes a detach by moving IDLE2DORMANT on to DORMANT.
    /// </summary>
    public void DetachDone()
    {
        SwitchState(MothHeadControllerState.DORMANT);
    }

    /// <summary>
    /// Restores the attached CharacterController sizes cached in Start, re-enables it, removes the
    /// detached capsule and returns to IDLE.
    /// </summary>
    public void AttachDone()
    {
        controller.height = attachedCollHeight;
        controller.radius = attachedCollRadius;
        controller.center = new Vector3(0, attachedCollOffset, 0);

        controller.enabled = true;

        Destroy(capsule);
        SwitchState(MothHeadControllerState.IDLE);
    }
    
    /// <summary>
    /// Pushes non-kinematic rigidbodies the controller runs into. The direction blends the flat
    /// direction to the contact point with twice the move direction, and the force is moveSpeed ×
    /// pushForce × 50; e.g. speed 3 and pushForce 5 give 750.
    /// </summary>
    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        Rigidbody body = hit.collider.attachedRigidbody;

        if (body == null || body.isKinematic)
        {
            return;
        }

        Vector3 desiredDirection = hit.point - transform.position;

        desiredDirection.y = 0;

        body.AddForce((desiredDirection.normalized + moveDirection.normalized * 2).normalized * moveSpeed * (pushForce * 50));
    }
    #region Player Manager Communication
    /// <summary>
    /// Stored for Start to read.
    /// </summary>
    public void SetStartState(PlayerManager.StartState startState)
    {
        this.startState = startState;
    }

    /// <summary>
    /// Read every Update, so a change takes effect from the next frame.
    /// </summary>
    public void SetControlScheme(PlayerManager.ControlScheme controlScheme)
    {
        this.controlScheme = controlScheme;
    }

    /// <summary>
    /// DEAD has no update case, so the head stops reacting to input.
    /// </summary>
    public void Dead()
    {
        SwitchState(MothHeadControllerState.DEAD);
        animationController.Dead();
    }

    /// <summary>
    /// An attached head takes the animated detach and waits for DetachDone; a detached one goes
    /// straight to DORMANT, so either way it respawns dormant.
    /// </summary>
    public void ReSpawn(Transform spawnNode)
    {
        transform.position = spawnNode.position;
        transform.rotation = spawnNode.rotation;

        if(IsAttached)
        {
            DetachMothHead();
        }
        else
        {
            SwitchState(MothHeadControllerState.DORMANT);
        }
    }

    /// <summary>
    /// Only colliders tagged Trigger reach the PlayerManager found in Awake, on both enter and
    /// exit.
    /// </summary>
    public void OnTriggerEnter(Collider c)
    {
        if(c.tag == "Trigger")
        {
            playerManager.EnterTrigger(c);
        }
    }

    public void OnTriggerExit(Collider c)
    {
        if(c.tag == "Trigger")
        {
            playerManager.ExitTrigger(c);
        }
    }
    #endregion
}
