/*
 * Tints this object's material colour and emission with LightColour at start. When PulseTime is
 * above zero, it also runs an endless coroutine that uses LeanTween to fade the object's alpha up
 * and down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollisionLight : MonoBehaviour
{
    public float PulseTime;
    public Color LightColour;

    private void Start()
    {
        GetComponent<Renderer>().material.color = LightColour;
        GetComponent<Renderer>().material.SetColor("_EmissionColor", LightColour);
        
        if (PulseTime > 0)
        {
            StartCoroutine(Pulse());
        }
    }

    private IEnumerator Pulse()
    {
        // A random start delay of 0 to 5 seconds means lights created together do not pulse in
        // step.
        yield return new WaitForSeconds(Random.Range(0f, 5f));
        // Each pass is one full cycle of 2 × PulseTime: a fade in, then a fade out, each waited
        // out before the next starts.
        while (true)
        {
            LeanTween.alpha(gameObject, 1, PulseTime).setEase(LeanTweenType.easeInOutQuad);
            yield return new WaitForSeconds(PulseTime);
            LeanTween.alpha(gameObject, 0, PulseTime).setEase(LeanTweenType.easeInOutQuad);
            yield return new WaitForSeconds(PulseTime);
        }
    }
}
