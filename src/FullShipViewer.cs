/*
 * Keeps a single ship preview that swaps in part meshes and materials and spins the cockpit. The
 * cockpit shows only while a ship configuration panel is open or FullShip is set. Awake keeps the
 * first instance in the static field and destroys the GameObject of any later duplicate.
 */
using UnityEngine;

public class FullShipViewer : MonoBehaviour
{
    public static FullShipViewer instance;

    public bool FullShip;

    public GameObject Cockpit, Body, Wings, Paint;

    private void Awake()
    {
        if (instance == null) { instance = this; }
        else if (instance != this) {
            Destroy(gameObject);
        }
    }
    void Update()
    {
        Cockpit?.SetActive(Globals.ConfigureShipPanel.activeInHierarchy || Globals.ConfigureShipPartsPanel.activeInHierarchy || FullShip);
        // Turns 16 degrees per second about the local up axis, and the turn still builds up while
        // the cockpit is hidden.
        Cockpit?.transform.Rotate(Vector3.up, Time.deltaTime * 16);
    }
    public void InitBody(Mesh mesh, Material material)
    {
        if (mesh != null)
        {
            Body.GetComponent<MeshFilter>().sharedMesh = mesh;
            Body.GetComponent<Renderer>().material = material;
        }
    }
    public void InitCockpit(Mesh mesh, Material material, Mesh paintMesh, Color color)
    {
        // A null mesh skips the whole method, leaving the previous cockpit and paint in place.
        if (mesh != null)
        {
            Cockpit.GetComponent<MeshFilter>().sharedMesh = mesh;
            Cockpit.GetComponent<Renderer>().material = material;

            Paint.transform.localScale = Cockpit.transform.localScale;
            Paint.transform.position = Cockpit.transform.position + Vector3.up * .01f; // Este para que no parpadeen juntos
            Paint.transform.rotation = Cockpit.transform.rotation;
            Paint.GetComponent<MeshFilter>().sharedMesh = paintMesh;
            Paint.GetComponent<Renderer>().material.color = color;
        }
    }

    internal void SetActive(bool enable)
    {
        gameObject.SetActive(enable);
    }
}
