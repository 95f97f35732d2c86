/*
 * Gives one breakable piece of an enemy its own energy pool, which player bullets, rockets and
 * contact with player ships or satellites wear down, and removes it when the pool runs out or the
 * piece slips behind the play area. Start finishes the setup: it finds or adds a collider and a
 * kinematic, gravity-free rigidbody, and looks for an EnemyController on the parent or
 * grandparent. All damage goes through ReduceEnergy, which calls Die as soon as Energy reaches
 * zero. Die does its work only once, thanks to IsDead: it spawns explosions and ruin parts, scores
 * 10 points and tells the parent controller to drop this part.
 */
using UnityEngine;
using System.Collections;

public class DestroyablePart : MonoBehaviour
{
    /// <summary>
    /// Set by Die. Once true, the trigger and collision handlers ignore further hits and Die does
    /// nothing, so a part is scored and exploded only once.
    /// </summary>
    public bool IsDead = false;

    public GameObject PSExplosion;
    public GameObject PSExplosionTrail;
    public GameObject PSImpact;
    public Collider OwnCollider;
    public Rigidbody OwnRigidbody;
    public EnemyController ParentEnemyController;

    /// <summary>
    /// Hit points. A player bullet takes its Hurt value (half of it beyond ZMax) and a rocket takes
    /// 4. Contact takes an amount scaled by Time.deltaTime.
    /// </summary>
    public float Energy = 32f;
    /// <summary>
    /// Sets the size of the impact effects (a random quarter to third of this value) and multiplies
    /// the explosion effects' scale in Die. It is also passed to the ruin parts as their burn
    /// scale.
    /// </summary>
    public float PSScaleFactor = 0.5f;
    public float ruinPartScale = 2;
    // Use this for initialization
    void Start()
    {
        if (OwnCollider == null)
        {
            OwnCollider = GetComponent<Collider>();
        }
        if (OwnCollider == null)
        {
            // Creatorhelper builds a collider when the object has none; the last argument is true
            // only outside side-scroller mode.
            OwnCollider = Creatorhelper.AddCollider(gameObject, tag, true, Globals.IsSideScroller == false);
        }

        if (OwnRigidbody == null)
        {
            OwnRigidbody = GetComponent<Rigidbody>();
        }
        if (OwnRigidbody == null)
        {
            OwnRigidbody = gameObject.AddComponent<Rigidbody>();
        }

        // Kinematic and gravity-free, so physics doesn't move the part on its own; it follows its
        // parent's transform.
        OwnRigidbody.useGravity = false;
        OwnRigidbody.isKinematic = true;

        // The controller may sit on the parent or one level higher. It is needed for the
        // enemy-index checks on impact effects and to unregister the part in Die.
        if (ParentEnemyController == null && transform.parent != null)
        {
            ParentEnemyController = transform.parent.GetComponent<EnemyController>();
        }
        if (ParentEnemyController == null && transform.parent != null && transform.parent.parent != null)
        {
            ParentEnemyController = transform.parent.parent.GetComponent<EnemyController>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A part more than 5 units past the rear edge is removed without scoring. The edge is ZMax
        // in top-down mode and XMax in side-scroller mode, both compared against z. Removal resets
        // player one's destroy combo and raises the not-hit combo.
        if (!Globals.IsSideScroller)
        {
            if (transform.position.z < -Globals.ZMax - 5f)
            {
                Globals.ComboDestroyP1 = 0;
                Globals.IncPlayerNotHitCombo();
                Destroy(gameObject);
            }
        }
        else
        {
            if (transform.position.z < -Globals.XMax - 5f)
            {
                Globals.ComboDestroyP1 = 0;
                Globals.IncPlayerNotHitCombo();
                Destroy(gameObject);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!IsDead)
        {
            int playerIndex = -1;
            if (other.gameObject.CompareTag("PlayerBullet") || other.gameObject.CompareTag("Rocket"))
            {
                // Random impact size between a quarter and a third of PSScaleFactor; with the
                // default 0.5 that is 0.125 to about 0.167.
                var scaleFactor = Random.Range(PSScaleFactor / 4f, PSScaleFactor / 3f);
                if (PSImpact != null)
                {
                    // Two copies of the impact effect appear at the contact point, one parented to
                    // this part and one to the projectile, so each follows its own object.
                    var psInstantiated = Instantiate(PSImpact, other.gameObject.GetComponent<Collider>().ClosestPointOnBounds(transform.position), transform.rotation, transform);

                    if (ParentEnemyController != null)
                    {
                        // For these enemy indices the impact effect is shrunk to 40% of the random
                        // size.
                        if (ParentEnemyController.EnemyIndex == 39 || ParentEnemyController.EnemyIndex == 32 || ParentEnemyController.EnemyIndex == 66)
                        {
                            scaleFactor *= 0.4f;
                        }
                    }

                    psInstantiated.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);

                    var psInstantiated2 = Instantiate(PSImpact, other.gameObject.GetComponent<Collider>().ClosestPointOnBounds(transform.position), transform.rotation, other.transform);
                    psInstantiated2.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
                }

                if (other.gameObject.CompareTag("PlayerBullet"))
                {
                    playerIndex = other.GetComponent<BulletController>().PlayerIndex;
                    if (playerIndex == 0)
                    {
                        Globals.ComboBulletsP1++;
                    }
                    else if (playerIndex == 1)
                    {
                        Globals.ComboBulletsP2++;
                    }
                    // Both branches halve the damage while the part is beyond ZMax on z, whatever
                    // the mode. For example, a bullet with Hurt 8 takes 4 from the default 32
                    // energy there and 8 elsewhere.
                    if (!Globals.IsSideScroller && transform.position.z > Globals.ZMax)
                    {
                        ReduceEnergy(other.GetComponent<BulletController>().Hurt / 2, playerIndex);
                    }
                    else if (Globals.IsSideScroller && transform.position.z > Globals.ZMax)
                    {
                        ReduceEnergy(other.GetComponent<BulletController>().Hurt / 2, playerIndex);
                    }
                    else
                    {
                        ReduceEnergy(other.GetComponent<BulletController>().Hurt, playerIndex);
                    }
                    (playerIndex == 0 ? Globals.PlayerHUDLeft : Globals.PlayerHUDRight).AddScore(1, transform.position);
                }
                else
                {
                    // Rockets deal a fixed 4 damage and score 3, against a bullet's 1.
                    playerIndex = other.GetComponent<RocketController>().PlayerIndex;
                    ReduceEnergy(4, playerIndex);
                    (playerIndex == 0 ? Globals.PlayerHUDLeft : Globals.PlayerHUDRight).AddScore(3, transform.position);
                }
            }
            else if (other.gameObject.CompareTag("EnemyBullet") || other.gameObject.CompareTag("TerrainMesh") || other.gameObject.CompareTag("Building"))
            {
            }
            else if (other.gameObject.CompareTag("Player"))
            {
                var psInstantiated = Instantiate(PSImpact, other.gameObject.GetComponent<Collider>().ClosestPointOnBounds(transform.position), transform.rotation, transform);
                var psInstantiated2 = Instantiate(PSImpact, other.gameObject.GetComponent<Collider>().ClosestPointOnBounds(transform.position), transform.rotation, other.transform);

                var scaleFactor = Random.Range(PSScaleFactor / 4f, PSScaleFactor / 3f);
                if (ParentEnemyController != null)
                {
                    // Enemy index 39 halves the impact effect for ship contact.
                    if (ParentEnemyController.EnemyIndex == 39)
                    {
                        scaleFactor *= 0.5f;
                    }
                }
                psInstantiated.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
                psInstantiated2.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);

                // Damage is scaled by the length of the frame in which the contact starts. At 60
                // frames per second the part loses about 16.7 energy and the ship receives a Hit
                // of about 4.2.
                playerIndex = other.GetComponent<PlayerControl>().PlayerIndex;
                ReduceEnergy(Time.deltaTime * 1000, playerIndex);
                other.gameObject.GetComponent<PlayerControl>().Hit(Time.deltaTime * 250, gameObject);
            }

            // ReduceEnergy has already called Die if energy ran out. This check still runs because
            // IsDead was tested on entry, so the kill is counted once and the repeated Die call
            // returns at once.
            if (Energy <= 0)
            {
                Globals.DestroyedEnemiesCount++;
                Die(playerIndex);
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!IsDead)
        {
            int playerIndex = -1;

            // Physical contact with a player ship or satellite. The part loses Time.deltaTime ×
            // 500 to a ship and × 400 to a satellite, and either one receives a Hit of
            // Time.deltaTime × 500: roughly 8.3, 6.7 and 8.3 at 60 frames per second.
            if (collision.gameObject.CompareTag("Player") || collision.gameObject.CompareTag("PlayerSatelite"))
            {
                var psInstantiated = Instantiate(PSImpact, collision.gameObject.GetComponent<Collider>().ClosestPointOnBounds(transform.position), transform.rotation, transform);
                var psInstantiated2 = Instantiate(PSImpact, collision.gameObject.GetComponent<Collider>().ClosestPointOnBounds(transform.position), transform.rotation, collision.transform);

                var scaleFactor = Random.Range(PSScaleFactor / 4f, PSScaleFactor / 3f);
                psInstantiated.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
                psInstantiated2.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);

                PlayerControl pC = collision.gameObject.GetComponent<PlayerControl>();
                SateliteController s = null;
                if (pC != null)
                {
                    ReduceEnergy(Time.deltaTime * 500, pC.PlayerIndex);
                    playerIndex = pC.PlayerIndex;
                }
                else
                {
                    s = collision.gameObject.GetComponent<SateliteController>();
                    if (s != null)
                    {
                        ReduceEnergy(Time.deltaTime * 400, s.PlayerIndex);
                        playerIndex = s.PlayerIndex;
                    }
                }
                if (pC != null)
                {
                    pC.Hit(Time.deltaTime * 500, gameObject);
                }
                else if (s != null)
                {
                    s.Hit(Time.deltaTime * 500, gameObject);
                }
            }
            if (Energy <= 0)
            {
                Die(playerIndex);
            }
        }
    }

