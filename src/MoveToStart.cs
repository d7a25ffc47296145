/*
 * When this object starts, moves it to the position of the object tagged "StartPosition", if such
 * an object exists.
 */
using UnityEngine;

public class MoveToStart : MonoBehaviour
{
    void Start()
    {
        GameObject go = GameObject.FindGameObjectWithTag("StartPosition");
        if (go)
        {
            transform.position = go.transform.position;
        }
    }
}
