/*
 * Stores two reflection probe references: this object's own probe, fetched in Start, and one
 * passed in through Init.
 */
using UnityEngine;

public class ReflectionGetter : MonoBehaviour
{
    public ReflectionProbe Reflect;
    public ReflectionProbe OwnReflect;

    Shader Shader;

    private void Start()
    {
        OwnReflect = GetComponent<ReflectionProbe>();
    }

    public void Init(ReflectionProbe reflect)
    {
        Reflect = reflect;
    }

    void Update()
    {
    }
}
