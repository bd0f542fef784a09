using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(MothAnimationController))]
[RequireComponent(typeof(CharacterController))]
public class MothController : MonoBehaviour
{
    public enum ControlType
    {
        HELICOPTER,
        PLANE,
        CAMERARELATIVE
    };

    public ControlType controlType = ControlType.HELICOPTER;

    public float rotationSpeed = 100;
    public float strafeSpeed = 5;
    public float forwardSpeed = 5;
    private float speedAmplifier = 1.0f;
    public float pushForce = 1.0f;
    public float walkSpeed = 1.0f;

    // upward temporary force of the flap
    private float flapDirection = 1.0f;
    public float flapTime = 0.6f;
    public float flapSpeedStart = 100f;


    public float glideSpeed = 4;
    public float gravity = 10f;
    public Transform attachmentPoint;
    Vector3 offset;
    Vector3 rotOffset;

    Camera mothControlCamera;
    CharacterController controller;
    MothAnimationController animationController;
    MothSoundHookController soundHook;

    MothControllerState currentState;
    MothControllerState previousState;

    float rotationX;
    float rotationY;
    float rotationZ;

    Vector3 targetDirection;
    Vector3 lookDirection;
    Vector3 moveDirection;
    Vector3 totalMovement;
    Vector3 pushMovement;

    float verticalSpeed = 0.0f;

    /// <summary>
    /// Only switched through SwitchState, which also records the previous state and marks the start
    /// of the new one.
    /// </summary>
    enum MothControllerState
    {
        IDLE,
        WALK,
        DETACHING,
        FLYING,
        ATTACHING,
        LANDING,
        GROUNDED,
        DEAD,
        STARTING,
        ATTACKING,
        WEBBED,
        GROUNDWALK
    }
    enum WalkState
    {
        WALKING,
        IDLE
    }

    bool startOfState = true;

    GameObject startNode;
    PlayerManager playerManager;
    GameObject interactionPoint;

    Vector3 interactionStart;
    float timeUsed;
    
    WalkState walkState = WalkState.IDLE;

    bool flapping = false;
    float flapTimer = 0.0f;
    float flapSpeed = 0.0f;

    bool changeDirection = true;
    /// <summary>
    /// Without a camera named "MothCamera" the component disables itself and pauses the editor, so
    /// Start and Update never run.
    /// </summary>
    void Awake()
    {
        playerManager = FindObjectOfType(typeof(PlayerManager)) as PlayerManager;
        GameObject mc = GameObject.Find("MothCamera");

        if (null == mc)
        {
            Debug.LogError("Missing a MothCamera in scene! Please create one!");
            Debug.Break();
            enabled = false;
            return;
        }

        mothControlCamera = mc.GetComponent<Camera>();

        controller = GetComponent<CharacterController>();
        // Stays off while the moth rides the carrier, otherwise its collision would fight the
        // position copied from attachmentPoint every frame. Detach turns it on.
        controller.enabled = false;
        animationController = GetComponent<MothAnimationController>();
        soundHook = GetComponentInChildren<MothSoundHookController>();

        // Created at the scene start pose so ReSpawn can return here.
        startNode = new GameObject("MothStartNode");
        startNode.transform.position = transform.position;
        startNode.transform.rotation = transform.rotation;
    }

    // Use this for initialization
    void Start()
    {
        rotationX = 0;
        rotationY = 0;

        lookDirection = transform.forward;

        Screen.lockCursor = true;

        Idle();
    }

    /// <summary>
    /// Direction vectors are cleared each frame, so a state that sets no direction moves only
    /// vertically.
    /// </summary>
    void Update()
    {
        targetDirection = Vector3.zero;
        moveDirection = Vector3.zero;

        switch (currentState)
        {
            case MothControllerState.DETACHING:
                UpdateDetaching();
                break;
            case MothControllerState.FLYING:
                if (controlType == ControlType.HELICOPTER)
                {
                    UpdateStrafeFlying();
                }
                else if (controlType == ControlType.PLANE)
                {
                    UpdatePlaneFlying();
                }
                else if (controlType == ControlType.CAMERARELATIVE)
                {
                    UpdateCameraRelative();
                }
                break;
            case MothControllerState.ATTACHING:
                UpdateAttaching();
                break;
            case MothControllerState.LANDING:
                UpdateLanding();
                break;
            case MothControllerState.GROUNDED:
                UpdateGrounded();
                break;
            case MothControllerState.DEAD:
                break;
            case MothControllerState.GROUNDWALK:
                UpdateGroundWalk();
                break;
        }
    }

