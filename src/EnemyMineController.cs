/*
 * Runs a homing mine enemy that drifts down the play field, changes its motion at random each
 * second, chases a nearby player and is destroyed on contact, on being hit, when its fuse runs out
 * or when it leaves the field. Start counts the mine into the level, sets up audio and rigidbody
 * constraints, picks random speeds and starts the Randomizer coroutine, while Init records birth
 * order and can attach a spotlight. Update applies the movement flags that Randomizer toggles,
 * runs the fuse, chases, despawns and fires. Every collision and trigger path leads into
 * ReduceEnergy, where the _isdead flag makes the death sequence (counters, sound, explosion,
 * score, item drop, quest check, destroy) run only once.
 */
using Assets.Scripts;
using System;
using System.Collections;
using UnityEngine;

public class EnemyMineController : MonoBehaviour
{
    public AudioSource AudioSourceImpact;
    public AudioSource AudioSourceShoot;

    public AudioClip SFXHit;
    public AudioClip SFXExplosion;
    public AudioClip SFXHitPlayer;
    public AudioClip SFXBaseShot;
    public AudioClip SFXBaseMovement;

    public GameObject Bullet;
    public GameObject PSImpact;

    public GameObject FlashLightPrefab;
    public Vector3 FlashLightPosition;
    public Vector3 FlashLightRotation;
    public Color FlashLightColor = Color.yellow;
    public int FlashLightAngle;

    /// <summary>
    /// Milliseconds between shots, measured against wall-clock DateTime.Now rather than game time,
    /// so a Time.timeScale change does not slow it.
    /// </summary>
    public int ShootDelay = 250;
    public int ExplodeDamage = 3;
    /// <summary>
    /// Both speeds are overwritten with random values in Start, so values set in the inspector do
    /// not survive.
    /// </summary>
    public float YPlus = 0;
    public float XPlus = 0;

    /// <summary>
    /// World-unit distance at which the mine starts homing on a player and starts its fuse.
    /// </summary>
    public int Range = 8;

    /// <summary>
    /// CanStand lets Randomizer toggle _movingDown off and on, so the mine can stop its descent and
    /// hover.
    /// </summary>
    public bool CanStand;
    public bool CanShoot;
    public bool CanMoveUp;
    /// <summary>
    /// Starts true; Update only reads _movingUp while this is false, because of the else-if.
    /// </summary>
    private bool _movingDown = true;
    private bool _movingSideways;
    private bool _movingUp;

    private SkinnedMeshRenderer _skinedMeshRenderer;
    private Rigidbody _rigidbody;

    /// <summary>
    /// Set on the first ReduceEnergy call so that a second hit in the same frame, before Destroy
    /// takes effect at frame end, does not repeat the death effects.
    /// </summary>
    bool _isdead;
    bool _doShoot;
    bool _animStarted;
    float _animFrame;
    /// <summary>
    /// Starts at DateTime.MinValue, so the first shot fires with no wait.
    /// </summary>
    DateTime _lastShot;

    /// <summary>
    /// Both indices are passed to the item drop manager when the mine dies.
    /// </summary>
    private int _enemyIndex;
    private int _bornIndex;

    // Start is called before the first frame update
    void Start()
    {
        // Adds the mine to the level's enemy count; no decrement is done in this class.
        Globals.LevelEnemies++;

        Globals.ConfigureAudioSource(AudioSourceImpact, Globals.MixingType.Combat);
        Globals.ConfigureAudioSource(AudioSourceShoot, Globals.MixingType.Combat);

        _skinedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
        _rigidbody = GetComponent<Rigidbody>();
        // Side-scroller mode freezes X movement, and top-down mode freezes Y movement and Y
        // rotation, keeping the mine in the plane of play.
        if (Globals.IsSideScroller)
        {
            _rigidbody.constraints = RigidbodyConstraints.FreezePositionX;
        }
        else
        {
            _rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationY;
        }
        // For example XPlus 1.5 drifts right and -1.5 drifts left, and YPlus 4.5 descends at 4.5
        // units per second.
        XPlus = UnityEngine.Random.Range(-2f, 2f);
        YPlus = UnityEngine.Random.Range(4f, 5f);

        StartCoroutine(Randomizer());
    }

