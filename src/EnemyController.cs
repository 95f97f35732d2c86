/*
 * Controls one enemy or boss ship from spawn to destruction. Init sets energy, flight patterns,
 * the boss bar and music after spawning. Start caches physics and animation parts and locks axes
 * for the current view. Update then moves, aims, shoots and despawns the ship each frame. Regular
 * enemies follow FlightPatterns indexed by _actualFlight, with movement flags toggled once a
 * second by Randomizer; Leviathan and XeniCrab bosses instead cycle the Phases array through
 * UpdateLeviathan, BossShoots and ChangePhase. Trigger and collision callbacks subtract energy,
 * and Die runs once to score, drop items, explode and schedule removal.
 */
using Assets.Scripts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// EnemyIndex and EnemyType pick special cases in Start, Init, SetRigidRotation, Update, the damage
/// callbacks, Die and RotateBack, so a ship whose handling changes has to be checked against each
/// of those lists.
/// </summary>
public class EnemyController : MonoBehaviour
{
    /// <summary>
    /// Both sources are routed to the combat mix in Start; PlaySFXImpact and PlaySFXShoot only
    /// start a clip on them when its playback time is zero.
    /// </summary>
    public AudioSource AudioSourceImpact;
    public AudioSource AudioSourceShoot;
    /// <summary>
    /// Boss phase sequence walked by ChangePhase, which wraps back to the first entry after the
    /// last; Start copies entry 0 into ActivePhase when the array is not empty.
    /// </summary>
    public UpdatePhases[] Phases;
    public UpdatePhases ActivePhase;
    /// <summary>
    /// Position in Phases; Start resets it to 0 whatever the inspector holds.
    /// </summary>
    public int ActivePhaseIndex = 0;
    /// <summary>
    /// Curves for the Swarm1UpDownCircles pattern: each is sampled at the fraction of
    /// FlightCurvePhaseLength elapsed and scaled by 16 units per second; once every curve of an
    /// array has been used, the sign of that axis is flipped.
    /// </summary>
    public AnimationCurve[] FlightCurvesX;
    public AnimationCurve[] FlightCurvesY;

    public CutsceneInGameManager.EnemyTypes EnemyType = CutsceneInGameManager.EnemyTypes.Dog;
    public ExplosionsManager.ExplosionTypes ExplosionType = ExplosionsManager.ExplosionTypes.PiratesAndMetalEnemies;
    public float ExplosionScale = 1;
    /// <summary>
    /// Seconds spent on each entry of FlightCurvesX and FlightCurvesY before moving to the next
    /// one.
    /// </summary>
    public float FlightCurvePhaseLength = 2;
    public Color FlashLightColor = Color.yellow;

    public float ReflectionIntensity = 1.5f;
    /// <summary>
    /// Current hit points. Init sets or multiplies it per enemy index, then scales it by
    /// difficulty, view and level; the ship dies when it reaches 0 or less.
    /// </summary>
    public float Energy = 4;
    /// <summary>
    /// Reference value for the boss bar, for Die's base score ((int)MaxEnergy) and for the
    /// low-energy spark chance in OnCollisionEnter; Init recomputes it from the scaled Energy.
    /// </summary>
    public float MaxEnergy = 4;
    public string ShipName = "Boss";
    /// <summary>
    /// Forward speed factor. Most patterns divide it by 8 to 64 before scaling transformforward;
    /// e.g. StraightDown with 25 gives a move of 2.5 and, after the ×4 in Update, a velocity of 10
    /// units per second.
    /// </summary>
    public float YPlus = 25;
    /// <summary>
    /// Sideways speed factor; a value of 0 also stops Randomizer from toggling _movingSideways.
    /// </summary>
    public float XPlus = 25;
    [HideInInspector]
    public bool CanShoot = true;
    /// <summary>
    /// Milliseconds between regular shots and between mines; both are timed from _lastShot.
    /// </summary>
    public int ShootDelay = 250;
    /// <summary>
    /// Milliseconds between rocket volleys and between laser volleys; either only fires when its
    /// sound clip is assigned.
    /// </summary>
    public int RocketDelay = 625;
    public int LaserDelay = 1125;

    /// <summary>
    /// Length in milliseconds of the alternating fire and pause windows toggled in Update; 0 or
    /// less keeps firing enabled. Enemy index 58 in RandomPosition also fires every quarter of this
    /// value.
    /// </summary>
    public int ShootPause = 1500;
    /// <summary>
    /// General speed scale, always divided down first: /25 for the RandomPosition approach, /100
    /// for boss phases, /1500 and /2000 for SinCosDown.
    /// </summary>
    public float Speed = 2000;
    /// <summary>
    /// Seconds after which _lifeTime restarts at 0 and _lifeTimeDirectionPlus flips; that reset
    /// frame is also when RandomPosition and SpecialPosition act.
    /// </summary>
    public float LifeTimeDirectionChange = 4f;
    /// <summary>
    /// Z value below which the MoveIntoMiddle boss phase ends.
    /// </summary>
    public float ZMinDown = 8;
    public float ExplodeOwnPiecesScaleFactor = 1;
    public bool ExplodeIntoPieces = true;
    public bool ExplodeAddRuinParts = true;
    public float RuinPartScale = 1;

    /// <summary>
    /// Movement flag toggled by Randomizer, ChangeDirection and the blend-shape cycles; while it is
    /// true the regular gun in Update only fires if _doShoot is set.
    /// </summary>
    private bool _movingDown = true;
    /// <summary>
    /// Travel direction of a returning ship: true toward -Z, false toward +Z; flipped by the
    /// DoReturn edge checks.
    /// </summary>
    private bool _isRightDown = true;
    /// <summary>
    /// Heading used by MoveSwarm1UpDownCircles, turned a little on each call once two seconds have
    /// passed.
    /// </summary>
    private Vector3 _direction = Vector3.back;
    /// <summary>
    /// Sidestep size for evasion. Each sidestep lowers it by 32 units per second of frame time,
    /// down to 0.2, and it returns to 0.5 once the way ahead is clear. Example: at 60 fps the first
    /// sidestep is 0.5 and the next already 0.2.
    /// </summary>
    private float _maxUp = 0.5f;
    /// <summary>
    /// Player transform to turn toward; GetTarget fills it the first time a CanRotateToPlayer ship
    /// fires.
    /// </summary>
    internal Transform Target;
    /// <summary>
    /// Height captured in Init; with YKeepInUpdate set, Update pins a top-view ship back to it
    /// every frame.
    /// </summary>
    private float _yKeepPos;
    #region basic
    public AudioClip SFXHit;
    public AudioClip SFXHitPlayer;
    public AudioClip SFXBaseShot;
    public AudioClip SFXLaserShot;
    public AudioClip SFXRocketShot;
    public AudioClip SFXMine;
    public AudioClip SFXThrust;

    public AudioClip SFXFunkAppear;
    public AudioClip SFXFunkHurt;
    public AudioClip SFXFunkDie;


    public GameObject Bullet;
    public GameObject EnemyMine;
    public GameObject PSExplosion;
    public GameObject PSExplosionChild;
    public GameObject PSExplosionTrail;
    public GameObject PSImpact;
    public GameObject DyingPartParticle;
    public GameObject ShieldSphere;
    public GameObject OffScreenSphere;
    public GameObject[] PSEnergyLow;
    public GameObject[] PSDestroyed;
    public GameObject BuddyEnemy;
    /// <summary>
    /// Animated parts: rotated directly in Update for plain ships, or driven through blend shapes
    /// by ShootMovables and SetBlendShapes when HasBlendShapeOrAnimation is set.
    /// </summary>
    public List<Movable> Movables;
    public Animator Animator;
    public Transform BossShootTransform;
    /// <summary>
    /// Active movement patterns; Init replaces them with the list passed in, and Update steps
    /// _actualFlight through them by FromLiftTime.
    /// </summary>
    public LevelManager.FlightPattern[] FlightPatterns;
    public EngineManager EngineManager;
    public WeaponManager WeaponManager;
    public Globals.WeaponTypes WeaponType = Globals.WeaponTypes.Default;
    #endregion

    #region boss
    public GameObject FlashLightPrefab;
    public Vector3 FlashLightPosition;
    public Vector3 FlashLightRotation;
    public int FlashLightAngle;
    public int EnemyIndex;
    public bool FreezeLandscape;
    public Vector3 CircleCenter;

    /// <summary>
    /// Makes the ship turn round at the field edges instead of flying off, and turn 180 degrees on
    /// terrain contact.
    /// </summary>
    public bool DoReturn = false;
    /// <summary>
    /// Capability flags read by Randomizer (CanMoveUp, CanStand, CanMine), ChangeDirection
    /// (CanStand), the firing code (CanRotateToPlayer) and the evasion code (CanEvade).
    /// </summary>
    public bool CanMoveUp = false;
    public bool CanStand = false;
    public bool CanRotateToPlayer = false;
    public bool CanMine = false;
    public bool CanEvade = false;
    /// <summary>
    /// Set only inside Die; most movement, damage and firing code checks it first.
    /// </summary>
    public bool IsDead = false;
    /// <summary>
    /// Can be set in the inspector, and Init also marks index 19 as a boss. Bosses get the boss bar
    /// and music, double score, and are skipped by ChangeDirection.
    /// </summary>
    public bool IsBoss = false;
    /// <summary>
    /// Switches Movables from direct rotation to blend-shape animation and enables SetBlendShapes
    /// in Update.
    /// </summary>
    public bool HasBlendShapeOrAnimation = false;

    /// <summary>
    /// Value type: Start copies each entry, fills in its renderer and writes the copy back with
    /// Movables[i] = movable, because changing the copy alone would leave the list unchanged.
    /// </summary>
    [Serializable]
    public struct Movable
    {
        /// <summary>
        /// Filled in by Start from PartGameObject or its children when left empty, but only on
        /// ships with HasBlendShapeOrAnimation.
        /// </summary>
        public SkinnedMeshRenderer SkinnedMeshRenderer;
        public GameObject PartGameObject;
        /// <summary>
        /// A non-zero AxisX enables flapping in Update; a non-zero AxisZ is the peak wobble in
        /// degrees per frame.
        /// </summary>
        public float AxisX;
        public float AxisY;
        public float AxisZ;
        /// <summary>
        /// Flap rate (×16 degrees per second), wobble frequency, and blend-weight growth rate in
        /// ShootMovables.
        /// </summary>
        public float Speed;
        /// <summary>
        /// Even and odd indexes flap in opposite directions; on the mini boss the index is added to
        /// the blend weight so parts fire at different moments.
        /// </summary>
        public int Index;
        /// <summary>
        /// Per-part permission: blend-shape shots need it, and on the mini boss only these parts
        /// flap back down.
        /// </summary>
        public bool CanShoot;
    }

    /// <summary>
    /// Boss states. UpdateLeviathan handles Shoot, MoveIntoMiddle, MoveToTop, MoveToLeft,
    /// MoveToRight, MoveAround, MoveRandom, AnimatedStrike and Die, and turns None into Shoot.
    /// </summary>
    public enum UpdatePhases
    {
        None,
        Move,
        MoveIntoMiddle,
        MoveToTop,
        MoveToLeft,
        MoveToRight,
        Shoot,
        AnimatedStrike,
        MoveAndShoot,
        MoveAround,
        Die,
        MoveRandom,
    }
    private Rigidbody _rigidbody;
    /// <summary>
    /// Mirrors the movement vector on one axis (X in side view, Z in top view) just before it
    /// becomes velocity.
    /// </summary>
    public bool YRotation = false;
    /// <summary>
    /// Turns impact particles 180 degrees about Y.
    /// </summary>
    public bool YRotationImpact = false;
    public bool YKeepInUpdate = false;
    public bool HasDestroyableParts;
    private SkinnedMeshRenderer _skinnedMeshRenderer;
    /// <summary>
    /// Shared animation progress for ShootMovables and SetBlendShapes. It is multiplied by 100 when
    /// written to a blend shape, so 0 to 1 covers a shape's full range, while larger values only
    /// serve as timing for shots and turnarounds.
    /// </summary>
    private float _blendShapeWeight;
    /// <summary>
    /// Index of the current entry in FlightPatterns.
    /// </summary>
    private int _actualFlight;
    /// <summary>
    /// Seconds since the last direction reset, running from 0 to LifeTimeDirectionChange; the boss
    /// MoveRandom phase resets it every 5 seconds instead.
    /// </summary>
    private float _lifeTime;
    /// <summary>
    /// Timer shared by boss phases, swarm curve segments and blend-shape shots; BossShoots and
    /// ChangePhase set it to 0.
    /// </summary>
    private float _phaseTime;
    /// <summary>
    /// Shots fired in the current boss phase; BossShoots resets it and changes phase once it passes
    /// 25.
    /// </summary>
    private float _shots = 0;
    /// <summary>
    /// Shield cycle clock: the shield is shown while it is positive; Update sets the on and off
    /// lengths.
    /// </summary>
    private float _shieldTime;
    private bool _hadInitShield;
    /// <summary>
    /// Seconds since spawn, never reset, so the sin and cos patterns keep a continuous phase and
    /// FromLiftTime thresholds are compared against it.
    /// </summary>
    private float _lifeTimeOverall;
    /// <summary>
    /// Flipped every LifeTimeDirectionChange; the Stand pattern switches between sideways and
    /// forward sway with it.
    /// </summary>
    private bool _lifeTimeDirectionPlus;
    private bool _movingSideways;
    private bool _movingUp;
    /// <summary>
    /// Toggled by Randomizer: _doShoot lets the gun fire even while descending, _doMine drops
    /// mines.
    /// </summary>
    private bool _doShoot;
    private bool _shootPaused;
    private bool _doMine;
    /// <summary>
    /// Direction of StandMoveSideways; ChangeDirection also flips it.
    /// </summary>
    private bool _moveRight;
    /// <summary>
    /// Spawn order taken from Globals.EnemyCountBorn; used for enemy 106's grid slot, the swarm
    /// entry delay, staggered buddy targets and item drops.
    /// </summary>
    private int _bornIndex;
    /// <summary>
    /// Position within a swarm; member 0 sets the shared circle centre in Init.
    /// </summary>
    private int _swarmIndex = -1;
    /// <summary>
    /// Shared by all Movables, so the first part to pass the limit reverses every part.
    /// </summary>
    private bool _flapUp;
    private bool _noXMove;
    /// <summary>
    /// Current curve positions in FlightCurvesX and FlightCurvesY.
    /// </summary>
    private int _phaseCount;
    private int _phaseCount2;
    /// <summary>
    /// Sign of the X and Y curve offsets, flipped each time the matching curve position wraps to 0.
    /// </summary>
    private bool _turnX;
    private bool _turnY;
    /// <summary>
    /// True while LerpQuaternion is blending; another call started meanwhile jumps straight to its
    /// end rotation.
    /// </summary>
    private bool _lerpRotationInProgress;
    /// <summary>
    /// Set by Freeze; Update returns right after the dead-sinking and rotate-back step.
    /// </summary>
    private bool _freeze;
    /// <summary>
    /// Fire-rate timestamps use DateTime.Now, so they run on wall-clock time and ignore
    /// Time.timeScale.
    /// </summary>
    private DateTime _lastShot = DateTime.Now;
    private DateTime _lastLaser = DateTime.Now;
    private DateTime _lastRocket = DateTime.Now;
    /// <summary>
    /// Timestamp for the ShootPause toggle and for enemy 58's rotating fire.
    /// </summary>
    private DateTime _lastShootTurned = DateTime.Now;
    /// <summary>
    /// Travel direction: Init chooses Vector3.forward for indexes 27 to 36 in its list and
    /// Vector3.back otherwise, DoReturn flips it, and Start stores transform.forward for enemy 65.
    /// </summary>
    private Vector3 transformforward;
    /// <summary>
    /// Sideways axis for patterns; outside Init's listed indexes it is -transform.right at Init
    /// time.
    /// </summary>
    private Vector3 transformright;
    /// <summary>
    /// Destination for RandomPosition, SpecialPosition and the boss MoveRandom phase; its offset
    /// also aims the engines.
    /// </summary>
    private Vector3 targetPosition;
    public bool FastRotateback;
    public string SFXDieName;
    /// <summary>
    /// When set, Update skips the InScreen call it makes each frame for ships without an
    /// OffScreenSphere.
    /// </summary>
    internal bool CancelInScreen;
    #endregion

    #region Animator
    internal EnemyCreator.CEnemySettings EnemySettings;
    private float _timeFreeze;
    /// <summary>
    /// Rotation recorded at the end of Init's setup; RotateBack blends back to it after hits and
    /// turns.
    /// </summary>
    private Quaternion _originalRotation;
    private Animator _currentAnimator;
    /// <summary>
    /// Animator parameter hashes, filled in Start only for enemy indexes 55 and 56 with
    /// HasBlendShapeOrAnimation; otherwise they keep the value 0.
    /// </summary>
    private int hAnimFly, hAnimStrike, hAnimHit, hAnimDie;
    #endregion

