/*
 * Drives one ship in a Unity shooter: a human player (index 0 or 1) or a computer-steered sidekick
 * (index 2 or 3). Init picks the input map and module bonuses, and Update then runs three phases
 * in turn: a scripted fly-in, then either barrel rolls or normal flight that eases the Rigidbody
 * toward desiredVelocity. PerformMovement builds desiredVelocity and the engine direction each
 * frame. LateUpdate handles firing and the timed laser. Damage arrives through triggers or Hit,
 * goes through Hurt, and may end in Explode and DelayedDestroy. Shared state lives in
 * Globals.Players[PlayerIndex], the player HUDs and EngineManager.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PlayerControl : MonoBehaviour
{
    // audio sources
    public AudioSource AudioSourceImpact;
    public AudioSource AudioSourceShoot;
    public AudioSource AudioSourceExtra;
    public AudioSource AudioSourceEngines;

    // references to prefabs
    public GameObject PSImpactShoot;
    public GameObject PSImpactCollision;
    public GameObject PSExplosion;
    public GameObject DyingPartParticle;
    public GameObject LaserFrontPrefab;
    public GameObject LaserBackPrefab;
    public GameObject LaserHolderGo;
    public GameObject SpotLightGo;
    public GameObject EmergencyLightGo;

    public AudioClip SFXBaseShot;
    public AudioClip SFXImpact;
    public AudioClip SFXImpactBullet;
    public AudioClip SFXThrust;
    public AudioClip SFXMalFunction;
    public AudioClip SFXLaser;
    public AudioClip SFXBarrelRoll;
    public AudioClip SFXSideKick1;
    public AudioClip SFXSideKick2;
    public string SFXPlayerExplodeName;

    public bool IsDead;
    public bool IsSidekick;
    public GameObject Shield;
    
    public Vector2 InputMove;
    public Vector3 InputMove3;
    public float SidekickEnergy = 16.0f;

    /// <summary>
    /// Target velocity that Update eases the Rigidbody toward; PerformMovement rewrites it every
    /// game frame, and it also sets the tilt in top-down mode.
    /// </summary>
    private Vector3 desiredVelocity;
    /// <summary>
    /// Flipped by DoSwitchFire; while true, LateUpdate fires each frame and PerformMovement slows
    /// the ship.
    /// </summary>
    private bool _doFire;
    private bool _laserOn;
    /// <summary>
    /// Percent-style bonuses filled from installed modules in Init; only the human branch sets
    /// them, so sidekicks keep 0.
    /// </summary>
    private int addDamage;
    private int addMove;
    private int addShootSpeed;
    private int lessConsumption;

    private bool doNotBrake;
    private bool noMalfunction;
    private bool noSteeringResponse;
    private bool doEmergency;
    private bool doRestoreEndurance;
    private bool doRestoreEnergy;
    private bool doRestoreArmor;
    
    /// <summary>
    /// Seconds alive, counted only while not dead; gates sidekick shooting at 3 s and sidekick
    /// removal off-screen at 8 s.
    /// </summary>
    private float _lifeTime;
    /// <summary>
    /// Random lateral offset for the sidekick's course, re-rolled now and then in PerformMovement.
    /// </summary>
    private float _sideKickShift;
    /// <summary>
    /// How long the ship has been tilted past tolerance; NeedsStabilization compares it with
    /// _currentHurt.
    /// </summary>
    private float _elapsedOutOfDirTime;

    private FassRollenStates _fassRollenState;
    /// <summary>
    /// Accumulated roll step in degrees per frame; grows by 20 per second and is reset to 0 when
    /// the roll ends.
    /// </summary>
    private float _fassRollenAngle;

    private Rigidbody _rigidbody;

    /// <summary>
    /// True until the entry animation in Update finishes; while true, input, damage and sidekick
    /// calls are ignored.
    /// </summary>
    private bool _doFlyIn = true;

    public int PlayerIndex;
    public EngineManager EngineManager;

    public WeaponManager WeaponManager;
    public object ActionShieldSprite { get; private set; }

    /// <summary>
    /// Wall-clock time of the last real shot; both fire rate and movement braking measure against
    /// it.
    /// </summary>
    private DateTime _lastShoot;
    /// <summary>
    /// Wall-clock time of the last counted hit; SetLastHit uses it to tell fresh hits from repeats
    /// within 0.75 s, and stabilization recovers faster as it ages.
    /// </summary>
    private DateTime _lastHit;
    private bool _shieldOn;
    /// <summary>
    /// Remaining shield seconds; Hurt also drains it by a tenth of each incoming hit.
    /// </summary>
    private float _shieldTime;
    /// <summary>
    /// Laser countdown; ActionLaser sets it to exactly 10, and LateUpdate starts the laser on that
    /// exact value, then counts it down.
    /// </summary>
    private float _laserTime;
    /// <summary>
    /// Half of the damage taken since the ship was last upright; it sets how long a tilt may last
    /// before stabilization takes over, up to 0.7 s.
    /// </summary>
    private float _currentHurt;
    /// <summary>
    /// Resting orientation, 90 degrees about -Y; stabilization, roll reset and camera unfocus all
    /// return the ship to it.
    /// </summary>
    private Quaternion _startRotation;
    /// <summary>
    /// Thrust direction assembled by PerformMovement from stick input and handed to EngineManager.
    /// </summary>
    private Vector3 _engineDirection;

    /// <summary>
    /// Routes the impact and shoot sources to the option mixers when GameOptions exists, and hides
    /// the spotlight until Init decides whether this level uses it.
    /// </summary>
    void Awake()
    {
        if (GameOptions.Instance != null)
        {
            AudioSourceImpact.outputAudioMixerGroup = GameOptions.Instance.sfxMixer;
            AudioSourceShoot.outputAudioMixerGroup = GameOptions.Instance.combatMixer;
        }
           
        if (SpotLightGo != null)
            SpotLightGo.SetActive(false);
    }

    /// <summary>
    /// Must run before the ship flies: it sets the time scale, audio routing, engines and weapons,
    /// and clears all Rigidbody constraints so the fly-in can move freely until SetStartParameters
    /// locks the play plane. Indices 0 and 1 read module bonuses and bind input; any higher index
    /// becomes a sidekick with PlayerInput disabled.
    /// </summary>
    public void Init(int playerIndex)
    {
        Time.timeScale = Globals.TimeSpeed;

        Globals.ConfigureAudioSource(AudioSourceImpact, Globals.MixingType.Combat);
        Globals.ConfigureAudioSource(AudioSourceShoot, Globals.MixingType.Combat);
        Globals.ConfigureAudioSource(AudioSourceExtra, Globals.MixingType.Combat);
        Globals.ConfigureAudioSource(AudioSourceEngines, Globals.MixingType.Engines);

        if (EngineManager != null)
        {
            EngineManager.audioSource = AudioSourceEngines;
            EngineManager.TurnOffEngines();
        }

        if (WeaponManager != null)
            WeaponManager.InitializeWeapons(playerIndex, AudioSourceShoot);

        // The spotlight is active only for level indices 6, 12 and 15 and stays off elsewhere.
        SpotLightGo.SetActive(Globals.LevelIndex is 6 or 12 or 15);
        PlayerIndex = playerIndex;
        _rigidbody = GetComponent<Rigidbody>();
        _rigidbody.constraints = 0;
        _doFlyIn = true;
        Globals.SetDepthOfField(1, 2, 40);
        // Forward points down -X for both camera modes; this is the orientation stabilization
        // returns to.
        _startRotation = Quaternion.Euler(0, -90, 0).normalized;

        if (playerIndex < 2)
        {
            // liable zur aktuellen konfiguration
            addDamage = 0;
            lessConsumption = 0;
            addMove = 0;
            addShootSpeed = 0;
            // Damage bonuses add up: with modules 1, 4 and 6 all installed, addDamage is 20 + 15 +
            // 10 = 45.
            if (Globals.Players[PlayerIndex].Modules.Contains(1))
                addDamage += 20;

            if (Globals.Players[PlayerIndex].Modules.Contains(4))
                addDamage += 15;

            if (Globals.Players[PlayerIndex].Modules.Contains(6))
                addDamage += 10;

            // Later subtracted as lessConsumption / 100, so 15 lowers the weapon endurance factor
            // in the shot cost by 0.15.
            if (Globals.Players[PlayerIndex].Modules.Contains(7))
                lessConsumption = 15;

            doNotBrake = Globals.Players[PlayerIndex].Modules.Contains(9);
            doEmergency = Globals.Players[PlayerIndex].Modules.Contains(8);

            doRestoreEndurance = Globals.Players[PlayerIndex].Modules.Contains(16);
            doRestoreEnergy = Globals.Players[PlayerIndex].Modules.Contains(17);
            doRestoreArmor = Globals.Players[PlayerIndex].Modules.Contains(18);
            
            noMalfunction = Globals.Players[PlayerIndex].Modules.Contains(2);
            noSteeringResponse = Globals.Players[PlayerIndex].Modules.Contains(3);
            if (Globals.Players[PlayerIndex].Modules.Contains(10))
                addShootSpeed = 10;

            Debug.Log(string.Format("addDamage {0} lessConsumption {1} addMove {2} addShoot {3}", addDamage, lessConsumption, addMove, addShootSpeed));

            // Only human ships bind an input map; a failed bind retries inside SetInputMap.
            SetInputMap();

        }
        else
        {
            // Set here as well as by ActionSupporter, so a ship with index 2 or 3 steers itself
            // even if its spawner skips that step.
            IsSidekick = true;
            GetComponent<PlayerInput>().enabled = false;
        }
    }

    /// <summary>
    /// Chooses the control scheme and action map from the player's InputIndex: a single player on
    /// index 0 or 1 gets the keyboard "All" map, index 0 or 1 in co-op gets Player1 or Player2 on
    /// the keyboard, and indices 2 and 3 take the first or second gamepad (or joystick) on the
    /// Player3 map. With specific set, the single-player shortcut is skipped, and the retry paths
    /// below never recurse a second time.
    /// </summary>
    private void SetInputMap(bool specific = false)
    {
       
        try
        {
            // A lone player on a keyboard index gets the combined map; "specific" forces the
            // per-player branches instead.
            if (Globals.Players.Count == 1 && Globals.Players[PlayerIndex].InputIndex < 2 && !specific)
            {
                try
                {
                    // Scheme switching may throw, for example when no device fits; the failure is
                    // swallowed so the action map is still enabled below.
                    GetComponent<PlayerInput>().SwitchCurrentControlScheme(new InputDevice[] { Keyboard.current });
                }
                catch (Exception)
                {
                }

                GetComponent<PlayerInput>().enabled = true;
                // Switching only when the map differs avoids re-applying the map that is already
                // active.
                if (GetComponent<PlayerInput>().currentActionMap == null ||
                    GetComponent<PlayerInput>().currentActionMap.name != "All")
                {
                    GetComponent<PlayerInput>().SwitchCurrentActionMap("All");
                }
            }
            else if (Globals.Players[PlayerIndex].InputIndex == 0)
            {
                try
                {
                    GetComponent<PlayerInput>().SwitchCurrentControlScheme("Keyboard&Mouse",
                        new InputDevice[] { Keyboard.current });
                }
                catch (Exception)
                {
                }

                GetComponent<PlayerInput>().enabled = true;
                if (GetComponent<PlayerInput>().currentActionMap == null ||
                    GetComponent<PlayerInput>().currentActionMap.name != "Player1")
                {
                    GetComponent<PlayerInput>().SwitchCurrentActionMap("Player1");
                }
            }
            else if (Globals.Players[PlayerIndex].InputIndex == 1)
            {
                try
                {
                    GetComponent<PlayerInput>().SwitchCurrentControlScheme("Keyboard&Mouse",
                        new InputDevice[] { Keyboard.current });
                }
                catch (Exception)
                {
                }

                GetComponent<PlayerInput>().enabled = true;
                if (GetComponent<PlayerInput>().currentActionMap == null ||
                    GetComponent<PlayerInput>().currentActionMap.name != "Player2")
                {
                    GetComponent<PlayerInput>().SwitchCurrentActionMap("Player2");
                }
            }

            else if (Globals.Players[PlayerIndex].InputIndex == 2)
            {
                if (Gamepad.current != null)
                {
                    try
                    {
                        // Gamepad.all[0] is the first connected pad; a joystick is used only when
                        // no gamepad is present.
                        GetComponent<PlayerInput>().SwitchCurrentControlScheme(new InputDevice[]
                            { Gamepad.all[0] });
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    if (Joystick.current != null)
                        try
                        {
                            GetComponent<PlayerInput>().SwitchCurrentControlScheme(new InputDevice[]
                                { Joystick.all[0] });
                        }
                        catch (Exception)
                        {
                        }
                }

                GetComponent<PlayerInput>().enabled = true;
                if (GetComponent<PlayerInput>().currentActionMap == null ||
                    GetComponent<PlayerInput>().currentActionMap.name != "Player3")
                {
                    GetComponent<PlayerInput>().SwitchCurrentActionMap("Player3");
                }
            }

            else if (Globals.Players[PlayerIndex].InputIndex == 3)
            {
                if (Gamepad.current != null)
                {
                    try
                    {
                        // Takes the second pad; with a single pad connected, indexing [1] throws
                        // and the inner catch keeps the current scheme.
                        GetComponent<PlayerInput>().SwitchCurrentControlScheme(new InputDevice[]
                            { Gamepad.all[1] });
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    if (Joystick.current != null)
                        try
                        {
                            GetComponent<PlayerInput>().SwitchCurrentControlScheme(new InputDevice[]
                                { Joystick.all[1] });
                        }
                        catch (Exception)
                        {
                        }
                }

                GetComponent<PlayerInput>().enabled = true;
                if (GetComponent<PlayerInput>().currentActionMap == null ||
                    GetComponent<PlayerInput>().currentActionMap.name != "Player3")
                {
                    GetComponent<PlayerInput>().SwitchCurrentActionMap("Player3");
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("SetInputMap" + e);
            if (!specific)
                SetInputMap(true);
        }

        // Covers the case where no branch matched the InputIndex, leaving no map: one specific
        // retry.
        if (GetComponent<PlayerInput>().currentActionMap == null && !specific)
            SetInputMap(true);
        
        

    }

    private enum FassRollenStates
    {
        None,
        Left,
        Right,
        Forwards,
        Backward
    }

    /// <summary>
    /// Each call flips firing, so one input message starts continuous fire and the next stops it.
    /// </summary>
    internal void DoSwitchFire()
    {
        _doFire = !_doFire;
    }

    /// <summary>
    /// A roll starts only from the idle state and with more than 2 endurance, and costs 1
    /// endurance; Update then animates it until the accumulated angle passes its limit.
    /// </summary>
    public void StartFassRolleRight()
    {
        if (_fassRollenState == FassRollenStates.None && Globals.Players[PlayerIndex].Endurance > 2)
        {
            PlaySFXExtra(SFXBarrelRoll);
            Globals.Players[PlayerIndex].Endurance--;
            _fassRollenState = FassRollenStates.Right;

            EngineManager.TurnOnEngine(true, -transform.forward, true, null);
            // Only the second engine carries the thrust clip, so the two calls play one sound.
            EngineManager.TurnOnEngine(false, transform.up, true, SFXThrust);
        }
    }

    public void StartFassRolleLeft()
    {
        if (_fassRollenState == FassRollenStates.None && Globals.Players[PlayerIndex].Endurance > 2)
        {
            PlaySFXExtra(SFXBarrelRoll);
            Globals.Players[PlayerIndex].Endurance--;
            _fassRollenState = FassRollenStates.Left;

            EngineManager.TurnOnEngine(true, transform.up, true, null);
            EngineManager.TurnOnEngine(false, -transform.forward, true, SFXThrust);
        }
    }

    /// <summary>
    /// Input is dropped during the fly-in, while the camera is unfocused, and for sidekicks; in
    /// those cases InputMove keeps its last value.
    /// </summary>
    public void Move(InputValue value)
    {
        if (!_doFlyIn && !CameraController.Instance.Unfokus &&
           !IsSidekick) InputMove = value.Get<Vector2>();
    }

    /// <summary>
    /// Cancels a roll at once: engines off, rest rotation restored and motion zeroed. A call with
    /// no roll running does nothing.
    /// </summary>
    internal void ResetFassrolle()
    {
        if (_fassRollenState != FassRollenStates.None)
        {
            _fassRollenState = FassRollenStates.None;
            EngineManager.TurnOnEngine(true, -transform.up, false, null);
            EngineManager.TurnOnEngine(false, transform.up, false, null);
            _rigidbody.rotation = _startRotation;
            _rigidbody.velocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Alternate input message names that trigger the same rolls as the OnPlayerTrigger handlers.
    /// </summary>
    private void OnTriggerRight()
    {
        StartFassRolleRight();
    }

    private void OnTriggerLeft()
    {
        StartFassRolleLeft();
    }

    /// <summary>
    /// Frame loop: guards against stuck slow motion, regenerates resources, then runs exactly one
    /// movement phase per frame (fly-in, barrel roll, normal flight, or frozen while the camera is
    /// unfocused).
    /// </summary>
    void Update()
    {
        // Slow motion below 0.1 that isn't caused by the pause hint panel is counted per frame; on
        // the 113th such frame the original time scale and normal depth of field come back.
        if (Time.timeScale < 0.1f &&
                Time.timeScale > 0f &&
                 !Globals.HintWithPausePanel.activeInHierarchy)
        {
            Globals.SlowTicks++;
            if (Globals.SlowTicks > 112)
            {
                Debug.LogWarning("TimeScale:" + Time.timeScale + " " + Globals.SlowTicks);
                Time.timeScale = GameManager.Instance.OriginalTimeScale;
                Globals.SetDepthOfField(0, 0, 0);
                Globals.SlowTicks = 0;
            }
        }

        if (!IsDead)
        {
            _lifeTime += Time.deltaTime;

            // Movement and regeneration run only in the Game state and outside a warp.
            if (GameManager.Instance?.State == GameManager.States.Game && GalaxySpawner.Instance.WarpTime <= 0)
            {
                PerformMovement();

                // Module regeneration adds Time.deltaTime / 5 per frame, about 0.2 per second;
                // once the value reaches its maximum, a zero-amount call goes to the same HUD.
                if (doRestoreEndurance && Globals.Players[PlayerIndex].Endurance < Globals.Players[PlayerIndex].MaxEndurance)
                {
                    if (PlayerIndex == 0)
                        Globals.PlayerHUDLeft.AddEndurance(Time.deltaTime / 5, 0);
                    else
                        Globals.PlayerHUDRight.AddEndurance(Time.deltaTime / 5, 0);
                    if (Globals.Players[PlayerIndex].Endurance >= Globals.Players[PlayerIndex].MaxEndurance)
                        if (PlayerIndex == 0)
                            Globals.PlayerHUDLeft.AddEndurance(0, 0);
                        else
                            Globals.PlayerHUDRight.AddEndurance(0, 0);

                }

                if (doRestoreEnergy && Globals.Players[PlayerIndex].Energy < Globals.Players[PlayerIndex].MaxEnergy)
                {
                    if (PlayerIndex == 0)
                        Globals.PlayerHUDLeft.AddEnergy(Time.deltaTime / 5);
                    else if (PlayerIndex == 1)
                        Globals.PlayerHUDRight.AddEnergy(Time.deltaTime / 5);
                    if (Globals.Players[PlayerIndex].Energy >= Globals.Players[PlayerIndex].MaxEnergy)
                        if (PlayerIndex == 0)
                            Globals.PlayerHUDLeft.AddEnergy(0);
                        else if (PlayerIndex == 1)
                            Globals.PlayerHUDRight.AddEnergy(0);

                }

                if (doRestoreArmor && Globals.Players[PlayerIndex].Armor < Globals.Players[PlayerIndex].MaxArmor)
                {
                    if (PlayerIndex == 0)
                        Globals.PlayerHUDLeft.AddArmor(Time.deltaTime / 5);
                    else
                        Globals.PlayerHUDRight.AddArmor(Time.deltaTime / 5);
                    if (Globals.Players[PlayerIndex].Armor >= Globals.Players[PlayerIndex].MaxArmor)
                        if (PlayerIndex == 0)
                            Globals.PlayerHUDLeft.AddArmor(0);
                        else
                            Globals.PlayerHUDRight.AddArmor(0);

                }


                // The shield lasts until _shieldTime drops below zero; Hurt can shorten it.
                if (_shieldOn)
                {
                    _shieldTime -= Time.deltaTime;
                    if (_shieldTime < 0)
                    {
                        _shieldOn = false;
                        Shield.SetActive(false);
                    }
                }

                //fly in
                if (_doFlyIn)
                {
                    // While flying in, rotation and velocity are reset every frame and only the
                    // branch below sets motion, so physics pushes can't knock the ship off its
                    // entry path.
                    _rigidbody.rotation = Quaternion.Euler(-Vector3.up * 90);
                    _rigidbody.velocity = Vector3.zero;
                    // Each player starts further back: player 0 flies forward at 10 units/s until
                    // z reaches -6, player 1 until -9.
                    if (transform.position.z < -6 -
                        (PlayerIndex) * 3)
                    {
                        if (!Globals.IsSideScroller)
                            EngineManager.SetDirection(Vector3.forward, false, SFXThrust);
                        else
                            EngineManager.SetDirection(transform.forward, false, SFXThrust);
                        _rigidbody.velocity = Vector3.forward * 10.0f;
                    }

                    else if (transform.position.y > 0)
                    {
                        EngineManager.TurnOnEngine(false, -transform.up, true, SFXThrust);
                        EngineManager.TurnOnEngine(true, -transform.up, true, null);
                        _rigidbody.velocity = Vector3.down * 10;
                    }
                    else if (GalaxySpawner.Instance.WarpTunnel != null && GalaxySpawner.Instance.WarpTunnel != null &&
                             !GalaxySpawner.Instance.WarpTunnel.activeInHierarchy)
                    {
                        EngineManager.TurnOffEngines();
                        EngineManager.TurnOnEngine(false, -transform.up, false, null);
                        EngineManager.TurnOnEngine(true, -transform.up, false, null);
                        _doFlyIn = false;
                        SetStartParameters();
                    }
                    else
                    {
                        _doFlyIn = false;
                        SetStartParameters();
                    }
                }

                //fassrolle
                else if (_fassRollenState != FassRollenStates.None)
                {
                    if (_fassRollenState == FassRollenStates.Right)
                    {
                        // The step angle grows by 20 per second and is applied to the current
                        // rotation every frame, so the spin speeds up as the roll goes on.
                        _fassRollenAngle += Time.deltaTime * 20.0f;
                        Quaternion deltaRotation =
                            Quaternion.AngleAxis(_fassRollenAngle, -Vector3.right);
                        _rigidbody.MoveRotation(_rigidbody.transform.rotation * deltaRotation);
                        // During a roll the ship also slides sideways: 32 units/s to +X in
                        // top-down, 28 units/s down in side-scroller.
                        if (!Globals.IsSideScroller)
                            _rigidbody.MovePosition(transform.position + Vector3.right * Time.deltaTime * 32.0f);
                        else
                            _rigidbody.MovePosition(transform.position + Vector3.down * Time.deltaTime * 28.0f);

                        EngineManager.TurnOnEngine(false, -transform.up, true, null);
                        EngineManager.TurnOnEngine(true, transform.up, true, null);

                        // The limit is 900 * pi / 180, about 15.71, which the step angle reaches
                        // after about 0.79 s at 20 per second.
                        if (_fassRollenAngle > 900.0f * (float)Math.PI / 180.0f)
                        {
                            _fassRollenAngle = 0;
                            _fassRollenState = FassRollenStates.None;
                            EngineManager.TurnOnEngine(true, -transform.up, false, null);
                            EngineManager.TurnOnEngine(false, transform.up, false, null);
                            // A zero direction with the idle flag hands the engines back to the
                            // normal flight logic.
                            EngineManager.SetDirection(Vector3.zero, true);
                        }
                    }
                    else if (_fassRollenState == FassRollenStates.Left)
                    {
                        _fassRollenAngle += Time.deltaTime * 20.0f;
                        Quaternion deltaRotation = Quaternion.AngleAxis(_fassRollenAngle, Vector3.right);
                        _rigidbody.MoveRotation(_rigidbody.transform.rotation * deltaRotation);
                        if (!Globals.IsSideScroller)
                            _rigidbody.MovePosition(transform.position - Vector3.right * Time.deltaTime * 32.0f);
                        else
                            _rigidbody.MovePosition(transform.position + Vector3.up * Time.deltaTime * 28.0f);
                        EngineManager.TurnOnEngine(false, transform.up, true, null);
                        EngineManager.TurnOnEngine(true, -transform.forward, true, null);

                        if (_fassRollenAngle > 900.0f * (float)Math.PI / 180.0f)
                        {
                            _fassRollenAngle = 0;
                            _fassRollenState = FassRollenStates.None;
                            EngineManager.TurnOnEngine(true, -transform.up, false, null);
                            EngineManager.TurnOnEngine(false, transform.up, false, null);
                            EngineManager.SetDirection(Vector3.zero, true);
                        }
                    }

                    // When a roll has just finished this frame, rotation and velocity snap back to
                    // rest before normal flight resumes.
                    if (_fassRollenState == FassRollenStates.None)
                    {
                        _rigidbody.rotation = Quaternion.Euler(-Vector3.up * 90);
                        _rigidbody.velocity = Vector3.zero;
                    }
                }

                //normal
                else if (!CameraController.Instance.Unfokus)
                {
                    // With that module installed, releasing the stick stops the ship dead instead
                    // of letting it drift.
                    if (noSteeringResponse && desiredVelocity.magnitude < 0.01f)
                    {
                        _rigidbody.velocity = Vector3.zero;
                    }

                    // Once the ship has been tilted too long (see NeedsStabilization), it eases
                    // back to the rest rotation and damps spin instead of steering.
                    if (NeedsStabilization())
                    {
                        // The ease factor is deltaTime * Speed / 20000: at Speed 2000 and 60 fps
                        // that is about 0.0017 per frame, a very slow pull.
                        if (PlayerIndex < 2)
                            _rigidbody.velocity = Vector3.Lerp(_rigidbody.velocity, desiredVelocity,
                                Time.deltaTime * Globals.Players[PlayerIndex].Speed / 20000);
                        else
                            _rigidbody.velocity = Vector3.Lerp(_rigidbody.velocity, desiredVelocity,
                                Time.deltaTime);

                        // The rotation ease grows with time since the last hit, 1/90 per second,
                        // so a ship hit long ago rights itself much faster; Quaternion.Lerp clamps
                        // the factor at 1.
                        _rigidbody.MoveRotation(Quaternion.Lerp(_rigidbody.rotation,
                            _startRotation,
                            Time.deltaTime * 50 + (float)(DateTime.Now - _lastHit).TotalSeconds / 90));

                        _rigidbody.angularVelocity = Vector3.Lerp(_rigidbody.angularVelocity, Vector3.zero,
                            Time.deltaTime * 64);
                    }
                    else
                    {
                        // Humans scale with frame time and ship Speed (Speed 2000 at 60 fps gives
                        // about 33); sidekicks use a fixed 3200, which makes them far more
                        // responsive.
                        float speed;
                        if (PlayerIndex < 2)
                            speed = (Time.deltaTime * Globals.Players[PlayerIndex].Speed);
                        else
                            speed = 3200;

                        // The factor is 0.002 + speed / 52000: about 0.0026 for that human example
                        // and about 0.064 for a sidekick.
                        _rigidbody.velocity = Vector3.Lerp(_rigidbody.velocity, desiredVelocity,
                            0.002f + speed / 52000);

                        if (!Globals.IsSideScroller)
                        {
                            // Clamping to ±16 caps the visual bank, so the pitch about X stays
                            // within 16 * 2.1 * 2.1 ≈ 70.6 degrees.
                            var clampedVel = new Vector3(
                                Mathf.Clamp(desiredVelocity.x, -16, 16),
                                Mathf.Clamp(desiredVelocity.y, -16, 16),
                                Mathf.Clamp(desiredVelocity.z, -16, 16)
                            );

                            // The tilt comes from the target velocity: Euler X = -4.41 * x and Z =
                            // -8 * y on top of the -90 heading, so desired x = 5 banks by about
                            // -22 degrees.
                            _rigidbody.MoveRotation(Quaternion.Lerp(_rigidbody.rotation,
                                    Quaternion.Euler((2.1f * clampedVel.x * Vector3.left) * 2.1f
                                     + clampedVel.y * Vector3.back * 8.0f
                                     - Vector3.up * 90).normalized,
                                Time.deltaTime * Math.Max(1.0f, speed / 1000)));
                        }


                        else
                        {
                            _rigidbody.MoveRotation(Quaternion.Lerp(_rigidbody.rotation,
                                _startRotation,
                                Time.deltaTime * speed / 500));
                        }
                    }

                    // Clamps the ship back inside the visible area and may remove an off-screen
                    // sidekick.
                    PlayerInScreen();

                    Globals.ProgDistance += Time.deltaTime;
                    // Endurance regenerates at 1 per second while the ship isn't firing; sidekicks
                    // never get this.
                    if (!_doFire && PlayerIndex < 2 &&
                        Globals.Players[PlayerIndex].Endurance < Globals.Players[PlayerIndex].MaxEndurance)
                    {
                        if (PlayerIndex == 0)
                            Globals.PlayerHUDLeft.AddEndurance(Time.deltaTime, 0);
                        else if (PlayerIndex == 1)
                            Globals.PlayerHUDRight.AddEndurance(Time.deltaTime, 0);
                        if (Globals.Players[PlayerIndex].Endurance >= Globals.Players[PlayerIndex].MaxEndurance)
                            if (PlayerIndex == 0)
                                Globals.PlayerHUDLeft.AddEndurance(0, 0);
                            else
                                Globals.PlayerHUDRight.AddEndurance(0, 0);
                    }
                }
                else
                {
                    // While the camera is unfocused the ship is frozen at rest.
                    _rigidbody.velocity = Vector3.zero;
                    _rigidbody.MoveRotation(_startRotation);
                    _rigidbody.angularVelocity = Vector3.zero;
                }
            }
        }
    }

    /// <summary>
    /// Locks the ship to its 2D play plane once the fly-in ends. Side-scroller freezes all rotation
    /// and X position and snaps X to 0; top-down freezes Y position and Y rotation, leaving pitch
    /// and roll free for the banking visuals.
    /// </summary>
    private void SetStartParameters()
    {
        Globals.SetDepthOfField(0, 0, 0);
        if (Globals.IsSideScroller)
        {
            EngineManager.SetDirection(-transform.forward / 2, false);
            _rigidbody.constraints =
                RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezePositionX;
            _rigidbody.position = new Vector3(0, _rigidbody.position.y, _rigidbody.position.z);
        }
        else
        {
            EngineManager.SetDirection(Vector3.forward / 2, false);
            _rigidbody.constraints =
                RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionY;
            _rigidbody.velocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Handles weapons after movement: the timed laser, then normal fire with its endurance cost.
    /// Runs only for human ships and counts down the shared EnduranceTime even after death.
    /// </summary>
    private void LateUpdate()
    {
        if (PlayerIndex < 2)
        {
            Globals.Players[PlayerIndex].EnduranceTime -= Time.deltaTime;
            if (!IsDead)
            {
                // The exact check on 10 works because ActionLaser assigns 10 and the decrement
                // below runs only after this test; moving the decrement up would keep the laser
                // from ever starting.
                if (_laserTime == 10 && !_laserOn)
                {
                    // The laser beam hangs from the child named "cockpit" and uses the material of
                    // that child's first renderer.
                    GameObject startPoint = Globals.FindChild("cockpit", transform).gameObject;

                    LaserHolderGo = PlayerCreator.instance.AttachLaserHolder(LaserBackPrefab, startPoint,
                        startPoint.GetComponentInChildren<Renderer>().material);
                    PlayerCreator.instance.AttachLaser(LaserHolderGo, LaserFrontPrefab);


                    _laserOn = true;
                    StartCoroutine(WeaponManager.Shoot(false, true, 0, 0, 1,
                        null,
                        null,
                        false, Globals.WeaponTypes.Laser));
                    PlaySFXExtra(SFXLaser, true);

                }
                else if (_laserOn && _laserTime < 0)
                {
                    WeaponManager.DestroyLaser();
                    Destroy(LaserHolderGo);
                    _laserOn = false;
                }

                _laserTime -= Time.deltaTime;

                if (_doFire)
                {
                    // Delay between shots is max(160, 600 - Endurance * 100) ms: 600 ms at 0
                    // endurance, 300 ms at 3, and the 160 ms floor from about 4.4 up.
                    var doShoot = DateTime.Now - _lastShoot >
                                  TimeSpan.FromMilliseconds(Mathf.Max(160,
                                      600 - Globals.Players[PlayerIndex].Endurance * 100));

                    // Shots cost endurance only while EnduranceTime has run out; the cost is 0.2 +
                    // 0.3 * (WeaponEndurance - lessConsumption / 100), e.g. 0.455 with
                    // WeaponEndurance 1 and the 15 % module.
                    if (Globals.Players[PlayerIndex].Endurance >= 0.5f
                        && doShoot
                        && Globals.Players[PlayerIndex].EnduranceTime <= 0
                    )
                    {
                        if (PlayerIndex == 0)
                            Globals.PlayerHUDLeft.ReduceEndurance(0.2f + 0.3f * (WeaponManager.WeaponEndurance - lessConsumption / 100f));
                        else
                            Globals.PlayerHUDRight.ReduceEndurance(0.2f + 0.3f * (WeaponManager.WeaponEndurance - lessConsumption / 100f));
                    }

                    // Shoot is started every frame while firing, but doShoot is true only once per
                    // delay, so only those frames count as real shots for timing and braking.
                    if (doShoot)
                    {
                        _lastShoot = DateTime.Now;
                        Globals.PlayerHasShot = true;
                    }

                    // With the emergency module, energy at or below a quarter of maximum (5 of 20,
                    // for example) adds 25 damage to each shot.
                    if (Globals.Players[PlayerIndex].Energy <= Globals.Players[PlayerIndex].MaxEnergy / 4 && doEmergency)
                        StartCoroutine(WeaponManager.Shoot(false, doShoot,
                            addDamage + 25, addShootSpeed,
                            Globals.Players[PlayerIndex].Endurance,
                            SFXBaseShot,
                            SFXMalFunction,
                            noMalfunction));
                    else
                        StartCoroutine(WeaponManager.Shoot(false, doShoot,
                            addDamage, addShootSpeed,
                            Globals.Players[PlayerIndex].Endurance,
                            SFXBaseShot,
                            SFXMalFunction,
                            noMalfunction));
                }
            }
        }
    }

    internal void StopSFXExtra()
    {
        AudioSourceExtra.Stop();
    }

    /// <summary>
    /// Builds desiredVelocity and the engine thrust for this frame. Sidekicks fly a jittered
    /// forward course, dodge obstacles with one raycast and fire every 500 ms after 3 seconds
    /// alive. Human ships map stick input onto the play plane, slowed while shooting. Nothing
    /// happens during the fly-in or a roll.
    /// </summary>
    private void PerformMovement()
    {
        _engineDirection = Vector3.zero;
        if (IsSidekick && !IsDead)
        {
            if (Globals.IsRandom(5))
                _sideKickShift = UnityEngine.Random.Range(-0.75f, 0.75f);
            if (Globals.IsSideScroller)
            {
                // In side-scroller the sidekick drifts along +Z at the camera aspect ratio, with
                // its random shift added on Y.
                desiredVelocity = Vector3.forward * Camera.main.aspect + Vector3.up * _sideKickShift;
                RaycastHit hit;

                // The probe starts 2 units out along +X; a tagged obstacle pushes the course one
                // unit up or down, away from the obstacle's centre height.
                if (Physics.Raycast(transform.position + Vector3.right * 2, Vector3.right, out hit))
                {
                    if (hit.collider.CompareTag("TerrainMesh") || hit.collider.CompareTag("Building") ||
                        hit.collider.CompareTag("Player"))
                    {
                        if (hit.collider.transform.position.y > transform.position.y)
                        {
                            desiredVelocity += transform.up;
                            Debug.LogError("Goto up");
                        }
                        else
                        {
                            desiredVelocity -= transform.up;
                            Debug.LogError("Goto down");
                        }
                    }
                }
            }
            else
            {
                desiredVelocity = Vector3.forward + Vector3.right * _sideKickShift;
                RaycastHit hit;

                // The top-down probe starts 2.5 units up along +Y and steers the course one unit
                // left or right, away from the obstacle's centre.
                if (Physics.Raycast(transform.position + Vector3.up * 2.5f, Vector3.up, out hit))
                {
                    if (hit.collider.CompareTag("TerrainMesh") || hit.collider.CompareTag("Building") ||
                        hit.collider.CompareTag("Player"))
                    {
                        if (hit.collider.transform.position.x > transform.position.x)
                        {
                            desiredVelocity -= transform.right;
                            Debug.LogError("Goto left");
                        }
                        else
                        {
                            desiredVelocity += transform.right;
                            Debug.LogError("Goto right");
                        }
                    }
                }
            }

            if (_lifeTime > 3)
            {
                var doShoot = DateTime.Now - _lastShoot > TimeSpan.FromMilliseconds(500);
                StartCoroutine(WeaponManager.Shoot(false, doShoot, 0, 0, 0.4f,
                    null, null, false));
                if (doShoot)
                    _lastShoot = DateTime.Now;
            }
        }
        else if (!_doFlyIn && _fassRollenState == FassRollenStates.None)
        {
            InputMove3 = new Vector3(InputMove.x, 0, InputMove.y);

            // With no forward input the engines keep an idle thrust of half a unit; stick X then
            // adds the input itself, so input (1, 0) in top-down gives an engine direction of (1,
            // 0, 0.5).
            if (!Globals.IsSideScroller && InputMove.y == 0)
                _engineDirection = Vector3.forward / 2;
            else if (Globals.IsSideScroller && InputMove.x == 0)
                _engineDirection = Vector3.right / 2;
            if (InputMove.x > 0)
                _engineDirection += InputMove3;
            if (InputMove.x < 0)
                _engineDirection += InputMove3;
            if (InputMove.y < 0)
            {
                if (Globals.IsSideScroller)
                {
                    _engineDirection += Vector3.down;
                }
                else
                {
                    _engineDirection += InputMove3 + Vector3.back;
                }
            }
            else if (InputMove.y > 0)
            {
                if (Globals.IsSideScroller)
                {
                    _engineDirection += Vector3.up;
                }
                else
                {
                    _engineDirection += Vector3.forward;
                }
            }


            // Unless the no-brake module is installed, stick input drops to 66 % while firing or
            // within 500 ms of a shot.
            if (!doNotBrake)
                if (DateTime.Now - _lastShoot <
                    TimeSpan.FromMilliseconds(500) || _doFire)
                    InputMove3 *= 0.66f;

            if (addMove > 0)
                InputMove3 += InputMove3 * addMove / 100f;

            if (Globals.IsSideScroller)
            {
                // Speed divisors differ by axis: at Speed 1800, full stick gives 1 unit across but
                // only 0.72 along the main axis.
                desiredVelocity = InputMove3.z * Vector3.up * Globals.Players[PlayerIndex].Speed / 1800 +
                                  InputMove3.x * Vector3.forward * Globals.Players[PlayerIndex].Speed / 2500;
                // Drifting off the plane is corrected in proportion to the offset, pulling the
                // ship back to 0 on that axis.
                if (transform.position.x != 0)
                    desiredVelocity -= Vector3.right * transform.position.x;
                RotateWeapons(desiredVelocity, false);
            }

            else
            {
                desiredVelocity = InputMove3.x * Vector3.right * Globals.Players[PlayerIndex].Speed / 1800 +
                                  InputMove3.z * Vector3.forward * Globals.Players[PlayerIndex].Speed / 2500;
                if (transform.position.y != 0)
                    desiredVelocity -= Vector3.up * transform.position.y;

                RotateWeapons(_rigidbody.velocity, true);
            }


            // update forward engine
            if (InputMove3 != Vector3.zero || InputMove != Vector2.zero)
                EngineManager.SetDirection(_engineDirection, false, SFXThrust);

            // Firing halves the target again, stacking with the 0.66 input brake to roughly a
            // third of the normal speed.
            if (DateTime.Now - _lastShoot < TimeSpan.FromMilliseconds(500) || _doFire)
                desiredVelocity *= 0.5f;
            else if (InputMove3 == Vector3.zero && InputMove == Vector2.zero)
            {
                if (Globals.IsSideScroller)
                    EngineManager.SetDirection(-transform.forward / 2, true);
                else
                    EngineManager.SetDirection(Vector3.forward / 2, true);
                EngineManager.StopAudio();
            }
        }
    }

    /// <summary>
    /// Applies only in side-scroller (leftright false): each weapon that can't turn about Y is
    /// tilted about Z by a third of its YRotation.
    /// </summary>
    private void RotateWeapons(Vector3 desiredVelocity, bool leftright)
    {
        if (!leftright)
        {
            foreach (WeaponManager.WeaponPart weapon in WeaponManager.Weapons)
            {
                if (!weapon.CanRotateY)
                    weapon.WeaponGO.transform.localRotation = Quaternion.Euler(0, 0,
                        weapon.YRotation / 3);
            }
        }
    }

    /// <summary>
    /// Maps the speed magnitude onto particle lifetime 0 to 1 and size 0.03 to 0.1; both stop
    /// growing from speed 1 up, because Mathf.Lerp clamps.
    /// </summary>
    public void RefreshSingleVelocity(ParticleSystem engine, Vector3 velocity, Vector3 desiredVelocity)
    {
        float speed = velocity.magnitude;
        engine.startLifetime = Mathf.Lerp(0.0f, 1f, speed);
        engine.startSize = Mathf.Lerp(0.03f, 0.1f, speed);
    }


    /// <summary>
    /// The request is skipped while the source's playback position is non-zero, so a rapid burst of
    /// impacts doesn't keep restarting the clip.
    /// </summary>
    public void PlaySFXImpact(AudioClip sfx)
    {
        if (AudioSourceImpact.time == 0)
        {
            AudioSourceImpact.clip = sfx;
            AudioSourceImpact.loop = false;
            AudioSourceImpact.Play();
        }
    }

    /// <summary>
    /// The random pitch between 0.95 and 1.15 keeps repeated rolls and laser starts from sounding
    /// identical.
    /// </summary>
    private void PlaySFXExtra(AudioClip sfx, bool loop = false)
    {
        AudioSourceExtra.clip = sfx;
        AudioSourceExtra.loop = loop;
        AudioSourceExtra.pitch =
            UnityEngine.Random.Range(0.95f, 1.15f);
        AudioSourceExtra.Play();
    }


    /// <summary>
    /// Applies damage to this ship. Half of it adds to _currentHurt for stabilization timing. A
    /// shield absorbs shieldTime * 10 and loses a tenth of the hit, and no damage lands during the
    /// fly-in or a roll. Reaching zero energy starts the explosion, the death sound and removal
    /// after 5 s.
    /// </summary>
    void Hurt(float amount, bool byBullet)
    {
        _currentHurt += amount / 2;
        float origAmount = amount;

        if (_shieldOn)
        {
            // Example: a 5-point hit on a 20 s shield becomes -195, so nothing gets through, and
            // the shield drops to 19.5 s; at 0.3 s left the same hit does 2 damage.
            amount -= _shieldTime * 10;
            _shieldTime -= origAmount / 10;
        }
        else if (!IsSidekick && Globals.Players[PlayerIndex].Energy < 2)
        {
            CutsceneInGameManager.Instance.PlayInGameFunk((PlayerIndex == 0)
                , CutsceneInGameManager.Happenings.EnergyLow);
        }
        else if (!IsSidekick&& byBullet)
        {
            CutsceneInGameManager.Instance.PlayInGameFunk((PlayerIndex == 0)
                , CutsceneInGameManager.Happenings.BeenShot);
        }
        else if (!IsSidekick && !byBullet)
        {
            CutsceneInGameManager.Instance.PlayInGameFunk((PlayerIndex == 0)
                , CutsceneInGameManager.Happenings.BeenHit);
        }

        if (amount > 0 && !_doFlyIn && _fassRollenState == FassRollenStates.None)
        {
            // Humans lose energy through their HUD, which also resets their no-hit combo;
            // sidekicks use their own SidekickEnergy pool.
            if (PlayerIndex == 0)
            {
                Globals.PlayerHUDLeft.ReduceEnergy(amount);
                Globals.ComboPlayerWasNotHitP1 = 0;
            }
            else if (PlayerIndex == 1)
            {
                Globals.PlayerHUDRight.ReduceEnergy(amount);
                Globals.ComboPlayerWasNotHitP2 = 0;
            }
            else
                SidekickEnergy -= amount;

            if (!IsDead)
            {
                // && binds tighter than ||, so this reads: a human with no energy, or a sidekick
                // with no sidekick energy.
                if (PlayerIndex < 2 && Globals.Players[PlayerIndex].Energy <= 0 ||
                    (IsSidekick && SidekickEnergy <= 0))
                {
                    Debug.LogError(string.Format("Player die at Time {0} WaveIndex {1}",
                        GalaxySpawner.Instance._elapsedTime, GalaxySpawner.Instance._waveIndex));
                    CameraController.Instance.SetTargetInGame(gameObject, false);
                    // Explode runs until its 4 s wait before IsDead is set; the 5 s DelayedDestroy
                    // lets Explode's game-over code finish, because Unity stops coroutines when
                    // their object is destroyed.
                    StartCoroutine(Explode());
                    IsDead = true;
                    Hashtable hashTable = new Hashtable();
                    hashTable.Add("Position", transform.position);
                    GameManager.Instance.AudioManager.Play(SFXPlayerExplodeName, hashTable);
                    StartCoroutine(DelayedDestroy(5));
                }
            }
        }
    }

    /// <summary>
    /// Spawns the explosion at once, then after 4 seconds settles game over for human ships. A
    /// single human player ends the game directly and switches to menu music. In co-op the panel
    /// appears only once both players are dead.
    /// </summary>
    public IEnumerator Explode()
    {
        Instantiate(PSExplosion, transform.position, transform.rotation, GalaxySpawner.Instance.transform);

        ExplosionsManager.Instance.Explode(gameObject, ExplosionsManager.ExplosionTypes.Player, true,
            DyingPartParticle);

        yield return new WaitForSeconds(4);

        if (!IsSidekick)
        {
            GameManager.Instance.FillStaticsString();
            if (Globals.HumanplayerCount < 2)
            {
                Globals.Players[0].IsDead = true;
                GameManager.Instance.SetArcadeHiscore();
                GameManager.Instance.FillGameOverPanel();
                MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.MusicMenu, false);

            }
            else
            {
                Globals.Players[PlayerIndex].IsDead = true;
                GameManager.Instance.SetArcadeHiscore();
                if (Globals.Players[0].IsDead && Globals.Players[1].IsDead)
                    GameManager.Instance.FillGameOverPanel();
            }
        }
    }

    /// <summary>
    /// Clears the input action map before destroying the ship.
    /// </summary>
    private IEnumerator DelayedDestroy(int seconds)
    {
        yield return new WaitForSeconds(seconds);
        if (GetComponent<PlayerInput>().currentActionMap != null)
            GetComponent<PlayerInput>().currentActionMap = null;
        Destroy(gameObject);
    }

    /// <summary>
    /// Handles enemy bullets and rockets entering the trigger. SetLastHit runs first, even for a
    /// dead ship, so a fresh hit (more than 0.75 s after the last) gets the stronger 110 push
    /// instead of 50.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        bool doLogic = SetLastHit();

        if (!IsDead)
        {
            if (other.gameObject.CompareTag("EnemyBullet"))
            {
                if (doLogic)
                    _rigidbody.AddExplosionForce(110, other.transform.position, 1.0f);
                else
                    _rigidbody.AddExplosionForce(50, other.transform.position, 1.0f);

                GameObject psImpactShoot = Instantiate(PSImpactShoot, other.transform.position,
                    transform.rotation,
                    GalaxySpawner.Instance.transform);
                // Impact effects get a random uniform scale between 1.5 and 2.5.
                float randomSize = UnityEngine.Random.Range(1.5f, 2.5f);
                psImpactShoot.transform.localScale = new Vector3(randomSize, randomSize, randomSize);
                PlaySFXImpact(SFXImpactBullet);

                if (other.gameObject.GetComponent<BulletController>() != null)
                {
                    Hurt(other.gameObject.GetComponent<BulletController>().Hurt, true);
                    Destroy(other.gameObject);
                }
                else
                {
                    // Bullets without a BulletController deal 4 damage per second of frame time
                    // instead of a fixed amount and stay in the scene.
                    Hurt(Time.deltaTime * 4, true);
                    _rigidbody.AddForceAtPosition(other.transform.position, transform.position);
                }
            }
            else if (other.gameObject.CompareTag("RocketEnemy"))
            {
                _rigidbody.AddExplosionForce(250, other.transform.position, 1.0f);

                GameObject psImpactShoot = Instantiate(PSImpactShoot, other.transform.position,
                    transform.rotation,
                    GalaxySpawner.Instance.transform);
                float randomSize = UnityEngine.Random.Range(1.5f, 2.5f);
                psImpactShoot.transform.localScale = new Vector3(randomSize, randomSize, randomSize);
                PlaySFXImpact(SFXImpactBullet);
                Hurt(other.gameObject.GetComponent<RocketController>().Hurt, true);
                other.gameObject.GetComponent<RocketController>().Explode();
            }
        }
    }

    /// <summary>
    /// Every physics step inside terrain or a building pushes the ship away from the nearest bounds
    /// point, with force equal to that offset, and deals Time.deltaTime * 4 damage, about 4 per
    /// second of contact.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.CompareTag("TerrainMesh") || other.gameObject.CompareTag("Building"))
        {
            if (_rigidbody != null)
            {
                Vector3 closestPosition = other.ClosestPointOnBounds(transform.position);
                _rigidbody.AddForce(transform.position - closestPosition);
                GameObject psImpactShoot = Instantiate(PSImpactCollision, closestPosition, transform.rotation,
                    GalaxySpawner.Instance.transform);
                float randomSize = UnityEngine.Random.Range(1.5f, 2.5f);
                psImpactShoot.transform.localScale = new Vector3(randomSize, randomSize, randomSize);
                PlaySFXImpact(SFXImpact);

                Hurt(Time.deltaTime * 4, false);
            }
        }
    }

    /// <summary>
    /// Terrain contacts backdate _lastHit by one second, so the next SetLastHit counts as fresh;
    /// other collisions go through the normal 0.75 s window.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Terrain")) _lastHit = DateTime.Now.AddSeconds(-1);
        else
            SetLastHit();
    }

    /// <summary>
    /// Returns true and records the time only when more than 0.75 s have passed since the last
    /// counted hit; within that window it returns false and _lastHit is left as it is.
    /// </summary>
    private bool SetLastHit()
    {
        if (_lastHit < DateTime.Now.AddSeconds(-0.75))
        {
            _lastHit = DateTime.Now;
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Damage entry point for other objects: plays the impact sound and spawns a collision effect
    /// unless the object has a WallController.
    /// </summary>
    public void Hit(float amount, GameObject colliGo)
    {
        SetLastHit();

        if (PSImpactCollision != null && colliGo.GetComponent<WallController>() == null)
        {
            GameObject psImpactshipShoot = Instantiate(PSImpactCollision, colliGo.transform.position,
                transform.rotation,
                GalaxySpawner.Instance.transform);
            float randomSize = UnityEngine.Random.Range(1.5f, 2.5f);
            psImpactshipShoot.transform.localScale = new Vector3(randomSize, randomSize, randomSize);
        }

        PlaySFXImpact(SFXImpact);
        Hurt(amount, false);
    }

    /// <summary>
    /// Checks the ship against a margin inside the level bounds and, when it is outside, moves it
    /// back to the nearest allowed point. Example: with XMax 20, top-down X is held between -15.5
    /// and 15.5.
    /// </summary>
    public bool PlayerInScreen()
    {
        bool result;

        if (!Globals.IsSideScroller)
        {
            result = transform.position.x < Globals.XMax - 4.5f &&
                     transform.position.x > -Globals.XMax + 4.5f &&
                     transform.position.z < Globals.ZMax - 9f &&
                     transform.position.z > -Globals.ZMax + 10.5f;
        }
        else
        {
            result = transform.position.y < Globals.ZMax - 4 &&
                     transform.position.y > -Globals.ZMax - 0.5f &&
                     transform.position.z < Globals.XMax - 4.5f &&
                     transform.position.z > -Globals.XMax + 4.5f;
        }

        if (!result && _rigidbody != null)
        {
            // A sidekick that has lived more than 8 s is removed once it leaves the area; younger
            // ones are clamped like players so they can still enter from off-screen.
            if (IsSidekick && _lifeTime > 8)
                Destroy(gameObject);

            if (!Globals.IsSideScroller)
            {
                // The top-down clamp also puts Y back at 0.
                _rigidbody.MovePosition(new Vector3(
                    Mathf.Min(Globals.XMax - 4.5f, Mathf.Max(-Globals.XMax + 4.5f, transform.position.x)),
                    0,
                    Mathf.Min(Globals.ZMax - 9, Mathf.Max(-Globals.ZMax + 10.5f, transform.position.z))));
            }
            else
            {
                _rigidbody.MovePosition(new Vector3(
                    transform.position.x,
                    Mathf.Min(Globals.ZMax - 4, Mathf.Max(-Globals.ZMax - 0.5f, transform.position.y)),
                    Mathf.Min(Globals.XMax - 4.5f, Mathf.Max(-Globals.XMax + 4.5f, transform.position.z))));
            }
        }

        return result;
    }

    /// <summary>
    /// These handlers have no callers in this class; their On-prefixed names follow the pattern
    /// PlayerInput uses when it sends action messages.
    /// </summary>
    public void OnPlayerMove(InputValue value)
    {
        Move(value);
    }

    private void OnPlayerFireHold()
    {
        DoSwitchFire();
    }

    private void OnPlayerTriggerRight(InputValue value)
    {
        StartFassRolleRight();
    }

    private void OnPlayerTriggerLeft(InputValue value)
    {
        StartFassRolleLeft();
    }

    private void OnPlayerSpecialUse()
    {
        CallForSpecial(0);
    }

    private void OnPlayerSpecialNext()
    {
        CallForSpecial(1);
    }

    /// <summary>
    /// Uses up the one-shot action in slot 0 (ActionOne) or any other slot (ActionTwo): the slot is
    /// cleared and the HUD refreshed before the action runs. Codes 1 to 4 map to bomb, laser,
    /// sidekick and shield; 0 or an unknown code only empties the slot.
    /// </summary>
    void CallForSpecial(int actionSlotIndex)
    {
        int action;
        if (actionSlotIndex == 0)
        {
            action = Globals.Players[PlayerIndex].ActionOne;
            Globals.Players[PlayerIndex].ActionOne = 0;
        }
        else
        {
            action = Globals.Players[PlayerIndex].ActionTwo;
            Globals.Players[PlayerIndex].ActionTwo = 0;
        }

        if (PlayerIndex == 0)
            Globals.PlayerHUDLeft.RefreshOneWayActions();
        else
            Globals.PlayerHUDRight.RefreshOneWayActions();

        switch (action)
        {
            case 1:
            {
                ActionBomb();
                break;
            }
            case 2:
            {
                ActionLaser();
                break;
            }
            case 3:
            {
                ActionSupporter();
                break;
            }
            case 4:
            {
                ActionShield();
                break;
            }
        }
    }

    /// <summary>
    /// Turns the shield on for the given seconds, 20 by default; Update hides it once the time runs
    /// out.
    /// </summary>
    public void ActionShield(int time = 20)
    {
        _shieldOn = true;
        _shieldTime = time;
        Shield.SetActive(true);
    }

    /// <summary>
    /// Calls in a sidekick only when none exists and the fly-in is over. The new ship uses index
    /// PlayerIndex + 2, so its Init takes the sidekick branch, and it starts just behind the play
    /// area. Its energy is 16 + 2 per level, 26 on level 5.
    /// </summary>
    void ActionSupporter()
    {
        if (Globals.PlayerSidekick == null && !_doFlyIn)
        {
            Vector3 initialPosition;
            if (Globals.IsSideScroller)
                initialPosition = new Vector3(0, 0, -Globals.XMax - 1);
            else
                initialPosition = new Vector3(0, 0, -Globals.ZMax - 1);
            Globals.PlayerSidekick = PlayerCreator.instance.InitPlayerShip(PlayerIndex + 2, true, true, false, true, false);
            Globals.PlayerSidekick.transform.position = initialPosition;
            Globals.PlayerSidekick.name = "PlayerSidekick";
            Globals.PlayerSidekick.GetComponent<PlayerControl>().Init(PlayerIndex + 2);
            Globals.PlayerSidekick.GetComponent<PlayerControl>().IsSidekick = true;
            Globals.PlayerSidekick.GetComponent<WeaponManager>().InitializeWeapons(PlayerIndex + 2, AudioSourceShoot);
            Globals.PlayerSidekick.GetComponent<PlayerControl>().SidekickEnergy = 16 + Globals.LevelIndex *2;

            // Random.Range with int bounds excludes the upper bound, so each of the two voice
            // clips has an even chance.
            if (UnityEngine.Random.Range(0, 2) == 1)
                CutsceneInGameManager.Instance.PlaySFXEnemy(SFXSideKick1, CutsceneInGameManager.EnemyTypes.Drone);
            else
                CutsceneInGameManager.Instance.PlaySFXEnemy(SFXSideKick2, CutsceneInGameManager.EnemyTypes.Drone);
        }
    }

    void ActionLaser()
    {
        _laserTime = 10;
    }

    /// <summary>
    /// Spawns the super bomb and credits it to this player; it ends at (0, 10, 0) in side-scroller
    /// and at (0, 30, 0) in top-down.
    /// </summary>
    void ActionBomb()
    {
        if (Globals.IsSideScroller)
        {
            // instantiate super bomb object
            var superBomb = Instantiate(GameManager.Instance.SuperBomb, new Vector3(0, 10, 0), Quaternion.identity,
                GalaxySpawner.Instance.transform);
            superBomb.transform.position = new Vector3(0, 10, 0);
            superBomb.GetComponent<SuperBombController>().PlayerIndex = PlayerIndex;

        }
        else
        {
            var superBomb = Instantiate(GameManager.Instance.SuperBomb, new Vector3(0, -30, 0), Quaternion.identity,
                GalaxySpawner.Instance.transform);
            superBomb.transform.position = new Vector3(0, 30, 0);
            superBomb.GetComponent<SuperBombController>().PlayerIndex = PlayerIndex;

        }
    }

    /// <summary>
    /// Decides whether flight should give way to self-righting. The ship's axes are compared with
    /// per-axis tolerances. Stabilization starts once the tilt has lasted longer than min(0.7,
    /// _currentHurt) seconds: with no recent damage that is the first tilted frame, after a 0.4 hit
    /// (_currentHurt 0.2) it is 0.2 s. Coming back inside tolerance clears both counters.
    /// </summary>
    private bool NeedsStabilization()
    {
        bool result;
        if (Globals.IsSideScroller)
        {
            // In side-scroller, the cross of world forward and the ship's right axis must stay
            // within 0.1 on X and 0.03 on Y and Z.
            Vector3 shipsUp = Vector3.Cross(Vector3.forward, transform.right);
            result = Math.Abs(shipsUp.x) > 0.1 ||
                     Math.Abs(shipsUp.z) > 0.03 ||
                     Math.Abs(shipsUp.y) > 0.03;
        }
        else
        {
            // In top-down the test uses a right axis derived from world left and the ship's
            // forward; the Z tolerance of 0.006 is by far the tightest.
            Vector3 shipsUp = Vector3.Cross(Vector3.left, transform.forward);
            Vector3 shipsRight = Vector3.Cross(shipsUp, Vector3.left);
            result = Math.Abs(shipsRight.x) > 0.9 ||
                     Math.Abs(shipsRight.z) > 0.006 ||
                     Math.Abs(shipsRight.y) > 1f;
        }

        if (result)
            _elapsedOutOfDirTime += Time.deltaTime;
        else
        {
            _currentHurt = 0;
            _elapsedOutOfDirTime = 0;
        }

        return _elapsedOutOfDirTime > Math.Min(0.7f, _currentHurt);
    }
}
