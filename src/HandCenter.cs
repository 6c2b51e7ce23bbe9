/*
 * Shows a glow midway between this hand and another. StartGlow and StartGlowSmall set a scale and
 * start FadeIn. FadeIn unparents the object, keeps it at the midpoint facing the camera and fades
 * its alpha in, then keeps following. StopGlow ends all of this and puts the object back on its
 * parent at its saved local position.
 */
using UnityEngine;
using System.Collections;

public class HandCenter : MonoBehaviour
{
    private Transform cam;
    private Transform trans;
    private Transform parent;
    private Vector3 basePosition;
    
    public Transform otherHand;
    
    public float smallScale = 0.7f;
    public float bigScale = 2.0f;

    public float fadeTime = 0.0f;

    void Start ()
    {
        trans = transform;
        parent = trans.parent;
        // The parent and local position are saved because FadeIn unparents the object and StopGlow
        // restores both.
        basePosition = trans.localPosition;
        cam = Camera.main.transform;
        renderer.enabled = false;
    }
    
    
    public Coroutine StartGlow() {
		transform.localScale = Utils.VectorXYZ(bigScale);
        return StartCoroutine ("FadeIn");
    }
    
    public void StopGlow() {
        StopAllCoroutines();
        renderer.enabled = false;
        trans.parent = parent;
        trans.localPosition = basePosition;
    }
    
    public Coroutine StartGlowSmall() {
        transform.localScale = Utils.VectorXYZ(smallScale);
        return StartCoroutine("FadeIn");
    }
    
    public void StopGlowSmall() {
        StopGlow();
    }

    IEnumerator FadeIn ()
    {
        // Once unparented, the glow no longer takes the hand's own scale or rotation.
        trans.parent = null;
        renderer.enabled = true;
        Color c = Utils.GetColor(renderer.material);
        
        Timer t = new Timer(fadeTime);
        while(t) {
            trans.position = (parent.position + otherHand.position) / 2.0f;
            trans.up = -cam.forward;
            // Alpha rises from 0 to 0.6 over fadeTime, so at half progress it is 0.3.
            c.a = 0.6f * t.progress;
            Utils.SetColor(renderer.material, c);
            yield return null;
        }
        
        // This loop runs until StopGlow calls StopAllCoroutines.
        while(true) {
            trans.position = (parent.position + otherHand.position) / 2.0f;
            trans.up = -cam.forward;
            yield return null;
        }
    }
}
