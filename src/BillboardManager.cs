/*
 * Each frame, turns every object tagged Billboard so its forward axis points along the line from
 * the main camera to the object. The tagged set is gathered once at Start, so objects tagged later
 * are never turned.
 */
using System.Collections.Generic;
using UnityEngine;

public class BillboardManager : MonoBehaviour
{
    private Transform[] _billboards;
    private Transform _camera;
    
    private void Start()
    {
        _camera = Camera.main.transform;

        GameObject[] bArray = GameObject.FindGameObjectsWithTag("Billboard");
        List<Transform> bList = new List<Transform>();

        foreach (GameObject b in bArray)
        {
            bList.Add(b.transform);
        }

        _billboards = bList.ToArray();
    }

    private void Update()
    {
        foreach (Transform billboard in _billboards)
        {
            // Destroyed billboards stay in the array; this check skips them.
            if (billboard)
            {
                billboard.rotation = Quaternion.LookRotation(billboard.position - _camera.position);
            }
        }
    }
}
