/*
 * Swings the local rotation with a step that starts at zero and grows each frame. The direction
 * reverses and the step restarts whenever the checked euler angle passes a limit.
 */
using UnityEngine;

/// <summary>
/// Swings back and forth between MinDegree and MaxDegree. It turns about forward in side-scroller
/// mode, checked on euler z, and about up otherwise, checked on euler y.
/// </summary>
public class RotateFromTo : MonoBehaviour
{
    public float MinDegree;
    public float MaxDegree;
    /// <summary>
    /// Local rotation captured in Start.
    /// </summary>
    internal Quaternion OriginalRotation;
    private bool _rotUp;
    private float _rotateTime;

    private void Start()
    {
        OriginalRotation = transform.localRotation;
    }

    private void Update()
    {
        // The per-frame step in degrees grows by a tenth of elapsed time, so after 1 s of one
        // sweep each frame turns about 0.1°; the swing speeds up until it reverses.
        _rotateTime += Time.deltaTime / 10;
        if (Globals.IsSideScroller)
        {
            if (_rotUp)
            {
                transform.Rotate(Vector3.forward, _rotateTime);
                // Unity reports euler angles in the 0 to 360 range, so the limits are compared in
                // that range; passing one resets the step to zero for a slow start back.
                if (transform.localRotation.eulerAngles.z > MaxDegree)
                {
                    _rotUp = false;
                    _rotateTime = 0;
                }
            }
            else
            {
                transform.Rotate(Vector3.forward, -_rotateTime);
                if (transform.localRotation.eulerAngles.z < MinDegree)
                {
                    _rotUp = true;
                    _rotateTime = 0;
                }
            }
        }
        else if (!Globals.IsSideScroller)
        {
            if (_rotUp)
            {
                transform.Rotate(Vector3.up, _rotateTime);
                if (transform.localRotation.eulerAngles.y > MaxDegree)
                {
                    _rotUp = false;
                    _rotateTime = 0;
                }
            }
            else
            {
                transform.Rotate(Vector3.up, -_rotateTime);
                if (transform.localRotation.eulerAngles.y < MinDegree)
                {
                    _rotUp = true;
                    _rotateTime = 0;
                }
            }
        }
    }
}
