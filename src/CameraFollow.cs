/*
 * Keeps this object at the followed transform plus a pan offset. The Rewired "PanCamera" button
 * toggles panning on and off, and while panning is on, dragging the first touch moves the offset.
 * The offset is kept after panning stops and is never reset here.
 */
using UnityEngine;
using Rewired;

public class CameraFollow : MonoBehaviour
{
    public Transform FollowObject;
    public float XSpeed;
    public float YSpeed;
    public bool Follow;
    
    private bool _panning;
    private float _x;
    private float _y;
    private Vector3 _newPos = Vector3.zero;
    private Touch _touch;
    private Player _player;
    
    private void Start()
    {
        _player = ReInput.players.SystemPlayer;
    }

    private void Update()
    {
        if (!Follow)
        {
            return;
        }

        if (_player.GetButtonDown("PanCamera"))
        {
            if (_panning)
            {
                _panning = false;
            }
            else
            {
                _panning = true;
            }
        }
        
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved && _panning)
            {
                _touch = Input.GetTouch(0);
                
                // Touch deltas are in pixels and the 0.02 factor scales them down; e.g. a 50-pixel
                // drag with XSpeed 2 moves the offset 50 × 2 × 0.02 = 2 units.
                _x += _touch.deltaPosition.x * XSpeed * 0.02f;
                _y += _touch.deltaPosition.y * YSpeed * 0.02f;
            }
        }
        
        _newPos = new Vector3(_x, _y, 0);
        
        transform.position = FollowObject.position + _newPos;
    }
}
