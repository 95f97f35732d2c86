/*
 * Drops a UI element at growing speed by subtracting lifeTime·24 from its anchored y each frame,
 * and destroys it once half a second has passed.
 */
using UnityEngine;


public class FallUi : MonoBehaviour
{
    private float lifeTime = 0;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        lifeTime += Time.deltaTime;
        transform.GetComponent<RectTransform>().anchoredPosition -= Vector2.up * lifeTime * 24f;

        if (lifeTime > 0.5f)
        {
            Destroy(gameObject);
        }
    }
}
