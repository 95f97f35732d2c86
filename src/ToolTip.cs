/*
 * Shows a shared tooltip panel while the pointer is over this UI element. Pointer enter finds the
 * panel's Text once, fills it with the localised text for TextTranslatableKey and shows the panel.
 * Pointer exit, disable and destroy all hide it. Update moves the panel 120 pixels above the
 * pointer in the lower half of the screen and 120 below it in the upper half, so the Offset
 * placement from enter lasts only until the next frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class ToolTip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject ToolTipPanel;
    public Vector3 Offset;    
    public string TextTranslatableKey;

    private Text _toolTipText;
    private Vector3 min, max;    
    private float offset = 10f;

    private RectTransform rect;

    // Start is called before the first frame update
    void Start()
    {
      if (ToolTipPanel != null)
      {
        // Hidden at start, so the panel appears only on hover.
        ToolTipPanel.SetActive(false);
      }
      rect = GetComponent<RectTransform>();

      min = new Vector3(0, 0, 0);
      max = new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight, 0);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (ToolTipPanel != null)
        {
          // The first Text under the panel is looked up once and cached.
          if (_toolTipText == null)
          {
            _toolTipText = ToolTipPanel.GetComponentInChildren<Text>();
          }

          ToolTipPanel.transform.position = Input.mousePosition + Offset;         
          _toolTipText.text = GUITranslator.Instance.GetLocalisedText(TextTranslatableKey); 
          ToolTipPanel.SetActive(true);          
        }
    }

    public void OnDisable()
    {
      if (ToolTipPanel != null)
      {
        ToolTipPanel.SetActive(false);
      }
    }

    public void OnDestroy()
    {
      if (ToolTipPanel != null)
      {
        ToolTipPanel.SetActive(false);
      }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
      if (ToolTipPanel != null)
      {
        ToolTipPanel.SetActive(false);
      }
    }

    private void Update()
    {
      if (ToolTipPanel != null)
      {
        // Runs even while the panel is hidden, so it is already in place when shown.
        if (Input.mousePosition.y < Screen.height / 2)
        {
          ToolTipPanel.transform.position = new Vector3(Input.mousePosition.x, Input.mousePosition.y + 120, Input.mousePosition.z);          
        }else 
        {
          ToolTipPanel.transform.position = new Vector3(Input.mousePosition.x, Input.mousePosition.y - 120, Input.mousePosition.z);          
        }
      }      
    }
}
