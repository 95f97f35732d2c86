/*
 * Builds a transporter at start from a cockpit, two to four randomly picked middle parts and an
 * engine, all children of this object and sharing one material. The pieces line up along the local
 * left axis, 5 units apart. Outside cutscenes the whole object then drifts toward negative world Z
 * at a random speed between 0.4 and 0.8 units per second.
 */
using UnityEngine;

public class HumanTransporterController : MonoBehaviour
{
    public GameObject CockpitGO, EngineGO;
    public GameObject[] PartGO;
    public bool KeepDirection;
    public Material Material;
    public bool IsCutScene;

    private int dist = 5;
    private float FlyBackSpeed;
    private Quaternion _originalRotation;

    void Start()
    {
        var go = Instantiate(CockpitGO, Vector3.zero, Quaternion.Euler(-90, -90, 0), transform);
        // Instantiate takes a world position, so resetting localPosition anchors the piece at the
        // parent's origin.
        go.transform.localPosition = Vector3.zero;
        go.GetComponent<Renderer>().material = Material;
        if (IsCutScene)
        {
            go.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }

        // The integer overload of Random.Range excludes its upper bound, giving 2 to 4 parts. With
        // 3 parts they sit at x = 0, -5 and -10, and the engine at -15.
        int partCount = Random.Range(2, 5);

        for (int i = 0; i < partCount; i++)
        {
            Vector3 pos = Vector3.zero + Vector3.left * dist * i;
            var partGo = Instantiate(PartGO[Random.Range(0, PartGO.Length)], pos, Quaternion.Euler(-90, -90, 0), transform);
            partGo.transform.localPosition = pos;
            partGo.GetComponent<Renderer>().material = Material;
            if (IsCutScene)
            {
                // In cutscenes the parts and the engine are flipped 180 degrees about X, while the
                // cockpit only has its rotation cleared.
                partGo.transform.localRotation = Quaternion.Euler(180, 0, 0);
            }

        }

        var engineGO = Instantiate(EngineGO, Vector3.left * dist * partCount, Quaternion.Euler(-90, -90, 0), transform);
        engineGO.transform.localPosition = Vector3.left * dist * partCount;
        if (IsCutScene)
        {
            engineGO.transform.localRotation = Quaternion.Euler(180, 0, 0);
        }

        engineGO.GetComponent<Renderer>().material = Material;

        FlyBackSpeed = Random.Range(0.4f, 0.8f);
        Globals.SetReflections(gameObject, 1.5f, false);
    }

    private void Update()
    {
        if (!IsCutScene)
            transform.position += Vector3.back * Time.deltaTime * FlyBackSpeed;
    }
}
