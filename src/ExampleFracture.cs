/*
 * Holds inspector-set references only: an asteroids array and a chonker object.
 */
using UnityEngine;

public class ExampleFracture : MonoBehaviour
{
    public GameObject[] asteroids;
    public GameObject chonker;
}