    public void Init(int enemyIndex)
    {
        // Captured before the increment, so the first mine born gets 0 and the next gets 1.
        _bornIndex = Globals.EnemyCountBorn;

        Globals.EnemyCountBorn++;
        _enemyIndex = enemyIndex;
        
        if (FlashLightAngle > 0)
        {
            if (FlashLightPrefab != null)
            {
                // Instantiate with a parent treats the position as world space, which is why the
                // local position is assigned again below.
                GameObject go = GameObject.Instantiate(FlashLightPrefab, FlashLightPosition, Quaternion.Euler(FlashLightRotation), transform);
                go.GetComponent<Light>().color = FlashLightColor;
                go.GetComponent<Light>().spotAngle = FlashLightAngle;
                go.GetComponent<Light>().range = 6;
                go.GetComponent<Light>().intensity = 2f;
                go.transform.localPosition = FlashLightPosition;
            }
        }

        Globals.SetReflections(gameObject, 1.5f, false);
    }
    

    // Update is called once per frame
    void Update()
    {
        // Exceptions are logged with the class name, and the next frame runs Update again from the
        // top.
        try
        {
            Vector3 vy = Vector3.zero;
            // Downward means moving along -Z and upward along +Z. At YPlus 4.5 and 60 fps that is
            // about 0.075 units per frame.
            if (_movingDown)
            {
                vy = (Vector3.back * YPlus * Time.deltaTime);
            }
            else if (_movingUp)
            {
                vy = (Vector3.forward * YPlus * Time.deltaTime);
            }
            if (_movingSideways)
            {
                // Sin of a small frame time is about equal to it, so this drifts about XPlus units
                // per second along the mine's right axis; at dt 0.016 and XPlus 2 the step is
                // about 0.032.
                Vector3 vx = transform.right * Mathf.Sin(Time.deltaTime) * XPlus;
                vy += vx;
            }

            _rigidbody.MovePosition(transform.position + vy);

            if (_animStarted)
            {
                // Blend shape 0 runs down from 100 at 25 per second; once it has run out (about
                // 4 s after first coming in range) the mine blows itself up with no player credit.
                _skinedMeshRenderer.SetBlendShapeWeight(0, Mathf.Max(0f, 100 - _animFrame));
                _animFrame += (Time.deltaTime * 25);
                if (_animFrame > 100)
                {
                    ReduceEnergy(1, -1);
                }
            }
            // Player two is only checked when player one is null.
            if (Globals.Player != null)
            {
                if (Vector3.Distance(transform.position, Globals.Player.transform.position) < Range)
                {
                    _animStarted = true;
                    Vector3 dir = Globals.Player.transform.position - transform.position;
                    // The force grows with distance: at 6 units away it is 12.6. The velocity
                    // clamp keeps the chase at 4.5 units per second or less.
                    _rigidbody.AddForce(2.1f * dir);
                    _rigidbody.velocity = Vector3.ClampMagnitude(_rigidbody.velocity, 4.5f);

                    // A source whose time is 0 is treated as idle, so the movement sound is not
                    // restarted while it plays.
                    if (AudioSourceImpact.time == 0)
                    {
                        PlaySFXImpact(SFXBaseMovement);
                    }

                    // Within 1.5 units the mine damages the player and destroys itself directly,
                    // skipping ReduceEnergy, so no kill counters, score or drops apply.
                    if (Vector3.Distance(transform.position, Globals.Player.transform.position) < 1.5)
                    {
                        Globals.PlayerHUDLeft.ReduceEnergy(ExplodeDamage);
                        ExplosionsManager.Instance.Explode(gameObject, ExplosionsManager.ExplosionTypes.Mine);
                        GameObject.Destroy(gameObject);
                        Globals.ComboDestroyP1 = 0;
                    }
                }

            }
            else if (Globals.Player2 != null)
            {
                if (Vector3.Distance(transform.position, Globals.Player2.transform.position) < Range)
                {
                    _animStarted = true;
                    Vector3 dir = Globals.Player2.transform.position - transform.position;
                    _rigidbody.AddForce(2.4f * dir);

                    if (Vector3.Distance(transform.position, Globals.Player2.transform.position) < 1.5)
                    {
                        Globals.PlayerHUDRight.ReduceEnergy(ExplodeDamage);
                        ExplosionsManager.Instance.Explode(gameObject, ExplosionsManager.ExplosionTypes.Mine);

                        GameObject.Destroy(gameObject);
                        Globals.ComboDestroyP1 = 0;
                    }
                }
            }


            // A mine that passes the bottom edge counts as passed rather than destroyed. It resets
            // the destroy combo, adds to the not-hit combo and adds to player one's passed-mine
            // count.
            if (!Globals.IsSideScroller)
            {
                if (transform.position.z < -Globals.ZMax - 1.0f)
                {
                    Globals.ComboDestroyP1 = 0;
                    Globals.IncPlayerNotHitCombo();
                    Globals.Players[0].DayPassedEnemyMines++;
                    GameObject.Destroy(gameObject);
                }
            }
            else
            {
                if (transform.position.z < -Globals.XMax - 3.0f)
                {
                    Globals.ComboDestroyP1 = 0;
                    Globals.IncPlayerNotHitCombo();
                    Globals.Players[0].DayPassedEnemyMines++;
                    GameObject.Destroy(gameObject);
                }
            }

            // Fires when Randomizer has turned _doShoot on, or at any time once the mine has
            // stopped descending and CanShoot is set.
            if (_doShoot || (!_movingDown && CanShoot))
            {
                // With ShootDelay 250 the mine fires at most four shots per second.
                if (DateTime.Now - _lastShot > TimeSpan.FromMilliseconds(ShootDelay))
                {
                    _lastShot = DateTime.Now;
                    PlaySFXShoot(SFXBaseShot);
                    // The bullet spawns 2 units below the mine and is parented to the spawner, not
                    // the mine, so it outlives the mine.
                    GameObject.Instantiate(Bullet, transform.position + (Vector3.down * 2), Quaternion.identity, GalaxySpawner.Instance.transform);
                }
            }
            
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Error in EnemyMineController Update: "+ex);
        }
    }

