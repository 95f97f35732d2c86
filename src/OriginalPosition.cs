using UnityEngine;

/// <summary>
/// Keeps a base tile (turret, cannon, chimney, mech) at the height it was placed at, raised by an
/// offset, while the landscape under it is moved and flattened.
/// </summary>
public class OriginalPosition : MonoBehaviour
{
    public Vector3 Position;
    public float Offset;

    public void Init(Vector3 position)
    {
        Position = position;
    }

    public void SetPos(float offset)
    {
        Offset = offset;
        LateUpdate();
    }

    void LateUpdate()
    {
        Vector3 position = transform.position;
        position.y = Position.y + Offset;
        transform.position = position;
    }
}
