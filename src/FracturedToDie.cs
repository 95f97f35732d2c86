/*
 * Destroys its GameObject once the wall-clock time since Start exceeds a lifetime picked at Start.
 */
using System;
using UnityEngine;

public class FracturedToDie : MonoBehaviour
{
    public DateTime Birthday;
    public float DestroyTime; // Randomly selected duration on start

    void Start()
    {
        Birthday = DateTime.Now;
        // The integer overload excludes the max, so the lifetime is 4 or 5 seconds.
        DestroyTime = UnityEngine.Random.Range(4, 6);
    }

    private void Update()
    {
        if(DateTime.Now - Birthday > TimeSpan.FromSeconds(DestroyTime))
        {
            Destroy(gameObject);
        }
    }
}
