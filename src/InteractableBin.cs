/*
 * Opens and closes a bin by rotating each door around its local x axis with LeanTween, and can
 * fire open and close events. Opening rotates by -RotationX and closing by +RotationX, so the
 * rotations are relative and only come back to the start when calls alternate. Calls made during
 * an animation are ignored.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class InteractableBin : MonoBehaviour
{
    [Serializable]
    public class Door
    {
        public GameObject DoorObject;
        public float RotationX;
    }

    public bool StartOpen;
    
    public float OpenTime;

    public Door[] Doors;
    
    public bool EventOnToggle;
    [ShowIf("EventOnToggle")]
    public UnityEvent OpenEvent;
    [ShowIf("EventOnToggle")]
    public UnityEvent CloseEvent;
    
    private bool _open = false;
    private bool _animating;
    
    private void Start()
    {
        if (StartOpen)
        {
            OpenDoors();
        }
    }

    public void ToggleDoors()
    {
        if (_open)
        {
            CloseDoors();
        }
        else
        {
            OpenDoors();
        }
    }

    public void OpenDoors()
    {
        if (_animating)
        {
            return;
        }
        
        foreach (Door door in Doors)
        {
            // Every door's tween clears the flag when it finishes; because all doors share
            // OpenTime, they finish together.
            _animating = true;
            LeanTween.rotateAroundLocal(door.DoorObject, Vector3.right, -door.RotationX, OpenTime).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
            {
                _animating = false;
            });
        }

        // The state and the event change at once, before the doors finish moving.
        _open = true;

        if (EventOnToggle)
        {
            OpenEvent.Invoke();
        }
    }

    public void CloseDoors()
    {
        if (_animating)
        {
            return;    
        }
        
        foreach (Door door in Doors)
        {
            _animating = true;
            LeanTween.rotateAroundLocal(door.DoorObject, Vector3.right, door.RotationX, OpenTime).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
            {
                _animating = false;
            });
        }

        _open = false;
        
        if (EventOnToggle)
        {
            CloseEvent.Invoke();
        }
    }
}
