/*
 * Moves a fired rocket each frame. It flies straight along its local x axis unless it is a player
 * rocket with a target, which homes in through its rigidbody. Player rockets search the spawner's
 * children for an enemy-tagged object ahead of them. Other rockets pick the nearer of up to two
 * players. Drift off the play plane becomes a steering turn and is snapped back, and rockets are
 * destroyed when they leave the screen, outlive their limits or find no target.
 */
using UnityEngine;

public class RocketController : MonoBehaviour
{
    public bool IsPlayer;
    public bool IsTurret;
    public int PlayerIndex;
    public GameObject OwnerGo;

    public GameObject PSExplosion;

    public Light Light;
    public GameObject Target;
    public Transform ChildTransform;
    public float Hurt = 4;
    private Rigidbody _rigidbody;
    /// <summary>
    /// Speed in units per second for straight flight; Start sets it to 16 again.
    /// </summary>
    private float _speed = 16;
    /// <summary>
    /// Seconds since the rocket's first Update; it sets the search radius and every lifetime limit.
    /// </summary>
    private float _lifeTime;
    private Vector3 _oldPos;
    private Quaternion _oldRot;
    private bool _freeze;
    /// <summary>
    /// Set once removal is scheduled, so during the 0.2 s destroy delay the missed-shot combo is
    /// counted only once.
    /// </summary>
    private bool _expired;

    private void Start()
    {
        _speed = 16;
        _rigidbody = GetComponent<Rigidbody>();

        if (Globals.IsSideScroller)
        {
            // Physics keeps the rocket from moving along x in side-scroller mode; Update also
            // snaps any x offset back to zero.
            _rigidbody.constraints = RigidbodyConstraints.FreezePositionX;
        }

        if (Light == null) Light = GetComponent<Light>();
        if (Light == null) Light = GetComponentInChildren<Light>();

        if (Light != null)
        {
            Light.enabled = Globals.ShootLights;
            if (Globals.ShootLights)
            {
                // Light radius is 18 above quality level 2, otherwise 14; with ShootLights off the
                // light stays disabled.
                if (Globals.QualityLevel > 2)
                    Light.range = 18;
                else
                    Light.range = 14;
            }
        }

        // Starting rotation, restored whenever the rocket is snapped back onto the play plane.
        _oldRot = _rigidbody.rotation;
    }

    internal void Freeze()
    {
        _freeze = true;
    }

    private void Update()
    {
        // Points the child model along the current velocity, so the visible body follows the real
        // flight path.
        ChildTransform.localRotation = Quaternion.LookRotation(_rigidbody.velocity);

        _lifeTime += Time.deltaTime;

        if (Target == null || !IsPlayer)
        {
            transform.Translate(new Vector3(1, 0, 0) * Time.deltaTime * _speed);
        }
        else
        {
            transform.LookAt(Target.transform);

            // Halves the remaining speed before adding speed/2 along forward, so velocity 10
            // becomes 5 plus an 8 unit/s push toward the target, and old momentum fades fast.
            if (_rigidbody.velocity.magnitude > 1) _rigidbody.velocity *= 0.5f;
            _rigidbody.AddRelativeForce(Vector3.forward * _speed / 2, ForceMode.VelocityChange);
        }

        if (Target == null && IsPlayer)
        {
            // The radius grows slowly with age: 21 at launch, 21.5 after 4 s. It then shrinks to
            // each match's distance, so a later child must be closer to replace the current pick.
            float minDistance = 21 + _lifeTime / 8;

            foreach (Transform t in GalaxySpawner.Instance.transform)
            {
                if (t.CompareTag("Enemy") &&
                    Vector3.Distance(transform.position, t.position) < minDistance &&
                    (t.GetComponent<EnemyController>() != null && !t.GetComponent<EnemyController>().IsDead ||
                    t.GetComponent<SFB_DemoBomberBug>() != null && !t.GetComponent<SFB_DemoBomberBug>().IsDead ||
                    t.GetComponent<TurretController>() != null && !t.GetComponent<TurretController>().IsDead ||
                    t.GetComponent<AsteroidController>() != null && !t.GetComponent<AsteroidController>().IsDead ||
                    t.GetComponent<EnemyMineController>() != null ||
                    t.GetComponent<DestryableController>() != null))
                {
                    // Only objects with greater z than the rocket become the target, and velocity
                    // is cleared so homing starts fresh; matches behind still tighten the radius.
                    if (IsPlayer && t.transform.position.z > transform.position.z)
                    {
                        _rigidbody.velocity = Vector3.zero;
                        Target = t.gameObject;
                    }

                    minDistance = Vector3.Distance(transform.position, t.position);
                    // A match under 8 units away ends the search early.
                    if (minDistance < 8)
                        break;
                }
            }

            if (Target == null && _lifeTime > 4)
            {
                // A player rocket that found nothing in its first 4 s is removed at once.
                Destroy(gameObject);
            }
        }
        else
        {
            // Enemy rockets choose a player only in their first 4 s: the single player when fewer
            // than two exist, otherwise whichever is closer.
            if (Target == null && _lifeTime < 4 && !IsPlayer)
            {
                if (Globals.Players.Count < 2 || Globals.Player2 == null)
                {
                    Target = Globals.Player;
                }
                else if (Vector3.Distance(transform.position, Globals.Player.transform.position) <
                         Vector3.Distance(transform.position,
                             Globals.Player2.transform.position))
                {
                    Target = Globals.Player;
                }
                else
                {
                    Target = Globals.Player2;
                }
            }
        }

        _oldPos = transform.position;

        // Drift becomes a turn in proportion to the offset, so x = 2 turns 10°/s about y; within
        // 0.1 of the plane the position snaps back and the start rotation returns.
        if (Globals.IsSideScroller && transform.position.x != 0)
        {
            _rigidbody.MoveRotation(_rigidbody.rotation *
                                    Quaternion.Euler(0, Time.deltaTime * transform.position.x * 5, 0));

            if (Mathf.Abs(transform.position.x) < 0.1f)
            {
                transform.position = new Vector3(0, transform.position.y,
                    transform.position.z);
                _rigidbody.rotation = _oldRot;
            }
        }
        else if (!Globals.IsSideScroller && transform.position.y != 0)
        {
            _rigidbody.MoveRotation(_rigidbody.rotation *
                                    Quaternion.Euler(0, 0, -Time.deltaTime * transform.position.y * 15));

            if (Mathf.Abs(transform.position.y) < 0.1f)
            {
                transform.position = new Vector3(transform.position.x, 0,
                    transform.position.z);
                _rigidbody.rotation = _oldRot;
            }
            else
            {
                // Outside side-scroller mode, y is forced to zero every frame after this frame's
                // turn is applied.
                transform.position = new Vector3(transform.position.x, 0,
                    transform.position.z);
            }
        }

        // Rockets go when off screen, after 12 s, or, for player rockets, after 7 s without a
        // target.
        if (!GalaxySpawner.Instance.InScreen(transform.position) || _lifeTime > 12 ||
            (IsPlayer && _lifeTime > 7 && Target == null))
        {
            // Only enemy rockets that leave this way add to the player's not-hit combo.
            if (!IsPlayer && !_expired)
                Globals.IncPlayerNotHitCombo();
            _expired = true;
            Destroy(gameObject, 0.2f);
        }
    }

    internal void Explode()
    {
        if (!Globals.UnderWater)
        {
            // The effect is parented under the spawner so it outlives the rocket; none is made
            // underwater.
            Instantiate(PSExplosion, transform.position, transform.rotation,
                GalaxySpawner.Instance.transform);
        }

        Destroy(gameObject, 0.01f);
    }
}