    /// <summary>
    /// Idle and walk copy the carrier pose in LateUpdate so they follow the attachment point after
    /// it has moved this frame, avoiding a frame of lag.
    /// </summary>
    void LateUpdate()
    {
        switch (currentState)
        {
            case MothControllerState.IDLE:
                UpdateIdle();
                break;
            case MothControllerState.WALK:
                UpdateWalk();
                break;
        }
    }

    public void UpdateIdle()
    {
        transform.position = attachmentPoint.position;
        transform.rotation = Quaternion.Euler(attachmentPoint.eulerAngles);
    }

    public void UpdateWalk()
    {
        transform.position = attachmentPoint.position;
        transform.rotation = Quaternion.Euler(attachmentPoint.eulerAngles);
    }

    public void UpdateDetaching()
    {
        SwitchState(MothControllerState.FLYING);
    }

    /// <summary>
    /// Pushes accumulate until the next Move, WalkMove or UpdateMovement call applies and clears
    /// them.
    /// </summary>
    public void Push(Vector3 push)
    {
        pushMovement += push;
    }

    public void UpdateStrafeFlying()
    {
        if (CanMove())
        {
            float forward = GetForwardInput();
            float strafe = GetStrafeInput();
            float height = GetHeightInput();

            float rotX = GetTurnInput();
            UpdateMovement(strafe, forward, height);

            UpdateRotation(rotX);
        }

        if (GetInteractionInput())
        {
            playerManager.InteractWithTrigger(BaseTrigger.TriggerBody.MOTH);
            return;
        }
    }

    void UpdatePlaneFlying()
    {
        float forward = GetForwardInput();
        float strafe = GetStrafeInput();
        UpdateMovement(strafe, forward, 0);
        lookDirection = Camera.main.transform.forward;
        this.transform.rotation = Quaternion.LookRotation(lookDirection);
        if (GetInteractionInput())
        {
            playerManager.InteractWithTrigger(BaseTrigger.TriggerBody.MOTH);
            return;
        }
    }

    /// <summary>
    /// Camera-relative flight: steer toward camera-relative input, flap up or down, sink slowly by
    /// gliding, and switch to walking when grounded.
    /// </summary>
    void UpdateCameraRelative()
    {
        float forward = GetForwardInput();
        float strafe = GetStrafeInput();

        // don't sink due to gravity
        verticalSpeed = 0;

        bool rotateToTarget = false;
        if (Mathf.Abs(forward) > 0.1f || Mathf.Abs(strafe) > 0.1f)
        {
            rotateToTarget = true;

            UpdateFlyDirectionCameraRelative(strafe, forward);
            UpdateRotationCameraRelative();
        }
        else
        {
            // Lets the next ground walk snap straight to the input direction instead of turning
            // gradually.
            changeDirection = true;
        }

        Vector3 joyVec = Vector3.zero;

        // Uses the main camera only when no moth camera was found. The else-if also covers a
        // camera that has been destroyed.
        if (null == mothControlCamera)
        {
            if (Camera.main)
            {
                joyVec = strafe * Camera.main.transform.right + forward * Camera.main.transform.forward;
            }
        }
        else if (mothControlCamera)
        {
            joyVec = strafe * mothControlCamera.transform.right + forward * mothControlCamera.transform.forward;
        }
        // Speeds up when input points along the facing and slows when it points elsewhere. For
        // example, a dot of 1 gives (1-0.75)*8 = 2, a dot of 0.8 gives 0.4, and anything at or
        // below about 0.76 is clamped to 0.1. The result is smoothed at a rate of 8 per second.
        float forwardness = Vector3.Dot(joyVec.normalized, this.transform.forward);
        speedAmplifier = Mathf.Lerp(speedAmplifier, Mathf.Clamp((forwardness - 0.75f) * 8, 0.1f, 4.0f), Time.deltaTime * 8.0f);

        // Holding a flap button restarts the flap each frame, so the lift stays at flapSpeedStart
        // for as long as it is held.
        if (GetFlapInput())
        {
            flapDirection = 1.0f;
            flapTimer = Time.time;
            flapping = true;
            flapSpeed = flapSpeedStart;
        }
        else if (GetDownFlapInput())
        {
            flapDirection = -1.0f;
            flapTimer = Time.time;
            flapping = true;
            flapSpeed = flapSpeedStart;
        }
        Flap();

        ApplyGlide();

        // Checks isGrounded before this frame's Move, so it reflects last frame's contact. The
        // state switch takes effect on the next Update.
        if (controller.isGrounded)
        {
            GroundWalk();
        }

        Move();

        if (GetInteractionInput())
        {
            playerManager.InteractWithTrigger(BaseTrigger.TriggerBody.MOTH);
        }
    }

