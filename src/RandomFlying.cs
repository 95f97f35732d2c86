/*
 * Moves a Rigidbody forward at a constant speed and turns it from time to time, alternating
 * between flying toward Middle and flying away. Without a Target, "away" aims at a point on a
 * circle of Radius around Middle. With a Target, Middle is re-picked inside Target's bounds on
 * every turn and both phases aim at it. PositionChange flips the phase, picks the new destination
 * and rotates the body, and Update, trigger and collision events and a delayed coroutine all call
 * it.
 */
using System.Collections;
using UnityEngine;

public class RandomFlying : MonoBehaviour
{
    public Vector3 Middle;
    public GameObject Target;
    public GameObject TargetMarker;

    public float speed = 10.0f;
    public float rotateSpeed = 5.0f;
    public float YOffset = 2f;
    public float Radius = 10;

    Vector3 _originalPosition;
    float _angle;
    float _flyAwayTime;

    Vector3 _targetPosition;
    Vector3 _targetDir;

    bool _flyToMiddle;

    Rigidbody _rigidBody;

    void Start()
    {
        Init();
    }

    public void Init()
    {
        _originalPosition = transform.position;

        _rigidBody = GetComponent<Rigidbody>();

        _angle = UnityEngine.Random.Range(0, 360);

        // The int overload gives _angle a value from 0 to 359, and Mathf.Cos and Mathf.Sin read it
        // as radians. The start point still lies on the circle of Radius around Middle.
        transform.position = Middle + Vector3.right * Mathf.Cos(_angle) * Radius + Vector3.forward * Mathf.Sin(_angle) * Radius;

        // The first outward phase lasts between 0 and 1.5 seconds.
        _flyAwayTime = UnityEngine.Random.Range(0, 1.5f);
    }

    void PositionChange()
    {
        // The phase flips first, so the branch below sets up the phase just entered.
        _flyToMiddle = !_flyToMiddle;

        if (Target != null)
        {
            if (TargetMarker != null)
            {
                TargetMarker?.SetActive(false);
            }
            var bs = Globals.GetMaxBounds(Target);

            // Each axis of Middle is drawn independently between the bounds' min and max.
            Middle = new Vector3(UnityEngine.Random.Range(bs.min.x, bs.max.x), UnityEngine.Random.Range(bs.min.y, bs.max.y), UnityEngine.Random.Range(bs.min.z, bs.max.z));
        }

        if (_flyToMiddle)
        {
            _targetPosition = Middle;
        }
        else
        {
            // The int overload adds a turn of -45 to 44 to _angle.
            _angle += UnityEngine.Random.Range(-45, 45);

            if (Target == null)
                _targetPosition = Middle + Vector3.right * Mathf.Cos(_angle) * Radius + Vector3.forward * Mathf.Sin(_angle) * Radius;
            else
                _targetPosition = Middle;

            // Both arguments are ints, so the outward phase lasts a whole 3, 4 or 5 seconds.
            _flyAwayTime = UnityEngine.Random.Range(3, 6);
        }

        _targetDir = _targetPosition - transform.position;
        // Zeroing y limits the turn to the vertical axis. A zero direction makes LookRotation
        // return the identity rotation.
        _targetDir.y = 0;

        Quaternion rotation = Quaternion.LookRotation(_targetDir);

        _rigidBody.MoveRotation(rotation);
    }

    void Update()
    {
        // The body moves along its current facing by speed × deltaTime each frame, so the default
        // speed covers 10 units per second.
        _rigidBody.MovePosition(transform.position + transform.forward * Time.deltaTime * speed);

        if (!_flyToMiddle)
        {
            _flyAwayTime -= Time.deltaTime;
            if (_flyAwayTime < 0f)
            {
                PositionChange();
            }
        }
        else
        {
            // _flyAwayTime keeps counting down in this branch, so the flyer turns again after about
            // 3 seconds if it cannot get close to Middle.
            _flyAwayTime -= Time.deltaTime;
            // The flyer also turns once it is within 2 units of Middle.
            if (Vector3.Distance(transform.position, Middle) < 2 || _flyAwayTime < -3f)
                PositionChange();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // A Player entering the trigger during the inward phase forces an immediate turn.
        if (other.gameObject.CompareTag("Player"))
            if (_flyToMiddle)
                PositionChange();
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player") && _flyToMiddle)
        {
            PositionChange();
        }
        else
        {
            if (TargetMarker != null)
            {
                TargetMarker?.SetActive(true);
            }

            StartCoroutine(PositionChangeSoon());
        }
    }

    IEnumerator PositionChangeSoon()
    {
        // The coroutine waits a whole 3 to 7 seconds, then turns only if _flyAwayTime has gone
        // negative. Otherwise it waits once more, checks again and then ends.
        yield return new WaitForSeconds(UnityEngine.Random.Range(3, 8));

        if (_flyAwayTime < 0f)
        {
            PositionChange();
        }
        else
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(3, 8));

            if (_flyAwayTime < 0f)
            {
                PositionChange();
            }
        }
    }
}
