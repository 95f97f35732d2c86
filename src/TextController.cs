using UnityEngine;

public class TextController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // LookAt points forward at the camera, and the 180° turn keeps the text from showing
        // mirrored.
        transform.LookAt(Camera.main.transform);
        transform.Rotate(Vector3.up, 180f);
    }
}
