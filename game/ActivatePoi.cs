using UnityEngine;
using System.Collections;

/// <summary>
/// Stages one point-of-interest cutscene from Start: hands the camera to the target, fades through
/// white, plays a clip, then restores the player view in Finish.
/// </summary>
public class ActivatePoi : MonoBehaviour {

public Transform showTarget;
public Transform goal;

public bool oneShot = true;
public AnimationClip clip2Play;
public float showTime = 5f;
public float delay = 2.0f;
private float fadeTime = 0.5f;

private float initialAperture;
private float initialFocalLength;
private float initialFocalSize;
private Transform initialTarget;
private Transform originalParent;
private bool abort; // = false;

// just in case, keep those in here
public void InitAperture(float val) {
    initialAperture = val;
}

public void InitFocalSize(float val) {
    initialFocalSize = val;
}

public void InitFocalLength(float val) {
    initialFocalLength = val;
}

public void InitTarget(Transform t) {
    initialTarget = t;
}

/// <summary>
/// Escape or a left click sets abort, and Wait then starts Finish itself, so each yield break after
/// a Wait relies on that restore already having been started.
/// </summary>
IEnumerator Start () {

    // take the main cam away from the player view; the old parent is kept for Finish to restore,
    // also when the cut-scene is aborted before the camera is unparented
    originalParent = Camera.main.transform.parent;
    Camera.main.gameObject.GetComponent<ThirdPersonTurnCamera>().Deactivate();

    // RetrieveValues is sent with this, so the receiver can fill the initial values through the
    // Init methods that Finish later restores.
    Camera.main.SendMessage ("RetrieveValues", this);
    Camera.main.SendMessage ("SetTarget", showTarget);
    
    yield return StartCoroutine(Wait(delay));
    if (abort)
        yield break;
    
    GameObject.FindWithTag("PlayerMoth").GetComponent<MothController>().enabled = false;
    GameObject.FindWithTag("PlayerMothHead").GetComponent<MothHeadController>().enabled = false;
    CameraFade.FadeOutMain(fadeTime, Color.white);

    // Waiting 1.25 times the fade time makes sure the white fade-out has completed before the
    // fade-in starts and the camera is moved.
    yield return StartCoroutine(Wait(fadeTime*1.25f));
    if (abort)
        yield break;

    CameraFade.FadeInMain(fadeTime);

    var initialPosition = Camera.main.transform.position;
    var initialRotation = Camera.main.transform.rotation;
    
    var distanceToPoi = (showTarget.position - transform.position).magnitude;
    Camera.main.SendMessage ("SetDofDistance", distanceToPoi);
    // The camera is unparented so the clip animates it in world space.
    Camera.main.transform.parent = null;
    Camera.main.animation.clip = clip2Play;
    Camera.main.animation.Play();
    // The extra 10 percent gives the clip some slack to finish, e.g. 5.5 s for a showTime of 5.
    yield return StartCoroutine(Wait(showTime*1.1f));

    // Start coroutine that transitions back to old views 
    if (!abort)
        StartCoroutine( Finish() );
}

/// <summary>
/// Always restores parent, player control, camera animation and depth of field under a white fade,
/// whether the clip finished or was aborted.
/// </summary>
IEnumerator Finish () {

    // slow fade to white finish
    CameraFade.FadeOutMain(fadeTime, Color.white);
    yield return new WaitForSeconds(fadeTime*1.25f);

    yield return new WaitForSeconds(1);

    Camera.main.transform.parent = originalParent;

    Camera.main.gameObject.GetComponent<ThirdPersonTurnCamera>().Activate();

    GameObject.FindWithTag("PlayerMoth").GetComponent<MothController>().enabled = true;
    GameObject.FindWithTag("PlayerMothHead").GetComponent<MothHeadController>().enabled = true;

    Camera.main.animation.Stop();

    Camera.main.SendMessage ("ConfigAperture", 1.0f);
    Camera.main.SendMessage ("ConfigBlur", 5.5f);
    Camera.main.SendMessage ("SetFocalSize", initialFocalSize);
    Camera.main.SendMessage ("SetDofDistance", initialFocalLength);
    Camera.main.SendMessage ("SetTarget", initialTarget);
    
    CameraFade.FadeInMain(fadeTime);

    yield return new WaitForSeconds(fadeTime*1.25f);
    
    // A one-shot POI turns its own object off, so Start cannot run again on this component.
    if (oneShot) {
        enabled = false;
        gameObject.active = false;
    }

}

/// <summary>
/// Counts frame time rather than using WaitForSeconds so that an abort is seen on the very next
/// frame.
/// </summary>
IEnumerator Wait (float _time)
    {
        var timer = 0f;
        while (timer < _time) {
            timer += Time.deltaTime;
            if (abort) {
                StartCoroutine( Finish() );
                yield break;
            }
            yield return null;
        }
        // an abort in the frame the time runs out is seen here
        if (abort)
            StartCoroutine( Finish() );
    }
 
void Update() {
    // escape or left mouse button cancels this intro
    if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(0))
        abort = true;
    // for now, always update the focus distance each frame since this is not fixed anyway

    var distanceToPoi = (showTarget.position - transform.position).magnitude;
    if (Camera.main != null) {
        Camera.main.SendMessage("SetDofDistance", distanceToPoi);
    }
}

}
