/*
 * At quality levels below 2, replaces the mesh collider with a mesh simplified to 60% quality. It
 * records its starting pose so Init can restore it, and while DoMove is set it drifts along -Z at
 * one unit per second.
 */
using UnityEngine;
using UnityMeshSimplifier;
public class TransporterController : MonoBehaviour
{
    public Vector3 OriginalPosition;
    public Quaternion OriginalRotation;
    public bool DoMove;

  void Start()
  {
      float quality = 0.6f;
      if (Globals.QualityLevel < 2)
      {        
          MeshSimplifier sim = new MeshSimplifier();
          // Reading mesh rather than sharedMesh gives this object its own mesh instance as the
          // source.
          sim.Initialize(GetComponent<MeshFilter>().mesh);
          sim.SimplifyMesh(quality);
          Mesh newMesh = sim.ToMesh();
          GetComponent<MeshCollider>().sharedMesh = newMesh;
      }     

      Globals.SetReflections(this.gameObject, 1.5f);
      OriginalPosition = transform.position;
      OriginalRotation = transform.rotation;
  }

  internal void Init()
  {
    transform.position = OriginalPosition;
    transform.rotation = OriginalRotation;
  }

  void Update()
  {
    if (DoMove)
    {
      transform.position += Vector3.back * Time.deltaTime;
    }
  }
}
