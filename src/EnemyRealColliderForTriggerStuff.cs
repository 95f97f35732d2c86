using UnityEngine;

/// <summary>
/// Stops a hit collider from reacting to player bullets, rockets, and enemies that are its parent,
/// a sibling, or a sibling of its parent.
/// </summary>
public class EnemyRealColliderForTriggerStuff : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    private void OnCollisionEnter(Collision collision)
    {
        // The parent.parent lookup is only made when the other enemy has a parent; an unparented
        // enemy skips it.
        if (collision.gameObject.tag == "PlayerBullet" || collision.gameObject.tag == "Rocket" || (collision.gameObject.tag == "Enemy" && (transform.parent == collision.transform || transform.parent == collision.transform.parent || (collision.transform.parent != null && transform.parent == collision.transform.parent.parent))))
        {
            // After the first touch the pair is ignored, so later contacts between the same
            // colliders are not reported again.
            Physics.IgnoreCollision(collision.collider, GetComponent<Collider>());
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "PlayerBullet" || other.gameObject.tag == "Rocket" || (other.gameObject.tag == "Enemy" && (transform.parent == other.transform || transform.parent == other.transform.parent || (other.transform.parent != null && transform.parent == other.transform.parent.parent))))
        {
            Physics.IgnoreCollision(other.GetComponent<Collider>(), GetComponent<Collider>());
        }
    }
}
