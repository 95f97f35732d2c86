/*
 * Spawns a level's items and enemies over time from per-level timetables in LevelDatas, picked by
 * Globals.LevelIndex, and parents what it creates under its own transform, where GetEnemies counts
 * the ones tagged Enemy. Update drives everything from _elapsedTime. Story mode walks the Items
 * list by AppearTime and the EnemyWaves list by StartTime and TimeBetween. Arcade mode cycles
 * items on a growing interval and plays waves with cooldowns, then moves on to the next level's
 * data. SpawnFromWave reads the enemy at (_waveIndex, _enemyIndex), places and sets it up through
 * GetSpawnPosX and GetSpawnPos, then advances both indices. StartNewLevel or ResetArcade must
 * reset these counters before a level runs.
 */
using static LevelManager;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GalaxySpawner : MonoBehaviour
{
    /// <summary>
    /// Set by Awake: the first instance keeps it, and any later instance destroys its own
    /// GameObject.
    /// </summary>
    public static GalaxySpawner Instance;

    public GameObject Dummy;
    public GameObject HumanTransporter;
    public GameObject HumanTransporterLittle;
    public GameObject ItemEnergy;
    public GameObject ItemEndurance;
    public GameObject ItemShipPart;
    public GameObject ItemMetal;
    public Light RotateLight;
    /// <summary>
    /// Indexed directly by enemy number for numbers below 100, and also at 42 to 49 and at index +
    /// 1 for swarms, so the array must reach every number the wave data uses.
    /// </summary>
    public GameObject[] StaticEnemies;
    /// <summary>
    /// One-based in InitWarpTunnel: a tunnel number n activates WarpTunnels[n - 1], which then
    /// becomes WarpTunnel.
    /// </summary>
    public GameObject[] WarpTunnels;
    public GameObject WarpTunnel;
    /// <summary>
    /// Indexed by Globals.LevelIndex. Each entry gives the item timetable, the enemy waves,
    /// EndSeconds and the special key enemy index.
    /// </summary>
    public List<LevelData> LevelDatas;

    /// <summary>
    /// Position in the current level's Items list in Story mode. ReplaceShipPartItem also uses it
    /// to index ArcadeItems.
    /// </summary>
    public int ItemIndex;

    internal bool IsProtoSpawned;

    /// <summary>
    /// Fourteen x offsets, read round-robin through (_waveIndex + _enemyIndex) % 14. The vertical
    /// line patterns index them by wave directly, so on an even wave LineVerticalRight needs
    /// _waveIndex below 13.
    /// </summary>
    internal List<float> LinearXPos = new List<float> { -24f, 15f, -5f, 24f, -15f, 10f, -10f, 5f, -22f, 12f, -4f, -12f, 22f, 4f };
    /// <summary>
    /// Eight plane points that GetLinearXYPos picks by whole seconds of a lifetime.
    /// </summary>
    internal List<Vector2> LinearXYPos = new List<Vector2> { new Vector2(2, 5), new Vector2(7, 11), new Vector2(-4, 3), new Vector2(-6, -6),
            new Vector2(0, 2), new Vector2(0, -2), new Vector2(0, 2), new Vector2(-1, -1) };
    /// <summary>
    /// Ids given to arcade ship-part items, selected by ItemIndex in ReplaceShipPartItem.
    /// </summary>
    internal List<int> ArcadeItems = new List<int> {
        1, 701, 101, 301, 603,
        3, 705, 151, 301, 901,
        604, 4, 706, 152, 302
    };

    /// <summary>
    /// Seconds since the last StartNewLevel or ResetArcade. It advances every frame, and it is
    /// compared with AppearTime, StartTime and EndSeconds.
    /// </summary>
    internal float _elapsedTime;
    internal int _waveIndex;
    /// <summary>
    /// Cycles 0, 1, 2, 3: types 0 and 2 give energy, 1 gives a ship part and 3 gives endurance.
    /// </summary>
    private int _arcadeItemType;

    /// <summary>
    /// Index into the current wave's Enemies. SpawnFromWave wraps it to 0 and bumps _waveIndex at
    /// the end of a wave.
    /// </summary>
    private int _enemyIndex;
    /// <summary>
    /// Bumped once per delayed spawn so successive InstantiateAfterSeconds calls choose different
    /// edges.
    /// </summary>
    private int _roundwinderIndex;
    /// <summary>
    /// Counts arcade spawns, and the spawn interval shrinks with it up to a count of 15.
    /// </summary>
    private int _arcadeEnemyIndex;

    /// <summary>
    /// Reset to 0 by every SpawnFromWave. StartNewLevel sets it to float.MaxValue, so the first
    /// enemy comes as soon as a wave's start time passes. ResetArcade sets it to -3, which delays
    /// the first arcade spawn.
    /// </summary>
    private float _timeSinceLastSpawn;
    private float _timeSinceLastItem;
    /// <summary>
    /// Countdown in seconds of the warp sequence in Update. InitWarpTunnel sets it to 3 to start
    /// and to -1 to switch it off.
    /// </summary>
    public float WarpTime;
    /// <summary>
    /// Works as a cooldown: while it is positive, no further arcade enemy spawns. It is set to 120
    /// after a boss and to 4.5 between waves.
    /// </summary>
    public float TimeSinceLastArcadeSpawn;
    /// <summary>
    /// Passed to SFB_DemoBomberBug.Init, so only the first bug spawned since this component started
    /// gets false; nothing here sets it back.
    /// </summary>
    private bool _firstBug;
    /// <summary>
    /// With _lastSwarmX it lets consecutive Swarm spawns share one centre. A new centre is picked
    /// only when the previous spawn used another pattern.
    /// </summary>
    private Patterns _lastPattern;
    private float _lastSwarmX;

    /// <summary>
    /// Makes SetPlayerStartPos(true, false) run once at the start of each warp rather than every
    /// frame.
    /// </summary>
    private bool _warpInitialized;

    /// <summary>
    /// The gap before the next arcade item. It grows by 2.5 per item, so the gaps are 11, 13.5, 16
    /// seconds and so on.
    /// </summary>
    public float _arcadeSpawnItemTime = 11;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {

    }

    /// <summary>
    /// Clears the arcade counters and timers and starts again from the first level's wave table.
    /// WarpTime and the swarm state are left as they are.
    /// </summary>
    public void ResetArcade()
    {
        this._elapsedTime = 0;
        this._waveIndex = 0;
        this._arcadeEnemyIndex = 0;
        this._roundwinderIndex = 0;
        this.TimeSinceLastArcadeSpawn = 0;
        this._arcadeItemType = 0;
        this.ItemIndex = 0;
        this._timeSinceLastItem = 0;
        this._arcadeSpawnItemTime = 11;
        this._arcadeEnemyIndex = 0;
        this._enemyIndex = 0;
        this._waveIndex = 0;
        // At -3 the spawn interval takes about 5.75 seconds to run out the first time, instead of
        // 2.75.
        this._timeSinceLastSpawn = -3;
        Globals.LevelIndex = 0;
    }

    /// <summary>
    /// Returns whether the position lies inside the play area. Top-down tests x against XMax and z
    /// against ZMax, and the side-scroller tests y against ZMax and z against XMax. When the point
    /// is outside and a body is given, it clamps the body back in, unless onlyCheck is set.
    /// </summary>
    public bool InScreen(Vector3 position, Rigidbody rb = null, bool onlyCheckLeftRight = false, bool onlyCheck = false, float depthfactor = 1)
    {
        bool b;
        if (onlyCheckLeftRight)
        {
            if (!Globals.IsSideScroller)
            {
                // The left/right test uses a 2-unit inner margin top-down but a 1-unit outer
                // margin in the side-scroller.
                b = position.x < Globals.XMax - 2f && position.x > -Globals.XMax + 2f;
            }
            else
            {
                b = position.y < Globals.ZMax + 1f && position.y > -Globals.ZMax - 1f;
            }
        }
        else if (!Globals.IsSideScroller)
        {
            // depthfactor widens or narrows only this test; the clamp below always uses XMax and
            // ZMax.
            b = position.x < Globals.XMax * depthfactor && position.x > -Globals.XMax * depthfactor && position.z < Globals.ZMax * depthfactor && position.z > -Globals.ZMax * depthfactor;
        }
        else
        {
            b = position.y < Globals.ZMax && position.y > -Globals.ZMax && position.z < Globals.XMax && position.z > -Globals.XMax;
        }

        if (onlyCheck) return b;

        if (!b && rb != null)
        {
            if (onlyCheckLeftRight)
            {
                if (!Globals.IsSideScroller)
                {
                    // Example: XMax 20 and x 25 fail the test, and the body moves to x 20 with y
                    // and z unchanged.
                    rb.MovePosition(new Vector3(Mathf.Min(Globals.XMax, Mathf.Max(-Globals.XMax, position.x)), position.y, position.z));
                }
                else
                {
                    rb.MovePosition(new Vector3(position.x, Mathf.Min(Globals.ZMax, Mathf.Max(-Globals.ZMax, position.y)), position.z));
                }
            }
            else if (!Globals.IsSideScroller)
            {
                // The near edge is clamped 6 units inside (-ZMax + 6), so the body lands short of
                // the line it failed.
                rb.MovePosition(new Vector3(Mathf.Min(Globals.XMax, Mathf.Max(-Globals.XMax, position.x)), position.y, Mathf.Min(Globals.ZMax, Mathf.Max(-Globals.ZMax + 6, position.z))));
            }
            else
            {
                // Here it is the top edge that is held 6 units inside (ZMax - 6), as height is y
                // in this view.
                rb.MovePosition(new Vector3(position.x, Mathf.Min(Globals.ZMax - 6, Mathf.Max(-Globals.ZMax, position.y)), Mathf.Min(Globals.XMax, Mathf.Max(-Globals.XMax, position.z))));
            }

        }
        return b;
    }
    // Update is called once per frame
    void Update()
    {
        // Warp sequence: the players are pushed forward while more than a second remains, and the
        // tunnel hides in the last second. On the frame the timer drops to zero or below, the
        // start positions and the camera are restored. After that frame, WarpTime is no longer
        // positive and the block is skipped.
        if (WarpTime > 0)
        {
            if (!_warpInitialized)
            {
                GameManager.Instance.SetPlayerStartPos(true, false);
                _warpInitialized = true;
            }
            WarpTunnel.transform.Rotate(Vector3.up, Time.deltaTime * 80);
            WarpTime -= Time.deltaTime;


            if (WarpTime > 1)
            {
                Globals.Player.GetComponent<EngineManager>().SetDirection(Vector3.forward, false, null, false, true);
                if (Globals.Player2 != null)
                {
                    Globals.Player2.GetComponent<EngineManager>().SetDirection(Vector3.forward, false, null, false, true);
                }
            }
            else if (WarpTime > 0)
            {
                _warpInitialized = false;
                WarpTunnel.SetActive(false);
            }
            else
            {
                GameManager.Instance.SetPlayerStartPos(false, true);
                WarpTunnel.SetActive(false);
                Camera.main.GetComponent<CameraController>().SetActionCam(false, false, true);
            }
        }


        _elapsedTime += Time.deltaTime;

        // The Story timetable also runs behind the menu when MenuSwitch is 2, and it stops once
        // the GameManager reports Completed.
        if ((GameManager.Instance.State == GameManager.States.MenuGame && GameManager.Instance.MenuSwitch == 2) || GameManager.Instance.State == GameManager.States.Game)
        {
            if (Globals.GameMode == GameManager.GameModes.Story)
            {
                if (!GameManager.Instance.Completed)
                {
                    // Only the head of the list is tested, so at most one item appears per frame,
                    // and Items must be sorted by AppearTime.
                    if (ItemIndex < LevelDatas[Globals.LevelIndex].Items.Count)
                    {
                        if (_elapsedTime > LevelDatas[Globals.LevelIndex].Items[ItemIndex].AppearTime)
                        {
                            SpawnItem(LevelDatas[Globals.LevelIndex].Items[ItemIndex].PosX, LevelDatas[Globals.LevelIndex].Items[ItemIndex].Item);
                            ItemIndex++;
                        }
                    }

                    if (_waveIndex < LevelDatas[Globals.LevelIndex].EnemyWaves.Count)
                    {
                        // Waves play in order: the next wave cannot start until SpawnFromWave has
                        // used up the one before it and its own StartTime has passed.
                        if (_elapsedTime > LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].StartTime)
                        {
                            _timeSinceLastSpawn += Time.deltaTime;
                            // Example: with TimeBetween 0.8 one enemy comes about every 0.8
                            // seconds, since SpawnFromWave resets the timer.
                            if (_timeSinceLastSpawn > LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].TimeBetween)
                            {
                                SpawnFromWave(LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].Pattern);
                            }
                        }
                    }
                }
            }
        }

        if (GameManager.Instance.State == GameManager.States.Game && Globals.GameMode == GameManager.GameModes.Arcade)
        {
            // Arcade items: each time the timer passes the current gap, one item spawns and the
            // gap grows by 2.5.
            if (this._timeSinceLastItem > _arcadeSpawnItemTime)
            {
                this._arcadeSpawnItemTime += 2.5f;
                if (this._arcadeItemType == 0 || this._arcadeItemType == 2)
                {
                    // The x position sweeps from -7 to 7 every 14 seconds: at 25.3 elapsed seconds
                    // it gives 11.3 - 7 = 4.3, which SpawnItem then clamps.
                    SpawnItem(_elapsedTime % 14 - 7, ItemEnergy);
                }
                else if (this._arcadeItemType == 1)
                {
                    // The result is used without a null check, so ItemShipPart must be assigned.
                    GameObject item = SpawnItem(_elapsedTime % 14 - 7, ItemShipPart);
                    item.transform.localScale = new Vector3(1, 1, 1);
                    this.ReplaceShipPartItem(item);
                }
                else if (this._arcadeItemType == 3)
                {
                    SpawnItem(_elapsedTime % 14 - 7, ItemEndurance);
                }
                this._arcadeItemType++;
                if (this._arcadeItemType > 3)
                {
                    this._arcadeItemType = 0;
                }
                this._timeSinceLastItem = 0;
            }

            this._timeSinceLastItem += Time.deltaTime;

            this._timeSinceLastSpawn += Time.deltaTime;
            // The interval is 2.75 - min(15, spawns) / 7. It starts at 2.75 seconds and after 15
            // spawns settles near 0.61 seconds; nothing spawns in the first 3.2 seconds.
            if (_elapsedTime > 3.2 && this._timeSinceLastSpawn > 2.75 - System.Math.Min(15, this._arcadeEnemyIndex) / 7f)
            {
                if (this._waveIndex < LevelDatas[Globals.LevelIndex].EnemyWaves.Count)
                {
                    // Arcade takes at most 11 enemies from a wave. Shorter waves end inside
                    // SpawnFromWave, and longer ones are cut by the final else below.
                    if (_enemyIndex < Mathf.Min(11, (LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].Enemies.Count)) && TimeSinceLastArcadeSpawn <= 0)
                    {
                        GameObject spawned = SpawnFromWave(LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].Pattern);
                        // Boss detection covers both enemy kinds. A boss holds back further arcade
                        // spawns for 120 seconds of cooldown.
                        if (spawned != null && ((spawned.GetComponent<EnemyController>() != null && spawned.GetComponent<EnemyController>().IsBoss) ||
                                                (spawned.GetComponent<SFB_DemoBomberBug>() != null && spawned.GetComponent<SFB_DemoBomberBug>().IsBoss)))
                        {
                            this.TimeSinceLastArcadeSpawn = 120;
                        }
                        else
                        {
                            try
                            {
                                // SpawnFromWave has already moved _enemyIndex, and may have
                                // wrapped it to 0 and moved to the next wave, or past the last
                                // one. The bounds tests keep the cooldown lookup inside the
                                // level's waves and the current wave's list.
                                if (_waveIndex < LevelDatas[Globals.LevelIndex].EnemyWaves.Count && _enemyIndex < LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].Enemies.Count) { SetTimeSinceLastArcadeSpawn(LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].Enemies[_enemyIndex]); }
                            }
                            catch
                            {
                                // The error is logged rather than thrown, so Update carries on and
                                // the counter below still advances.
                                Debug.LogError($"Arcade Spawn error: LevelIndex {Globals.LevelIndex} WaveIndex {_waveIndex} ");
                            }
                        }
                        _arcadeEnemyIndex++;

                    }
                    else if (this.TimeSinceLastArcadeSpawn > 0)
                    {
                        // The cooldown only ticks on frames that already pass the interval test
                        // above. Until a spawn resets the timer, that is every frame.
                        this.TimeSinceLastArcadeSpawn -= Time.deltaTime;
                    }
                    else
                    {
                        // Reached when the wave has given its 11 enemies and the cooldown is over.
                        // The rest of the wave is dropped, and 4.5 seconds pass before the next
                        // one.
                        this._enemyIndex = 0;
                        this.TimeSinceLastArcadeSpawn = 4.5f;
                        this._waveIndex++;
                    }
                }
                else
                {
                    // Every wave of this level has been played, so arcade moves on to the next
                    // level's timetable and starts again at its first wave; past the last level
                    // it plays the last one again.
                    _enemyIndex = 0;
                    this._waveIndex = 0;
                    Globals.LevelIndex = Math.Min(Globals.LevelIndex + 1, LevelDatas.Count - 1);
                }
            }

        }

        //Level fertig

        if (Globals.GameMode != GameManager.GameModes.Arcade)
        {
            // A level outside arcade ends by time at EndSeconds, 2 seconds later in the
            // side-scroller. Every frame that meets this starts another CompleteIn, and each one
            // checks the panel and Completed again after its wait.
            if (_elapsedTime > LevelDatas[Globals.LevelIndex].EndSeconds + (Globals.IsSideScroller ? 2 : 0)
                && GameManager.Instance.State != GameManager.States.MenuGame && GameManager.Instance.State == GameManager.States.Game && !Globals.MissionCompletedPanel.activeInHierarchy)
            {
                StartCoroutine(CompleteIn(3, false));
            }
        }

        // A level also ends early once every wave has spawned and no Enemy-tagged child is left,
        // except on boss levels. The first level waits 5 seconds and the others 4.
        if (Globals.GameMode != GameManager.GameModes.Arcade && this._waveIndex >= LevelDatas[Globals.LevelIndex].EnemyWaves.Count && GetEnemies() == 0 && !GameManager.Instance.IsBossLevel && !Globals.MissionCompletedPanel.activeInHierarchy)
        {
            if (Globals.LevelIndex == 0)
            {
                StartCoroutine(CompleteIn(5, false));
            }
            else
            {
                StartCoroutine(CompleteIn(4, false));
            }
        }
    }

    /// <summary>
    /// Sets the cooldown from the type of the enemy that comes next, since SpawnFromWave has
    /// already advanced the index. Type 100 waits 0.4 seconds, types 103, 203 and 204 wait 1
    /// second, and all others wait 0.5.
    /// </summary>
    private void SetTimeSinceLastArcadeSpawn(int enemyTypeIndex)
    {
        if (enemyTypeIndex == 100) { this.TimeSinceLastArcadeSpawn = 0.4f; return; }
        if (enemyTypeIndex == 103 || enemyTypeIndex == 203 || enemyTypeIndex == 204) { this.TimeSinceLastArcadeSpawn = 1f; return; }
        this.TimeSinceLastArcadeSpawn = 0.5f;
        return;
    }


    /// <summary>
    /// After the wait it calls MissionCompleted, provided the game is not already completed. Either
    /// doIt is set, or the panel is still hidden and at least one player's PlayerControl reports
    /// not dead. With doIt, the panel and player tests are skipped.
    /// </summary>
    public IEnumerator CompleteIn(int seconds, bool doIt)
    {
        yield return new WaitForSeconds(seconds);
        if (!Globals.MissionCompletedPanel.activeInHierarchy | doIt)
        {
            if (doIt || (Globals.Player != null && Globals.Player.GetComponent<PlayerControl>() != null && !Globals.Player.GetComponent<PlayerControl>().IsDead) || (Globals.Player2 != null && Globals.Player2.GetComponent<PlayerControl>() != null && !Globals.Player2.GetComponent<PlayerControl>().IsDead))
            {
                if (!GameManager.Instance.Completed)
                {
                    GameManager.Instance.MissionCompleted();
                }
            }
        }
    }

    /// <summary>
    /// Counts only direct children tagged Enemy. Objects parented elsewhere, such as a glow field
    /// given another parent, or nested deeper, are not counted.
    /// </summary>
    private int GetEnemies()
    {
        int i = 0;

        foreach (Transform child in transform)
        {
            if (child.CompareTag("Enemy"))
            {
                i++;
            }
        }
        return i;
    }

    /// <summary>
    /// Spawns the enemy at (_waveIndex, _enemyIndex) and returns it, or null when the spawn is
    /// grouped or delayed. Numbers below 100 are StaticEnemies prefabs with per-number placement.
    /// Numbers 100 and above go through EnemyCreator. Every path ends by advancing the indices.
    /// </summary>
    private GameObject SpawnFromWave(Patterns pattern)
    {
        GameObject spawned = null;

        float posX = 0;
        bool noXMove;


        _timeSinceLastSpawn = 0;
        // The x position comes from the indices before they move, and noXMove is later passed to
        // each controller's Init.
        posX = GetSpawnPosX(pattern, out noXMove);

        int number = LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].Enemies[_enemyIndex];

        // This type also moves the first landscape child: to height 40 in the side-scroller, and
        // 25 units higher on each such spawn top-down.
        if (number == 34)
        {
            if (Globals.IsSideScroller)
            {
                SpaceManager.instance.Landscape.transform.GetChild(0).transform.position = new Vector3(SpaceManager.instance.Landscape.transform.GetChild(0).transform.position.x, 40, SpaceManager.instance.Landscape.transform.GetChild(0).transform.position.z);
            }
            else
            {
                SpaceManager.instance.Landscape.transform.GetChild(0).transform.position += Vector3.up * 25;
            }
        }

        if (number < 100)
        {
            Quaternion spawnQ = Quaternion.identity;

            // Types 15 to 20 spawn turned 180 degrees about x and z.
            if (number >= 15 && number < 21)
            {
                spawnQ = Quaternion.Euler(180, 0, 180);
            }

            // These types spawn a 60-object glow field and leave spawned null, so the per-type
            // setup and the Init below are skipped.
            if (number == 46 || number == 47 || number == 48)
            {
                InstantiateGlowField(null);
            }
            else if (number == 59 || number == 60 || number == 61 || number == 62)
            {
                // Type 59 streams 24 objects and types 60 to 62 stream 48, one per frame, through
                // the coroutine.
                StartCoroutine(InstantiateSwarmSteer(number == 59 ? 24 : 48, number));
            }
            else if (number == 35)
            {
                float f = 3;
                if (Globals.IsSideScroller) f = 2.2f;

                // Type 35 is a seven-step column. In VForm, the first enemy sits at posX and each
                // later step adds a mirrored pair at ±i * f, 4 units further forward. That makes
                // 13 enemies, and the six extra index steps plus the final one use up 7 wave
                // entries.
                for (int i = 0; i < 7; i++)
                {
                    if (pattern == Patterns.VForm)
                    {
                        float h = 8;
                        if (!Globals.IsSideScroller) h = 0;

                        if (i == 0)
                        {
                            spawned = Instantiate(StaticEnemies[number], GetSpawnPos(posX, 0, false) + i * Vector3.forward * 4f + Vector3.up * h, spawnQ, transform);
                        }
                        else
                        {
                            // Example with f = 3: the pairs sit at x = ±3, ±6 and so on up to ±18,
                            // before the x clamp.
                            posX = i * f;
                            spawned = Instantiate(StaticEnemies[number], GetSpawnPos(posX, 0, false) + i * Vector3.forward * 4f + Vector3.up * h, spawnQ, transform);
                            _enemyIndex++;
                            posX = -i * f;
                            Instantiate(StaticEnemies[number], GetSpawnPos(posX, 0, true) + i * Vector3.forward * 4f + Vector3.up * h, spawnQ, transform).GetComponent<EnemyController>().Init(noXMove, LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].FlightPatterns, number, i, true);
                        }
                    }
                    else
                    {
                        // Outside VForm the seven enemies share one x, posX / 8, and stand 5 units
                        // apart.
                        spawned = Instantiate(StaticEnemies[number], GetSpawnPos(posX / 8, 0, false) + i * Vector3.forward * 5f, spawnQ, transform);
                    }
                    spawned.GetComponent<EnemyController>().Init(noXMove, LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].FlightPatterns, number, i, true);
                }
            }
            else if (number == 65)
            {
                // Reads the previous planet's entry, so this type needs LevelIndex of at least 1.
                // It spawns only when that LootFactor is under 0.8, or when a player exists and
                // the rating exceeds LevelIndex * 10.
                if (Globals.Players[0].Planets[Globals.LevelIndex - 1].LootFactor < 0.8f ||
                    (Globals.Player != null && Globals.Players[0].Rating > Globals.LevelIndex * 10))
                {
                    // Example: LootFactor 0.5 gives 9 - 5 = 4. Rating 100 at level 2 adds min(4,
                    // max(1, 100 / 20 - 2)) = 3. With Difficulty 1 the loop runs 7 - 1 + 1 = 7
                    // times.
                    int totalAmount = Math.Max(1, (int)(9 - Globals.Players[0].Planets[Globals.LevelIndex - 1].LootFactor * 10));


                    if (Globals.Player != null && Globals.Players[0].Rating > Globals.LevelIndex * 10)
                    {
                        totalAmount += Math.Min(4, Math.Max(1, (int)Globals.Players[0].Rating / 20 - Globals.LevelIndex));
                    }


                    for (int i = 0; i < totalAmount - 1 + Globals.Difficulty; i++)
                    {
                        if (Globals.IsSideScroller)
                        {
                            // Each enemy starts 0.5 seconds after the one before it and is turned
                            // to face a point just off the centre.
                            StartCoroutine(InstantiateAfterSeconds(i * 0.5f, StaticEnemies[number], spawnQ, transform, -Vector3.right * 4, number));
                        }
                        else
                        {
                            StartCoroutine(InstantiateAfterSeconds(i * 0.5f, StaticEnemies[number], spawnQ, transform, -Vector3.forward * 4, number));
                        }
                    }
                }
            }
            else
            {
                // Every other type below 100 spawns once at the clamped spawn point.
                spawned = Instantiate(StaticEnemies[number], GetSpawnPos(posX, 0), spawnQ, transform);
            }


            //Spezielle Enemies

            if (number >= 15 && number < 21)
            {
                // Type 19 is set up as a boss: scale 8, energy 80 and IsBoss, which the arcade
                // cooldown checks. Type 15 is small and returns.
                if (number == 19)
                {
                    if (Globals.IsSideScroller)
                    {
                        spawned.transform.position = new Vector3(0, spawned.transform.position.y, Globals.XMax + 1);
                    }
                    else
                    {
                        spawned.transform.position = new Vector3(0, spawned.transform.position.y - 16, spawned.transform.position.z);
                    }
                    spawned.transform.localScale = new Vector3(8, 8, 8);
                    spawned.GetComponent<SFB_DemoBomberBug>().Energy = 80;
                    spawned.GetComponent<SFB_DemoBomberBug>().IsBoss = true;
                }
                else if (number == 15)
                {
                    spawned.transform.position += Vector3.up;
                    spawned.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    spawned.GetComponent<SFB_DemoBomberBug>().Energy = 2;
                    spawned.GetComponent<SFB_DemoBomberBug>().DoReturn = true;
                }
                else
                {
                    if (!Globals.IsSideScroller)
                    {
                        spawned.transform.position -= Vector3.up * 0.5f;
                    }
                    // Types 16, 17, 18 and 20 grow with the number: 2 + (n - 15) / 4, so 17 gets
                    // scale 2.5 and material variant 2.
                    spawned.transform.localScale = new Vector3(2 + (number - 15) / 4f, 2 + (number - 15) / 4f, 2 + (number - 15) / 4f);
                    spawned.GetComponent<SFB_DemoBomberBug>().UpdateBodyMaterial(number - 15);
                }
                // Init takes the current _firstBug before it is set true, so only the first bug
                // gets false.
                spawned.GetComponent<SFB_DemoBomberBug>().Init(number, _firstBug);
                this._firstBug = true;
                spawned.transform.localPosition += Vector3.forward * 3;
            }
            else if (number < 15)
            {
                // Asteroids receive the wave's x offset along with their type.
                spawned.GetComponent<AsteroidController>().Init(LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].XVersatz, number);
                spawned.transform.position -= Vector3.up * 0.6f;
            }
            else if (number == 21)
            {
                spawned.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                spawned.transform.position -= Vector3.up * 0.75f;
            }
            else if (number == 22)
            {
                spawned.transform.localPosition += Vector3.up * 5;
                spawned.GetComponent<SpacewormController>().Init(true);
            }
            else if (number == 31)
            {
                spawned.transform.position += Vector3.up;
                spawned.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            }
            else if (number == 27 || number == 29 || number == 30)
            {
                spawned.transform.position += Vector3.up;
                spawned.transform.localScale = new Vector3(50, 50, 50);
            }
            else if (number == 32)
            {
                spawned.transform.position += Vector3.up;
                spawned.transform.localScale = new Vector3(3.6f, 3.6f, 3.6f);
            }
            else if (number == 34)
            {
                spawned.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                spawned.transform.position = new Vector3(0, -5, spawned.transform.position.z);
                spawned.transform.rotation = Quaternion.Euler(0, 180, 0);
            }
            else if (number == 36)
            {
                // Types 36 to 41 are centred at x 0 top-down. In the side-scroller they keep their
                // height and sit at the far edge XMax + 1.
                if (Globals.IsSideScroller)
                {
                    spawned.transform.position = new Vector3(0, spawned.transform.position.y, Globals.XMax + 1);
                }
                else
                {
                    spawned.transform.position = new Vector3(0, spawned.transform.position.y, spawned.transform.position.z);
                }
                spawned.transform.rotation = Quaternion.Euler(0, 90, 0);
            }
            else if (number == 37)
            {
                if (Globals.IsSideScroller)
                {
                    spawned.transform.position = new Vector3(0, spawned.transform.position.y, Globals.XMax + 1);
                }
                else
                {
                    spawned.transform.position = new Vector3(0, spawned.transform.position.y, spawned.transform.position.z);
                }
                spawned.transform.localScale = Vector3.one * 2.5f;
            }
            else if (number >= 38 && number <= 41)
            {
                if (Globals.IsSideScroller)
                {
                    spawned.transform.position = new Vector3(0, spawned.transform.position.y, Globals.XMax + 1);
                }
                else
                {
                    spawned.transform.position = new Vector3(0, spawned.transform.position.y, spawned.transform.position.z);
                }

                if (number > 38)
                {
                    if (number != 39)
                    {
                        spawned.transform.rotation = Quaternion.Euler(0, 90, 0);
                    }
                    spawned.transform.localScale = Vector3.one * 0.3f;
                }
                else
                {
                    spawned.transform.localScale = Vector3.one * 0.4f;
                }
            }
            else if (number == 53)
            {

            }
            else if (number == 54)
            {
                spawned.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            }
            else if (number == 55)
            {
                spawned.transform.localScale = new Vector3(2, 2, 2);
                // In the side-scroller, spawns within 4 units of the top are lowered by 2.
                if (Globals.IsSideScroller && spawned.transform.position.y >= Globals.ZMax - 4)
                {
                    spawned.transform.position -= Vector3.up * 2f;
                }
            }
            else if (number == 56)
            {
                spawned.transform.localScale = new Vector3(3, 3, 3);
                if (Globals.IsSideScroller && spawned.transform.position.y >= Globals.ZMax - 4)
                {
                    spawned.transform.position -= Vector3.up * 2f;
                }
            }
            else if (number == 57)
            {
                if (Globals.IsSideScroller)
                {
                    spawned.transform.rotation = Quaternion.Euler(0, 180, 90);
                }
            }
            else if (number == 64)
            {
                spawned.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            }

            // Setup common to all enemy types. An EnemyController gets the wave's flight patterns.
            // Otherwise an EnemyMineController, if present, gets only the number.
            if (spawned != null)
            {
                EnemyController e = spawned.GetComponent<EnemyController>();
                if (e != null)
                {
                    e.Init(noXMove, LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].FlightPatterns, number);
                }
                else
                {
                    EnemyMineController m = spawned.GetComponent<EnemyMineController>();
                    if (m != null)
                    {
                        m.Init(number);
                    }
                }
            }
        }
        else
        {
            int type = 0;
            // Ship kind for EnemyCreator: 300 and above is 2, 200 to 219 is 1, and the rest is 0,
            // including 220 to 299. So 215 gives 1 and 250 gives 0.
            if (number >= 300) { type = 2; }
            else if (number >= 200 && number < 220) { type = 1; }

            spawned = EnemyCreator.instance.InitEnemyShip(type, number, true, transform);

            if (number == 100)
            {
                // Ship types spawn 1.25 above the plane. Types 200 and 210 spawn on the plane, and
                // types 107 and 300 spawn centred at x 0.
                spawned.transform.position = GetSpawnPos(CheckXPos(posX), 1.25f);
            }
            else if (number == 107)
            {
                spawned.transform.localScale = new Vector3(4, 4, 4);
                spawned.transform.position = GetSpawnPos(0, 1.25f);
            }
            else if (number == 300)
            {
                spawned.transform.localScale = new Vector3(.6f, .6f, .6f);
                spawned.transform.position = GetSpawnPos(0, 1.25f);
            }
            else if (number == 200 || number == 210)
            {
                spawned.transform.position = GetSpawnPos(CheckXPos(posX), 0);
            }
            else
            {
                spawned.transform.position = GetSpawnPos(CheckXPos(posX), 1.25f);
            }

            if (number >= 210 && number < 220)
            {
                // Types 210 to 219 grow a further 25 percent on top of the scale set above.
                spawned.transform.localScale *= 1.25f;
            }

            EnemyController e = spawned.GetComponent<EnemyController>();
            if (e != null)
            {
                e.Init(noXMove, LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].FlightPatterns, number);
            }
        }


        // Moving past the last enemy wraps to the next wave. This is how Story mode steps through
        // the waves and how the end-of-level test sees them all used.
        _enemyIndex++;
        if (_enemyIndex >= LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].Enemies.Count)
        {
            _enemyIndex = 0;
            _waveIndex++;
        }

        return spawned;
    }

    /// <summary>
    /// Spawns one enemy after a delay, just outside a chosen edge, aimed at lookAt. The edge comes
    /// from RandomGameplay or from LinearXPos, read with the indices current after the wait.
    /// </summary>
    private IEnumerator InstantiateAfterSeconds(float seconds, GameObject enemyPrefab, Quaternion spawnQ, Transform transform, Vector3 lookAt, int enemyTypeIndex)
    {
        // Taken before the wait, while _waveIndex is still the spawning wave.
        FlightPattern[] flightPatterns = LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].FlightPatterns;
        yield return new WaitForSeconds(seconds);

        int direction = 0;
        float x = 0;
        float z = 0;

        _roundwinderIndex++;

        if (Globals.Players.Count > 0 && Globals.Players[0].RandomGameplay)
        {
            direction = UnityEngine.Random.Range(0, 4);
        }
        else
        {
            // The cast keeps the sign, so negative offsets give negative remainders that fall
            // through to the last branch. For example, -5 % 4 = -1 picks the right edge top-down.
            direction = (int)LinearXPos[(_waveIndex + _enemyIndex + _roundwinderIndex) % LinearXPos.Count] % 4;
        }

        if (!Globals.IsSideScroller)
        {
            // Top-down: 0 is beyond the top, 1 below the bottom, 2 left of the left edge and
            // anything else right of the right edge, each 3 units out.
            if (direction == 0)
            {
                x = UnityEngine.Random.Range(-Globals.XMax, Globals.XMax);
                z = Globals.ZMax + 3;
            }
            else if (direction == 1)
            {
                x = UnityEngine.Random.Range(-Globals.XMax, Globals.XMax);
                z = -Globals.ZMax - 3;
            }
            else if (direction == 2)
            {
                z = UnityEngine.Random.Range(-Globals.ZMax, Globals.ZMax);
                x = -Globals.XMax - 3;
            }
            else
            {
                z = UnityEngine.Random.Range(-Globals.ZMax, Globals.ZMax);
                x = Globals.XMax + 3;
            }
        }
        else
        {
            if (direction == 0)
            {
                z = UnityEngine.Random.Range(-Globals.XMax, Globals.XMax);
                x = Globals.ZMax + 3;
            }
            else if (direction == 1 && Globals.LevelIndex != 3 && Globals.LevelIndex != 9)
            {
                z = UnityEngine.Random.Range(-Globals.XMax, Globals.XMax);
                x = -Globals.ZMax - 3;
            }
            else if (direction == 2)
            {
                x = UnityEngine.Random.Range(-Globals.ZMax, Globals.ZMax);
                z = -Globals.XMax - 3;
            }
            else
            {
                x = UnityEngine.Random.Range(-Globals.ZMax, Globals.ZMax);
                z = Globals.XMax + 3;
            }
        }

        Vector3 position;

        if (Globals.IsSideScroller)
        {
            position = new Vector3(0, x, z);
        }
        else
        {
            position = new Vector3(x, 0, z);
        }

        GameObject spawned = Instantiate(enemyPrefab, position, spawnQ, this.transform);
        spawned.transform.LookAt(lookAt);
        // Init gets the flight patterns taken before the wait, not those of the wave current when
        // it runs.
        spawned.GetComponent<EnemyController>().Init(false, flightPatterns, enemyTypeIndex);
    }

    /// <summary>
    /// Returns the spawn x for the next enemy and sets noXMove for the vertical line patterns. With
    /// RandomGameplay it is uniform within ±0.9 XMax, and otherwise it depends on the pattern.
    /// Patterns without a case give 0.
    /// </summary>
    private float GetSpawnPosX(Patterns pattern, out bool noXMove)
    {
        float posX = 0;
        noXMove = false;

        if (Globals.Players.Count > 0 && Globals.Players[0].RandomGameplay)
        {
            posX = UnityEngine.Random.Range(-Globals.XMax * 0.9f, Globals.XMax * 0.9f);
        }
        else
        {
            if (pattern == Patterns.Linear)
            {
                // Example: wave 1, enemy 2 reads LinearXPos[3] = 24, plus the wave's XVersatz.
                posX = LinearXPos[(_waveIndex + _enemyIndex) % LinearXPos.Count] + LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].XVersatz;
            }
            else if (pattern == Patterns.LineVerticalLeft)
            {
                noXMove = true;
                // Waves come in pairs that share a column: waves 0 and 1 both use LinearXPos[0]
                // for Left, and LinearXPos[1] for Right.
                if (_waveIndex % 2 == 0)
                {
                    posX = LinearXPos[_waveIndex] + LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].XVersatz;
                }
                else
                {
                    posX = LinearXPos[_waveIndex - 1] + LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].XVersatz;
                }
            }
            else if (pattern == Patterns.LineVerticalRight)
            {
                noXMove = true;
                if (_waveIndex % 2 == 0)
                {
                    posX = LinearXPos[_waveIndex + 1] + LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].XVersatz;
                }
                else
                {
                    posX = LinearXPos[_waveIndex] + LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].XVersatz;
                }
            }
            else if (pattern == Patterns.VForm)
            {
                // Alternates sides with growing spread: enemies 0, 1, 2 and 3 give 0, -3, 6 and
                // -9.
                if (_enemyIndex % 2 == 0)
                {
                    posX = _enemyIndex * 3;
                }
                else
                {
                    posX = -_enemyIndex * 3;
                }

            }
            else if (pattern == Patterns.Swarm)
            {
                // The centre moves only when the previous spawn used another pattern. Each swarm
                // enemy then jitters by ±5 percent of XMax around it.
                if (this._lastPattern != pattern)
                {
                    if (Globals.Players != null && Globals.Players.Count > 0 && Globals.Players[0].RandomGameplay)
                    {
                        this._lastSwarmX = UnityEngine.Random.Range(-Globals.XMax * 0.8f, Globals.XMax * 0.8f);
                    }
                    else
                    {
                        this._lastSwarmX = LinearXPos[(_waveIndex + _enemyIndex) % LinearXPos.Count] + LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].XVersatz;
                    }
                }
                posX = this._lastSwarmX + UnityEngine.Random.Range(-Globals.XMax * 0.05f, Globals.XMax * 0.05f);
            }
            else if (pattern == Patterns.LineHorizontal)
            {
                // Steps 3 units from -15, so enemies 0 to 9 give -15 to 12, and enemy 10 starts
                // again at -15.
                posX = -15 + (this._enemyIndex * 3 % 30);
            }
            else if (pattern == Patterns.DoubleLineHorizontal)
            {
                // The modulo binds before the addition: (i * 6) % 30 gives -15, -9, -3, 3 and 9
                // for the first five, then repeats.
                posX = -15 + this._enemyIndex * 6 % 30;
            }
            // Only set in the non-random branch, so RandomGameplay leaves the last pattern
            // unchanged.
            this._lastPattern = pattern;
        }

        return posX;
    }

    /// <summary>
    /// Picks a point by whole seconds, e.g. 9.7 gives index 1, (7, 11). It pulls that point 3 units
    /// inside XMax and 5 inside ZMax, so ZMax 12 turns 11 into 7. lifeTime must not be negative, or
    /// the remainder would index outside the list.
    /// </summary>
    internal Vector3 GetLinearXYPos(float lifeTime)
    {
        Vector2 vector = LinearXYPos[((int)lifeTime) % LinearXYPos.Count];
        if (vector.x > Globals.XMax - 3)
        {
            vector.x = Globals.XMax - 3;
        }
        else if (vector.x < -Globals.XMax + 3)
        {
            vector.x = -Globals.XMax + 3;
        }

        if (vector.y > Globals.ZMax - 5)
        {
            vector.y = Globals.ZMax - 5;
        }
        else if (vector.y < -Globals.ZMax + 5)
        {
            vector.y = -Globals.ZMax + 5;
        }

        if (Globals.IsSideScroller)
        {
            return new Vector3(0, vector.x, vector.y);
        }
        else
        {
            return new Vector3(vector.x, 0, vector.y);
        }
    }

    /// <summary>
    /// Spawn point on the far edge, at depth XMax + 1 in both views. In the side-scroller posX
    /// becomes the height, and upPlus only sets the top-down height. With checkPos, the
    /// side-scroller point steps up 1 unit while a radius-2 sphere overlaps a collider and y is
    /// below 10, then returns to 3 units inside ±ZMax.
    /// </summary>
    private Vector3 GetSpawnPos(float posX, float upPlus, bool checkPos = true)
    {
        if (Globals.IsSideScroller)
        {
            var pos = new Vector3(0, CheckZPos(posX), Globals.XMax + 1);
            if (checkPos)
            {
                while (Physics.CheckSphere(pos, 2) && pos.y < 10)
                {
                    pos += Vector3.up;
                }
                while (pos.y > Globals.ZMax - 3)
                {
                    pos -= Vector3.up;
                }
                while (pos.y < -Globals.ZMax + 3)
                {
                    pos += Vector3.up;
                }
            }
            return pos;
        }
        else
        {
            // Top-down, x is clamped by CheckXPos first, then kept 1 unit inside ±XMax in 1.5-unit
            // steps.
            var pos = new Vector3(CheckXPos(posX), upPlus, Globals.XMax + 1);
            if (checkPos)
            {
                while (pos.x > Globals.XMax - 1)
                {
                    pos -= Vector3.right * 1.5f;
                }
                while (pos.x < -Globals.XMax + 1)
                {
                    pos += Vector3.right * 1.5f;
                }
            }
            return pos;
        }
    }

    /// <summary>
    /// Clamps x to 5 units inside ±XMax. With XMax 20, 24 becomes 15 and -18 becomes -15.
    /// </summary>
    private float CheckXPos(float x)
    {
        if (x > Globals.XMax - 5)
        {
            x = Globals.XMax - 5;
        }
        else if (x < -Globals.XMax + 5)
        {
            x = -Globals.XMax + 5;
        }
        return x;
    }

    /// <summary>
    /// Clamps a height to 4 units inside ±ZMax; GetSpawnPos uses it for side-scroller heights.
    /// </summary>
    private float CheckZPos(float z)
    {
        if (z > Globals.ZMax - 4)
        {
            z = Globals.ZMax - 4;
        }
        else if (z < -Globals.ZMax + 4)
        {
            z = -Globals.ZMax + 4;
        }
        return z;
    }

    /// <summary>
    /// Prepares a new level: difficulty factor, counters, special key enemy and first-level props.
    /// An exception is logged, not thrown, and the steps after it are skipped.
    /// </summary>
    internal void StartNewLevel(bool isMenu)
    {
        try
        {
            this._warpInitialized = false;
            if (Globals.Players.Count == 2)
            {
                // Example at Difficulty 2: two players get 1.25 + 1.2 = 2.45, and a single player
                // gets 1 + 1 = 2.
                Globals.DifficultyFactor = 1.25f + (Globals.Difficulty * 0.6f);
            }
            else
            {
                Globals.DifficultyFactor = 1f + (Globals.Difficulty * 0.5f);
            }

            _waveIndex = 0;
            ItemIndex = 0;
            _enemyIndex = 0;
            this._roundwinderIndex = 0;
            this._arcadeEnemyIndex = 0;
            this._timeSinceLastSpawn = float.MaxValue;
            this.TimeSinceLastArcadeSpawn = 0;
            _elapsedTime = 0;
            // An out-of-range level is pulled back to the last one and reported before any
            // LevelDatas lookup.
            if (Globals.LevelIndex > LevelDatas.Count - 1) { Globals.LevelIndex = LevelDatas.Count - 1; Debug.LogError("LevelIndex not found in Leveldata!"); }
            this.IsProtoSpawned = false;

            if (Globals.Players.Count > 0 && Globals.Players[0].RandomGameplay)
            {
                // With RandomGameplay, any enemy from 0 up to but not including the level's total
                // across all waves can be the special key enemy. Otherwise the level data sets it.
                Globals.SpecialKeyEnemyBornIndex = UnityEngine.Random.Range(0, LevelDatas[Globals.LevelIndex].EnemyWaves.Sum(x => x.Enemies.Count));
            }
            else
            {
                Globals.SpecialKeyEnemyBornIndex = LevelDatas[Globals.LevelIndex].SpecialKeyEnemyBornIndex;
            }

            Globals.EnemyCountBorn = 0;
            Globals.EnemyDestroyed = 0;
            Globals.ItemsCollected = 0;
            Globals.PlayerHasShot = false;

            // The first level, outside the menu, gets one large and three small transporter props;
            // the side-scroller places them lower.
            if (Globals.LevelIndex == 0 && !isMenu)
            {
                if (Globals.IsSideScroller)
                {
                    Instantiate(HumanTransporter, new Vector3(0, -18, 72), Quaternion.Euler(-90, -90, 0), transform);
                    Instantiate(HumanTransporterLittle, new Vector3(-21, -12, 48), Quaternion.Euler(-90, -90, 0), transform);
                    Instantiate(HumanTransporterLittle, new Vector3(26, -12, 32), Quaternion.Euler(-90, -90, 0), transform);
                    Instantiate(HumanTransporterLittle, new Vector3(18, -12, 24), Quaternion.Euler(-90, -90, 0), transform);
                }
                else
                {
                    Instantiate(HumanTransporter, new Vector3(0, -14, 72), Quaternion.Euler(-90, -90, 0), transform);
                    Instantiate(HumanTransporterLittle, new Vector3(-21, -10, 48), Quaternion.Euler(-90, -90, 0), transform);
                    Instantiate(HumanTransporterLittle, new Vector3(26, -10, 32), Quaternion.Euler(-90, -90, 0), transform);
                    Instantiate(HumanTransporterLittle, new Vector3(18, -10, 24), Quaternion.Euler(-90, -90, 0), transform);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError($"Error in StartNewLevel: {ex}");
        }
    }

    /// <summary>
    /// Drops 60 objects, drawn from StaticEnemies 47 to 49, at one spawn point. Each object is
    /// offset more than the last, in proportion to i / 10. Top-down they spread sideways by ±3.3
    /// and forward by 0.5 to 3 times that, so i = 50 can sit 16.5 units to the side. The
    /// side-scroller spreads them only right and up.
    /// </summary>
    public void InstantiateGlowField(Transform parent)
    {
        Vector3 position = GetSpawnPos(0, 0, true);
        for (int i = 0; i < 60; i++)
        {
            int index = UnityEngine.Random.Range(47, 50);
            GameObject glow = Instantiate(StaticEnemies[index], position, Quaternion.identity, parent != null ? parent : transform);
            glow.GetComponent<Asteroid>().IsSideScroller = Globals.IsSideScroller;
            if (Globals.IsSideScroller)
            {
                glow.transform.position = position + Vector3.right * UnityEngine.Random.Range(0.6f, 3) * i / 10 + Vector3.up * UnityEngine.Random.Range(0.6f, 3) * i / 10;
            }
            else
            {
                glow.transform.position = position + Vector3.right * UnityEngine.Random.Range(-3.3f, 3.3f) * i / 10 + Vector3.forward * UnityEngine.Random.Range(0.5f, 3f) * i / 10;
            }
        }
    }

    /// <summary>
    /// Creates one object per frame, waiting for end of frame each time, from StaticEnemies[index]
    /// or [index + 1], with random rotation. The side-scroller spreads them forward and up as i
    /// grows. Top-down they sit 30 units ahead, with sideways spread of ±6 * i / 4.
    /// </summary>
    public IEnumerator InstantiateSwarmSteer(int howMany, int index)
    {
        Vector3 position = GetSpawnPos(0, 0, true);
        // Taken before the first frame passes, while _waveIndex is still the spawning wave.
        FlightPattern[] flightPatterns = LevelDatas[Globals.LevelIndex].EnemyWaves[_waveIndex].FlightPatterns;

        for (int i = 0; i < howMany; i++)
        {
            yield return new WaitForEndOfFrame(); 

            int index2 = UnityEngine.Random.Range(index, index + 2);
            GameObject glow = Instantiate(StaticEnemies[index2], position, UnityEngine.Random.rotation, transform);
            if (Globals.IsSideScroller)
            {
                glow.transform.position = position + Vector3.forward * UnityEngine.Random.Range(0f, 20f) * i / 3 + Vector3.up * UnityEngine.Random.Range(0.6f, 4) * i / 8;
                glow.GetComponent<EnemyController>().Init(false, flightPatterns, index2, i, true);
            }
            else
            {
                glow.transform.position = position + Vector3.right * UnityEngine.Random.Range(-6f, 6f) * i / 4 + Vector3.forward * (30f + UnityEngine.Random.Range(-4f, 8f) * i / 4);
                glow.GetComponent<EnemyController>().Init(false, flightPatterns, index2, i, true);
            }
        }
    }

    /// <summary>
    /// Spawns a prefab at a given position and rotation and starts it with the given flight
    /// patterns. It adds extra parts to types 43 and 42.
    /// </summary>
    public void InstantiateStaticEnemy(int enemyTypeIndex, Vector3 position, Vector3 rotationEuler, FlightPattern[] flightPatterns)
    {
        GameObject spawned = Instantiate(StaticEnemies[enemyTypeIndex], position, Quaternion.Euler(rotationEuler), transform);
        spawned.GetComponent<EnemyController>().Init(false, flightPatterns, enemyTypeIndex);
        if (enemyTypeIndex == 43)
        {
            spawned.transform.localScale = Vector3.one * 64;
            // The sphere's start position is replaced by the localPosition set two lines below. It
            // keeps 1/400 scale under the parent's 64.
            GameObject sphere = Instantiate(StaticEnemies[44], Vector3.up * 1 / 0.051f, Quaternion.Euler(rotationEuler), spawned.transform);
            sphere.transform.localScale = Vector3.one / 400;
            sphere.transform.localPosition = Vector3.up * 0.016f;
        }
        if (enemyTypeIndex == 42)
        {
            spawned.transform.localScale = Vector3.one * 52;
            // Twelve metal items in a 3-by-4 local grid 0.1 apart, which becomes 5.2 world units
            // under scale 52. For example, i = 7 gives width 1 and height 2, so (0.1, 0.1, 0.2).
            for (int i = 0; i < 12; i++)
            {
                int width = i % 3;
                int height = i / 3;
                Vector3 pos = new Vector3(width / 100f * 10, 1 / 100f * 10, height / 100f * 10);
                GameObject ring = Instantiate(ItemMetal, pos, Quaternion.identity, spawned.transform);
                ring.GetComponent<ItemController>().SetAttached();
                ring.transform.localPosition = pos;
                ring.transform.localScale = Vector3.one * 2;
            }
        }
    }

    /// <summary>
    /// Gives an arcade ship-part item its id from ArcadeItems. It then attaches a model from the
    /// first entry of whichever PlayerCreator list contains that id, checked as bodies, left wings,
    /// engines, then small weapons. It does nothing once ItemIndex runs past the list, and runs
    /// once per player, attaching a model each time.
    /// </summary>
    private void ReplaceShipPartItem(GameObject item)
    {
        if (this.ItemIndex < this.ArcadeItems.Count)
        {
            int id = this.ArcadeItems[this.ItemIndex];
            item.GetComponent<ItemController>().Id = id;
            for (int i = 0; i < Globals.Players.Count; i++)
            {
                if (PlayerCreator.instance.Bodies.Exists(x => x.ID == id))
                {
                    GameObject go = Instantiate(PlayerCreator.instance.Bodies[0].Part, Vector3.up * 4, Quaternion.identity, item.transform);
                    go.transform.localPosition = Vector3.right * 0.2f;
                    go.transform.localScale = Vector3.one * 0.6f;
                }
                else if (PlayerCreator.instance.WingsLeft.Exists(x => x.ID == id))
                {
                    GameObject go = Instantiate(PlayerCreator.instance.WingsLeft[0].Part, Vector3.up * 4, Quaternion.identity, item.transform);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one * 0.6f;
                }
                else if (PlayerCreator.instance.Engines.Exists(x => x.ID == id))
                {
                    GameObject go = Instantiate(PlayerCreator.instance.Engines[0].Part, Vector3.up * 4, Quaternion.identity, item.transform);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one * 0.6f;
                }
                else if (PlayerCreator.instance.WeaponsSmall.Exists(x => x.ID == id))
                {
                    GameObject go = Instantiate(PlayerCreator.instance.WeaponsSmall[0].Part, Vector3.up * 4, Quaternion.identity, item.transform);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one * 0.6f;
                }
            }
        }
    }

    /// <summary>
    /// A number above 0 picks and activates the one-based tunnel and starts the 3-second warp in
    /// Update. 0 stops the warp and hides the current tunnel if there is one.
    /// </summary>
    internal void InitWarpTunnel(byte warpTunnel)
    {
        if (warpTunnel > 0)
        {
            this.WarpTunnel = WarpTunnels[warpTunnel - 1];
            this.WarpTunnels[warpTunnel - 1].SetActive(true);
            WarpTime = 3;
        }
        else
        {
            this.WarpTime = -1;
            if (this.WarpTunnel != null)
            {
                this.WarpTunnel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Spawns an item prefab at the far edge, with posX clamped by CheckXPos, or returns null for a
    /// null prefab. Top-down it sits at y -2 and depth ZMax + 1. The side-scroller uses the clamped
    /// value as height, at depth XMax + 1.
    /// </summary>
    private GameObject SpawnItem(float posX, GameObject item)
    {
        if (item != null)
        {
            if (Globals.IsSideScroller)
            {
                return Instantiate(item, new Vector3(0, CheckXPos(posX), Globals.XMax + 1), Quaternion.identity, transform);
            }
            else
            {
                return Instantiate(item, new Vector3(CheckXPos(posX), -2, Globals.ZMax + 1), Quaternion.identity, transform);
            }
        }
        return null;
    }
}
