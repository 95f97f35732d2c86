/*
 * Renders the surroundings into a cube RenderTexture from this object's position and sets it as
 * "_Cube" on the shared materials of the child renderers. The hidden, disabled camera and the
 * texture are created lazily by UpdateCubemap and destroyed in OnDisable, so re-enabling the
 * object builds them again. All six faces are redrawn every LateUpdate unless oneFacePerFrame is
 * set.
 */
using UnityEngine;

public class ReflectingCube : MonoBehaviour
{
    private int cubemapSize = 128;
    private bool oneFacePerFrame = false;
    private Camera cam;
    private RenderTexture renderTexture;

    void Start()
    {
        UpdateCubemap(63);
    }

    void OnDisable()
    {
        Destroy(cam);
        Destroy(renderTexture);
    }

    void LateUpdate()
    {
        if (oneFacePerFrame)
        {
            var faceToRender = Time.frameCount % 6;
            // Each bit of the mask is one face. Frame 14 gives face 2 and mask 4, and 63 sets all
            // six bits.
            var faceMask = 1 << faceToRender;
            UpdateCubemap(faceMask);
        }
        else
        {
            UpdateCubemap(63); // all six faces
        }
    }

    void UpdateCubemap(int faceMask)
    {
        if (!cam)
        {
            var go = new GameObject("CubemapCamera", typeof(Camera));
            go.hideFlags = HideFlags.HideAndDontSave;
            go.transform.position = transform.position;
            go.transform.rotation = Quaternion.identity;
            cam = go.GetComponent<Camera>();
            cam.farClipPlane = 100; // don't render very distant objects
            // The camera stays disabled so it renders only through the explicit RenderToCubemap
            // call.
            cam.enabled = false;
        }

        if (!renderTexture)
        {
            renderTexture = new RenderTexture(cubemapSize, cubemapSize, 16);
            renderTexture.dimension = UnityEngine.Rendering.TextureDimension.Cube;
            renderTexture.hideFlags = HideFlags.HideAndDontSave;

            foreach (var r in GetComponentsInChildren<Renderer>())
            {
                // The texture is set on sharedMaterial, so every object that uses those materials
                // shows the same reflection.
                r.sharedMaterial.SetTexture("_Cube", renderTexture);
            }
        }

        cam.transform.position = transform.position;
        cam.RenderToCubemap(renderTexture, faceMask);
    }
}
