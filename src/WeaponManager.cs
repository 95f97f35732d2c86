/*
 * Drives the weapons mounted on one ship: a list of weapon parts, each with a type, a timed status
 * and aiming settings, is fired either automatically from Update or on request through the Shoot
 * coroutine. InitializeWeapons, called from Start when InitializeWithStart is set, picks the audio
 * source and a target player, finds each part's bullet snap offset and hides its muzzle particle
 * system. Update counts every status back to Ready, chooses which player an enemy aims at, turns
 * aiming parts toward that player and fires timed parts through SingleShoot. Shoot has a player
 * path with upgraded damage, reloads, malfunctions and overheating, and an enemy path that spawns
 * lasers or hands off to SingleShoot. Parts marked dead by RemoveDestroyablePart stop aiming and
 * firing, and DestroyLaser removes the beam when the ship dies or is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponManager : MonoBehaviour
{
	public enum Directions
	{
		Up,
		Down,
		Left,
		Right
	}

	/// <summary>
	/// Every value but Ready is a timed state: Update lowers StatusRemainingTime by frame time and
	/// sets Ready once it reaches zero.
	/// </summary>
	public enum WeaponStatus
	{
		Ready,
		Reloading,
		MalFunction,
		Overheated,
		Shooting
	}

	[Serializable]
	public class WeaponPart
	{
		/// <summary>
		/// Defaults to 1; SingleShoot plays the mine sound only for a part whose Index is 0.
		/// </summary>
		public int Index = 1;

		public GameObject WeaponGO;

		public Globals.WeaponTypes WeaponType;

		public ParticleSystem WeaponPS;

		public float XRotation;

		public float YRotation;

		/// <summary>
		/// SwitchTimeStart, SwitchTimeEnd and SwitchTimeReset are seconds on the part's LifeTime
		/// clock. A SwitchTimeStart above zero makes Update fire the part by itself while LifeTime
		/// lies in [start, end); at zero the part is left to Shoot.
		/// </summary>
		public int SwitchTimeStart;

		public int SwitchTimeEnd;

		/// <summary>
		/// LifeTime returns to zero at the first automatic-fire check after it passes this value,
		/// restarting the cycle.
		/// </summary>
		public int SwitchTimeReset;

		/// <summary>
		/// Minimum seconds between automatic shots: start 2, end 5 and delay 0.5 give about six
		/// shots per cycle, near LifeTime 2, 2.5 … 4.5.
		/// </summary>
		public float SwitchShootDelay;

		/// <summary>
		/// Bullet spawn offset in the weapon's local space; when left at zero, InitializeWeapons
		/// fills it from the snap child and moves WeaponPS there.
		/// </summary>
		public Vector3 Offset;

		/// <summary>
		/// When set, Update turns the weapon toward the targeted player every frame.
		/// </summary>
		public bool CanRotateY;

		public bool IsHeavy;

		/// <summary>
		/// The weapon itself does not turn; SingleShoot aims each bullet at the target instead.
		/// </summary>
		public bool CanRotateShootingOnly;

		/// <summary>
		/// Handed to slow bullets spawned from a part without WeaponPS.
		/// </summary>
		public bool IsRandomRotation;

		public float Damage;

		public int ID;

		public WeaponStatus Status;

		public float StatusRemainingTime;

		/// <summary>
		/// Shots in the current burst: Gatling reloads after 43 of them, Triple resets it each
		/// volley.
		/// </summary>
		public int SalveShot;

		/// <summary>
		/// Wall-clock time of the last Gatling shot, used to space shots; InitializeWeapons stamps
		/// it, so the first shot also waits one interval.
		/// </summary>
		internal DateTime LastDate;

		/// <summary>
		/// Set by AddWeapon; passed to bullets as IsComboRelevant, and it spares the player's
		/// bullets from the damage and size cut.
		/// </summary>
		internal bool IsCockpit;

		/// <summary>
		/// Set by RemoveDestroyablePart; a dead part no longer aims or fires.
		/// </summary>
		internal bool IsDead;

		/// <summary>
		/// LifeTime and ShootTime both grow by frame time in Update: ShootTime gates the shot
		/// delay, LifeTime places the part in its firing window.
		/// </summary>
		internal float LifeTime;

		internal float ShootTime;

		/// <summary>
		/// Kept disabled by InitializeWeapons and enabled when an enemy laser is spawned from this
		/// part.
		/// </summary>
		public Rotate RotateWeaponPrewarm;
	}

	public List<WeaponPart> Weapons;

	public AudioSource AudioSource;

	public int PlayerIndex;

	public bool InitializeWithStart;

	/// <summary>
	/// Reset to zero at the start of each Shoot call and summed over it: +1 per rocket, electro
	/// bolt, default or triple shot, laser or enemy shot, +0.1 per Gatling attempt.
	/// </summary>
	public float WeaponEndurance;

	/// <summary>
	/// When false, Update returns at once, so statuses stop counting down and no automatic fire or
	/// aiming happens.
	/// </summary>
	public bool ShootInWeaponUpdate = true;

	/// <summary>
	/// When set, mines spawned without WeaponPS get a player target through Init2dBullet.
	/// </summary>
	public bool TargetPlayerRandam;

	public AudioClip SFXRocket;

	public AudioClip SFXSlowBullet;

	public AudioClip SFXMineBullet;

	public GameObject Rocket;

	public GameObject SlowBullet;

	public GameObject DeathSphere;

	public GameObject MineBullet;

	public GameObject LaserPrefab;

	public GameObject LaserParticle;

	/// <summary>
	/// The live beam: Shoot creates one only while this is null, and once DestroyLaser has
	/// destroyed it, Unity's null check is true again, so a new beam can be made.
	/// </summary>
	public GameObject LaserGO;

	public GameObject Bullet;

	public GameObject BulletGatling;

	public GameObject Electro;

	public bool IsPlayer;

	public bool IsBoss;

	public List<GameObject> LaserGOs = new List<GameObject>();

	/// <summary>
	/// 0 aims at Globals.Player and 1 at Globals.Player2; aiming falls back to Player when Player2
	/// is missing.
	/// </summary>
	private int _targetIndex;

	/// <summary>
	/// Malfunction budget for this ship, reset by InitializeWeapons to the weapon count plus one.
	/// </summary>
	private int _maxMalfunctions = 2;

	/// <summary>
	/// Seconds since the last target choice; Update makes a new choice once this passes 3.
	/// </summary>
	private float _targetChangeTime;

	/// <summary>
	/// Time of the last enemy laser action; a boss may act again after 8 seconds.
	/// </summary>
	private DateTime _lastActionTime;

	private void Start()
	{
		if (InitializeWithStart)
		{
			InitializeWeapons(PlayerIndex, AudioSource);
		}
	}

	public void Update()
	{
		if (!ShootInWeaponUpdate)
		{
			return;
		}
		// Every non-Ready status expires here; the Shooting, Reloading, Overheated and MalFunction
		// states set by Shoot end only through this loop.
		foreach (WeaponPart weapon in Weapons)
		{
			if (weapon.Status != WeaponStatus.Ready)
			{
				weapon.StatusRemainingTime -= Time.deltaTime;
				if (weapon.StatusRemainingTime <= 0f)
				{
					weapon.Status = WeaponStatus.Ready;
				}
			}
		}
		// Enemies with two or more players re-pick every three seconds: a dead player sends the
		// aim to the other, else a 1-in-5 roll picks at random, else the nearer player wins. For
		// example, Player at 10 units and Player2 at 6 units gives index 1.
		if (!IsPlayer && _targetChangeTime > 3f && Globals.Players.Count > 1)
		{
			_targetChangeTime = 0f;
			if (Globals.Players[0].IsDead)
			{
				_targetIndex = 1;
			}
			else if (Globals.Players[1].IsDead)
			{
				_targetIndex = 0;
			}
			else if (UnityEngine.Random.Range(0, 5) == 0)
			{
				// Range(int, int) excludes its maximum, so this yields 0 or 1.
				_targetIndex = UnityEngine.Random.Range(0, 2);
			}
			else if (Globals.Player != null)
			{
				if (Globals.Player2 == null || Vector3.Distance(transform.position, Globals.Player.transform.position) < Vector3.Distance(transform.position, Globals.Player2.transform.position))
				{
					_targetIndex = 0;
				}
				else
				{
					_targetIndex = 1;
				}
			}
		}
		_targetChangeTime += Time.deltaTime;
		foreach (WeaponPart weapon in Weapons)
		{
			weapon.ShootTime += Time.deltaTime;
			weapon.LifeTime += Time.deltaTime;
			// The check runs each time ShootTime reaches SwitchShootDelay, and ShootTime restarts
			// even when LifeTime lies outside the firing window.
			if (weapon.SwitchTimeStart > 0 && !weapon.IsDead && !(weapon.ShootTime < weapon.SwitchShootDelay))
			{
				weapon.ShootTime = 0f;
				if (weapon.LifeTime >= weapon.SwitchTimeStart && weapon.LifeTime < weapon.SwitchTimeEnd)
				{
					SingleShoot(weapon, false);
				}
				if (weapon.LifeTime > weapon.SwitchTimeReset)
				{
					weapon.LifeTime = 0f;
				}
			}
			// LookAt points local +Z at the player; the following Euler turn of -90° about Y then
			// brings local +X onto that line, tilted by XRotation, so with XRotation 0 the part's
			// +X axis points at the player.
			if (weapon.CanRotateY && !weapon.IsDead)
			{
				Vector3 targetPosition;
				if (_targetIndex == 1 && Globals.Player2 != null)
				{
					targetPosition = Globals.Player2.transform.position;
					weapon.WeaponGO.transform.LookAt(targetPosition);
					weapon.WeaponGO.transform.rotation *= Quaternion.Euler(weapon.XRotation, -90f, 0f);
				}
				else if (Globals.Player != null)
				{
					targetPosition = Globals.Player.transform.position;
					weapon.WeaponGO.transform.LookAt(targetPosition);
					weapon.WeaponGO.transform.rotation *= Quaternion.Euler(weapon.XRotation, -90f, 0f);
				}
			}
		}
	}

	/// <summary>
	/// Spawns one projectile for a part, parented under GalaxySpawner. A RocketLauncher fires a
	/// rocket unless doShoot is set with another weaponType, in which case it falls through to the
	/// plain Bullet at the end. SlowBullet and MineBullet use their own prefabs, and every other
	/// type fires Bullet.
	/// </summary>
	private void SingleShoot(WeaponPart weapon, bool target, float xRotation = 0f, Globals.WeaponTypes weaponType = Globals.WeaponTypes.Default, bool doShoot = false)
	{
		if (weapon.WeaponType == Globals.WeaponTypes.RocketLauncher && (!doShoot || weaponType == Globals.WeaponTypes.RocketLauncher))
		{
			Instantiate(Rocket, weapon.WeaponPS.transform.position, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
			AudioSource.clip = SFXRocket;
			AudioSource.Play();
			return;
		}
		if (weapon.WeaponType == Globals.WeaponTypes.SlowBullet)
		{
			if (weapon.WeaponPS != null)
			{
				Instantiate(SlowBullet, weapon.WeaponPS.transform.position, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
			}
			else
			{
				// Without a particle system, the bullet starts at the weapon's own position and
				// takes the part's IsRandomRotation.
				Instantiate(SlowBullet, weapon.WeaponGO.transform.position, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform).GetComponent<BulletController>().IsRandomRotation = weapon.IsRandomRotation;
			}
			AudioSource.clip = SFXSlowBullet;
			AudioSource.Play();
			return;
		}
		if (weapon.WeaponType == Globals.WeaponTypes.MineBullet)
		{
			GameObject mine;
			if (weapon.WeaponGO != null)
			{
				if (weapon.WeaponPS != null)
				{
					mine = Instantiate(MineBullet, weapon.WeaponPS.transform.position, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
				}
				else
				{
					if (Globals.IsSideScroller)
					{
						// Side-scroller mines yaw by YRotation plus four times xRotation, so
						// YRotation 10 and xRotation 5 give 30°; top-down mines roll by YRotation
						// about Z instead.
						mine = Instantiate(MineBullet, weapon.WeaponGO.transform.position + weapon.Offset, weapon.WeaponGO.transform.rotation * Quaternion.Euler(0f, weapon.YRotation + xRotation * 4f, 0f), GalaxySpawner.Instance.transform);
					}
					else
					{
						mine = Instantiate(MineBullet, weapon.WeaponGO.transform.position + weapon.Offset, weapon.WeaponGO.transform.rotation * Quaternion.Euler(0f, 0f, weapon.YRotation), GalaxySpawner.Instance.transform);
					}
					if (TargetPlayerRandam)
					{
						GameObject playerTarget = Globals.GetPlayerTarget();
						mine.GetComponent<BulletController>().Init2dBullet(playerTarget);
					}
				}
			}
			else
			{
				// With no WeaponGO the mine spawns from WeaponPS alone, so such a part needs a
				// particle system.
				mine = Instantiate(MineBullet, weapon.WeaponPS.transform.position, weapon.WeaponPS.transform.rotation, GalaxySpawner.Instance.transform);
			}
			if (weapon.Index == 0)
			{
				AudioSource.clip = SFXMineBullet;
				AudioSource.Play();
			}
		}
		else
		{
			GameObject bullet;
			if (weapon.WeaponPS != null)
			{
				bullet = Instantiate(Bullet, weapon.WeaponPS.transform.position, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
			}
			else if (weapon.CanRotateShootingOnly)
			{
				// The target is Player2 when it is chosen or when Player is gone, otherwise
				// Player, otherwise the world origin.
				Vector3 targetPosition = (Globals.Player != null) ? Globals.Player.transform.position : Vector3.zero;
				if ((_targetIndex == 1 || Globals.Player == null) && Globals.Player2 != null)
				{
					targetPosition = Globals.Player2.transform.position;
				}
				// The bullet is first faced along the direction with X mirrored, then LookAt turns
				// it to the target. Top-down it then gets a further -π/2 turn about world up; in
				// the side-scroller its rotation is replaced by one facing along the negated
				// mirrored direction.
				Vector3 direction = (targetPosition - transform.position).normalized;
				direction = new Vector3(0f - direction.x, direction.y, direction.z);
				bullet = Instantiate(Bullet, weapon.WeaponGO.transform.position, Quaternion.LookRotation(direction), GalaxySpawner.Instance.transform);
				bullet.transform.LookAt(targetPosition);
				bullet.GetComponent<BulletController>().IsForwarding = true;
				if (!Globals.IsSideScroller)
				{
					bullet.transform.RotateAround(Vector3.up, -(float)Math.PI / 2f);
				}
				else
				{
					bullet.transform.rotation = Quaternion.LookRotation(-direction);
				}
			}
			else
			{
				bullet = Instantiate(Bullet, weapon.WeaponGO.transform.position, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
			}
			// With target set, bullets that weren't aimed copy the weapon's Euler angles and
			// record this ship as owner.
			if (target && !weapon.CanRotateShootingOnly)
			{
				bullet.transform.eulerAngles = weapon.WeaponGO.transform.eulerAngles;
				if (bullet.GetComponent<BulletController>() != null)
				{
					bullet.GetComponent<BulletController>().OwnerGo = gameObject;
				}
			}
		}
	}

	public void InitializeWeapons(int playerIndex = -1, AudioSource audioSource = null, GameObject bullet = null)
	{
		try
		{
			// A null argument keeps an existing AudioSource, while any non-null argument replaces
			// it.
			if (AudioSource == null || audioSource != null)
			{
				AudioSource = audioSource;
			}
			PlayerIndex = playerIndex;
			// Players and single-player games aim at index 0; enemies with two players start at a
			// random 0 or 1.
			_targetIndex = (IsPlayer || Globals.Players.Count <= 1) ? 0 : UnityEngine.Random.Range(0, 2);
			_maxMalfunctions = Weapons.Count + 1;
			foreach (WeaponPart weapon in Weapons)
			{
				if (weapon.RotateWeaponPrewarm != null)
				{
					weapon.RotateWeaponPrewarm.enabled = false;
				}
				// A part with a preset Offset keeps it, and its WeaponPS keeps its position too.
				if (weapon.Offset == Vector3.zero)
				{
					weapon.Offset = FindBulletSnap(weapon.WeaponGO);
					if (weapon.WeaponPS == null && weapon.WeaponPS == null && weapon.WeaponGO != null)
					{
						weapon.WeaponPS = weapon.WeaponGO.GetComponentInChildren<ParticleSystem>();
					}
					if (weapon.WeaponPS != null)
					{
						weapon.WeaponPS.transform.localPosition = weapon.Offset;
					}
				}
				// The bullet argument is only a fallback: it is used when no Bullet prefab is
				// assigned.
				if (Bullet == null && bullet != null)
				{
					Bullet = bullet;
				}
			}
			// Hiding every particle object here means muzzle flashes start hidden until Shoot
			// shows them.
			foreach (WeaponPart weapon in Weapons)
			{
				if (weapon.WeaponPS != null)
				{
					weapon.WeaponPS.gameObject.SetActive(value: false);
				}
				weapon.LastDate = DateTime.Now;
			}
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogError("Error in InitialiseWeapons " + ex);
		}
	}

	/// <summary>
	/// Searches for the bullet spawn point by name, ignoring case: a name containing "snap"
	/// together with "bullet" or "rocket". If weaponGO matches itself, it is the spawn point and
	/// the offset is zero; otherwise the first matching direct child gives its localPosition. A
	/// null object or no match returns zero.
	/// </summary>
	private Vector3 FindBulletSnap(GameObject weaponGO)
	{
		if (weaponGO != null)
		{
			if (weaponGO.name.ToLower().Contains("bullet") || weaponGO.name.ToLower().Contains("rocket"))
			{
				if (weaponGO.name.ToLower().Contains("snap"))
				{
					return Vector3.zero;
				}
			}
			foreach (Transform child in weaponGO.transform)
			{
				if (child.name.ToLower().Contains("bullet") || child.name.ToLower().Contains("rocket"))
				{
					if (child.name.ToLower().Contains("snap"))
					{
						return child.localPosition;
					}
				}
			}
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Fires every eligible part once per call and shows muzzle particles for 0.1 seconds; being an
	/// iterator, it does work only when run as a coroutine, and nothing happens outside the Game
	/// state.
	/// </summary>
	public IEnumerator Shoot(bool target = false, bool doShoot = false, int addDamage = 0, int addShootSpeed = 0, float endurance = 1f, AudioClip sfxShoot = null, AudioClip sfxMalfunction = null, bool noMalfunction = false, Globals.WeaponTypes weaponType = Globals.WeaponTypes.Default, float xRotation = 0f)
	{
		if (GameManager.Instance.State != GameManager.States.Game)
		{
			yield break;
		}
		if (weaponType == Globals.WeaponTypes.Laser && IsPlayer)
		{
			foreach (WeaponPart weapon in Weapons)
			{
				// The test is true for every part. The first pass makes the beam if none exists;
				// since this branch needs IsPlayer, it sits at local (25, 0, 0). While a beam
				// exists, RocketLauncher parts with SwitchTimeStart 0 fire rockets instead,
				// hurting by base Damage without upgrades.
				if (weapon.WeaponType == weaponType || weaponType == Globals.WeaponTypes.Laser)
				{
					if (weaponType == Globals.WeaponTypes.Laser && LaserGO == null)
					{
						Vector3 position = new Vector3(0f, 0f, -25f);
						if (IsPlayer)
						{
							position = new Vector3(25f, 0f, 0f);
						}
						LaserGO = Instantiate(LaserPrefab, position, Quaternion.identity, transform);
						LaserGO.transform.localPosition = position;
						Instantiate(LaserParticle, LaserGO.transform).transform.position = Weapons[0].WeaponGO.transform.position;
						LaserGO.GetComponent<LaserController>().PlayerIndex = PlayerIndex;
						if (AudioSource != null && sfxShoot != null)
						{
							AudioSource.clip = sfxShoot;
							AudioSource.loop = true;
							AudioSource.Play();
						}
					}
					else if (weapon.WeaponType == Globals.WeaponTypes.RocketLauncher && weapon.SwitchTimeStart == 0)
					{
						GameObject rocket = Instantiate(Rocket, weapon.WeaponPS.transform.position + weapon.Offset, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
						rocket.GetComponent<RocketController>().PlayerIndex = PlayerIndex;
						rocket.GetComponent<RocketController>().OwnerGo = gameObject;
						rocket.GetComponent<RocketController>().Hurt = weapon.Damage;
					}
				}
			}
			yield break;
		}
		WeaponEndurance = 0f;
		bool fired = false;
		foreach (WeaponPart weapon in Weapons)
		{
			float damage = weapon.Damage;
			// Player parts get upgraded damage: base plus DamageUpdate times the part's level,
			// from the small-weapon table for Gatling and the big one otherwise. For example, base
			// 10, DamageUpdate 2 and level 3 give 16.
			if (IsPlayer && !weapon.IsDead)
			{
				damage = (weapon.WeaponType != Globals.WeaponTypes.Gatling) ? (damage + PlayerCreator.instance.WeaponsBig[PlayerCreator.instance.GetSlotIndexById(weapon.ID)].DamageUpdate * Globals.GetLevelFromPart(PlayerIndex, weapon.ID)) : (damage + PlayerCreator.instance.WeaponsSmall[PlayerCreator.instance.GetSlotIndexById(weapon.ID)].DamageUpdate * Globals.GetLevelFromPart(PlayerIndex, weapon.ID));
				// CancelMalfunction is one-shot: it frees the first jammed part met in list order
				// and is then cleared.
				if (weapon.Status == WeaponStatus.MalFunction && PlayerIndex < Globals.Players.Count && Globals.Players[PlayerIndex].CancelMalfunction)
				{
					weapon.Status = WeaponStatus.Ready;
					Globals.Players[PlayerIndex].CancelMalfunction = false;
				}
				// A rocket fires only when Ready, then reloads for 2.5 seconds less the
				// shoot-speed term.
				if (weapon.WeaponType == Globals.WeaponTypes.RocketLauncher && weapon.Status == WeaponStatus.Ready)
				{
					WeaponEndurance += 1f;
					GameObject rocket = Instantiate(Rocket, weapon.WeaponPS.transform.position + weapon.Offset, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
					rocket.GetComponent<RocketController>().PlayerIndex = PlayerIndex;
					rocket.GetComponent<RocketController>().OwnerGo = gameObject;
					// addDamage is a percentage on top of the upgraded damage: damage 16 with
					// addDamage 25 gives 16 + 4 = 20.
					rocket.GetComponent<RocketController>().Hurt = damage + damage * (addDamage / 100f);
					weapon.Status = WeaponStatus.Reloading;
					weapon.StatusRemainingTime = 2.5f - (addShootSpeed / 250);
					fired = true;
				}
				else if ((weapon.WeaponType == Globals.WeaponTypes.Electro) & doShoot)
				{
					WeaponEndurance += 1f;
					BulletController electroBullet = Instantiate(Electro, weapon.WeaponPS.transform.position, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform).GetComponent<BulletController>();
					electroBullet.PlayerIndex = PlayerIndex;
					electroBullet.IsHeavy = weapon.IsHeavy;
					electroBullet.IsComboRelevant = weapon.IsCockpit;
					electroBullet.OwnerGo = gameObject;
					electroBullet.Hurt = damage + damage * (addDamage / 100f);
					fired = true;
				}
				// Gatling fires while Ready or Shooting once the wall-clock gap since its last
				// shot exceeds 60 - addShootSpeed/2 ms, for example 50 ms for addShootSpeed 20.
				// Shooting lasts 0.05 s, so steady calls keep the gun in that state.
				if (weapon.WeaponType == Globals.WeaponTypes.Gatling && (weapon.Status == WeaponStatus.Ready || weapon.Status == WeaponStatus.Shooting) && DateTime.Now - weapon.LastDate > TimeSpan.FromMilliseconds(60 - addShootSpeed / 2))
				{
					WeaponEndurance += 0.1f;
					weapon.Status = WeaponStatus.Shooting;
					weapon.StatusRemainingTime = 0.05f;
					// Only ID 104 can jam here, with a 1-in-200 chance per attempt while the
					// budget lasts; a jam fires nothing and locks the gun for 4.2 seconds.
					if (!noMalfunction && _maxMalfunctions > 0 && weapon.ID == 104 && UnityEngine.Random.Range(0, 200) == 0)
					{
						if (AudioSource != null && sfxMalfunction != null)
						{
							AudioSource.clip = sfxMalfunction;
							AudioSource.Play();
						}
						_maxMalfunctions--;
						weapon.Status = WeaponStatus.MalFunction;
						weapon.StatusRemainingTime = 4.2f;
					}
					else if (weapon.Status != WeaponStatus.MalFunction)
					{
						GameObject gatlingBullet = Instantiate(BulletGatling, weapon.WeaponPS.transform.position, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
						gatlingBullet.GetComponent<BulletController>().PlayerIndex = PlayerIndex;
						gatlingBullet.GetComponent<BulletController>().OwnerGo = gameObject;
						gatlingBullet.GetComponent<BulletController>().IsComboRelevant = weapon.IsCockpit;
						gatlingBullet.GetComponent<BulletController>().Hurt = damage + damage * (addDamage / 100f);
						// The player's side guns, neither cockpit nor heavy, deal 66% damage at
						// 66% size.
						if (!weapon.IsCockpit && IsPlayer && !weapon.IsHeavy)
						{
							gatlingBullet.GetComponent<BulletController>().Hurt *= 0.66f;
							gatlingBullet.transform.localScale *= 0.66f;
						}
						weapon.LastDate = DateTime.Now;
						weapon.SalveShot++;
						// The 43rd shot of a burst triggers a 4-second reload.
						if (weapon.SalveShot > 42)
						{
							weapon.SalveShot = 0;
							weapon.Status = WeaponStatus.Reloading;
							weapon.StatusRemainingTime = 4f;
						}
						fired = true;
					}
				}
				// Default and Triple parts need doShoot and Ready, so the 0.05-second Shooting
				// state spaces their shots.
				if (doShoot && weapon.Status == WeaponStatus.Ready && (weapon.WeaponType == Globals.WeaponTypes.Default || weapon.WeaponType == Globals.WeaponTypes.Triple))
				{
					if (weapon.WeaponPS == null)
					{
						weapon.WeaponPS = weapon.WeaponGO.GetComponent<ParticleSystem>();
						if (weapon.WeaponPS == null)
						{
							weapon.WeaponPS = weapon.WeaponGO.GetComponentInChildren<ParticleSystem>();
						}
					}
					weapon.Status = WeaponStatus.Shooting;
					weapon.StatusRemainingTime = 0.05f;
					// Only ID 101 jams here, with a 1-in-50 chance; the rusty-weapons hint is
					// shown only while Globals.HintWasShownMalfunction is unset.
					if (!noMalfunction && _maxMalfunctions > 0 && weapon.ID == 101 && UnityEngine.Random.Range(0, 50) == 0)
					{
						if (AudioSource != null && sfxMalfunction != null)
						{
							_maxMalfunctions--;
							if (!Globals.HintWasShownMalfunction)
							{
								Globals.HintWasShownMalfunction = true;
								CutsceneInGameManager.Instance.FillHintWithPausePanel(GUITranslator.Instance.GetLocalisedText("_HintRustyWeapons"), CutsceneInGameManager.Instance.HintMalfunction);
							}
							AudioSource.clip = sfxMalfunction;
							AudioSource.Play();
						}
						weapon.Status = WeaponStatus.MalFunction;
						weapon.StatusRemainingTime = 4.2f;
					}
					Vector3 spawnPosition = (weapon.WeaponPS == null) ? FindBulletSnap(weapon.WeaponGO) : weapon.WeaponPS.transform.position;
					WeaponEndurance += 1f;
					if (weapon.WeaponType != Globals.WeaponTypes.Triple)
					{
						GameObject bullet = Instantiate(Bullet, spawnPosition, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
						BulletController bulletController = bullet.GetComponent<BulletController>();
						bulletController.PlayerIndex = PlayerIndex;
						bulletController.OwnerGo = gameObject;
						bulletController.IsComboRelevant = weapon.IsCockpit;
						bulletController.IsHeavy = weapon.IsHeavy;
						bullet.GetComponent<BulletController>().Hurt = damage + damage * (addDamage / 100f);
						// The player's side guns deal 60% damage at 64% size.
						if (!weapon.IsCockpit && IsPlayer && !weapon.IsHeavy)
						{
							bullet.GetComponent<BulletController>().Hurt *= 0.6f;
							bullet.transform.localScale *= 0.64f;
						}
						weapon.SalveShot++;
						fired = true;
					}
					// A Triple volley needs endurance above 0.15. It fires a middle bullet plus
					// two turned 6° either way, about local Y top-down or local Z in the
					// side-scroller, and offset 0.25 up and down. For the player all three get 60%
					// damage and size; the part then reloads for 1 second.
					if (weapon.WeaponType == Globals.WeaponTypes.Triple && endurance > 0.15f)
					{
						GameObject middleBullet = Instantiate(Bullet, spawnPosition, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
						BulletController middleBulletController = middleBullet.GetComponent<BulletController>();
						middleBulletController.PlayerIndex = PlayerIndex;
						middleBulletController.OwnerGo = gameObject;
						middleBullet.GetComponent<BulletController>().Hurt = damage + damage * (addDamage / 100f);
						if (IsPlayer)
						{
							middleBullet.GetComponent<BulletController>().Hurt *= 0.6f;
							middleBullet.transform.localScale *= 0.6f;
						}
						Quaternion upperRotation = weapon.WeaponGO.transform.rotation;
						if (!Globals.IsSideScroller)
						{
							upperRotation *= Quaternion.Euler(Vector3.up * 6f);
						}
						else
						{
							upperRotation *= Quaternion.Euler(Vector3.forward * 6f);
						}
						GameObject upperBullet = Instantiate(Bullet, spawnPosition + Vector3.up * 0.25f, upperRotation, GalaxySpawner.Instance.transform);
						upperBullet.GetComponent<BulletController>().PlayerIndex = PlayerIndex;
						upperBullet.GetComponent<BulletController>().OwnerGo = gameObject;
						upperBullet.GetComponent<BulletController>().Hurt = damage + damage * (addDamage / 100f);
						if (IsPlayer)
						{
							upperBullet.GetComponent<BulletController>().Hurt *= 0.6f;
							upperBullet.transform.localScale *= 0.6f;
						}
						Quaternion lowerRotation = weapon.WeaponGO.transform.rotation;
						if (!Globals.IsSideScroller)
						{
							lowerRotation *= Quaternion.Euler(-Vector3.up * 6f);
						}
						else
						{
							lowerRotation *= Quaternion.Euler(-Vector3.forward * 6f);
						}
						GameObject lowerBullet = Instantiate(Bullet, spawnPosition - Vector3.up * 0.25f, lowerRotation, GalaxySpawner.Instance.transform);
						lowerBullet.GetComponent<BulletController>().PlayerIndex = PlayerIndex;
						lowerBullet.GetComponent<BulletController>().OwnerGo = gameObject;
						lowerBullet.GetComponent<BulletController>().Hurt = damage + damage * (addDamage / 100f);
						if (IsPlayer)
						{
							lowerBullet.GetComponent<BulletController>().Hurt *= 0.6f;
							lowerBullet.transform.localScale *= 0.6f;
						}
						// Resetting the burst count to zero makes the block below add a fourth
						// bullet along the centre, so a full Triple volley spawns four bullets.
						weapon.SalveShot = 0;
						weapon.Status = WeaponStatus.Reloading;
						weapon.StatusRemainingTime = 1f;
					}
					// Also runs for a Triple whose endurance is too low while its count is still
					// zero, so it fires this single bullet once and then nothing until the count
					// is reset.
					if (weapon.SalveShot == 0)
					{
						GameObject extraBullet = Instantiate(Bullet, spawnPosition, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
						BulletController extraBulletController = extraBullet.GetComponent<BulletController>();
						extraBulletController.PlayerIndex = PlayerIndex;
						extraBulletController.OwnerGo = gameObject;
						extraBulletController.IsComboRelevant = weapon.IsCockpit;
						extraBulletController.IsHeavy = weapon.IsHeavy;
						extraBullet.GetComponent<BulletController>().Hurt = damage + damage * (addDamage / 100f);
						if (!weapon.IsCockpit && IsPlayer && !weapon.IsHeavy)
						{
							extraBullet.GetComponent<BulletController>().Hurt *= 0.6f;
							extraBullet.transform.localScale *= 0.64f;
						}
						weapon.SalveShot++;
						fired = true;
					}
				}
				// Low endurance overheats every live player part that isn't jammed for 0.2
				// seconds, after any firing in this call.
				if (endurance < 0.1 && weapon.Status != WeaponStatus.MalFunction)
				{
					weapon.Status = WeaponStatus.Overheated;
					weapon.StatusRemainingTime = 0.2f;
				}
			}
			else if (weapon.SwitchTimeStart == 0 && !weapon.IsDead)
			{
				if (weapon.WeaponType == Globals.WeaponTypes.Laser)
				{
					// A non-boss makes a beam only when none exists; a boss may act again every 8
					// seconds, and the timer restarts even when its roll below fails.
					if (LaserGO == null || (IsBoss && DateTime.Now - _lastActionTime > TimeSpan.FromSeconds(8.0)))
					{
						_lastActionTime = DateTime.Now;
						WeaponEndurance += 1f;
						if (!IsBoss)
						{
							if (weapon.RotateWeaponPrewarm != null)
							{
								weapon.RotateWeaponPrewarm.enabled = true;
							}
							// Created at world (0, 0, 22) and then moved to local (0, 0, -22)
							// under this ship; its particle starts at the first part's weapon
							// position.
							LaserGO = Instantiate(LaserPrefab, new Vector3(0f, 0f, 22f), Quaternion.identity, transform);
							LaserGO.transform.localPosition = new Vector3(0f, 0f, -22f);
							Instantiate(LaserParticle, LaserGO.transform).transform.position = Weapons[0].WeaponGO.transform.position;
						}
						else if (UnityEngine.Random.Range(0, Weapons.Count) == 0)
						{
							Rotate rotator = weapon.WeaponGO.GetComponentInChildren<Rotate>();
							if (rotator.SpawnChild == null)
							{
								Vector3 laserPosition = weapon.WeaponGO.transform.Find("mega-laser-front-SNAP-BULLET").localPosition + Vector3.right * 25f;
								LaserGO = Instantiate(LaserPrefab, laserPosition, Quaternion.identity, weapon.WeaponGO.transform);
								LaserGO.transform.localPosition = laserPosition;
								LaserGO.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
								Instantiate(LaserParticle, LaserGO.transform).transform.position = Weapons[0].WeaponGO.transform.position;
								rotator.AddSpawnChild(LaserGO);
								if (weapon.RotateWeaponPrewarm != null)
								{
									weapon.RotateWeaponPrewarm.enabled = true;
								}
							}
						}
						fired = true;
					}
				}
				else
				{
					// Every other enemy type goes through SingleShoot with the caller's aim and
					// type.
					WeaponEndurance += 1f;
					SingleShoot(weapon, target, xRotation, weaponType, doShoot);
					fired = true;
				}
			}
			// fired is never cleared inside the loop, so once one weapon fires, every later weapon
			// also plays the sound and shows its muzzle flash.
			if (fired && weapon.Status != WeaponStatus.MalFunction)
			{
				if (AudioSource != null && sfxShoot != null)
				{
					AudioSource.clip = sfxShoot;
					AudioSource.pitch = UnityEngine.Random.Range(0.95f, 1.15f);
					AudioSource.Play();
				}
				if (weapon.WeaponPS != null)
				{
					weapon.WeaponPS.gameObject.SetActive(value: true);
				}
			}
		}
		// After 0.1 seconds every part's particle object is hidden, including parts that didn't
		// fire.
		yield return new WaitForSeconds(0.1f);
		foreach (WeaponPart weapon in Weapons)
		{
			if (weapon.WeaponPS != null)
			{
				weapon.WeaponPS.gameObject.SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// Takes the max corner of the first MeshRenderer's bounds found on target or its children and
	/// maps it through target's local-to-world matrix; target must have such a renderer.
	/// </summary>
	private Vector3 FindHighestVert(GameObject target)
	{
		Vector3 max = target.GetComponentInChildren<MeshRenderer>().bounds.max;
		Matrix4x4 localToWorldMatrix = target.transform.localToWorldMatrix;
		return localToWorldMatrix.MultiplyPoint3x4(max);
	}

	/// <summary>
	/// IsHeavy follows from the ID alone: 150 and up is heavy, 149 is not. The given yaw is also
	/// applied to the weapon's local rotation.
	/// </summary>
	internal void AddWeapon(GameObject weaponGo, Globals.WeaponTypes weaponType, bool canRotateY, float damage = 1f, int iD = 0, float yRotation = 0f, bool isCockpit = false)
	{
		Weapons.Add(new WeaponPart
		{
			WeaponGO = weaponGo,
			WeaponType = weaponType,
			IsCockpit = isCockpit,
			IsHeavy = (iD >= 150),
			CanRotateY = canRotateY,
			ID = iD,
			Damage = damage,
			YRotation = yRotation
		});
		if (weaponGo != null)
		{
			weaponGo.transform.localRotation = Quaternion.Euler(0f, yRotation, 0f);
		}
	}

	internal void DestroyLaser()
	{
		if (LaserGO != null)
		{
			// The owner's index picks which player's extra sound to stop.
			if (LaserGO.GetComponent<LaserController>().PlayerIndex == 0 && Globals.Player != null)
			{
				Globals.Player.GetComponent<PlayerControl>().StopSFXExtra();
			}
			else if (LaserGO.GetComponent<LaserController>().PlayerIndex == 1 && Globals.Player2 != null)
			{
				Globals.Player2.GetComponent<PlayerControl>().StopSFXExtra();
			}
			// Destroy takes effect only at the end of the frame, so deactivating first hides the
			// beam at once; the parent's Rotate is disabled so the mount stops turning.
			LaserGO.SetActive(value: false);
			if (LaserGO.transform.parent.GetComponent<Rotate>())
			{
				LaserGO.transform.parent.GetComponent<Rotate>().enabled = false;
			}
			Destroy(LaserGO);
		}
	}

	/// <summary>
	/// Die and OnDestroy only remove the beam; the parts keep their state.
	/// </summary>
	internal void Die()
	{
		DestroyLaser();
	}

	private void OnDestroy()
	{
		DestroyLaser();
	}

	internal void RemoveDestroyablePart(GameObject gameObject)
	{
		try
		{
			foreach (WeaponPart weapon in Weapons)
			{
				// A part dies when its object is the destroyed part, is a child of it, or is its
				// parent. An exception, such as a part object without a parent, is logged and ends
				// the scan, so later parts stay alive.
				if (weapon.WeaponGO == gameObject || weapon.WeaponGO.transform.parent.gameObject == gameObject || weapon.WeaponGO == gameObject.transform.parent.gameObject)
				{
					weapon.IsDead = true;
				}
			}
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogError("Error in RemoveDestroyablePart for gameObject " + gameObject?.ToString() + " " + ex);
		}
	}
}
