/*
 * Orbits this camera around a target using touch input. A one-finger drag that began inside
 * MoveCameraRect changes yaw and pitch, and a two-finger pinch changes the orbit distance; Zoom()
 * steps the distance from buttons. Each LateUpdate clamps pitch and distance, then places the
 * camera that distance behind the target along the orbit rotation. _moveEnabled is set when the
 * first touch begins inside the rect and cleared when it ends, and it gates both drag and pinch.
 * Pressing "PanCamera" on Rewired's system player toggles a panning flag that suspends all of
 * this.
 */
using UnityEngine;
using Rewired;

public class DetectTouchMovement : MonoBehaviour
{
    public Transform target;
    public float distance = 1.5f;
    public int cameraSpeed = 5;
    public float xSpeed = 175.0f;
    public float ySpeed = 75.0f;
    public int yMinLimit = 10;
    public int yMaxLimit = 80;
    public float minDistance = 0.5f;
    public float maxDistance = 1.5f;
    public float ZoomSpeed = 1;

    public float pinchSpeed;

    float lastDist;
    float curDist;

    public RectTransform MoveCameraRect;
    bool _moveEnabled;

    float x = 0.0f;
    float y = 0.0f;

    Touch touch;

    bool _panning;
    Rewired.Player _player;

    // Use this for initialization
    void Start()
    {
        _player = ReInput.players.SystemPlayer;
        var angles = transform.eulerAngles;
        // Starting yaw and pitch are taken from the current orientation so the first frame doesn't
        // jump.
        x = angles.y;
        y = angles.x;

        if (GetComponent<Rigidbody>())
        {
            GetComponent<Rigidbody>().freezeRotation = true;
        }
    }

    void LateUpdate()
    {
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
        if (target && GetComponent<Camera>() && !_panning)
        {
            if(Input.touchCount >= 1)
            {
                if(Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    // A touch that starts outside the rect never enables movement, even if it
                    // later drags across it.
                    if(RectTransformUtility.RectangleContainsScreenPoint(MoveCameraRect, Input.GetTouch(0).position))
                    {
                        _moveEnabled = true;
                    }
                }
            }

            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved && _moveEnabled)
                {
                    touch = Input.GetTouch(0);
                    // Horizontal drag changes yaw and vertical drag changes pitch. For example, a
                    // 10-pixel horizontal move with xSpeed 175 adds 10 × 175 × 0.02 = 35 degrees
                    // of yaw.
                    x += touch.deltaPosition.x * xSpeed * 0.02f;
                    y -= touch.deltaPosition.y * ySpeed * 0.02f;
                }
            }
            if(Input.touchCount > 1)
            {
                if (Input.GetTouch(1).phase == TouchPhase.Began)
                {
                    // The pinch baseline is taken when the second finger lands, so a distance left
                    // over from an earlier pinch can't set the direction.
                    lastDist = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                }
                if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
                {
                    if (_moveEnabled) //Zoom with two fingers
                    {
                        Touch touchzero = Input.GetTouch(0);
                        Touch touchone = Input.GetTouch(1);

                        curDist = Vector2.Distance(touchzero.position, touchone.position); //current distance between finger touches

                        // Direction comes from finger spacing against lastDist, which is taken
                        // afresh when the second finger touches down.
                        if (curDist > lastDist) //if the current distance is greater than the last distance recorded, zoom in
                        {
                            // The zoom amount is the distance between the two fingers' frame
                            // deltas, scaled by pinchSpeed/10. For example, deltas (5,0) and
                            // (-5,0) are 10 apart, so with pinchSpeed 2 the distance changes by 2.
                            distance -= Vector2.Distance(touchzero.deltaPosition, touchone.deltaPosition) * pinchSpeed / 10f;
                        }
                        else //else if the last distance recorded is greater than the current distance recorded, zoom out
                        {
                            distance += Vector2.Distance(touchzero.deltaPosition, touchone.deltaPosition) * pinchSpeed / 10f;
                        }
                        lastDist = curDist; //record current distance
                    }
                   
                }
            }

            // Pitch is held within yMinLimit..yMaxLimit (10 to 80 degrees by default). Distance is
            // held within minDistance..maxDistance, which also bounds whatever Zoom() added.
            y = ClampAngle(y, yMinLimit, yMaxLimit);
            distance = Mathf.Clamp(distance, minDistance, maxDistance);

            Quaternion rotation = Quaternion.Euler(y, x, 0);
            Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
            // Rotating (0,0,-distance) puts the camera behind the target along its own view
            // direction, so it keeps facing the target.
            Vector3 position = rotation * negDistance + target.position;

            transform.position = position;
            transform.rotation = rotation;

            if (Input.touchCount >= 1)
            {
                // The flag is cleared only after positioning, so the last frame of a drag is still
                // applied.
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    _moveEnabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Steps the orbit distance by ZoomSpeed. The next LateUpdate clamps the result, so repeated
    /// presses stop at the limits, but only while not panning.
    /// </summary>
    public void Zoom(bool zoomIn)
    {
        if (zoomIn)
        {
            distance -= ZoomSpeed;
        }
        else
        {
            distance += ZoomSpeed;
        }
    }

    /// <summary>
    /// If the angle lies beyond ±360 it is wrapped once by 360, then clamped. For example, 370
    /// becomes 10 and then clamps into the range.
    /// </summary>
    private static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }
}
