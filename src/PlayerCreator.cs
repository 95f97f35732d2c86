/*
 * Builds player spaceships in Unity by instantiating part prefabs from inspector lists and
 * snapping each part onto its parent through named snap points. InitPlayerShip either assembles a
 * sidekick from parts picked at random and scaled to the level, or seeds a player's ship data in
 * Globals and then builds cockpit, body, steering engines, wings, afterburner and weapons from
 * that player's active part ids, registering them with the ship's EngineManager and WeaponManager.
 * The Attach methods share state with that flow: _playerIndex picks whose PartsActive list they
 * search, and AttachCockpit records _cockpitID and CockpitMaterial, which the weapon holder and
 * steering steps read afterwards. AddNewShipParts swaps or adds parts on a ship that is already
 * built, and the helpers map part ids to their category lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene singleton. Most members read the part lists through the static instance rather than this,
/// and these refer to the same object once Awake has removed any duplicate.
/// </summary>
public class PlayerCreator : MonoBehaviour
{
    /// <summary>
    /// Set by the first PlayerCreator to wake; later copies destroy their own GameObject.
    /// </summary>
    public static PlayerCreator instance;
    /// <summary>
    /// EmptyPlayerPrefab is the root of every ship. InitPlayerShip reads WeaponManager,
    /// EngineManager and Rigidbody from it, so the prefab must carry those components.
    /// SateliteOrbitalPlayerPrefab must carry a SateliteController.
    /// </summary>
    public GameObject EmptyPlayerPrefab, SateliteOrbitalPlayerPrefab;

    /// <summary>
    /// AddNewShipParts gives MaterialRusty to the wing weapon holders it adds.
    /// </summary>
    public Material MaterialRusty;
    public Material MaterialStandard;
    public Material MaterialShiny;

    /// <summary>
    /// Each attach step passes the parent, the new part, one name from this group and one from the
    /// group starting at SnapSteeringOnCockpit to Creatorhelper's position and rotation snap
    /// lookups.
    /// </summary>
    public string SnapWeaponSmallName;
    public string SnapWeaponBigName;
    public string SnapWeaponHolderName;
    /// <summary>
    /// AttachWeaponHolderToWing and AttachWeaponHolderBigToWing append the slot number to this
    /// name, so slot 2 asks for this name followed by "2".
    /// </summary>
    public string SnapWeaponHolderToWingName;
    public string SnapEngineName;
    public string SnapSteeringLeftName;
    public string SnapSteeringRightName;
    public string SnapCockpitName;
    public string SnapCockpitOnModule;
    public string SnapWingLeftName;
    public string SnapWingRightName;

    /// <summary>
    /// Second names of the snap pairs; for example, wings pair SnapWingLeftName or
    /// SnapWingRightName with SnapWingOnModule.
    /// </summary>
    public string SnapSteeringOnCockpit;
    public string SnapWeaponOnHolder;
    public string SnapWeaponOnBigHolder;
    public string SnapEngineOnModule;
    public string SnapWeaponHolderOnCockpit;
    public string SnapWeaponHolderOnWing;
    public string SnapWeaponBigHolderOnWing;
    public string SnapWingOnModule;
    /// <summary>
    /// AttachEquipment picks the right name for id 902 and the left name for every other id, each
    /// paired with SnapEquipmentonBody.
    /// </summary>
    public string SnapEquipmentLeftName;
    public string SnapEquipmentRightName;
    public string SnapEquipmentonBody;
    /// <summary>
    /// Snap pair used only by AttachAnimToEquipment to place the animated part on a piece of
    /// equipment.
    /// </summary>
    public string SnapFromAnimPart;
    public string SnapToAnimPart;
    
    /// <summary>
    /// WeaponHolderSmall is instantiated on the cockpit and for small wing slots, and
    /// WeaponHolderBig for big wing slots.
    /// </summary>
    public Globals.ShipPart WeaponHolderSmall;
    public Globals.ShipPart WeaponHolderBig;

    /// <summary>
    /// SetBlendShapes reads indices 0 to 3 for the cockpit and 4 and 5 for the body, so the list
    /// needs six entries. Each entry needs a SkinnedMeshRenderer with at least one blend shape.
    /// </summary>
    public List<GameObject> Stilts;
    /// <summary>
    /// Part catalogs. Each entry's ID is matched against a ship's PartsActive ids, and the Attach
    /// methods take the first entry in list order that matches.
    /// </summary>
    public List<Globals.ShipPart> Bodies;
    public List<Globals.ShipPartWeapon> WeaponsSmall;
    public List<Globals.ShipPartWeapon> WeaponsBig;
    public List<Globals.ShipPart> Engines;
    public List<Globals.ShipPart> SteeringsLeft;
    public List<Globals.ShipPart> SteeringsRight;
    public List<Globals.ShipPart> Cockpits;
    public List<Globals.ShipPart> WingsLeft;
    /// <summary>
    /// The sidekick path indexes WingsRight with the number it drew for WingsLeft, so WingsRight
    /// must hold an entry at every index that draw can produce.
    /// </summary>
    public List<Globals.ShipPart> WingsRight;
    /// <summary>
    /// Equipment for both sides is taken from this one list; only the snap name differs for id 902.
    /// </summary>
    public List<Globals.ShipPart> EquipmentLeft;
    /// <summary>
    /// AttachAnimToEquipment only ever instantiates the first entry.
    /// </summary>
    public List<Globals.ShipPart> AnimatedStuff;

    /// <summary>
    /// Player whose ship data the Attach methods search. InitPlayerShip sets it, and
    /// AddNewShipParts reuses whatever value the last build left.
    /// </summary>
    private int _playerIndex;
    /// <summary>
    /// Id of the cockpit that AttachCockpit placed last. GetShipPart(_cockpitID) supplies the
    /// cockpit weapon holder's material.
    /// </summary>
    private int _cockpitID;
    private bool _isSidekick;

    #region Init
    /// <summary>
    /// Set only when AttachCockpit matches a cockpit through PartsActive, and read by both steering
    /// attach methods as their material.
    /// </summary>
    private Material CockpitMaterial;
    /// <summary>
    /// Keeps one creator per scene: the first to wake becomes instance, and any later one destroys
    /// its GameObject.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
          instance = this;
        }
        else if(instance != this)
        {
          Destroy(gameObject);
        }
    }

    /// <summary>
    /// Returns a random index that shifts up by one every four levels, capped at max - 1. For
    /// example, LevelIndex 9 gives a base of 2; a roll of 1 gives 3, and with max 5 the result is
    /// min(3, 4) = 3. With max 2 every roll gives 1.
    /// </summary>
    int GetLevelRandom(int max)
    {
        int t = UnityEngine.Random.Range(0, 3);
        int index = Globals.LevelIndex / 4;
        return Mathf.Min(t + index, max - 1);
    }

    /// <summary>
    /// Builds one ship and returns its root GameObject, tagged "Player" throughout. On any
    /// exception it returns null.
    /// </summary>
    public GameObject InitPlayerShip(int playerIndex, bool weaponController, bool enableControls, bool shipMode = false, bool enableShields = false, bool enableThrusterLights = false)
    {
        // The parameters are read under other local names: weaponController as fullEquipped,
        // enableControls as ingame, shipMode as randomize, enableShields as isSidekick and
        // enableThrusterLights as expand. The rest of the method uses only these local names.
        bool fullEquipped = weaponController, ingame = enableControls, randomize = shipMode, isSidekick = enableShields, expand = enableThrusterLights;
        try
        {
            _playerIndex = playerIndex;
            _isSidekick = isSidekick;
            GameObject player;
            // Sidekick ship: picks each part with GetLevelRandom, writes nothing to
            // Globals.Players, and uses no PlayerData.
            if (isSidekick)
            {
                player = Instantiate(EmptyPlayerPrefab, Vector3.zero, Quaternion.identity, GalaxySpawner.Instance.transform);
                // A sidekick is built at 60% of the normal size.
                player.transform.localScale = Vector3.one * 0.6f;

                int cockpitrandom = GetLevelRandom(instance.Cockpits.Count);
                GameObject cockpitGO = Instantiate(instance.Cockpits[cockpitrandom].Part, Vector3.zero, Quaternion.identity,
                    player.transform);
                // Only the cockpit's rotation is snapped; its position stays where Instantiate
                // placed it.
                cockpitGO.transform.localRotation = Creatorhelper.GetRotationSnapAt(player.transform, cockpitGO.transform, SnapCockpitName, "no2ndsnap", instance.SnapCockpitOnModule);

                SetMaterial(cockpitGO, Cockpits[cockpitrandom].Material);
                Creatorhelper.AddCollider(cockpitGO, "Player");

                int moduleRandom = GetLevelRandom(instance.Bodies.Count);
                // The module is parented to the cockpit with no snap applied, unlike the wings and
                // engine below, which snap onto the module.
                GameObject moduleGO = Instantiate(instance.Bodies[moduleRandom].Part, Vector3.zero, Quaternion.identity,
                    cockpitGO.transform);
                SetMaterial(moduleGO, Bodies[moduleRandom].Material);
                Creatorhelper.AddCollider(moduleGO, "Player");

                int wingrandomleft = GetLevelRandom(instance.WingsLeft.Count);
                GameObject wingLeft = Instantiate(instance.WingsLeft[wingrandomleft].Part, Vector3.zero, Quaternion.identity,
                    moduleGO.transform);
                wingLeft.transform.localPosition = Creatorhelper.GetPositionSnapAt(moduleGO.transform, wingLeft.transform, SnapWingLeftName, "no2nd", SnapWingOnModule);
                wingLeft.transform.localRotation = Creatorhelper.GetRotationSnapAt(moduleGO.transform, wingLeft.transform, SnapWingLeftName, "no2nd", SnapWingOnModule);
                SetMaterial(wingLeft, WingsLeft[wingrandomleft].Material);
                Creatorhelper.AddCollider(wingLeft, "Player");

                // The same index as the left wing is used, so the two wings form a matching pair.
                GameObject wingRight = Instantiate(instance.WingsRight[wingrandomleft].Part, Vector3.zero, Quaternion.identity,
                    moduleGO.transform);
                wingRight.transform.localPosition = Creatorhelper.GetPositionSnapAt(moduleGO.transform, wingRight.transform, SnapWingRightName, "no2nd", SnapWingOnModule);
                wingRight.transform.localRotation = Creatorhelper.GetRotationSnapAt(moduleGO.transform, wingRight.transform, SnapWingRightName, "no2nd", SnapWingOnModule);
                SetMaterial(wingRight, WingsRight[wingrandomleft].Material);
                Creatorhelper.AddCollider(wingRight, "Player");

                int engineRandom = GetLevelRandom(instance.Engines.Count);
                GameObject leftEngineGO =
                    Instantiate(Engines[engineRandom].Part, Vector3.zero, Quaternion.identity, moduleGO.transform);
                leftEngineGO.transform.localPosition = Creatorhelper.GetPositionSnapAt(moduleGO.transform, leftEngineGO.transform, SnapEngineName, "no2ndsnap", SnapEngineOnModule);
                leftEngineGO.transform.localRotation = Creatorhelper.GetRotationSnapAt(moduleGO.transform, leftEngineGO.transform, SnapEngineName, "no2ndsnap", SnapEngineOnModule);
                SetMaterial(leftEngineGO, Engines[engineRandom].Material);
                Creatorhelper.AddCollider(leftEngineGO, "Player");

                int weaponsmall = GetLevelRandom(instance.WeaponsSmall.Count);

                // This branch never calls AttachCockpit, so the holder takes the material of the
                // cockpit whose id _cockpitID kept from an earlier build.
                GameObject weaponHolder = AttachWeaponHolder(cockpitGO, GetShipPart(_cockpitID).Material);

                GameObject weaponGO = Instantiate(instance.WeaponsSmall[weaponsmall].Part, Vector3.zero, Quaternion.identity,weaponHolder.transform);
                weaponGO.transform.localPosition = Creatorhelper.GetPositionSnapAt(weaponHolder.transform, weaponGO.transform, SnapWeaponSmallName, "no2ndsnap", SnapWeaponOnHolder);
                weaponGO.transform.localRotation = Creatorhelper.GetRotationSnapAt(weaponHolder.transform, weaponGO.transform, SnapWeaponSmallName, "no2ndsnap", SnapWeaponOnHolder);
                SetMaterial(weaponGO, WeaponsSmall[weaponsmall].Material);
                Creatorhelper.AddCollider(weaponGO, "Player");

                WeaponManager wm = player.GetComponent<WeaponManager>();
                // The small weapon fires at offset 0; the big weapons below use -20 and 20.
                wm.AddWeapon(weaponGO, WeaponsSmall[weaponsmall].WeaponType, false, instance.WeaponsSmall[weaponsmall].Damage,
                    instance.WeaponsSmall[weaponsmall].ID, 0, true);

                int weaponbig = GetLevelRandom(instance.WeaponsBig.Count);

                // The big weapon is the same model on both wings, mounted in holder slot 1 of each
                // wing. The holder takes the wing's renderer material, and only the weapon's
                // position is snapped.
                GameObject weaponHolderbigLeft = AttachWeaponHolderBigToWing(wingLeft, 1, wingLeft.GetComponentInChildren<Renderer>().material);
                GameObject weaponGObigLeft = Instantiate(instance.WeaponsBig[weaponbig].Part, Vector3.zero, Quaternion.identity, weaponHolderbigLeft.transform);
                weaponGObigLeft.transform.localPosition = Creatorhelper.GetPositionSnapAt(weaponHolderbigLeft.transform, weaponGObigLeft.transform, SnapWeaponBigName, "no2ndsnap", SnapWeaponOnBigHolder);
                SetMaterial(weaponGObigLeft, WeaponsBig[weaponbig].Material);
                Creatorhelper.AddCollider(weaponGObigLeft, "Player");
                wm.AddWeapon(weaponGObigLeft, WeaponsBig[weaponbig].WeaponType, false, instance.WeaponsBig[weaponbig].Damage,
                    instance.WeaponsBig[weaponbig].ID, -20, false);

                GameObject weaponHolderbigRight = AttachWeaponHolderBigToWing(wingRight, 1, wingRight.GetComponentInChildren<Renderer>().material);
                GameObject weaponGObigRight = Instantiate(instance.WeaponsBig[weaponbig].Part, Vector3.zero, Quaternion.identity, weaponHolderbigRight.transform);
                weaponGObigRight.transform.localPosition = Creatorhelper.GetPositionSnapAt(weaponHolderbigRight.transform, weaponGObigRight.transform, SnapWeaponBigName, "no2ndsnap", SnapWeaponOnBigHolder);
                SetMaterial(weaponGObigRight, WeaponsBig[weaponbig].Material);
                Creatorhelper.AddCollider(weaponGObigRight, "Player");

                wm.AddWeapon(weaponGObigRight, WeaponsBig[weaponbig].WeaponType, false, instance.WeaponsBig[weaponbig].Damage,
                    instance.WeaponsBig[weaponbig].ID, 20, false);
            }
            else
            {
                // Guarantees entries for players 0 and 1 before any index into Globals.Players.
                if(Globals.Players == null || Globals.Players.Count == 0)
                {
                    Globals.Players = new List<PlayerManager.PlayerData>();
                    Globals.Players.Add(new PlayerManager.PlayerData());
                    Globals.Players.Add(new PlayerManager.PlayerData());
                }

                // Reached only when the list already held exactly one entry, since the seeding
                // above always creates two. The new entry makes index 1 valid.
                if (fullEquipped && playerIndex == 1 && Globals.Players.Count == 1)
                {
                    Globals.Players.Add(new PlayerManager.PlayerData());
                }

               
                // An index past the end falls back to player 0 for the PlayerData lookups here.
                // _playerIndex takes the same fallback, and the Attach methods and
                // ContainsBody/ContainsWings/ContainsEngine read that value.
                if (playerIndex > (Globals.Players.Count - 1))
                {
                    playerIndex = 0;
                    _playerIndex = 0;
                }
                
                // Planet data is created only once for each player.
                if (Globals.Players[playerIndex].Planets == null)
                {
                    Globals.InitPlanets(playerIndex);
                }

                Globals.InitPlayerModules();
            
                if (!isSidekick)
                {
                    // Owned parts are seeded only when the list is missing or empty. Unity's
                    // integer Random.Range excludes its upper bound, so randomize picks from
                    // 601–606, 401–402 and 501–502, then 101–106 or 151–155 with even odds.
                    if (Globals.Players[playerIndex].PartsOwned == null ||
                        Globals.Players[playerIndex].PartsOwned.Count == 0)
                    {
                        Globals.Players[playerIndex].PartsOwned = new List<int>();
                        if (randomize)
                        {
                            Globals.Players[playerIndex].PartsOwned.Add(UnityEngine.Random.Range(601, 607));
                            Globals.Players[playerIndex].PartsOwned.Add(UnityEngine.Random.Range(401, 403));
                            Globals.Players[playerIndex].PartsOwned.Add(UnityEngine.Random.Range(501, 503));
                            if (UnityEngine.Random.Range(0, 2) == 0)
                                Globals.Players[playerIndex].PartsOwned.Add(UnityEngine.Random.Range(101, 107));
                            else
                                Globals.Players[playerIndex].PartsOwned.Add(UnityEngine.Random.Range(151, 156));
                        }
                        else
                        {
                            // Fixed starter set, the same ids the non-equipped ship gets in
                            // PartsActive below.
                            Globals.Players[playerIndex].PartsOwned.Add(601);
                            Globals.Players[playerIndex].PartsOwned.Add(401);
                            Globals.Players[playerIndex].PartsOwned.Add(501);
                            Globals.Players[playerIndex].PartsOwned.Add(101);
                        }
                    }
                }

                // Ship data is seeded once per player, and again for a ship with no parts (as
                // Globals.InitPlayer makes it after ClearPlayerStuff). The fixed starter ids go into
                // PartsActive, and slot 201 is always added last. Front slots 106 and 101 are at
                // most 150, so they resolve in WeaponsSmall.
                if (Globals.Players[playerIndex].SpaceShips == null || Globals.Players[playerIndex].SpaceShips.Count == 0 || Globals.Players[playerIndex].SpaceShips[0].PartsActive.Count == 0)
                {
                    Globals.InitPlayer(playerIndex);
                    if (fullEquipped)
                    {
                        // Player 0 starts from 606 and any other index from 603; both then get 402
                        // and 502.
                        if (playerIndex == 0)
                        {
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(606);
                        }
                        else
                        {
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(603);
                        }

                        Globals.Players[playerIndex].SpaceShips[0].WeaponFrontSlot = 106;
                        Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(402);
                        Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(502);
                    }
                    else
                    {
                        Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(601);
                        Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(401);
                        Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(501);
                        Globals.Players[playerIndex].SpaceShips[0].WeaponFrontSlot = 101;
                    }

                    Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(201);
                }
                // This block runs on every fullEquipped call, not only when the ship was just
                // seeded, so each call appends these ids again.
                if (fullEquipped)
                {
                    if (playerIndex == 0)
                    {
                        if (randomize)
                        {
                            // Random extras taken from 1–6, 701–709, 301–310 and 901–905, with the
                            // upper bounds excluded.
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(UnityEngine.Random.Range(1, 7));
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(UnityEngine.Random.Range(701, 710));
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(UnityEngine.Random.Range(301, 311));
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(UnityEngine.Random.Range(901, 906));
                        }
                        else
                        {
                            // Fixed loadout for player 0, including 903, which the satellite count
                            // below picks up when ingame.
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(3);
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(712);
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(308);
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(903);
                        }
                    }
                    else
                    {
                        if (randomize)
                        {
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(UnityEngine.Random.Range(1, 7));
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(UnityEngine.Random.Range(701, 710));
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(UnityEngine.Random.Range(301, 311));
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(UnityEngine.Random.Range(901, 906));
                        }
                        else
                        {
                            // Other players get three fixed ids and no satellite id from this
                            // branch; 901 and 902 are added below for both branches.
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(6);
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(706);
                            Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(303);
                        }
                    }

                    Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(901);
                    Globals.Players[playerIndex].SpaceShips[0].PartsActive.Add(902);
                }

                // In game the ship is parented under GalaxySpawner and gets orbiting satellites.
                // Otherwise it is created at the scene root, and its Rigidbody is frozen further
                // down.
                if (ingame)
                {
                    player = Instantiate(EmptyPlayerPrefab, Vector3.zero, Quaternion.identity,
                        GalaxySpawner.Instance.transform);
                    // One satellite for each of 903, 904 and 905 present in PartsActive, so
                    // between 0 and 3.
                    var satelites = 0;
                    if (Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(903))
                        satelites += 1;
                    if (Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(904))
                        satelites += 1;
                    if (Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(905))
                        satelites += 1;

                    for (int i = 0; i < satelites; i++)
                    {
                        var satelite = Instantiate(SateliteOrbitalPlayerPrefab, Vector3.zero, Quaternion.identity, GalaxySpawner.Instance.transform);
                        satelite.GetComponent<SateliteController>().OwnerGO = player;
                        satelite.GetComponent<SateliteController>().PlayerIndex = playerIndex;
                        // The second argument spreads the satellites: with 3 satellites, i = 0, 1,
                        // 2 gives -3, 1 and 5. The third argument is true only for the first
                        // satellite, and only when 905 is active.
                        satelite.GetComponent<SateliteController>().Init(playerIndex, (i * 4) - satelites, i == 0 && Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(905), 905, 103);
                    }
                }
                else
                    player = Instantiate(EmptyPlayerPrefab, Vector3.zero, Quaternion.identity);

                EngineManager em = player.GetComponent<EngineManager>();
                WeaponManager wm = player.GetComponent<WeaponManager>();


                GameObject bodyGO = null;
                GameObject cockpitGO;
                GameObject leftWing = null;
                GameObject rightWing = null;
                // ContainsBody reads _playerIndex, which already carries the fallback to 0. With a
                // body, the cockpit is snapped onto it. Without one, the cockpit hangs directly
                // under the root with no snap.
                if (instance.ContainsBody(_playerIndex))
                {
                    bodyGO = AttachBody(player);
                    Creatorhelper.AddCollider(bodyGO, "Player", !Globals.IsSideScroller);
                    cockpitGO = AttachCockpit(bodyGO, true);
                }
                else
                {
                    cockpitGO = AttachCockpit(player, false);
                }
                
                Creatorhelper.AddCollider(cockpitGO, "Player");
                // Adds the stilt meshes. In game they stay at full blend weight. Outside the game
                // they are set to 0 unless the intro cutscene scene is active, and expand sets the
                // body stilts to 0.
                SetBlendShapes(cockpitGO,  bodyGO, ingame, expand);

                //left Engine
                GameObject leftEngineGO = AttachLeftSteer(cockpitGO);
                // Each steering part yields five thrusters, found by Creatorhelper.GetEngineFromGO
                // under a direction keyword. All ten thrusters are registered at size 0.6.
                var engineLeft = new EngineManager.EnginePart
                {
                    IsLeft = true,
                    EngineDirection = EngineManager.Directions.Left,
                    EngineGO = Creatorhelper.GetEngineFromGO(leftEngineGO, "left"),
                    Size = .6f
                };
                var engineLeftBottom = new EngineManager.EnginePart
                {
                    IsLeft = true,
                    EngineDirection = EngineManager.Directions.Down,
                    EngineGO = Creatorhelper.GetEngineFromGO(leftEngineGO, "down"),
                    Size = .6f
                };

                // On a fully equipped ship outside side-scroller mode, the up, forward and
                // backward thrusters of both sides start disabled; the side and down thrusters
                // stay active.
                var engineLeftTop = new EngineManager.EnginePart
                {
                    IsLeft = true,
                    EngineDirection = EngineManager.Directions.Up,
                    EngineGO = Creatorhelper.GetEngineFromGO(leftEngineGO, "up"),
                    Size = .6f,
                    Disactivated = (fullEquipped && !Globals.IsSideScroller)
                };

                var engineLeftForward = new EngineManager.EnginePart
                {
                    IsLeft = true,
                    EngineDirection = EngineManager.Directions.Forward,
                    EngineGO = Creatorhelper.GetEngineFromGO(leftEngineGO, "forward"),
                    Size = .6f,
                    Disactivated = (fullEquipped && !Globals.IsSideScroller)
                };

                var engineLeftBackward = new EngineManager.EnginePart
                {
                    IsLeft = true,
                    EngineDirection = EngineManager.Directions.Backward,
                    EngineGO = Creatorhelper.GetEngineFromGO(leftEngineGO, "backward"),
                    Size = .6f,
                    Disactivated = (fullEquipped && !Globals.IsSideScroller)
                };


                //right Engine

                GameObject rightEngineGO = AttachRightSteer(cockpitGO);

                var engineRight = new EngineManager.EnginePart
                {
                    IsLeft = false,
                    EngineDirection = EngineManager.Directions.Right,
                    EngineGO = Creatorhelper.GetEngineFromGO(rightEngineGO, "right"),
                    Size = .6f
                };
                var engineRightBottom = new EngineManager.EnginePart
                {
                    IsLeft = false,
                    EngineDirection = EngineManager.Directions.Down,
                    EngineGO = Creatorhelper.GetEngineFromGO(rightEngineGO, "down"),
                    Size = .6f
                };

                var engineRightTop = new EngineManager.EnginePart
                {
                    IsLeft = false,
                    EngineDirection = EngineManager.Directions.Up,
                    EngineGO = Creatorhelper.GetEngineFromGO(rightEngineGO, "up"),
                    Size = .6f,
                    Disactivated = (fullEquipped && !Globals.IsSideScroller)
                };

                var engineRightForward = new EngineManager.EnginePart
                {
                    IsLeft = false,
                    EngineDirection = EngineManager.Directions.Forward,
                    EngineGO = Creatorhelper.GetEngineFromGO(rightEngineGO, "forward"),
                    Size = .6f,
                    Disactivated = (fullEquipped && !Globals.IsSideScroller)
                };

                var engineRightBackward = new EngineManager.EnginePart
                {
                    IsLeft = false,
                    EngineDirection = EngineManager.Directions.Backward,
                    EngineGO = Creatorhelper.GetEngineFromGO(rightEngineGO, "backward"),
                    Size = .6f,
                    Disactivated = (fullEquipped && !Globals.IsSideScroller)
                };



                // Left thrusters are added before right ones, and the body's afterburner, if any,
                // is added after all ten.
                em.Engines.Add(engineLeft);
                em.Engines.Add(engineLeftBottom);
                em.Engines.Add(engineLeftTop);
                em.Engines.Add(engineLeftForward);
                em.Engines.Add(engineLeftBackward);

                em.Engines.Add(engineRight);
                em.Engines.Add(engineRightBottom);
                em.Engines.Add(engineRightTop);
                em.Engines.Add(engineRightForward);
                em.Engines.Add(engineRightBackward);

                // Must follow AttachCockpit, which set _cockpitID to this ship's cockpit, so the
                // holder takes that cockpit's material.
                GameObject holderGO = AttachWeaponHolder(cockpitGO, GetShipPart(_cockpitID).Material);

                // AttachWeapon returns null for ids outside WeaponsSmall, so a big front weapon is
                // looked up in WeaponsBig instead.
                GameObject weaponGO = AttachWeapon(holderGO, Globals.Players[playerIndex].SpaceShips[0].WeaponFrontSlot);
                if (weaponGO == null)
                {
                    weaponGO = AttachWeaponBig(holderGO, Globals.Players[playerIndex].SpaceShips[0].WeaponFrontSlot);
                }

                // Ids above 150 are treated as big weapons and ids from 1 to 150 as small; 0 or
                // less registers no front weapon. Damage grows linearly with the part's level:
                // base 2, update 1 and level 3 give 2 + 1 × 3 = 5.
                if(Globals.Players[playerIndex].SpaceShips[0].WeaponFrontSlot>150)
                {
                    var id = Globals.Players[playerIndex].SpaceShips[0].WeaponFrontSlot;
                    var damage = instance.WeaponsBig[instance.GetSlotIndexById(id)].Damage + instance.WeaponsBig[instance.GetSlotIndexById(id)].DamageUpdate * Globals.GetLevelFromPart(playerIndex,id);
                    wm.AddWeapon(weaponGO, instance.WeaponsBig[instance.GetSlotIndexById(id)].WeaponType, false, damage,
                    id, 0, false);
                }
                else if (Globals.Players[playerIndex].SpaceShips[0].WeaponFrontSlot > 0)
                {
                    var id = Globals.Players[playerIndex].SpaceShips[0].WeaponFrontSlot;
                    var damage = instance.WeaponsSmall[instance.GetSlotIndexById(id)].Damage + instance.WeaponsSmall[instance.GetSlotIndexById(id)].DamageUpdate * Globals.GetLevelFromPart(playerIndex, id);
                    wm.AddWeapon(weaponGO, instance.WeaponsSmall[instance.GetSlotIndexById(id)].WeaponType, false, damage,
                    id, 0, true);
                }

                // On a fully equipped ship that has wings, the wing slots are overwritten below
                // with fixed weapons, and both body launchers are attached there instead.
                bool fullyEquippedWings = instance.ContainsWings(_playerIndex) & fullEquipped;

                // A body launcher is attached when its body slot holds the id or the id is active,
                // unless the fully equipped wing step below attaches it.
                // WeaponBodySlots must have at least two entries whenever a body exists.
                if (bodyGO != null && !fullyEquippedWings)
                {
                    if (Globals.Players[playerIndex].SpaceShips[0].WeaponBodySlots[0] == 901 ||
                        Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(901))
                    {
                        GameObject newEquipment = AttachEquipment(bodyGO, 901);
                        // Body launchers are registered as rocket launchers with a fixed damage of
                        // 4, not taken from the catalog.
                        wm.AddWeapon(newEquipment, Globals.WeaponTypes.RocketLauncher, false, 4, 901, 0, false);
                        // The animated part is parented to the launcher and gets the collider; the
                        // launcher itself gets none here.
                        GameObject anim = AttachAnimToEquipment(newEquipment);
                        EquipmentAnimation ea = anim.AddComponent<EquipmentAnimation>();
                        ea.Init(true, false, false);
                        Creatorhelper.AddCollider(anim, "Player", !(Globals.IsSideScroller));
                    }

                    if (Globals.Players[playerIndex].SpaceShips[0].WeaponBodySlots[1] == 902 ||
                        Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(902))
                    {
                        GameObject newEquipment = AttachEquipment(bodyGO, 902);
                        wm.AddWeapon(newEquipment, Globals.WeaponTypes.RocketLauncher, false, 4, 902, 0, false);
                        GameObject anim = AttachAnimToEquipment(newEquipment);
                        EquipmentAnimation ea = anim.AddComponent<EquipmentAnimation>();
                        ea.Init(true, false, false);
                        Creatorhelper.AddCollider(anim, "Player", !(Globals.IsSideScroller));
                    }
                }

                if (bodyGO != null)
                {
                    // Wings are looked up through _playerIndex and hang off the body, so a ship
                    // without a body has no wings and no wing weapons.
                    if (instance.ContainsWings(_playerIndex))
                    {
                        leftWing = AttachLeftWing(bodyGO);
                        Creatorhelper.AddCollider(leftWing, "Player");

                        rightWing = AttachRightWing(bodyGO);
                        Creatorhelper.AddCollider(rightWing, "Player");

                    }

                    if (instance.ContainsEngine(_playerIndex))
                    {
                        // The afterburner is registered pointing Up at size 1; AddNewShipParts
                        // registers its afterburner at size 0.5.
                        var engine = AttachEngine(bodyGO);
                        em.Engines.Add(new EngineManager.EnginePart
                        {
                               EngineDirection = EngineManager.Directions.Up,
                               EngineGO = Creatorhelper.GetEngineFromGO(engine, "afterburner"),
                               Size = 1
                        });
                        Creatorhelper.AddCollider(engine, "Player");
                    }

                    // Slots 0 to 2 sit on the left wing and slots 3 to 5 on the right; each maps
                    // to holder number i + 1 or i - 2. Any nonzero slot needs the wing attached
                    // above, because the wing's renderer supplies the holder material.
                    if (!fullyEquippedWings)
                    for (int i = 0; i < Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots.Count; i++)
                    {
                        if (Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots[i] > 150)
                        {
                            if (i < 3)
                            {
                                // Big weapon on the left wing; for example, slot i = 1 uses holder
                                // 2.
                                GameObject wingWeaponHolderGO = AttachWeaponHolderBigToWing(leftWing, i+1, leftWing.GetComponentInChildren<Renderer>().material);
                                weaponGO = AttachWeaponBig(wingWeaponHolderGO, Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots[i]);
                                var id = Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots[i];
                                float Angle = 0;
                                // A missing or short rotation list leaves the weapon at angle 0.
                                if (Globals.Players[playerIndex].SpaceShips[0].WeaponWingRotation != null &&
                                    Globals.Players[playerIndex].SpaceShips[0].WeaponWingRotation.Count > i)
                                {
                                    Angle = Globals.Players[playerIndex].SpaceShips[0].WeaponWingRotation[i];
                                }
                                var damage = instance.WeaponsBig[instance.GetSlotIndexById(id)].Damage + instance.WeaponsBig[instance.GetSlotIndexById(id)].DamageUpdate * Globals.GetLevelFromPart(playerIndex, id);
                                wm.AddWeapon(weaponGO, instance.WeaponsBig[instance.GetSlotIndexById(id)].WeaponType, false, damage, id, Angle, false);
                            }
                            else
                            {
                                // Right-wing slot: i = 4 becomes holder 4 + 1 - 3 = 2.
                                GameObject wingWeaponHolderGO = AttachWeaponHolderBigToWing(rightWing, i+1 - 3, rightWing.GetComponentInChildren<Renderer>().material);
                                weaponGO = AttachWeaponBig(wingWeaponHolderGO, Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots[i]);
                                var id = Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots[i];
                                float Angle = 0;
                                if (Globals.Players[playerIndex].SpaceShips[0].WeaponWingRotation != null &&
                                    Globals.Players[playerIndex].SpaceShips[0].WeaponWingRotation.Count > i)
                                {
                                    Angle = Globals.Players[playerIndex].SpaceShips[0].WeaponWingRotation[i];
                                }
                                var damage = instance.WeaponsBig[instance.GetSlotIndexById(id)].Damage + instance.WeaponsBig[instance.GetSlotIndexById(id)].DamageUpdate * Globals.GetLevelFromPart(playerIndex, id);
                                wm.AddWeapon(weaponGO, instance.WeaponsBig[instance.GetSlotIndexById(id)].WeaponType, false, damage, id, Angle, false);
                            }
                        }

                        else if (Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots[i] > 0)
                        {
                            if (i < 3)
                            {
                                // Small weapons use the small holder prefab and the small-holder
                                // snap names; the big branch above uses the big ones.
                                GameObject wingWeaponHolderGO = AttachWeaponHolderToWing(leftWing, i+1, leftWing.GetComponentInChildren<Renderer>().material);
                                weaponGO = AttachWeapon(wingWeaponHolderGO, Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots[i]);
                                var id = Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots[i];
                                float Angle = 0;
                                if (Globals.Players[playerIndex].SpaceShips[0].WeaponWingRotation != null &&
                                    Globals.Players[playerIndex].SpaceShips[0].WeaponWingRotation.Count > i)
                                {
                                    Angle = Globals.Players[playerIndex].SpaceShips[0].WeaponWingRotation[i];
                                }
                                var damage = instance.WeaponsSmall[instance.GetSlotIndexById(id)].Damage + instance.WeaponsSmall[instance.GetSlotIndexById(id)].DamageUpdate * Globals.GetLevelFromPart(playerIndex, id);
                                wm.AddWeapon(weaponGO, instance.WeaponsSmall[instance.GetSlotIndexById(id)].WeaponType, false, damage, id, Angle, false);
                            }
                            else
                            {
                                GameObject wingWeaponHolderGO = AttachWeaponHolderToWing(rightWing, i+1 - 3, rightWing.GetComponentInChildren<Renderer>().material);
                                weaponGO = AttachWeapon(wingWeaponHolderGO, Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots[i]);
                                var id = Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots[i];
                                float Angle = 0;
                                if (Globals.Players[playerIndex].SpaceShips[0].WeaponWingRotation != null &&
                                    Globals.Players[playerIndex].SpaceShips[0].WeaponWingRotation.Count > i)
                                {
                                    Angle = Globals.Players[playerIndex].SpaceShips[0].WeaponWingRotation[i];
                                }
                                var damage = instance.WeaponsSmall[instance.GetSlotIndexById(id)].Damage + instance.WeaponsSmall[instance.GetSlotIndexById(id)].DamageUpdate * Globals.GetLevelFromPart(playerIndex, id);
                                wm.AddWeapon(weaponGO, instance.WeaponsSmall[instance.GetSlotIndexById(id)].WeaponType, false, damage, id, Angle, false);
                            }
                        }
                    }

                    // Writes six wing slots and two body slots, so WeaponWingSlots must hold at
                    // least six entries and WeaponBodySlots at least two. Each wing gets three
                    // weapons with id 103 and damage 1, at slight opposing angles.
                    if (fullyEquippedWings)
                    {
                        GameObject wingWeaponHolderGO = AttachWeaponHolderToWing(leftWing, 1, leftWing.GetComponentInChildren<Renderer>().material);
                        weaponGO = AttachWeapon(wingWeaponHolderGO, 103);
                        Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots[0] = 103;
                        wm.AddWeapon(weaponGO, Globals.WeaponTypes.Default, false, 1, 103, -.1f, false);

                        wingWeaponHolderGO = AttachWeaponHolderToWing(rightWing, 1, rightWing.GetComponentInChildren<Renderer>().material);
                        weaponGO = AttachWeapon(wingWeaponHolderGO, 103);
                        Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots[1] = 103;
                        wm.AddWeapon(weaponGO, Globals.WeaponTypes.Default, false, 1, 103, 0.1f, false);


                        wingWeaponHolderGO = AttachWeaponHolderToWing(leftWing, 2, leftWing.GetComponentInChildren<Renderer>().material);
                        weaponGO = AttachWeapon(wingWeaponHolderGO, 103);
                        Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots[2] = 103;
                        wm.AddWeapon(weaponGO, Globals.WeaponTypes.Default, false, 1, 103, .2f, false);

                        wingWeaponHolderGO = AttachWeaponHolderToWing(rightWing, 2, rightWing.GetComponentInChildren<Renderer>().material);
                        weaponGO = AttachWeapon(wingWeaponHolderGO, 103);
                        Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots[3] = 103;
                        wm.AddWeapon(weaponGO, Globals.WeaponTypes.Default, false, 1, 103, .2f, false);

                        wingWeaponHolderGO = AttachWeaponHolderToWing(leftWing, 3, leftWing.GetComponentInChildren<Renderer>().material);
                        weaponGO = AttachWeapon(wingWeaponHolderGO, 103);
                        Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots[4] = 103;
                        wm.AddWeapon(weaponGO, Globals.WeaponTypes.Default, false, 1, 103, -.3f, false);

                        wingWeaponHolderGO = AttachWeaponHolderToWing(rightWing, 3, rightWing.GetComponentInChildren<Renderer>().material);
                        weaponGO = AttachWeapon(wingWeaponHolderGO, 103);
                        Globals.Players[playerIndex].SpaceShips[0].WeaponWingSlots[5] = 103;
                        wm.AddWeapon(weaponGO, Globals.WeaponTypes.Default, false, 1, 103, .3f, false);

                        // The same two launchers as the non-equipped path, but here their ids are
                        // also written into the body slots.
                        GameObject newEquipment = AttachEquipment(bodyGO, 901);
                        Globals.Players[playerIndex].SpaceShips[0].WeaponBodySlots[0] = 901;
                        wm.AddWeapon(newEquipment, Globals.WeaponTypes.RocketLauncher, false, 4, 901, 0.0f, false);
                        GameObject anim = AttachAnimToEquipment(newEquipment);
                        EquipmentAnimation ea = anim.AddComponent<EquipmentAnimation>();
                        ea.Init(true, false, false);
                        Creatorhelper.AddCollider(anim, "Player", !(Globals.IsSideScroller));

                        newEquipment = AttachEquipment(bodyGO, 902);
                        Globals.Players[playerIndex].SpaceShips[0].WeaponBodySlots[1] = 902;
                        wm.AddWeapon(newEquipment, Globals.WeaponTypes.RocketLauncher, false, 4, 902, 0.0f, false);
                         anim = AttachAnimToEquipment(newEquipment);
                        ea = anim.AddComponent<EquipmentAnimation>();
                        ea.Init(true, false, false);
                        Creatorhelper.AddCollider(anim, "Player", !(Globals.IsSideScroller));
                    }
                }

                // Called once every engine and weapon for this ship has been added to the
                // managers.
                em.InitializeEngines(ingame);
                wm.InitializeWeapons(playerIndex);


                // Freezes every position and rotation axis, so a ship shown outside the game does
                // not move under physics.
                if(!ingame)
                    player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

                if (Globals.Players[playerIndex].Color == null)
                {
                    // Players without a saved color get grey, so the tint below becomes plain
                    // grey.
                    Globals.Players[playerIndex].Color = Globals.ColorToFloat(Color.grey);
                }

                // Each visible shell is tinted halfway from grey to the player color: with red (1,
                // 0, 0), the result is (0.75, 0.25, 0.25).
                cockpitGO.GetComponentInChildren<Renderer>().material.color = Color.Lerp(Color.grey, Globals.ColorFromFloat(Globals.Players[playerIndex].Color), 0.5f);
                if (bodyGO != null)
                    bodyGO.GetComponentInChildren<Renderer>().material.color = Color.Lerp(Color.grey, Globals.ColorFromFloat(Globals.Players[playerIndex].Color), 0.5f);
                if (leftWing != null)
                    leftWing.GetComponentInChildren<Renderer>().material.color = Color.Lerp(Color.grey, Globals.ColorFromFloat(Globals.Players[playerIndex].Color), 0.5f);
                if (rightWing != null)
                    rightWing.GetComponentInChildren<Renderer>().material.color = Color.Lerp(Color.grey, Globals.ColorFromFloat(Globals.Players[playerIndex].Color), 0.5f);
            }

            // Applies to both the sidekick and player paths, including the satellites' owner root
            // but not the satellites themselves, which hang under GalaxySpawner.
            Globals.AddTagRecursively(player.transform, "Player");

            Globals.SetReflections(player);
            
            return player;
        }
        catch (Exception e)
        {
            // Any failure inside the build is logged here and reported as a null ship, so callers
            // must check the result.
            Debug.LogError("InitPlayerShip Error: " + e);
            return null;
        }
    }

    /// <summary>
    /// Adds four stilts under the cockpit and two under the body, each sharing its parent's
    /// renderer material. They start at blend weight 100, and the conditions below reset them to 0.
    /// A null cockpit or body skips its own stilts.
    /// </summary>
    public void SetBlendShapes(GameObject cockpitGO, GameObject bodyGO,bool ingame, bool expand = false)
    {
        if (cockpitGO != null)
        {
            GameObject stilt1 = Instantiate(Stilts[0], cockpitGO.transform);
            stilt1.GetComponent<Renderer>().material = cockpitGO.GetComponentInChildren<Renderer>().material;
            stilt1.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 100);

            GameObject stilt2 = Instantiate(Stilts[1], cockpitGO.transform);
            stilt2.GetComponent<Renderer>().material = cockpitGO.GetComponentInChildren<Renderer>().material;
            stilt2.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 100);

            GameObject stilt3 = Instantiate(Stilts[2], cockpitGO.transform);
            stilt3.GetComponent<Renderer>().material = cockpitGO.GetComponentInChildren<Renderer>().material;
            stilt3.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 100);

            GameObject stilt4 = Instantiate(Stilts[3], cockpitGO.transform);
            stilt4.GetComponent<Renderer>().material = cockpitGO.GetComponentInChildren<Renderer>().material;
            stilt4.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 100);

            // Outside the game the cockpit stilts go to weight 0 in every scene except the one
            // named "CutsceneIntro".
            if (!ingame && (SceneManager.GetActiveScene().name != "CutsceneIntro"))
            {
                stilt1.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 0);
                stilt2.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 0);
                stilt3.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 0);
                stilt4.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 0);
            }
        }

        if (bodyGO != null)
        {
            GameObject stilt1 = Instantiate(Stilts[4], bodyGO.transform);
            stilt1.GetComponent<Renderer>().material = bodyGO.GetComponentInChildren<Renderer>().material;
            stilt1.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 100);

            GameObject stilt2 = Instantiate(Stilts[5], bodyGO.transform);
            stilt2.GetComponent<Renderer>().material = bodyGO.GetComponentInChildren<Renderer>().material;
            stilt2.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 100);

            // expand puts the body stilts at weight 0; AttachBody passes true for it in the
            // hangar.
            if (expand)
            {
                stilt1.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 0);
                stilt2.GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(0, 0);
            }
        }
     
    }

    /// <summary>
    /// Adds part id to the first ship of player and mounts it on the live ship. player.Index counts
    /// from 1: Index 1 selects Globals.Player and Players[0], and any other Index selects
    /// Globals.Player2 and Players[Index - 1].
    /// </summary>
    internal void AddNewShipParts(int id, PlayerManager.PlayerData player)
    {
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXMechanics);
        player.SpaceShips[0].PartsActive.Add(id);
        GameObject playerGO = player.Index == 1 ? Globals.Player : Globals.Player2;
        // Categories are checked in order: body, wing, small weapon, engine and cockpit. Ids in
        // any other list are only added to PartsActive.
        if (instance.Bodies.Exists(m => m.ID == id))
        {
            Transform oldBody = Globals.FindChild("module0", playerGO.transform);
            if (oldBody != null)
            {
                // ClearSimilarParts also removes the id just added at the top, so it is added
                // again afterwards.
                instance.ClearSimilarParts(player.Index - 1, id);
                player.SpaceShips[0].PartsActive.Add(id);
                // The old body stays in the hierarchy with only its first child's renderer hidden;
                // the new body is placed at the cockpit's origin.
                oldBody.transform.GetChild(0).GetComponent<Renderer>().enabled = false;
            }

            GameObject cockpit = Globals.FindChild("cockpit", playerGO.transform).gameObject;
            // AttachBody searches the PartsActive list of _playerIndex as well as the id, so the
            // first matching body in catalog order is the one mounted.
            GameObject newBody = instance.AttachBody(cockpit, id);
            newBody.transform.localPosition = Vector3.zero;
            newBody.transform.localRotation = Quaternion.identity;
            Creatorhelper.AddCollider(newBody, "Player", !Globals.IsSideScroller);
            Globals.CalcPlayerShip(player.Index - 1);
        }
        else if (instance.WingsLeft.Exists(m => m.ID == id))
        {
            // Each wing side that is found clears the wing ids and adds id again, so after both
            // sides id appears once.
            Transform oldWingLeft = Globals.FindChild("wingleft", playerGO.transform);
            if (oldWingLeft != null)
            {
                oldWingLeft.transform.GetChild(0).GetComponent<Renderer>().enabled = false;
instance.ClearSimilarParts(player.Index - 1, id);
                player.SpaceShips[0].PartsActive.Add(id);
            }

            Transform oldWingRight = Globals.FindChild("wingright", playerGO.transform);
            if (oldWingRight != null)
            {
                oldWingRight.transform.GetChild(0).GetComponent<Renderer>().enabled = false;
instance.ClearSimilarParts(player.Index - 1, id);
                player.SpaceShips[0].PartsActive.Add(id);
            }

            // Both new wings are attached to the module, whether or not old wings were found.
            GameObject newBody = Globals.FindChild("module0", playerGO.transform).gameObject;
            GameObject newWingLeft = instance.AttachLeftWing(newBody, id);
            GameObject newWingRight = instance.AttachRightWing(newBody, id);
            Creatorhelper.AddCollider(newWingLeft, "Player");
            Creatorhelper.AddCollider(newWingRight, "Player");
            Globals.CalcPlayerShip(player.Index - 1);
        }
        else if (instance.WeaponsSmall.Exists(m => m.ID == id))
        {
            // Whatever small weapon id was added, this mounts weapon 101 in holder slot 2 of each
            // wing, with damage 1 and angle 0.
            GameObject wingLeftGO = Globals.FindChild("wing", playerGO.transform, "left", false).gameObject;
            GameObject wingRightGO = Globals.FindChild("wing", playerGO.transform, "right", false).gameObject;
            GameObject wingWeaponHolderGOLeft = instance.AttachWeaponHolderToWing(wingLeftGO, 2, instance.MaterialRusty);
            GameObject wingWeaponHolderGORight = instance.AttachWeaponHolderToWing(wingRightGO, 2, instance.MaterialRusty);
            WeaponManager wm = playerGO.GetComponent<WeaponManager>();
            GameObject weaponGO = instance.AttachWeapon(wingWeaponHolderGOLeft, 101);
            wm.AddWeapon(weaponGO, Globals.WeaponTypes.Default, false, 1, 101, 0.0f, false);
             weaponGO = instance.AttachWeapon(wingWeaponHolderGORight, 101);
            wm.AddWeapon(weaponGO, Globals.WeaponTypes.Default, false, 1, 101, 0.0f, false);
             // The weapon manager is reinitialized so that the two new weapons join those added at
             // build time.
             wm.InitializeWeapons(player.Index - 1);
            Globals.CalcPlayerShip(player.Index - 1);
        }
        else if (instance.Engines.Exists(m => m.ID == id))
        {
            Transform oldEngine = Globals.FindChild("booster", playerGO.transform);
            if (oldEngine != null)
            {
                instance.ClearSimilarParts(player.Index - 1, id);
                player.SpaceShips[0].PartsActive.Add(id);
                oldEngine.transform.GetChild(0).GetComponent<Renderer>().enabled = false;
            }


            var body = Globals.FindChild("module0", playerGO.transform).gameObject;
            var newEngine = instance.AttachEngine(body, id);
            Creatorhelper.AddCollider(newEngine, "Player");
            Globals.CalcPlayerShip(player.Index - 1);

            // The new afterburner is added beside the existing thrusters; the hidden old engine's
            // entry stays in the list.
            playerGO.GetComponent<EngineManager>().Engines.Add(new EngineManager.EnginePart
            {
                   EngineDirection = EngineManager.Directions.Up,
                   EngineGO = Creatorhelper.GetEngineFromGO(newEngine, "afterburner"),
                   Size = .5f
            });

        }
        else if (instance.Cockpits.Exists(m => m.ID == id))
        {
           Transform oldCockpit = Globals.FindChild("cockpit", playerGO.transform);
            if (oldCockpit != null)
            {
                instance.ClearSimilarParts(player.Index - 1, id);
                player.SpaceShips[0].PartsActive.Add(id);
                oldCockpit.transform.GetChild(0).GetComponent<Renderer>().enabled = false;
            }

            GameObject newBody = Globals.FindChild("module0", playerGO.transform).gameObject;
            // The new cockpit snaps onto the module; the old cockpit stays in the hierarchy with
            // its first child's renderer hidden.
            GameObject newCockpit = instance.AttachCockpit(newBody, true, id);
            Creatorhelper.AddCollider(newCockpit, "Player");
            Globals.CalcPlayerShip(player.Index - 1);
        }

    }

    /// <summary>
    /// Returns the first cockpit in the catalog with the given id, or null.
    /// </summary>
    public Globals.ShipPart GetShipPart(int cockpitID)
    {
        foreach (var prt in instance.Cockpits)
        {
            if (prt.ID == cockpitID)
            {
                return prt;
            }
        }
        return null;
    }

    /// <summary>
    /// True when any engine in the catalog is active on the player's first ship.
    /// </summary>
    public  bool ContainsEngine(int playerIndex)
    {
        foreach (var p in instance.Engines)
        {
            if (Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(p.ID))
                return true;
        }
        return false;
    }

    /// <summary>
    /// True when any big weapon in the catalog is active on the player's first ship.
    /// </summary>
    bool ContainsHeavyWeapon(int playerIndex)
    {
        foreach (var p in instance.WeaponsBig)
        {
            if (Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(p.ID))
                return true;
        }
        return false;
    }

    /// <summary>
    /// With useId 0, checks whether id is active for the player; otherwise only compares id with
    /// useId, ignoring the ship.
    /// </summary>
    bool CheckWingsIndex(int id, int configurePlayerIndex, int useId = 0)
    {
        if (useId == 0)
            return instance.ContainsInt(configurePlayerIndex, id);
        else
            return useId == id;
    }

    /// <summary>
    /// Returns how many wing weapon slots the wing allows. With big, wing 712 gives 2 and wings
    /// 703, 710 and 711 give 1. Without big, wings 706, 712, 711 and 710 give 3, wings 704, 705,
    /// 708 and 709 give 2, and any other wing gives 1. All of these need the Hangar state or active
    /// wings, and otherwise the result is 0. For example, big false with useId 708 returns 2.
    /// </summary>
    internal int GetMaxWingSlots(bool big, int configurePlayerIndex, int useId = 0)
    {
        if (big)
        {

            // A big request for a wing outside these four ids falls through to return 0.
            if (GameManager.Instance.State == GameManager.States.Hangar || instance.ContainsWings(configurePlayerIndex))
            {
                if (CheckWingsIndex(712, configurePlayerIndex, useId))
                    return 2;
            }
        }

        if (big)
        {
            if (GameManager.Instance.State == GameManager.States.Hangar || instance.ContainsWings(configurePlayerIndex))
            {
                if (CheckWingsIndex(703, configurePlayerIndex, useId) ||
                    CheckWingsIndex(710, configurePlayerIndex, useId) ||
                    CheckWingsIndex(711, configurePlayerIndex, useId))
                    return 1;
            }
        }

        if (!big)
        {
            if (GameManager.Instance.State == GameManager.States.Hangar || instance.ContainsWings(configurePlayerIndex))
            {
                if (CheckWingsIndex(706, configurePlayerIndex, useId) || CheckWingsIndex(712, configurePlayerIndex, useId) 
                    || CheckWingsIndex(711, configurePlayerIndex, useId) || CheckWingsIndex(710, configurePlayerIndex, useId))
                    return 3;
            }
        }

        if (!big)
        {
            if (GameManager.Instance.State == GameManager.States.Hangar || instance.ContainsWings(configurePlayerIndex))
            {
                if (CheckWingsIndex(704, configurePlayerIndex, useId) ||
                    CheckWingsIndex(705, configurePlayerIndex, useId) ||
                    CheckWingsIndex(708, configurePlayerIndex, useId) ||
                    CheckWingsIndex(709, configurePlayerIndex, useId))
                    return 2;
            }
        }

        if (!big)
        {
            // Fallback for small slots: every wing has at least one.
            if (GameManager.Instance.State == GameManager.States.Hangar || instance.ContainsWings(configurePlayerIndex))
                return 1;
        }


        return 0;
    }

    /// <summary>
    /// True when any small weapon in the catalog is active on the player's first ship.
    /// </summary>
    bool ContainsLightWeapon(int playerIndex)
    {
        foreach (var p in instance.WeaponsSmall)
        {
            if (Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(p.ID))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns on the first catalog left wing that is active. With onlyHeavy, the result is whether
    /// that wing is one of 712, 703, 710 or 711. For example, active wing 706 gives false. A null
    /// SpaceShips list counts as no wings.
    /// </summary>
    public bool ContainsWings(int playerIndex, bool onlyHeavy = false)
    {
        foreach (var p in instance.WingsLeft)
        {
            if (Globals.Players[playerIndex].SpaceShips != null && Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(p.ID))
            {
                if (onlyHeavy)
                {
                    return (p.ID == 712 || p.ID == 703 || p.ID == 710 || p.ID == 711);
                }
                return true;
            }
        }
        return false;
    }

   

    /// <summary>
    /// Checks one raw id against the first ship's active parts.
    /// </summary>
    public bool ContainsInt(int playerIndex, int searchInt)
    {
        return Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(searchInt);
    }
    
    /// <summary>
    /// True when any catalog cockpit is active for playerIndex; the null check reads the SpaceShips
    /// of Globals.ConfigurePlayerIndex.
    /// </summary>
    public bool ContainsCockpit(int playerIndex)
    {
        foreach (var p in instance.Cockpits)
        {
            if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips != null && Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(p.ID))
                return true;
        }
        return false;
    }
    /// <summary>
    /// As a side effect, a player with no SpaceShips list is initialized through Globals.InitPlayer
    /// before the search. A playerIndex past the end of Globals.Players never matches.
    /// </summary>
    public bool ContainsBody(int playerIndex)
    {
        foreach (var p in instance.Bodies)
        {
            if (Globals.Players != null || playerIndex > 1)
            {
                if (Globals.Players[playerIndex].SpaceShips == null)
                {
                    Globals.InitPlayer(playerIndex);
                }
            }
            if (Globals.Players != null && Globals.Players.Count > playerIndex && Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(p.ID))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns a new instance of the first AnimatedStuff part, snapped onto attachedGO, when
    /// attachedGO is not null and the ship has at least one active part. Otherwise it returns null.
    /// </summary>
    private GameObject AttachAnimToEquipment(GameObject attachedGO)
    {
        for (var i = 0; i < AnimatedStuff.Count; i++)
        {
            for (var p = 0; p < Globals.Players[_playerIndex].SpaceShips[0].PartsActive.Count; p++)
            {
                if (attachedGO != null)
                {
                    GameObject part = Instantiate(AnimatedStuff[i].Part, Vector3.zero, Quaternion.identity,
                        attachedGO.transform);
                    part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                        part.transform, SnapToAnimPart, "no2ndsnap", SnapFromAnimPart);
                    part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform,
                        part.transform, SnapToAnimPart, "no2ndsnap", SnapFromAnimPart);
                    part.tag = "Player";
                    SetMaterial(part, AnimatedStuff[i].Material);
                    return part;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// With id -1, mounts the first EquipmentLeft part that is active on the ship. With an explicit
    /// id, mounts the part with that id, looking in EquipmentLeft and then WeaponsBig. In every
    /// case the ship needs at least one active part for any match to be reached.
    /// </summary>
    public GameObject AttachEquipment(GameObject attachedGO, int id = -1)
    {
        bool right = id == 902;
        //Left AttachEquipment
        for (var i = 0; i < EquipmentLeft.Count; i++)
        {
            for (var p = 0; p < Globals.Players[_playerIndex].SpaceShips[0].PartsActive.Count; p++)
            {
                // An explicit id ignores whether the part is active; the inner loop only repeats
                // the same test.
                if ((id > -1 && EquipmentLeft[i].ID == id)
                    || (id == -1 && EquipmentLeft[i].ID == Globals.Players[_playerIndex].SpaceShips[0].PartsActive[p]))
                {
                    if (attachedGO != null)
                    {
                        GameObject part = Instantiate(EquipmentLeft[i].Part, Vector3.zero, Quaternion.identity,
                            attachedGO.transform);
                        part.tag = "Player";
                        if (right)
                        {
                            part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                            part.transform, SnapEquipmentRightName, "no2ndsnap", SnapEquipmentonBody);
                            part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform,
                            part.transform, SnapEquipmentRightName, "no2ndsnap", SnapEquipmentonBody);
                        }
                        else
                        {
                            part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                            part.transform, SnapEquipmentLeftName, "no2ndsnap", SnapEquipmentonBody);
                            part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform,
                            part.transform, SnapEquipmentLeftName, "no2ndsnap", SnapEquipmentonBody);
                        }
                        SetMaterial(part, EquipmentLeft[i].Material);
                        return part;
                    }
                }
            }

        }

        // Fallback when id is not in EquipmentLeft; id -1 never matches here.
        for (var i = 0; i < WeaponsBig.Count; i++)
        {
            for (var p = 0; p < Globals.Players[_playerIndex].SpaceShips[0].PartsActive.Count; p++)
            {
                if (WeaponsBig[i].ID == id)
                {
                    if (attachedGO != null)
                    {
                        GameObject part = Instantiate(WeaponsBig[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);
                        part.tag = "Player";
                        if (right)
                        {
                            part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                            part.transform, SnapEquipmentRightName, "no2ndsnap", SnapEquipmentonBody);
                            part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform,
                            part.transform, SnapEquipmentRightName, "no2ndsnap", SnapEquipmentonBody);
                        }
                        else
                        {
                            part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                            part.transform, SnapEquipmentLeftName, "no2ndsnap", SnapEquipmentonBody);
                            part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform,
                            part.transform, SnapEquipmentLeftName, "no2ndsnap", SnapEquipmentonBody);
                        }
                        SetMaterial(part, WeaponsBig[i].Material);
                        return part;
                    }
                }
            }

        }

        return null;
    }

    /// <summary>
    /// Mounts the first left steering part in catalog order that is active or equals id. Any
    /// exception is logged and the method returns null.
    /// </summary>
    public GameObject AttachLeftSteer(GameObject attachedGO, int id = 0)
    {
            try
            {
                for (var i = 0; i < SteeringsLeft.Count; i++)
                {
                    for (var p = 0; p < Globals.Players[_playerIndex].SpaceShips[0].PartsActive.Count; p++)
                    {
                        if (SteeringsLeft[i].ID == Globals.Players[_playerIndex].SpaceShips[0].PartsActive[p] ||
                            SteeringsLeft[i].ID == id)
                        {
                            GameObject part = Instantiate(SteeringsLeft[i].Part, Vector3.zero, Quaternion.identity,
                                attachedGO.transform);
                            part.tag = "Player";
                            part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                                part.transform, SnapSteeringLeftName, "no2ndsnap", SnapSteeringOnCockpit);
                            part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform,
                                part.transform, SnapSteeringLeftName, "no2ndsnap", SnapSteeringOnCockpit);
                            // Uses the cockpit's material saved by AttachCockpit, so this must run
                            // after AttachCockpit.
                            SetMaterial(part, CockpitMaterial);
                            return part;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Attach left steer error " + ex);
            }

            return null;
    }

    /// <summary>
    /// Mounts the small weapon with weaponId onto a holder. The inner loop only requires the ship
    /// to have an active part, so ownership is not checked. Returns null when weaponId is not in
    /// WeaponsSmall.
    /// </summary>
    public GameObject AttachWeapon(GameObject attachedGO, int weaponId)
    {
        for (var i =0; i < WeaponsSmall.Count;i++)
        {
            for (var p = 0; p < Globals.Players[_playerIndex].SpaceShips[0].PartsActive.Count; p++)
            {
                if (WeaponsSmall[i].ID == weaponId)
                {

                    GameObject part = Instantiate(WeaponsSmall[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);
                    part.tag = "Player";
                    part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                        part.transform, SnapWeaponSmallName, "no2ndsnap", SnapWeaponOnHolder);
                    part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform,
                        part.transform, SnapWeaponSmallName, "no2ndsnap", SnapWeaponOnHolder);

                    SetMaterial(part, WeaponsSmall[i].Material);


                    return part;
                }

            }

        }
        return null;
    }

    /// <summary>
    /// Same as AttachWeapon but for WeaponsBig and the big-holder snap names.
    /// </summary>
    public GameObject AttachWeaponBig(GameObject attachedGO, int weaponId)
    {
        for (var i = 0; i < WeaponsBig.Count; i++)
        {
            for (var p = 0; p < Globals.Players[_playerIndex].SpaceShips[0].PartsActive.Count; p++)
            {
                if (WeaponsBig[i].ID == weaponId)
                {

                    GameObject part = Instantiate(WeaponsBig[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);
                    part.tag = "Player";
                    part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                        part.transform, SnapWeaponBigName, "no2ndsnap", SnapWeaponOnBigHolder);
                    part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform,
                        part.transform, SnapWeaponBigName, "no2ndsnap", SnapWeaponOnBigHolder);

                    SetMaterial(part, WeaponsBig[i].Material);


                    return part;
                }

            }

        }
        return null;
    }

    /// <summary>
    /// Places a laser at the holder's origin with the holder's material, and adds a Rotate
    /// component spinning it locally at speedX -8.
    /// </summary>
    public GameObject AttachLaser(GameObject attachedGO, GameObject laserGO)
    {
        GameObject part = Instantiate(laserGO, Vector3.zero, Quaternion.identity, attachedGO.transform);
        part.tag = "Player";
        part.transform.localPosition = Vector3.zero;
        part.transform.localRotation = Quaternion.identity;
        
        SetMaterial(part, attachedGO.GetComponentInChildren<Renderer>().material);
        Rotate rot = part.AddComponent<Rotate>();
        rot.IsLocal = true;
        rot.speedX = -8;
        return part;
    }

    /// <summary>
    /// Right-side counterpart of AttachLeftSteer, also taking its material from CockpitMaterial.
    /// </summary>
    public GameObject AttachRightSteer(GameObject attachedGO, int id = 0)
    {
        try
        {
            for (var i = 0; i < SteeringsRight.Count; i++)
            {
                for (var p = 0; p < Globals.Players[_playerIndex].SpaceShips[0].PartsActive.Count; p++)
                {
                    if (SteeringsRight[i].ID == Globals.Players[_playerIndex].SpaceShips[0].PartsActive[p] ||
                        SteeringsRight[i].ID == id)
                    {
                        GameObject part = Instantiate(SteeringsRight[i].Part, Vector3.zero, Quaternion.identity,
                            attachedGO.transform);
                        part.tag = "Player";
                        part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                            part.transform, SnapSteeringRightName, "no2ndsnap", SnapSteeringOnCockpit);
                        part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform,
                            part.transform, SnapSteeringRightName, "no2ndsnap", SnapSteeringOnCockpit);

                        SetMaterial(part, CockpitMaterial);


                        return part;
                    }

                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Attach left steer error " + ex);
        }

        return null;
    }

    /// <summary>
    /// Mounts the first engine in catalog order that is active or equals id, snapped to the module.
    /// Any exception is logged and the method returns null.
    /// </summary>
    public GameObject AttachEngine(GameObject attachedGO, int id = 0)
    {
        try
        {
            for (var i = 0; i < Engines.Count; i++)
            {
                for (var p = 0; p < Globals.Players[_playerIndex].SpaceShips[0].PartsActive.Count; p++)
                {
                    if (Engines[i].ID == Globals.Players[_playerIndex].SpaceShips[0].PartsActive[p] ||
                        Engines[i].ID == id)
                    {
                        GameObject part = Instantiate(Engines[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);
                        part.tag = "Player";
                        part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                            part.transform, SnapEngineName, "no2ndsnap", SnapEngineOnModule);
                        part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform,
                            part.transform, SnapEngineName, "no2ndsnap", SnapEngineOnModule);

                        SetMaterial(part, Engines[i].Material);
                        return part;
                    }

                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Attach engine error " + ex);
        }

        return null;
    }

    /// <summary>
    /// Unlike the other holders, it passes "WEAPONDOCK-SNAP" as the middle snap argument and takes
    /// the holder prefab from the caller.
    /// </summary>
    public GameObject AttachLaserHolder(GameObject laserHolderGO, GameObject attachedGO, Material material)
    {
        if (attachedGO != null)
        {
            GameObject part = Instantiate(laserHolderGO, Vector3.zero, Quaternion.identity, attachedGO.transform);
            part.tag = "Player";
            part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                part.transform, SnapWeaponHolderName, "WEAPONDOCK-SNAP", SnapWeaponHolderOnCockpit);
            part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform,
                part.transform, SnapWeaponHolderName, "WEAPONDOCK-SNAP", SnapWeaponHolderOnCockpit);
            
            SetMaterial(part, material);
            return part;
        }

        return null;
    }

    /// <summary>
    /// Mounts the small holder on a cockpit; returns null when attachedGO is null.
    /// </summary>
    public GameObject AttachWeaponHolder(GameObject attachedGO, Material material)
    {
        if (attachedGO != null)
        {
            GameObject part = Instantiate(WeaponHolderSmall.Part, Vector3.zero, Quaternion.identity, attachedGO.transform);
            part.tag = "Player";
            part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                part.transform, SnapWeaponHolderName, "no2ndsnap", SnapWeaponHolderOnCockpit);
            part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform,
                part.transform, SnapWeaponHolderName, "no2ndsnap", SnapWeaponHolderOnCockpit);

            SetMaterial(part, material);
            return part;
        }

        return null;
    }

    /// <summary>
    /// Mounts a small holder on wing slot num, which must match a snap name on the wing.
    /// </summary>
    public GameObject AttachWeaponHolderToWing(GameObject attachedGO, int num, Material material)
    {
        if (attachedGO != null)
        {
            GameObject part = Instantiate(WeaponHolderSmall.Part, Vector3.zero, Quaternion.identity, attachedGO.transform);
            part.tag = "Player";
            part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                part.transform, SnapWeaponHolderToWingName + num.ToString(), "no2ndsnap", SnapWeaponHolderOnWing);
            part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform,
                part.transform, SnapWeaponHolderToWingName + num.ToString(), "no2ndsnap", SnapWeaponHolderOnWing);

            SetMaterial(part, material);
            return part;
        }

        return null;
    }

    /// <summary>
    /// Big-holder version of AttachWeaponHolderToWing, using SnapWeaponBigHolderOnWing on the wing
    /// side.
    /// </summary>
    public GameObject AttachWeaponHolderBigToWing(GameObject attachedGO, int num, Material material)
    {
        if (attachedGO != null)
        {
            GameObject part = Instantiate(WeaponHolderBig.Part, Vector3.zero, Quaternion.identity, attachedGO.transform);
            part.tag = "Player";
            part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                part.transform, SnapWeaponHolderToWingName + num.ToString(), "no2ndsnap", SnapWeaponBigHolderOnWing);
            part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform,
                part.transform, SnapWeaponHolderToWingName + num.ToString(), "no2ndsnap", SnapWeaponBigHolderOnWing);

            SetMaterial(part, material);
            return part;
        }

        return null;
    }

    /// <summary>
    /// Mounts the first left wing in catalog order that is active or equals id; returns null if
    /// none matches.
    /// </summary>
    public GameObject AttachLeftWing(GameObject attachedGO, int id = 0)
    {
        for (var i = 0; i < WingsLeft.Count; i++)
        {
            for (var p = 0; p < Globals.Players[_playerIndex].SpaceShips[0].PartsActive.Count; p++)
            {
                if (WingsLeft[i].ID == Globals.Players[_playerIndex].SpaceShips[0].PartsActive[p] ||
                    WingsLeft[i].ID == id)
                {


                    GameObject part = Instantiate(WingsLeft[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);
                    part.tag = "Player";
                    part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                        part.transform, SnapWingLeftName, "no2nd", SnapWingOnModule);
                    part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform,
                        part.transform, SnapWingLeftName, "no2nd", SnapWingOnModule);

                    SetMaterial(part, WingsLeft[i].Material);


                    return part;
                }

            }

        }
        return null;
    }

    /// <summary>
    /// Mounts the first right wing in catalog order that is active or equals id. Its match does not
    /// depend on the left wing chosen.
    /// </summary>
    public GameObject AttachRightWing(GameObject attachedGO, int id = 0)
    {
        for (var i = 0; i < WingsRight.Count; i++)
        {
            for (var p = 0; p < Globals.Players[_playerIndex].SpaceShips[0].PartsActive.Count; p++)
            {
                if (WingsRight[i].ID == Globals.Players[_playerIndex].SpaceShips[0].PartsActive[p] ||
                    WingsRight[i].ID == id)
                {
                    GameObject part = Instantiate(WingsRight[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);
                    part.tag = "Player";
                    part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                        part.transform, SnapWingRightName, "no2nd", SnapWingOnModule);
                    part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform,
                        part.transform, SnapWingRightName, "no2nd", SnapWingOnModule);

                    SetMaterial(part, WingsRight[i].Material);

                    return part;
                }

            }

        }
        return null;
    }

    /// <summary>
    /// Mounts the first body in catalog order that is active or equals id, with no snap, at its
    /// parent's origin.
    /// </summary>
    public GameObject AttachBody(GameObject prefab, int id = 0)
    {
        for (var i = 0; i < Bodies.Count; i++)
        {
            for (var p = 0; p < Globals.Players[_playerIndex].SpaceShips[0].PartsActive.Count; p++)
            {

                if (Bodies[i].ID == Globals.Players[_playerIndex].SpaceShips[0].PartsActive[p] || Bodies[i].ID == id)
                {
                    GameObject part = Instantiate(Bodies[i].Part, Vector3.zero, Quaternion.identity, prefab.transform);
                    part.tag = "Player";

                    SetMaterial(part, Bodies[i].Material);
                    // In the hangar the body gets its two stilts here at weight 0.
                    if (GameManager.Instance.State == GameManager.States.Hangar)
                    {
                        SetBlendShapes(null, part, false, true);
                    }

                    return part;
                }

            }
        }
        return null;
    }

    /// <summary>
    /// Assigns one material to every renderer under addGo, skipping objects tagged "Particle".
    /// GetComponentsInChildren includes addGo itself, so the root renderer is covered by the loop
    /// as well.
    /// </summary>
    void SetMaterial(GameObject addGo, Material material)
    {
        if (addGo != null)
        {
            if (addGo.GetComponent<Renderer>() != null && !addGo.CompareTag("Particle"))
            {
                addGo.GetComponent<Renderer>().material = material;
            }

            foreach (Renderer rend in addGo.GetComponentsInChildren<Renderer>())
            {
                if (!rend.CompareTag("Particle"))
                {
                    rend.GetComponent<Renderer>().material = material;
                }
            }
        }
    }

    /// <summary>
    /// Walks the cockpits in catalog order and takes the first that equals id or is active. An
    /// earlier active cockpit therefore wins over a later one named by id. Both cases record
    /// _cockpitID.
    /// </summary>
    public GameObject AttachCockpit(GameObject attachedGO, bool setpos, int id = 0)
    {
        for (var i = 0; i < Cockpits.Count; i++)
        {
            // This branch does not update CockpitMaterial, so steering parts attached afterwards
            // keep the previous cockpit's material.
            if (Cockpits[i].ID == id)
            {
                _cockpitID = Cockpits[i].ID;
                GameObject part = Instantiate(Cockpits[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);
                part.tag = "Player";
                if (setpos)
                {

                    part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                        part.transform, SnapCockpitName, "no2ndsnap", SnapCockpitOnModule);
                    part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform, part.transform,
                        SnapCockpitName, "no2ndsnap", SnapCockpitOnModule);
                }

                SetMaterial(part, Cockpits[i].Material);
                return part;

            }
            for (var p = 0; p < Globals.Players[_playerIndex].SpaceShips[0].PartsActive.Count; p++)
            {
                if (Cockpits[i].ID == Globals.Players[_playerIndex].SpaceShips[0].PartsActive[p])
                {
                    _cockpitID = Cockpits[i].ID;
                    GameObject part = Instantiate(Cockpits[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);
                    part.tag = "Player";
                    if (setpos)
                    {
                        part.transform.localPosition = Creatorhelper.GetPositionSnapAt(attachedGO.transform,
                            part.transform, SnapCockpitName, "no2ndsnap", SnapCockpitOnModule);
                        part.transform.localRotation = Creatorhelper.GetRotationSnapAt(attachedGO.transform, part.transform,
                            SnapCockpitName, "no2ndsnap", SnapCockpitOnModule);
                    }

                    CockpitMaterial = Cockpits[i].Material;

                    SetMaterial(part, CockpitMaterial);
                    return part;
                }

            }
        }
        return null;
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Removes from PartsActive every id in the category that partIndex belongs to, for cockpits,
    /// bodies, left wings, left steerings and engines. Ids of other categories leave the list
    /// unchanged.
    /// </summary>
    public void ClearSimilarParts(int playerIndex, int partIndex)
    {
        if (instance.Cockpits.Exists(m => m.ID == partIndex))
        {
            foreach (Globals.ShipPart copart in instance.Cockpits)
            {
                if (Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(copart.ID))
                {
                    // List.Remove drops only the first occurrence, so an id present twice keeps
                    // one copy.
                    Globals.Players[playerIndex].SpaceShips[0].PartsActive.Remove(copart.ID);
                }
            }
        }

        if (instance.Bodies.Exists(m => m.ID == partIndex))
        {
            foreach (Globals.ShipPart copart in instance.Bodies)
            {
                if (Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(copart.ID))
                {
                    Globals.Players[playerIndex].SpaceShips[0].PartsActive.Remove(copart.ID);
                }
            }
        }

        if (instance.WingsLeft.Exists(m => m.ID == partIndex))
        {
            foreach (Globals.ShipPart copart in instance.WingsLeft)
            {
                if (Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(copart.ID))
                {
                    Globals.Players[playerIndex].SpaceShips[0].PartsActive.Remove(copart.ID);
                }
            }
        }

        if (instance.SteeringsLeft.Exists(m => m.ID == partIndex))
        {
            foreach (Globals.ShipPart copart in instance.SteeringsLeft)
            {
                if (Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(copart.ID))
                {
                    Globals.Players[playerIndex].SpaceShips[0].PartsActive.Remove(copart.ID);
                }
            }
        }
        if (instance.Engines.Exists(m => m.ID == partIndex))
        {
            foreach (Globals.ShipPart copart in instance.Engines)
            {
                if (Globals.Players[playerIndex].SpaceShips[0].PartsActive.Contains(copart.ID))
                {
                    Globals.Players[playerIndex].SpaceShips[0].PartsActive.Remove(copart.ID);
                }
            }
        }
    }

    /// <summary>
    /// Returns the position of partId within the first list that holds it, searched in order
    /// cockpits, bodies, left wings, small weapons, big weapons, left steerings, engines and
    /// equipment; returns -1 if none. Callers index one particular list with the result, so an id
    /// must not also appear in an earlier list.
    /// </summary>
    public  int GetSlotIndexById(int partId)
    {
        if (instance.Cockpits.Exists(m => m.ID == partId))
        {
            return instance.Cockpits.FindIndex(m => m.ID == partId);
        }
        if (instance.Bodies.Exists(m => m.ID == partId))
        {
            return instance.Bodies.FindIndex(m => m.ID == partId);
        }
        if (instance.WingsLeft.Exists(m => m.ID == partId))
        {
            return instance.WingsLeft.FindIndex(m => m.ID == partId);
        }
        if (instance.WeaponsSmall.Exists(m => m.ID == partId))
        {
            return instance.WeaponsSmall.FindIndex(m => m.ID == partId);
        }
        if (instance.WeaponsBig.Exists(m => m.ID == partId))
        {
            return instance.WeaponsBig.FindIndex(m => m.ID == partId);
        }
        if (instance.SteeringsLeft.Exists(m => m.ID == partId))
        {
            return instance.SteeringsLeft.FindIndex(m => m.ID == partId);
        }
        if (instance.Engines.Exists(m => m.ID == partId))
        {
            return instance.Engines.FindIndex(m => m.ID == partId);
        }
        if (instance.EquipmentLeft.Exists(m => m.ID == partId))
        {
            return instance.EquipmentLeft.FindIndex(m => m.ID == partId);
        }

        return -1;
    }

    /// <summary>
    /// Same search order as GetSlotIndexById, returning the part itself or null. Single throws if
    /// one list holds the id twice.
    /// </summary>
    public Globals.ShipPart GetSlotPart(int partId)
    {
        if (instance.Cockpits.Exists(m => m.ID == partId))
        {
            return instance.Cockpits.Single(m => m.ID == partId);
        }

        if (instance.Bodies.Exists(m => m.ID == partId))
        {
            return instance.Bodies.Single(m => m.ID == partId);
        }

        if (instance.WingsLeft.Exists(m => m.ID == partId))
        {
            return instance.WingsLeft.Single(m => m.ID == partId);
        }

        if (instance.WeaponsSmall.Exists(m => m.ID == partId))
        {
            return instance.WeaponsSmall.Single(m => m.ID == partId);
        }

        if (instance.WeaponsBig.Exists(m => m.ID == partId))
        {
            return instance.WeaponsBig.Single(m => m.ID == partId);
        }

        if (instance.SteeringsLeft.Exists(m => m.ID == partId))
        {
            return instance.SteeringsLeft.Single(m => m.ID == partId);
        }

        if (instance.Engines.Exists(m => m.ID == partId))
        {
            return instance.Engines.Single(m => m.ID == partId);
        }

        if (instance.EquipmentLeft.Exists(m => m.ID == partId))
        {
            return instance.EquipmentLeft.Single(m => m.ID == partId);
        }

        return null;
    }

    #endregion
}
