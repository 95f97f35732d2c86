/*
 * Static helpers for joining parts through "snap" child objects: snap names carry rotation tags
 * such as "(RX90)", and the Snap-At methods find matching snaps under two transforms to get a
 * rotation or the local offset between them. Two more helpers find a particle-system child by name
 * and add a box or convex mesh collider. Errors are logged and give identity or zero results.
 */
using UnityEngine;

public class Creatorhelper {
    /// <summary>
    /// Reads integer angles from "(RX…)", "(RY…)" and "(RZ…)" tags; each number runs from the tag
    /// to the next ")".
    /// </summary>
    public static Quaternion GetRotationFromSnapName(string snapName){
		int x=0,y=0,z=0;
		try{
			// Turns a combined tag such as "(RX90,RY45)" into "(RX90)(RY45)" so each axis ends at
			// its own parenthesis.
			if (snapName.ToUpper().Contains ("(R")) {
				snapName = snapName.Replace (",", ")(");
			}
			if (snapName.ToUpper().Contains ("(RX")) {
				string s = snapName.Substring (snapName.IndexOf ("(RX"));
				if (s.Length > 4) {
					// For "(RX90)", ")" is at index 5, so Substring(3, 2) yields "90".
					x = System.Convert.ToInt32 (s.Substring (3, s.IndexOf (")") - 3));
				}
			}
			if (snapName.ToUpper().Contains ("(RY")) {
				string s = snapName.Substring (snapName.IndexOf ("(RY"));
				y = -System.Convert.ToInt32 (s.Substring (3, s.IndexOf (")") - 3));
			}
			if (snapName.ToUpper().Contains ("(RZ")) {
				string s = snapName.Substring (snapName.IndexOf ("(RZ"));
				z = -System.Convert.ToInt32 (s.Substring (3, s.IndexOf (")") - 3));
			}
			// Y and Z are negated and swapped: "(RX90)(RY45)" gives Euler(90, 0, -45).
			return Quaternion.Euler (x, z, y);
		} catch(System.Exception e){
			Debug.LogError (string.Format("Error in GetRotationFromSnapName: Name {0} {1}",snapName,e));
			return Quaternion.identity;
		}
	}
	
	/// <summary>
	/// Takes the first child or grandchild of transform1 whose name contains snapName2 or snapName,
	/// checking snapName2 first on each object; only if none matches does the first direct child of
	/// transform2 containing snapName or snapNameOpposite supply the rotation. Matching ignores
	/// case.
	/// </summary>
	public static Quaternion GetRotationSnapAt(Transform transform1,Transform transform2,string snapName,string snapName2,string snapNameOpposite,bool prefer2=false){
		try{
			bool gotSnap = false;
			Quaternion rotateSnap = Quaternion.identity;
			foreach(Transform child in transform1){
				if (child.name.ToLower().Contains (snapName2.ToLower ())) {
					rotateSnap = GetRotationFromSnapName (child.name) * rotateSnap;
					gotSnap = true;
					break;
				} else if (child.name.ToLower().Contains (snapName.ToLower ())) {
					rotateSnap = GetRotationFromSnapName (child.name) * rotateSnap;
					gotSnap = true;
					break;
				} else {//child
					foreach (Transform child2 in child) {
						if (child2.name.ToLower().Contains (snapName2.ToLower ())) {
							rotateSnap = GetRotationFromSnapName (child2.name) * rotateSnap;
							gotSnap = true;
							break;
						} else if (child2.name.ToLower().Contains (snapName.ToLower ())) {
							rotateSnap = GetRotationFromSnapName (child2.name) * rotateSnap;
							gotSnap = true;
							break;
						}
					}
					if (gotSnap) break;
				}
			}
			if (!gotSnap) {
				foreach (Transform child in transform2) {
					if (child.name.ToLower().Contains (snapName.ToLower ())||child.name.ToLower().Contains (snapNameOpposite.ToLower ())) {
						rotateSnap = GetRotationFromSnapName (child.name) * rotateSnap;
						break;
					}
				}
			}
			return rotateSnap;
		} catch(System.Exception e){
			Debug.LogError ("Error in GetRotationSnapAt: Name "+snapName+"  "+transform1.name+" "+transform2.name +"\n"+e);
			return Quaternion.identity;
		}
	}
	
