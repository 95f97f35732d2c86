using UnityEngine;

/// <summary>
/// This script automatically changes the material of objects that are in the way of the camera to transparent.
/// </summary>
public class ClearSight : MonoBehaviour
{
    public Material TransparentMaterial;
    public float FadeInTimeout = .6f;
    public float FadeOutTimeout = 0.2f;
    public float TargetTransparency = 0.3f;


    // Update is called once per frame
    void Update()
    {
        // Collect all objects in the way using Raycast.
        foreach (RaycastHit hitInfo in Physics.RaycastAll(transform.position, transform.forward, transform.position.y))
        {
            Renderer objectRenderer = hitInfo.collider.GetComponent<Renderer>();
            if (objectRenderer == null) continue;

            AutoTransparent at = objectRenderer.GetComponent<AutoTransparent>();
            // The settings are copied only when the component is first added, so later inspector
            // changes do not reach objects already faded.
            if (at == null)
            {
                // If it doesn't have AutoTransparent, add it!
                at = objectRenderer.gameObject.AddComponent<AutoTransparent>();
                at.TransparentMaterial = TransparentMaterial;
                at.FadeInTimeout = FadeInTimeout;
                at.FadeOutTimeout = FadeOutTimeout;
                at.TargetTransparency = TargetTransparency;
            }

            // Called every frame for every object still in the way.
            at.BeTransparent();
        }


    }
}
