/*
 * Keeps a satellite or drone circling its owner object, firing back at it on a timer and losing
 * energy to enemy bullets and rockets. Init seeds the orbit phase and, when hasPhoton is true,
 * attaches a weapon through PlayerCreator, scales Energy and ShootSpeed by the part's level and
 * configures the WeaponManager. Update then places the object on a circle around OwnerGO each
 * frame and fires whenever the shot timer passes ShootSpeed. Both the game pause and Freeze skip
 * Update entirely. Damage flows through Hurt, which spawns an explosion and destroys the object
 * once Energy drops below zero outside the hangar.
 */
using System;
using UnityEngine;

public class SateliteController : MonoBehaviour
{
    public SateliteTypes SateliteType;
    /// <summary>
    /// Distance is the orbit radius and RotationSpeed the angular rate applied to _elapsed; when
    /// Distance is zero or below, Update spins the object in place instead of orbiting.
    /// </summary>
    public float Distance = 4, RotationSpeed = 1.5f;
    public float Energy = 20f;
    /// <summary>
    /// Seconds between shots, so a smaller value fires faster.
    /// </summary>
    public float ShootSpeed = 0.8f;
    public GameObject OwnerGO;
    public GameObject PSSmoke;
    public GameObject CurrentSmoke;
    public GameObject PSExplosion;
    public GameObject BulletPlayer;
    public WeaponManager SatWeaponManager;
    public AudioSource AudioSourceImpact;
    public AudioSource AudioSourceShoot;
    public AudioClip SFXBaseShot;
    public AudioClip SFXImpact;
    public AudioClip SFXImpactBullet;
    public GameObject PSImpactShoot;
    public GameObject PSImpactCollision;

    public int PlayerIndex;
    /// <summary>
    /// Orbit phase time; the value passed to Init sets the starting angle on the circle.
    /// </summary>
    private float _elapsed;
    private float _shootElapsed;
    private bool _freeze;

    void Start()
    {
        Globals.ConfigureAudioSource(AudioSourceImpact, Globals.MixingType.Combat);
        Globals.ConfigureAudioSource(AudioSourceShoot, Globals.MixingType.Combat);
    }

    public void Init(int playerIndex, float elapsed, bool hasPhoton, int satId, int weaponId = -1)
    {
        _elapsed = elapsed;
        Globals.SetReflections(gameObject, 1.5f, false);
        if (hasPhoton)
        {
            SatWeaponManager = GetComponent<WeaponManager>();
            var weaponGO = PlayerCreator.instance.AttachWeapon(gameObject, weaponId);
            // Damage bonus is 4 plus the DamageUpdate of the left-equipment slot matching
            // weaponId.
            var damageUpdate = 4f + PlayerCreator.instance.EquipmentLeft[PlayerCreator.instance.GetSlotIndexById(weaponId)].DamageUpdate;
            SatWeaponManager.AddWeapon(weaponGO, PlayerCreator.instance.WeaponsBig[PlayerCreator.instance.GetSlotIndexById(weaponId)].WeaponType, false, damageUpdate,
                weaponId);
            SatWeaponManager.Bullet = BulletPlayer;
            SatWeaponManager.BulletGatling = BulletPlayer;
            SatWeaponManager.PlayerIndex = playerIndex;
            // The weapon type passed to AddWeapon is replaced with Default on the first weapon
            // entry.
            SatWeaponManager.Weapons[0].WeaponType = Globals.WeaponTypes.Default;
            SatWeaponManager.Weapons[0].WeaponPS = weaponGO.GetComponentInChildren<ParticleSystem>();
            SatWeaponManager.IsPlayer = true;
            var shipPart = ShipPartViewer.instance.GetShipPartById(satId);
            // Both stats scale linearly with part level. For example, EnergyUpdate 5 at level 2
            // gives 20 + 10 = 30 energy, and DamageUpdate 2 at level 3 gives 0.8 - 2/20*3 = 0.5
            // seconds between shots.
            Energy += shipPart.EnergyUpdate * Globals.GetLevelFromPart(playerIndex, satId);
            ShootSpeed -= shipPart.DamageUpdate / 20f * Globals.GetLevelFromPart(playerIndex, satId);
            // Runs last, after the bullets, player index and first weapon entry are set.
            SatWeaponManager.InitializeWeapons(playerIndex, AudioSourceShoot);
        }
    }

    internal void Freeze()
    {
        _freeze = true;
    }

