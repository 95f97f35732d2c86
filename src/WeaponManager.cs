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
		public int Index = 1;

		public GameObject WeaponGO;

		public Globals.WeaponTypes WeaponType;

		public ParticleSystem WeaponPS;

		public float XRotation;

		public float YRotation;

		public int SwitchTimeStart;

		public int SwitchTimeEnd;

		public int SwitchTimeReset;

		public float SwitchShootDelay;

		public Vector3 Offset;

		public bool CanRotateY;

		public bool IsHeavy;

		public bool CanRotateShootingOnly;

		public bool IsRandomRotation;

		public float Damage;

		public int ID;

		public WeaponStatus Status;

		public float StatusRemainingTime;

		public int SalveShot;

		internal DateTime LastDate;

		internal bool IsCockpit;

		internal bool IsDead;

		internal float LifeTime;

		internal float ShootTime;

		public Rotate RotateWeaponPrewarm;
	}

	public List<WeaponPart> Weapons;

	public AudioSource AudioSource;

	public int PlayerIndex;

	public bool InitializeWithStart;

	public float WeaponEndurance;

	public bool ShootInWeaponUpdate = true;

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

	public GameObject LaserGO;

	public GameObject Bullet;

	public GameObject BulletGatling;

	public GameObject Electro;

	public bool IsPlayer;

	public bool IsBoss;

	public List<GameObject> LaserGOs = new List<GameObject>();

	private int _targetIndex;

	private int _maxMalfunctions = 2;

	private float _targetChangeTime;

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
		// Enemies reconsider their target every 3 s in two-player games: a dead player is dropped,
		// there is a 1 in 5 random pick, otherwise they take the nearer player.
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
				_targetIndex = UnityEngine.Random.Range(0, 2);
			}
			else if (Globals.Player != null)
			{
				if (Globals.Player2 == null || Vector3.Distance(base.transform.position, Globals.Player.transform.position) < Vector3.Distance(base.transform.position, Globals.Player2.transform.position))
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
		foreach (WeaponPart weapon2 in Weapons)
		{
			weapon2.ShootTime += Time.deltaTime;
			weapon2.LifeTime += Time.deltaTime;
			// Timed weapons fire once per SwitchShootDelay, and only within the [SwitchTimeStart,
			// SwitchTimeEnd) window of a cycle that restarts after SwitchTimeReset seconds.
			if (weapon2.SwitchTimeStart > 0 && !weapon2.IsDead && !(weapon2.ShootTime < weapon2.SwitchShootDelay))
			{
				weapon2.ShootTime = 0f;
				if (weapon2.LifeTime >= (float)weapon2.SwitchTimeStart && weapon2.LifeTime < (float)weapon2.SwitchTimeEnd)
				{
					SingleShoot(weapon2, false);
				}
				if (weapon2.LifeTime > (float)weapon2.SwitchTimeReset)
				{
					weapon2.LifeTime = 0f;
				}
			}
			if (weapon2.CanRotateY && !weapon2.IsDead)
			{
				Vector3 targetPosition;
				if (_targetIndex == 1 && Globals.Player2 != null)
				{
					targetPosition = Globals.Player2.transform.position;
					weapon2.WeaponGO.transform.LookAt(targetPosition);
					// The extra -90 degree yaw and XRotation line up the model's barrel with the
					// LookAt forward axis.
					weapon2.WeaponGO.transform.rotation *= Quaternion.Euler(weapon2.XRotation, -90f, 0f);
				}
				else if (Globals.Player != null)
				{
					targetPosition = Globals.Player.transform.position;
					weapon2.WeaponGO.transform.LookAt(targetPosition);
					weapon2.WeaponGO.transform.rotation *= Quaternion.Euler(weapon2.XRotation, -90f, 0f);
				}
			}
		}
	}

	private void SingleShoot(WeaponPart weapon, bool target, float xRotation = 0f, Globals.WeaponTypes weaponType = Globals.WeaponTypes.Default, bool doShoot = false)
	{
		// With doShoot set, a rocket launcher only fires rockets when the request is for rockets;
		// otherwise it falls through to the bullet branch at the end.
		if (weapon.WeaponType == Globals.WeaponTypes.RocketLauncher && (!doShoot || weaponType == Globals.WeaponTypes.RocketLauncher))
		{
			UnityEngine.Object.Instantiate(Rocket, weapon.WeaponPS.transform.position, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
			AudioSource.clip = SFXRocket;
			AudioSource.Play();
			return;
		}
		if (weapon.WeaponType == Globals.WeaponTypes.SlowBullet)
		{
			if (weapon.WeaponPS != null)
			{
				UnityEngine.Object.Instantiate(SlowBullet, weapon.WeaponPS.transform.position, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
			}
			else
			{
				UnityEngine.Object.Instantiate(SlowBullet, weapon.WeaponGO.transform.position, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform).GetComponent<BulletController>().IsRandomRotation = weapon.IsRandomRotation;
			}
			AudioSource.clip = SFXSlowBullet;
			AudioSource.Play();
			return;
		}
		if (weapon.WeaponType == Globals.WeaponTypes.MineBullet)
		{
			GameObject gameObject;
			if (weapon.WeaponGO != null)
			{
				if (weapon.WeaponPS != null)
				{
					gameObject = UnityEngine.Object.Instantiate(MineBullet, weapon.WeaponPS.transform.position, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
				}
				else
				{
					if (Globals.IsSideScroller)
					{
						gameObject = UnityEngine.Object.Instantiate(MineBullet, weapon.WeaponGO.transform.position + weapon.Offset, weapon.WeaponGO.transform.rotation * Quaternion.Euler(0f, weapon.YRotation + xRotation * 4f, 0f), GalaxySpawner.Instance.transform);
					}
					else
					{
						gameObject = UnityEngine.Object.Instantiate(MineBullet, weapon.WeaponGO.transform.position + weapon.Offset, weapon.WeaponGO.transform.rotation * Quaternion.Euler(0f, 0f, weapon.YRotation), GalaxySpawner.Instance.transform);
					}
					if (TargetPlayerRandam)
					{
						GameObject target2 = Globals.GetPlayerTarget();
						gameObject.GetComponent<BulletController>().Init2dBullet(target2);
					}
				}
			}
			else
			{
				gameObject = UnityEngine.Object.Instantiate(MineBullet, weapon.WeaponPS.transform.position, weapon.WeaponPS.transform.rotation, GalaxySpawner.Instance.transform);
			}
			// Only the weapon with Index 0 plays the mine sound, so several mine launchers don't
			// stack the same clip.
			if (weapon.Index == 0)
			{
				AudioSource.clip = SFXMineBullet;
				AudioSource.Play();
			}
		}
		else
		{
			GameObject gameObject2;
			if (weapon.WeaponPS != null)
			{
				gameObject2 = UnityEngine.Object.Instantiate(Bullet, weapon.WeaponPS.transform.position, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
			}
			else if (weapon.CanRotateShootingOnly)
			{
				Vector3 vector = (Globals.Player != null) ? Globals.Player.transform.position : Vector3.zero;
				if ((_targetIndex == 1 || Globals.Player == null) && Globals.Player2 != null)
				{
					vector = Globals.Player2.transform.position;
				}
				Vector3 vector2 = (vector - base.transform.position).normalized;
				// X is mirrored to match how bullet models are oriented; the bullet is then
				// re-aimed below for the current view mode.
				vector2 = new Vector3(0f - vector2.x, vector2.y, vector2.z);
				gameObject2 = UnityEngine.Object.Instantiate(Bullet, weapon.WeaponGO.transform.position, Quaternion.LookRotation(vector2), GalaxySpawner.Instance.transform);
				gameObject2.transform.LookAt(vector);
				gameObject2.GetComponent<BulletController>().IsForwarding = true;
				if (!Globals.IsSideScroller)
				{
					gameObject2.transform.RotateAround(Vector3.up, -(float)Math.PI / 2f);
				}
				else
				{
					gameObject2.transform.rotation = Quaternion.LookRotation(-vector2);
				}
			}
			else
			{
				gameObject2 = UnityEngine.Object.Instantiate(Bullet, weapon.WeaponGO.transform.position, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
			}
			// Aimed shots copy the gun's orientation and record the owner, so the bullet can't hit
			// the ship that fired it.
			if (target && !weapon.CanRotateShootingOnly)
			{
				gameObject2.transform.eulerAngles = weapon.WeaponGO.transform.eulerAngles;
				if (gameObject2.GetComponent<BulletController>() != null)
				{
					gameObject2.GetComponent<BulletController>().OwnerGo = base.gameObject;
				}
			}
		}
	}

	public void InitializeWeapons(int playerIndex = -1, AudioSource audioSource = null, GameObject bullet = null)
	{
		try
		{
			// A null argument keeps an already assigned source, but if none was assigned a null
			// stays null, so every sound use has to check for null.
			if (AudioSource == null || audioSource != null)
			{
				AudioSource = audioSource;
			}
			PlayerIndex = playerIndex;
			// Enemies in two-player games start on a random player; players and single-player
			// games always use index 0.
			_targetIndex = ((IsPlayer || Globals.Players.Count <= 1) ? 0 : UnityEngine.Random.Range(0, 2));
			// One malfunction per weapon plus one spare for the whole life of this manager; it is
			// never refilled.
			_maxMalfunctions = Weapons.Count + 1;
			foreach (WeaponPart weapon in Weapons)
			{
				if (weapon.RotateWeaponPrewarm != null)
				{
					weapon.RotateWeaponPrewarm.enabled = false;
				}
				// Weapons without a preset offset take it from a child named like a bullet or
				// rocket snap; the particle system is then moved onto that point so muzzle flashes
				// line up.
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
				if (Bullet == null && bullet != null)
				{
					Bullet = bullet;
				}
			}
			foreach (WeaponPart weapon2 in Weapons)
			{
				if (weapon2.WeaponPS != null)
				{
					weapon2.WeaponPS.gameObject.SetActive(value: false);
				}
				weapon2.LastDate = DateTime.Now;
			}
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogError("Error in InitialiseWeapons " + ex);
		}
	}

	/// <summary>
	/// Returns zero when the object itself is the snap point or none is found; a zero offset means
	/// a later call scans again.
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
			foreach (Transform item in weaponGO.transform)
			{
				if (item.name.ToLower().Contains("bullet") || item.name.ToLower().Contains("rocket"))
				{
					if (item.name.ToLower().Contains("snap"))
					{
						return item.localPosition;
					}
				}
			}
		}
		return Vector3.zero;
	}

	public IEnumerator Shoot(bool target = false, bool doShoot = false, int addDamage = 0, int addShootSpeed = 0, float endurance = 1f, AudioClip sfxShoot = null, AudioClip sfxMalfunction = null, bool noMalfunction = false, Globals.WeaponTypes weaponType = Globals.WeaponTypes.Default, float xRotation = 0f)
	{
		// Shooting outside the game state does nothing, so paused or menu input can't spawn
		// bullets.
		if (GameManager.Instance.State != GameManager.States.Game)
		{
			yield break;
		}
		// The player laser creates one beam, the first time only, and loops the shoot sound until
		// DestroyLaser; later calls skip the beam while it exists.
		if (weaponType == Globals.WeaponTypes.Laser && IsPlayer)
		{
			foreach (WeaponPart weapon in Weapons)
			{
				if (weapon.WeaponType == weaponType || weaponType == Globals.WeaponTypes.Laser)
				{
					if (weaponType == Globals.WeaponTypes.Laser && LaserGO == null)
					{
						Vector3 position = new Vector3(0f, 0f, -25f);
						if (IsPlayer)
						{
							position = new Vector3(25f, 0f, 0f);
						}
						LaserGO = UnityEngine.Object.Instantiate(LaserPrefab, position, Quaternion.identity, base.transform);
						LaserGO.transform.localPosition = position;
						UnityEngine.Object.Instantiate(LaserParticle, LaserGO.transform).transform.position = Weapons[0].WeaponGO.transform.position;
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
						GameObject gameObject = UnityEngine.Object.Instantiate(Rocket, weapon.WeaponPS.transform.position + weapon.Offset, weapon.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
						gameObject.GetComponent<RocketController>().PlayerIndex = PlayerIndex;
						gameObject.GetComponent<RocketController>().OwnerGo = base.gameObject;
						gameObject.GetComponent<RocketController>().Hurt = weapon.Damage;
					}
				}
			}
			yield break;
		}
		WeaponEndurance = 0f;
		bool flag = false;
		foreach (WeaponPart weapon2 in Weapons)
		{
			float num = weapon2.Damage;
			if (IsPlayer && !weapon2.IsDead)
			{
				// Player damage is base damage plus the slot's per-level upgrade times the part's
				// level; Gatling reads the small-weapon table, every other type the big one.
				// Example: base 10, upgrade 2, level 3 gives 16.
				num = ((weapon2.WeaponType != Globals.WeaponTypes.Gatling) ? (num + PlayerCreator.instance.WeaponsBig[PlayerCreator.instance.GetSlotIndexById(weapon2.ID)].DamageUpdate * (float)Globals.GetLevelFromPart(PlayerIndex, weapon2.ID)) : (num + PlayerCreator.instance.WeaponsSmall[PlayerCreator.instance.GetSlotIndexById(weapon2.ID)].DamageUpdate * (float)Globals.GetLevelFromPart(PlayerIndex, weapon2.ID)));
				if (weapon2.Status == WeaponStatus.MalFunction && PlayerIndex < Globals.Players.Count && Globals.Players[PlayerIndex].CancelMalfunction)
				{
					weapon2.Status = WeaponStatus.Ready;
					Globals.Players[PlayerIndex].CancelMalfunction = false;
				}
				if (weapon2.WeaponType == Globals.WeaponTypes.RocketLauncher && weapon2.Status == WeaponStatus.Ready)
				{
					WeaponEndurance += 1f;
					GameObject gameObject2 = UnityEngine.Object.Instantiate(Rocket, weapon2.WeaponPS.transform.position + weapon2.Offset, weapon2.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
					gameObject2.GetComponent<RocketController>().PlayerIndex = PlayerIndex;
					gameObject2.GetComponent<RocketController>().OwnerGo = base.gameObject;
					// addDamage is a percentage on top of the upgraded damage: num 16 with
					// addDamage 25 gives 16 + 4 = 20.
					gameObject2.GetComponent<RocketController>().Hurt = num + num * ((float)addDamage / 100f);
					weapon2.Status = WeaponStatus.Reloading;
					// addShootSpeed / 250 is integer division, so the reload only drops by whole
					// seconds: 0 to 249 gives 2.5 s, 250 to 499 gives 1.5 s.
					weapon2.StatusRemainingTime = 2.5f - (float)(addShootSpeed / 250);
					flag = true;
				}
				else if ((weapon2.WeaponType == Globals.WeaponTypes.Electro) & doShoot)
				{
					WeaponEndurance += 1f;
					BulletController component = UnityEngine.Object.Instantiate(Electro, weapon2.WeaponPS.transform.position, weapon2.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform).GetComponent<BulletController>();
					component.PlayerIndex = PlayerIndex;
					component.IsHeavy = weapon2.IsHeavy;
					component.IsComboRelevant = weapon2.IsCockpit;
					component.OwnerGo = base.gameObject;
					component.Hurt = num + num * ((float)addDamage / 100f);
					flag = true;
				}
				if (weapon2.WeaponType == Globals.WeaponTypes.Gatling && (weapon2.Status == WeaponStatus.Ready || weapon2.Status == WeaponStatus.Shooting) && DateTime.Now - weapon2.LastDate > TimeSpan.FromMilliseconds(60 - addShootSpeed / 2))
				{
					WeaponEndurance += 0.1f;
					weapon2.Status = WeaponStatus.Shooting;
					weapon2.StatusRemainingTime = 0.05f;
					// Only weapon ID 104 can jam on this path, a 1 in 200 chance per bullet; a jam
					// costs the shot and locks the gun for 4.2 s.
					if (!noMalfunction && _maxMalfunctions > 0 && weapon2.ID == 104 && UnityEngine.Random.Range(0, 200) == 0)
					{
						if (AudioSource != null && sfxMalfunction != null)
						{
							AudioSource.clip = sfxMalfunction;
							AudioSource.Play();
						}
						_maxMalfunctions--;
						weapon2.Status = WeaponStatus.MalFunction;
						weapon2.StatusRemainingTime = 4.2f;
					}
					else if (weapon2.Status != WeaponStatus.MalFunction)
					{
						GameObject gameObject3 = UnityEngine.Object.Instantiate(BulletGatling, weapon2.WeaponPS.transform.position, weapon2.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
						gameObject3.GetComponent<BulletController>().PlayerIndex = PlayerIndex;
						gameObject3.GetComponent<BulletController>().OwnerGo = base.gameObject;
						gameObject3.GetComponent<BulletController>().IsComboRelevant = weapon2.IsCockpit;
						gameObject3.GetComponent<BulletController>().Hurt = num + num * ((float)addDamage / 100f);
						// Non-cockpit, non-heavy player guns deal two thirds of the damage at two
						// thirds of the size, so side guns don't outclass the cockpit.
						if (!weapon2.IsCockpit && IsPlayer && !weapon2.IsHeavy)
						{
							gameObject3.GetComponent<BulletController>().Hurt *= 0.66f;
							gameObject3.transform.localScale *= 0.66f;
						}
						weapon2.LastDate = DateTime.Now;
						weapon2.SalveShot++;
						// After 43 bullets the Gatling takes a 4 s reload, because the counter is
						// checked after the increment.
						if (weapon2.SalveShot > 42)
						{
							weapon2.SalveShot = 0;
							weapon2.Status = WeaponStatus.Reloading;
							weapon2.StatusRemainingTime = 4f;
						}
						flag = true;
					}
				}
				if (doShoot && weapon2.Status == WeaponStatus.Ready && (weapon2.WeaponType == Globals.WeaponTypes.Default || weapon2.WeaponType == Globals.WeaponTypes.Triple))
				{
					if (weapon2.WeaponPS == null)
					{
						weapon2.WeaponPS = weapon2.WeaponGO.GetComponent<ParticleSystem>();
						if (weapon2.WeaponPS == null)
						{
							weapon2.WeaponPS = weapon2.WeaponGO.GetComponentInChildren<ParticleSystem>();
						}
					}
					weapon2.Status = WeaponStatus.Shooting;
					weapon2.StatusRemainingTime = 0.05f;
					// Only weapon ID 101 can jam here, with a 1 in 50 chance per shot, and only
					// while the malfunction budget lasts.
					if (!noMalfunction && _maxMalfunctions > 0 && weapon2.ID == 101 && UnityEngine.Random.Range(0, 50) == 0)
					{
						if (AudioSource != null && sfxMalfunction != null)
						{
							// The budget is spent and the hint shown only when both a source and a
							// clip exist; without sound the weapon still jams but the budget is
							// kept.
							_maxMalfunctions--;
							if (!Globals.HintWasShownMalfunction)
							{
								Globals.HintWasShownMalfunction = true;
								CutsceneInGameManager.Instance.FillHintWithPausePanel(GUITranslator.Instance.GetLocalisedText("_HintRustyWeapons"), CutsceneInGameManager.Instance.HintMalfunction);
							}
							AudioSource.clip = sfxMalfunction;
							AudioSource.Play();
						}
						weapon2.Status = WeaponStatus.MalFunction;
						weapon2.StatusRemainingTime = 4.2f;
					}
					Vector3 position2 = ((!(weapon2.WeaponPS != null)) ? FindBulletSnap(weapon2.WeaponGO) : weapon2.WeaponPS.transform.position);
					WeaponEndurance += 1f;
					if (weapon2.WeaponType != Globals.WeaponTypes.Triple)
					{
						GameObject gameObject4 = UnityEngine.Object.Instantiate(Bullet, position2, weapon2.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
						BulletController component2 = gameObject4.GetComponent<BulletController>();
						component2.PlayerIndex = PlayerIndex;
						component2.OwnerGo = base.gameObject;
						component2.IsComboRelevant = weapon2.IsCockpit;
						component2.IsHeavy = weapon2.IsHeavy;
						gameObject4.GetComponent<BulletController>().Hurt = num + num * ((float)addDamage / 100f);
						if (!weapon2.IsCockpit && IsPlayer && !weapon2.IsHeavy)
						{
							gameObject4.GetComponent<BulletController>().Hurt *= 0.6f;
							gameObject4.transform.localScale *= 0.64f;
						}
						weapon2.SalveShot++;
						flag = true;
					}
					// Triple fires only while the caller's endurance is above 0.15; the two side
					// bullets are turned 6 degrees either way and shifted 0.25 up or down, around
					// Y in top-down mode and around Z in side-scroller mode.
					if (weapon2.WeaponType == Globals.WeaponTypes.Triple && endurance > 0.15f)
					{
						GameObject gameObject5 = UnityEngine.Object.Instantiate(Bullet, position2, weapon2.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
						BulletController component3 = gameObject5.GetComponent<BulletController>();
						component3.PlayerIndex = PlayerIndex;
						component3.OwnerGo = base.gameObject;
						gameObject5.GetComponent<BulletController>().Hurt = num + num * ((float)addDamage / 100f);
						if (IsPlayer)
						{
							gameObject5.GetComponent<BulletController>().Hurt *= 0.6f;
							gameObject5.transform.localScale *= 0.6f;
						}
						Quaternion quaternion = weapon2.WeaponGO.transform.rotation;
						if (!Globals.IsSideScroller)
						{
							quaternion *= Quaternion.Euler(Vector3.up * 6f);
						}
						else
						{
							quaternion *= Quaternion.Euler(Vector3.forward * 6f);
						}
						GameObject gameObject6 = UnityEngine.Object.Instantiate(Bullet, position2 + Vector3.up * 0.25f, quaternion, GalaxySpawner.Instance.transform);
						gameObject6.GetComponent<BulletController>().PlayerIndex = PlayerIndex;
						gameObject6.GetComponent<BulletController>().OwnerGo = base.gameObject;
						gameObject6.GetComponent<BulletController>().Hurt = num + num * ((float)addDamage / 100f);
						if (IsPlayer)
						{
							gameObject6.GetComponent<BulletController>().Hurt *= 0.6f;
							gameObject6.transform.localScale *= 0.6f;
						}
						Quaternion quaternion2 = weapon2.WeaponGO.transform.rotation;
						if (!Globals.IsSideScroller)
						{
							quaternion2 *= Quaternion.Euler(-Vector3.up * 6f);
						}
						else
						{
							quaternion2 *= Quaternion.Euler(-Vector3.forward * 6f);
						}
						GameObject gameObject7 = UnityEngine.Object.Instantiate(Bullet, position2 - Vector3.up * 0.25f, quaternion2, GalaxySpawner.Instance.transform);
						gameObject7.GetComponent<BulletController>().PlayerIndex = PlayerIndex;
						gameObject7.GetComponent<BulletController>().OwnerGo = base.gameObject;
						gameObject7.GetComponent<BulletController>().Hurt = num + num * ((float)addDamage / 100f);
						if (IsPlayer)
						{
							gameObject7.GetComponent<BulletController>().Hurt *= 0.6f;
							gameObject7.transform.localScale *= 0.6f;
						}
						// Resetting SalveShot here is what lets the block below fire again
						// straight after the spread.
						weapon2.SalveShot = 0;
						weapon2.Status = WeaponStatus.Reloading;
						weapon2.StatusRemainingTime = 1f;
					}
					// SalveShot is zero both on a fresh Default weapon and right after a Triple
					// volley resets it, so this block adds one more bullet in those cases; a
					// Default weapon's first call therefore spawns two bullets.
					if (weapon2.SalveShot == 0)
					{
						GameObject gameObject8 = UnityEngine.Object.Instantiate(Bullet, position2, weapon2.WeaponGO.transform.rotation, GalaxySpawner.Instance.transform);
						BulletController component4 = gameObject8.GetComponent<BulletController>();
						component4.PlayerIndex = PlayerIndex;
						component4.OwnerGo = base.gameObject;
						component4.IsComboRelevant = weapon2.IsCockpit;
						component4.IsHeavy = weapon2.IsHeavy;
						gameObject8.GetComponent<BulletController>().Hurt = num + num * ((float)addDamage / 100f);
						if (!weapon2.IsCockpit && IsPlayer && !weapon2.IsHeavy)
						{
							gameObject8.GetComponent<BulletController>().Hurt *= 0.6f;
							gameObject8.transform.localScale *= 0.64f;
						}
						weapon2.SalveShot++;
						flag = true;
					}
				}
				// Low endurance (below 0.1) forces every non-jammed weapon into a 0.2 s overheat,
				// even one that just fired this call; a jam is never downgraded to an overheat.
				if (endurance < 0.1 && weapon2.Status != WeaponStatus.MalFunction)
				{
					weapon2.Status = WeaponStatus.Overheated;
					weapon2.StatusRemainingTime = 0.2f;
				}
			}
			else if (weapon2.SwitchTimeStart == 0 && !weapon2.IsDead)
			{
				if (weapon2.WeaponType == Globals.WeaponTypes.Laser)
				{
					// A boss may re-fire the laser every 8 s even if the beam still exists; other
					// enemies fire only once no beam exists.
					if (LaserGO == null || (IsBoss && DateTime.Now - _lastActionTime > TimeSpan.FromSeconds(8.0)))
					{
						_lastActionTime = DateTime.Now;
						WeaponEndurance += 1f;
						if (!IsBoss)
						{
							if (weapon2.RotateWeaponPrewarm != null)
							{
								weapon2.RotateWeaponPrewarm.enabled = true;
							}
							LaserGO = UnityEngine.Object.Instantiate(LaserPrefab, new Vector3(0f, 0f, 22f), Quaternion.identity, base.transform);
							LaserGO.transform.localPosition = new Vector3(0f, 0f, -22f);
							UnityEngine.Object.Instantiate(LaserParticle, LaserGO.transform).transform.position = Weapons[0].WeaponGO.transform.position;
						}
						else if (UnityEngine.Random.Range(0, Weapons.Count) == 0)
						{
							Rotate componentInChildren = weapon2.WeaponGO.GetComponentInChildren<Rotate>();
							// A rotator that already carries a spawned child keeps that beam, so a
							// boss weapon never stacks two lasers.
							if (componentInChildren.SpawnChild == null)
							{
								Vector3 position3 = weapon2.WeaponGO.transform.Find("mega-laser-front-SNAP-BULLET").localPosition + Vector3.right * 25f;
								LaserGO = UnityEngine.Object.Instantiate(LaserPrefab, position3, Quaternion.identity, weapon2.WeaponGO.transform);
								LaserGO.transform.localPosition = position3;
								LaserGO.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
								UnityEngine.Object.Instantiate(LaserParticle, LaserGO.transform).transform.position = Weapons[0].WeaponGO.transform.position;
								componentInChildren.AddSpawnChild(LaserGO);
								if (weapon2.RotateWeaponPrewarm != null)
								{
									weapon2.RotateWeaponPrewarm.enabled = true;
								}
							}
						}
						flag = true;
					}
				}
				else
				{
					WeaponEndurance += 1f;
					SingleShoot(weapon2, target, xRotation, weaponType, doShoot);
					flag = true;
				}
			}
			// flag is never cleared inside the loop, so once one weapon fires, every later weapon
			// also plays the sound and shows its muzzle flash.
			if (flag && weapon2.Status != WeaponStatus.MalFunction)
			{
				if (AudioSource != null && sfxShoot != null)
				{
					AudioSource.clip = sfxShoot;
					AudioSource.pitch = UnityEngine.Random.Range(0.95f, 1.15f);
					AudioSource.Play();
				}
				if (weapon2.WeaponPS != null)
				{
					weapon2.WeaponPS.gameObject.SetActive(value: true);
				}
			}
		}
		// Muzzle flashes stay on for 0.1 s and are then switched off for all weapons, including
		// ones that didn't fire.
		yield return new WaitForSeconds(0.1f);
		foreach (WeaponPart weapon3 in Weapons)
		{
			if (weapon3.WeaponPS != null)
			{
				weapon3.WeaponPS.gameObject.SetActive(value: false);
			}
		}
	}

	private Vector3 FindHighestVert(GameObject target)
	{
		Vector3 max = target.GetComponentInChildren<MeshRenderer>().bounds.max;
		Matrix4x4 localToWorldMatrix = target.transform.localToWorldMatrix;
		return localToWorldMatrix.MultiplyPoint3x4(max);
	}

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
			if (LaserGO.GetComponent<LaserController>().PlayerIndex == 0 && Globals.Player != null)
			{
				Globals.Player.GetComponent<PlayerControl>().StopSFXExtra();
			}
			else if (LaserGO.GetComponent<LaserController>().PlayerIndex == 1 && Globals.Player2 != null)
			{
				Globals.Player2.GetComponent<PlayerControl>().StopSFXExtra();
			}
			LaserGO.SetActive(value: false);
			// The parent rotator is stopped before the beam is destroyed, so the spinning prewarm
			// doesn't keep running without a laser.
			if ((bool)LaserGO.transform.parent.GetComponent<Rotate>())
			{
				LaserGO.transform.parent.GetComponent<Rotate>().enabled = false;
			}
			UnityEngine.Object.Destroy(LaserGO);
		}
	}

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
				// A part counts as destroyed when the removed object is the weapon itself, its
				// parent, or its child; missing parents throw, which the catch logs.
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
