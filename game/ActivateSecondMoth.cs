/*
 * Plays the second moth's default animation 0.12 seconds after this object starts.
 */
using UnityEngine;
using System.Collections;

public class ActivateSecondMoth : MonoBehaviour {

    public GameObject secondMoth;

    IEnumerator Start() {
        yield return new WaitForSeconds(0.12f);
        secondMoth.animation.Play();
    }
}
