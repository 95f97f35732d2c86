/*
 * Fades the laser's material in from clear: Start blanks colour and emission, then Update raises
 * both with elapsed time for two seconds.
 */
using UnityEngine;

public class LaserController : MonoBehaviour
{

    float lifeTime;
    public Material Material;
    public int PlayerIndex = 0;

    // Use this for initialization
    void Start()
    {

        if (Material == null)
        {
            Material = GetComponentInChildren<Renderer>().material;
        }
        Material.color = Color.clear;
        Material.SetColor("_EmissionColor", Color.clear);
    }

    // Update is called once per frame
    void Update()
    {
        lifeTime += Time.deltaTime;
        if (lifeTime < 2)
        {
            // At 1 s both are (0.0625, 0.0625, 0.5, 0.5); updates stop past 2 s, near (0.125,
            // 0.125, 1).
            Material.color = new Color(lifeTime / 16, lifeTime / 16, lifeTime / 2, 0.5f);
            Material.SetColor("_EmissionColor", new Color(lifeTime / 16, lifeTime / 16, lifeTime / 2, 0.5f));
        }
    }

    void OnCollisionEnter(Collision collision)
    {         

    }
}
