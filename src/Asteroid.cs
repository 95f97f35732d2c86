using UnityEngine;

/// <summary>
/// A drifting, spinning piece of a glow field. It moves toward the player along -z and is removed
/// once it has passed the near edge of the play area (ZMax in the top-down view, XMax in the
/// side-scroller view).
/// </summary>
public class Asteroid : MonoBehaviour
{
    public bool IsSideScroller;
    public float Speed = 3f;
    public Vector3 Spin = new Vector3(12f, 24f, 6f);

    void Update()
    {
        if (GameManager.Instance != null && GameManager.Instance._isPaused)
        {
            return;
        }
        transform.Rotate(Spin * Time.deltaTime);
        transform.position += Vector3.back * Speed * Time.deltaTime;
        if (transform.position.z < -(IsSideScroller ? Globals.XMax : Globals.ZMax) - 2f)
        {
            Destroy(gameObject);
        }
    }
}
