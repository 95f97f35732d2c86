/*
 * Drives a segmented worm enemy. The head steers in random axis directions, fires on a timer and
 * leads seven spawned body parts that share one FollowEnTrail, while every segment takes damage
 * and dies on its own. Init(true) on a head builds the body and calls Init(false) on each part.
 * Trigger and collision callbacks feed damage into ReduceEnergy, which calls Die once Energy
 * reaches zero. IsDead then blocks further hits, and Update shrinks the dying segment until the
 * delayed Destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class SpacewormController : MonoBehaviour 
{
  #region public
  public AudioSource AudioSourceImpact;
  public AudioSource AudioSourceShoot;
  public AudioClip SFXHit;
  public AudioClip SFXHitPlayer;
  public AudioClip SFXBaseShot;
  public AudioClip SFXMine;
  public AudioClip SFXThrust;
  public GameObject Previous;
  public GameObject Bullet;
  public GameObject EnemyMine;
  public GameObject PSExplosion;
  public GameObject PSExplosionHead;
  public GameObject PSImpact;
  public GameObject DyingPartParticle;
  public List<Movable> Movables;
  public WeaponManager WeaponManager;  
  public bool IsDead = false;
  public bool IsHead = false;
  public Vector3 Direction = Vector3.zero;

  public float Energy = 4f;
  public float MaxEnergy = 4f;
  public string ShipName = "Spaceworm";
  public int ShootDelay = 250;
  /// <summary>
  /// Milliseconds between head volleys, measured against wall-clock DateTime.Now. A value of 0 or 1
  /// also adds a Gatling volley.
  /// </summary>
  public int ShootPause = 1500;
  public float Speed = 2000f;
  #endregion

  #region private
  private Rigidbody _rigidbody;
  /// <summary>
  /// Starts at DateTime's default value, so the first eligible Update fires at once.
  /// </summary>
  private DateTime _lastShootTurned;
  private float _lifeTime = 0f;
  private float _lifeTimeOverall = 0f;
  /// <summary>
  /// Seconds between the head's steering decisions.
  /// </summary>
  private float _lifeTimeDirectionChange = 1.5f;
  private bool _paused = false;
  #endregion

  #region SFX
  public string SFXDieName = "Explode500";

  public FollowEnTrail Fet;
  public GameObject WormPartPrefab;
  #endregion
  /// <summary>
  /// Set by Freeze. It stops all Update work for this segment, and nothing here clears it again.
  /// </summary>
  private bool _freeze = false;

  private void Start()
  {
    // Runs for every segment, so the head and each body part all add to the level's enemy count.
    Globals.LevelEnemies++;

    Globals.ConfigureAudioSource(AudioSourceImpact
    , Globals.MixingType.Combat);

    Globals.ConfigureAudioSource(AudioSourceShoot
    , Globals.MixingType.Combat);

    // Falls back to a rigidbody on a child when the segment root has none.
    _rigidbody = GetComponent<Rigidbody>();
    if (_rigidbody == null)
    {
      _rigidbody = GetComponentInChildren<Rigidbody>();
    }

    // Assigning constraints replaces any earlier ones, locking Y in side-scroller mode and Z
    // otherwise.
    if (Globals.IsSideScroller)
    {
      _rigidbody.constraints = RigidbodyConstraints.FreezePositionY;
    }else 
    {
      _rigidbody.constraints = RigidbodyConstraints.FreezePositionZ;
    }
  }

  public void Init(bool isHead)
  {
    // The rigidbody is fetched here too, because a body part's Init runs straight after
    // Instantiate, before its Start.
    _rigidbody = GetComponent<Rigidbody>();
    if (_rigidbody == null)
    {
      _rigidbody = GetComponentInChildren<Rigidbody>();
    }

    this.IsHead = isHead;
    if (IsHead)
    {            
      // The head starts drifting along -Z at a quarter of a unit per step.
      this.Direction = Vector3.back / 4f;
      
      // One trail is created per head, and every body part receives this same reference.
      Fet = FollowEnTrail.Create(transform);

      transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
      // Spawns seven parts, each one unit further along +Z than the previous one, all parented
      // under the GalaxySpawner instance.
      for (int p = 0; p < 7; p++)
      {
        int around = (1 + p);
        float dist = 5f;
        Transform newP = Instantiate(WormPartPrefab
        , transform.position + Vector3.forward * (p + 1), Quaternion.identity, GalaxySpawner.Instance.transform).transform;
        newP.localScale = new Vector3(1.25f, 1.25f, 1.25f);
        newP.GetComponent<SpacewormController>().Fet = Fet;
        // Init(false) skips this loop, so body parts never spawn parts of their own.
        newP.GetComponent<SpacewormController>().Init(false);
        // The follow distance grows linearly with p: 5*(p+1)/4, so p=0 gives 1.25 and p=6 gives
        // 8.75.
        Fet.AddDistanceClient(newP, (dist * around) / 4f);
      }
    }else 
    {
      _rigidbody.mass = 0f;
    }
  }

  internal void Freeze()
  {
    _freeze = true;
  }

  private void Update()
  {
    try 
    {
      // Pause or freeze skips the whole frame, including the timers, shooting and movement.
      if (GameManager.Instance._isPaused || _freeze)
      {
        return;
      }

      // _lifeTime times the next steering decision. _lifeTimeOverall is never reset; it gates
      // forward moves and sets the shot rotation.
      _lifeTime += Time.deltaTime;
      _lifeTimeOverall += Time.deltaTime;
      if (_lifeTime > _lifeTimeDirectionChange)
      {
        _lifeTime = 0f;
        if (IsHead)
        {                    
          if (Globals.IsSideScroller)
          {
            // Random.Range with ints excludes the upper bound, so choose is 0 to 3. Crossing a
            // bound forces its branch, but each branch is refused while the head moves the
            // opposite way, and the branches are tested in order.
            int choose = UnityEngine.Random.Range(0, 4);
            if ((choose == 0
            || (transform.position.y > Globals.ZMax))
            && Direction != Vector3.up) // not again to up
            {
              Direction = Vector3.down;
            }else 
            if ((choose == 1 || (transform.position.y < -Globals.ZMax))
            && Direction != Vector3.down) // not again to down              
            { 
              Direction = Vector3.up;
            }else 
            if (_lifeTimeOverall > 5f && choose == 2
            && Direction.z >= 0f)
            {              
              Direction = Vector3.forward;
            }else 
            if ((choose == 3 || (transform.position.z > -Globals.XMax))
            && Direction != Vector3.forward) // not again to left
            {
              Direction = Vector3.back / 2f;
            }else 
            {
              // No branch applied, so the next attempt comes after 1 second instead of 1.5.
              _lifeTime = 0.5f;
            }
          }else 
          {
            // Same scheme on the X axis: right for choose 0 or past -XMax, left for choose 1 or
            // past XMax, then forward, then back.
            int choose = UnityEngine.Random.Range(0, 4);
            if ((choose == 0
            || (transform.position.x < -Globals.XMax))
            && Direction != Vector3.left) // not again to left
            {
              Direction = Vector3.right;
            }else 
            if ((choose == 1 || (transform.position.x > Globals.XMax))
            && Direction != Vector3.right) // not again to right              
            { 
              Direction = Vector3.left;
            }else 
            if (_lifeTimeOverall > 5f && choose == 2
            && Direction.z >= 0f)
            {              
              Direction = Vector3.forward;
            }else 
            if ((choose == 3 || (transform.position.z > -Globals.ZMax))
            && Direction != Vector3.forward) // not again to forward
            {
              Direction = Vector3.back / 2f;
            }else 
            {
              _lifeTime = 0.5f;
            }
          }
        }
      }

      if (IsDead)
      {
        // The dying segment shrinks by deltaTime/2 of its size each frame, e.g. about 0.83% per
        // frame at 60 fps, until Die's 2-second Destroy removes it.
        transform.localScale *= (1f - (Time.deltaTime / 2f));
      }else 
      {    
        if (! Globals.IsSideScroller)
        {
          // A segment more than 5 units past the rear bound is removed without a kill, and the
          // destroy combo resets.
          if (transform.position.z < (-Globals.ZMax) - 5f)
          {
            Globals.ComboDestroyP1 = 0;
            Globals.IncPlayerNotHitCombo();
            Destroy(gameObject);
          }   
        }else 
        {
          if (transform.position.z < (-Globals.XMax) - 5f)
          {
            Globals.ComboDestroyP1 = 0;
            Globals.IncPlayerNotHitCombo();
            Destroy(gameObject);
          }      
        }   

        if (IsHead)
        {
          // Elapsed wall-clock time is compared with ShootPause, e.g. 1500 ms between volleys.
          if (DateTime.Now - _lastShootTurned > TimeSpan.FromMilliseconds(ShootPause))
          {
            _lastShootTurned = DateTime.Now;

            PlaySFXShoot(SFXBaseShot);

            // xRotation grows by 16 per second of life, e.g. 32 after two seconds.
            StartCoroutine(WeaponManager.
            Shoot(target: true, 
            false, 0, 0, 1f, null, null, false, weaponType: Globals.WeaponTypes.Default, xRotation: _lifeTimeOverall * 16f));
            if(ShootPause < 2)
            {
              StartCoroutine(WeaponManager.
              Shoot(target: true, 
              false, 0, 0, 1f, null, null, false, weaponType: Globals.WeaponTypes.Gatling, 0f));
            }
          }
          // Movement is applied per frame, not scaled by deltaTime: Direction/6 plus 1/48 back.
          // With Direction = back/2 the head moves 1/12 + 1/48 = 5/48 along -Z each frame. Body
          // parts have no movement here.
          _rigidbody.MovePosition(transform.position + (Direction / 6f) + (Vector3.back / 48f));
        }
      }
    }catch (Exception ex)
    {
      // The exception is logged and not rethrown, so the next frame runs normally.
      Debug.LogError("Error in EnemyController Update: " + ex.ToString());
    }
  }

  internal void Init(bool noXMove, LevelManager.FlightPattern[] flightPatterns, int shipIndex)
  {
    Globals.EnemyCountBorn++;

    // MaxEnergy follows the scaled Energy, so Die's points use it: 4 × 1.5 gives 6, which a head
    // turns into 24.
    this.Energy *= Globals.DifficultyFactor;
    this.MaxEnergy = this.Energy;
  }

  private void PlaySFXImpact(AudioClip sfx)
  {
    // Plays only when the source's playback position is 0, so a hit during a running clip is
    // dropped rather than restarting it.
    if (AudioSourceImpact.time == 0f)
    {
      AudioSourceImpact.clip = sfx;
      AudioSourceImpact.loop = false;
      AudioSourceImpact.Play();
    }    
  }
  public void PlaySFXShoot(AudioClip sfx)
  {
    if (AudioSourceShoot.time == 0f)
    {
      AudioSourceShoot.clip = sfx;
      AudioSourceShoot.loop = false;
      AudioSourceShoot.Play();
    }    
  }

  void OnTriggerEnter(Collider other)
  {
    // Dead segments ignore every further trigger.
    if (IsDead)
    {
      return;
    }

    // -1 means no player gets credit, and Die then skips per-player stats.
    int playerIndex = -1;
    bool laser = false;

    if (other.gameObject.CompareTag("PlayerBullet") 
    || other.gameObject.CompareTag("Rocket"))
    {            
      if (other.gameObject.CompareTag("PlayerBullet"))
      {
        // A laser found on the collider or a parent drains 500 energy per second of frame time.
        // The laser object is kept, while bullets and rockets are destroyed below.
        if (other.gameObject.GetComponent<LaserController>() != null
        || other.gameObject.GetComponentInParent<LaserController>() != null)
        {
          laser = true;
          playerIndex = other.gameObject.GetComponentInParent<LaserController>().PlayerIndex;          
          ReduceEnergy(Time.deltaTime * 500f, playerIndex);
        }else 
        {
          // A bullet removes 1 energy, scores 1 point and raises its owner's bullet combo (index 0
          // is P1, index 1 is P2).
          playerIndex = other.GetComponent<BulletController>().PlayerIndex;          
          if (playerIndex == 0) Globals.ComboBulletsP1++;
          else if (playerIndex == 1) Globals.ComboBulletsP2++;
          ReduceEnergy(1f, playerIndex);
          Globals.PlayerHUDLeft.AddScore(1f, transform.position);
        }
      }else 
      {
        // A rocket removes 4 energy and scores 3 points.
        playerIndex = 
          other.GetComponent<RocketController>().PlayerIndex;        
        ReduceEnergy(4f, playerIndex);
        Globals.PlayerHUDLeft.AddScore(3f, transform.position);
      }
      
      // The impact effect and sound play only when the hit did not kill. The effect is parented to
      // this segment, so it shrinks along with it.
      if (Energy > 0f)
      {
        if (PSImpact != null)
        {
          GameObject impact = 
          Instantiate(PSImpact, other.transform.position, transform.rotation, parent: transform);
          float scale = UnityEngine.Random.Range(1.2f, 2f);
          impact.transform.localScale = new Vector3(scale, scale, scale);
        }
        PlaySFXImpact(SFXHit);
      }

      if (!laser) Destroy(other.gameObject);
    }else if (! other.gameObject.CompareTag("EnemyBullet"))
    {
      if (other.gameObject.CompareTag("TerrainMesh") 
      || other.gameObject.CompareTag("Building"))
      {     
        // Terrain or a building pushes the segment away along the offset between them and drains 4
        // energy per second, with no credit.
        _rigidbody.AddForce(transform.position - other.transform.position);
        ReduceEnergy(Time.deltaTime * 4, -1);
      }else if (other.gameObject.CompareTag("Player"))
      {
        playerIndex = other.GetComponent<PlayerControl>().PlayerIndex;
        // Player contact drains 1000 energy per second and hits the player for 250 per second of
        // frame time.
        ReduceEnergy(Time.deltaTime * 1000, playerIndex);
        if (Energy > 0f)
        {
          if (PSImpact != null)
          {
            GameObject impact = Instantiate(PSImpact, other.transform.position, transform.rotation, GalaxySpawner.Instance.transform);
            float scale = UnityEngine.Random.Range(1.2f, 2f);
            impact.transform.localScale = new Vector3(scale, scale, scale);
          }          
          AudioSource.PlayClipAtPoint(SFXHitPlayer, transform.position);
        }
        other.gameObject.GetComponent<PlayerControl>().Hit(Time.deltaTime * 250f, this.gameObject);
      } 
    }
    // ReduceEnergy has already run Die at zero, so this call returns at once. The counter still
    // rises here for every segment killed through a trigger.
    if (Energy <= 0f)
    {
      Globals.DestroyedEnemiesCount++;
      Die(playerIndex);
    }
  }

  private void OnCollisionEnter(Collision collision)
  {
    if (IsDead)
    {
      return;
    }

    int playerIndex = -1;

    if (collision.gameObject.CompareTag("Player"))
    {      
      // A Player-tagged object without PlayerControl drains 100 energy per second, with no credit
      // and no hit back.
      if (collision.gameObject.GetComponent<PlayerControl>() != null)
      {
        playerIndex = collision.gameObject.GetComponent<PlayerControl>().PlayerIndex;
        // Collision contact drains 500 energy per second and hits the player for the same rate.
        ReduceEnergy(Time.deltaTime * 500, playerIndex);
        if (Energy > 0f)
        {
          if (PSImpact != null)
          {
            GameObject impact = Instantiate(PSImpact, collision.transform.position, transform.rotation, GalaxySpawner.Instance.transform);
            float scale = UnityEngine.Random.Range(1.2f, 2f);
            impact.transform.localScale = new Vector3(scale, scale, scale);
          }
          AudioSource.PlayClipAtPoint(SFXHitPlayer, transform.position);
        }
        collision.gameObject.GetComponent<PlayerControl>().Hit(Time.deltaTime * 500f, this.gameObject);
      }else 
      {
        ReduceEnergy(Time.deltaTime * 100, -1);
      }
    }

    if (Energy <= 0f)
    {
      Die(playerIndex);
    }
  }

  private void Die(int playerIndex)
  {
    // This guard makes Die act once per segment, although ReduceEnergy and the callbacks can each
    // call it.
    if (IsDead)
    {
      return;
    }

    // Points are MaxEnergy truncated to an int, and a head multiplies them by 4, e.g. 4.8 becomes
    // 4 and then 16.
    int points = (int) this.MaxEnergy;

    if (IsHead)
    {
      points *= 4;
      // Per-player stats rise only for a valid player index, but the destroy combo raised is
      // always ComboDestroyP1.
      if (playerIndex >= 0) 
      {
        Globals.Players[playerIndex].TempEnemiesDestroyed++;
        Globals.Players[playerIndex].EnemiesDestroyed++;        
        Globals.ComboDestroyP1++;
      }
      Globals.IncPlayerNotHitCombo();

      Globals.PlayerHUDLeft.AddScore(points, transform.position);

      Globals.EnemyDestroyed++;
    }else if (this.WeaponManager != null 
    && this.WeaponManager.Weapons != null)
    {
      Globals.PlayerHUDLeft.AddScore(points, transform.position);
      Globals.PlayerHUDLeft.AddScore(this.WeaponManager.Weapons.Count * 2, transform.position);
    }

    // IsDead is set before the effects run, so re-entrant calls return early.
    IsDead = true;

    Hashtable parameters = new Hashtable();
    parameters.Add("Position", transform.position);
    GameManager.Instance.AudioManager.Play(SFXDieName, parameters);

    if (PSExplosion != null)
    {            
      if (IsHead)
      {
        ExplosionsManager.Instance.
          Explode(gameObject, ExplosionsManager.ExplosionTypes.WormHead, intoPieces: true, DyingPartParticle);

        Globals.DestroyedEnemiesCount++;
        Globals.QuestOfDayPanel.GetComponent<Assets.Scripts.QuestOfThe>()
        .CheckQuestsForInfo(true);
      }else 
      {
        ExplosionsManager.Instance.
          Explode(gameObject, ExplosionsManager.ExplosionTypes.WormPart, intoPieces: true, DyingPartParticle);
      }
    }
    // The 2-second delay gives Update time to shrink the dead segment.
    Destroy(gameObject, 2f);
  }
  internal void ReduceEnergy(float amount, int playerIndex)
  {
    // Energy may drop below zero. Any call that leaves it at or below zero reaches Die, which
    // ignores repeats.
    Energy -= amount;
    if (Energy <= 0)
    {
      Die(playerIndex);
    }
  }  
  #region Structs

  /// <summary>
  /// Serializable, so Unity shows and stores Movables entries in the inspector.
  /// </summary>
  [Serializable]
  public struct Movable 
  {
    public GameObject PartGameObject;
    public float AxisX;
    public float AxisY;
    public float AxisZ;
    public float Speed;
  }
  #endregion
}
