/*
 * Slides a UI panel down into view when enabled, moving 500 units per second until its anchored y
 * reaches minus half its height. Disable reverses this: the panel moves up in local space to the
 * position recorded in Start, snaps there and deactivates the object.
 */
using UnityEngine;

public class FlyInFromAbove : MonoBehaviour
{
    private Vector3 _localStartOriginal;
    private bool _isDone;
    private bool _getVisible;
    public RectTransform Rectangle;
    
    void Start()
    {
        _localStartOriginal = transform.localPosition;
        
        Rectangle = GetComponent<RectTransform>();
    }

    void Update()
    {
        if (!_isDone)
        {
            if (_getVisible)
            {
                Rectangle.position -= Vector3.up * Time.deltaTime*500;
                if (Rectangle.anchoredPosition.y <= -Rectangle.sizeDelta.y/2)
                {
                    _isDone = true;
                }
            }
            else
            {
                transform.localPosition += Vector3.up * Time.deltaTime*500;
                if (transform.localPosition.y >= _localStartOriginal.y)
                {
                    _isDone = true;
                    transform.localPosition = _localStartOriginal;
                    gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Clearing _isDone restarts the motion in Update, now in the upward direction.
    /// </summary>
    public void Disable()
    {
        _getVisible = false;
        _isDone = false;
    }

    private void OnEnable()
    {
        _getVisible = true;
        _isDone = false;
    }
}
