/*
 * Tweens this object's Z rotation to SpinAmount over Time seconds, once, at start.
 */
using UnityEngine;

public class IntroShipSpin : MonoBehaviour
{
    public float SpinAmount;
    public float Time;
    public LeanTweenType Type;
    
    private void Start()
    {
        LeanTween.rotateZ(gameObject, SpinAmount, Time).setEase(Type);
    }
}
