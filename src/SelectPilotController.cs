/*
 * Fills the two pilot portraits according to which player is being configured: index 0 gets the
 * first sprite pair and any other index gets the second.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectPilotController : MonoBehaviour
{
    public Sprite PilotSprite11;
    public Sprite PilotSprite12;
    public Sprite PilotSprite21;
    public Sprite PilotSprite22;

    void Start()
    {
    }

    public void Init()
    {
        if (Globals.ConfigurePlayerIndex == 0)
        {
            // RawImage shows a Texture, so each sprite's whole texture is assigned, not just its
            // rectangle.
            GameManager.Instance.Pilot1Base.GetComponent<RawImage>().texture = PilotSprite11.texture;
            GameManager.Instance.Pilot2Base.GetComponent<RawImage>().texture = PilotSprite12.texture;
        }
        else
        {
            GameManager.Instance.Pilot1Base.GetComponent<RawImage>().texture = PilotSprite21.texture;
            GameManager.Instance.Pilot2Base.GetComponent<RawImage>().texture = PilotSprite22.texture;
        }
    }

    // Update is called once per frame
    void Update()
    {    
    }
}
