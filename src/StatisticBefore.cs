/*
 * Counterpart panel for the "now" meshes, held on one scene-wide instance. InitNow places the
 * front and back objects at fixed local transforms and passes each one, with its source, to
 * GameManager.AddChilds. Unlike the after panel, it assigns no meshes itself.
 */
using UnityEngine;
public class StatisticBefore : MonoBehaviour 
{
  public static StatisticBefore instance;
  public GameObject BuyNow;
  public GameObject BuyNowBack;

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
 

  public void InitNow(GameObject meshNowBack, GameObject meshNow)
  {
    BuyNow.transform.localPosition = new Vector3(0f, 0f, 20f);
    BuyNow.transform.localScale = new Vector3(7f, 7f, 7f);
    BuyNow.transform.localRotation = Quaternion.Euler(-180, 0, 180);

    // The back copy sits 0.1 units further along local Z than the front.
    BuyNowBack.transform.localPosition = new Vector3(0f, 0f, 20.1f);
    BuyNowBack.transform.localScale = new Vector3(7f, 7f, 7f);
    BuyNowBack.transform.localRotation = Quaternion.Euler(-180, 0, 180);
 
    GameManager.Instance.AddChilds(BuyNow, meshNow);
    GameManager.Instance.AddChilds(BuyNowBack, meshNowBack);
  }

  internal void SetActive(bool enable)
  {
    gameObject.SetActive(enable);
  }
}
