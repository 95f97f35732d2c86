/*
 * Drives one asteroid, either a scoring enemy or a background prop (IsBack), from spawn to
 * destruction. Start picks its material, energy and speed, and Init, called from outside, adds a
 * sideways drift and a spawn number. Update spins and moves it each frame, pulls enemies onto the
 * play plane and removes it once it is past the far edge. Bullets, lasers, rockets and collisions
 * with players, satellites or other enemies subtract Energy, as can ReduceEnergy from other code.
 * Once Energy reaches zero, Die updates global statistics and scores, spawns explosion and
 * fracture effects, and may drop an item.
 */
using Assets.Scripts;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class AsteroidController : MonoBehaviour
{
    public AudioSource AudioSourceImpact;
    /// <summary>
    /// Overwritten in Start, so the inspector value has no effect on the asteroid's health.
    /// </summary>
    public float Energy = 4f;
    /// <summary>
    /// Points credited on death; Start lowers it to 3 for sand asteroids.
    /// </summary>
    public int Score = 5;
    public GameObject PSImpact;
    public GameObject[] PSEnergyLow;
    public GameObject DyingPartParticle;

    /// <summary>
    /// Set by Die outside the menu state; the hit handlers skip all processing once it is true.
    /// </summary>
    public bool IsDead = false;

    public bool IsSand;
    public Material SandMaterial;

    /// <summary>
    /// Rotation rate per axis, scaled by 16 in Update.
    /// </summary>
    private Vector3 qPlus = Vector3.zero;
    /// <summary>
    /// Backward speed along z in units per second; enemy collisions can raise it.
    /// </summary>
    private float yPlus = 0f;
    private int _asterIndex;
    private int _bornIndex;
    /// <summary>
    /// Sideways drift per second, picked in Init; it stays zero if Init is never called.
    /// </summary>
    private float _xVersatz;

    /// <summary>
    /// Background asteroids are never sand, are tagged "Background", move slower and are not
    /// counted in LevelAsteroids.
    /// </summary>
    internal bool IsBack = false;
    private bool _freeze;

    void Start()
    {
        Globals.ConfigureAudioSource(AudioSourceImpact, Globals.MixingType.Combat);
        // Int Range excludes its upper bound, so the chance is 2 in (LevelIndex/2 + 4): half at
        // level 0, 2 in 7 at level 6. From level 10 on, no sand asteroids appear.
        if (!IsBack && Globals.LevelIndex < 10 && UnityEngine.Random.Range(0, (Globals.LevelIndex / 2) + 4) < 2)
        {
            GetComponent<Renderer>().material = SandMaterial;
            Energy = GetComponent<Renderer>().bounds.extents.magnitude * Globals.DifficultyFactor; ;
            Score = 3;
            IsSand = true;
        } else
        {
            // Stone health grows with size and level, e.g. extent magnitude 2, DifficultyFactor 1
            // and level 5 give 4.5 + 2*2*1*4/8 = 6.5. At level 1 it is exactly 4.5.
            Energy = 4.5f + GetComponent<Renderer>().bounds.extents.magnitude * 2f * Globals.DifficultyFactor * (Globals.LevelIndex - 1) / 8;
        }

        qPlus = new Vector3(UnityEngine.Random.Range(0f, 2f), UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(0f, 2f));
        if (IsBack)
        {
            this.tag = "Background";
            yPlus = UnityEngine.Random.Range(2.4f, 3.2f);
        }
        else
        {
            Globals.LevelAsteroids++;
            this.tag = "Enemy";
            yPlus = UnityEngine.Random.Range(4f, 5.2f);

            // 2 in 7 enemies become fast movers.
            if (UnityEngine.Random.Range(0, 7) < 2)
                yPlus = UnityEngine.Random.Range(8f, 10f);
        }

        // Applied after both branches, so DifficultyFactor enters sand and stone energy twice.
        Energy *= Globals.DifficultyFactor;

        if (Globals.IsSideScroller)
        {
            Energy *= 0.85f;
        }
    }

    internal void Freeze()
    {
        _freeze = true;
    }

    void Update()
    {
        // Paused or frozen asteroids neither spin nor move.
        if (GameManager.Instance._isPaused || _freeze)
        {
            return;
        }
        this.transform.Rotate(qPlus * Time.deltaTime * 16f);

        if (Globals.IsSideScroller)
        {
            transform.position += Vector3.back * yPlus * Time.deltaTime + Vector3.up * _xVersatz * Time.deltaTime;
        }
        else
        {
            transform.position += Vector3.back * yPlus * Time.deltaTime + Vector3.right * _xVersatz * Time.deltaTime;
        }

        if (Globals.IsSideScroller)
        {
            // Removes a quarter of the off-plane offset every frame, e.g. 8, 6, 4.5, so enemies
            // settle on the play plane. The rate depends on frame rate rather than deltaTime.
            if (transform.position.x != 0f && !IsBack)
            {
                transform.position -= Vector3.right * transform.position.x / 4f;
            }
        }
        else
        {
            if (transform.position.y != 0f && !IsBack)
            {
                transform.position -= Vector3.up * transform.position.y / 4f;
            }
        }
        if (!Globals.IsSideScroller)
        {
            // An enemy that slips past the player breaks the destroy combo, still counts toward
            // the not-hit combo on real levels, and adds to player 0's passed-asteroid count.
            if (!IsBack && transform.position.z < -Globals.ZMax - 1f)
            {
                Globals.ComboDestroyP1 = 0;

                if (Globals.LevelIndex > 0)
                    Globals.IncPlayerNotHitCombo();

                if (Globals.Players != null && Globals.Players.Count > 0)
                {
                    Globals.Players[0].DayPassedAsteroids++;
                }

                Globals.PlayerHUDLeft.CheckCombos();
                if (Globals.Players.Count > 1)
                {
                    Globals.PlayerHUDRight.CheckCombos();
                }

                Destroy(this.gameObject);
            }
            else if (!Globals.IsSideScroller && transform.position.z < -Globals.ZMax - 40f)
            {
                Destroy(this.gameObject);
            }
        } else
        {
            // The side-scroller despawn compares z against XMax.
            if (!IsBack && transform.position.z < -Globals.XMax - 1f)
            {
                Destroy(this.gameObject);
            }
            else if (IsBack && transform.position.z < -Globals.XMax - 40f)
            {
                Destroy(this.gameObject);
            }
        }
    }

    public void Init(float xVersatz, int index)
    {
        // Takes the next value of the global born counter, which Die later passes to the item
        // drop.
        _bornIndex = Globals.EnemyCountBorn;
        Globals.EnemyCountBorn++;
        _asterIndex = index;
        _xVersatz = UnityEngine.Random.Range(-xVersatz, xVersatz);
    }

    void OnTriggerEnter(Collider other)
    {
        if (!IsDead)
        {
            bool fromTurret = false;
            bool isLaser = false;
            int playerIndex = -1;
            if (other.gameObject.CompareTag("PlayerBullet"))
            {
                // A laser is recognised on the hit object or its parent. It keeps existing, so
                // each frame of overlap drains 500 energy per second.
                if (other.gameObject.GetComponent<LaserController>() != null || other.gameObject.GetComponentInParent<LaserController>() != null)
                {
                    isLaser = true;
                    playerIndex = other.gameObject.GetComponentInParent<LaserController>().PlayerIndex;
                    Energy -= Time.deltaTime * 500;
                }
                else
                {
                    Energy -= other.GetComponent<BulletController>().Hurt;
                    playerIndex = other.GetComponent<BulletController>().PlayerIndex;
                    fromTurret = other.GetComponent<BulletController>().IsTurret;
                    // Only a real player (index 0 or above) earns the 1 point and the per-player
                    // bullet combo.
                    if (playerIndex > -1)
                    {
                        Globals.PlayerHUDLeft.AddScore(1f, this.transform.position);

                        if (playerIndex == 0)
                        {
                            Globals.ComboBulletsP1++;
                        }
                        else if (playerIndex == 1)
                        {
                            Globals.ComboBulletsP2++;
                        }
                    }
                    // Index -1 passes this test as well and is treated as not player 0.
                    if (playerIndex < 2)
                        CutsceneInGameManager.Instance.PlayInGameFunk(playerIndex == 0, CutsceneInGameManager.Happenings.ShotAsteroid);
                    // Two impact effects spawn, one at the bullet and one on its collider's bounds
                    // nearest the asteroid. Both are parented to the spawner, so they outlive the
                    // asteroid.
                    var ps = GameObject.Instantiate(PSImpact, other.transform.position, this.transform.rotation, GalaxySpawner.Instance.transform);
                    float s = UnityEngine.Random.Range(1.6f, 2.5f);
                    ps.transform.localScale = new Vector3(s, s, s);
                    var ps2 = GameObject.Instantiate(PSImpact, other.gameObject.GetComponent<Collider>().ClosestPointOnBounds(this.transform.position), this.transform.rotation, GalaxySpawner.Instance.transform);
                    ps2.transform.localScale = Vector3.one * 2f;

                }
                if (!isLaser)
                {
                    Destroy(other.gameObject);
                }

                if (Energy > 0)
                {

                    Hashtable ht = new Hashtable();
                    ht.Add("Position", this.transform.position);
                    GameManager.Instance.AudioManager.Play("IMPACT_Concrete_Slab_on_Concrete_Slab_Short_Dark_mono", ht);
                    // Float Range makes the low-energy effect likelier as energy falls, about 1 in
                    // 4 at Energy 4.
                    if (UnityEngine.Random.Range(0, Energy) < 1)
                    {
                        Instantiate(PSEnergyLow[UnityEngine.Random.Range(0, PSEnergyLow.Count() - 1)], other.transform.position, this.transform.rotation, this.transform);
                    }
                }
            }
            else if (other.gameObject.CompareTag("Rocket"))
            {
                // A rocket removes a fixed 4 energy and is exploded rather than destroyed.
                Energy -= 4f;
                fromTurret = other.GetComponent<RocketController>().IsTurret;
                playerIndex = other.GetComponent<RocketController>().PlayerIndex;
                Globals.PlayerHUDLeft.AddScore(2f, this.transform.position);

                Hashtable ht = new Hashtable();
                ht.Add("Position", this.transform.position);
                GameManager.Instance.AudioManager.Play("DEMOLISH_Metal_Quick_stereo", ht);

                other.gameObject.GetComponent<RocketController>().Explode();
            }
            else if (other.gameObject.CompareTag("EnemyBullet"))
            {
                // Enemy bullets are absorbed without damaging the asteroid.
                Destroy(other.gameObject);
            }

            if (Energy <= 0f)
            {
                // The hit object's position is passed so the fracture starts from the impact
                // point.
                Die(other.transform.position, playerIndex, fromTurret);
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!IsDead)
        {
            int playerIndex = -1;
            if (collision.gameObject.CompareTag("Player") || collision.gameObject.CompareTag("PlayerSatelite"))
            {
                PlayerControl player = collision.gameObject.GetComponent<PlayerControl>();
                SateliteController satelite = null;
                if (player != null)
                {
                    // Contact damage is scaled by deltaTime, so it only adds up while contact
                    // repeats over several frames.
                    Energy -= Time.deltaTime * 800;

                    playerIndex = player.PlayerIndex;
                } else
                {
                    satelite = collision.gameObject.GetComponent<SateliteController>();
                    if (satelite != null)
                    {
                        Energy -= Time.deltaTime * 500;

                        playerIndex = satelite.PlayerIndex;
                    }
                }

                if (Energy > 0)
                {
                    // Each contact gets two effects, one parented to the asteroid and one to the
                    // other body, so each moves with its own object.
                    foreach (ContactPoint ct in collision.contacts)
                    {
                        GameObject ps = Instantiate(PSImpact, ct.point, this.transform.rotation, this.transform);
                        var ps2 = Instantiate(PSImpact, ct.point, this.transform.rotation, collision.transform);
                        float s = UnityEngine.Random.Range(1.5f, 2.5f);
                        ps.transform.localScale = new Vector3(s, s, s);
                        ps2.transform.localScale = new Vector3(s, s, s);
                    }

                    Hashtable ht = new Hashtable();
                    ht.Add("Position", collision.transform.position);
                    GameManager.Instance.AudioManager.Play("DEMOLISH_Metal_Quick_stereo", ht);
                    if (UnityEngine.Random.Range(0, Energy) == 0)
                    {
                        Instantiate(PSEnergyLow[UnityEngine.Random.Range(0, PSEnergyLow.Count() - 1)], collision.contacts[0].point, this.transform.rotation, this.transform);
                    }
                }

                if (player != null)
                {
                    // The player or satellite takes 250 damage per second of contact whether or
                    // not the asteroid survived.
                    player.Hit(Time.deltaTime * 250, this.gameObject);
                } else if (satelite != null)
                {
                    satelite.Hit(Time.deltaTime * 250, this.gameObject);
                }
            } else if (collision.gameObject.CompareTag("Enemy"))
            {
                Energy -= Time.deltaTime * 100;

                if (Energy > 0)
                {
                    Hashtable ht = new Hashtable();
                    ht.Add("Position", collision.transform.position);
                    GameManager.Instance.AudioManager.Play("IMPACT_Concrete_Slab_on_Concrete_Slab_Short_Dark_mono", ht);
                }

                foreach (ContactPoint ct in collision.contacts)
                {
                    GameObject ps = Instantiate(PSImpact, ct.point, this.transform.rotation, this.transform);
                    var ps2 = Instantiate(PSImpact, ct.point, this.transform.rotation, collision.transform);
                    float s = UnityEngine.Random.Range(1.5f, 2.5f);
                    ps.transform.localScale = new Vector3(s, s, s);
                    ps2.transform.localScale = new Vector3(s, s, s);
                }

                // The lower of two colliding asteroids speeds up by 0.2, which helps them
                // separate.
                if (this.transform.position.y < collision.transform.position.y)
                {
                    yPlus += 0.2f;
                }
            }

            if (Energy <= 0f)
            {
                // Collision kills never count as turret kills.
                Die(collision.transform.position, playerIndex, false);
            }
        }
    }

    void Die(Vector3 position, int playerIndex, bool fromTurret)
    {
        if (!IsDead)
        {
            // Statistics, scores and IsDead change only outside the menu state. Effects, fracture
            // and drops below run in every state.
            if (GameManager.Instance.State != GameManager.States.MenuGame)
            {
                Globals.IncPlayerNotHitCombo();
                Globals.ComboDestroyP1++;

                Globals.EnemyDestroyed++;
                IsDead = true;
                Globals.DestroyedEnemiesCount++;
                Globals.ProgEnemies++;

                if (playerIndex > -1)
                {
                    // The index is remapped through SetPlayerIndex before it is used on Players.
                    // Day and week counters are always credited to player 0.
                    playerIndex = Globals.SetPlayerIndex(playerIndex);

                    Globals.PlayerHUDLeft.AddScore(Score, this.transform.position);
                    Globals.Players[playerIndex].TempAsteroidsDestroyed++;

                    if (Globals.LevelIndex > 0)
                    {
                        Globals.Players[playerIndex].AsteroidsDestroyed++;
                        Globals.Players[0].DayAsteroidsDestroyed++;
                        Globals.Players[0].WeekAsteroidsDestroyed++;
                    }
                }

                Globals.QuestOfDayPanel.GetComponent<QuestOfThe>().CheckQuestsForInfo(true);
            }

            Hashtable ht = new Hashtable();
            ht.Add("Position", this.transform.position);
            GameManager.Instance.AudioManager.Play("EXPLOSION_Medium_Bright_Kickback_stereo", ht);

            ExplosionsManager.Instance.Explode(this.gameObject, IsSand ? ExplosionsManager.ExplosionTypes.AsteroidsSand : ExplosionsManager.ExplosionTypes.AsteroidsStone, false, DyingPartParticle);

            this.GetComponent<Fracture>().FractureObject(position, this.transform.localScale, IsSand ? SandMaterial : null);

            if (playerIndex > -1 && !fromTurret)
            {
                // Sand asteroids drop only if their first drop entry is set to 100 percent or a 1
                // in 3 roll passes. Stone asteroids always try.
                if (!IsSand || GetComponent<ItemDropManager>().DropItems[0].DropInPercent == 100 || UnityEngine.Random.Range(0, 3) == 0)
                {
                    // At most one power-up per level, with a 1 in 32 chance per eligible kill;
                    // otherwise the regular drop table is used.
                    if (UnityEngine.Random.Range(0, 32) == 0 && !Globals.LevelSpawnedPowerup)
                    {
                        Globals.LevelSpawnedPowerup = true;
                        ItemManager.Instance.SpawnItem(ItemManager.ItemTypes.PowerUp, transform.position);
                    }
                    else
                    {
                        GetComponent<ItemDropManager>().DoDropItem(this.transform.position, _asterIndex, _bornIndex);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Damage entry point for other code. With the default index -1, the kill earns no score, stats
    /// credit or item drop.
    /// </summary>
    internal void ReduceEnergy(float amount, Vector3 position, int playerIndex = -1, bool fromTurret = false)
    {
        Energy -= amount;

        if (Energy <= 0f)
        {
            Die(position, playerIndex, fromTurret);
        }
    }
}