    bool GetFlapInput()
    {
        return Input.GetMouseButton(0) || Input.GetAxisRaw("Up") > 0.5f;
    }

    bool GetDownFlapInput()
    {
        return Input.GetMouseButton(1) || Input.GetAxisRaw("Down") > 0.5f;
    }

    /// <summary>
    /// The lift fades linearly from flapSpeedStart to 0 over flapTime seconds. With the defaults
    /// 100 and 0.6, it is 50 after 0.3 s. The lift adds to verticalSpeed, and the callers reset
    /// verticalSpeed to zero each frame.
    /// </summary>
    void Flap()
    {
        // if we were recently flapping
        if (flapTimer + flapTime > Time.time)
        {
            // lerp towards there being no flap
            flapSpeed = Mathf.Lerp(flapSpeedStart, 0.0f, (Time.time - flapTimer) / flapTime);
            verticalSpeed += flapSpeed * Time.deltaTime * flapDirection;
        }
        else
        {
            flapping = false;
        }

    }

    void UpdateFlyDirectionCameraRelative(float h, float v)
    {
        // get direction moth should point from input
        Vector3 forward = Camera.main.transform.forward;
        Vector3 right = Camera.main.transform.right;

        targetDirection = h * right + v * forward;

        // interpolate the old direction to the desired one
        moveDirection = Vector3.RotateTowards(transform.forward, targetDirection, rotationSpeed * Mathf.Deg2Rad * Time.deltaTime * 1.5f, 10.0f);

        moveDirection = moveDirection.normalized;
    }

    void ApplyGravity()
    {
        verticalSpeed -= gravity * Time.deltaTime;
    }

    void ApplyGlide()
    {
        verticalSpeed -= glideSpeed * Time.deltaTime;
    }

    /// <summary>
    /// moveDirection is zero when there is no input, so the moth then moves only vertically plus
    /// any push.
    /// </summary>
    void Move()
    {
        moveDirection.Normalize();
        Vector3 movement = moveDirection * forwardSpeed * speedAmplifier +
            Vector3.up * verticalSpeed;

        movement *= Time.deltaTime;
        controller.Move(movement + pushMovement);
        pushMovement = Vector3.zero;
    }

    void WalkMove()
    {
        moveDirection.Normalize();
        Vector3 movement = moveDirection * walkSpeed + new Vector3(0.0f, verticalSpeed, 0.0f);

        movement *= Time.deltaTime;
        controller.Move(movement + pushMovement);
        pushMovement = Vector3.zero;
    }

    /// <summary>
    /// Flattens the pitch to a quarter so the moth does not point steeply up or down. A zero
    /// moveDirection here would give LookRotation a zero vector, so callers only use this with
    /// input.
    /// </summary>
    void UpdateRotationCameraRelative()
    {
        moveDirection.y *= 0.25f;
        this.transform.rotation = Quaternion.LookRotation(moveDirection);
    }

