/*
 * On start, tweens this object's scale to Scale over Time seconds using the chosen easing.
 */
using UnityEngine;

public class ScaleTween : MonoBehaviour
{
    public Vector3 Scale;
    public float Time;
    public LeanTweenType Type;

    void Start()
    {
        LeanTween.scale(gameObject, Scale, Time).setEase(Type);
    }
}
