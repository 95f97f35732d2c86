/*
 * Drives the main camera through a set of modes (in-game action, warp fly-in, target zoom, galaxy
 * map, menu and benchmark orbits, hangar, settings screens). Callers pick a mode with one of the
 * Set…Cam methods, which reset the shared timers and store a goal pose in
 * Targetposition/TargetEuler. Update then moves the camera each frame according to CameraMode,
 * unless a galaxy warp is running. The LerpPosition/LerpQuaternion coroutines do the smooth moves,
 * and while time is slowed they also raise Time.timeScale back up. Measure turns the screen aspect
 * into the Globals.XMax/ZMax play-area limits, and SetSkyBox swaps the skybox for the level theme.
 */
using Enviro;
using System.Collections;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, set in Awake by the first instance to wake up.
    /// </summary>
    public static CameraController Instance;

    public Material SkyBoxUniverse;

    public Material SkyBoxLandscapeDay;

    public Material SkyBoxLandscapeNight;

    public Material SkyBoxUnderWater;

    public Cubemap CubeMapUnderWater;

    public float HangarCamDistance;

    /// <summary>
    /// Camera distance from the play plane in gameplay framing: height in top-down, x offset in
    /// side-scroller. It is also the fallback depth in Measure.
    /// </summary>
    public int DistToPlayer = 54;

    /// <summary>
    /// Set by NoFocus and FocusPlayer. Action mode clears it once _focusTime has passed, and that
    /// restores the gameplay framing and depth of field.
    /// </summary>
    public bool Unfokus;

    public CameraModes CameraMode;

    private bool _levelStart = true;

    /// <summary>
    /// Goal position shared by all modes; what it means depends on the mode that set it.
    /// </summary>
    private Vector3 Targetposition;

    private Vector3 _overviewDefaultPos = new Vector3(20, -4, -52);

    private Vector3 TargetEuler;

    public GameObject Target;

    public bool TargetIsBoss;

    public float DistToTarget;

    public float TimeElapsed;

    /// <summary>
    /// In Action mode the camera lerps toward Targetposition only while TimeElapsed is below this
    /// value.
    /// </summary>
    private float _focusTime;

    /// <summary>
    /// Which of the five hangar poses (0..4) is shown; it advances every 5 seconds.
    /// </summary>
    private int _camIndex;

    /// <summary>
    /// Grows in Map mode until it reaches 0.5 and then stops. It drives the lerp factor and the yaw
    /// sway.
    /// </summary>
    private float _timeElapsedStand;

    private float camTime;

    /// <summary>
    /// Stops the Action mode from measuring again after the first successful Measure.
    /// </summary>
    private bool _measured;

    private Vector3 _oldPos;
    private Quaternion _oldRot;
    /// <summary>
    /// One-shot guard, so the return lerps are started only once instead of on every frame.
    /// </summary>
    private bool _unlerped;

    /// <summary>
    /// Scaled time spent on the current in-game target; 0 means the zoom has not started yet.
    /// </summary>
    private float _targetTime = 0f;

    private void Awake()
    {
        // The first instance keeps the slot; any later one destroys its whole GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        //* adjust skybox to theme during normal game boot up
        SetSkyBox(SkyBoxUniverse);
    }

    /// <summary>
    /// The warp check comes first, so a running warp overrides every CameraMode.
    /// </summary>
    private void Update()
    {
        if (GalaxySpawner.Instance.WarpTime > 0)
        {
            // While more than one second of warp remains, the camera is held at a fixed pose
            // looking down +z.
            if (GalaxySpawner.Instance.WarpTime > 1f)
            {
                Camera.main.transform.position = new Vector3(0, 0f, -8f);

                Camera.main.transform.rotation = Quaternion.Euler(0, 0, 0);
                _oldPos = Camera.main.transform.position;
                _oldRot = Camera.main.transform.rotation;
                return;
            }

            if (GalaxySpawner.Instance.WarpTime > 0f)
            {
                if (!Globals.IsSideScroller)
                {
                    // In the last second of warp, the lerps start once toward the gameplay pose,
                    // with the remaining WarpTime as the duration. _unlerped stops them from being
                    // restarted on every frame.
                    if (!_unlerped)
                    {
                        _unlerped = true;
                        StartCoroutine(LerpPosition(new Vector3(0, 60, -8f), GalaxySpawner.Instance.WarpTime));
                        //* was 0, 78, 0
                        StartCoroutine(LerpQuaternion(Quaternion.Euler(78, 0, 0), GalaxySpawner.Instance.WarpTime));
                    }
                }
                else if (!_unlerped)
                {
                    _unlerped = true;
                    StartCoroutine(LerpPosition(new Vector3(54, 4f, 0f), GalaxySpawner.Instance.WarpTime));
                    StartCoroutine(LerpQuaternion(Quaternion.Euler(6f, -90f, 0), GalaxySpawner.Instance.WarpTime));
                }
            }
            else
            {
                _focusTime = 0f;
                if (!Globals.IsSideScroller)
                {
                    Camera.main.transform.position = new Vector3(0, 60, -8f);
                    //* was  0, 78, 0
                    Camera.main.transform.rotation = Quaternion.Euler(78, 0, 0);
                }
                else
                {
                    Camera.main.transform.position = new Vector3(54, 4f, 0f);
                    Camera.main.transform.rotation = Quaternion.Euler(6f, -90f, 0);
                }
            }
        }
        else if (CameraMode == CameraModes.Action)
        {
            // Each frame adds at least 0.015 s, so the timers keep moving even when slow motion
            // makes deltaTime tiny.
            TimeElapsed += Mathf.Max(Time.deltaTime, 0.015f);

            // After 3 seconds in action, the play bounds are measured once more with doAlways;
            // Measure returns true, so this runs only once per SetActionCam.
            if (!_measured && TimeElapsed > 3f && Measure(true))
            {
                //* Stop redrawing
                _measured = true;
            }

            if (TimeElapsed < _focusTime && Target == null)
            {
                // The lerp factor TimeElapsed/5 grows toward 1. From the current pose the camera
                // reaches Targetposition after about 5 seconds; with TimeElapsed 1 it moves 20% of
                // the remaining gap that frame.
                transform.position = Vector3.Lerp(transform.position, Targetposition, TimeElapsed / 5);
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(TargetEuler), TimeElapsed / 5);
            }
            else
            {
                // Ends a NoFocus/FocusPlayer shot. Example: FocusPlayer(5) sets _focusTime 5 and a
                // close-up target. After 5 s this branch sets the gameplay pose and TimeElapsed 0,
                // so the lerp branch above then eases the camera back over the next 5 s.
                if (TimeElapsed > _focusTime && Unfokus)
                {
                    Unfokus = false;
                    Globals.SetDepthOfField(0, 0, 0);

                    // Clears any stored move input for both players, so the ships do not drift on
                    // with input from before the shot.
                    if (Globals.Player != null && Globals.Player.GetComponent<PlayerControl>() != null)
                    {
                        Globals.Player.GetComponent<PlayerControl>().InputMove = Vector2.zero;
                        Globals.Player.GetComponent<PlayerControl>().InputMove3 = Vector2.zero;
                    }

                    if (Globals.Player2 != null && Globals.Player2.GetComponent<PlayerControl>() != null)
                    {
                        Globals.Player2.GetComponent<PlayerControl>().InputMove = Vector2.zero;
                        Globals.Player2.GetComponent<PlayerControl>().InputMove3 = Vector2.zero;
                    }

                    if (Globals.IsSideScroller)
                    {
                        Targetposition = new Vector3(DistToPlayer, 4f, 0f);
                        TargetEuler = new Vector3(6f, -90f, 0);
                    }
                    else
                    {
                        Targetposition = new Vector3(0, DistToPlayer, -8f); //* was 50; was 15, -20
                        TargetEuler = new Vector3(78f, 0, 0);
                    }

                    TimeElapsed = 0;
                }
                else if (Target != null)
                {
                    // Runs only on the first frame of a target zoom; it picks the close-up
                    // position and starts the coroutines.
                    if (_targetTime == 0f)
                    {
                        _unlerped = false;

                        // The combined bounds of the target are used to pull the camera further
                        // out for larger models.
                        Bounds maxBounds = Globals.GetMaxBounds(Target);

                        if (Globals.IsSideScroller)
                        {
                            // Side-scroller cases put the camera on +x of the target. The
                            // Random.Range calls with integer arguments give -4..3 or -8..7,
                            // because the upper bound is excluded.
                            if (Target.name.ToLower().Contains("leviathan"))
                            {
                                StartCoroutine(LerpPosition(new Vector3(32, 8f, 0f), 1f));
                            }
                            else if (Target != null)
                            {
                                if (Target.GetComponent<EnemyController>() != null && Target.GetComponent<EnemyController>().IsBoss)
                                {
                                    // Enemy index 39 uses a quarter of the bounds, so it gets a
                                    // closer zoom than the other bosses.
                                    if (Target.GetComponent<EnemyController>() != null && Target.GetComponent<EnemyController>().EnemyIndex == 39)
                                    {
                                        //* extra zoom on sunkiller through first wave
                                        StartCoroutine(LerpPosition(new Vector3(4 + Mathf.Max(maxBounds.max.y, maxBounds.max.z) / 4, 2, 4), 1f));
                                    }
                                    else
                                    {
                                        StartCoroutine(LerpPosition(new Vector3(10 + Mathf.Max(maxBounds.max.y, maxBounds.max.z), 2, 8), 1f));
                                    }
                                }
                                else if (GameManager.Instance.CurrentBasisGO != null || GameManager.Instance.CurrentLandscapeGO != null)
                                {
                                    if (Target.GetComponent<EnemyController>() != null && Target.GetComponent<EnemyController>().EnemyIndex == 26)
                                    {
                                        //* part in front of snake
                                        StartCoroutine(LerpPosition(Target.transform.position + new Vector3(12, 2 + Random.Range(0f, 4), Random.Range(-4, 4)), 1f));
                                    }
                                    else
                                    {
                                        StartCoroutine(LerpPosition(Target.transform.position + new Vector3(12 + Mathf.Max(maxBounds.max.x, maxBounds.max.z), 2 + Random.Range(0f, 4), Random.Range(-4, 4)), 1f));
                                    }
                                }
                                else
                                {
                                    StartCoroutine(LerpPosition(Target.transform.position + new Vector3(8 + Mathf.Max(maxBounds.max.x, maxBounds.max.z), 2 + Random.Range(-4, 4), Random.Range(-8, 8)), 1f));
                                }
                            }
                        }
                        else if (Target.name.ToLower().Contains("leviathan"))
                        {
                            StartCoroutine(LerpPosition(new Vector3(0, 34, 5), 1f));
                        }
                        else if ((Target.GetComponent<EnemyController>() != null) && (Target.GetComponent<EnemyController>().IsBoss))
                        {
                            if (Target.GetComponent<EnemyController>() != null && Target.GetComponent<EnemyController>().EnemyIndex == 39)
                            {
                                //* extra zoom on sunkiller through first wave
                                StartCoroutine(LerpPosition(new Vector3(0, 6 + Mathf.Max(maxBounds.max.x, maxBounds.max.z) / 4, 15), 1f));
                            }
                            else
                            {
                                StartCoroutine(LerpPosition(new Vector3(0, 15 + Mathf.Max(maxBounds.max.x, maxBounds.max.z), 15), 1f));
                            }
                        }
                        else if (GameManager.Instance.CurrentBasisGO != null || GameManager.Instance.CurrentLandscapeGO != null)
                        {
                            if (Target.GetComponent<EnemyController>() != null && Target.GetComponent<EnemyController>().EnemyIndex == 26)
                            {
                                //* part depicted from above
                                StartCoroutine(LerpPosition(Target.transform.position + new Vector3(Random.Range(-4, 4), 12, Random.Range(-4, 4)), 1f));
                            }
                            else
                            {
                                StartCoroutine(LerpPosition(Target.transform.position + new Vector3(Random.Range(-4, 4), 8 + Mathf.Max(maxBounds.max.x, maxBounds.max.z), Random.Range(-4, 4)), 1f));
                            }
                        }
                        else
                        {
                            StartCoroutine(LerpPosition(Target.transform.position + new Vector3(Random.Range(-4, 4), 8 + Mathf.Max(maxBounds.max.x, maxBounds.max.z), Random.Range(-8, 8)), 1f));
                        }

                        // The direction is taken from the camera's position before the move, so
                        // the aim rotation is fixed at the start of the zoom.
                        Vector3 vectorToTarget = Target.transform.position - transform.position;

                        //Generate a rotation that points Z to the target and rotates around that axis to point the X axis to the right horizontally (i.e. with 0 degrees of 'roll').
                        StartCoroutine(LerpQuaternion(Quaternion.LookRotation(vectorToTarget, Vector3.up), 1f));
                    }

                    // Time.deltaTime is scaled. At the 0.02 time scale from SetTargetInGame, 0.08
                    // s of scaled time is about 4 real seconds (0.115 s is about 5.75 s), less
                    // once the coroutines raise the scale.
                    _targetTime += Time.deltaTime;
                    // The && groups bind first: a boss needs more than 0.115 s, any other target
                    // more than 0.08 s.
                    if (TargetIsBoss && _targetTime > 0.115f || !TargetIsBoss && _targetTime > 0.08f)
                    {
                        if (!_unlerped)
                        {
                            // Restores the time scale and clears Target. The return below is
                            // needed because the LookAt further down would dereference the
                            // now-null Target.
                            EndTargetInGame();
                            _focusTime = 0f;

                            if (!Globals.IsSideScroller)
                            {
                                _unlerped = true;
                                // Warp is not running here, so WarpTime is at most 0. The
                                // coroutine loop then does not run and the camera is set straight
                                // to the gameplay pose.
                                StartCoroutine(LerpPosition(new Vector3(0, 60, -8f), GalaxySpawner.Instance.WarpTime));
                                //* was 0,78,0
                                StartCoroutine(LerpQuaternion(Quaternion.Euler(78f, 0, 0), GalaxySpawner.Instance.WarpTime));
                            }
                            else
                            {
                                _unlerped = true;
                                StartCoroutine(LerpPosition(new Vector3(54, 4, 0f), GalaxySpawner.Instance.WarpTime));
                                StartCoroutine(LerpQuaternion(Quaternion.Euler(6f, -90f, 0f), GalaxySpawner.Instance.WarpTime));
                            }

                            return;
                        }
                    }

                    // The aim point moves along z by up to 6 units with sin(_targetTime), which
                    // gives a slow pan across the target.
                    transform.LookAt(Target.transform.position + Vector3.forward * Mathf.Sin(_targetTime) * 6);
                }
                else
                {
                    _levelStart = false;
                }
            }
        }
        else if (CameraMode == CameraModes.Benchmark) //actually only used during start and end of game
        {
            TimeElapsed += Time.deltaTime;

            // Orbits high above the origin: x within ±14, y 96±12, z -36±32, all driven by real
            // time so time scale does not affect it. The 0.5 lerp per frame smooths the path.
            transform.position = Vector3.Lerp(transform.position, new Vector3(Mathf.Cos(Time.realtimeSinceStartup / 8) * 14, 96 + Mathf.Cos(Time.realtimeSinceStartup / 10) * 12, -36 + Mathf.Sin(Time.realtimeSinceStartup / 8) * 32), 0.5f);

            transform.LookAt(Vector3.zero);
        }
        else if (CameraMode == CameraModes.Menu)
        {
            TimeElapsed += Time.deltaTime;

            // A smaller orbit for the menu: radius 8 around the origin at a height of about
            // 22.5±2.
            transform.position = Vector3.Lerp(transform.position, new Vector3(Mathf.Cos(Time.realtimeSinceStartup / 8) * 8, 22.5f + Mathf.Cos(Time.realtimeSinceStartup / 13) * 2, Mathf.Sin(Time.realtimeSinceStartup / 8) * 8), 0.5f);
            transform.LookAt(Vector3.zero);
        }
        else if (CameraMode == CameraModes.Map)
        {
            // Scrolling changes DistToTarget by 250 units per second, only while it is inside
            // about -50..50.
            if (Input.mouseScrollDelta.y < 0 && DistToTarget < 50)
            {
                DistToTarget += Time.deltaTime * 250;
            }
            else if (Input.mouseScrollDelta.y > 0 && DistToTarget > -50)
            {
                DistToTarget -= Time.deltaTime * 250;
            }

            if (_timeElapsedStand < 0.5f)
            {
                _timeElapsedStand += Time.deltaTime;
            }

            if (!Navigator.Instance.IsCamInOverview)
            {
                // Eases toward a point behind and left of the selected map object;
                // Navigator.CamDist pushes the point further out. The lerp factor is at most about
                // 0.5/8 per frame.
                transform.position = Vector3.Lerp(Camera.main.transform.position, Navigator.Instance.CurrentGO.transform.position - Vector3.forward * (5 + Navigator.Instance.CamDist) - Vector3.right * (0.3f + Navigator.Instance.CamDist / 8), _timeElapsedStand / 8);

                // The small yaw sway comes from sin(_timeElapsedStand*16). It stops moving once
                // _timeElapsedStand stops growing.
                transform.eulerAngles = TargetEuler + new Vector3(0, Mathf.Sin(_timeElapsedStand * 16) * 1, 0);
            }
            else if (Navigator.Instance.CurrentGO != null && Globals.Players != null && Navigator.Instance.CurrentGO.transform.GetSiblingIndex() < Globals.Players[0].Planets.Count)
            {
                camTime = 0f;
                transform.position = _overviewDefaultPos + Vector3.forward * Mathf.Min(_timeElapsedStand * 2, 2);
                transform.eulerAngles = TargetEuler + new Vector3(0, Mathf.Sin(_timeElapsedStand * 16) * 1, 0);
            }
            else
            {
                camTime += Time.deltaTime;
                transform.position = _overviewDefaultPos;
                transform.eulerAngles = TargetEuler + new Vector3(0, Mathf.Sin(_timeElapsedStand * 16) * 1, 0);
            }
        }
        else if (CameraMode == CameraModes.Hangar)
        {
            // When no target has been given, the ship of the player being configured is used.
            if (Target == null)
            {
                if (Globals.ConfigurePlayerIndex == 0)
                {
                    Target = GameManager.Instance.HangarHumanShip;
                }
                else
                {
                    Target = GameManager.Instance.HangarHumanShip2;
                }
            }

            TimeElapsed += Time.deltaTime;

            // Cycles through poses 0..4, five seconds each, then wraps back to 0.
            if (TimeElapsed > 5f)
            {
                TimeElapsed = 0;
                _camIndex++;

                if (_camIndex > 4)
                {
                    _camIndex = 0;
                }
            }

            int s = 0;
            // The second player's hangar ship stands 58 units further along x, so every orbit is
            // shifted by that amount.
            if (Globals.ConfigurePlayerIndex > 0)
            {
                s = 58;
            }

            // In the gun screens the final rotation is fixed at straight down (90°, 90°). A
            // negative slot raises the camera to 18 instead of 9. Targetposition (0,16,-42) plus
            // forward*42 puts it over z 0.
            if (ShipPartViewer.instance.State == ShipPartViewer.States.LightGuns || ShipPartViewer.instance.State == ShipPartViewer.States.HeavyGuns)
            {
                if (ShipPartViewer.instance._slot < 0)
                {
                    transform.position = Targetposition + new Vector3(-2f, 18, 0) + Vector3.forward * 42;
                    transform.LookAt(Target.transform);
                    transform.rotation = Quaternion.Euler(90f, 90f, 0);
                }
                else
                {
                    transform.position = Targetposition + new Vector3(-2f, 9, 0) + Vector3.forward * 42;
                    transform.LookAt(Target.transform);
                    transform.rotation = Quaternion.Euler(90f, 90f, 0);
                }
            }
            else if (_camIndex == 0)
            {
                // Poses 0–2 circle near Targetposition and then tilt down a few degrees after
                // facing the ship. Poses 3 and 4 use fixed world heights of 20 and 15.
                transform.position = Targetposition + new Vector3(s + Mathf.Cos(Time.realtimeSinceStartup / 8) * 2, 0, Mathf.Sin(Time.realtimeSinceStartup / 8) * 2);
                transform.LookAt(Target.transform);
                transform.rotation = transform.rotation * Quaternion.Euler(6, 0, 0);
            }
            else if (_camIndex == 1)
            {
                transform.position = Targetposition + new Vector3(s + -12 + Mathf.Cos(Time.realtimeSinceStartup / 8) * 2, 5, Mathf.Sin(Time.realtimeSinceStartup / 8));
                transform.LookAt(Target.transform);
                transform.rotation = transform.rotation * Quaternion.Euler(8, 0, 0);
            }
            else if (_camIndex == 2)
            {
                transform.position = Targetposition + new Vector3(s + 12 + Mathf.Cos(Time.realtimeSinceStartup / 8) * 2, 0, Mathf.Sin(Time.realtimeSinceStartup / 8));
                transform.LookAt(Target.transform);
                transform.rotation = transform.rotation * Quaternion.Euler(6, 0, 0);
            }
            else if (_camIndex == 3)
            {
                transform.position = new Vector3(s + Mathf.Cos(Time.realtimeSinceStartup / 8) * 2, 20, 4 - Mathf.Sin(Time.realtimeSinceStartup / 8));
                transform.LookAt(Target.transform);
                transform.rotation = transform.rotation * Quaternion.Euler(6, 0, 0);
            }
            else
            {
                transform.position = new Vector3(s + Mathf.Cos(Time.realtimeSinceStartup / 8) * 2, 15, 4 - Mathf.Sin(Time.realtimeSinceStartup / 8));
                transform.LookAt(Target.transform);
                transform.rotation = transform.rotation * Quaternion.Euler(5, 0, 0);
            }
        }
        else if (CameraMode == CameraModes.SettingsCam)
        {
            TimeElapsed += Time.deltaTime;

            // HangarCamDistance adds an offset forward and down that shrinks by 8 per second until
            // it is no longer positive. This makes a dolly-in toward the lerped position. The
            // divisions by 713 and 1113 add a tiny drift.
            transform.position = HangarCamDistance * Vector3.forward * 1.4f + HangarCamDistance * Vector3.down + Vector3.Lerp(transform.position, Targetposition, TimeElapsed / 5) + new Vector3(Mathf.Cos(Time.realtimeSinceStartup / 80) / 713, Mathf.Sin(Time.realtimeSinceStartup / 80) / 1113, 0);
            if (HangarCamDistance > 0)
            {
                HangarCamDistance -= Time.deltaTime * 8;
            }
        }
        else if (CameraMode == CameraModes.ModulesSettingsCam)
        {
            TimeElapsed += Time.deltaTime;

            // The same slow lerp as SettingsCam without the dolly offset. It looks one unit past
            // the target along z.
            transform.position = Vector3.Lerp(transform.position, Targetposition, TimeElapsed / 5) + new Vector3(Mathf.Cos(Time.realtimeSinceStartup / 80) / 713, Mathf.Sin(Time.realtimeSinceStartup / 80) / 1113, 0);
            if (Target != null)
            {
                transform.LookAt(Target.transform.position + Vector3.forward);
            }
        }
    }

    /// <summary>
    /// Starts a 6-second shot with depth of field. The Action branch lerps toward the current
    /// Targetposition and then undoes the effect once Unfokus is handled.
    /// </summary>
    internal void NoFocus()
    {
        Unfokus = true;

        Globals.SetDepthOfField(5, 2, 40f);

        TimeElapsed = 0;
        _focusTime = 6;
    }

    /// <summary>
    /// Starts a slow-motion zoom on an in-game target. Level 11 ignores it, and so does any request
    /// while a zoom is active or has not been reset.
    /// </summary>
    public void SetTargetInGame(GameObject target, bool isBoss = false)
    {
        if (Globals.LevelIndex == 11)
        {
            return;
        }

        if (Target == null && target != null && _targetTime <= 0)
        {
            Target = target;
            TargetIsBoss = isBoss;
            _targetTime = 0f;
            // Time is slowed to 2% of normal. EndTargetInGame, or the coroutines' ramp-up, brings
            // the scale back.
            Time.timeScale = 0.02f;

            Globals.SetDepthOfField(5, 2, 40f);
        }
    }

    /// <summary>
    /// Target must be non-null here, because its name is read first.
    /// </summary>
    public void EndTargetInGame()
    {
        // Reaching this target switches a side-scroller level to top-down. The old flag is kept in
        // IsSideScrollerOverwritten, players are locked in height and yaw, and the bounds are
        // measured again for the new view.
        if (Target.name.ToLower().Contains("leviathan"))
        {
            Globals.IsSideScrollerOverwritten = Globals.IsSideScroller;
            Globals.IsSideScroller = false;

            //* lock vertical position and yaw
            if (Globals.Player != null)
            {
                Globals.Player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationY;
            }
            if (Globals.Player2 != null)
            {
                Globals.Player2.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationY;
            }
            //* re-measure the screen bounds
            Measure(true);
        }

        // Restores the saved normal time scale and clears the zoom state, so SetTargetInGame
        // accepts a new target.
        Time.timeScale = GameManager.Instance.OriginalTimeScale;

        Target = null;
        _targetTime = 0f;
        Globals.SlowTicks = 0;

        Globals.SetDepthOfField(0, 0, 0);
    }

    /// <summary>
    /// Switches to the galaxy map. Any exception is logged instead of thrown, so a failure leaves
    /// whatever state was set before it.
    /// </summary>
    public void SetMapCam()
    {
        try
        {
            TimeElapsed = 0;
            transform.position = new Vector3(0f, 0f, -16f);
            transform.eulerAngles = new Vector3(0f, 0, 0);

            CameraMode = CameraModes.Map;
            Targetposition = new Vector3(0f, 0f, -50f);
            TargetEuler = new Vector3(0, 4.8f, 0);

            SetSkyBox(SkyBoxUniverse);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error in setmapcam: " + e);
        }
    }

    /// <summary>
    /// Moves the camera from its current position to targetPosition. In slow motion (time scale
    /// below 0.3) progress advances a fixed 0.04 per frame, so a duration of 1 takes 25 frames.
    /// Otherwise it advances 10× deltaTime, so a duration of 1 takes 0.1 scaled seconds.
    /// </summary>
    IEnumerator LerpPosition(Vector3 targetPosition, float duration)
    {
        float time = 0;
        Vector3 startPosition = transform.position;
        while (time < duration)
        {
            transform.position = Vector3.Lerp(startPosition, targetPosition, time / duration);
            if (Time.timeScale < 0.3f)
            {
                time += 0.04f;
                // Past 75% of the move in slow motion, the time scale is raised by 5× deltaTime
                // each frame. This stops while the next step would reach OriginalTimeScale.
                if (Time.timeScale + Time.deltaTime * 10f < GameManager.Instance.OriginalTimeScale && time / duration > 0.75)
                {
                    Time.timeScale += Time.deltaTime * 5f;
                }
            }
            else
            {
                time += Time.deltaTime * 10f;
            }
            yield return null;
        }
        // Snaps to the exact end point, because the loop exits before progress reaches 1. A
        // duration of 0 or less skips the loop and snaps at once.
        transform.position = targetPosition;
    }

    /// <summary>
    /// Works like LerpPosition for rotation. Its slow-motion threshold is 0.2, and its normal
    /// progress uses plain deltaTime, so with both started together the rotation finishes later
    /// than the position.
    /// </summary>
    IEnumerator LerpQuaternion(Quaternion endValue, float duration)
    {
        float time = 0;
        Quaternion startValue = transform.rotation;
        while (time < duration)
        {
            transform.rotation = Quaternion.Lerp(startValue, endValue, time / duration);
            if (Time.timeScale < 0.2f)
            {
                time += 0.04f;
                if (Time.timeScale + Time.deltaTime * 10f < GameManager.Instance.OriginalTimeScale && time / duration > 0.75)
                {
                    Time.timeScale += Time.deltaTime * 5f;
                }
            }
            else
            {
                time += Time.deltaTime;
            }
            yield return null;
        }
        transform.rotation = endValue;
    }

    public void SetHangarCam(GameObject target)
    {
        _unlerped = false;
        TimeElapsed = 0;
        CameraMode = CameraModes.Hangar;
        //* orig was 18
        Targetposition = new Vector3(0, 16, -42f);
        Target = target;

        SetSkyBox(SkyBoxUniverse);
    }

    public void SetModulesSettingsCam(GameObject target)
    {
        _unlerped = false;
        TimeElapsed = 0;
        CameraMode = CameraModes.ModulesSettingsCam;
        // The camera goal sits 16 units above the target, offset 4 along -x and 2 along +z.
        Targetposition = target.transform.position + new Vector3(-4f, 16, 2f);
        Target = target;
    }

    public void SetBenchmarkCam(GameObject target)
    {
        _targetTime = 0f;
        _unlerped = false;
        TimeElapsed = 0;
        CameraMode = CameraModes.Benchmark;
        Target = target;
    }

    /// <summary>
    /// An empty childName frames the whole target from far away. Otherwise the first direct child
    /// whose name contains childName, ignoring case, is framed, and HangarCamDistance is reset so
    /// no dolly-in happens.
    /// </summary>
    public void SetSettingsCam(GameObject target, string childName = "", int rocketParts = 0)
    {
        _unlerped = false;
        TimeElapsed = 0;
        CameraMode = CameraModes.SettingsCam;
        if (childName == "")
        {
            Target = target;
            Camera.main.transform.rotation = Quaternion.Euler(38f, 175f, 0);
            Targetposition = target.transform.position + new Vector3(28, 87, 128f);
        }
        else
        {
            HangarCamDistance = 0;
            foreach (Transform item in target.transform)
            {
                if (item.name.ToLower().Contains(childName.ToLower()))
                {
                    Target = item.gameObject;
                    if (childName.ToLower() == "hangar")
                    {
                        Targetposition = item.position + new Vector3(0, 64, 16f + 32f);
                        Camera.main.transform.rotation = Quaternion.Euler(54f, 178f, 0);
                    }
                    else if (childName.ToLower() == "funk")
                    {
                        Targetposition = item.position + new Vector3(0, 61, 16f + 32f);
                        Camera.main.transform.rotation = Quaternion.Euler(54f, 178f, 0);
                    }
                    else
                    {
                        //* compensate rocket change
                        Targetposition = item.position + new Vector3(0, 42 + rocketParts * 2.4f, 18f + 14f + rocketParts * 1.5f);
                        Camera.main.transform.rotation = Quaternion.Euler(54f, 178f, 0);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Enters gameplay from a random start pose. The Action branch then eases the camera to the
    /// standard framing: top-down (0, DistToPlayer, -8) at 80° pitch, or side view (DistToPlayer,
    /// 4, 0) with -90° yaw.
    /// </summary>
    public void SetActionCam(bool isLand = false, bool isUnderWater = false, bool measure = true)
    {
        _unlerped = false;

        _measured = false;
        _levelStart = true;
        // The first 4 seconds are the fly-in lerp toward the gameplay pose.
        _focusTime = 4f;
        TimeElapsed = 0;
        CameraMode = CameraModes.Action;

        if (!Globals.IsSideScroller)
        {
            transform.position = new Vector3(0 + UnityEngine.Random.Range(-8, 8), 50 + UnityEngine.Random.Range(0, 20), -16f + UnityEngine.Random.Range(0, 16));
            transform.eulerAngles = new Vector3(70f, 0, 0);
            Targetposition = new Vector3(0, DistToPlayer, -8);
            //* orgin was 81
            TargetEuler = new Vector3(80f, 0, 0);
        }
        else
        {
            transform.position = new Vector3(100f, 5, 0f);

            transform.eulerAngles = new Vector3(4, -60f, 0);

            Targetposition = new Vector3(DistToPlayer, 4, 0f);
            TargetEuler = new Vector3(6, -90f, 0);
        }

        //* Determine skybox
        if (isUnderWater)
        {
            SetSkyBox(SkyBoxUnderWater);
        }
        else if (Globals.LevelIndex == 14 || (isLand && Globals.LevelIndex != 7))
        {
            SetSkyBox(SkyBoxLandscapeDay);
        }
        else if (isLand && Globals.LevelIndex == 7)
        {
            SetSkyBox(SkyBoxLandscapeNight);
        }
        else
        {
            SetSkyBox(SkyBoxUniverse);
        }

        if (measure)
        {
            _measured = false;
            if (Measure())
            {
                _measured = true;
            }
        }
    }

    public void SetMenuCam()
    {
        _unlerped = false;
        _measured = false;

        TimeElapsed = 0;

        // The integer range excludes 3, so one of three preset poses is picked.
        int r = UnityEngine.Random.Range(0, 3);
        if (r == 0)
        {
            Targetposition = new Vector3(0, 20, -4f);
            //* was 72
            TargetEuler = new Vector3(72f, 0, 0);
        }
        else if (r == 1)
        {
            Targetposition = new Vector3(0, 48, -8f);
            //* was 50, 0
            TargetEuler = new Vector3(60, -20, 0);
        }
        else
        {
            //* was 20, -10f
            Targetposition = new Vector3(0, 64, -10f);
            //* was 40
            TargetEuler = new Vector3(40, 0, 0);
        }

        CameraMode = CameraModes.Menu;
    }

    /// <summary>
    /// Starts a close-up on the first player from one of four sides (r is 0..3). The camera is 8 up
    /// and 8 out at 45° pitch, with the yaw turned to face the player. It lasts focusTime seconds
    /// before the Unfokus branch returns to gameplay.
    /// </summary>
    internal void FocusPlayer(float focusTime = 5)
    {
        _focusTime = focusTime;

        TimeElapsed = 0;
        int r = UnityEngine.Random.Range(0, 4);
        if (Globals.Player.GetComponent<PlayerControl>() != null)
        {
            Globals.Player.GetComponent<PlayerControl>().ResetFassrolle();
        }

        if (r == 0)
        {
            Targetposition = Globals.Player.transform.position + Vector3.up * 8 + Vector3.back * 8;
            TargetEuler = new Vector3(45, 0, 0);
        }
        else if (r == 1)
        {
            Targetposition = Globals.Player.transform.position + Vector3.up * 8 + Vector3.forward * 8;
            TargetEuler = new Vector3(45, 180, 0);
        }
        else if (r == 2)
        {
            Targetposition = Globals.Player.transform.position + Vector3.up * 8 + Vector3.right * 8;
            TargetEuler = new Vector3(45, 270, 0);
        }
        else
        {
            Targetposition = Globals.Player.transform.position + Vector3.up * 8 + Vector3.left * 8;
            TargetEuler = new Vector3(45, 90, 0);
        }

        Unfokus = true;

        Globals.SetDepthOfField(5, 2, 40f);
    }

    /// <summary>
    /// Zeroing WarpTime ends the warp branch in Update, so the next frame uses CameraMode.
    /// </summary>
    internal void StopFlyIn()
    {
        Unfokus = false;
        _focusTime = 0f;
        GalaxySpawner.Instance.WarpTime = 0;
    }

    /// <summary>
    /// Update has no Abilities branch, so the camera stays at this pose.
    /// </summary>
    internal void SetAbilitiesCam()
    {
        _unlerped = false;

        transform.position = new Vector3(-30, 20, -16f);
        transform.eulerAngles = new Vector3(30, 90f, 0);

        CameraMode = CameraModes.Abilities;
    }

    /// <summary>
    /// Sets Globals.XMax/ZMax, the play-area half-extents, from the screen aspect. Every path
    /// returns true.
    /// </summary>
    internal bool Measure(bool doAlways = false)
    {
        // The aspect is cut to one decimal and truncated. For example, 16:9 is 1.777, which gives
        // 17, and 21:9 is 2.333, which gives 23. Each case maps to preset limits for side-scroller
        // or top-down.
        int ratio = (int)(Camera.main.aspect * 10);
        if (ratio == 12)
        {
            Debug.LogWarning("Ratio 5:4");
            if (Globals.IsSideScroller)
            {
                Globals.XMax = 21;
                Globals.ZMax = 15;
            }
            else
            {
                Globals.XMax = 20f;
                Globals.ZMax = 22f;
            }
        }
        else if (ratio == 13)
        {
            Debug.LogWarning("Ratio 4:3");
            if (Globals.IsSideScroller)
            {
                Globals.XMax = 21.5f;
                Globals.ZMax = 15;
            }
            else
            {
                Globals.XMax = 20.5f;
                Globals.ZMax = 22f;
            }
        }
        else if (ratio == 15)
        {
            Debug.LogWarning("Ratio 3:2");
            if (Globals.IsSideScroller)
            {
                Globals.XMax = 27f;
                Globals.ZMax = 15f;
            }
            else
            {
                Globals.XMax = 25f;
                Globals.ZMax = 22f;
            }
        }
        else if (ratio == 16)
        {
            Debug.LogWarning("Ratio 16:10");
            if (Globals.IsSideScroller)
            {
                Globals.XMax = 28f;
                Globals.ZMax = 15f;
            }
            else
            {
                Globals.XMax = 25f;
                Globals.ZMax = 22f;
            }
        }
        else if (ratio == 17)
        {
            Debug.LogWarning("Ratio 16:9");
            if (Globals.IsSideScroller)
            {
                Globals.XMax = 30f;
                Globals.ZMax = 14.5f;
            }
            else
            {
                Globals.XMax = 29f;
                Globals.ZMax = 22f;
            }
        }
        else if (ratio == 23)
        {
            Debug.LogWarning("Ratio 21:9");
            if (Globals.IsSideScroller)
            {
                Globals.XMax = 38f;
                Globals.ZMax = 15f;
            }
            else
            {
                Globals.XMax = 36f;
                Globals.ZMax = 22f;
            }
        }
        else
        {
            Debug.LogError("Ratio unknown with aspect: " + ratio);

            // For other aspects the limits are computed, but only when no focus shot is active or
            // doAlways is set.
            if (!Unfokus || doAlways)
            {
                //* measure screen boundaries with default player distance
                float depth = DistToPlayer;
                if (Globals.Player != null)
                {
                    // The depth is the real distance to the player when one exists, so the
                    // computed edge lies on the player's plane.
                    depth = Vector3.Distance(Camera.main.transform.position, Globals.Player.transform.position);
                }

                // Screen x 0 is the left edge. The world point of that corner gives the horizontal
                // half-extent: z in side-scroller, because that camera looks along -x, and x in
                // top-down.
                Vector3 UpperLeft = new Vector3(0, Screen.height, depth);

                Vector3 A = Camera.main.ScreenToWorldPoint(UpperLeft);

                if (Globals.IsSideScroller)
                {
                    Globals.ZMax = 22f;
                    Globals.XMax = Mathf.Abs(A.z);
                }
                else
                {
                    Globals.ZMax = 22f;
                    Globals.XMax = Mathf.Abs(A.x);
                }

                Debug.LogWarning("depth: " + depth);
                Debug.LogWarning("MaxX: " + Globals.XMax);
                Debug.LogWarning("MaxZ: " + Globals.ZMax);
                return true;
            }
        }
        return true;
    }

    /// <summary>
    /// Both Enviro's sky material and Unity's RenderSettings skybox are set, so they stay the same.
    /// </summary>
    internal void SetSkyBox(Material skyBox)
    {
        EnviroManager.instance.Sky.mySkyboxMat = skyBox;
        RenderSettings.skybox = skyBox;
    }

    /// <summary>
    /// The numbers are explicit, so the stored values stay stable if entries are reordered.
    /// </summary>
    public enum CameraModes
    {
        Map = 0,
        Menu = 1,
        Action = 2,
        Hangar = 3,
        Abilities = 4,
        SettingsCam = 5,
        ModulesSettingsCam = 6,
        Benchmark = 7,
    }
}
