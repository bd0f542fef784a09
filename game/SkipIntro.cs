/*
 * Return or a left click skips the intro: unless IntroSceneEnd reports it is already ending, the
 * screen fades to white over two seconds before the grotto scene loads.
 */
using UnityEngine;
using System.Collections;

public class SkipIntro : MonoBehaviour {

    void Update() {

        if (Input.GetKeyDown(KeyCode.Return) || Input.GetMouseButtonDown(0)) {
            StartCoroutine(Skip());
        }
    }

    IEnumerator Skip() {

        if (gameObject.GetComponent <IntroSceneEnd>().isEnding) {
            yield break;
        }

        CameraFade.FadeOutMain(2f, Color.white);
        yield return new WaitForSeconds(2f);

        Application.LoadLevel("GrottoMasterScene");
    }
}
