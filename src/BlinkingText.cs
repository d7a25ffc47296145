/*
 * Fades a CanvasGroup's alpha up and down with LeanTween, repeating while Pulsing is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlinkingText : MonoBehaviour
{
    public bool Pulsing;
    public float PulseTime;

    CanvasGroup _canvas;

    // Start is called before the first frame update
    void Start()
    {
        _canvas = GetComponent<CanvasGroup>();
        // With a PulseTime of zero or less the loop never starts, so the group keeps its current
        // alpha.
        if (PulseTime > 0)
        {
            StartCoroutine(Pulse());
        }
    }

    IEnumerator Pulse()
    {
        while (true)
        {
            if (Pulsing)
            {
                LeanTween.alphaCanvas(_canvas, 1, PulseTime).setEase(LeanTweenType.easeInOutQuad);
                // Each fade waits out its own duration before the next begins, so the fades don't
                // overlap and one full cycle lasts 2 × PulseTime.
                yield return new WaitForSeconds(PulseTime);
                LeanTween.alphaCanvas(_canvas, 0, PulseTime).setEase(LeanTweenType.easeInOutQuad);
                yield return new WaitForSeconds(PulseTime);
            }
            else
            {
                // Checking every frame lets the pulse resume as soon as Pulsing is set again.
                yield return null;
            }
        }
    }
}
