/*
 * Sways two spotlights every frame in circles of up to 25 degrees of tilt, driven by real time,
 * with periods of about 31 and 44 seconds.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class HangarManager : MonoBehaviour
{
    public GameObject SpotLight1, SpotLight2;

    private void Awake()
    {
    }
    void Start()
    {
        Init();
    }

    public void Init()
    {

    }

    void Update()
    {
        // The trailing 90-degree X rotation first turns the light to face down, and the cosine and
        // sine terms then lean it around a circle.
        SpotLight1.transform.rotation = Quaternion.Euler(Mathf.Cos(Time.realtimeSinceStartup / 5f) * 25f, 0f, Mathf.Sin(Time.realtimeSinceStartup / 5f) * 25f) * Quaternion.Euler(90, 0, 0);
        SpotLight2.transform.rotation = Quaternion.Euler(Mathf.Cos(Time.realtimeSinceStartup / 7f) * 25f, 0f, Mathf.Sin(Time.realtimeSinceStartup / 7f) * 25f) * Quaternion.Euler(90, 0, 0);
    }
}
