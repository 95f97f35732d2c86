using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ResizePanel : MonoBehaviour
{
    // variable for the Text control (the one with extra long text)
    private Text textVal;

    // variable for the RectTransform of the dialog panel (the one that will change size with the setting)
    private RectTransform rectTransform;

    /// <summary>
    /// Runs once on start; call Init again whenever the text changes, or the panel keeps its old
    /// size.
    /// </summary>
    private void Start()
    {
        Init();
    }

    // Called on an event to recalculate the sizes (e.g. after setting the text)
    public void Init()
    {
        // get the RectTransform
        rectTransform = GetComponent<RectTransform>();

        //get the Text
        textVal = GetComponentInChildren<Text>();

        // recalculate the size in the next frame end, to make sure that the text control size has also been recalculated
        StartCoroutine(ModifySize());
    }

    // executes at the end of the frame
    private IEnumerator ModifySize()
    {
        // wait for end of frame
        yield return new WaitForEndOfFrame();

        // The panel height is the text height plus 64, and 64 more is added below, so the panel
        // ends up 128 taller than the text; for a 200-high text the panel becomes 328.
        Vector2 newSize = new Vector2(rectTransform.sizeDelta.x, textVal.rectTransform.sizeDelta.y + 64);
        // Centers the text vertically 10 units below the panel top, assuming a top anchor and a
        // centered pivot on the text.
        textVal.rectTransform.anchoredPosition = new Vector2(textVal.rectTransform.anchoredPosition.x, -textVal.rectTransform.sizeDelta.y / 2 - 10);
        rectTransform.sizeDelta = new Vector2(newSize.x, newSize.y + 64);
    }
}
