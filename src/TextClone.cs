/*
 * Adds two clones of a UI Text as its children and copies the text into them every frame. They
 * circle in opposite directions around offsets (-1,-1) and (1,1) with radius wobbel. They are
 * driven by realtimeSinceStartup, so time scale does not affect them.
 */
using UnityEngine;
using UnityEngine.UI;
public class TextClone : MonoBehaviour 
{
  private float wobbel = 1.6f;
  public GameObject TextClonePrefab;

  private GameObject _textClone;
  private GameObject _textClone2;
  private RectTransform _rect;
  void Start()
  {     
    GetComponent<Text>().color = new Color(.1f, .05f, 0f);
    _textClone = Instantiate(TextClonePrefab, transform);
    // Only the first clone is tinted, and the second keeps its prefab's colour.
    _textClone.GetComponent<Text>().color = new Color(.2f, .1f, 0f);
    _textClone.GetComponent<Text>().fontSize = GetComponent<Text>().fontSize;
    _textClone2 = Instantiate(TextClonePrefab, transform);
    _textClone2.GetComponent<Text>().fontSize =
       GetComponent<Text>().fontSize;

    _rect = GetComponent<RectTransform>();
  }
 
  void Update()
  {
    _textClone.GetComponent<Text>().text = GetComponent<Text>().text;
    // At t=0, sin is 0 and cos is 1, so this clone sits at (-1, -2.6) and the other at (1, 2.6).
    _textClone.GetComponent<RectTransform>().anchoredPosition = 
        new Vector2(-1f 
        - (Mathf.Sin(Time.realtimeSinceStartup) * wobbel)
        , -1f
        - (Mathf.Cos(Time.realtimeSinceStartup) * wobbel));

    _textClone2.GetComponent<Text>().text = GetComponent<Text>().text;
    _textClone2.GetComponent<RectTransform>().anchoredPosition = 
        new Vector2(1f 
        + (Mathf.Sin(Time.realtimeSinceStartup) * wobbel)
        , 1f
        + (Mathf.Cos(Time.realtimeSinceStartup) * wobbel));
  }
}
