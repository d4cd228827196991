/*
 * Restarts every UITweener on each listed object whenever the component is enabled, then shrinks
 * the second and third objects to near-zero scale. ClosePanel hands control back through the
 * closeAction callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpecialPadTutorial : MonoBehaviour {

    public List<GameObject> amoebaTweenObjects;
    public Action closeAction;

    void Start() {
        amoebaTweenObjects[1].transform.localScale = new Vector3(0.001f, 0.001f, 1);
        amoebaTweenObjects[2].transform.localScale = new Vector3(0.001f, 0.001f, 1);
    }

    void OnEnable() {
        AmoebaPlayEnd();
    }
    void AmoebaPlayEnd() {
        foreach (var gameObj in amoebaTweenObjects) {
            var tweenList = gameObj.GetComponents<UITweener>();
            foreach (var tween in tweenList) {
                tween.Reset();
                tween.Play(true);
            }
        }
        // Done after Play(true), so these two objects show at scale 0.001 whatever the reset left.
        // The list needs at least three entries, or indexing throws.
        amoebaTweenObjects[1].transform.localScale = new Vector3(0.001f, 0.001f, 1);
        amoebaTweenObjects[2].transform.localScale = new Vector3(0.001f, 0.001f, 1);
    }

    void ClosePanel() {
        closeAction();
    }
}