    /// <summary>
    /// Counts the enemy, finds its Rigidbody and Animators, fills in Movables renderers, sets axis
    /// constraints for the view, starts Randomizer and applies the base orientation. Side view
    /// freezes position X so the ship stays in the Y-Z plane and top view freezes position Y so it
    /// stays in X-Z; side-view ships also lock all rotation, top-view ships lock Y rotation, and
    /// the listed indexes and bosses lock all three.
    /// </summary>
    void Start()
    {
        Globals.LevelEnemies++;
        ActivePhaseIndex = 0;
        if (Phases != null && Phases.Length > ActivePhaseIndex)
        {
            ActivePhase = Phases[ActivePhaseIndex];
        }
        _rigidbody = GetComponent<Rigidbody>();
        if (_rigidbody != null)
        {
            _rigidbody = GetComponentInChildren<Rigidbody>();
        }

        // GetComponentInChildren also searches this object, so a parent Animator is only used when
        // the ship and its children have none.
        _currentAnimator = GetComponentInChildren<Animator>();
        if (_currentAnimator == null)
            _currentAnimator = GetComponentInParent<Animator>();
        if (_currentAnimator == null)
            _currentAnimator = GetComponent<Animator>();

        if (HasBlendShapeOrAnimation)
        {
            _skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
            if (_skinnedMeshRenderer == null)
            {
                _skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
            }
            if (Movables != null)
            {
                // Each entry is copied, completed and written back, because Movable is a struct.
                for (int i = 0; i < Movables.Count; i++)
                {
                    var movable = Movables[i];
                    if (movable.SkinnedMeshRenderer == null)
                        movable.SkinnedMeshRenderer = movable.PartGameObject.GetComponent<SkinnedMeshRenderer>();
                    if (movable.SkinnedMeshRenderer == null)
                        movable.SkinnedMeshRenderer = movable.PartGameObject.GetComponentInChildren<SkinnedMeshRenderer>();
                    Movables[i] = movable;
                }
            }
            // The Leviathan and indexes 55 and 56 drive an Animator; 55 and 56 also start in the
            // Flying state and set the Fly float.
            if (EnemyType == CutsceneInGameManager.EnemyTypes.BossLeviathan || EnemyIndex == 55 || EnemyIndex == 56)
            {
                Animator = GetComponent<Animator>();
                if (Animator == null)
                {
                    Animator = GetComponentInChildren<Animator>();
                }
                if (EnemyIndex == 55 || EnemyIndex == 56)
                {
                    Animator.Play("Flying");
                    hAnimFly = Animator.StringToHash("Fly");
                    hAnimStrike = Animator.StringToHash("Strike");
                    hAnimHit = Animator.StringToHash("Hit");
                    hAnimDie = Animator.StringToHash("Die");

                    _currentAnimator.SetFloat(hAnimFly, 1);
                }
            }
        }
        // Fallback lookup; every step below and most of Update assume a Rigidbody was found.
        if (_rigidbody == null)
        {
            _rigidbody = GetComponentInChildren<Rigidbody>();
        }
        if (EnemyType == CutsceneInGameManager.EnemyTypes.BossLeviathan)
        {
            _rigidbody.constraints = RigidbodyConstraints.FreezePositionY;
        }
        else
        {
            // Enemies 59, 60 and 65 only lock the plane axis and keep free rotation.
            if (Globals.IsSideScroller && (EnemyIndex == 59 || EnemyIndex == 60 || EnemyIndex == 65))
            {
                _rigidbody.constraints = RigidbodyConstraints.FreezePositionX;
            }
            else if (!Globals.IsSideScroller && (EnemyIndex == 59 || EnemyIndex == 60 || EnemyIndex == 65))
            {
                _rigidbody.constraints = RigidbodyConstraints.FreezePositionY;
            }
            else if (Globals.IsSideScroller)
            {
                _rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
            }
            else
            {
                _rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationY;
                if (EnemyIndex == 31 || EnemyIndex == 53 || EnemyIndex == 54 || EnemyIndex == 55 || EnemyIndex == 56 || EnemyIndex == 58 ||
                    EnemyIndex == 106 || EnemyIndex == 107 || EnemyType == CutsceneInGameManager.EnemyTypes.BossXeniCrab || EnemyType == CutsceneInGameManager.EnemyTypes.BossCastle)
                {
                    _rigidbody.constraints = RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionY;
                }
            }

        }
        Globals.ConfigureAudioSource(AudioSourceImpact, Globals.MixingType.Combat);
        Globals.ConfigureAudioSource(AudioSourceShoot, Globals.MixingType.Combat);

        // Randomizer runs for the life of the object, toggling movement flags once a second.
        StartCoroutine(Randomizer());
        // With a zero vector only the listed indexes and types receive a fixed base orientation;
        // every other ship keeps its prefab rotation.
        SetRigidRotation(Vector3.zero);

        // The explosion child stays hidden until Die enables it.
        if (PSExplosionChild != null)
        {
            PSExplosionChild.SetActive(false);
        }
        if (EnemyIndex == 65)
        {
            transformforward = transform.forward;
        }

    }
    /// <summary>
    /// Sets up a freshly spawned ship: spawn order, pattern axes, enemy 106's grid slot, energy
    /// scaling, boss registration, arrival line, spotlight, weapons and engines. CreateBuddy calls
    /// it right after Instantiate, so there it runs before Start. An empty flightPatterns keeps the
    /// prefab's patterns.
    /// </summary>
    internal void Init(bool noXMove, LevelManager.FlightPattern[] flightPatterns, int enemyIndex, int swarmIndex = -1, bool cancelInScreen = false)
    {
        CancelInScreen = cancelInScreen;
        _bornIndex = Globals.EnemyCountBorn;
        _swarmIndex = swarmIndex;
        Globals.EnemyCountBorn++;
        EnemyIndex = enemyIndex;
        _noXMove = noXMove;
        _yKeepPos = transform.position.y;
        // Index 58 keeps its prefab patterns. For a Swarm2CircleLines swarm, member 0 stores its
        // spawn point in Globals.Swarm1CircleCenter and its own CircleCenter and sets the shared
        // radius to 9 for MoveSwarm2CircleLines.
        if (flightPatterns.Count() > 0 && EnemyIndex != 58)
        {
            FlightPatterns = flightPatterns;
            if (FlightPatterns[0].FlightPatternType == LevelManager.FlightPatternTypes.Swarm2CircleLines)
            {
                if (_swarmIndex == 0)
                {
                    Globals.Swarm1CircleRadius = 9;
                    Globals.Swarm1CircleCenter = transform.position;
                    CircleCenter = Globals.Swarm1CircleCenter;
                }
            }
        }
        switch (enemyIndex)
        {
            case 27:
            case 29:
            case 30:
            case 31:
            case 32:
            case 34:
            case 36:
                {
                    transformforward = Vector3.forward;
                    transformright = transform.right;
                    break;
                }
            case 106:
                {
                    // Enemy 106 starts with its shield on, flies to a grid slot through
                    // SpecialPosition and later switches to SinCosDown. Slots are spaced by the
                    // screen aspect ratio; e.g. in top view with aspect about 1.78 and _bornIndex
                    // 3, x = -1.78*14 + 3*1.78*4 ≈ -3.56 on the first row at z = ZMax/2 - 5.
                    var aspect = (float)Screen.currentResolution.width / Screen.currentResolution.height;
                    _shieldTime = 10;
                    ShieldSphere.SetActive(true);
                    FlightPatterns = new LevelManager.FlightPattern[] { new LevelManager.FlightPattern() { FlightPatternType = LevelManager.FlightPatternTypes.SpecialPosition } };
                    if (Globals.IsSideScroller)
                    {

                        // Side view: columns of six along Y, spaced aspect*2, with each later
                        // block of six placed 7 units further along Z; spawn 18 and beyond all
                        // share the last column.
                        if (_bornIndex < 6)
                        {
                            targetPosition = new Vector3(0, -5 - (Globals.ZMax / 2) + _bornIndex * aspect * 2, Globals.XMax / 2 - 8);
                        }
                        else if (_bornIndex < 12)
                        {
                            targetPosition = new Vector3(0, -5 - (Globals.ZMax / 2) + (_bornIndex - 6) * aspect * 2, Globals.XMax / 2 - 1);
                        }
                        else if (_bornIndex < 18)
                        {
                            targetPosition = new Vector3(0, -5 - (Globals.ZMax / 2) + (_bornIndex - 12) * aspect * 2, Globals.XMax / 2 + 6);
                        }
                        else
                        {
                            targetPosition = new Vector3(0, -5 - (Globals.ZMax / 2) + (_bornIndex - 18) * aspect * 2, Globals.XMax / 2 + 13);
                        }
                    }
                    else
                    {
                        // Top view: rows of eight along X, spaced aspect*4; spawn 16 and beyond
                        // all share the third row.
                        if (_bornIndex < 8)
                        {
                            targetPosition = new Vector3(-aspect * 14 + _bornIndex * aspect * 4, 0, Globals.ZMax / 2 - 5);

                        }
                        else if (_bornIndex < 16)
                        {
                            targetPosition = new Vector3(-aspect * 14 + (_bornIndex - 8) * aspect * 4, 0, Globals.ZMax / 2);
                        }
                        else
                        {
                            targetPosition = new Vector3(-aspect * 14 + (_bornIndex - 16) * aspect * 4, 0, Globals.ZMax / 2 + 5);
                        }
                    }

                    break;
                }
            default:
                {
                    transformforward = Vector3.back;
                    transformright = -transform.right;
                    break;
                }
        }
        // Energy is first set or multiplied per index, then scaled by difficulty, view and level.
        // Example for index 65 with a player Rating of 30: the cap is 4 + 30/10 = 7, so a prefab
        // value of 9 becomes 7 before the difficulty factor.
        if (enemyIndex == 102)
        {
            Energy = 10;
        }
        else if (enemyIndex == 103)
        {
            Energy = 15;
        }
        else if (enemyIndex == 106 && Globals.LevelIndex == 10)
        {
            Energy = 12;
        }
        else if (enemyIndex >= 210 && enemyIndex < 220)
        {
            Energy *= 5;
        }
        else if (enemyIndex == 65)
        {
            Energy = Mathf.Min(Energy, 4 + (Globals.Players[0].Rating / 10f));
        }
        Energy *= Globals.DifficultyFactor;
        if (Globals.IsSideScroller)
        {
            if (enemyIndex == 53 || enemyIndex == 54)
            {
                Energy *= 1.25f;
            }
        }
        if (Globals.LevelIndex == 15)
        {
            Energy *= 2.5f;
        }

        // MaxEnergy is derived from the already scaled Energy; the boss bar and the death score
        // read it.
        MaxEnergy = Energy * Globals.DifficultyFactor;

        // Index 19 is always a boss even with the prefab flag off. Even level indexes play the
        // first boss track, odd ones the second.
        if (!IsBoss)
        {
            IsBoss = enemyIndex == 19;
        }
        if (IsBoss)
        {
            Globals.LevelBoss++;
            GameManager.Instance.ShowBossBar(Energy, MaxEnergy, ShipName, gameObject, true);
            if (Globals.LevelIndex % 2 == 0)
                MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.MusicBoss);
            else
                MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.MusicBoss2);
        }

        if (SFXFunkAppear != null)
        {
            if (IsBoss)
            {
                CutsceneInGameManager.Instance.PlaySFXEnemy(SFXFunkAppear, EnemyType, "Attention! Boss approaching");
            }
            else
            {
                CutsceneInGameManager.Instance.PlaySFXEnemy(SFXFunkAppear, EnemyType, "Enemy approaching");
            }
        }
        // The spotlight is a child of the ship; its position is then set as a local offset,
        // replacing the world position given to Instantiate. Range 16 and intensity 2 are fixed
        // here.
        if (FlashLightAngle > 0 && FlashLightPrefab != null)
        {
            var spotLight = Instantiate(FlashLightPrefab, FlashLightPosition, Quaternion.Euler(FlashLightRotation), transform);
            var light = spotLight.GetComponent<Light>();
            light.color = FlashLightColor;
            light.spotAngle = FlashLightAngle;
            light.range = 16;
            light.intensity = 2;
            spotLight.transform.localPosition = FlashLightPosition;
        }
        if (WeaponManager == null)
        {
            WeaponManager = GetComponent<WeaponManager>();
        }
        if (WeaponManager != null)
        {
            WeaponManager.InitializeWeapons(-1, AudioSourceShoot, Bullet);
        }
        if (EngineManager == null)
        {
            EngineManager = GetComponent<EngineManager>();
        }
        Globals.SetReflections(gameObject, ReflectionIntensity);
        // A global setting, so the most recently initialised ship decides it.
        Globals.FreezeLandscape = FreezeLandscape;
        if (EnemyType == CutsceneInGameManager.EnemyTypes.BossXeniCrab)
        {
            transform.rotation = Quaternion.identity;
        }
        // Taken after the XeniCrab reset, so RotateBack returns that boss to the identity
        // rotation.
        _originalRotation = transform.rotation;
        if (gameObject.CompareTag("Untagged"))
        {
            Debug.LogError("Untagged enemy:" + gameObject.name);
        }

        // In top view the box collider is made twice as tall along Y.
        if (!Globals.IsSideScroller && GetComponent<BoxCollider>() != null)
        {
            var boxCollider = GetComponent<BoxCollider>();
            boxCollider.size = new(boxCollider.size.x, boxCollider.size.y * 2, boxCollider.size.z);
        }

    }
    /// <summary>
    /// Applies an Euler rotation to the Rigidbody with per-model offsets: +90 yaw, -180 yaw, or -90
    /// pitch with +90 roll (plus 180 yaw for 42 and 43). Other ships are only rotated when move is
    /// non-zero. The mini boss also copies the result to its Transform straight away.
    /// </summary>
    private void SetRigidRotation(Vector3 move)
    {
        if (EnemyType == CutsceneInGameManager.EnemyTypes.BossXeniCrab || EnemyIndex == 53 || EnemyIndex == 54 || EnemyIndex == 58)
        {
            _rigidbody.rotation = Quaternion.Euler(move.x, move.y + 90, move.z);
        }
        else if (EnemyIndex == 26 || EnemyIndex == 55 || EnemyIndex == 56 || EnemyType == CutsceneInGameManager.EnemyTypes.BossMiniBoss)
        {
            _rigidbody.rotation = Quaternion.Euler(move.x, move.y - 180, move.z);
        }
        else if (EnemyIndex == 31 || EnemyIndex == 27 || EnemyIndex == 29 || EnemyIndex == 30)
        {
            _rigidbody.rotation = Quaternion.Euler(move.x - 90, move.y, move.z + 90);
        }
        else if (EnemyIndex == 42 || EnemyIndex == 43)
        {
            _rigidbody.rotation = Quaternion.Euler(move.x - 90, move.y + 180, move.z + 90);
        }
        else if (move != Vector3.zero)
        {
            _rigidbody.rotation = Quaternion.Euler(move.x, move.y, move.z);
        }
        if (EnemyType == CutsceneInGameManager.EnemyTypes.BossMiniBoss)
        {
            transform.rotation = _rigidbody.rotation;
        }
    }

    /// <summary>
    /// Cubic Bezier point at t, written as the polynomial a·t³ + b·t² + c·t + d. t = 0 gives start
    /// and t = 1 gives end; in one dimension with start 0, controls 1 and 2, end 3 and t = 0.5, a =
    /// 0, b = 0, c = 3, giving 1.5.
    /// </summary>
    Vector3 CubicCurve(Vector3 start, Vector3 control1, Vector3 control2, Vector3 end, float t)
    {
        var a = -start + 3 * (control1 - control2) + end;
        var b = 3 * (start + control2) - 6 * control1;
        var c = 3 * (control1 - start);
        var d = start;
        var t3 = t * t * t;
        var t2 = t * t;

        var point = a * t3 + b * t2 + c * t + d;
        return point;
    }
    /// <summary>
    /// Sine wave over _lifeTime with a period of cycleDuration seconds; e.g. cycleDuration 4 and
    /// _lifeTime 1 give sin(π/2) = 1.
    /// </summary>
    float Evaluate(float cycleDuration)
    {
        return Mathf.Sin(2 * Mathf.PI * _lifeTime * (1 / cycleDuration));
    }
    /// <summary>
    /// Per-frame driver. Order: dead sinking and rotate-back, pause or freeze exit, axis pinning,
    /// evasion, part animation, then either the boss phase machine or the regular path of shield
    /// cycle, pattern movement, engine direction, off-screen marker, obstacle check, velocity,
    /// despawn and firing. Exceptions are caught and logged, which ends this frame's update for
    /// this ship only.
    /// </summary>
    void Update()
    {
        try
        {
            // Wrecks that do not break apart fall: velocity and position are both pushed down by
            // 10 units per second. This step and the rotate-back step run even while paused or
            // frozen.
            if (!ExplodeIntoPieces && IsDead)
            {
                _rigidbody.velocity += Vector3.down * Time.deltaTime * 10;
                _rigidbody.MovePosition(_rigidbody.position + Vector3.down * Time.deltaTime * 10);
            }
            else if (FastRotateback)
            {
                RotateBack(Time.deltaTime * 20);
                _rigidbody.angularVelocity = Vector3.Lerp(_rigidbody.angularVelocity, Vector3.zero, Time.deltaTime * 10);
            }
            if (GameManager.Instance._isPaused || _freeze)
            {
                return;
            }
            // Side-view ships locked on X are put back on the x = 0 plane every frame.
            if (Globals.IsSideScroller && _rigidbody.constraints.HasFlag(RigidbodyConstraints.FreezePositionX))
            {
                _rigidbody.MovePosition(new Vector3(0, _rigidbody.transform.position.y, _rigidbody.transform.position.z));
            }
            // Top-view ships with YKeepInUpdate are held at the height stored by Init.
            if (!Globals.IsSideScroller && YKeepInUpdate)
            {
                if (transform.position.y != _yKeepPos)
                {
                    transform.position = new Vector3(transform.position.x, _yKeepPos, transform.position.z);
                }
            }

            // The castle boss has its velocity cleared every frame.
            if (EnemyType == CutsceneInGameManager.EnemyTypes.BossCastle)
            {
                _rigidbody.velocity = Vector3.zero;
            }
            // Evaders look 8 units ahead; anything other than their own parts, players or enemy
            // bullets makes them sidestep by _maxUp, downward when unrotated or below the obstacle
            // and upward otherwise. Top view does the same along X and sets Y to 0.
            if (CanEvade)
            {
                if (Globals.IsSideScroller)
                {
                    if (Physics.Raycast(transform.position, transform.forward, out var hit, 8))
                    {
                        if (!hit.collider.transform.IsChildOf(transform) && !hit.collider.CompareTag("Player") && !hit.collider.CompareTag("EnemyBullet"))
                        {
                            if (transform.eulerAngles == new Vector3(0, 0, 0) || transform.position.y < hit.collider.transform.position.y)
                            {
                                _rigidbody.MovePosition(new Vector3(0, _rigidbody.transform.position.y - _maxUp, _rigidbody.transform.position.z));
                            }
                            else
                            {
                                _rigidbody.MovePosition(new Vector3(0, _rigidbody.transform.position.y + _maxUp, _rigidbody.transform.position.z));
                            }
                            _maxUp = Math.Max(0.2f, _maxUp - Time.deltaTime * 32);
                        }
                    }
                    else
                    {
                        _maxUp = 0.5f;
                    }
                }
                else
                {
                    if (Physics.Raycast(transform.position, _rigidbody.transform.forward, out var hit, 8))
                    {
                        if (!hit.collider.transform.IsChildOf(transform) && !hit.collider.CompareTag("Player") && !hit.collider.CompareTag("EnemyBullet"))
                        {
                            if (transform.eulerAngles == new Vector3(0, 0, 0) || transform.position.x < hit.collider.transform.position.x)
                            {
                                _rigidbody.MovePosition(new Vector3(_rigidbody.transform.position.x - _maxUp, 0, _rigidbody.transform.position.z));
                            }
                            else
                            {
                                _rigidbody.MovePosition(new Vector3(_rigidbody.transform.position.x + _maxUp, 0, _rigidbody.transform.position.z));
                            }
                            _maxUp = Math.Max(0.2f, _maxUp - Time.deltaTime * 32);
                        }
                    }
                    else
                    {
                        _maxUp = 0.5f;
                    }
                }
            }

            // Plain animated parts: flapping parts turn about X at Speed*16 degrees per second,
            // even and odd indexes in opposite directions, until the x component of the part's
            // rotation quaternion passes ±0.2 (about 23 degrees for a pure X turn), which reverses
            // every part through the shared _flapUp.
            if (Movables != null && !HasBlendShapeOrAnimation && !IsDead)
            {
                foreach (var movable in Movables)
                {
                    if (movable.AxisX != 0 && movable.PartGameObject != null)
                    {
                        if (_flapUp)
                        {
                            if (movable.Index % 2 == 0)
                                movable.PartGameObject.transform.Rotate(Vector3.right, Time.deltaTime * movable.Speed * 16);
                            else
                                movable.PartGameObject.transform.Rotate(-Vector3.right, Time.deltaTime * movable.Speed * 16);
                            if (movable.PartGameObject.transform.rotation.x > 0.2)
                            {
                                _flapUp = false;
                            }
                        }
                        else if (!_flapUp)
                        {
                            // On the mini boss only parts that may shoot flap back down.
                            if (EnemyType != CutsceneInGameManager.EnemyTypes.BossMiniBoss || movable.CanShoot)
                            {
                                if (movable.Index % 2 == 0)
                                    movable.PartGameObject.transform.Rotate(-Vector3.right, Time.deltaTime * movable.Speed * 16);
                                else
                                    movable.PartGameObject.transform.Rotate(Vector3.right, Time.deltaTime * movable.Speed * 16);
                                if (movable.PartGameObject.transform.rotation.x < -0.2)
                                {
                                    _flapUp = true;
                                }
                            }
                        }
                    }
                    // Wobble about Z by sin(time*Speed)*AxisZ degrees each frame, not scaled by
                    // deltaTime.
                    if (movable.AxisZ != 0 && movable.PartGameObject != null)
                    {
                        movable.PartGameObject.transform.Rotate(Vector3.forward, (float)Math.Sin(Time.realtimeSinceStartup * movable.Speed) * (movable.AxisZ));
                    }
                }
            }
            else if (Movables != null && HasBlendShapeOrAnimation && !IsDead)
            {
                // Blend-shape ships advance their shared weight and may fire from parts here;
                // SetBlendShapes runs later in the regular path.
                ShootMovables();

            }
            // Leviathan and XeniCrab bosses skip all pattern movement, despawning and regular
            // firing below and run the phase machine instead.
            if (IsBoss && (EnemyType == CutsceneInGameManager.EnemyTypes.BossLeviathan || EnemyType == CutsceneInGameManager.EnemyTypes.BossXeniCrab))
            {
                UpdateLeviathan();
            }
            else
            {
                _lifeTime += Time.deltaTime;
                _lifeTimeOverall += Time.deltaTime;
                // Shield cycle: regular shielded ships start at 0 and show the shield for 4
                // seconds, then drop to -6 for 6 seconds off. Enemy 106 starts at 10 from Init,
                // drops to -6 on its first frame, and afterwards keeps the shield up until 16, so
                // 6 seconds off and 16 on.
                if (ShieldSphere != null && !IsDead)
                {
                    _shieldTime += Time.deltaTime;
                    if ((_shieldTime > 4 && (EnemyIndex != 106 || !_hadInitShield)) || _shieldTime > 16)
                    {
                        _hadInitShield = true;
                        _shieldTime = -6;
                    }
                    ShieldSphere.SetActive(_shieldTime > 0);
                }
                // RandomPosition and SpecialPosition test _lifeTime for exactly 0, which only
                // holds on this reset frame.
                if (_lifeTime > LifeTimeDirectionChange)
                {
                    _lifeTime = 0;
                    _lifeTimeDirectionPlus = !_lifeTimeDirectionPlus;
                }

                // move is this frame's direction, later multiplied by 4 into velocity; rotation,
                // when set, takes priority over move for engine aiming.
                Vector3 move = Vector3.zero;
                Vector3 rotation = Vector3.zero;

                if (!IsDead && FlightPatterns.Length != 0)
                {
                    var flightPattern = FlightPatterns[_actualFlight];
                    // Enemy 65 ignores its pattern and flies straight along its stored facing at
                    // Speed/1000.
                    if (EnemyIndex == 65)
                    {
                        move = transformforward * Speed / 1000;
                    }
                    else if (flightPattern.FlightPatternType == LevelManager.FlightPatternTypes.StraightDown)
                    {
                        // These models travel along world Z according to _isRightDown rather than
                        // along transformforward, so the DoReturn flag steers them directly.
                        if (EnemyIndex == 53 || EnemyIndex == 54 || EnemyIndex == 58 || EnemyType == CutsceneInGameManager.EnemyTypes.BossXeniCrab)
                        {
                            if (Globals.IsSideScroller)
                            {

                                if (_isRightDown)
                                {
                                    move = Vector3.back * YPlus / 10;
                                }
                                else
                                {
                                    move = Vector3.forward * YPlus / 10;
                                }
                            }
                            else if (_isRightDown)
                            {
                                move = Vector3.back * YPlus / 10;
                            }
                            else
                            {
                                move = Vector3.forward * YPlus / 10;
                            }

                        }
                        else
                        {
                            move = transformforward * YPlus / 10;
                        }
                    }
                    else if (flightPattern.FlightPatternType == LevelManager.FlightPatternTypes.Swarm1UpDownCircles)
                    {
                        // Every FlightCurvePhaseLength seconds the next X and Y curves are
                        // selected. The offset this frame is
                        // curve(_phaseTime/length)*16*deltaTime; e.g. length 2 and _phaseTime 1
                        // sample each curve at 0.5. In side view the X curve acts on Y.
                        _phaseTime += Time.deltaTime;
                        if (_phaseTime > FlightCurvePhaseLength)
                        {
                            _phaseTime = 0;
                            _phaseCount++;
                            _phaseCount2++;
                            if (_phaseCount >= FlightCurvesX.Length)
                            {
                                _phaseCount = 0;
                                _turnX = !_turnX;
                            }
                            if (_phaseCount2 >= FlightCurvesY.Length)
                            {
                                _phaseCount2 = 0;
                                _turnY = !_turnY;
                            }
                        }
                        // During the first 2 seconds of each _lifeTime cycle, and past 50 if a
                        // cycle lasts that long, the ship also drifts toward -Z at 5 units per
                        // second.
                        if (_lifeTime < 2 || _lifeTime > 50)
                        {
                            transform.position += Vector3.back * 5 * Time.deltaTime;
                        }
                        if (_turnX)
                        {
                            if (Globals.IsSideScroller)
                            {

                                transform.position += FlightCurvesX[_phaseCount].Evaluate(_phaseTime / FlightCurvePhaseLength) * Vector3.up * 16 * Time.deltaTime;
                            }
                            else
                            {
                                transform.position += FlightCurvesX[_phaseCount].Evaluate(_phaseTime / FlightCurvePhaseLength) * Vector3.right * 16 * Time.deltaTime;
                            }
                        }
                        else if (Globals.IsSideScroller)
                        {
                            transform.position -= FlightCurvesX[_phaseCount].Evaluate(_phaseTime / FlightCurvePhaseLength) * Vector3.up * 16 * Time.deltaTime;
                        }
                        else
                        {
                            transform.position -= FlightCurvesX[_phaseCount].Evaluate(_phaseTime / FlightCurvePhaseLength) * Vector3.right * 16 * Time.deltaTime;
                        }

                        if (_turnY)
                        {
                            transform.position += FlightCurvesY[_phaseCount2].Evaluate(_phaseTime / FlightCurvePhaseLength) * Vector3.forward * 16 * Time.deltaTime;
                        }
                        else
                        {
                            transform.position -= FlightCurvesY[_phaseCount2].Evaluate(_phaseTime / FlightCurvePhaseLength) * Vector3.forward * 16 * Time.deltaTime;
                        }
                    }
                    else if (flightPattern.FlightPatternType == LevelManager.FlightPatternTypes.Swarm2CircleLines)
                    {
                        // Members fly straight first, each one 0.4 seconds longer than the one
                        // spawned before it, then join the loop.
                        if (_lifeTimeOverall < 2.5f + (_bornIndex * 0.4f))
                        {
                            move = transformforward * YPlus / 10;
                        }
                        else
                        {
                            MoveSwarm2CircleLines();
                        }
                    }
                    else if (flightPattern.FlightPatternType == LevelManager.FlightPatternTypes.StraightDownThenDiagonal)
                    {
                        // Straight down until z reaches 0, then forward at YPlus/5 plus a sideways
                        // part of XPlus/4 whose sign depends on which side of x = 0 the ship is
                        // on.
                        if (transform.position.z > 0)
                        {
                            move = transformforward * YPlus / 10;
                        }
                        else
                        {
                            if (transform.position.x < 0)
                            {
                                move = transformforward * YPlus / 5 + transformright * XPlus / 4;
                            }
                            else
                            {
                                move = transformforward * YPlus / 5 - transformright * XPlus / 4;
                            }
                        }

                    }
                    else if (flightPattern.FlightPatternType == LevelManager.FlightPatternTypes.SinCosDown && !_noXMove)
                    {
                        // Cosine sway with angular speed Speed/1500 and descent at Speed/2000;
                        // e.g. Speed 2000 gives a period of about 4.7 seconds and move.z = -1. In
                        // side view the sway is on Y and MoveSidewaysFromBorder keeps the ship
                        // away from the top and bottom bands.
                        if (Globals.IsSideScroller)
                        {
                            move.y = Mathf.Cos(_lifeTimeOverall * Speed / 1500);
                            move.z = -Speed / 2000;
                            MoveSidewaysFromBorder();
                        }
                        else
                        {
                            move.x = Mathf.Cos(_lifeTimeOverall * Speed / 1500);
                            move.z = -Speed / 2000;
                        }

                    }
                    else if (flightPattern.FlightPatternType == LevelManager.FlightPatternTypes.CosDown && !_noXMove)
                    {
                        // Forward at YPlus/10 plus a sideways swing of XPlus/10, one swing cycle
                        // per 2π seconds of life.
                        move = transformforward * YPlus / 10 + transformright * Mathf.Cos(_lifeTimeOverall) * XPlus / 10;

                    }
                    else if (flightPattern.FlightPatternType == LevelManager.FlightPatternTypes.SinDown && !_noXMove)
                    {
                        move = transformforward * YPlus / 10 + transformright * Mathf.Sin(_lifeTimeOverall) * XPlus / 10;

                    }
                    else if (flightPattern.FlightPatternType == LevelManager.FlightPatternTypes.Stand)
                    {

                        // Approaches until z is 10 or less, then sways with sin(_lifeTime):
                        // sideways in one LifeTimeDirectionChange window and forward and back in
                        // the next.
                        if (transform.position.z > 10)
                        {
                            move = transformforward * YPlus / 8;
                        }
                        else
                        {
                            if (_lifeTimeDirectionPlus)
                            {
                                move = transformright * Mathf.Sin(_lifeTime) * XPlus / 8;
                            }
                            else
                            {
                                move = transformforward * Mathf.Sin(_lifeTime) * XPlus / 8;
                            }
                        }
                    }
                    else if (flightPattern.FlightPatternType == LevelManager.FlightPatternTypes.StandMoveSideways)
                    {
                        // Moves along transformright at XPlus/32 while creeping forward at
                        // YPlus/16, switching direction near x = -XMax + 2 and x = XMax - 2. When
                        // the first branch clears _moveRight, the second branch runs in the same
                        // frame.
                        if (_moveRight)
                        {
                            if (transform.position.x > -Globals.XMax + 2)
                                move += transformright * XPlus / 32 + transformforward * YPlus / 16;
                            else
                                _moveRight = false;
                        }
                        if (!_moveRight)
                        {
                            if (transform.position.x < Globals.XMax - 2)
                                move += -transformright * XPlus / 32 + transformforward * YPlus / 16;
                            else
                                _moveRight = true;
                        }
                    }
                    else if (flightPattern.FlightPatternType == LevelManager.FlightPatternTypes.FlyCircle)
                    {

                        // Ellipse: forward cos and sideways sin of _lifeTimeOverall, sized by
                        // YPlus/10 and XPlus/10, one lap per 2π seconds.
                        move = transformforward * Mathf.Cos(_lifeTimeOverall) * YPlus / 10 + transformright * Mathf.Sin(_lifeTimeOverall) * XPlus / 10;


                    }
                    else if (flightPattern.FlightPatternType == LevelManager.FlightPatternTypes.RandomPosition)
                    {
                        move = Vector3.zero;
                        // Moves the transform straight toward targetPosition at Speed/25 units per
                        // second; move stays zero, so the later velocity is cleared. On each reset
                        // frame a new target is drawn, after a buddy spawn that is certain for the
                        // cube boss and one in three for the mini boss.
                        transform.position = Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * Speed / 25);
                        if (_lifeTime == 0)
                        {
                            if (EnemyType == CutsceneInGameManager.EnemyTypes.BossCube || (EnemyType == CutsceneInGameManager.EnemyTypes.BossMiniBoss && UnityEngine.Random.Range(0, 3) == 0))
                            {
                                CreateBuddy();
                            }
                            GetNewRandomPosition();
                        }
                        else if (EnemyIndex == 58)
                        {
                            // Enemy 58 fires every ShootPause/4 milliseconds while holding
                            // position. In side view the spin angle is passed to WeaponManager, in
                            // top view the body itself turns at 16 degrees per second. A
                            // ShootPause below 2 adds a gatling burst each time.
                            if (Globals.IsSideScroller)
                            {
                                if (DateTime.Now - _lastShootTurned > TimeSpan.FromMilliseconds(ShootPause / 4f))
                                {
                                    _lastShootTurned = DateTime.Now;
                                    PlaySFXShoot(SFXBaseShot);
                                    StartCoroutine(WeaponManager.Shoot(true, false, 0, 0, 1, null, null, false, Globals.WeaponTypes.Default, _lifeTimeOverall * 16));
                                    if (ShootPause < 2)
                                    {
                                        StartCoroutine(WeaponManager.Shoot(true, false, 0, 0, 1, null, null, false, Globals.WeaponTypes.Gatling));
                                    }
                                }
                            }
                            else
                            {
                                _rigidbody.MoveRotation(Quaternion.Euler(0, _lifeTimeOverall * 16, 0));
                                if (DateTime.Now - _lastShootTurned > TimeSpan.FromMilliseconds(ShootPause / 4f))
                                {
                                    _lastShootTurned = DateTime.Now;
                                    PlaySFXShoot(SFXBaseShot);
                                    StartCoroutine(WeaponManager.Shoot(true, false, 0, 0, 1, null, null, false, Globals.WeaponTypes.Default));
                                    if (ShootPause < 2)
                                    {
                                        StartCoroutine(WeaponManager.Shoot(true, false, 0, 0, 1, null, null, false, Globals.WeaponTypes.Gatling));
                                    }
                                }
                            }
                        }
                        // The engines point toward the target, since move is zero here.
                        rotation = targetPosition - transform.position;
                    }
                    else if (flightPattern.FlightPatternType == LevelManager.FlightPatternTypes.SpecialPosition)
                    {
                        move = Vector3.zero;
                        // Like RandomPosition but with Init's fixed slot; on the first reset frame
                        // the pattern list is replaced by SinCosDown, which ends the slot phase.
                        transform.position = Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * Speed / 25);
                        if (_lifeTime == 0)
                        {
                            FlightPatterns = new LevelManager.FlightPattern[] { new LevelManager.FlightPattern() { FlightPatternType = LevelManager.FlightPatternTypes.SinCosDown } };

                        }
                        rotation = targetPosition - transform.position;
                    }
                    else if (flightPattern.FlightPatternType == LevelManager.FlightPatternTypes.TreasureShip)
                    {
                        // During the first 4 seconds of a cycle the side-view ship moves toward y
                        // = 0, or in top view along transformright by the sign of x; afterwards it
                        // moves against transformforward, faster as _lifeTime grows. Because
                        // _lifeTime resets at LifeTimeDirectionChange, the later stage is only
                        // reached when that value is above 4.
                        if (_lifeTime < 4)
                        {
                            if (Globals.IsSideScroller)
                            {
                                if (transform.position.y < 0)
                                {
                                    move += Vector3.up * YPlus / 16;

                                }
                                else
                                {
                                    move -= Vector3.up * YPlus / 16;
                                }
                            }
                            else if (transform.position.x < 0)
                            {
                                move += transformright * XPlus / 16;

                            }
                            else
                            {
                                move -= transformright * XPlus / 16;
                            }
                        }
                        else if (!Globals.Players[0].RandomGameplay)
                        {
                            move -= transformforward * (YPlus + (float)_lifeTime / 8) / 16;
                        }
                        else
                        {
                            move -= transformforward * (YPlus + (float)_lifeTime / 8) / 16;
                        }

                    }
                    else if (flightPattern.FlightPatternType == LevelManager.FlightPatternTypes.TreasureGuard)
                    {
                        // Side view: moves into the band -3.5 ≤ y ≤ 3.5 at YPlus/24, then inches
                        // against transformforward at YPlus/64; top view uses -3 ≤ x ≤ 3 along
                        // transformright. After 4 seconds it moves against transformforward,
                        // faster as _lifeTime grows.
                        if (Globals.IsSideScroller)
                        {
                            if (_lifeTime < 4)
                            {
                                if (transform.position.y < -3.5)
                                {
                                    move += Vector3.up * YPlus / 24;
                                }
                                else if (transform.position.y > 3.5)
                                {
                                    move -= Vector3.up * YPlus / 24;
                                }
                                else
                                {
                                    move -= transformforward * YPlus / 64;
                                }
                            }
                            else
                            {
                                move -= transformforward * (YPlus + (float)_lifeTime / 10) / 16;
                            }
                        }
                        else
                        {
                            if (_lifeTime < 4)
                            {
                                if (transform.position.x < -3)
                                {
                                    move += transformright * XPlus / 24;
                                }
                                else if (transform.position.x > 3)
                                {
                                    move -= transformright * XPlus / 24;
                                }
                                else
                                {
                                    move -= transformforward * YPlus / 64;
                                }
                            }
                            else
                            {
                                move -= transformforward * (YPlus + (float)_lifeTime / 10) / 16;
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError(string.Format("No Flightpattern action for: {0}", flightPattern.FlightPatternType));
                    }
                    // Ships with several patterns move to the next one once _lifeTimeOverall
                    // passes the current pattern's FromLiftTime, wrapping to the first.
                    if (FlightPatterns.Length > 1 && _lifeTimeOverall > FlightPatterns[_actualFlight].FromLiftTime)
                    {
                        _actualFlight++;
                        if (FlightPatterns.Length <= _actualFlight)
                        {
                            _actualFlight = 0;
                        }
                    }
                    // Returning ships turn round: in top view when heading down and z < -ZMax + 8,
                    // in side view whenever z < -XMax - 1, they switch to +Z and yaw 0 (-90 for
                    // the listed models). Past ZMax, or past XMax in side view, they switch back
                    // to -Z and yaw 180 (90 for those models).
                    if (DoReturn)
                    {
                        var newRotation = new Vector3(0, 180, 0);
                        if (_isRightDown && (!Globals.IsSideScroller && transform.position.z < -Globals.ZMax + 8) || (Globals.IsSideScroller && transform.position.z < -Globals.XMax - 1))
                        {
                            if (!Globals.IsSideScroller)
                            {
                                transformforward = Vector3.forward;
                            }
                            else
                            {
                                transformforward = Vector3.forward;
                            }
                            _isRightDown = false;
                            transform.eulerAngles = new Vector3(0, 0, 0);
                            if (EnemyIndex == 53 || EnemyIndex == 54 || EnemyIndex == 58 || EnemyType == CutsceneInGameManager.EnemyTypes.BossXeniCrab)
                            {
                                transform.rotation = Quaternion.Euler(0, -90, 0);
                            }
                        }
                        else if (!_isRightDown && (!Globals.IsSideScroller && transform.position.z > Globals.ZMax) || (Globals.IsSideScroller && transform.position.z > Globals.XMax))
                        {
                            if (!Globals.IsSideScroller)
                            {
                                transformforward = Vector3.back;
                            }
                            else
                            {
                                transformforward = Vector3.back;
                            }
                            _isRightDown = true;
                            transform.eulerAngles = newRotation;
                            if (EnemyIndex == 53 || EnemyIndex == 54 || EnemyIndex == 58 || EnemyType == CutsceneInGameManager.EnemyTypes.BossXeniCrab)
                            {
                                transform.rotation = Quaternion.Euler(0, 90, 0);
                            }
                        }
                    }
                }
                else if (!IsDead && FlightPatterns.Length == 0)
                {
                    // An empty pattern list gets a single StraightDown entry for later frames;
                    // this frame moves by the up and down flags plus a sideways term.
                    FlightPatterns = new LevelManager.FlightPattern[1];
                    FlightPatterns[0].FlightPatternType = LevelManager.FlightPatternTypes.StraightDown;
                    Debug.LogError("No FlightPattern just down: " + name);
                    if (_movingDown)
                    {
                        move = -transformforward * YPlus / 10;
                    }
                    else if (_movingUp)
                    {
                        move = transformforward * YPlus / 10;
                    }
                    if (_movingSideways && !_noXMove)
                    {
                        move += transformright * (Mathf.Sin(Time.deltaTime) * XPlus);
                    }

                }



                // Engine exhaust direction: the target offset wins over move, with components
                // rearranged per view. With neither set, the engines idle along transformforward
                // (side view) or transformright (top view) at a quarter length, and bosses pass
                // one extra flag.
                if (EngineManager != null)
                {
                    if (rotation != Vector3.zero)
                    {
                        if (Globals.IsSideScroller)
                        {
                            EngineManager.SetDirection(new Vector3(rotation.x, 0, rotation.z), false, SFXThrust);
                        }
                        else
                        {
                            EngineManager.SetDirection(new Vector3(rotation.z, 0, rotation.y), false, SFXThrust);
                        }
                    }
                    else if (move != Vector3.zero)
                    {
                        if (Globals.IsSideScroller)
                        {

                            EngineManager.SetDirection(new Vector3(move.x, 0, move.z), false, SFXThrust);
                        }
                        else
                        {
                            EngineManager.SetDirection(new Vector3(move.z, 0, move.y), false, SFXThrust);
                        }
                    }
                    else
                    {
                        if (Globals.IsSideScroller)
                        {
                            if (IsBoss)
                            {
                                EngineManager.SetDirection(transformforward / 4, true, null, true);
                            }
                            else
                            {
                                EngineManager.SetDirection(transformforward / 4, true);
                            }
                        }
                        else
                        {
                            if (IsBoss)
                            {
                                EngineManager.SetDirection(transformright / 4, true, null, true);
                            }
                            else
                            {
                                EngineManager.SetDirection(transformright / 4, true);
                            }
                        }
                    }
                }

                // The OffScreenSphere is shown while the ship is outside the screen with a 0.9
                // factor, tested 2 units higher in side view. Ships without one call InScreen with
                // other flags every frame unless CancelInScreen is set; its return value is not
                // used here.
                if (OffScreenSphere != null)
                {
                    bool inscreen = false;
                    if (Globals.IsSideScroller)
                    {
                        inscreen = GalaxySpawner.Instance.InScreen(transform.position + Vector3.up * 2, _rigidbody, false, true, 0.9f);
                    }
                    else
                    {
                        inscreen = GalaxySpawner.Instance.InScreen(transform.position, _rigidbody, false, true, 0.9f);
                    }
                    if (inscreen)
                    {
                        OffScreenSphere.SetActive(false);
                    }
                    else
                    {
                        OffScreenSphere.SetActive(true);
                    }
                }
                else if (!CancelInScreen)
                {
                    GalaxySpawner.Instance.InScreen(transform.position, _rigidbody, true, false, 1f);
                }
                if (HasBlendShapeOrAnimation)
                {
                    SetBlendShapes();
                }
                // Looks ahead along move for clamp(|move|*12, 2, 10) units, e.g. 6 units for
                // |move| = 0.5. Another enemy, or terrain in top view, triggers ChangeDirection.
                // In side view terrain lifts the ship by _maxUp (capped at a Y move of 5), cuts
                // its Z move to 1/25 and raises later lifts to at least 3.
                if (move != Vector3.zero && Physics.Raycast(transform.position, move, out var hit, Math.Clamp(move.magnitude * 12, 2, 10)))
                {
                    if (!hit.collider.transform.IsChildOf(transform))
                    {
                        if (hit.collider.CompareTag("Enemy"))
                        {
                            ChangeDirection(true, 1.2f);
                        }
                        else if (hit.collider.CompareTag("TerrainMesh"))
                        {
                            if (Globals.IsSideScroller)
                            {
                                move = new Vector3(move.x, Mathf.Min(5, move.y + _maxUp), move.z / 25);
                                _maxUp = Math.Max(3, _maxUp - 1);
                            }
                            else
                            {
                                ChangeDirection(true, 1.2f);
                            }
                        }
                    }
                }
                else
                {
                    // Nothing ahead: the sidestep and lift size return to 0.5.
                    _maxUp = 0.5f;
                }
                if (YRotation)
                {
                    if (Globals.IsSideScroller)
                    {
                        move = new Vector3(-move.x, move.y, move.z);
                    }
                    else
                    {
                        move = new Vector3(move.x, move.y, -move.z);
                    }
                }
                // Movement is velocity-based at move × 4 units per second, and this replaces the
                // velocity every frame, so collision forces last only until the next Update.
                _rigidbody.velocity = move * 4;
                // A ship that gets past the near edge (z < -ZMax - 1 in top view, z < -(XMax + 3)
                // in side view) resets player 1's destroy combo, adds to the no-hit combo (top
                // view only from level 1 on), refreshes the HUD combos and is destroyed without
                // score.
                if (!Globals.IsSideScroller)
                {
                    if (transform.position.z < -Globals.ZMax - 1)
                    {
                        Globals.ComboDestroyP1 = 0;
                        if (Globals.LevelIndex > 0)
                        {
                            Globals.IncPlayerNotHitCombo();
                        }
                        Globals.PlayerHUDLeft.CheckCombos();
                        if (Globals.Players.Count > 1)
                        {
                            Globals.PlayerHUDRight.CheckCombos();
                        }
                        Destroy(gameObject);
                    }
                }
                else
                {
                    if (transform.position.z < -(Globals.XMax + 3))
                    {
                        Globals.ComboDestroyP1 = 0;
                        Globals.IncPlayerNotHitCombo();
                        Destroy(gameObject);
                        Globals.PlayerHUDLeft.CheckCombos();
                        if (Globals.Players.Count > 1)
                        {
                            Globals.PlayerHUDRight.CheckCombos();
                        }
                    }
                }

                // Example with ShootPause 1500: firing is allowed for 1.5 seconds, paused for 1.5
                // seconds, and so on.
                if (ShootPause > 0)
                {
                    if (DateTime.Now - _lastShootTurned > TimeSpan.FromMilliseconds(ShootPause))
                    {
                        _lastShootTurned = DateTime.Now;
                        _shootPaused = !_shootPaused;
                    }
                }

                // Regular weapons fire only while alive, unpaused, outside a pause window, on
                // screen, not on the map screen and not for the castle boss.
                if (WeaponManager != null && !IsDead && !GameManager.Instance._isPaused && !_shootPaused &&
                    GalaxySpawner.Instance.InScreen(transform.position, _rigidbody, false, true) &&
                    GameManager.Instance.State != GameManager.States.Map && (EnemyType != CutsceneInGameManager.EnemyTypes.BossCastle))
                {
                    // The gun fires when Randomizer set _doShoot, or when the ship is not
                    // descending and CanShoot is set.
                    if (_doShoot || (!_movingDown && CanShoot))
                    {
                        if (DateTime.Now - _lastShot > TimeSpan.FromMilliseconds(ShootDelay) && !IsDead)
                        {
                            if (EnemyIndex == 55 || EnemyIndex == 56)
                            {
                                _currentAnimator.SetFloat(hAnimStrike, 1);
                            }
                            // Turning only happens on frames that fire. The yaw to the target
                            // (atan2 of its local x and z) is scaled by deltaTime*3 and added to
                            // the current rotation; e.g. a target 90 degrees to the side at 0.02
                            // seconds per frame gives 5.4 degrees per shot. Both view branches do
                            // the same.
                            if (CanRotateToPlayer)
                            {
                                if (Target == null)
                                {
                                    Target = GetTarget();
                                }

                                if (Target != null)
                                {
                                    Vector3 relativePos = transform.InverseTransformPoint(Target.position);
                                    float targetAngle = Mathf.Atan2(relativePos.x, relativePos.z) * Mathf.Rad2Deg;

                                    if (Globals.IsSideScroller)
                                    {
                                        Quaternion smoothedLookRotation = Quaternion.Euler(new Vector3(0, targetAngle, 0) * Time.deltaTime * 3);
                                        _rigidbody.MoveRotation(_rigidbody.rotation * smoothedLookRotation);
                                    }
                                    else
                                    {
                                        Quaternion smoothedLookRotation = Quaternion.Euler(new Vector3(0, targetAngle, 0) * Time.deltaTime * 3);
                                        _rigidbody.MoveRotation(_rigidbody.rotation * smoothedLookRotation);
                                    }
                                }
                            }
                            _lastShot = DateTime.Now;
                            // An enemy within 8 units ahead, tested 4 units lower, clears _doShoot
                            // for later frames; this shot still fires.
                            if (Physics.Raycast(transform.position + Vector3.down * 4, transformforward, out hit, 8))
                            {
                                if (hit.transform.CompareTag("Enemy"))
                                {
                                    _doShoot = false;
                                }
                            }
                            PlaySFXShoot(SFXBaseShot);
                            StartCoroutine(WeaponManager.Shoot(true, false, 0, 0, 1, null, null));
                        }
                    }

                    // Lasers and rockets have their own clocks and only fire when their sound clip
                    // is assigned.
                    if ((DateTime.Now - _lastLaser > TimeSpan.FromMilliseconds(LaserDelay)) && SFXLaserShot != null)
                    {
                        PlaySFXShoot(SFXLaserShot);
                        StartCoroutine(WeaponManager.Shoot(true, false, 0, 0, 1, null, null, false, Globals.WeaponTypes.Laser));
                        _lastLaser = DateTime.Now;
                    }
                    if ((DateTime.Now - _lastRocket > TimeSpan.FromMilliseconds(RocketDelay)) && SFXRocketShot != null)
                    {
                        PlaySFXShoot(SFXRocketShot);
                        StartCoroutine(WeaponManager.Shoot(true, false, 0, 0, 1, null, null, false, Globals.WeaponTypes.RocketLauncher));
                        _lastRocket = DateTime.Now;
                    }
                }

                // Mines share _lastShot and ShootDelay with the gun and spawn 5.3 units above the
                // ship under the spawner root.
                if (!IsDead && _doMine && DateTime.Now - _lastShot > TimeSpan.FromMilliseconds(ShootDelay))
                {
                    _lastShot = DateTime.Now;
                    PlaySFXShoot(SFXMine);
                    Instantiate(EnemyMine, transform.position + Vector3.up * 5.3f, Quaternion.identity, GalaxySpawner.Instance.transform);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Error in EnemyController Update: " + ex.ToString());
        }
    }
    /// <summary>
    /// Drives blend-shape parts and fires from them. CanShoot becomes a pulse that is true on one
    /// frame per ShootDelay, since _lastShot restarts at once, so all parts firing that frame share
    /// it. _blendShapeWeight is changed inside the loops over parts and shapes, so its rate is
    /// multiplied by the total shape count; e.g. two parts with three shapes each move the castle
    /// weight by 6 × deltaTime/4 per frame, 1.5 per second.
    /// </summary>
    private void ShootMovables()
    {
        CanShoot = DateTime.Now - _lastShot > TimeSpan.FromMilliseconds(ShootDelay);
        if (CanShoot)
        {
            _lastShot = DateTime.Now;
        }
        foreach (var movable in Movables)
        {
            try
            {
                if (movable.SkinnedMeshRenderer != null && movable.SkinnedMeshRenderer.sharedMesh.blendShapeCount > 0)
                {
                    for (int i = 0; i < movable.SkinnedMeshRenderer.sharedMesh.blendShapeCount; i++)
                    {
                        // Castle cycle: the weight rises while descending, four bullets fire while
                        // it is between 1 and 3, the ship switches to rising once the weight
                        // passes 6 after 6 seconds of life, and to descending again below -4.
                        // After 8 seconds with neither flag set it starts descending.
                        if (EnemyType == CutsceneInGameManager.EnemyTypes.BossCastle)
                        {
                            if (_movingDown)
                            {
                                if (EnemyType != CutsceneInGameManager.EnemyTypes.BossMiniBoss)
                                {
                                    _blendShapeWeight += Time.deltaTime / 4;
                                }
                                if (_blendShapeWeight > 1 && _blendShapeWeight < 3 && CanShoot && movable.CanShoot)
                                {
                                    _phaseTime = 1;
                                    // Four bullets from fixed offsets: along -Z in side view,
                                    // along +X with the part's rotation in top view.
                                    if (Globals.IsSideScroller)
                                    {
                                        Instantiate(Bullet, transform.position + new Vector3(0, 12, -18), Quaternion.identity, GalaxySpawner.Instance.transform).
                                            GetComponent<BulletController>().TransformVector = Vector3.back;
                                        Instantiate(Bullet, transform.position + new Vector3(0, 4, -16), Quaternion.identity, GalaxySpawner.Instance.transform).
                                            GetComponent<BulletController>().TransformVector = Vector3.back;
                                        Instantiate(Bullet, transform.position + new Vector3(0, -3, -16), Quaternion.identity, GalaxySpawner.Instance.transform).
                                            GetComponent<BulletController>().TransformVector = Vector3.back;
                                        Instantiate(Bullet, transform.position + new Vector3(0, -10, -18), Quaternion.identity, GalaxySpawner.Instance.transform).
                                            GetComponent<BulletController>().TransformVector = Vector3.back;
                                    }
                                    else
                                    {
                                        Instantiate(Bullet, transform.position + new Vector3(18, 0, -11), movable.PartGameObject.transform.rotation, GalaxySpawner.Instance.transform).
                                            GetComponent<BulletController>().TransformVector = Vector3.right;
                                        Instantiate(Bullet, transform.position + new Vector3(12, 0, -10), movable.PartGameObject.transform.rotation, GalaxySpawner.Instance.transform).
                                            GetComponent<BulletController>().TransformVector = Vector3.right;
                                        Instantiate(Bullet, transform.position + new Vector3(-12, 0, -10), movable.PartGameObject.transform.rotation, GalaxySpawner.Instance.transform).
                                            GetComponent<BulletController>().TransformVector = Vector3.right;
                                        Instantiate(Bullet, transform.position + new Vector3(-18, 0, -11), movable.PartGameObject.transform.rotation, GalaxySpawner.Instance.transform).
                                            GetComponent<BulletController>().TransformVector = Vector3.right;
                                    }
                                }
                            }
                            else if (_movingUp)
                            {
                                _blendShapeWeight -= Time.deltaTime / 4;
                            }

                            if (_blendShapeWeight > 6 && _lifeTimeOverall > 6)
                            {
                                _movingDown = false;
                                _movingUp = true;
                            }
                            else if (_blendShapeWeight < -4)
                            {
                                _movingDown = true;
                                _movingUp = false;
                            }
                            else if (_lifeTimeOverall > 8 && !_movingDown && !_movingUp)
                            {
                                _movingDown = true;
                            }
                            // Pose1 in top view or Pose2 in side view follows weight 0 to 1 as 0
                            // to 100, and shapes named with Attack follow weight 4 to 5 as 0 to
                            // 16. After each change the skinned mesh is baked into a new Mesh and
                            // given to the part's MeshCollider, so hits match the deformed shape.
                            if (Globals.IsSideScroller && _blendShapeWeight > 0 && _blendShapeWeight < 1 && movable.SkinnedMeshRenderer.sharedMesh.GetBlendShapeName(i) == "Pose2")
                            {
                                movable.SkinnedMeshRenderer.SetBlendShapeWeight(i, _blendShapeWeight * 100);
                                Mesh baked = new Mesh();
                                movable.SkinnedMeshRenderer.BakeMesh(baked);
                                movable.PartGameObject.GetComponent<MeshCollider>().sharedMesh = baked;
                            }
                            if (!Globals.IsSideScroller && _blendShapeWeight > 0 && _blendShapeWeight < 1 && movable.SkinnedMeshRenderer.sharedMesh.GetBlendShapeName(i) == "Pose1")
                            {
                                movable.SkinnedMeshRenderer.SetBlendShapeWeight(i, _blendShapeWeight * 100);
                                Mesh baked = new Mesh();
                                movable.SkinnedMeshRenderer.BakeMesh(baked);
                                movable.PartGameObject.GetComponent<MeshCollider>().sharedMesh = baked;
                            }
                            if (_blendShapeWeight > 4 && _blendShapeWeight < 5 && movable.SkinnedMeshRenderer.sharedMesh.GetBlendShapeName(i).Contains("Attack"))
                            {
                                movable.SkinnedMeshRenderer.SetBlendShapeWeight(i, (_blendShapeWeight - 4) * 16);
                                Mesh baked = new Mesh();
                                movable.SkinnedMeshRenderer.BakeMesh(baked);
                                movable.PartGameObject.GetComponent<MeshCollider>().sharedMesh = baked;
                            }
                        }
                        else
                        {
                            // Other ships: the weight grows by deltaTime*Speed while descending
                            // and shrinks at half that rate while rising, reversing above 3 and
                            // below 0. The mini boss never reverses here and only grows the weight
                            // while it is below 1 or for parts that may shoot.
                            if (_movingDown)
                            {
                                if (EnemyType != CutsceneInGameManager.EnemyTypes.BossMiniBoss || _blendShapeWeight < 1 || movable.CanShoot)
                                {
                                    _blendShapeWeight += Time.deltaTime * movable.Speed;
                                }
                                // Mini-boss parts fire once Index + weight exceeds 3 and reset
                                // blend shape 0 above 4, so higher indexes fire earlier; e.g.
                                // Index 2 fires from weight 1.
                                if (EnemyType == CutsceneInGameManager.EnemyTypes.BossMiniBoss && CanShoot && movable.CanShoot && movable.Index + _blendShapeWeight > 3)
                                {
                                    if (movable.Index + _blendShapeWeight > 4)
                                    {
                                        movable.SkinnedMeshRenderer.SetBlendShapeWeight(0, 0);
                                    }
                                    _phaseTime = 1;
                                    if (Physics.Raycast(movable.PartGameObject.transform.position + Vector3.down * 2, transformforward, out var hit, 8))
                                    {
                                        if (hit.transform.CompareTag("Enemy"))
                                        {
                                            _doShoot = false;
                                        }
                                    }
                                    PlaySFXShoot(SFXBaseShot);
                                    StartCoroutine(WeaponManager.Shoot(true, false, 0, 0, 1, null, null));
                                }
                                // Any allowed part fires while the weight is between 0.8 and 2.4
                                // on a pulse frame.
                                if (_blendShapeWeight > 0.8f && _blendShapeWeight < 2.4f && CanShoot && movable.CanShoot)
                                {
                                    _phaseTime = 1;

                                    if (Physics.Raycast(transform.position + Vector3.down * 4, transformforward, out var hit, 8))
                                    {
                                        if (hit.transform.CompareTag("Enemy"))
                                        {
                                            _doShoot = false;
                                        }
                                    }
                                    PlaySFXShoot(SFXBaseShot);
                                    StartCoroutine(WeaponManager.Shoot(true, false, 0, 0, 1, null, null));
                                }
                            }
                            else if (_movingUp && EnemyType != CutsceneInGameManager.EnemyTypes.BossMiniBoss)
                            {
                                _blendShapeWeight -= Time.deltaTime * movable.Speed / 2;
                            }

                            if (_blendShapeWeight > 3 && EnemyType != CutsceneInGameManager.EnemyTypes.BossMiniBoss)
                            {
                                _movingDown = false;
                                _movingUp = true;
                            }
                            else if (_blendShapeWeight < 0 && EnemyType != CutsceneInGameManager.EnemyTypes.BossMiniBoss)
                            {
                                _movingDown = true;
                                _movingUp = false;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error in SetBlendShapes: " + gameObject.name + "\n" + e);
            }
        }
    }
    /// <summary>
    /// Side-view border push: within 7 units of ±ZMax on Y the ship moves back toward the middle at
    /// 1 unit per second.
    /// </summary>
    void MoveSidewaysFromBorder()
    {
        if (transform.position.y > Globals.ZMax - 7)
        {
            transform.position -= Vector3.up * Time.deltaTime;
        }
        else if (transform.position.y < -Globals.ZMax + 7)
        {
            transform.position += Vector3.up * Time.deltaTime;
        }
    }
    /// <summary>
    /// In two-player games player 2 is picked half the time; otherwise player 1, or null when there
    /// is none.
    /// </summary>
    private Transform GetTarget()
    {
        if (Globals.Players.Count == 2 && Globals.Player2 != null &&
            UnityEngine.Random.Range(0, 2) == 0)
        {
            return Globals.Player2.transform;
        }
        if (Globals.Player != null)
        {
            return Globals.Player.transform;
        }
        return null;
    }
    /// <summary>
    /// Tells both managers about a destroyed part, then eases the ship back to its original
    /// rotation.
    /// </summary>
    internal void RemoveDestroyablePart(GameObject gameObject)
    {
        if (WeaponManager != null)
        {
            WeaponManager.RemoveDestroyablePart(gameObject);
        }
        if (EngineManager != null)
        {
            EngineManager.RemoveDestroyablePart(gameObject);
        }
        RotateBack();
    }
    /// <summary>
    /// Picks the next target. In random gameplay it is uniform in the field: side view y within
    /// ±(XMax/2 - 3) and z within ±(ZMax - 3), top view x within ±(XMax - 3) and z from 0 to ZMax.
    /// Otherwise it samples GalaxySpawner's path at _lifeTimeOverall times factor, with bosses
    /// shifted forward by XMax/3 or ZMax/2.5, and index-64 buddies offset by born order and
    /// tripled.
    /// </summary>
    private void GetNewRandomPosition(float factor = 1)
    {
        if (Globals.Players.Count > 0 && Globals.Players[0].RandomGameplay)
        {
            if (Globals.IsSideScroller)
            {
                targetPosition = new Vector3(0,
                    UnityEngine.Random.Range(-Globals.XMax / 2 + 3, Globals.XMax / 2 - 3),
                    UnityEngine.Random.Range(-Globals.ZMax + 3, Globals.ZMax - 3));
            }
            else
            {
                targetPosition = new Vector3(
                UnityEngine.Random.Range(-Globals.XMax + 3, Globals.XMax - 3),
                0, UnityEngine.Random.Range(0, Globals.ZMax));
            }
        }
        else
        {
            if (Globals.IsSideScroller)
            {
                if (IsBoss)
                {
                    targetPosition = GalaxySpawner.Instance.GetLinearXYPos(_lifeTimeOverall) * factor + Vector3.forward * Globals.XMax / 3;
                }
                else if (EnemyIndex == 64)
                {
                    targetPosition = GalaxySpawner.Instance.GetLinearXYPos(_lifeTimeOverall + _bornIndex * 4) * factor * 3;
                }
                else
                {
                    targetPosition = GalaxySpawner.Instance.GetLinearXYPos(_lifeTimeOverall) * factor;
                }
            }
            else
            {
                if (IsBoss)
                {
                    targetPosition = GalaxySpawner.Instance.GetLinearXYPos(_lifeTimeOverall) * factor + Vector3.forward * Globals.ZMax / 2.5f;
                }
                else if (EnemyIndex == 64)
                {
                    targetPosition = GalaxySpawner.Instance.GetLinearXYPos(_lifeTimeOverall + _bornIndex * 4) * factor * 3;
                }
                else
                {
                    targetPosition = GalaxySpawner.Instance.GetLinearXYPos(_lifeTimeOverall) * factor;
                }
            }

        }
    }

    /// <summary>
    /// Reaction to obstacles and hits, for non-bosses only: rotate back, then stop sideways drift,
    /// else stop descending (both only with CanStand), else move to the next pattern or, for a
    /// single RandomPosition pattern, draw a new target scaled by factor, and flip the
    /// StandMoveSideways direction.
    /// </summary>
    private void ChangeDirection(bool important, float factor = 1)
    {
        if (!IsBoss)
        {
            RotateBack();
            if (CanStand && _movingSideways)
            {
                _movingSideways = false;
            }
            else if (CanStand && _movingDown)
            {
                _movingDown = false;
            }
            else if (FlightPatterns.Length != 0)
            {
                if (FlightPatterns.Length > 1)
                {
                    _actualFlight++;
                    if (FlightPatterns.Length <= _actualFlight)
                    {
                        _actualFlight = 0;
                    }
                }
                else
                {
                    if (FlightPatterns[0].FlightPatternType == LevelManager.FlightPatternTypes.RandomPosition)
                    {
                        GetNewRandomPosition(factor);
                    }
                }
                _moveRight = !_moveRight;
            }
            else if (!_movingDown)
            {
                Debug.LogError(gameObject.name + " muss eigentlich abbremsen! ");
            }
        }
    }

    /// <summary>
    /// Spawns BuddyEnemy as a sibling: the crab boss drops it 4 units ahead of itself, other bosses
    /// place it at one of four field edges picked at random. Mini-boss buddies become quarter-size
    /// index-64 ships with a RandomPosition pattern, standing and evading. Other buddies become
    /// third-size index 666, which Die destroys at once; Init is not called for them here.
    /// </summary>
    private void CreateBuddy()
    {
        if (BuddyEnemy != null)
        {
            GameObject gameObject = null;
            int i = UnityEngine.Random.Range(0, 4);
            if (EnemyType == CutsceneInGameManager.EnemyTypes.BossXeniCrab)
            {
                if (Globals.IsSideScroller)
                {
                    gameObject = Instantiate(BuddyEnemy, new Vector3(0, transform.position.y - 5, transform.position.z + 4), Quaternion.identity, transform.parent);
                }
                else
                {
                    gameObject = Instantiate(BuddyEnemy, new Vector3(transform.position.x, 0, transform.position.z + 4), Quaternion.identity, transform.parent);
                }
            }
            else if (i == 0)
            {
                if (Globals.IsSideScroller)
                {
                    gameObject = Instantiate(BuddyEnemy, new Vector3(0, transform.position.y, Globals.XMax), Quaternion.identity, transform.parent);
                }
                else
                {
                    gameObject = Instantiate(BuddyEnemy, new Vector3(Globals.XMax, 0, transform.position.z), Quaternion.identity, transform.parent);
                }

            }
            else if (i == 1)
            {
                if (Globals.IsSideScroller)
                {
                    gameObject = Instantiate(BuddyEnemy, new Vector3(0, transform.position.y, -Globals.XMax), Quaternion.identity, transform.parent);
                }
                else
                {
                    gameObject = Instantiate(BuddyEnemy, new Vector3(-Globals.XMax, 0, transform.position.z), Quaternion.identity, transform.parent);
                }
            }
            else if (i == 2)
            {
                if (Globals.IsSideScroller)
                {
                    gameObject = Instantiate(BuddyEnemy, new Vector3(0, Globals.ZMax, transform.position.z), Quaternion.identity, transform.parent);
                }
                else
                {
                    gameObject = Instantiate(BuddyEnemy, new Vector3(transform.position.x, 0, Globals.ZMax), Quaternion.identity, transform.parent);
                }
            }
            else
            {
                if (Globals.IsSideScroller)
                {
                    gameObject = Instantiate(BuddyEnemy, new Vector3(0, -Globals.ZMax, transform.position.z), Quaternion.identity, transform.parent);
                }
                else
                {
                    gameObject = Instantiate(BuddyEnemy, new Vector3(transform.position.x, 0, -Globals.ZMax), Quaternion.identity, transform.parent);
                }
            }
            if (EnemyType == CutsceneInGameManager.EnemyTypes.BossMiniBoss)
            {
                if (gameObject.GetComponent<EnemyController>() != null)
                {
                    gameObject.GetComponent<EnemyController>().EnemyIndex = 64;
                    var flightpattern = new LevelManager.FlightPattern()
                    {
                        FlightPatternType = LevelManager.FlightPatternTypes.RandomPosition
                    };
                    var flightpatterns = new LevelManager.FlightPattern[] { flightpattern };
                    gameObject.GetComponent<EnemyController>().Init(false, flightpatterns, 64);
                    gameObject.GetComponent<EnemyController>().CanStand = true;
                    gameObject.GetComponent<EnemyController>().CanEvade = true;
                }
                gameObject.transform.localScale = Vector3.one / 4;
            }
            else
            {
                if (gameObject.GetComponent<EnemyController>() != null)
                {
                    gameObject.GetComponent<EnemyController>().EnemyIndex = 666;
                }
                gameObject.transform.localScale = Vector3.one / 3;
            }
        }
    }


    /// <summary>
    /// Animates blend shape 0 on the main renderer, and on every child renderer while moving,
    /// within 0 to 100: the weight falls by deltaTime while descending or drifting sideways and
    /// otherwise rises by deltaTime up to 1. The castle is left to ShootMovables. The AxisZ wobble
    /// here runs once for each child renderer found.
    /// </summary>
    private void SetBlendShapes()
    {
        try
        {
            if (_skinnedMeshRenderer.sharedMesh.blendShapeCount > 0)
            {
                if (EnemyType != CutsceneInGameManager.EnemyTypes.BossCastle)
                {
                    if ((_movingDown || _movingSideways) && _blendShapeWeight > 0)
                    {
                        if (EnemyType != CutsceneInGameManager.EnemyTypes.BossMiniBoss)
                        {
                            _blendShapeWeight -= Time.deltaTime;
                        }
                        foreach (var skinnedMeshRenderer in GetComponentsInChildren<SkinnedMeshRenderer>())
                        {
                            if ((EnemyType != CutsceneInGameManager.EnemyTypes.BossMiniBoss || _blendShapeWeight < 1))
                            {
                                skinnedMeshRenderer.SetBlendShapeWeight(0, _blendShapeWeight * 100);
                            }
                            foreach (var movable in Movables)
                            {
                                if (movable.AxisZ != 0 && movable.PartGameObject != null)
                                {
                                    movable.PartGameObject.transform.Rotate(Vector3.forward, (float)Math.Sin(Time.realtimeSinceStartup * movable.Speed) * (movable.AxisZ));
                                }
                            }
                        }
                    }
                    else if (!_movingDown && _blendShapeWeight < 1)
                    {
                        if (EnemyType != CutsceneInGameManager.EnemyTypes.BossMiniBoss || _blendShapeWeight < 1)
                        {
                            _blendShapeWeight += Time.deltaTime;
                        }
                    }
                    if ((EnemyType != CutsceneInGameManager.EnemyTypes.BossMiniBoss || _blendShapeWeight < 1))
                    {
                        _skinnedMeshRenderer.SetBlendShapeWeight(0, _blendShapeWeight * 100);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error in SetBlendShapes: " + gameObject.name + "\n" + e);
        }
    }
    /// <summary>
    /// Loop around CircleCenter: x uses sin(_swarmIndex*0.125 + _lifeTime*Speed/800) and z uses
    /// cos(_swarmIndex*0.1 + _lifeTime*Speed/8000), both times the shared radius, so the axes run
    /// at different rates and the path is not a plain circle. Within 0.16 units the ship snaps onto
    /// the point; otherwise it closes 16 × deltaTime of the gap, about a quarter per frame at 60
    /// fps.
    /// </summary>
    void MoveSwarm2CircleLines()
    {
        if (Vector3.Distance(transform.position, CircleCenter +
            new Vector3((float)Mathf.Sin(_swarmIndex * 0.125f + _lifeTime * Speed / 800) * Globals.Swarm1CircleRadius,
            0,
            (float)Mathf.Cos(_swarmIndex * 0.1f + _lifeTime * Speed / 8000) * Globals.Swarm1CircleRadius)) < 0.16f)
        {
            _rigidbody.MovePosition(CircleCenter + new Vector3((float)Mathf.Sin(_swarmIndex * 0.125f + _lifeTime * Speed / 800) * Globals.Swarm1CircleRadius,
            0,
            (float)Mathf.Cos(_swarmIndex * 0.1f + _lifeTime * Speed / 8000) * Globals.Swarm1CircleRadius));
        }
        else
        {
            _rigidbody.MovePosition(Vector3.Lerp(transform.position, CircleCenter + new Vector3((float)Mathf.Sin(_swarmIndex * 0.125f + _lifeTime * Speed / 800) * Globals.Swarm1CircleRadius,
                0,
                (float)Mathf.Cos(_swarmIndex * 0.1f + _lifeTime * Speed / 8000) * Globals.Swarm1CircleRadius), Time.deltaTime * 16));
        }
    }
    /// <summary>
    /// Moves along _direction at 10 units per second plus a drift of 1 unit per second toward -Z.
    /// After 2 seconds the heading turns on each call by min(0.5, age - 2) degrees, about X in side
    /// view or Y in top view; e.g. 0.2 degrees at age 2.2.
    /// </summary>
    void MoveSwarm1UpDownCircles()
    {
        _rigidbody.MovePosition(_rigidbody.position + _direction * 10 * Time.deltaTime + Vector3.back * Time.deltaTime);
        if (_lifeTimeOverall > 2f)
        {
            if (Globals.IsSideScroller)
            {
                _direction = Quaternion.AngleAxis(Math.Min(1f / 2, _lifeTimeOverall - 2), Vector3.right) * _direction;
            }
            else
            {
                _direction = Quaternion.AngleAxis(Math.Min(1f / 2, _lifeTimeOverall - 2), Vector3.up) * _direction;
            }
        }
    }
    /// <summary>
    /// Once a second it rolls 0 to 9 and toggles flags: sideways 30 % when XPlus is non-zero; up 20
    /// % while below ZMax, clearing down, except for the castle; down 20 % for CanStand ships at
    /// greater z than player 1 and below 9. Minelayers ahead of player 1 and not shooting toggle
    /// mining 10 %; otherwise CanShoot ships below ZMax - 1 toggle shooting 40 %. It has no exit of
    /// its own.
    /// </summary>
    IEnumerator Randomizer()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            var randomizer = UnityEngine.Random.Range(0, 10);
            if (XPlus != 0)
            {
                if (randomizer < 3)
                {
                    _movingSideways = !_movingSideways;
                }
            }
            if (CanMoveUp && transform.position.z < Globals.ZMax)
            {
                if (randomizer < 2 && EnemyType != CutsceneInGameManager.EnemyTypes.BossCastle)
                {
                    _movingUp = !_movingUp;
                    _movingDown = false;
                }
            }
            if (CanStand && Globals.Player != null)
            {
                if (transform.position.z > Globals.Player.transform.position.z && transform.position.z < 9)
                {
                    if (randomizer < 2)
                    {
                        _movingDown = !_movingDown;
                    }
                }
            }
            if (CanMine && !_doShoot && Globals.Player != null && transform.position.z > Globals.Player.transform.position.z)
            {
                if (randomizer > 8)
                {
                    _doMine = !_doMine;
                }
            }
            else if (CanShoot)
            {
                if (transform.position.z < Globals.ZMax - 1)
                {
                    if (randomizer > 5)
                    {
                        _doShoot = !_doShoot;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts the clip only when the source's playback time is 0, so a sound still playing is not
    /// cut off or replaced.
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
    /// <summary>
    /// Same rule on the shooting source: a shot fired while the last shot sound still plays makes
    /// no new sound.
    /// </summary>
    public void PlaySFXShoot(AudioClip sfx)
    {
        if (AudioSourceShoot.time == 0)
        {
            AudioSourceShoot.clip = sfx;
            AudioSourceShoot.loop = false;
            AudioSourceShoot.Play();
        }
    }

    /// <summary>
    /// Damage from trigger colliders: player bullets and rockets, lasers, terrain or buildings, and
    /// the player ship each reduce energy and may spawn effects. A dead ship instead becomes a
    /// child of terrain it falls into. Die is called at the end when energy is spent; it does
    /// nothing if ReduceEnergy already killed the ship.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        var player = 0;
        bool laser = false;
        if (!IsDead)
        {
            if (other.gameObject.CompareTag("PlayerBullet") || other.gameObject.CompareTag("Rocket"))
            {
                if (other.gameObject.GetComponent<BulletController>() != null)
                {
                    player = other.gameObject.GetComponent<BulletController>().PlayerIndex;
                    if (player == 0)
                    {
                        Globals.ComboBulletsP1++;
                    }
                    else if (player == 1)
                    {
                        Globals.ComboBulletsP2++;
                    }
                    var hurt = other.GetComponent<BulletController>().Hurt;
                    // Bullets hitting a ship whose z is beyond ZMax do half damage; both view
                    // branches use the same test.
                    if (!Globals.IsSideScroller && transform.position.z > Globals.ZMax)
                    {
                        ReduceEnergy(hurt / 2, player);
                    }
                    else if (Globals.IsSideScroller && transform.position.z > Globals.ZMax)
                    {
                        ReduceEnergy(hurt / 2, player);
                    }
                    else
                    {
                        ReduceEnergy(hurt, player);
                    }
                    // Players 0 and 1 get a hit line unless the shield took the hit.
                    if (player < 2)
                    {
                        if (ShieldSphere == null || !ShieldSphere.activeInHierarchy)
                        {
                            CutsceneInGameManager.Instance.PlayInGameFunk(player == 0, CutsceneInGameManager.Happenings.ShotEnemy);
                        }
                    }
                    Globals.PlayerHUDLeft.AddScore(1, transform.position);
                    // Apart from the listed indexes, a bullet hit makes the ship change direction
                    // one time in three.
                    if (EnemyIndex != 53 && EnemyIndex != 54 && EnemyIndex != 55 && EnemyIndex != 56 && EnemyIndex != 58)
                    {
                        if (UnityEngine.Random.Range(0, 3) == 0)
                        {
                            ChangeDirection(false);
                        }
                    }
                }
                else if (other.gameObject.GetComponent<LaserController>() != null || other.gameObject.GetComponentInParent<LaserController>() != null)
                {
                    // Lasers deal 2000 × deltaTime per trigger entry, e.g. 40 at 50 fps; credit
                    // goes to the LaserController on the object or its parents.
                    laser = true;
                    player = other.gameObject.GetComponentInParent<LaserController>().PlayerIndex;
                    ReduceEnergy(Time.deltaTime * 2000, player);
                }
                else if (other.GetComponent<RocketController>() != null)
                {
                    player = other.GetComponent<RocketController>().PlayerIndex;
                    ReduceEnergy(other.GetComponent<RocketController>().Hurt, player);
                    Globals.PlayerHUDLeft.AddScore(3, transform.position);
                    other.gameObject.GetComponent<RocketController>().Explode();
                }

                // Hit effects only while alive and unshielded; particle scale is 1.2 to 2, halved
                // for index 39, the cube boss and the mini boss.
                if (Energy > 0)
                {
                    if (ShieldSphere == null || !ShieldSphere.activeInHierarchy)
                    {
                        if (PSImpact != null)
                        {
                            var particle = Instantiate(PSImpact, other.transform.position, transform.rotation, transform);
                            float num = UnityEngine.Random.Range(1.2f, 2f);
                            if (EnemyIndex != 39 && EnemyType != CutsceneInGameManager.EnemyTypes.BossCube && EnemyType != CutsceneInGameManager.EnemyTypes.BossMiniBoss)
                            {
                                particle.transform.localScale = new Vector3(num, num, num);
                            }
                            else
                            {
                                particle.transform.localScale = new Vector3(num * 0.5f, num * 0.5f, num * 0.5f);
                            }
                            if (YRotationImpact)
                            {
                                particle.transform.localRotation = Quaternion.Euler(0, 180, 0);
                            }
                        }

                        PlaySFXImpact(SFXHit);
                        if (EnemyIndex == 55 || EnemyIndex == 56)
                        {
                            _currentAnimator.SetFloat(hAnimHit, 1);
                        }

                        // Low-energy sparks appear with chance 1/Energy once Energy is at least 1,
                        // e.g. 25 % at Energy 4, and on every hit below 1.
                        if (UnityEngine.Random.Range(0, Energy) < 1 && PSEnergyLow != null && PSEnergyLow.Count() > 0)
                        {
                            try
                            {
                                Instantiate(PSEnergyLow[UnityEngine.Random.Range(0, PSEnergyLow.Count() - 1)], other.transform.position, other.transform.rotation, transform);
                            }
                            catch { }
                        }
                    }
                }

                // Bullets are used up: collider off first, then destroyed; lasers remain.
                if (!laser && other.gameObject.GetComponent<BulletController>() != null)
                {
                    other.gameObject.GetComponent<BulletController>().TurnOffCollider();
                    Destroy(other.gameObject);
                }
            }
            else if (other.gameObject.CompareTag("TerrainMesh") || other.gameObject.CompareTag("Building"))
            {
                // A spark goes on both the ship and the obstacle. Returning ships then flip 180
                // degrees; others change direction, are pushed away from the obstacle's origin and
                // lose 4 × deltaTime energy credited to no player.
                if (PSImpact != null)
                {
                    var particle = Instantiate(PSImpact, other.gameObject.GetComponent<Collider>().ClosestPointOnBounds(transform.position), transform.rotation, transform);
                    var particle2 = Instantiate(PSImpact, other.gameObject.GetComponent<Collider>().ClosestPointOnBounds(transform.position), transform.rotation, other.transform);

                    float num = UnityEngine.Random.Range(1.5f, 2.5f);
                    particle.transform.localScale = new Vector3(num, num, num);
                    particle2.transform.localScale = new Vector3(num, num, num);
                }

                if (DoReturn)
                {
                    transform.eulerAngles += new Vector3(0, 180, 0);
                }
                else
                {
                    if (!IsBoss)
                    {
                        ChangeDirection(true, 1.2f);
                        _rigidbody.AddForce(transform.position - other.transform.position);
                    }
                    ReduceEnergy(Time.deltaTime * 4, -1);
                }
            }
            else if (other.gameObject.CompareTag("Player") && other.GetComponent<PlayerControl>() != null)
            {
                // Ramming the player costs the enemy 200 × deltaTime energy and the player 50 ×
                // deltaTime.
                player = other.GetComponent<PlayerControl>().PlayerIndex;
                ReduceEnergy(Time.deltaTime * 200, player);
                if (Energy > 0)
                {
                    if (PSImpact != null)
                    {
                        var particle = Instantiate(PSImpact, other.transform.position, transform.rotation, GalaxySpawner.Instance.transform);
                        float num = UnityEngine.Random.Range(1.2f, 2f);
                        particle.transform.localScale = new Vector3(num, num, num);

                    }
                    UnityEngine.AudioSource.PlayClipAtPoint(SFXHitPlayer, transform.position);
                    if (UnityEngine.Random.Range(0, Energy) < 1 && PSEnergyLow != null && PSEnergyLow.Count() > 0)
                    {
                        try
                        {
                            Instantiate(PSEnergyLow[UnityEngine.Random.Range(0, PSEnergyLow.Count() - 1)], other.transform.position, transform.rotation, transform);

                        }
                        catch
                        {
                            Instantiate(PSEnergyLow[UnityEngine.Random.Range(0, PSEnergyLow.Count() - 1)], Vector3.Lerp(transform.position, other.transform.position, 0.5f), transform.rotation, transform);

                        }
                    }
                }
                other.gameObject.GetComponent<PlayerControl>().Hit(Time.deltaTime * 50, gameObject);
            }
            if (Energy <= 0)
            {
                Die(player);
            }
            // These models end their hit animation half a second later through EndHitAnim.
            if (EnemyIndex == 55 || EnemyIndex == 56 || EnemyType == CutsceneInGameManager.EnemyTypes.BossLeviathan)
            {
                StartCoroutine(EndHitAnim());
            }
        }
        else if (other.gameObject.CompareTag("TerrainMesh") || other.gameObject.CompareTag("Terrain") || other.gameObject.CompareTag("Building"))
        {
            // A dead wreck becomes a child of the terrain or building, so it moves with it.
            transform.parent = other.transform;
        }
    }
    /// <summary>
    /// Clears Strike at once and Hit after 0.5 seconds; if the ship died meanwhile, gravity takes
    /// it, constraints are released and the Die float is set.
    /// </summary>
    IEnumerator EndHitAnim()
    {

        _currentAnimator.SetFloat(hAnimStrike, 0);
        yield return new WaitForSeconds(0.5f);
        _currentAnimator.SetFloat(hAnimHit, 0);

        if (Energy <= 0)
        {
            _rigidbody.useGravity = true;
            _rigidbody.constraints = RigidbodyConstraints.None;
            _currentAnimator.SetFloat(hAnimDie, 1);
        }
    }
    /// <summary>
    /// Dead wrecks stay attached to terrain and disappear when the player touches them; side-view
    /// evaders keep sidestepping on Y while touching anything but their own parts or the player.
    /// </summary>
    private void OnCollisionStay(Collision collision)
    {

        if (IsDead && collision.gameObject.CompareTag("Terrain"))
        {
            transform.parent = collision.transform;
        }
        if (IsDead && collision.gameObject.CompareTag("Player"))
        {
            Destroy(gameObject);
        }
        if (Globals.IsSideScroller && CanEvade)
        {
            if (!collision.collider.transform.IsChildOf(transform) && !collision.collider.CompareTag("Player"))
            {
                if (transform.eulerAngles == new Vector3(0, 0, 0) || transform.position.y < collision.collider.transform.position.y)
                {
                    _rigidbody.MovePosition(new Vector3(0, _rigidbody.transform.position.y - _maxUp, _rigidbody.transform.position.z));
                }
                else
                {
                    _rigidbody.MovePosition(new Vector3(0, _rigidbody.transform.position.y + _maxUp, _rigidbody.transform.position.z));
                }
                _maxUp = Math.Max(0.2f, _maxUp - Time.deltaTime * 32);
            }
            else
            {
                _maxUp = 0.5f;
            }
        }
    }

    /// <summary>
    /// Solid collisions for living ships: player and satellite hits, enemy bumps and terrain
    /// contact. Damage is credited to the player or satellite index, or -1 otherwise, and Die runs
    /// at the end when energy is spent.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (!IsDead)
        {
            var player = -1;
            if (collision.gameObject.CompareTag("Player") || collision.gameObject.CompareTag("PlayerSatelite"))
            {
                // Two sparks per contact point, one parented to each body, so each follows its own
                // object.
                foreach (var contact in collision.contacts)
                {
                    if (PSImpact != null)
                    {
                        var particle = Instantiate(PSImpact, contact.point, transform.rotation, transform);
                        var particle2 = Instantiate(PSImpact, contact.point, transform.rotation, collision.transform);
                        float num = UnityEngine.Random.Range(1.5f, 2.5f);
                        particle.transform.localScale = new Vector3(num, num, num);
                        particle2.transform.localScale = new Vector3(num, num, num);
                    }
                }
                var playerControl = collision.gameObject.GetComponent<PlayerControl>();
                var sateliteControl = (SateliteController)null;
                if (playerControl != null)
                {
                    // Satellites cost the enemy more (300 against 250 × deltaTime); both take 500
                    // × deltaTime in return below.
                    ReduceEnergy(Time.deltaTime * 250, playerControl.PlayerIndex);
                    player = playerControl.PlayerIndex;
                }
                else
                {
                    sateliteControl = collision.gameObject.GetComponent<SateliteController>();
                    if (sateliteControl != null)
                    {
                        ReduceEnergy(Time.deltaTime * 300, sateliteControl.PlayerIndex);
                        player = sateliteControl.PlayerIndex;
                    }
                }

                if (Energy > 0)
                {
                    if (!IsBoss)
                    {
                        RotateBack(0.1f);
                    }
                    if (PSImpact != null)
                    {
                        GameObject partcicle = Instantiate(PSImpact, collision.transform.position, transform.rotation, GalaxySpawner.Instance.transform);
                        float num = UnityEngine.Random.Range(1.2f, 2f);
                        partcicle.transform.localScale = new Vector3(num, num, num);
                    }
                    if (SFXHitPlayer != null)
                    {
                        UnityEngine.AudioSource.PlayClipAtPoint(SFXHitPlayer, transform.position);
                    }
                    else
                    {
                        Debug.LogWarning("SFXHitPlayer missing for " + gameObject.name);
                    }
                    // Low-energy sparks with chance (MaxEnergy/3)/Energy, e.g. 50 % at Energy 6 of
                    // 9, and near certain at 3 or less.
                    if (UnityEngine.Random.Range(0f, Energy) < MaxEnergy / 3)
                    {
                        if (PSEnergyLow.Length != 0)
                        {
                            try
                            {
                                Instantiate(PSEnergyLow[UnityEngine.Random.Range(0, PSEnergyLow.Count() - 1)], collision.contacts[0].point, transform.rotation, transform);

                            }
                            catch
                            {
                                Instantiate(PSEnergyLow[UnityEngine.Random.Range(0, PSEnergyLow.Count() - 1)], Vector3.Lerp(transform.position, collision.transform.position, 0.5f), transform.rotation, transform);

                            }
                        }
                    }
                }

                if (playerControl != null)
                {
                    playerControl.Hit(Time.deltaTime * 500, gameObject);
                }
                else if (sateliteControl != null)
                {
                    sateliteControl.Hit(Time.deltaTime * 500, gameObject);
                }
            }
            else if (collision.gameObject.CompareTag("Enemy"))
            {
                // Indexes 59, 60 and evaders take no damage and get a push of 80 one time in four;
                // others lose 200 × deltaTime directly, so no shield check or boss bar update
                // applies, and get a push of 160 one time in four.
                if (EnemyIndex == 59 || EnemyIndex == 60 || CanEvade)
                {
                    if (!IsBoss)
                    {
                        if (UnityEngine.Random.Range(0, 4) == 0)
                        {
                            _rigidbody.AddExplosionForce(80, collision.transform.position, 2);
                        }
                    }
                }
                else
                {
                    Energy -= Time.deltaTime * 200;
                    if (!IsBoss)
                    {
                        if (UnityEngine.Random.Range(0, 4) == 0)
                        {
                            _rigidbody.AddExplosionForce(160, collision.transform.position, 4);
                        }
                    }
                }
                // Bumping another enemy always counts as an obstacle for ChangeDirection.
                ChangeDirection(true, 1.2f);
                if (!DoReturn)
                {
                    RotateBack(0.1f);
                }
                if (Energy > 0)
                {
                    Hashtable args = new();
                    args.Add("Position", collision.transform.position);
                    GameManager.Instance.AudioManager.Play("IMPACT_Concrete_Slab_on_Concrete_Slab_Short_Dark_mono", args);

                }
                foreach (var contact in collision.contacts)
                {
                    if (PSImpact != null)
                    {
                        var particle = Instantiate(PSImpact, contact.point, transform.rotation, transform);
                        var particle2 = Instantiate(PSImpact, contact.point, transform.rotation, collision.transform);
                        float num = UnityEngine.Random.Range(1.5f, 2.5f);
                        particle.transform.localScale = new Vector3(num, num, num);
                        particle2.transform.localScale = new Vector3(num, num, num);
                    }
                    else
                    {
                        Debug.LogWarning("PSImpact missing in " + gameObject.name);
                    }
                }
                // Both ships then sidestep as in Update's evasion: on Y in side view, on X in top
                // view.
                if (Globals.IsSideScroller)
                {
                    if (transform.eulerAngles == new Vector3(0, 0, 0) || transform.position.y < collision.collider.transform.position.y)
                    {
                        _rigidbody.MovePosition(new Vector3(0, _rigidbody.transform.position.y - _maxUp, _rigidbody.transform.position.z));
                    }
                    else
                    {
                        _rigidbody.MovePosition(new Vector3(0, _rigidbody.transform.position.y + _maxUp, _rigidbody.transform.position.z));
                    }
                    _maxUp = Math.Max(0.2f, _maxUp - Time.deltaTime * 32);
                }
                else if (!collision.collider.transform.IsChildOf(transform) && !collision.collider.CompareTag("Player") && !collision.collider.CompareTag("EnemyBullet"))
                {
                    if (transform.eulerAngles == new Vector3(0, 0, 0) || transform.position.x < collision.collider.transform.position.x)
                    {
                        _rigidbody.MovePosition(new Vector3(_rigidbody.transform.position.x - _maxUp, 0, _rigidbody.transform.position.z));
                    }
                    else
                    {
                        _rigidbody.MovePosition(new Vector3(_rigidbody.transform.position.x + _maxUp, 0, _rigidbody.transform.position.z));
                    }
                    _maxUp = Math.Max(0.2f, _maxUp - Time.deltaTime * 32);
                }
            }
            else if (collision.gameObject.CompareTag("Terrain"))
            {
                // Terrain contact only eases the rotation back, and only for ships that do not
                // return.
                if (!DoReturn)
                {
                    RotateBack(0.1f);
                }
            }
            if (Energy <= 0)
            {
                Die(player);
            }
        }
    }

    /// <summary>
    /// Quadratic Bezier by repeated lerp, with `to` as the control point and `around` as the end.
    /// Example at progress 0.5 from (0,0,0) via (2,0,0) to (2,0,2): p1 = (1,0,0), p2 = (2,0,1),
    /// result (1.5,0,0.5).
    /// </summary>
    private Vector3 PosFromCurveCurve(Vector3 from, Vector3 to, Vector3 around, float progress)
    {
        var p1 = Vector3.Lerp(from, to, progress);
        var p2 = Vector3.Lerp(to, around, progress);

        return Vector3.Lerp(p1, p2, progress);
    }
    /// <summary>
    /// Runs once, guarded by IsDead: switches phased ships to Die, updates combos and counters,
    /// disables the collider, computes score, stops weapons and engines, credits the killer, marks
    /// the ship dead, spawns explosions, may focus the camera, drops items and schedules
    /// destruction. Score is (int)MaxEnergy plus 2 per weapon, doubled for bosses; e.g. MaxEnergy
    /// 9.6 with 3 weapons gives 15, or 30 for a boss.
    /// </summary>
    private void Die(int playerIndex)
    {
        if (!IsDead)
        {
            if (Phases.Length != 0)
            {
                ActivePhase = UpdatePhases.Die;
                if (Animator != null)
                {
                    if (EnemyIndex == 55 || EnemyIndex == 56)
                        Animator.Play("Dying");
                    else
                        Animator.Play("Die");
                }
            }
            Globals.IncPlayerNotHitCombo();
            Globals.ComboDestroyP1++;
            if (Globals.LevelIndex > 0)
            {
                Globals.EnemyDestroyed++;
            }
            if (SFXFunkDie != null)
            {
                CutsceneInGameManager.Instance.PlaySFXEnemy(SFXFunkDie, EnemyType, "I'm dying");
            }
            var collider = GetComponent<Collider>();
            if (collider == null)
            {
                collider = gameObject.GetComponent<Collider>();
            }
            if (collider != null)
            {
                collider.enabled = false;
            }
            var score = (int)MaxEnergy;

            if (WeaponManager != null && WeaponManager.Weapons != null)
            {
                score += WeaponManager.Weapons.Count * 2;
                try
                {
                    foreach (var part in WeaponManager.Weapons)
                    {
                        part.IsDead = true;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Error in RemoveDestroyablePart for gameObject " + gameObject + " " + ex.ToString());
                }
            }
            if (EngineManager != null)
            {
                EngineManager.TurnOffEngines();
            }

            if (IsBoss)
            {
                score *= 2;
                // A boss kill also sets the arcade spawn timer to 0.5 seconds.
                GalaxySpawner.Instance.TimeSinceLastArcadeSpawn = 0.5f;
            }

            // SetPlayerIndex maps the raw index; if it returns -1, no player is credited and no
            // score is added.
            playerIndex = Globals.SetPlayerIndex(playerIndex);
            if (playerIndex > -1)
            {
                CutsceneInGameManager.Instance.PlayInGameFunk(playerIndex == 0, CutsceneInGameManager.Happenings.DestroyedEnemy);
                if (IsBoss)
                {
                    Globals.Players[playerIndex].TempBossDestroyed++;
                    Globals.Players[playerIndex].BossDestroyed++;
                    Globals.Players[0].DayBossesDestroyed++;
                    // Boss kills fill up to three weekly slots with the current level index; a
                    // level already stored in an earlier slot does not take another.
                    if (Globals.Players[0].WeekBossDestroyed1 == 0)
                    {
                        Globals.Players[0].WeekBossDestroyed1 = Globals.LevelIndex;
                    }
                    else if (Globals.Players[0].WeekBossDestroyed2 == 0 && Globals.Players[0].WeekBossDestroyed1 != Globals.LevelIndex)
                    {
                        Globals.Players[0].WeekBossDestroyed2 = Globals.LevelIndex;
                    }
                    else if (Globals.Players[0].WeekBossDestroyed3 == 0 && Globals.Players[0].WeekBossDestroyed2 != Globals.LevelIndex && Globals.Players[0].WeekBossDestroyed1 != Globals.LevelIndex)
                    {
                        Globals.Players[0].WeekBossDestroyed3 = Globals.LevelIndex;
                    }
                }
                else if (Globals.Players != null && Globals.Players.Count > 0)
                {
                    Globals.Players[playerIndex].TempEnemiesDestroyed++;
                    Globals.Players[playerIndex].EnemiesDestroyed++;
                    if (EnemyType == CutsceneInGameManager.EnemyTypes.Pirate)
                    {
                        Globals.Players[0].DayPiratesDestroyed++;
                    }
                    else if (EnemyType == CutsceneInGameManager.EnemyTypes.Insectoid)
                    {
                        Globals.Players[0].DayInsectoidsDestroyed++;
                    }
                    else if (Globals.LevelIndex == 6 || Globals.LevelIndex == 15)
                    {
                        Globals.Players[0].DaySealifeDestroyed++;
                    }
                }
                Globals.PlayerHUDLeft.AddScore(score, transform.position);
            }
            // Set here, after scoring, so the code above still sees a living ship.
            IsDead = true;
            if (OffScreenSphere != null)
            {
                OffScreenSphere.SetActive(false);
            }
            if (PSExplosionChild != null)
            {
                PSExplosionChild.SetActive(true);
            }

            Hashtable args = new();
            args.Add("Position", transform.position);
            if (!string.IsNullOrEmpty(SFXDieName))
                GameManager.Instance.AudioManager.Play(SFXDieName, args);
            Globals.TurnOffLights(gameObject);
            if (WeaponManager != null)
            {
                WeaponManager.Die();
            }
            if (EngineManager != null)
            {
                EngineManager.Die();
            }
            Globals.TurnOffLights(gameObject);
            // Explosion particles are scaled by ExplosionScale only for indexes 27, 29 and 32;
            // ExplosionsManager handles the debris. Ships that do not break apart lose all
            // constraints and fall under gravity, and Update pushes them down further.
            if (PSExplosion != null)
            {
                var partcicle = Instantiate(PSExplosion, transform.position, transform.rotation, GalaxySpawner.Instance.transform);
                if (EnemyIndex == 27 || EnemyIndex == 29 || EnemyIndex == 32)
                {
                    partcicle.transform.localScale = Vector3.one * ExplosionScale;
                }
                ExplosionsManager.Instance.Explode(gameObject, ExplosionType, ExplodeIntoPieces, DyingPartParticle, ExplosionScale,
                    ownPartscaleFactor: ExplodeOwnPiecesScaleFactor, addRuinParts: ExplodeAddRuinParts, ruinPartScale: RuinPartScale, enemyTypeIndex: EnemyIndex);
                if (!ExplodeIntoPieces)
                {
                    _rigidbody.constraints = RigidbodyConstraints.None;
                    _rigidbody.useGravity = true;
                }
            }
            if (PSExplosionTrail != null)
            {
                Instantiate(PSExplosionTrail, transform.position, transform.rotation, GalaxySpawner.Instance.transform);
            }
            // Camera focus when a big kill (score over 40 + 10 × level) wins a 1 in (4 + 2 ×
            // earlier focuses) roll, or when any kill scores over 25 before the first focus. E.g.
            // on level 2 the first kill worth 30 always triggers it; after one focus it needs over
            // 60 and a 1 in 6 roll.
            if (score > 40 + Globals.LevelIndex * 10 && UnityEngine.Random.Range(0, 4 + Globals.CameraWasNear * 2) == 0 || score > 25 && Globals.CameraWasNear == 0)
            {
                Globals.CameraWasNear++;
                CameraController.Instance.SetTargetInGame(gameObject, IsBoss);
            }
            // Arcade drops: bosses a large energy item; others energy 50 %, else power-up 10 % (5
            // % overall), else endurance. Other modes: a 1 in 16 chance of the level's single
            // power-up, otherwise ItemDropManager decides from index and born order.
            if (GetComponent<ItemDropManager>() != null)
            {
                if (Globals.GameMode == GameManager.GameModes.Arcade)
                {
                    if (IsBoss)
                    {
                        GetComponent<ItemDropManager>().DoDropItem(transform.position, ItemManager.Instance.ItemEnergyUpLarge);
                    }
                    else if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        GetComponent<ItemDropManager>().DoDropItem(transform.position, ItemManager.Instance.ItemEnergyUp);
                    }
                    else if (UnityEngine.Random.Range(0, 10) == 0)
                    {
                        GetComponent<ItemDropManager>().DoDropItem(transform.position, ItemManager.Instance.ItemPowerUp);
                    }
                    else
                    {
                        GetComponent<ItemDropManager>().DoDropItem(transform.position, ItemManager.Instance.ItemEnduranceUp);
                    }
                }
                else
                {
                    if (UnityEngine.Random.Range(0, 16) == 0 && !Globals.LevelSpawnedPowerup)
                    {
                        Globals.LevelSpawnedPowerup = true;
                        ItemManager.Instance.SpawnItem(ItemManager.ItemTypes.PowerUp, transform.position);
                    }
                    else
                    {
                        GetComponent<ItemDropManager>().DoDropItem(transform.position, EnemyIndex, _bornIndex);
                    }
                }
            }
            if (GameManager.Instance.State != GameManager.States.MenuGame)
            {
                Globals.ProgEnemies++;
                Globals.DestroyedEnemiesCount++;
                Globals.QuestOfDayPanel.GetComponent<Assets.Scripts.QuestOfThe>().CheckQuestsForInfo(true);
            }
            // Wrecks stay 30 seconds on level 7, index-666 buddies go at once, all others after 4
            // seconds, where DelayedDestroy may still keep them.
            if (Globals.LevelIndex == 7)
            {
                StartCoroutine(DelayedDestroy(30));
            }
            else if (EnemyIndex == 666)
            {
                Destroy(gameObject);
            }
            else if (EnemyIndex == 27)
            {
                StartCoroutine(DelayedDestroy(4));
            }
            else
            {
                StartCoroutine(DelayedDestroy(4));
            }
            StartCoroutine(StartDestructionParticles());
            if (IsBoss)
            {
                if (Animator != null)
                {
                    Animator.Play("Die");
                }
                // Outside arcade mode a boss kill completes the level after 3 seconds.
                if (Globals.GameMode != GameManager.GameModes.Arcade)
                {
                    StartCoroutine(GalaxySpawner.Instance.CompleteIn(3, true));
                }
            }
        }
    }

    /// <summary>
    /// Scatters destroyed-effect particles over the wreck: for each child mesh, every 0.1 seconds
    /// of real time, two effects are spawned 8 units above a random vertex, vertex count / 8 times;
    /// e.g. 800 vertices give 100 rounds over 10 seconds. Meshes without vertices use a loop based
    /// on their bounds instead. The coroutine stops when the object is destroyed.
    /// </summary>
    private IEnumerator StartDestructionParticles()
    {
        if (PSDestroyed.Length != 0)
        {
            foreach (var meshFilter in GetComponentsInChildren<MeshFilter>())
            {
                Mesh mesh = meshFilter.mesh;
                Vector3[] vertices = mesh.vertices;

                if (vertices.Count() > 0)
                {
                    for (var i = 0; i < vertices.Count() / 8; i++)
                    {
                        yield return new WaitForSecondsRealtime(0.1f);
                        int num = UnityEngine.Random.Range(0, vertices.Count());

                        Vector3 pos = transform.TransformPoint(vertices[num]);
                        Instantiate(PSDestroyed[UnityEngine.Random.Range(0, PSDestroyed.Count() - 1)], pos + Vector3.up * 8, transform.rotation, transform);
                        Instantiate(PSDestroyed[UnityEngine.Random.Range(0, PSDestroyed.Count() - 1)], pos + Vector3.up * 8, transform.rotation, transform);
                    }
                }
                else
                {
                    for (var i = 0; i < (mesh.bounds.size.x + mesh.bounds.size.z) * 128; i++)
                    {
                        yield return new WaitForSecondsRealtime(0.1f);
                        Vector3 pos = transform.position - Vector3.up * mesh.bounds.size.z * 75 +
                            Vector3.right * UnityEngine.Random.Range(-mesh.bounds.size.x * 8, mesh.bounds.size.x * 8) +
                            Vector3.forward * UnityEngine.Random.Range(-mesh.bounds.size.z * 8, mesh.bounds.size.z * 8);
                        Instantiate(PSDestroyed[UnityEngine.Random.Range(0, PSDestroyed.Count() - 1)],
                            pos + Vector3.up * 8, Quaternion.identity, transform);
                    }
                }
            }
        }
    }

    /// <summary>
    /// With a base or landscape loaded, the wreck is checked after the delay and only removed if
    /// unattached; otherwise it is destroyed outright.
    /// </summary>
    private IEnumerator DelayedDestroy(int seconds)
    {
        if (GameManager.Instance.CurrentBasisGO != null || GameManager.Instance.CurrentLandscapeGO != null)
        {
            yield return new WaitForSeconds(seconds);
            DestroyIfUnattached(gameObject);
        }
        else
        {
            yield return new WaitForSeconds(seconds);
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Non-boss wrecks are destroyed if still under the spawner root or off screen; a wreck
    /// parented to terrain and on screen remains. Bosses are not destroyed by this method.
    /// </summary>
    private void DestroyIfUnattached(GameObject gameObject)
    {
        if (!IsBoss)
        {
            if (gameObject.transform.parent == GalaxySpawner.Instance.transform || (!GalaxySpawner.Instance.InScreen(transform.position, _rigidbody, false, false)))
            {
                Destroy(gameObject);
            }
        }
    }
    /// <summary>
    /// Common damage path: plays the pain line on every call, subtracts only while the shield is
    /// not showing, calls Die at 0 or less and hides the shield, then refreshes the boss bar.
    /// playerIndex -1 credits nobody.
    /// </summary>
    internal void ReduceEnergy(float amount, int playerIndex = -1)
    {
        if (SFXFunkHurt != null)
        {
            CutsceneInGameManager.Instance.PlaySFXEnemy(SFXFunkHurt, EnemyType, "Pain!");
        }
        if (ShieldSphere == null || !ShieldSphere.activeInHierarchy)
        {
            Energy -= amount;
            if (Energy <= 0)
            {
                Die(playerIndex);
                if (ShieldSphere != null)
                {
                    ShieldSphere.SetActive(false);
                }
            }
            if (IsBoss)
            {
                GameManager.Instance.ShowBossBar(Energy, MaxEnergy, ShipName, gameObject, false);
            }
        }
    }
    /// <summary>
    /// Phase machine for Leviathan and XeniCrab bosses, called from Update. Each phase moves with
    /// MovePosition and moves on through ChangePhase when a position limit, a timer or the shot
    /// count in BossShoots is reached.
    /// </summary>
    private void UpdateLeviathan()
    {
        _phaseTime += Time.deltaTime;
        if (ActivePhase == UpdatePhases.None)
        {
            ActivePhase = UpdatePhases.Shoot;
        }
        // BossShoots fires only after 0.15 seconds between shots, so the 26 shots before the phase
        // changes take about 4 seconds; the crab also holds still and adds a rocket volley when
        // the count reaches 10.
        if (ActivePhase == UpdatePhases.Shoot)
        {
            if (EnemyType == CutsceneInGameManager.EnemyTypes.BossXeniCrab)
            {
                BossShoots(Globals.WeaponTypes.Default, true);
                _rigidbody.velocity = Vector3.zero;
                if (_shots == 10)
                {
                    BossShoots(Globals.WeaponTypes.RocketLauncher, true);
                }

            }
            else
            {
                BossShoots();
            }
        }
        else if (ActivePhase == UpdatePhases.MoveIntoMiddle)
        {
            // The crab eases toward (0, 0, 4) by Speed/100 × deltaTime of the gap per frame, the
            // Leviathan moves against transformforward and others along it, until z falls below
            // ZMinDown.
            if (EnemyType == CutsceneInGameManager.EnemyTypes.BossXeniCrab)
            {
                _rigidbody.velocity = Vector3.zero;
                _rigidbody.MovePosition(Vector3.Lerp(transform.position, Vector3.forward * 4, Time.deltaTime * Speed / 100));
            }
            else if (EnemyType == CutsceneInGameManager.EnemyTypes.BossLeviathan)
            {
                _rigidbody.MovePosition(transform.position - transformforward * Time.deltaTime * Speed / 100);
            }
            else
            {
                _rigidbody.MovePosition(transform.position + transformforward * Time.deltaTime * Speed / 100);
            }

            if (transform.position.z < ZMinDown)
            {
                ChangePhase();
            }
        }
        else if (ActivePhase == UpdatePhases.MoveToTop)
        {
            _rigidbody.MovePosition(transform.position + transformforward * Time.deltaTime * Speed / 100);

            // Ends once the boss is beyond z = 20.
            if (transform.position.z > 20)
            {
                ChangePhase();
            }
        }
        else if (ActivePhase == UpdatePhases.MoveToLeft)
        {
            _rigidbody.MovePosition(transform.position + transformright * Time.deltaTime * Speed / 100);

            // Ends past x = -16 or when lined up within 1 unit of a player on X.
            if (transform.position.x < -16 ||
                (Globals.Player != null && Math.Abs(transform.position.x - Globals.Player.transform.position.x) < 1) ||
                 (Globals.Player2 != null && Math.Abs(transform.position.x - Globals.Player2.transform.position.x) < 1))
            {
                ChangePhase();
            }
        }
        else if (ActivePhase == UpdatePhases.MoveToRight)
        {
            _rigidbody.MovePosition(transform.position - transformright * Time.deltaTime * Speed / 100);

            // Mirror of MoveToLeft: ends past x = 16 or when lined up with a player.
            if (transform.position.x > 16 ||
                (Globals.Player != null && Math.Abs(transform.position.x - Globals.Player.transform.position.x) < 1) ||
                 (Globals.Player2 != null && Math.Abs(transform.position.x - Globals.Player2.transform.position.x) < 1))
            {
                ChangePhase();
            }
        }
        else if (ActivePhase == UpdatePhases.MoveAround)
        {
            // Wanders with sine and cosine offsets. BossShoots sets _phaseTime to 0 on every shot,
            // so after the 4-second wait the boss fires once every 4 seconds.
            _rigidbody.MovePosition(transform.position + transformforward * Mathf.Sin(_phaseTime / 3) * Time.deltaTime * 2 + transformright * Mathf.Cos(_phaseTime / 2.1f) * Time.deltaTime * 3);

            if (_phaseTime > 4)
            {
                BossShoots();
            }
            if (_phaseTime > 10)
            {
                ChangePhase();
            }
        }
        else if (ActivePhase == UpdatePhases.MoveRandom)
        {
            _lifeTime += Time.deltaTime;
            // The crab follows a fixed ellipse by _lifeTimeOverall while firing; other bosses
            // glide toward targetPosition at Speed/10 and every 5 seconds spawn a buddy and choose
            // a new target.
            if (EnemyType == CutsceneInGameManager.EnemyTypes.BossXeniCrab)
            {
                _lifeTimeOverall += Time.deltaTime;
                if (Globals.IsSideScroller)
                {
                    _rigidbody.MovePosition(new Vector3(0, (float)Math.Sin(_lifeTimeOverall) * 9 - 2, (float)Math.Cos(_lifeTimeOverall) * 10 + 2));
                }
                else
                {
                    _rigidbody.MovePosition(new Vector3((float)Math.Sin(_lifeTimeOverall) * 12, 0, (float)Math.Cos(_lifeTimeOverall) * 8 + 10));
                }
                BossShoots(Globals.WeaponTypes.Default, true);
                if (_phaseTime > 8)
                {
                    ActivePhase = UpdatePhases.Shoot;
                    ChangePhase();
                }
            }
            else
            {
                Vector3 newPos = Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * Speed / 10);
                _rigidbody.MovePosition(newPos);
            }
            if (_lifeTime > 5 && EnemyType != CutsceneInGameManager.EnemyTypes.BossXeniCrab)
            {
                if (BuddyEnemy != null)
                {
                    CreateBuddy();
                }
                GetNewRandomPosition();
                _lifeTime = 0;
            }
            if (_phaseTime > 6 && EnemyType == CutsceneInGameManager.EnemyTypes.BossXeniCrab)
            {
                ChangePhase();
            }
        }
        else if (ActivePhase == UpdatePhases.AnimatedStrike)
        {
            // Waits 2.7 seconds for the strike animation.
            if (_phaseTime > 2.7f)
            {
                ChangePhase();
            }
        }
        else if (ActivePhase == UpdatePhases.Die)
        {
            // A Die phase on a living boss is logged and skipped.
            if (!IsDead)
            {
                Debug.LogError("Unknown state in Boss: " + ActivePhase + " " + name);
                ChangePhase();
            }
        }
    }

    /// <summary>
    /// Fires when more than 0.15 seconds have passed since the last shot, or at once for rockets.
    /// Without a WeaponManager it spawns one bullet yawed 90 degrees at BossShootTransform (as its
    /// child) or at the ship, with sound only on a phase's first shot. Each shot sets _phaseTime to
    /// 0, which the calling phases also read, and the 26th shot resets the count and changes phase.
    /// </summary>
    private void BossShoots(Globals.WeaponTypes weaponType = Globals.WeaponTypes.Default, bool doShoot = false)
    {
        if (!IsDead)
        {
            if (_phaseTime > 0.15 || weaponType == Globals.WeaponTypes.RocketLauncher)
            {
                if (WeaponManager == null)
                {
                    if (_shots == 0)
                    {
                        PlaySFXShoot(SFXBaseShot);
                    }
                    if (BossShootTransform != null)
                    {
                        Instantiate(Bullet, BossShootTransform.position, Quaternion.Euler(0, 90, 0), BossShootTransform).GetComponent<BulletController>().IsPlayer = false;
                    }
                    else
                    {
                        Instantiate(Bullet, transform.position, Quaternion.Euler(0, 90, 0), transform.parent).GetComponent<BulletController>().IsPlayer = false;
                    }
                }
                else
                {
                    if (weaponType == Globals.WeaponTypes.RocketLauncher)
                    {
                        StartCoroutine(WeaponManager.Shoot(false, doShoot, 0, 0, 1, SFXRocketShot, null, false, weaponType));
                    }
                    else
                    {
                        StartCoroutine(WeaponManager.Shoot(false, doShoot, 0, 0, 1, SFXBaseShot, null, false, weaponType));
                    }
                }
                _shots++;
                _phaseTime = 0;
                if (_shots > 25)
                {
                    _shots = 0;
                    ChangePhase();
                }
            }
        }
    }

    /// <summary>
    /// Advances ActivePhaseIndex with wrap-around, resets the phase timer and, for bosses with an
    /// Animator, plays the matching state: walk cycles with the thrust sound, Attack1 with the mine
    /// sound, Roar, or idle. Blend-shape bosses entering AnimatedStrike start a descent of their
    /// weight instead. The rotation eases back first except for the crab.
    /// </summary>
    private void ChangePhase()
    {
        if (EnemyType != CutsceneInGameManager.EnemyTypes.BossXeniCrab)
        {
            RotateBack(0.5f);
        }
        _phaseTime = 0;
        ActivePhaseIndex++;
        if (ActivePhaseIndex > Phases.Length - 1)
        {
            ActivePhaseIndex = 0;
        }
        ActivePhase = Phases[ActivePhaseIndex];

        if (Animator != null)
        {
            if (ActivePhase == UpdatePhases.MoveIntoMiddle)
            {
                if (AudioSourceShoot.time == 0)
                {
                    PlaySFXShoot(SFXThrust);
                }

                Animator.Play("WalkForward");
            }
            else if (ActivePhase == UpdatePhases.MoveAround || ActivePhase == UpdatePhases.MoveToLeft || ActivePhase == UpdatePhases.MoveToRight || ActivePhase == UpdatePhases.MoveToTop)
            {
                if (AudioSourceShoot.time == 0)
                {
                    PlaySFXShoot(SFXThrust);
                }
                Animator.Play("WalkCycle");
            }
            else if (ActivePhase == UpdatePhases.AnimatedStrike)
            {
                PlaySFXShoot(SFXMine);
                Animator.Play("Attack1");
            }
            else if (ActivePhase == UpdatePhases.Shoot)
            {
                Animator.Play("Roar");
            }
            else
            {
                Animator.Play("StandIdle");
            }
        }
        else
        {
            if (HasBlendShapeOrAnimation && EnemyType != CutsceneInGameManager.EnemyTypes.BossCastle
                && ActivePhase == UpdatePhases.AnimatedStrike && EnemyType != CutsceneInGameManager.EnemyTypes.BossXeniCrab)
            {
                _movingDown = true;
                SetBlendShapes();
            }
        }
    }

    /// <summary>
    /// Eases to _originalRotation over duration seconds, except for the listed indexes and, in side
    /// view, the listed models, which keep their rotation.
    /// </summary>
    private void RotateBack(float duration = 0.5f)
    {
        if (Globals.IsSideScroller && (EnemyIndex == 53 || EnemyIndex == 54 || EnemyIndex == 58 || EnemyType == CutsceneInGameManager.EnemyTypes.BossXeniCrab))
        {
            return;
        }
        else
        {
            if (EnemyIndex == 26 || EnemyIndex == 27 || EnemyIndex == 31 || EnemyIndex == 59 || EnemyIndex == 60 || EnemyIndex == 55 || EnemyIndex == 56)
            {
                return;
            }

            StartCoroutine(LerpQuaternion(_originalRotation, duration));
        }
    }

    /// <summary>
    /// Blends from the current rotation to endValue, then sets it exactly and clears velocity and
    /// spin. If another blend is running, this call goes straight to that final step. Below
    /// timeScale 0.2 each frame adds a fixed 0.04 seconds so slow motion does not stall the turn;
    /// e.g. duration 0.5 takes 13 frames there, or 25 frames at 0.02 seconds per frame normally.
    /// </summary>
    private IEnumerator LerpQuaternion(Quaternion endValue, float duration)
    {
        if (EnemyIndex == 31 && (EnemyIndex == 53 || EnemyIndex == 54 || EnemyIndex == 58 || EnemyType == CutsceneInGameManager.EnemyTypes.BossXeniCrab))
        {
            yield break;
        }
        float time = 0;
        var startValue = transform.rotation;

        if (!_lerpRotationInProgress)
        {
            while (time < duration)
            {
                _lerpRotationInProgress = true;
                transform.rotation = Quaternion.Lerp(startValue, endValue, time / duration);
                if (Time.timeScale < 0.2f)
                {
                    time += 0.04f;
                }
                else
                {
                    time += Time.deltaTime;
                }
                yield return null;
            }
        }
        transform.rotation = endValue;
        if (_rigidbody != null)
        {
            _rigidbody.velocity = Vector3.zero;
            _rigidbody.angularVelocity = Vector3.zero;
        }
        _lerpRotationInProgress = false;
    }
    /// <summary>
    /// Stops Update's movement and firing through _freeze and locks every position axis; this
    /// replaces the earlier constraints, so rotation is no longer locked.
    /// </summary>
    internal void Freeze()
    {
        _freeze = true;
        if (_rigidbody != null)
        {
            _rigidbody.constraints = RigidbodyConstraints.FreezePosition;
        }
    }
}