    void GroundWalk()
    {
        SwitchState(MothControllerState.GROUNDWALK);
        walkState = WalkState.IDLE;
        animationController.GroundIdle();
        soundHook.Land();
    }

    void Fly()
    {
        SwitchState(MothControllerState.FLYING);
        animationController.Detach();
        soundHook.Fly();
    }

    /// <summary>
    /// Walking uses gravity instead of glide. Flap input or losing ground contact sends the moth
    /// back into flight.
    /// </summary>
    void UpdateGroundWalk()
    {
        float forward = GetForwardInput();
        float strafe = GetStrafeInput();

        // don't sink due to gravity
        verticalSpeed = 0;

        if (Mathf.Abs(forward) > 0.1f || Mathf.Abs(strafe) > 0.1f)
        {
            // On the first input after standing still, the moth faces the input direction at once.
            if (changeDirection)
            {
                moveDirection = strafe * Camera.main.transform.right + forward * Camera.main.transform.forward;
                UpdateRotationCameraRelative();
                changeDirection = false;
            }
            UpdateFlyDirectionCameraRelative(strafe, forward);
            UpdateRotationCameraRelative();

            if (walkState == WalkState.IDLE)
            {
                walkState = WalkState.WALKING;
                animationController.GroundWalk();
            }
        }
        else
        {
            changeDirection = true;
            if (walkState == WalkState.WALKING)
            {
                walkState = WalkState.IDLE;
                animationController.GroundIdle();
            }
        }

        ApplyGravity();

        // Fly is called before the flap state is set, so the flap carries over into flight on the
        // next frame.
        if (GetFlapInput())
        {
            Fly();
            flapTimer = Time.time;
            flapping = true;
            flapSpeed = flapSpeedStart;
            flapDirection = 1.0f;
        }

        if (flapping)
            Flap();

        WalkMove();

        // Checked after WalkMove, so walking off a ledge starts flight in the same frame.
        if (!controller.isGrounded)
        {
            Fly();
        }
    }

    float GetForwardInput()
    {
        return Input.GetAxisRaw("Vertical");
    }

    float GetStrafeInput()
    {
        return Input.GetAxisRaw("Horizontal");
    }

    //#### INPUT MAPPINGS ####

    float GetHeightInput()
    {
        // The multiplication by zero makes height and turn input always 0.
        return Input.GetAxis("RightVertical") * 0;
    }

    float GetTurnInput()
    {
        return Input.GetAxis("RightHorizontal") * 0;
    }

    bool CanMove()
    {
        return true;
    }

    /// <summary>
    /// Helicopter and plane movement. The speed is scaled directly by input and does not use
    /// verticalSpeed smoothing for forward or strafe motion.
    /// </summary>
    void UpdateMovement(float horizontal, float forward, float vertical)
    {
        totalMovement = Vector3.zero;

        UpdateStrafeMovement(horizontal);

        UpdateForwardMovement(forward);

        UpdateVerticalMovement(vertical);

        controller.Move(totalMovement + pushMovement);
        pushMovement = Vector3.zero;
    }

    void UpdateStrafeMovement(float horizontal)
    {
        totalMovement += horizontal * transform.right * Time.deltaTime * strafeSpeed;
    }

    void UpdateForwardMovement(float forward)
    {
        totalMovement += forward * transform.forward * Time.deltaTime * forwardSpeed;
    }

    void UpdateVerticalMovement(float vertical)
    {
        totalMovement += vertical * transform.up * Time.deltaTime * verticalSpeed;
    }

    void UpdateRotation(float rotationX)
    {
        lookDirection = Camera.main.transform.forward;
        lookDirection.y = 0;

        this.transform.rotation = Quaternion.LookRotation(lookDirection);
    }

