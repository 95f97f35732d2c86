using UnityEngine;

/// <summary>
/// Added by ClearSight to an object in the camera's way: while BeTransparent is called each frame
/// the object shows TransparentMaterial and fades to TargetTransparency within FadeInTimeout
/// seconds; once no longer called it fades back within FadeOutTimeout, gets its own material
/// back and removes itself.
/// </summary>
public class AutoTransparent : MonoBehaviour
{
    public Material TransparentMaterial;
    public float FadeInTimeout = .6f;
    public float FadeOutTimeout = 0.2f;
    public float TargetTransparency = 0.3f;

    private Renderer _renderer;
    private Material _original;
    private float _alpha = 1f;
    private bool _inTheWay;

    public void BeTransparent()
    {
        _inTheWay = true;
        if (_renderer == null)
        {
            _renderer = GetComponent<Renderer>();
            _original = _renderer.material;
            if (TransparentMaterial != null)
            {
                _renderer.material = TransparentMaterial;
            }
        }
    }

    void LateUpdate()
    {
        if (_renderer == null)
        {
            return;
        }
        float target = _inTheWay ? TargetTransparency : 1f;
        float step = (1f - TargetTransparency) * Time.deltaTime / Mathf.Max(0.01f, _inTheWay ? FadeInTimeout : FadeOutTimeout);
        _alpha = _alpha > target ? Mathf.Max(target, _alpha - step) : Mathf.Min(target, _alpha + step);
        Color color = _renderer.material.color;
        color.a = _alpha;
        _renderer.material.color = color;
        if (!_inTheWay && _alpha >= 1f)
        {
            _renderer.material = _original;
            Destroy(this);
        }
        _inTheWay = false;
    }
}
