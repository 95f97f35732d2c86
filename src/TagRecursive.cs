using UnityEngine;
public class TagRecursive : MonoBehaviour 
{
  public string Tag;

  void Start()
  {
    // Passes the configured Tag (or this GameObject's own tag when none is set) to AddTagRecursively.
    Globals.AddTagRecursively(transform, string.IsNullOrEmpty(Tag) ? this.tag : Tag);
  }
}
