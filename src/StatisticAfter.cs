/*
 * Shows the "after" purchase meshes through one scene-wide instance. InitAfter places the front
 * and back objects at fixed local transforms, copies the given meshes into them, and hands each
 * one with its source to GameManager.AddChilds. Any later copy destroys itself in Awake.
 */
using UnityEngine;
public class StatisticAfter : MonoBehaviour 
{
  public static StatisticAfter instance;

  public GameObject BuyAfter;
  public GameObject BuyAfterBack;

  private void Awake()
  {   
    if(instance == null)
    {     
      instance = this;     
    }else if(instance != this)
    {
      Destroy(this.gameObject);    
    }
  }
 
  public void InitAfter(GameObject meshAfterBack, GameObject meshAfter)
  {
    BuyAfter.transform.localPosition = new Vector3(0f, 0f, 20f);
    BuyAfter.transform.localScale = new Vector3(7f, 7f, 7f);
    BuyAfter.transform.localRotation = Quaternion.Euler(-180, 0, 180);

    // The back copy sits 0.1 units further along local Z than the front.
    BuyAfterBack.transform.localPosition = new Vector3(0f, 0f, 20.1f);
    BuyAfterBack.transform.localScale = new Vector3(7f, 7f, 7f);
    BuyAfterBack.transform.localRotation = Quaternion.Euler(-180, 0, 180);

    // Only sharedMesh is assigned, so both objects use the source mesh assets rather than copies
    // of them.
    BuyAfter.GetComponent<MeshFilter>().sharedMesh = meshAfter.GetComponent<MeshFilter>().sharedMesh;
    BuyAfterBack.GetComponent<MeshFilter>().sharedMesh = meshAfterBack.GetComponent<MeshFilter>().sharedMesh;

    GameManager.Instance.AddChilds(BuyAfter, meshAfter); 
    GameManager.Instance.AddChilds(BuyAfterBack, meshAfterBack);
  }

  internal void SetActive(bool enable)
  {
    gameObject.SetActive(enable);
  }
}
