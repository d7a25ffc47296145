/*
 * Stores an on/off choice for the attached post-process layer in PlayerPrefs under "PP" and
 * applies it to the layer.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class PostProcessingManager : MonoBehaviour
{
    PostProcessLayer _pp;

    void Awake()
    {
        _pp = GetComponent<PostProcessLayer>();
        // A missing key reads as 0, so post-processing starts disabled until it is turned on.
        if (PlayerPrefs.GetInt("PP") == 1)
        {
            _pp.enabled = true;
        }
        else
        {
            _pp.enabled = false;
        }
    }

    public void TogglePP(bool on)
    {
        // The choice is stored as 1 or 0 to match the check in Awake.
        PlayerPrefs.SetInt("PP", Convert.ToInt32(on));
        _pp.enabled = on;
    }
}
