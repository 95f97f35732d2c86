/*
 * Gives a destructible structure in an asteroid field an energy pool that player fire and contact
 * drain, then kills it with score, sound, explosion and an item drop. Start counts the structure
 * in Globals, scales Energy by difficulty and finds an EnemyController on the parent or
 * grandparent. Trigger and collision handlers sort hits by tag and route damage through
 * ReduceEnergy, which calls Die once Energy reaches zero. Die sets IsDead, and every handler
 * checks IsDead first, so later hits during the half-second before destruction are ignored.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;


/// <summary>
/// Controls the destructable objects in asteroid fields.
/// Call the Hit() to hit or OnTrigger.
/// </summary>
public class DestryableController : MonoBehaviour
{
    #region Constants and Definitions

    #endregion

    #region Variables

    // Public
    public GameObject PSExplosion;
    public GameObject PSImpact;
    public GameObject DyingPartParticle;
    public AudioSource AudioSourceImpact;
    public AudioClip SFXHit;
    public string SFXDieName;
    /// <summary>
    /// Energy is multiplied by difficulty in Start but MaxEnergy is not, so the kill score in Die
    /// uses the unscaled value.
    /// </summary>
    public string StructName = "Silo";
    public float Energy = 4;
    public float MaxEnergy = 4;
    public EnemyController ParentEnemyController;
    public bool IsDead;

    // Components
    private bool _freeze;

    #endregion

    #region MonoBehaviour

    private void Start()
    {
        Globals.LevelStructures++;

        // Sound is half positional and fades linearly from 5 units away.
        AudioSourceImpact.spatialBlend = 0.5f;
        AudioSourceImpact.minDistance = 5.0f;
        AudioSourceImpact.rolloffMode = AudioRolloffMode.Linear;
        Energy *= Globals.DifficultyFactor;

        Globals.SetReflections(gameObject);
        // Looks one level up for an EnemyController, then two, so impact scaling and bullet-owner
        // checks can use it.
        if (ParentEnemyController == null && transform.parent != null)
        {
            ParentEnemyController = transform.parent.GetComponent<EnemyController>();
        }

        if (ParentEnemyController == null && transform.parent != null && transform.parent.parent != null)
        {
            ParentEnemyController = transform.parent.parent.GetComponent<EnemyController>();
        }
    }

    private void Update()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        #region Player Bullet Hit

        if (IsDead == false)
        {
            var newOwnerIndex = -1;
            bool keepBullet = false;
            if (other.gameObject.CompareTag("PlayerBullet") || other.gameObject.CompareTag("Rocket"))
            {
                // GetComponentInParent also searches the object itself, so the laser is found
                // whether or not the collider is on its root.
                if (other.gameObject.GetComponent<LaserController>() != null ||
                    other.gameObject.GetComponentInParent<LaserController>() != null)
                {
                    keepBullet = true;

                    newOwnerIndex = other.gameObject.GetComponentInParent<LaserController>().PlayerIndex;
                    // Laser damage goes straight to Energy and skips ReduceEnergy, so the Energy
                    // check at the end of the method is what kills the structure here.
                    Energy -= Time.deltaTime * 500;
                }
                else if (other.gameObject.CompareTag("PlayerBullet"))
                {
                    newOwnerIndex = other.GetComponent<BulletController>().PlayerIndex;
                    // ReduceEnergy may already call Die here, which sets IsDead and stops the
                    // final check from calling Die a second time.
                    ReduceEnergy(other.GetComponent<BulletController>().Hurt, newOwnerIndex);

                    Globals.PlayerHUDLeft.AddScore(1, transform.position);
                }
                else
                {
                    newOwnerIndex = other.GetComponent<RocketController>().PlayerIndex;
                    // Rockets always deal 4 energy and earn 3 points, against 1 point per ordinary
                    // bullet.
                    ReduceEnergy(4, newOwnerIndex);

                    Globals.PlayerHUDLeft.AddScore(3, transform.position);
                }

                // Impact effects and sound play only on a hit the structure survives; a kill plays
                // the death sound in Die instead.
                if (Energy > 0)
                {
                    if (PSImpact != null)
                    {
                        var newImpact = Instantiate(PSImpact, other.transform.position, transform.rotation,
                            transform);
                        float random = Random.Range(1.2f, 2f);
                        if (ParentEnemyController != null)
                        {
                            // For these enemy indices the random scale of 1.2 to 2 becomes 0.12 to
                            // 0.2.
                            if (ParentEnemyController.EnemyIndex == 39 || ParentEnemyController.EnemyIndex == 32 ||
                                ParentEnemyController.EnemyIndex == 66) // all asteroids and ShipSpawner
                            {
                                random *= 0.1f;
                            }
                        }

                        newImpact.transform.localScale = new Vector3(random, random, random);
                    }

                    PlaySFXImpact(SFXHit);
                }
                
                // Lasers pass through and keep dealing damage; bullets and rockets are used up.
                if (!keepBullet)
                {
                    Destroy(other.gameObject);
                }
            }
            #endregion

            #region Enemy Bullet Hit
            else if (other.gameObject.CompareTag("EnemyBullet") || other.gameObject.CompareTag("RocketEnemy"))
            {
                // Enemy fire never damages the structure, and an enemy projectile without a
                // BulletController is left alone.
                if (other.gameObject.GetComponent<BulletController>() != null && ParentEnemyController != null &&
                    other.gameObject.GetComponent<BulletController>().OwnerGo != ParentEnemyController.gameObject
                   ) // destroy mid air bullets only of other enemies
                {
                    Destroy(other.gameObject);
                }
            }
            #endregion

            else if (other.gameObject.CompareTag("Player") || other.gameObject.CompareTag("PlayerSatelite"))
            {
                var player = other.gameObject.GetComponent<PlayerControl>();
                SateliteController satelite = null;
                if (player != null)
                {
                    newOwnerIndex = player.PlayerIndex;
                    // Damage depends on frame time: at 0.02 seconds per frame it is 20, which
                    // already exceeds the default Energy of 4 at a difficulty factor of 1.
                    ReduceEnergy(Time.deltaTime * 1000, newOwnerIndex);
                }
                else
                {
                    satelite = other.gameObject.GetComponent<SateliteController>();
                    if (satelite != null)
                    {
                        newOwnerIndex = satelite.PlayerIndex;
                        ReduceEnergy(Time.deltaTime * 1000, newOwnerIndex);
                    }
                }

                if (Energy > 0)
                {
                    if (PSImpact != null)
                    {
                        var newImpact = Instantiate(PSImpact, other.transform.position, transform.rotation,
                            GalaxySpawner.Instance.transform);
                        float random = Random.Range(1.2f, 2f);
                        newImpact.transform.localScale = new Vector3(random, random, random);
                    }

                    AudioSource.PlayClipAtPoint(SFXHit, transform.position);
                }

                // touch it - the satelite also can be damag
                if (player != null)
                {
                    // Contact also hurts the ship or satellite, by a quarter of the damage the
                    // structure took.
                    player.Hit(Time.deltaTime * 250, gameObject);
                }
                else if (satelite != null)
                {
                    satelite.Hit(Time.deltaTime * 250, gameObject);
                }
            }

            // Needed for the laser branch, which lowers Energy without calling Die.
            if (Energy <= 0 && !IsDead)
            {
                Die(newOwnerIndex);
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (IsDead == false)
        {
            var playerIndex = -1;

            // Only a player object is handled here, and it must carry a PlayerControl.
            if (collision.gameObject.CompareTag("Player"))
            {
                if (PSImpact != null)
                {
                    // This impact is spawned before damage and parented to the structure, so it
                    // goes away when the structure is destroyed.
                    var newImpact = Instantiate(PSImpact, collision.transform.position, transform.rotation,
                        transform);
                    float random = Random.Range(1.2f, 2f);
                    newImpact.transform.localScale = new Vector3(random, random, random);
                }

                playerIndex = collision.gameObject.GetComponent<PlayerControl>().PlayerIndex;
                ReduceEnergy(Time.deltaTime * 500, playerIndex);

                if (Energy > 0)
                {
                    if (PSImpact != null)
                    {
                        var newImpact = Instantiate(PSImpact, collision.transform.position, transform.rotation,
                            GalaxySpawner.Instance.transform);
                        float random = Random.Range(1.2f, 2f);
                        newImpact.transform.localScale = new Vector3(random, random, random);
                    }

                    AudioSource.PlayClipAtPoint(SFXHit, transform.position);
                }

                // The player takes the same frame-scaled amount that the structure lost.
                collision.gameObject.GetComponent<PlayerControl>().Hit(Time.deltaTime * 500, gameObject);
            }

            if (Energy <= 0 && !IsDead)
            {
                Die(playerIndex);
            }
        }
    }

    #endregion

    #region Private

    private void Die(int playerIndex)
    {
        // The cast applies to MaxEnergy before the division, so integer division drops any
        // remainder: MaxEnergy 4 or 5 both give a score of 2.
        int score = (int) MaxEnergy / 2;
        // An index of -1 means no player was identified, so no score or struct tally is given.
        if (playerIndex > -1)
        {
            Globals.Players[playerIndex].TempStructDestroyed++;
            Globals.PlayerHUDLeft.AddScore(score, transform.position);
        }

        // Set before the effects so handlers that run during the 0.5 second delay ignore the dying
        // structure.
        IsDead = true;

        var ht = new Hashtable();
        ht.Add("Position", transform.position);
        GameManager.Instance.AudioManager.Play(SFXDieName, ht);

        if (PSExplosion != null)
        {
            // Uses the Building explosion type, and only runs when a PSExplosion prefab is
            // assigned.
            ExplosionsManager.Instance.Explode(gameObject, ExplosionsManager.ExplosionTypes.Building, true, null, 1, 1,
                false, true);
        }

        if (GetComponent<ItemDropManager>() != null)
        {
            GetComponent<ItemDropManager>().DoDropItem(transform.position);
        }

        Globals.ProgEnemies++;
        Globals.DestroyedEnemiesCount++;
        // The delay lets the death sound and explosion start before the object goes away.
        Destroy(gameObject, 0.5f);
    }

    /// <summary>
    /// Other classes call this too; Die follows as soon as Energy reaches zero or below.
    /// </summary>
    internal void ReduceEnergy(float amount, int playerIndex)
    {
        Energy -= amount;
        if (Energy <= 0)
        {
            Die(playerIndex);
        }
    }

    private void PlaySFXImpact(AudioClip sfx)
    {
        // Starts the clip only when the playback position is zero, so a rapid series of hits does
        // not restart a clip that is still playing.
        if (AudioSourceImpact.time == 0)
        {
            AudioSourceImpact.clip = sfx;
            AudioSourceImpact.loop = false;
            AudioSourceImpact.Play();
        }
    }

    #endregion
}