    /// <summary>
    /// Pitch is clamped to within ±45 degrees and eases back to level at 50 degrees per second when
    /// there is no vertical input. deltaAngle is capped so the pitch settles exactly at 0 instead
    /// of overshooting.
    /// </summary>
    public void UpdateFlying()
    {
        float moveHorizontal = Input.GetAxisRaw("Vertical");
        float moveVertical = Input.GetAxisRaw("Horizontal");

        if (moveHorizontal == 0)
        {
            if (rotationX != 0)
            {
                float deltaAngle = Time.deltaTime * 50;

                if (rotationX > 0)
                {
                    deltaAngle *= -1;

                    if (rotationX + deltaAngle < 0)
                    {
                        deltaAngle = -rotationX;
                    }

                    transform.Rotate(deltaAngle, 0, 0);
                }
                else if (rotationX < 0)
                {
                    if (rotationX + deltaAngle > 0)
                    {
                        deltaAngle = -rotationX;
                    }
                    transform.Rotate(deltaAngle, 0, 0);
                }

                rotationX += deltaAngle;
            }
        }
        else
        {
            float angle = moveHorizontal * Time.deltaTime * 80;

            if (rotationX + angle < 45 && rotationX + angle > -45)
            {
                rotationX += angle;
                transform.Rotate(angle, 0, 0);
            }
        }

        if (moveVertical != 0)
        {
            transform.Rotate(0, Time.deltaTime * 100 * moveVertical, 0);
        }

        if (Input.GetAxis("Up") > 0.1f || Input.GetKey(KeyCode.LeftControl))
        {
            Vector3 tempDir = transform.forward;
            tempDir *= Time.deltaTime * 5;

            controller.Move(tempDir);
        }
    }

    /// <summary>
    /// The tween speed is the distance divided by 0.2. The moth becomes Idle only when its position
    /// matches attachmentPoint exactly.
    /// </summary>
    public void UpdateAttaching()
    {
        iTweenExtensions.MoveUpdate(gameObject, attachmentPoint.position, Vector3.Distance(transform.position, attachmentPoint.position) / 0.2f);

        iTweenExtensions.RotateUpdate(gameObject, attachmentPoint.eulerAngles, 2);

        if (transform.position == attachmentPoint.position)
        {
            Idle();
        }
    }

    /// <summary>
    /// Movement here is done by the iTween started in Land. LandingComplete ends the state.
    /// </summary>
    void UpdateLanding()
    {
        timeUsed += Time.deltaTime;
    }

    /// <summary>
    /// Holds the moth on the landing point until the jump button detaches it.
    /// </summary>
    void UpdateGrounded()
    {
        transform.position = interactionPoint.transform.position;
        transform.rotation = interactionPoint.transform.rotation;

        if (GetInteractionInput())
        {
            Detach();
        }
    }

    void Grounded()
    {
        animationController.Idle();
        SwitchState(MothControllerState.GROUNDED);
    }

    void SwitchState(MothControllerState nextState)
    {
        previousState = currentState;
        currentState = nextState;
        startOfState = true;
    }

    bool GetInteractionInput()
    {
        return Input.GetButtonDown("Jump");
    }

    /// <summary>
    /// Clears pitch and roll but keeps yaw, so flight starts level in the current heading.
    /// </summary>
    public void Detach()
    {
        SwitchState(MothControllerState.DETACHING);
        animationController.Detach();
        controller.enabled = true;

        // Adding the negated local Euler angles clears x and z and keeps y.
        Vector3 offset = Vector3.zero - transform.localEulerAngles;
        offset.y = 0;
        transform.localEulerAngles += offset;
        lookDirection = transform.forward;
        soundHook.Fly();
    }

    public void Attach()
    {
        SwitchState(MothControllerState.ATTACHING);
        animationController.Attach();
        controller.enabled = false;
        soundHook.Land();
    }

    public void Walk()
    {
        SwitchState(MothControllerState.WALK);
        animationController.Walk();
    }

    public void Run()
    {
        animationController.Run();
    }

    public void Idle()
    {
        SwitchState(MothControllerState.IDLE);
        animationController.Idle();
    }

    public void Attack(GameObject interactionPoint)
    {
        this.interactionPoint = interactionPoint;
        Attack(interactionPoint.transform.position);
    }

