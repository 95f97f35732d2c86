/*
 * Replaces this object with an instance of the fractured prefab at the same pose and given scale,
 * pushes each piece outward, optionally re-skins it, then destroys the original.
 */
using UnityEngine;

public class Fracture : MonoBehaviour
{
    [Tooltip("\"Fractured\" is the object that this will break into")]
    public GameObject fractured;

    public void FractureObject(Vector3 colliderPos, Vector3 localscale, Material material = null)
    {
        GameObject fracturedInstance = Instantiate(fractured, transform.position, transform.rotation);
        fracturedInstance.transform.localScale = localscale;
        foreach (Transform child in fracturedInstance.transform)
        {

            // Each direct child needs a Rigidbody, and a Renderer when a material is given; the
            // explosion radius is re-rolled per piece.
            child.GetComponent<Rigidbody>().AddExplosionForce(160f, transform.position, Random.Range(2f, 3.8f));

            // Outside side-scroller mode, the downward impulse lands at the collider point, so
            // pieces also spin; otherwise they are pushed along negative x.
            if (!Globals.IsSideScroller)
            {
                child.GetComponent<Rigidbody>().AddForceAtPosition(Vector3.down * 32f, colliderPos, ForceMode.Impulse);
            }
            else
            {
                child.GetComponent<Rigidbody>().AddForce(-Vector3.right * 10f, ForceMode.Impulse);
            }

            if (material != null)
            {
                child.GetComponent<Renderer>().material = material;
            }
        }

        Destroy(gameObject);
    }
}
