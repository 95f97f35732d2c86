/*
 * Makes a UI Image blink for a set number of seconds and then returns it to the colour it had at
 * Start. Without a colour it pulses alpha; with one it pulses between grey and that colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlinkUI : MonoBehaviour
{

  private Image image;
  Color blinkColor = Color.black;
  float seconds = 0f;
  public Color originalColor;

  // Start is called before the first frame update
  void Start()
  {
    image = GetComponent<Image>();
    if (image == null)
    {
      image = GetComponentInChildren<Image>();
    }
    originalColor = image.color;
  }

  // Update is called once per frame
  void Update()
  {
    // Sin(seconds * 10) repeats about every 0.63 s. Color.Lerp clamps negative values to 0, so
    // grey shows for half of each cycle.
    if (seconds > 0)
    {
      // Color.black means no colour was given. A colour set by a previous call stays, so a later
      // one-argument call reuses it.
      if (blinkColor!=Color.black)
      {
        image.color = Color.Lerp(Color.grey, blinkColor, Mathf.Sin(seconds * 10));
      }
      else
      {
        image.color = new Color(image.color.r, image.color.g, image.color.b, Mathf.Sin(seconds * 10));
      }
      
      seconds -= Time.deltaTime;
    }
    else
    {
      image.color = originalColor;
    }
  }

  internal void StartBlinking(int secondsToBlink)
  {
    seconds = secondsToBlink;
  }

  internal void StartBlinking(int secondsToBlink, Color color)
  {
    blinkColor=color;
    seconds = secondsToBlink;
  }

  internal void StopBlinking()
  {
    // Image may still be null if Start has not run yet.
    if (image!=null)
    {
      Color color = originalColor;
      image.color = color;
    }

    seconds = 0;
  }
}
