using UnityEngine;

/// <summary>
/// Removes an effect once it leaves the screen or passes behind the play area.
/// </summary>
public class DestroySometime : MonoBehaviour
{
    public Rigidbody RigidBody;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Destroy is deferred to the end of the frame, so the checks below may queue it again on
        // the same frame.
        if (!GalaxySpawner.Instance.InScreen(transform.position))
        {
            Destroy(gameObject);
        }

        if (!Globals.IsSideScroller)
        {
            if (transform.position.z < -Globals.ZMax - 1)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            if (transform.position.z < -Globals.XMax - 3)
            {
                Destroy(gameObject);
            }
        }
    }
}
