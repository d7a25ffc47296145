/*
 * On start, tweens this object to Position's world position over Time seconds using the chosen
 * easing.
 */
using UnityEngine;

public class MoveTween : MonoBehaviour
{
    public Transform Position;
    public float Time;
    public LeanTweenType Type;

    void Start()
    {
        LeanTween.move(gameObject, Position.position, Time).setEase(Type);
    }
}
