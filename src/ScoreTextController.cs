/*
 * Floating text for a score or a message that sizes and offsets itself once, removes itself after
 * a delay, and copies the main camera's rotation each frame so it faces the viewer.
 */
using TMPro;
using UnityEngine;

public class ScoreTextController : MonoBehaviour
{
    [SerializeField]
    public TextMeshPro TextMesh;

    void Start()
    {
    }

    public void Init(int score)
    {
        TextMesh.text = score.ToString();
        // Lifetime is 1.5 + score/100 seconds, capped at 2.5: a score of 50 lasts 2.0 s.
        Destroy(gameObject, Mathf.Min(2.5f, 1.5f + score / 100f));
        // Scale is 0.1 + score/25, capped at 0.3, so a score of 2 gives 0.18 and any score from 5
        // upward gives 0.3.
        var num = Mathf.Min(0.3f, 0.1f + score / 25f);
        transform.localScale = new Vector3(num, num, num);

        // The offset is along the screen's up direction for each camera mode.
        if (Globals.IsSideScroller)
        {
            transform.position +=  Vector3.right * 5;
        }
        else
        {
            transform.position += Vector3.up * 5;
        }
    }

    public void InitText(string text)
    {
        TextMesh.text = text;
        Destroy(gameObject, 2.0f);
        var num = 0.25f;
        transform.localScale = new Vector3(num, num, num);

        if (Globals.IsSideScroller)
        {
            transform.position += Vector3.right * 5;
        }
        else
        {
            transform.position += Vector3.up * 5;
        }
    }

    void Update()
    {
        transform.rotation = Camera.main.transform.rotation;
    }
}