	/// <summary>
	/// Finds the transform1 snap the same way as GetRotationSnapAt and subtracts the local position
	/// of the matching snap under transform2, so (0,1,0) minus (0,-0.5,0) gives (0,1.5,0).
	/// </summary>
	public static Vector3 GetPositionSnapAt(Transform transform1,Transform transform2,string snapName,string snapName2,string snapNameOpposite,bool prefer2=false){
		try{
			Vector3 localPosition=Vector3.zero;
			bool gotSnap = false;
			bool gotOpposite = false;
			foreach(Transform child in transform1){
				if (child.name.ToLower().Contains (snapName2.ToLower ())) {
					localPosition = child.localPosition;
					gotSnap = true;
					break;
				} else if (child.name.ToLower().Contains (snapName.ToLower ())) {
					localPosition = child.localPosition;
					gotSnap = true;
					break;
				} else {//child
					foreach (Transform child2 in child) {
						if (child2.name.ToLower().Contains (snapName2.ToLower ())) {
							localPosition = child2.localPosition;
							gotSnap = true;
							break;
						} else if (child2.name.ToLower().Contains (snapName.ToLower ())) {
							localPosition = child2.localPosition;
							gotSnap = true;
							break;
						}
					}
					if (gotSnap) break;
				}
			}
			foreach (Transform child in transform2) {
				// && binds tighter than ||, so the "bullet" exclusion applies only to snapName,
				// not to snapNameOpposite.
				if ((!child.name.ToLower().Contains ("bullet"))&&child.name.ToLower().Contains (snapName.ToLower ())||child.name.ToLower().Contains (snapNameOpposite.ToLower ())) {
					localPosition -= child.localPosition;
					gotOpposite = true;
					break;
				} else {//child
					foreach (Transform child2 in child) {
						if ((!child2.name.ToLower().Contains ("bullet"))&&child2.name.ToLower().Contains (snapName.ToLower ())||child2.name.ToLower().Contains (snapNameOpposite.ToLower ())) {
							localPosition -= child2.localPosition;
							gotOpposite = true;
							break;
						}
					}
					if (gotOpposite) break;
				}
			}
			// A missing snap is only logged, and the partial offset is still returned; only direct
			// children are listed as alternatives.
			if (!gotSnap || !gotOpposite) {
				Debug.LogWarning (string.Format ("Snaps not found: Name {0}  {1}:{2} {3}:{4}", snapName, gotSnap, transform1.name, gotOpposite, transform2.name));
				if (!gotSnap) {
					string go = "";
					foreach (Transform child in transform1) {
						go += child.name + "  ";
					}
					Debug.LogWarning ("Alternatives " + go);
				} else {
					string go = "";
					foreach (Transform child in transform2) {
						go += child.name + "  ";
					}
					Debug.LogWarning ("Alternatives " + go);
				}
			}
			return localPosition;
		} catch(System.Exception e){
			Debug.LogError ("Error in GetPositionSnapAt: Name "+snapName+"  "+transform1.name+" "+transform2.name+"\n"+e);
			return Vector3.zero;
		}
	}
	
	/// <summary>
	/// Compares against the lowercased child name, so a namePart with capital letters never
	/// matches.
	/// </summary>
	public static GameObject GetEngineFromGO (GameObject goFather, string namePart)
	{
		if (goFather != null) {
			foreach (Transform t in goFather.transform) {
				if (t.GetComponent<ParticleSystem> () != null && t.name.ToLower().Contains (namePart)) {
					return t.gameObject;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Adds the collider to go itself when it has a Renderer; otherwise it goes to the first direct
	/// child with a MeshRenderer whose name lacks "SNAP", and only that child gets setTag. Returns
	/// null when go is null or no child qualifies.
	/// </summary>
	public static Collider AddCollider (GameObject go, string setTag, bool useCube = false, bool upscaleY = false)
	{
		if (go == null) {
			Debug.LogError ("Null in AddCollider!");
		} else {
			if (go.GetComponent<Renderer> () != null) {
				if (useCube) {
					BoxCollider collider = go.AddComponent<BoxCollider> ();
					if (upscaleY) {
						// Stretches the fitted box along local Z by 4.5 with upscaleY and by 3
						// otherwise; the child branch always uses 3.
						collider.size = new Vector3 (collider.size.x, collider.size.y, collider.size.z * 4.5f);
					} else {
						collider.size = new Vector3 (collider.size.x, collider.size.y, collider.size.z * 3);
					}
					return collider;
				} else {
					MeshCollider collider = go.AddComponent<MeshCollider> ();
					collider.convex = true;
					return collider;
				}
			} else {
				foreach (Transform t in go.transform) {
					if (t.GetComponent<MeshRenderer> () != null && !t.name.ToUpper().Contains ("SNAP")) {
						t.tag = setTag;
						if (useCube) {
							BoxCollider collider = t.gameObject.AddComponent<BoxCollider> ();
							collider.size = new Vector3 (collider.size.x, collider.size.y, collider.size.z * 3);
							return collider;
						} else {
							MeshCollider collider = t.gameObject.AddComponent<MeshCollider> ();
							collider.convex = true;
							return collider;
						}
					}
				}
			}
		}
		return null;
	}
}
