using UnityEngine;

/// <summary>
/// The player's camera: follows the moth head while grounded and the moth while flying, from
/// behind and above, and turns around its target with the turn input the head reads.
/// </summary>
public class ThirdPersonTurnCamera : MonoBehaviour {

	public float distance = 4.0f;
	public float height = 2.0f;
	public float damping = 5.0f;
	public float turnSpeed = 100.0f;

	private Transform target;
	// Yaw of the camera around its target, in degrees.
	private float turnAngle;
	private bool isActive = true;

	private PlayerManager.StartState startState;
	private PlayerManager.ControlScheme controlScheme;

	void Start () {
		if (startState == PlayerManager.StartState.DETACHED) {
			ChangeToFlying();
		} else {
			ChangeToGrounded();
		}
		ReSpawn();
	}

	/// <summary>
	/// Runs after the player has moved this frame, so the camera does not lag a frame behind.
	/// </summary>
	void LateUpdate () {
		if (!isActive || !target) {
			return;
		}

		float turnInput = Input.GetAxis("RightHorizontal");
		if (Mathf.Abs(turnInput) > 0.1f) {
			turnAngle += turnInput * turnSpeed * Time.deltaTime;
		} else if (controlScheme == PlayerManager.ControlScheme.CAMERALOCKED) {
			// The locked scheme swings back behind the target's facing.
			turnAngle = Mathf.LerpAngle(turnAngle, target.eulerAngles.y, Time.deltaTime * damping);
		}

		transform.position = Vector3.Lerp(transform.position, WantedPosition(), Time.deltaTime * damping);
		transform.LookAt(target);
	}

	Vector3 WantedPosition () {
		return target.position + Quaternion.Euler(0, turnAngle, 0) * new Vector3(0, height, -distance);
	}

	public void SetStartState (PlayerManager.StartState startState) {
		this.startState = startState;
	}

	public void SetControlScheme (PlayerManager.ControlScheme controlScheme) {
		this.controlScheme = controlScheme;
	}

	public void ChangeToFlying () {
		target = GameObject.FindWithTag("PlayerMoth").transform;
	}

	public void ChangeToGrounded () {
		target = GameObject.FindWithTag("PlayerMothHead").transform;
	}

	/// <summary>
	/// Stops moving the camera, so a cut-scene can animate it.
	/// </summary>
	public void Deactivate () {
		isActive = false;
	}

	public void Activate () {
		isActive = true;
	}

	/// <summary>
	/// Puts the camera behind its target at once.
	/// </summary>
	public void ReSpawn () {
		turnAngle = target.eulerAngles.y;
		transform.position = WantedPosition();
		transform.LookAt(target);
	}
}
