/*
 * Slides a UI element in from the side to a stored target, shifted horizontally by SetLocal, and
 * snaps it to that target on Reset. Awake records the target. Start adjusts it for bottom or right
 * attachment using the main canvas scale, then moves the element 2000 units right so it can slide
 * back.
 */
using UnityEngine;

public class FlyIn : MonoBehaviour
{
    public Vector3 _originalPos;
    private float _desiredShift;

    public bool IsBottomAttached;
    public bool IsRightAttached;

    private void Awake()
    {
        _originalPos = transform.position;
    }

    // Use this for initialization
    private void Start()
    {
        var x = _originalPos.x;
        var y = _originalPos.y;
        if (IsBottomAttached)
        {
            IsBottomAttached = false;
            y = _originalPos.y*GameManager.Instance.MainCanvas.scaleFactor;
        }

        if (IsRightAttached)
        {
            IsRightAttached = false;
            var rect = GetComponent<RectTransform>();
            // A right-attached element sits half its width from the right display edge: a
            // 1920-wide display, width 200 and scale 1.5 give x = 1920 − 150 = 1770.
            x = GameManager.Instance.MainCanvas.renderingDisplaySize.x - rect.sizeDelta.x / 2f*GameManager.Instance.MainCanvas.scaleFactor;
            if (!IsBottomAttached)
            {
                y = _originalPos.y*GameManager.Instance.MainCanvas.scaleFactor;
            }
        }

        _originalPos = new Vector3(x,y,_originalPos.z);

        transform.localPosition -= Vector3.left * 2000f;
    }

    private void Update()
    {
        // The blend factor never drops under 0.02, so the approach keeps moving at very high frame
        // rates; at 60 fps it is about 0.167.
        if (_originalPos + Vector3.right*_desiredShift != GetComponent<RectTransform>().position)
            transform.position =
                Vector3.Lerp(transform.position, _originalPos + Vector3.right*_desiredShift, Mathf.Max(Time.deltaTime * 10f, 0.02f));
    }

    private void OnDisable()
    {
        if (gameObject.activeInHierarchy)
        {
            Reset(0, 0);
        }
    }

    public void Reset(int oldWidth = 0, int oldHeight = 0)
    {
        if (oldWidth != 0 && oldHeight != 0)
        {
            // Screen-size ratios rescale the target: going from width 1280 to 1920 gives a ratio
            // of 0.667, so x becomes 1.5 times larger, and z is reset to 0.
            var xScaleRatio = (float)oldWidth / Screen.width;
            var yScaleRatio = (float)oldHeight / Screen.height;

            _originalPos = new Vector3(_originalPos.x/xScaleRatio,_originalPos.y/yScaleRatio,0f);

            transform.position = _originalPos;
        }
        else
        {
            transform.position = _originalPos;
        }
    }

    public void OnBecameInvisible()
    {
        Reset(0,0);
    }

    public void SetLocal(float shift)
    {
        _desiredShift = shift;
    }

    public void ResetPos()
    {
        _desiredShift = 0;
        Reset(0,0);
    }
}
