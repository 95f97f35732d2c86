/*
 * Each frame turns the object to share the reference camera's facing, adds the grandparent
 * Navigator's PlusX/PlusY/PlusZ offsets and a 90° X tilt, forces a fixed world scale, and places
 * it 1.6 units from its parent toward the camera.
 */
using UnityEngine;

public class CameraFacing : MonoBehaviour
{

    internal Vector3 VectorSize = new Vector3(5, 5, 5);

    /// <summary>
    /// Maps the Axis value to Unity's matching unit vector; Axis.up reaches the final return.
    /// </summary>
    public Vector3 GetAxis(Axis refAxis)
    {
        switch (refAxis)
        {
            case Axis.down:
                return Vector3.down;
            case Axis.forward:
                return Vector3.forward;
            case Axis.back:
                return Vector3.back;
            case Axis.left:
                return Vector3.left;
            case Axis.right:
                return Vector3.right;
        }
        return Vector3.up;
    }

    private Camera referenceCamera;
    public bool reverseFace = false;

    public enum Axis { up, down, left, right, forward, back }
    public Axis axis = Axis.up;

    void Awake()
    {
        // Uses Camera.main when no camera has been assigned.
        if (!referenceCamera)
        {
            referenceCamera = Camera.main;
        }
    }

    void Update()
    {
        transform.LookAt(transform.position + referenceCamera.transform.rotation * Vector3.forward,
            referenceCamera.transform.rotation * Vector3.up);

        Vector3 rot = transform.eulerAngles;
        // Requires a grandparent with a Navigator; without one these lines throw.
        rot.x += transform.parent.parent.GetComponent<Navigator>().PlusX;
        rot.y += transform.parent.parent.GetComponent<Navigator>().PlusY;
        rot.z += transform.parent.parent.GetComponent<Navigator>().PlusZ;

        transform.eulerAngles = rot + new Vector3(90, 0, 0);

        // With no parent, localScale is the world scale, so the object gets VectorSize in world
        // units, and re-parenting keeps that world scale.
        Transform savParent = transform.parent;
        transform.parent = null;
        transform.localScale = VectorSize;
        transform.parent = savParent;
        // Set in world space from the parent's position: always 1.6 units from the parent
        // toward the camera.
        transform.position = savParent.position +
            (referenceCamera.transform.position - savParent.position).normalized * 1.6f;
        
    }
}
