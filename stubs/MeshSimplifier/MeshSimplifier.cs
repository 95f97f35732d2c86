// Stand-in for the UnityMeshSimplifier package: keeps the mesh it is given (no simplification).
using UnityEngine;

namespace UnityMeshSimplifier
{
    public class MeshSimplifier
    {
        Mesh mesh;
        public float quality = 1;
        public void Initialize(Mesh mesh) => this.mesh = mesh;
        public void SimplifyMesh(float quality) => this.quality = quality;
        public Mesh ToMesh() => mesh;
    }
}
