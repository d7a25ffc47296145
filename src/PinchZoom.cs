using UnityEngine;

public class PinchZoom : MonoBehaviour
{
    public float MinY;
    public float MaxY;
    public float perspectiveZoomSpeed = 0.5f;        // The rate of change of the camera height in perspective mode.
    public float orthoZoomSpeed = 0.5f;        // The rate of change of the orthographic size in orthographic mode.

    Camera camera;

    void Start()
    {
        camera = GetComponent<Camera>();
    }

    void Update()
    {
        // If there are two touches on the device...
        if (Input.touchCount == 2)
        {
            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            // Only exactly two touches zoom; a third finger stops it.
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
            // A pinch made while any system-player button is held does not zoom.
            if (!Rewired.ReInput.players.SystemPlayer.GetAnyButton())
            {
                // If the camera is orthographic...
                if (camera.orthographic)
                {
                    // ... change the orthographic size based on the change in distance between the touches.
                    camera.orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;

                    // Make sure the orthographic size never drops below 0.1.
                    camera.orthographicSize = Mathf.Max(camera.orthographicSize, 0.1f);
                }
                else
                {
                    // Otherwise move the camera height based on the change in distance between the touches.
                    Vector3 pos = camera.transform.position;
                    // Fingers closing by 40 px at speed 0.5 raises the camera 20 units before the
                    // clamp.
                    pos.y += deltaMagnitudeDiff * perspectiveZoomSpeed;
                    pos.y = Mathf.Clamp(pos.y, MinY, MaxY);
                    camera.transform.position = pos;
                }
            }          
        }
    }
}
