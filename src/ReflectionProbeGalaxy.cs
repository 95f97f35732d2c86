/*
 * Applies Globals.SetReflections at Start with Intensity, optionally including children.
 * InitReflections can be called again to reapply it.
 */
using UnityEngine;

public class ReflectionProbeGalaxy : MonoBehaviour
{
    public float Intensity = 1.5f;
    public bool SearchChildren = true;

    void Start()
    {
        InitReflections();
    }

    public void InitReflections()
    {
        Globals.SetReflections(this.gameObject, Intensity, SearchChildren);
    }
}