    /// <summary>
    /// Lunges to the target in 0.2 s and then returns to interactionStart in 0.2 s through the
    /// oncomplete callbacks, after which flight resumes.
    /// </summary>
    public void Attack(Vector3 position)
    {
        SwitchState(MothControllerState.ATTACKING);

        interactionStart = transform.position;

        iTween.MoveTo(gameObject,
            iTween.Hash("position",
            position,
            "time", 0.2f,
            "oncomplete", "ForwardAttackComplete",
            "easetype", iTween.EaseType.easeInCubic));
    }

    void ForwardAttackComplete()
    {
        iTween.MoveTo(gameObject,
            iTween.Hash("position",
            interactionStart,
            "time", 0.2f,
            "oncomplete", "BackAttackComplete",
            "easetype", iTween.EaseType.easeOutCubic));
    }

    void BackAttackComplete()
    {
        SwitchState(MothControllerState.FLYING);
    }

    /// <summary>
    /// The landing time is the distance divided by 0.5, so 3 units take 6 s. This value is returned
    /// so callers can time around it.
    /// </summary>
    public float Land(GameObject interactionPoint)
    {
        this.interactionPoint = interactionPoint;
        interactionStart = interactionPoint.transform.position;
        SwitchState(MothControllerState.LANDING);

        Debug.Log(Vector3.Distance(transform.position, interactionPoint.transform.position) / 0.5f);

        float landTime = Vector3.Distance(transform.position, interactionPoint.transform.position) / 0.5f;

        iTween.MoveTo(gameObject,
            iTween.Hash("position",
            interactionPoint.transform.position,
            "time", landTime,
            "oncomplete", "LandingComplete"));

        iTweenExtensions.RotateTo(gameObject, interactionPoint.transform.eulerAngles, landTime, 0);

        timeUsed = 0;

        return landTime;
    }

    void LandingComplete()
    {
        Grounded();
    }

    void Restart()
    {
        SwitchState(MothControllerState.STARTING);
        StartCoroutine(WaitForRestart());
    }

    IEnumerator WaitForRestart()
    {
        yield return new WaitForSeconds(2f);
        Detach();
    }

    public void Dead()
    {
        SwitchState(MothControllerState.DEAD);
    }

    /// <summary>
    /// Detach turns the controller on, then Restart holds the STARTING state, where Update does
    /// nothing, for 2 s before detaching again into flight.
    /// </summary>
    public void ReSpawn()
    {
        transform.position = startNode.transform.position;
        transform.rotation = startNode.transform.rotation;
        Detach();
        Restart();
    }

    public void OnTriggerEnter(Collider c)
    {
        if (c.tag == "Trigger")
        {
            playerManager.EnterTrigger(c);
            return;
        }
    }

    public void OnTriggerExit(Collider c)
    {
        if (c.tag == "Trigger")
        {
            playerManager.ExitTrigger(c);
            return;
        }
    }

    public void GetTargetPosition()
    {
    }

    /// <summary>
    /// Hands the moth to physics: the controller is disabled, and a rigidbody and sphere collider
    /// are added so the web can attach. The code assumes no Rigidbody is already present.
    /// </summary>
    public void CaughtInWeb(InteractiveCloth web)
    {
        controller.enabled = false;

        SwitchState(MothControllerState.WEBBED);
        
        gameObject.AddComponent<Rigidbody>();
        gameObject.AddComponent<SphereCollider>();
        GetComponent<SphereCollider>().radius = 0.5f;
        rigidbody.useGravity = true;

        web.AttachToCollider(GetComponent<SphereCollider>());
    }
    
    /// <summary>
    /// Pushes only non-kinematic rigidbodies, and never those on the NonMothInteractive layer or
    /// the moth head. The push is horizontal only.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        Rigidbody body = hit.collider.attachedRigidbody;

        if (body == null || body.isKinematic || (body.gameObject.layer == LayerMask.NameToLayer("NonMothInteractive")) || body.tag == "PlayerMothHead")
            return;

        Vector3 pushDir = hit.point - transform.position;
        pushDir.y = 0;

        // The force is forwardSpeed*pushForce*50, which is 250 with the defaults.
        body.AddForce(pushDir.normalized * forwardSpeed * (pushForce * 50));
    }
}
