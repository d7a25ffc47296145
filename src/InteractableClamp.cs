/*
 * Opens and closes clamps by sliding each one along its local x axis to OpenPositionOffset and
 * back to 0 over ClampMoveTime. The Odin Button attribute exposes toggling in the inspector.
 * Because the targets are absolute positions, repeated calls end in the same place.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using Object = UnityEngine.Object;

public class InteractableClamp : MonoBehaviour
{
    [Serializable]
    public class Clamp
    {
        public GameObject ClampObject;
        public float OpenPositionOffset;
    }

    public bool StartOpen;
    
    public float ClampMoveTime;

    public Clamp[] Clamps;
    
    private bool _open = false;
    
    private void Start()
    {
        if (StartOpen)
        {
            OpenClamps();
        }
    }

    [Button()]
    public void ToggleClamps()
    {
        if (_open)
        {
            CloseClamps();
        }
        else
        {
            OpenClamps();
        }
    }

    public void OpenClamps()
    {
        for (int i = 0; i < Clamps.Length; i++)
        {
            LeanTween.moveLocalX(Clamps[i].ClampObject, Clamps[i].OpenPositionOffset, ClampMoveTime).setEase(LeanTweenType.easeOutQuad);
        }

        _open = true;
    }

    public void CloseClamps()
    {
        for (int i = 0; i < Clamps.Length; i++)
        {
            LeanTween.moveLocalX(Clamps[i].ClampObject, 0f, ClampMoveTime).setEase(LeanTweenType.easeOutQuad);
        }

        _open = false;
    }
}
