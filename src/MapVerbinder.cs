using UnityEngine;

/// <summary>
/// Keeps this connector at a fixed world offset from its parent and at its starting rotation,
/// ignoring the parent's rotation.
/// </summary>
public class MapVerbinder : MonoBehaviour 
{
	Quaternion OrgRotation;
	Vector3 OrgPosition;

	// Use this for initialization
	void Awake() 
	{
        OrgRotation = transform.rotation;

		// The stored offset is parent minus self, so LateUpdate subtracts it to rebuild the
		// position. A parent is required.
		OrgPosition = transform.parent.transform.position - transform.position;
    }

	// Update is called once per frame
	void LateUpdate () 
	{
        transform.rotation = OrgRotation;
        transform.position = transform.parent.position - OrgPosition;
	}
}
