using UnityEngine;

/// <summary>
/// Global handle to the single overview-map cutscene object; the object hides itself on load.
/// </summary>
public class CutsceneOverviewMap : MonoBehaviour
{
    public static CutsceneOverviewMap Instance;

    public GameObject SunLight;

    void Awake()
    {
        // A second instance only logs an error; the first one stays registered.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Debug.LogError("Multiple CutsceneOverviewMap.Instance");
        }

        // Hidden after registering, so Instance is available even though the object is inactive;
        // other code must enable it.
        gameObject.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

}
