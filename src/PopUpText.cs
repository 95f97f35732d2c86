/*
 * Keeps a popup object turned toward the main camera each frame and destroys it once more than
 * four seconds have passed since Start.
 */
using System;
using UnityEngine;

public class PopUpText : MonoBehaviour
{
    public GameObject Target;

    private DateTime _startDate;

    private void Start()
    {
        _startDate = DateTime.Now;
    }

    private void Update()
    {
        if (DateTime.Now - _startDate > TimeSpan.FromSeconds(4))
        {
            Destroy(gameObject);
        }

        transform.LookAt(Camera.main.transform);
        // LookAt aims the forward axis at the camera. The 180-degree turn then points the object's
        // back toward the camera instead.
        transform.Rotate(Vector3.up, 180);
    }
}
