/*
 * Scrolls the renderer's main texture horizontally at scrollSpeed units per second.
 */
using UnityEngine;

public class ScrollTexture : MonoBehaviour
{
    public Renderer rend;
    public float scrollSpeed = 0.5F;


    void Start()
    {
        rend = GetComponent<Renderer>();
    }
    void Update()
    {
        // The offset comes from total game time rather than a running sum; at 4 s with speed 0.5
        // it is 2.
        float offset = Time.time * scrollSpeed;
        rend.material.SetTextureOffset("_MainTex", new Vector2(offset, 0));
    }
}
