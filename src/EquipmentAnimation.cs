/*
 * Spins the object about any of its local X, Y and Z axes that Init enables, at speed degrees per
 * second (default 10), and each enabled axis adds its own rotation every frame.
 */
using UnityEngine;

public class EquipmentAnimation : MonoBehaviour
{
    private bool x;
    private bool y;
    private bool z;
    private float speed = 10f;
    void Start()
    {
    }

    public void Init(bool x, bool y, bool z, float speed = 10f)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.speed = speed;
    }

    // Update is called once per frame
    void Update()
    {
        if (x == true)
        {
            transform.Rotate(Vector3.right, Time.deltaTime * speed);
        }

        if (y == true)
        {
            transform.Rotate(Vector3.up, Time.deltaTime * speed);
        }
        
        if (z == true)
        {
            transform.Rotate(Vector3.forward, Time.deltaTime * speed);
        }
    }
}