    private void Update()
    {
        if (GameManager.Instance._isPaused || _freeze)
        {
            return;
        }

        if (OwnerGO == null)
        {
            // With the owner gone, a 1000-point hit goes through Hurt, which destroys the object
            // once energy falls below zero outside the hangar.
            Hit(1000, null);
        }
        else if (Energy > 0 && Distance > 0)
        {
            // The CurrentSmoke check keeps low energy from spawning a new smoke effect every
            // frame.
            if (Energy < 2 && CurrentSmoke == null)
            {
                CurrentSmoke = Instantiate(PSSmoke, transform);
            }
            // Side-scroller mode orbits in the Y/Z plane, otherwise in X/Z. For example,
            // RotationSpeed 1.5 at _elapsed 1 gives an angle of 1.5 rad, and a top-down offset of
            // (cos 1.5, 0, sin 1.5) * 4 ≈ (0.28, 0, 3.99).
            if (Globals.IsSideScroller)
            {
                transform.position = OwnerGO.transform.position + new Vector3(0, Mathf.Cos(_elapsed * RotationSpeed),
                Mathf.Sin(_elapsed * RotationSpeed)) * Distance;
            }
            else
            {
                transform.position = OwnerGO.transform.position + new Vector3(Mathf.Cos(_elapsed * RotationSpeed), 0,
                 Mathf.Sin(_elapsed * RotationSpeed)) * Distance;
            }
            _elapsed += Time.deltaTime;
        }
        else
        {
            // Reached once energy is zero or below (or Distance is not positive); the object stays
            // where it is and turns about Y.
            transform.Rotate(Vector3.up, Time.deltaTime * RotationSpeed);
        }

        // Shooting needs a WeaponManager with at least one weapon, which Init sets up when
        // hasPhoton is true.
        if (SatWeaponManager != null && SatWeaponManager.Weapons.Count > 0)
        {
            _shootElapsed += Time.deltaTime;
            // Checked again because Hit does not destroy the object in the hangar state, and the
            // lines below read OwnerGO.transform.
            if (OwnerGO == null)
            {
                Destroy(gameObject);
                return;
            }
            // The weapon is pointed along the vector from this object toward the owner.
            var targetDir = OwnerGO.transform.position - transform.position;
            SatWeaponManager.Weapons[0].WeaponGO.transform.forward = targetDir;

            // When the accumulated time exceeds ShootSpeed, a shot fires and the timer resets to
            // zero, dropping any overshoot.
            if (_shootElapsed > ShootSpeed)
            {
                StartCoroutine(SatWeaponManager.Shoot(false, true, 0, 0, 1, SFXBaseShot));
                _shootElapsed = 0f;
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        // Enemy bullets and enemy rockets are handled the same way: an impact effect at the
        // projectile at a random scale of 1.5 to 2.5, the impact sound, damage from the
        // projectile's Hurt value, and removal of the projectile.
        if (other.gameObject.CompareTag("EnemyBullet"))
        {
            var psGo = Instantiate(PSImpactShoot, other.transform.position, transform.rotation, GalaxySpawner.Instance.transform);
            var num = UnityEngine.Random.Range(1.5f, 2.5f);
            psGo.transform.localScale = new Vector3(num, num, num);
            PlaySFXImpact(SFXImpactBullet);
            Hurt(other.gameObject.GetComponent<BulletController>().Hurt);
            Destroy(other.gameObject);
        }
        else if (other.gameObject.CompareTag("RocketEnemy"))
        {
            var psGo = Instantiate(PSImpactShoot, other.transform.position, transform.rotation, GalaxySpawner.Instance.transform);
            var num = UnityEngine.Random.Range(1.5f, 2.5f);
            psGo.transform.localScale = new Vector3(num, num, num);
            PlaySFXImpact(SFXImpactBullet);
            Hurt(other.gameObject.GetComponent<RocketController>().Hurt);
            Destroy(other.gameObject);
        }
    }

    public void PlaySFXImpact(AudioClip sfx)
    {
        // A time of zero means the source is not partway through a clip, so a new impact never
        // cuts off one already playing.
        if (AudioSourceImpact.time == 0f)
        {
            AudioSourceImpact.clip = sfx;
            AudioSourceImpact.loop = false;
            AudioSourceImpact.Play();
        }
    }

    /// <summary>
    /// colliGo is ignored; this is the public way to apply damage.
    /// </summary>
    public void Hit(float amount, GameObject colliGo)
    {
        Hurt(amount);
    }

    private void Hurt(float amount)
    {
        Energy -= amount;
        // Only strictly negative energy destroys the object, so exactly zero survives, and in the
        // hangar energy can go negative with no destruction.
        if (Energy < 0 && GameManager.Instance.State != GameManager.States.Hangar)
        {
            Instantiate(PSExplosion, transform.position, Quaternion.identity, transform.parent);
            Destroy(gameObject);
        }
    }

    public enum SateliteTypes
    {
        SateliteOrbital,
        SateliteFrontPeaceSolver,
        DronePhoton,
        DroneRocket,
        DroneDubleRocket,
    }
}
