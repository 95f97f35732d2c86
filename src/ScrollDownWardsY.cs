/*
 * Moves the object down at Speed and back at SpeedZ units per second, after sharing Speed through
 * Globals.ScrollSpeed.
 */
using UnityEngine;

public class ScrollDownWardsY : MonoBehaviour
{
    public float Speed = 4f;
    public float SpeedZ;

    void Start()
    {
        Globals.ScrollSpeed = Speed;
    }

    void Update()
    {
        transform.Translate(Vector3.down * Time.deltaTime * Speed);
        transform.Translate(Vector3.back * Time.deltaTime * SpeedZ);
    }
}
