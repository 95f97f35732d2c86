// Stand-in for the Unity engine's rendering types (renderers, meshes, materials, shaders, textures,
// sprites, lights, cameras, reflection probes, render settings, terrain, Graphics, GL,
// UnityEngine.Rendering). They hold the values set on them; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// The owner field on Material and Mesh marks the copies that Renderer.material and
    /// MeshFilter.mesh make, and Renderer.bounds places the mesh's bounds with
    /// Collider.WorldBounds.
    /// </summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get; set; } = new Material[0];
        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set { if (sharedMaterials.Length > 0) sharedMaterials[0] = value; else sharedMaterials = new[] { value }; }
        }
        // The first use makes a copy of the shared material that belongs to this renderer alone.
        public Material material
        {
            get
            {
                var m = sharedMaterial;
                if (m != null && m.owner != this) sharedMaterial = m = new Material(m) { owner = this };
                return m;
            }
            set => sharedMaterial = value;
        }
        /// <summary>
        /// Always false here, while Unity reports true while any camera sees the renderer.
        /// </summary>
        public bool isVisible => false;
        public Bounds bounds
        {
            get
            {
                var mesh = this is SkinnedMeshRenderer s ? s.sharedMesh : GetComponent<MeshFilter>()?.sharedMesh;
                // Rotation is ignored, so a turned mesh keeps its unrotated box, whereas Unity's
                // world bounds enclose the rotated mesh.
                return mesh == null ? new Bounds(transform.position, Vector3.zero) : Collider.WorldBounds(transform, mesh.bounds.center, mesh.bounds.size);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        float[] weights = new float[0];
        public Mesh sharedMesh { get; set; }
        public void SetBlendShapeWeight(int index, float value)
        {
            if (index >= weights.Length) Array.Resize(ref weights, index + 1);
            weights[index] = value;
        }
        public float GetBlendShapeWeight(int index) => index < weights.Length ? weights[index] : 0;
        /// <summary>
        /// Copies the shared mesh as it is, without the blend shape weights or bone poses that
        /// Unity bakes in.
        /// </summary>
        public void BakeMesh(Mesh mesh) { if (sharedMesh != null) mesh.CopyFrom(sharedMesh); }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        // Like Renderer.material: the first use copies the shared mesh for this filter.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh != null && sharedMesh.owner != this) { var m = new Mesh { name = sharedMesh.name, owner = this }; m.CopyFrom(sharedMesh); sharedMesh = m; }
                return sharedMesh;
            }
            set => sharedMesh = value;
        }
    }

    public sealed class Mesh : Object
    {
        internal Object owner;
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
        internal string[] blendShapeNames = new string[0];
        public int blendShapeCount => blendShapeNames.Length;
        public string GetBlendShapeName(int shapeIndex) => blendShapeNames[shapeIndex];
        internal void CopyFrom(Mesh m) { blendShapeNames = m.blendShapeNames; vertices = (Vector3[])m.vertices.Clone(); normals = (Vector3[])m.normals.Clone(); uv = (Vector2[])m.uv.Clone(); triangles = (int[])m.triangles.Clone(); bounds = m.bounds; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
                var f = Vector3.Cross(b - a, c - a);
                n[triangles[i]] += f; n[triangles[i + 1]] += f; n[triangles[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
        /// <summary>
        /// Does nothing, whereas Unity reorders the mesh data for rendering.
        /// </summary>
        public void Optimize() { }
    }

    public class Material : Object
    {
        internal Object owner;
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Material(Material source)
        {
            name = source.name; shader = source.shader;
            props = new Dictionary<string, object>(source.props);
        }
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out var v) && v is Color c ? c : Color.white;
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0;
        public void SetTexture(string name, Texture value) => props[name] = value;
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Gives a new shader for any name, where Unity returns null for a name it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        /// <summary>
        /// The format and mipChain arguments are ignored.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; pixels = new Color[width * height];
        }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width; this.height = height;
        }
        public TextureDimension dimension { get; set; } = TextureDimension.Tex2D;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        /// <summary>
        /// Reports success without allocating anything, unlike Unity, which creates the texture on
        /// the GPU.
        /// </summary>
        public bool Create() => true;
    }

    public sealed class Cubemap : Texture
    {
        public Cubemap(int width, TextureFormat format, bool mipChain) { this.width = height = width; }
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot is dropped, while Unity stores it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Default = 7, DefaultHDR = 9 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGBAHalf = 17, RGBAFloat = 20 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1;
        public float range { get; set; } = 10;
        public float spotAngle { get; set; } = 30;
    }

    public enum LightType { Spot, Directional, Point, Area }

    public sealed class Camera : Behaviour
    {
        // The first enabled camera in the loaded scenes whose GameObject is tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;
        public bool allowHDR { get; set; } = true;
        public bool allowDynamicResolution { get; set; }
        // Screen x and y in pixels from the lower left corner, z the distance along the view axis.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = 2 * p.z * MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            var local = new Vector3((p.x / pixelWidth - 0.5f) * h * aspect, (p.y / pixelHeight - 0.5f) * h, p.z);
            return transform.position + transform.rotation * local;
        }
        public bool RenderToCubemap(RenderTexture cubemap, int faceMask = 63) => true;
    }

    public sealed class ReflectionProbe : Behaviour
    {
        public ReflectionProbeMode mode { get; set; } = ReflectionProbeMode.Baked;
        public ReflectionProbeRefreshMode refreshMode { get; set; }
        public ReflectionProbeTimeSlicingMode timeSlicingMode { get; set; }
        public int importance { get; set; } = 1;
        public int cullingMask { get; set; } = -1;
        public bool boxProjection { get; set; }
        public float blendDistance { get; set; } = 1;
        public Vector3 size { get; set; } = new Vector3(10, 10, 10);
        public float intensity { get; set; } = 1;
        public bool hdr { get; set; } = true;
        public int resolution { get; set; } = 128;
        public bool renderDynamicObjects { get; set; }
        public float shadowDistance { get; set; } = 100;
    }

    public sealed class RenderSettings : Object
    {
        public static Material skybox { get; set; }
        public static DefaultReflectionMode defaultReflectionMode { get; set; }
        public static int defaultReflectionResolution { get; set; } = 128;
        public static Texture customReflection { get; set; }
    }

    public sealed class Terrain : Behaviour
    {
        public float detailObjectDistance { get; set; } = 80;
        public float detailObjectDensity { get; set; } = 1;
        public float treeDistance { get; set; } = 5000;
        public float treeBillboardDistance { get; set; } = 50;
    }

    public static class Graphics
    {
        public static void ExecuteCommandBuffer(CommandBuffer buffer) { }
    }

    public static class GL
    {
        /// <summary>
        /// Returns the matrix unchanged, whereas Unity adapts it to the graphics API's depth and
        /// flip conventions.
        /// </summary>
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) => proj;
    }
}

namespace UnityEngine.Rendering
{
    // Records nothing: the stand-in draws nothing.
    public class CommandBuffer : IDisposable
    {
        public void SetProjectionMatrix(Matrix4x4 proj) { }
        public void SetViewMatrix(Matrix4x4 view) { }
        public void SetRenderTarget(RenderTexture rt) { }
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material) { }
        public void GenerateMips(RenderTexture rt) { }
        public void CopyTexture(Texture src, int srcElement, Texture dst, int dstElement) { }
        public void Dispose() { }
    }

    public enum ReflectionProbeMode { Baked, Realtime, Custom }
    public enum ReflectionProbeRefreshMode { OnAwake, EveryFrame, ViaScripting }
    public enum ReflectionProbeTimeSlicingMode { AllFacesAtOnce, IndividualFaces, NoTimeSlicing }
    public enum DefaultReflectionMode { Skybox, Custom }
    public enum TextureDimension { Unknown = -1, None, Any, Tex2D, Tex3D, Cube, Tex2DArray, CubeArray }
}
