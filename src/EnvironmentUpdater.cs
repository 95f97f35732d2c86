/*
 * Renders the scene's skybox material into a cubemap on the GPU and installs that cubemap as the
 * custom default reflection and as the "_Cube" texture of CubeMapMaterial. OnEnable builds a
 * command buffer once: it draws a sphere through six 90-degree views into a mip-mapped render
 * texture and copies each result into one cubemap face. Update then replays that buffer every
 * frame, also in the editor.
 */
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteAlways]
public class EnvironmentUpdater : MonoBehaviour
{
    public CommandBuffer commandBuffer;
    public Cubemap cubemap;
    public RenderTexture renderTexture;
    public Material CubeMapMaterial;

    private void OnEnable()
    {
        RenderSettings.defaultReflectionMode = DefaultReflectionMode.Custom;
        var resolution = RenderSettings.defaultReflectionResolution;
        renderTexture = new RenderTexture(resolution, resolution, 0, RenderTextureFormat.ARGBHalf)
        {
            autoGenerateMips = false,
            useMipMap = true
        };
        renderTexture.Create();
        var SkyboxMaterial = RenderSettings.skybox;
      
        cubemap = new Cubemap(resolution, TextureFormat.RGBAHalf, true) { filterMode = FilterMode.Trilinear };
        cubemap.Apply(false, true);

        RenderSettings.customReflection = cubemap;
        
        var sphere = Resources.GetBuiltinResource<Mesh>("Sphere.fbx");
        commandBuffer = new CommandBuffer();
        // A 90-degree field of view at aspect 1 covers exactly one cube face, and passing true to
        // GetGPUProjectionMatrix adapts it for rendering into a texture. The builtin sphere's
        // radius of 0.5 lies between the near plane at 0.1 and the far plane at 1, so it is not
        // clipped.
        var proj = GL.GetGPUProjectionMatrix(Matrix4x4.Perspective(90, 1, .1f, 1), true);
        commandBuffer.SetProjectionMatrix(proj);
        // The views follow cubemap face order +X, −X, +Y, −Y, +Z, −Z, because index i is also the
        // destination face given to CopyTexture.
        var views = new[]
        {
            Matrix4x4.TRS(Vector3.zero, Quaternion.LookRotation(Vector3.right, Vector3.down), -Vector3.one).inverse,
            Matrix4x4.TRS(Vector3.zero, Quaternion.LookRotation(Vector3.left, Vector3.down), -Vector3.one).inverse,
            Matrix4x4.TRS(Vector3.zero, Quaternion.LookRotation(Vector3.up, Vector3.forward), -Vector3.one).inverse,
            Matrix4x4.TRS(Vector3.zero, Quaternion.LookRotation(Vector3.down, Vector3.back), -Vector3.one).inverse,
            Matrix4x4.TRS(Vector3.zero, Quaternion.LookRotation(Vector3.forward, Vector3.down), -Vector3.one).inverse,
            Matrix4x4.TRS(Vector3.zero, Quaternion.LookRotation(Vector3.back, Vector3.down), -Vector3.one).inverse,
        };
        for (var i = 0; i < 6; i++)
        {
            commandBuffer.SetViewMatrix(views[i]);
            commandBuffer.SetRenderTarget(renderTexture);
            
            commandBuffer.ClearRenderTarget(true, true, Color.clear);
            commandBuffer.DrawMesh(sphere, Matrix4x4.identity, SkyboxMaterial);
            // Mips are generated before the copy so the cubemap's lower levels come from this
            // face's fresh render.
            commandBuffer.GenerateMips(renderTexture);
        
            commandBuffer.CopyTexture(renderTexture, 0, cubemap, i);
        }

        CubeMapMaterial.SetTexture("_Cube", cubemap);
    }
    
    private void Update()
    {
        Graphics.ExecuteCommandBuffer(commandBuffer);
    }    
}