    /// <summary>
    /// Each second draws one number from 0 to 9 that every check shares. Sideways toggles on 0–2
    /// (30%) when XPlus is nonzero, the stand and move-up toggles on 0–1 (20%), and shooting on 8–9
    /// (20%), each only while z is below 9.
    /// </summary>
    IEnumerator Randomizer()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            int rand = UnityEngine.Random.Range(0, 10);
            if (XPlus != 0 && rand < 3)
            {
                _movingSideways = !_movingSideways;
            }
            if (CanStand && Globals.Player != null)
            {
                if (transform.position.z > (Globals.Player?.transform.position.z ?? 0) && transform.position.z < 9 && rand < 2)
                {
                    _movingDown = !_movingDown;
                }
            }
            // Clearing _movingDown lets Update's else-if pick upward movement.
            if (CanMoveUp && transform.position.z < 9 && rand < 2)
            {
                _movingUp = !_movingUp;
                _movingDown = false;
            }
            if (CanShoot)
            {
                // With player one null the lifted comparison is false, so shooting is never
                // toggled without player one.
                if (transform.position.z > Globals.Player?.transform.position.z)
                {
                    if (transform.position.z < 9)
                    {
                        if (rand > 7)
                        {
                            _doShoot = !_doShoot;
                        }
                    }
                }
            }


        }

    }

    /// <summary>
    /// Starts the clip only when the source is idle; a request made while another sound plays is
    /// dropped rather than cutting it off.
    /// </summary>
    private void PlaySFXImpact(AudioClip sfx)
    {
        if (AudioSourceImpact.time == 0)
        {
            AudioSourceImpact.clip = sfx;
            AudioSourceImpact.loop = false;
            AudioSourceImpact.Play();
        }
    }
    public void PlaySFXShoot(AudioClip sfx)
    {
        if (AudioSourceShoot.time == 0)
        {
            AudioSourceShoot.clip = sfx;
            AudioSourceShoot.loop = false;
            AudioSourceShoot.Play();
        }
    }
    private void OnCollisionEnter(Collision collision)
    {
        // Because of operator precedence, the satellite tag passes even after death, but
        // ReduceEnergy is guarded, so only the impact particles repeat.
        if ((!_isdead && collision.gameObject.CompareTag("Player")) || collision.gameObject.CompareTag("PlayerSatelite"))
        {
            PlayerControl pc = collision.gameObject.GetComponent<PlayerControl>();
            SateliteController sc = null;
            if (pc != null)
            {
                // The amount does not change the outcome, because any ReduceEnergy call on a live
                // mine destroys it. The index routes score credit.
                ReduceEnergy(5, pc.PlayerIndex);
            }
            else
            {
                sc = collision.gameObject.GetComponent<SateliteController>();
                if (sc != null)
                {
                    ReduceEnergy(5, sc.PlayerIndex);
                }
            }

            foreach (var contact in collision.contacts)
            {
                // Each contact point gets two effects of the same random scale (1.5–2.5), one
                // parented to the mine and one to the other object.
                GameObject go = GameObject.Instantiate(PSImpact, contact.point, transform.rotation, transform);
                GameObject go2 = GameObject.Instantiate(PSImpact, contact.point, transform.rotation, collision.transform);
                float scale = UnityEngine.Random.Range(1.5f, 2.5f);
                go.transform.localScale = new Vector3(scale, scale, scale);
                go2.transform.localScale = new Vector3(scale, scale, scale);
            }
        }
        else if (!_isdead && collision.gameObject.CompareTag("Enemy"))
        {
            // Index -1 marks a kill with no player credit, so no score is added.
            int playerIndex = -1;
            ReduceEnergy(3, playerIndex);

            foreach (var contact in collision.contacts)
            {
                GameObject go = GameObject.Instantiate(PSImpact, contact.point, transform.rotation, transform);
                GameObject go2 = GameObject.Instantiate(PSImpact, contact.point, transform.rotation, collision.transform);
                float scale = UnityEngine.Random.Range(1.5f, 2.5f);
                go.transform.localScale = new Vector3(scale, scale, scale);
                go2.transform.localScale = new Vector3(scale, scale, scale);
            }
        }
    }


    private void OnTriggerEnter(Collider other)
    {

        // Plays for every trigger that enters, including ones that do not damage the mine.
        PlaySFXImpact(SFXHit);

        if (other.gameObject.CompareTag("PlayerBullet"))
        {
            int playerIndex;
            // GetComponentInParent checks the object itself first, so reading from it covers both
            // tests. The early return leaves the laser object alive.
            if (other.gameObject.GetComponent<LaserController>() != null || other.gameObject.GetComponentInParent<LaserController>() != null)
            {
                playerIndex = other.gameObject.GetComponentInParent<LaserController>().PlayerIndex;
                ReduceEnergy(Time.deltaTime * 500, playerIndex);
                return;
            }
            else
            {
                playerIndex = other.GetComponent<BulletController>().PlayerIndex;
                // Bullet hits add to the combo counter of player 0 or player 1.
                if (playerIndex == 0)
                {
                    Globals.ComboBulletsP1++;
                }
                else if (playerIndex == 1)
                {
                    Globals.ComboBulletsP2++;
                }
            }

            ReduceEnergy(1, playerIndex);
            Destroy(other.gameObject);
        }
        else if (other.gameObject.CompareTag("Rocket"))
        {
            int playerIndex = other.GetComponent<RocketController>().PlayerIndex;
            ReduceEnergy(4, playerIndex);
            Destroy(other.gameObject);
        }
        else if (other.gameObject.CompareTag("TerrainMesh") || other.gameObject.CompareTag("Building"))
        {
            // Hitting terrain or a building destroys the mine with no player credit.
            ReduceEnergy(10, -1);
        }

    }

    /// <summary>
    /// Runs the whole death sequence once, whatever the amount. An index of -1 means no player
    /// earned the kill.
    /// </summary>
    internal void ReduceEnergy(float amount, int index)
    {
        if (!_isdead)
        {
            Globals.IncPlayerNotHitCombo();
            Globals.ComboDestroyP1++;
            // EnemyDestroyed is counted only when LevelIndex is above 0, while ProgEnemies is
            // always counted.
            if (Globals.LevelIndex > 0)
            {
                Globals.EnemyDestroyed++;
            }
            Globals.ProgEnemies++;
            _isdead = true;

            Hashtable eventData = new Hashtable();
            eventData.Add("Position", transform.position);
            GameManager.Instance.AudioManager.Play("EXPLOSION_Medium_Bright_Kickback_stereo", eventData);

            ExplosionsManager.Instance.Explode(gameObject, ExplosionsManager.ExplosionTypes.Mine);

            Globals.ExplodeWithForceAndDamage(transform, index);

            if (index > -1)
            {
                // Any non-negative index awards 10 points at the mine's position through the left
                // HUD.
                Globals.PlayerHUDLeft.AddScore(10, transform.position);
            }

            
            if (GetComponent<ItemDropManager>() != null)
            {
                // One chance in eight of a power-up, and only if none has spawned this level; the
                // flag then blocks more from this path. Otherwise the drop manager decides what
                // falls.
                if (UnityEngine.Random.Range(0, 8) == 0 && !Globals.LevelSpawnedPowerup)
                {
                    Globals.LevelSpawnedPowerup = true;
                    ItemManager.Instance.SpawnItem(ItemManager.ItemTypes.PowerUp, transform.position);
                }
                else
                {
                    GetComponent<ItemDropManager>().DoDropItem(transform.position, _enemyIndex, _bornIndex);
                }
            }

            // The quest check runs before Destroy, while the mine's state is still current.
            Globals.QuestOfDayPanel.GetComponent<QuestOfThe>().CheckQuestsForInfo(true);
            GameObject.Destroy(gameObject);
        }
    }
}
