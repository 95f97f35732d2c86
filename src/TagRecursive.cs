using UnityEngine;
public class TagRecursive : MonoBehaviour 
{
  public string Tag;

  void Start()
  {
    // Passes this GameObject's own tag property to AddTagRecursively.
    Globals.AddTagRecursively(transform, this.tag);
  }
}
