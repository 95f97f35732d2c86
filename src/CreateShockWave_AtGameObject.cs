/*
 * Schedules CreateShockWave, by name, to run half a second after Start and then every three
 * seconds.
 */
using UnityEngine;

public class CreateShockWave_AtGameObject : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        InvokeRepeating("CreateShockWave", 0.5f, 0.5F + 2.5f);
    }

    void CreateShockWave()
    {
    }
}
