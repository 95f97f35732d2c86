/*
 * Moves a projectile each frame along one of several paths, may steer it toward Target for its
 * first half second, and pulls it onto the play plane. It destroys the projectile once it is off
 * screen or too old, and counts that as a miss for combos. Start sets speed, rotation, direction
 * and light. Init2dBullet switches to straight world-space travel toward a target. Freeze and the
 * game pause both stop movement and ageing.
 */
using System;
using UnityEngine;

public class BulletController : MonoBehaviour
{
  public float Hurt = 1;
  public bool IsPlayer = false;
  public bool IsTurret = false;
  public bool IsSlow = false;
  public bool IsRandomRotation = false;
  public bool IsComboRelevant = false;
  public int PlayerIndex = 0;
  public GameObject OwnerGo;
  public Light Light;
  public bool IsForwarding = false;
  public bool Is2d = false;
  public Vector3 TransformVector;
  public GameObject Target;
  public float LifeTime = 0;
  public bool IsHeavy;
  float speed = 32;
  private bool _freeze;

  // Start is called before the first frame update
  void Start()
  {
    // 32 units per second, or 12 for slow bullets. Player bullets get 1.25 times this, so 40.
    speed = 32;
    if (IsSlow)
    {
      speed = 12;
    }

    if (IsRandomRotation)
    {
      if (Globals.Players[0].RandomGameplay)
      {
        transform.rotation = UnityEngine.Random.rotationUniform;
      }
      else
      {
        if (Globals.IsSideScroller)
        {
          // The angle is the spawner's elapsed time times 100 degrees, so bullets fired at
          // different moments leave at different angles.
          transform.rotation = Quaternion.Euler(180, GalaxySpawner.Instance._elapsedTime * 100f, 0);
        }
        else
        {
          transform.rotation = Quaternion.Euler(0, 0, GalaxySpawner.Instance._elapsedTime * 100f);
        }
      }
    }
    if (IsForwarding)
    {
      if (Globals.IsSideScroller)
      {
        // Translate works in local space, so this direction follows the bullet's own rotation.
        TransformVector = Vector3.back;
      }
      else
      {
        TransformVector = Vector3.right;
      }
    }
    // Check for Light child
    if (Light == null)
    {
      Light = GetComponent<Light>();
    }
    if (Light == null)
    {
      Light = GetComponentInChildren<Light>();
    }
    if (Light != null)
    {
      Light.enabled = Globals.ShootLights;
      if (Globals.ShootLights)
      {
        // Range is 16 above quality level 2, otherwise 12.
        if (Globals.QualityLevel>2)
        {
          Light.range = 16;
        }
        else
        {
          Light.range = 12;
        }
      }
    }
  }

  internal void Freeze()
  {
    _freeze = true;
  }

  // Update is called once per frame
  void Update()
  {
    // LifeTime also stops, so the lifetime limits count only unpaused, unfrozen time.
    if (GameManager.Instance._isPaused || _freeze)
    {
      return;
    }

    LifeTime += Time.deltaTime;
    if (Is2d)
    {
      // dir2dRot is not normalised, so speed grows with the distance captured in Init2dBullet. At
      // 12 units it moves at 32 units per second; at 24 units, 64.
      transform.position += dir2dRot * Time.deltaTime * speed / 12f;
    }
    else if (IsForwarding)
    {
      transform.Translate(TransformVector * Time.deltaTime * speed);
    }
    else if (IsPlayer)
    {
      transform.Translate(UnityEngine.Vector3.right * Time.deltaTime * speed * 1.25f);
    }
    else
    {
      transform.Translate(UnityEngine.Vector3.right * Time.deltaTime * speed);
    }
    // Turning happens only in the first 0.5 s. The -90 degree yaw points the local right axis,
    // along which the bullet travels, at the target.
    if (Target != null)
    {
      if (LifeTime < .5f)
      {
        var relativePos = (Target.transform.position - transform.position);
        if (IsPlayer)
        {
          transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(relativePos) * Quaternion.Euler(0, -90, 0), Time.deltaTime * 2.5f);
        }
        else
        {
          transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(relativePos) * Quaternion.Euler(0, -90, 0), Time.deltaTime * 2f);
        }
      }
    }

    // After 0.4 s the bullet is snapped to x = 0 in side-scroller mode or to y = 0 otherwise.
    if (LifeTime > .4f)
    {
      if (Globals.IsSideScroller)
      {
        if (transform.position.x != 0)
        {
          if (transform.position.x != 0)
          {
            transform.position = new Vector3(0, transform.position.y, transform.position.z);
          }
        }
      }
      else
      {
        if (transform.position.y != 0)
        {
          if (transform.position.y != 0)
          {
            transform.position = new Vector3(transform.position.x, 0, transform.position.z);
          }
        }
      }
    }

    // Limits are 3 s, or 6 s for slow bullets. Reaching one of them or leaving the screen breaks
    // the owner's combo; Explode does not.
    if (!GalaxySpawner.Instance.InScreen(transform.position) || (LifeTime > 3 && IsSlow == false) || (LifeTime > 6 && IsSlow == true))
    {
      Destroy(gameObject);
      // Combo
      Globals.IncPlayerNotHitCombo();
      if (PlayerIndex == 0 && IsComboRelevant)
      {
        Globals.ComboBulletsP1 = 0;
        Globals.PlayerHUDLeft.CheckCombos();
      }
      else if (PlayerIndex == 1 && IsComboRelevant)
      {
        Globals.ComboBulletsP2 = 0;
        Globals.PlayerHUDRight.CheckCombos();
      }
    }
  }

  public void Explode()
  {
    // Disabling the collider first stops further hits before the deferred Destroy takes effect.
    TurnOffCollider();
    Destroy(gameObject);
  }

  internal void TurnOffCollider()
  {
    if (GetComponent<Collider>() != null)
    {
      GetComponent<Collider>().enabled = false;
    }
  }
  Vector3 dir2dRot;
  /// <summary>
  /// When called at spawn time, LifeTime is 0, so the sine offset is zero and the bullet heads
  /// straight at the target.
  /// </summary>
  internal void Init2dBullet(GameObject targetGO)
  {
    Is2d = true;

    if (Globals.IsSideScroller)
    {
      dir2dRot = (targetGO.transform.position + (UnityEngine.Vector3.right * 10f * Mathf.Sin(LifeTime))) - transform.position;
    }
    else { dir2dRot = (targetGO.transform.position + (UnityEngine.Vector3.up * 10f * Mathf.Sin(LifeTime))) - transform.position; }
  }
}