    /// <summary>
    /// Subtracts the amount and calls Die, crediting the given player, as soon as energy reaches
    /// zero or below.
    /// </summary>
    internal void ReduceEnergy(float amount, int playerIndex)
    {
        Energy -= amount;
        if (Energy <= 0)
        {
            Die(playerIndex);
        }
    }

    void Die(int playerIndex)
    {
        if (!IsDead)
        {
            // Each destroyed part raises player one's destroy combo, whichever player dealt the
            // blow.
            Globals.ComboDestroyP1++;

            // The collider is switched off so that no further trigger or collision reaches this
            // part during the half second before it is destroyed.
            if (OwnCollider != null)
            {
                OwnCollider.enabled = false;
            }
            IsDead = true;
            OwnRigidbody.useGravity = true;
            var hash = new System.Collections.Hashtable();
            hash.Add("Position", transform.position);

            if (PSExplosion != null)
            {
                // Explosions are parented to the GalaxySpawner rather than to this part, so they
                // outlive it; their prefab scale is multiplied by PSScaleFactor.
                var psExplosion = Instantiate(PSExplosion, transform.position, transform.rotation, GalaxySpawner.Instance.transform);
                psExplosion.transform.localScale *= PSScaleFactor;
            }
            if (PSExplosionTrail != null)
            {
                var psExplosionTrail = Instantiate(PSExplosionTrail, transform.position, transform.rotation, GalaxySpawner.Instance.transform);
                psExplosionTrail.transform.localScale *= PSScaleFactor;
            }
            // Index 0 scores on the left HUD. Any other value, including -1 when no player was
            // identified, scores on the right.
            if (playerIndex == 0)
            {
                Globals.PlayerHUDLeft.AddScore(10f, transform.position);
            }
            else
            {
                Globals.PlayerHUDRight.AddScore(10f, transform.position);
            }
            ExplosionsManager.Instance.InstantiateRuinParts(gameObject, ruinPartScale, burnRuinScale: PSScaleFactor);

            if (ParentEnemyController != null)
            {
                ParentEnemyController.RemoveDestroyablePart(gameObject);
            }

            // Destroy is delayed by 0.5 s; meanwhile IsDead and the disabled collider keep the
            // part inert.
            Destroy(gameObject, 0.5f);
        }
    }
}
