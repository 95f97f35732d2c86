/*
 * Counts down BlinkTime for a planet: while it is positive, Update calls DoBlink and subtracts the
 * frame time each frame. When it reaches zero, RestoreOriginal resets the colour of every child
 * renderer tagged Marker.
 */
using System;
using UnityEngine;

public class PlanetInfo : MonoBehaviour
{
    public string Name;
    public string Difficulty;
    public bool IsAsterfield;
    public GameObject Landscape;
    public GameObject SpecialKey;
    public bool ToBigPlanet;
    public bool ToPlanet;
    public bool InNebula;
    public bool IsUnderwater;
    public int WaterLevel;
    public GameObject Basis;
    public int CamDist;
    /// <summary>
    /// Only its RGB is used; RestoreOriginal fixes the alpha at 0.5.
    /// </summary>
    public Color OriginalColorR;

    void Start()
    {
    }

    public float BlinkTime;

    void Update()
    {
        if (BlinkTime > 0)
        {
            DoBlink();
            BlinkTime -= Time.deltaTime;
            if (BlinkTime <= 0)
            {
                // Runs once, on the frame the countdown crosses zero, e.g. 0.01 left minus a 0.016
                // frame.
                RestoreOriginal();
            }
        }
    }

    private void RestoreOriginal()
    {
        foreach (var child in gameObject.GetComponentsInChildren<Renderer>())
        {
            try
            {
                // Failures on a single renderer are caught, so the remaining renderers are still
                // processed.
                if (child.CompareTag("Marker"))
                    child.material.color = new Color(OriginalColorR.r, OriginalColorR.g, OriginalColorR.b, 0.5f);
            }
            catch
            {
            }
        }
    }

    private void DoBlink()
    {
        float time = Math.Abs(Mathf.Sin(BlinkTime * 2f));
        foreach (var child in gameObject.GetComponentsInChildren<Renderer>())
        {
            try
            {
                if (child.CompareTag("Marker"))
                    if (GetComponent<MeshRenderer>() != null)
                    {
                        var enabled = GetComponent<MeshRenderer>().enabled;
                    }
            }
            catch
            {
            }
        }
    }

    internal void Blink(float blinkSec)
    {
    }
}
