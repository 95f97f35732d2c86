/*
 * Runs a showcase scene: it applies the skybox, lifts Target to height 8, spins it every frame and
 * orbits the main camera around the vertical axis at radius 8, three units above the target.
 */
using UnityEngine;

public class PresentationManager : MonoBehaviour
{
    public GameObject Target;
    public Material SkyBox;

    float _timeElapsed;
    void Start()
    {
        RenderSettings.skybox = SkyBox;

        Target.SetActive(true);

        Target.transform.position = Vector3.up * 8;
    }

    void Update()
    {
        _timeElapsed += Time.deltaTime;

        Target.transform.RotateAround(Vector3.up, Time.deltaTime);

        // The orbit angle is elapsed seconds divided by 64, so one full circle takes 64 times 2π,
        // about 402 seconds.
        Camera.main.transform.position = new Vector3(Mathf.Cos(_timeElapsed / 64) * 8, Target.transform.position.y + 3, Mathf.Sin(_timeElapsed / 64) * 8);
        Camera.main.transform.LookAt(Target.transform);

        // The highest quality level is applied again on every frame.
        QualitySettings.SetQualityLevel(QualitySettings.count - 1);
    }

}
