/*
 * Runs one gun turret, enemy or player-owned, from setup through death. Start counts it as a level
 * structure, snaps its model parts together and scales Energy by difficulty. While the turret is
 * within 36 units of the camera on the play plane, Update picks a target, aims the head and weapon
 * holder, and fires rocket salvos or Gatling bursts on DateTime-based timers. The trigger and
 * collision handlers lower Energy when player bullets, lasers, rockets or ramming hit the turret.
 * Once Energy reaches zero, Die awards score, drops items and destroys the object. Freeze halts
 * Update but not the hit handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts;
using UnityEngine;

public class TurretController : MonoBehaviour
{
	public TurretController.TurretTypes TurretType;
	public bool IsPlayer;
	public bool IsStatic;
	public GameObject Bullet;
	public GameObject Rocket;
	public GameObject MetalBigItemPrefab;
	public GameObject TurretBase;
	public GameObject TurretHead;
	public GameObject TurretWeapon;
	public GameObject TurretWeaponHolder;
	public GameObject ShootRotateElements;
	public GameObject ShootFlarePS;
	public GameObject SmokePS;
	public GameObject[] FirePoints;
	public GameObject PSExplosion;
	public GameObject PSEnergyLow;
	public GameObject PSImpact;
	public AudioSource AudioSourceShoot;
	public AudioSource AudioSourceImpact;
	public AudioClip SFXBaseShot;
	public AudioClip SFXGotHit;
	public bool IsDead;
	/// <summary>
	/// Set only by Update's acquisition step; static turrets skip that step, so for them it stays
	/// null.
	/// </summary>
	private GameObject target;
	/// <summary>
	/// Gatling burst switch. It is false by default, so the first burst waits for the 8-second
	/// reset in Update unless the turret is static.
	/// </summary>
	private bool _doShoot;
	/// <summary>
	/// Volleys fired in the current burst; drives the burst length and which volleys emit smoke.
	/// </summary>
	private int _bullets;
	/// <summary>
	/// Both timers start in Start and are compared with DateTime.Now, so firing cadence follows
	/// wall-clock time, not scaled game time, and keeps running while paused or out of range.
	/// </summary>
	private DateTime lastRocketDate;
	private DateTime lastGatlingDate;
	public int Score = 25;
	/// <summary>
	/// Hit points before difficulty scaling; bullets take 1, rockets 4, and lasers and ramming take
	/// an amount scaled by frame time.
	/// </summary>
	public float Energy = 20f;

	/// <summary>
	/// Set by Freeze; makes Update return immediately for the rest of the object's life.
	/// </summary>
	private bool _freeze;

	/// <summary>
	/// Registers the turret in the level structure count, routes both audio sources to the combat
	/// mix and starts both fire timers before scaling Energy; with a DifficultyFactor of 1.5, the
	/// default 20 becomes 30.
	/// </summary>
	private void Start()
	{
		Globals.LevelStructures++;

		Globals.ConfigureAudioSource(AudioSourceImpact, Globals.MixingType.Combat);
		Globals.ConfigureAudioSource(AudioSourceShoot, Globals.MixingType.Combat);

		lastRocketDate = DateTime.Now;
		lastGatlingDate = DateTime.Now;

		this.Init(this.TurretBase, this.TurretHead, this.TurretWeaponHolder, this.TurretWeapon);

		this.Energy *= Globals.DifficultyFactor;
	}

	/// <summary>
	/// Positions the head on the base, the weapon holder on the head and the weapon on the holder
	/// by matching the named snap points on each pair, so each part follows the pose just set on
	/// its parent. Top-down enemy turrets also get an 80-unit tall capsule collider.
	/// </summary>
	private void Init(GameObject turretBase, GameObject head, GameObject weaponHolder, GameObject weapon)
	{
		head.transform.localPosition = Creatorhelper.GetPositionSnapAt(turretBase.transform, head.transform, "CANNON-TOWER-BASE-SNAP-HEAD", "no2ndsnap", "CANNON-TOWER-HEAD-SNAP-BASE", false);
		head.transform.localRotation = Creatorhelper.GetRotationSnapAt(turretBase.transform, head.transform, "CANNON-TOWER-BASE-SNAP-HEAD", "no2ndsnap", "CANNON-TOWER-HEAD-SNAP-BASE", false);
		
		weaponHolder.transform.localPosition = Creatorhelper.GetPositionSnapAt(head.transform, weaponHolder.transform, "CANNON-TOWER-HEAD-SNAP-WEAPON-HOLDER", "no2ndsnap", "CANNON-TOWER-WEAPON-HOLDER-SNAP-HEAD", false);
		weaponHolder.transform.localRotation = Creatorhelper.GetRotationSnapAt(head.transform, weaponHolder.transform, "CANNON-TOWER-HEAD-SNAP-WEAPON-HOLDER", "no2ndsnap", "CANNON-TOWER-WEAPON-HOLDER-SNAP-HEAD", false);
		
		weapon.transform.localPosition = Creatorhelper.GetPositionSnapAt(weaponHolder.transform, weapon.transform, "CANNON-TOWER-WEAPON-HOLDER-SNAP-WEAPON", "no2ndsnap", "CANNON-TOWER-WEAPON001-SNAP-WEAPON-HOLDER", false);
		weapon.transform.localRotation = Creatorhelper.GetRotationSnapAt(weaponHolder.transform, weapon.transform, "CANNON-TOWER-WEAPON-HOLDER-SNAP-WEAPON", "no2ndsnap", "CANNON-TOWER-WEAPON001-SNAP-WEAPON-HOLDER", false);

		if (!Globals.IsSideScroller && !this.IsPlayer)
		{
			GetComponent<CapsuleCollider>().height = 80f;
		}

		Globals.SetReflections(gameObject);
	}

	/// <summary>
	/// Stops all Update work, including aiming, firing and the off-screen cleanup; the hit handlers
	/// still run.
	/// </summary>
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

		if (!GameManager.Instance._isPaused)
		{
			float cameraDistance;
			// Distance is measured on the play plane only: y/z in side-scroller mode and x/z
			// otherwise, so camera height is ignored. Turrets 36 units or farther away neither aim
			// nor fire.
			if (Globals.IsSideScroller)
				cameraDistance = Vector2.Distance(new Vector2(transform.position.y, transform.position.z), new Vector2(Camera.main.transform.position.y, Camera.main.transform.position.z));
			else
				cameraDistance = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(Camera.main.transform.position.x, Camera.main.transform.position.z));
			if (cameraDistance < 36f)
			{
				// Enemy turrets lock onto the player target and player turrets onto the nearest
				// enemy; once set, the target is kept until it is destroyed and compares equal to
				// null.
				if (this.target == null && !this.IsStatic)
				{
					if (!this.IsPlayer)
						this.target = Globals.GetPlayerTarget();
					else
						this.target = Globals.GetNearestEnemy(transform.position);
				}
				if (this.target != null)
				{
					// Looking at a point at the head's own height keeps the head level, turning it
					// only about y before the extra -90 degree yaw is applied.
					this.TurretHead.transform.LookAt(new Vector3(this.target.transform.position.x, this.TurretHead.transform.position.y, this.target.transform.position.z));
					this.TurretHead.transform.rotation *= Quaternion.Euler(0f, -90f, 0f);
					if (this.TurretWeaponHolder != null)
					{
						// Tilts the holder by 50 minus the target distance: a target 20 units away
						// gives 30 degrees about z, one 50 units away gives 0, and farther ones go
						// negative.
						this.TurretWeaponHolder.transform.localRotation = Quaternion.Euler(0f, 0f, 50f - Vector3.Distance(this.target.transform.position, transform.position));
					}
				}
				if (this.TurretType == TurretController.TurretTypes.Rocket)
				{
					// The shot sound starts once 3200 ms have passed and the shoot source is not
					// mid-clip (time 0), so it leads the salvo launched at 3600 ms by about 400
					// ms.
					if (DateTime.Now - this.lastRocketDate > TimeSpan.FromMilliseconds(3200.0) && this.AudioSourceShoot.time == 0)
						PlaySFXShoot(this.SFXBaseShot);

					if (DateTime.Now - this.lastRocketDate > TimeSpan.FromMilliseconds(3600.0))
					{
						// Rockets launch whether or not a target was found, one per fire point.
						// Their smoke is parented under the flare object, so it is hidden whenever
						// the flare is switched off.
						foreach (GameObject firePoint in this.FirePoints)
						{
							GameObject newSmoke = Instantiate(this.SmokePS, firePoint.transform.position, Quaternion.identity, this.ShootFlarePS.transform);
							StartCoroutine(DestroySmoke(2f, newSmoke));

							this.ShootFlarePS.SetActive(true);
							StartCoroutine(SetFlareTimer(0.2f));

							GameObject rocket = Instantiate(this.Rocket, firePoint.transform.position, this.TurretWeapon.transform.rotation, GalaxySpawner.Instance.transform);
							rocket.transform.position = firePoint.transform.position;
							// Only player turret rockets get the IsPlayer, IsTurret and Rocket tag
							// settings; enemy rockets keep the prefab's values. Every rocket gets
							// PlayerIndex -1 and this turret as owner.
							if (this.IsPlayer)
							{
								rocket.GetComponent<RocketController>().IsPlayer = this.IsPlayer;
								rocket.GetComponent<RocketController>().IsTurret = true;
								rocket.tag = "Rocket";
							}
							rocket.GetComponent<RocketController>().Target = this.target;
							rocket.GetComponent<RocketController>().PlayerIndex = -1;
							rocket.GetComponent<RocketController>().OwnerGo = gameObject;
						}
						this.lastRocketDate = DateTime.Now;
					}
				}
				else if (this.target != null && this.TurretType == TurretController.TurretTypes.Gatling && DateTime.Now - this.lastGatlingDate > TimeSpan.FromMilliseconds(240.0) && this._doShoot)
				{
					// A Gatling volley fires every 240 ms while a target exists and a burst is on.
					// The counter switches the burst off once it passes 16, yet that 17th volley
					// still fires, so a burst is 17 volleys long.
					this._bullets++;
					if (this._bullets > 16)
						this._doShoot = !this._doShoot;
					foreach (GameObject firePoint in this.FirePoints)
					{
						// Smoke appears only on volleys 5 and 10, the multiples of 5 below 12, and
						// only while the spawner exists.
						if (this._bullets < 12 && ((this._bullets % 5) == 0) && GalaxySpawner.Instance != null)
						{
							GameObject newSmoke = Instantiate(this.SmokePS, firePoint.transform.position, this.TurretWeapon.transform.rotation, GalaxySpawner.Instance.transform);
							StartCoroutine(DestroySmoke(1.5f, newSmoke));
						}
						PlaySFXShoot(this.SFXBaseShot);

						// Each fire point re-enables the flare and starts its own off-timer; the
						// first timer to expire hides it.
						this.ShootFlarePS.SetActive(true);
						StartCoroutine(SetFlareTimer(0.1f));

						if (GalaxySpawner.Instance != null)
						{
							GameObject bullet = Instantiate(this.Bullet, firePoint.transform.position, this.TurretWeapon.transform.rotation, GalaxySpawner.Instance.transform);
							bullet.GetComponent<BulletController>().IsPlayer = this.IsPlayer;
							// Player bullets get the tag that enemy hit handlers check; enemy
							// bullets get PlayerIndex -1 instead. Every turret bullet deals 1.5
							// and carries the target and owner.
							if (this.IsPlayer)
								bullet.tag = "PlayerBullet";
							else
								bullet.GetComponent<BulletController>().PlayerIndex = -1;
							bullet.GetComponent<BulletController>().IsTurret = true;
							bullet.GetComponent<BulletController>().Hurt = 1.5f;
							bullet.GetComponent<BulletController>().Target = this.target;
							bullet.GetComponent<BulletController>().OwnerGo = gameObject;
						}
					}
					this.lastGatlingDate = DateTime.Now;
				}
				// Starts a new burst 8 seconds after the last volley. Static turrets reset every
				// frame, so their Gatling never pauses between bursts.
				if ((!this._doShoot && DateTime.Now - this.lastGatlingDate > TimeSpan.FromSeconds(8.0)) || this.IsStatic)
				{
					this._bullets = 0;
					this._doShoot = true;
				}
			}
		}

		// Runs outside the camera-distance check. A turret that scrolls past the bottom edge is
		// removed, which resets the player 1 destroy combo and counts toward the not-hit combo.
		if (!Globals.IsSideScroller)
		{
			if (transform.position.z < -Globals.ZMax - 1f)
			{
				Globals.ComboDestroyP1 = 0;
				Globals.IncPlayerNotHitCombo();
				Destroy(gameObject);
			}
		}
		else if (transform.position.z < -Globals.XMax - 3)
		{
			Globals.ComboDestroyP1 = 0;
			Globals.IncPlayerNotHitCombo();
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Removes a smoke instance after the given delay; both fire modes use it.
	/// </summary>
	private IEnumerator DestroySmoke(float sec, GameObject newSmoke)
	{
		yield return new WaitForSeconds(sec);
		Destroy(newSmoke);
		yield break;
	}

	/// <summary>
	/// Hides the shared flare after the given delay, whichever volley started it.
	/// </summary>
	private IEnumerator SetFlareTimer(float sec)
	{
		yield return new WaitForSeconds(sec);
		this.ShootFlarePS.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Replaces the shoot clip and restarts it without looping; skipped when no shoot source is
	/// assigned.
	/// </summary>
	public void PlaySFXShoot(AudioClip sfx)
	{
		if (this.AudioSourceShoot != null)
		{
			this.AudioSourceShoot.clip = sfx;
			this.AudioSourceShoot.loop = false;
			this.AudioSourceShoot.Play();
		}
	}

	public void PlaySFXImpact(AudioClip sfx)
	{
		this.AudioSourceImpact.clip = sfx;
		this.AudioSourceImpact.loop = false;
		this.AudioSourceImpact.Play();
	}

	/// <summary>
	/// Only enemy turrets take damage here, and IsDead stops further hits once dying. playerIndex
	/// stays -1 unless the hitting projectile reports an owner, and it is passed to Die.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
        if (!IsDead)
        {
            int playerIndex = -1;
            if (other.gameObject.CompareTag("PlayerBullet") && !this.IsPlayer)
            {
				if (this.PSImpact != null)
				{
					GameObject impact = Instantiate(this.PSImpact, other.transform.position, transform.rotation, transform);
					float scale = UnityEngine.Random.Range(1.2f, 2f);
					impact.transform.localScale = new Vector3(scale, scale, scale);
				}

				PlaySFXImpact(SFXGotHit);

                // Lasers are found on the collider or a parent. They are not destroyed, and each
                // trigger entry drains 500 energy per second of frame time, about 8.3 at 60 frames
                // per second.
                if (other.gameObject.GetComponent<LaserController>() != null
                || other.gameObject.GetComponentInParent<LaserController>() != null)
				{
					playerIndex = other.gameObject.GetComponentInParent<LaserController>().PlayerIndex;
					this.Energy -= Time.deltaTime * 500f;
				}
				else
				{
					// Ordinary bullets take 1 energy and are destroyed; they score 1 only when
					// fired by a player (index above -1).
					Energy--;
					playerIndex = other.GetComponent<BulletController>().PlayerIndex;
					if (playerIndex > -1)
						Globals.PlayerHUDLeft.AddScore(1f, transform.position);
					UnityEngine.Random.Range(1.6f, 2.5f);
					if (Energy > 0)
					{
						Hashtable hashtable = new Hashtable();
						hashtable.Add("Position", transform.position);

						GameManager.Instance.AudioManager.Play("IMPACT_Concrete_Slab_on_Concrete_Slab_Short_Dark_mono", hashtable);

						// The low-energy effect grows more likely as Energy falls: Random.Range(0,
						// Energy) < 1 is about a one-in-four chance at 4 energy and certain at or
						// below 1.
						if (UnityEngine.Random.Range(0f, Energy) < 1f && PSEnergyLow != null)
							Instantiate(PSEnergyLow, other.transform.position, transform.rotation, transform);
					}
					Destroy(other.gameObject);
				}

				// Passes true for index 0 and false for every other index below 2, including -1;
				// indices of 2 or more skip the call.
				if (playerIndex < 2)
	        		CutsceneInGameManager.Instance.PlayInGameFunk(playerIndex == 0, CutsceneInGameManager.Happenings.ShotEnemy);
            }
            else if (other.gameObject.CompareTag("Rocket") && !this.IsPlayer)
            {
                if(this.PSImpact != null)
				{
					GameObject impact = Instantiate(this.PSImpact, other.transform.position, transform.rotation, transform);
					float scale = UnityEngine.Random.Range(1.2f, 2f);
					impact.transform.localScale = new Vector3(scale, scale, scale);
				}
				PlaySFXImpact(SFXGotHit);

				playerIndex = other.GetComponent<RocketController>().PlayerIndex;

                // Rockets take 4 energy, always score 3 and spawn a randomly sized explosion under
                // the spawner before being destroyed.
                this.Energy -= 4f;
				Globals.PlayerHUDLeft.AddScore(3f, transform.position);

				GameObject explosionGo = Instantiate<GameObject>(this.PSExplosion, other.transform.position, transform.rotation, GalaxySpawner.Instance.transform);
				float size = UnityEngine.Random.Range(1.5f, 2.5f);
				explosionGo.transform.localScale = new Vector3(size, size, size);

				Hashtable hashtable = new Hashtable();
				hashtable.Add("Position", transform.position);

				GameManager.Instance.AudioManager.Play("DEMOLISH_Metal_Quick_stereo", hashtable);

				Destroy(other.gameObject);
            }

            // Die receives the hit position, which places the scrap item, and the attacker index,
            // which may still be -1.
            if (this.Energy <= 0f)
            {
                this.Die(other.transform.position, playerIndex);
            }
        }
	}

	/// <summary>
	/// Handles physical contacts rather than triggers: player ramming, bullets with combo tracking,
	/// and rockets.
	/// </summary>
	private void OnCollisionEnter(Collision collision)
	{
        if (!IsDead)
        {
            int playerIndex = -1;
            if (collision.gameObject.CompareTag("Player") && !this.IsPlayer)
            {
				PlaySFXImpact(SFXGotHit);

				if (collision.gameObject.GetComponent<PlayerControl>() != null)
					playerIndex = collision.gameObject.GetComponent<PlayerControl>().PlayerIndex;
				// Ramming costs 1000 energy per second of frame time, about 16.7 at 60 frames per
				// second, and the player takes a quarter of that in return.
				Energy -= Time.deltaTime * 1000f;

				if (Energy > 0f)
				{
					if (this.PSImpact != null)
					{
						GameObject impact = Instantiate(this.PSImpact, collision.transform.position, transform.rotation, transform);
						float scale = UnityEngine.Random.Range(1.2f, 2f);
						impact.transform.localScale = new Vector3(scale, scale, scale);
					}

					Hashtable hashtable = new Hashtable();
					hashtable.Add("Position", collision.transform.position);

					GameManager.Instance.AudioManager.Play("DEMOLISH_Metal_Quick_stereo", hashtable);

					if (UnityEngine.Random.Range(0f, Energy) == 0f)
						Instantiate(this.PSEnergyLow, collision.contacts[0].point, transform.rotation, transform);
				}
                
                if (collision.gameObject.GetComponent<PlayerControl>() != null)
                    collision.gameObject.GetComponent<PlayerControl>().Hit(Time.deltaTime * 250f, gameObject);
            }
            else if (collision.gameObject.CompareTag("PlayerBullet") && !this.IsPlayer)
            {
                if (this.PSImpact != null)
				{
					GameObject impact = Instantiate(this.PSImpact, collision.transform.position, transform.rotation, transform);
					float scale = UnityEngine.Random.Range(1.2f, 2f);
					impact.transform.localScale = new Vector3(scale, scale, scale);
				}
				PlaySFXImpact(SFXGotHit);

				// Bullet collisions feed the per-player bullet combos for index 0 or 1 and always
				// score 1, whoever fired.
				playerIndex = collision.gameObject.GetComponent<BulletController>().PlayerIndex;
				if (playerIndex == 0)
					Globals.ComboBulletsP1++;
                else if (playerIndex == 1)
					Globals.ComboBulletsP2++;

                Energy --;
				Globals.PlayerHUDLeft.AddScore(1f, transform.position);

				if (Energy > 0)
				{
					Hashtable hashtable = new Hashtable();
					hashtable.Add("Position", transform.position);

					GameManager.Instance.AudioManager.Play("IMPACT_Concrete_Slab_on_Concrete_Slab_Short_Dark_mono", hashtable);

					if (UnityEngine.Random.Range(0f, Energy) < 1f)
						Instantiate(this.PSEnergyLow, collision.transform.position, transform.rotation, transform);
				}

                Destroy(collision.gameObject);
            }
            else if (collision.gameObject.CompareTag("Rocket") && !this.IsPlayer)
            {
                if (this.PSImpact != null)
				{
					GameObject impact = Instantiate(this.PSImpact, collision.transform.position, transform.rotation, transform);
					float scale = UnityEngine.Random.Range(1.2f, 2f);
					impact.transform.localScale = new Vector3(scale, scale, scale);
				}
				PlaySFXImpact(SFXGotHit);

				playerIndex = collision.gameObject.GetComponent<RocketController>().PlayerIndex;

                this.Energy -= 4f;
				Globals.PlayerHUDLeft.AddScore(3f, transform.position);

				GameObject explosionGo =  Instantiate<GameObject>(this.PSExplosion, collision.transform.position, transform.rotation, GalaxySpawner.Instance.transform);
				float size = UnityEngine.Random.Range(1.5f, 2.5f);
				explosionGo.transform.localScale = new Vector3(size, size, size);

				Hashtable hashtable = new Hashtable();
				hashtable.Add("Position", transform.position);

				GameManager.Instance.AudioManager.Play("DEMOLISH_Metal_Quick_stereo", hashtable);

				// Unlike the trigger path, the rocket runs its own Explode rather than being
				// destroyed here.
				collision.gameObject.GetComponent<RocketController>().Explode();
            }

            if (this.Energy <= 0f)
            {
                this.Die(collision.transform.position, playerIndex);
            }
        }
	}

	/// <summary>
	/// Hits from both handlers can land in the same frame before Destroy takes effect at frame end,
	/// so the IsDead guard keeps score and counters from being awarded twice.
	/// </summary>
	private void Die(Vector3 position, int playerIndex)
	{
        if (!IsDead)
        {
            IsDead = true;

            Globals.ComboDestroyP1++;
            Globals.IncPlayerNotHitCombo();
			Globals.EnemyDestroyed++;
			// Maps the attacker index, possibly -1, to the value then used to index Players.
			playerIndex = Globals.SetPlayerIndex(playerIndex);
			Globals.Players[playerIndex].TempEnemiesDestroyed++;
			Globals.Players[playerIndex].EnemiesDestroyed++;

			Globals.PlayerHUDLeft.AddScore(this.Score, transform.position);

			Globals.DestroyedEnemiesCount++;

			Hashtable hashtable = new Hashtable();
			hashtable.Add("Position", transform.position);

			GameManager.Instance.AudioManager.Play("EXPLOSION_Medium_Little_Debris_Burning_Tail_stereo", hashtable);

			ExplosionsManager.Instance.Explode(gameObject, ExplosionsManager.ExplosionTypes.Turret);

			Globals.QuestOfDayPanel.GetComponent<Assets.Scripts.QuestOfThe>().CheckQuestsForInfo(true);

			// Scrap is placed at the killing hit's x/z at a fixed height of -0.75 under the
			// spawner, separate from the ItemDropManager drop at the turret's own position.
			GetComponent<ItemDropManager>().DoDropItem(transform.position);

			Instantiate<GameObject>(this.MetalBigItemPrefab, new Vector3(position.x, -0.75f, position.z), Quaternion.Euler(270f, 0f, 90f), GalaxySpawner.Instance.transform);
			Destroy(gameObject);
        }
	}

	/// <summary>
	/// Selects the firing branch in Update: Gatling bursts need a target, Rocket salvos do not.
	/// </summary>
	public enum TurretTypes
	{
		Gatling,
		Rocket
	}
}
