/*
 * Builds enemy ship GameObjects at runtime by spawning a base prefab and snapping per-race part
 * prefabs onto it: body, cockpit, steering, wings, booster, weapons and transport cube.
 * InitEnemyShip finds the enemy's settings by ID and stores the race and the settings position in
 * two private fields. It then calls the Attach helpers, which read those fields to choose the
 * race's part lists and the material to apply. Parts that thrust or fire are added to the prefab's
 * EngineManager and WeaponManager, and both are initialized only after every part is attached.
 * Some enemy IDs (100, 102 to 105, 107, 200 and above) get special layouts from hard-coded
 * branches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Scene singleton that holds the part catalogs and assembles ships from them. InitEnemyShip must
/// run before any Attach helper, including the public AttachBody and AttachCockpit, because they
/// read _raceIndex and _enemyIndex, which only it sets.
/// </summary>
public class EnemyCreator : MonoBehaviour
{
    /// <summary>
    /// Claimed by the first instance to run Awake; later duplicates destroy themselves.
    /// </summary>
    public static EnemyCreator instance;

    /// <summary>
    /// Per-enemy configuration, serializable so it can be set in the inspector. A part ID of -1
    /// leaves that part off; the checks use "&gt; -1", so any negative value skips the part.
    /// </summary>
    [Serializable]
    public class CEnemySettings
    {
        /// <summary>
        /// Compared with the enemyIndex argument of InitEnemyShip, not with the entry's position in
        /// EnemySettings.
        /// </summary>
        public int EnemyID;
        public string Name;
        public Globals.WeaponTypes WeaponType;
        /// <summary>
        /// Root object spawned for the ship. InitEnemyShip calls its EngineManager and
        /// EnemyController without null checks, so if either is missing the call throws and the
        /// catch there logs it.
        /// </summary>
        public GameObject EnemyPrefab;
        /// <summary>
        /// SetMaterial gives this to the renderers of each part it attaches.
        /// </summary>
        public Material EnemyMaterial;

        public int BodyID = -1;
        public int CockpitID = -1;
        public int SteerID = -1;
        public int BoosterID = -1;
        public int WingsID = -1;
    }

    public CEnemySettings[] EnemySettings;

    /// <summary>
    /// Snap point names passed to Creatorhelper.GetPositionSnapAt and GetRotationSnapAt. Each
    /// Attach helper passes one of the plain names first and an "...On..." name last, for example
    /// SnapEngineName with SnapEngineOnModule.
    /// </summary>
    public string SnapWeaponSmallName;
    public string SnapWeaponHolderName;
    public string SnapWeaponHolderToWingName;
    public string SnapEngineName;
    public string SnapSteeringLeftName;
    public string SnapSteeringRightName;
    public string SnapCockpitName;
    public string SnapCockpitName2;
    public string SnapCockpitOnModule;
    public string SnapWingLeftName;
    public string SnapWingRightName;
    public string SnapSteeringOnCockpit;
    public string SnapWeaponOnHolder;
    public string SnapEngineOnModule;
    public string SnapWeaponHolderOnCockpit;
    public string SnapWeaponHolderOnWing;
    public string SnapWingOnModule;
    public string SnapWeaponToWingName;
    public string SnapWeaponOnWing;
    /// <summary>
    /// Part catalogs indexed by race; _raceIndex picks the entry every Attach helper reads.
    /// </summary>
    public List<RacePart> RaceParts;

    /// <summary>
    /// Written by InitEnemyShip only when a settings entry matches, and read by every Attach helper
    /// and SetMaterial. The value persists between calls, so a later direct AttachBody call uses
    /// the last ship's race.
    /// </summary>
    private int _raceIndex;
    /// <summary>
    /// Position of the matched entry in EnemySettings, not its EnemyID. SetMaterial uses it to
    /// fetch EnemyMaterial.
    /// </summary>
    private int _enemyIndex;

    /// <summary>
    /// Keeps a single instance: the first object to wake claims instance, and any other destroys
    /// its whole GameObject.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Returns the assembled ship parented under parent and spawned at the world origin. Returns
    /// null when no setting has an EnemyID equal to enemyIndex. If an attach step throws, the error
    /// is logged and the partly built ship is still returned.
    /// </summary>
    public GameObject InitEnemyShip(int raceIndex, int enemyIndex, bool isNew, Transform parent)
    {
        CEnemySettings actualES = null;

        // The loop does not stop at a match, so with duplicate EnemyIDs the last matching entry
        // wins.
        for (int i = 0; i < EnemySettings.Length; i++)
        {
            if (EnemySettings[i].EnemyID == enemyIndex)
            {
                actualES = EnemySettings[i];
                // Both fields must be set before any Attach call below, because the helpers read
                // them instead of taking parameters.
                _raceIndex = raceIndex;
                _enemyIndex = i;
            }
        }

        if (actualES == null)
        {
            Debug.LogError("Enemy setting missing: " + enemyIndex);
            return null;
        }

        var goObj = Instantiate(actualES.EnemyPrefab, Vector3.zero, Quaternion.identity, parent);

        var engMan = goObj.GetComponent<EngineManager>();
        var wepMan = goObj.GetComponent<WeaponManager>();


        try
        {
            // actualAttachment hosts the wings, booster and transport cube. It becomes the body,
            // or the cockpit part when there is no body, and stays the root when neither exists.
            var actualAttachment = goObj;

            if (actualES.BodyID > -1)
            {
                actualAttachment = AttachBody(goObj, actualES.BodyID);
                Creatorhelper.AddCollider(actualAttachment, "Enemy", !Globals.IsSideScroller);
            }

            // Hosts the steering and weapons. It stays the root goObj unless a cockpit is snapped
            // onto a body, in which case it becomes that cockpit.
            var lastAttatchment = goObj;

            if (actualES.CockpitID > -1)
            {
                if (actualES.BodyID == -1)
                {
                    // With no body, the cockpit part itself becomes the base that wings and
                    // boosters attach to. The cockpit ID is looked up in the Cockpits list here.
                    actualAttachment = AttachBody(goObj, RaceParts[_raceIndex].Cockpits[0].ID, !Globals.IsSideScroller);

                    // Enemies 200 and 210 get an extra engine part with ID 0 on the cockpit base.
                    // It is moved 0.8 along local X and registered as a rightward "flame" engine
                    // of size 1.
                    if (enemyIndex == 200 || enemyIndex == 210)
                    {
                        var engBullet = AttachEngine(actualAttachment, 0);
                        engBullet.transform.localPosition = new Vector3(0.8f, 0, 0);

                        engMan.Engines.Add(new EngineManager.EnginePart()
                        {
                            EngineDirection = EngineManager.Directions.Right,
                            EngineGO = Creatorhelper.GetEngineFromGO(engBullet, "flame"),
                            Size = 1f
                        });

                        Creatorhelper.AddCollider(engBullet, "Enemy");
                    }


                    Creatorhelper.AddCollider(actualAttachment, "Enemy", !Globals.IsSideScroller);
                }
                else
                {
                    // With a body present, the cockpit snaps onto it and becomes the mount for
                    // steering and weapons.
                    lastAttatchment = AttachCockpit(actualAttachment, actualES.CockpitID);
                }

                // In the no-body branch lastAttatchment is still the root goObj, so this collider
                // goes on the root; with a body it goes on the cockpit.
                Creatorhelper.AddCollider(lastAttatchment, "Enemy", !Globals.IsSideScroller);
            }

            // Only the left list is checked for entries, but the same SteerID is then looked up in
            // both lists. The left thruster is registered as Down and the right as Up, both at
            // size 0.6, passing "left" or "right" to GetEngineFromGO.
            if (RaceParts[_raceIndex].SteeringsLeft.Count > 0 && actualES.SteerID > -1)
            {
                var engLeft = AttachLeftSteer(lastAttatchment, actualES.SteerID);

                engMan.Engines.Add(new EngineManager.EnginePart()
                {
                    EngineDirection = EngineManager.Directions.Down,
                    EngineGO = Creatorhelper.GetEngineFromGO(engLeft, "left"),
                    Size = 0.6f
                }
                );

                var engRight = AttachRightSteer(lastAttatchment, actualES.SteerID);
                engMan.Engines.Add(new EngineManager.EnginePart()
                {
                    EngineDirection = EngineManager.Directions.Up,
                    EngineGO = Creatorhelper.GetEngineFromGO(engRight, "right"),
                    Size = 0.6f
                }
                );
            }

            // Declared outside the if so the wing-weapon step and the Movables setup can read
            // them. They stay null when the race has no left wings or WingsID is negative.
            GameObject wingLeft = null;
            GameObject wingRight = null;


            if (RaceParts[_raceIndex].WingsLeft.Count > 0 && actualES.WingsID > -1)
            {
                wingLeft = AttachLeftWing(actualAttachment, actualES.WingsID);
                Creatorhelper.AddCollider(wingLeft, "Enemy", !Globals.IsSideScroller);
                wingRight = AttachRightWing(actualAttachment, actualES.WingsID);
                Creatorhelper.AddCollider(wingRight, "Enemy", !Globals.IsSideScroller);
            }

            // Race 0 boosters register a "plasma" engine of size 1; other races register a "flame"
            // engine of size 4. Both point Right.
            if (actualES.BoosterID > -1)
            {
                var newGOBooster = AttachEngine(actualAttachment, actualES.BoosterID);

                if (raceIndex == 0)
                {
                    engMan.Engines.Add(new EngineManager.EnginePart()
                    {
                        EngineDirection = EngineManager.Directions.Right,
                        EngineGO = Creatorhelper.GetEngineFromGO(newGOBooster, "plasma"),
                        Size = 1f
                    }
                    );
                }
                else
                {
                    engMan.Engines.Add(new EngineManager.EnginePart()
                    {
                        EngineDirection = EngineManager.Directions.Right,
                        EngineGO = Creatorhelper.GetEngineFromGO(newGOBooster, "flame"),
                        Size = 4f
                    }
                    );
                }

                Creatorhelper.AddCollider(newGOBooster, "Enemy");
            }


            // Weapon layout by ID: 200 to 299 get one weapon, 300 and up get a left and right
            // pair, and IDs below 200 get one weapon on the default snaps. ID 100, the transport,
            // gets none. All use the race's first small weapon, and none is attached when the race
            // has no small weapons.
            if (enemyIndex >= 200 && RaceParts[_raceIndex].WeaponsSmall.Count > 0)
            {
                if (enemyIndex >= 200 && enemyIndex < 300)
                {
                    var weaponLeft = AttachWeapon(lastAttatchment, RaceParts[_raceIndex].WeaponsSmall[0].ID, "SNAP-WEAPON-TOP", "WEAPONDOCK-SNAP");
                    // The last argument is true only when the configured weapon type is Default.
                    wepMan.AddWeapon(weaponLeft, actualES.WeaponType, actualES.WeaponType == Globals.WeaponTypes.Default);
                }
                else
                {
                    // With useonlySpecial true, both snap calls get an extra true argument. The
                    // second snap name AttachWeapon uses is otherName, because it is non-empty.
                    var weaponLeft = AttachWeapon(lastAttatchment, RaceParts[_raceIndex].WeaponsSmall[0].ID, "SNAP-WEAPON-LEFT", "SNAP-WEAPON-TOP", true);
                    wepMan.AddWeapon(weaponLeft, actualES.WeaponType, true);

                    var weaponRight = AttachWeapon(lastAttatchment, RaceParts[_raceIndex].WeaponsSmall[0].ID, "SNAP-WEAPON-RIGHT", "SNAP-WEAPON-TOP", true);
                    wepMan.AddWeapon(weaponRight, actualES.WeaponType, true);
                }
            }
            else if (enemyIndex != 100 && RaceParts[_raceIndex].WeaponsSmall.Count > 0)
            {
                var weaponLeft = AttachWeapon(lastAttatchment, RaceParts[_raceIndex].WeaponsSmall[0].ID);

                wepMan.AddWeapon(weaponLeft, actualES.WeaponType, true);
            }

            // IDs 102, 103, 104, 105 and 107 also carry one weapon on snap point 0 of each wing,
            // added with false as the last AddWeapon argument. A null wing or an empty
            // small-weapon list makes these calls throw, and the catch then ends assembly.
            if (enemyIndex == 102 || enemyIndex == 103 || enemyIndex == 104 || enemyIndex == 105 || enemyIndex == 107)
            {
                var weaponWingLeft = AttachWeaponToWing(wingLeft, 0, RaceParts[_raceIndex].WeaponsSmall[0].ID);
                wepMan.AddWeapon(weaponWingLeft, actualES.WeaponType, false);

                var weaponWingRight = AttachWeaponToWing(wingRight, 0, RaceParts[_raceIndex].WeaponsSmall[0].ID);
                wepMan.AddWeapon(weaponWingRight, actualES.WeaponType, false);

                // Scaling the root scales every attached part with it, e.g. 103 and 104 become 1.5
                // times larger.
                if (enemyIndex == 103 || enemyIndex == 104)
                    goObj.transform.localScale = Vector3.one * 1.5f;
                else if (enemyIndex == 105)
                    goObj.transform.localScale = Vector3.one * 1.6f;
            }

            var enem = goObj.GetComponent<EnemyController>();

            // Gives the controller the settings entry this ship was built from.
            enem.EnemySettings = actualES;

            // The transport gets a cube on its base and cannot shoot; the weapon branches above
            // already skip ID 100.
            if (enemyIndex == 100) //Transport
            {
                AttachTransportCube(actualAttachment, RaceParts[_raceIndex].TransportCube[0].ID);
                goObj.GetComponent<EnemyController>().CanShoot = false;
            }

            // Runs after every Engines entry has been added above: the extra cockpit engine, the
            // steering thrusters and the booster.
            engMan.InitializeEngines(true);

            // WeaponManager is checked for null only here; the AddWeapon calls above would already
            // have thrown into the catch.
            if (wepMan != null)
            {
                wepMan.InitializeWeapons();
            }

            // Movables set on the prefab are kept. Only when there are none are the two wings
            // registered, with mirrored AxisX values of 0.3 and -0.3 at speed 4. Without both
            // wings the list is left empty but not null.
            if (enem.Movables == null || enem.Movables.Count == 0)
            {
                enem.Movables = new List<EnemyController.Movable>();

                if (wingLeft != null && wingRight != null)
                {
                    enem.Movables.Add(new EnemyController.Movable()
                    {
                        PartGameObject = wingLeft,
                        AxisX = 0.3f,
                        Speed = 4f,
                        Index = 1
                    });

                    enem.Movables.Add(new EnemyController.Movable()
                    {
                        PartGameObject = wingRight,
                        AxisX = -0.3f,
                        Speed = 4f,
                        Index = 0,

                    });
                }
            }
        }
        catch (Exception ex)
        {
            // The exception is not rethrown, so a caller gets the partly assembled object and only
            // this log shows that assembly stopped.
            Debug.LogError("Error in Initenemyship: " + ex);
        }

        return goObj;
    }

    /// <summary>
    /// The snapping helpers share a pattern. Each searches the current race's list for the first
    /// part with the given ID and spawns it under attachedGO. It then sets the part's local
    /// position and rotation from Creatorhelper snap lookups and applies the enemy material. Each
    /// returns null when no part matches.
    /// </summary>
    private GameObject AttachLeftSteer(GameObject attachedGO, int id)
    {
        for (int i = 0; i < RaceParts[_raceIndex].SteeringsLeft.Count; i++)
        {
            if (RaceParts[_raceIndex].SteeringsLeft[i].ID == id)
            {
                // The host is the parent, so the snap results can be written as local position and
                // rotation.
                var goIn = Instantiate(RaceParts[_raceIndex].SteeringsLeft[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);

                // "no2ndsnap" fills the second-name slot, which AttachCockpit and AttachWeapon
                // fill with a real name.
                goIn.transform.localPosition = Creatorhelper.GetPositionSnapAt(
                    attachedGO.transform,
                    goIn.transform,
                    SnapSteeringLeftName, "no2ndsnap", SnapSteeringOnCockpit);
                goIn.transform.localRotation = Creatorhelper.GetRotationSnapAt(
                    attachedGO.transform,
                    goIn.transform,
                    SnapSteeringLeftName, "no2ndsnap", SnapSteeringOnCockpit);

                SetMaterial(goIn);

                return goIn;
            }
        }
        return null;
    }

    /// <summary>
    /// Uses no snap points. The cube keeps the world-origin position it is spawned at and is turned
    /// -90 degrees about X relative to the host.
    /// </summary>
    private GameObject AttachTransportCube(GameObject attachedGO, int id)
    {
        if (attachedGO != null)
        {
            for (int i = 0; i < RaceParts[_raceIndex].TransportCube.Count; i++)
            {
                if (RaceParts[_raceIndex].TransportCube[i].ID == id)
                {
                    var goIn = Instantiate(RaceParts[_raceIndex].TransportCube[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);

                    goIn.transform.localRotation = Quaternion.Euler(-90, 0, 0);

                    SetMaterial(goIn);

                    return goIn;
                }
            }
        }
        else
        {
            Debug.LogError("AttachWeapon Error: AttachedGo is null");
        }


        return null;
    }

    private GameObject AttachRightSteer(GameObject attachedGO, int id)
    {
        for (int i = 0; i < RaceParts[_raceIndex].SteeringsRight.Count; i++)
        {
            if (RaceParts[_raceIndex].SteeringsRight[i].ID == id)
            {
                var goIn = Instantiate(RaceParts[_raceIndex].SteeringsRight[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);

                goIn.transform.localPosition = Creatorhelper.GetPositionSnapAt(
                    attachedGO.transform,
                    goIn.transform,
                    SnapSteeringRightName, "no2ndsnap", SnapSteeringOnCockpit);
                goIn.transform.localRotation = Creatorhelper.GetRotationSnapAt(
                    attachedGO.transform,
                    goIn.transform,
                    SnapSteeringRightName, "no2ndsnap", SnapSteeringOnCockpit);

                SetMaterial(goIn);

                return goIn;
            }
        }
        return null;
    }

    /// <summary>
    /// Serves both the booster (BoosterID) and the extra engine with ID 0 on enemies 200 and 210.
    /// </summary>
    private GameObject AttachEngine(GameObject attachedGO, int id)
    {
        for (int i = 0; i < RaceParts[_raceIndex].Engines.Count; i++)
        {
            if (RaceParts[_raceIndex].Engines[i].ID == id)
            {
                var goIn = Instantiate(RaceParts[_raceIndex].Engines[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);

                goIn.transform.localPosition = Creatorhelper.GetPositionSnapAt(
                    attachedGO.transform,
                    goIn.transform,
                    SnapEngineName, "no2ndsnap", SnapEngineOnModule);
                goIn.transform.localRotation = Creatorhelper.GetRotationSnapAt(
                    attachedGO.transform,
                    goIn.transform,
                    SnapEngineName, "no2ndsnap", SnapEngineOnModule);

                SetMaterial(goIn);

                return goIn;
            }
        }
        return null;
    }

    /// <summary>
    /// The second snap name is otherName if it is non-empty, else searchNameSpecial, else
    /// "no2ndsnap". For example ("SNAP-WEAPON-TOP", "WEAPONDOCK-SNAP") resolves to
    /// "WEAPONDOCK-SNAP". useonlySpecial adds a trailing true to both snap calls.
    /// </summary>
    private GameObject AttachWeapon(GameObject attachedGO, int id, string searchNameSpecial = "", string otherName = "", bool useonlySpecial = false)
    {
        string name = "no2ndsnap";

        if (otherName != "")
        {
            name = otherName;
        }
        else if (searchNameSpecial != "")
        {
            name = searchNameSpecial;
        }

        // A null host is logged and null is returned, before any part is spawned.
        if (attachedGO != null)
        {
            for (int i = 0; i < RaceParts[_raceIndex].WeaponsSmall.Count; i++)
            {
                if (RaceParts[_raceIndex].WeaponsSmall[i].ID == id)
                {
                    GameObject goIn = Instantiate(RaceParts[_raceIndex].WeaponsSmall[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);

                    if (useonlySpecial)
                    {
                        goIn.transform.localPosition = Creatorhelper.GetPositionSnapAt(
                        attachedGO.transform,
                        goIn.transform,
                        SnapWeaponSmallName, name, SnapWeaponOnHolder, true);
                        goIn.transform.localRotation = Creatorhelper.GetRotationSnapAt(
                            attachedGO.transform,
                            goIn.transform,
                            SnapWeaponSmallName, name, SnapWeaponOnHolder, true);
                    }
                    else
                    {
                        goIn.transform.localPosition = Creatorhelper.GetPositionSnapAt(
                        attachedGO.transform,
                        goIn.transform,
                        SnapWeaponSmallName, name, SnapWeaponOnHolder);
                        goIn.transform.localRotation = Creatorhelper.GetRotationSnapAt(
                            attachedGO.transform,
                            goIn.transform,
                            SnapWeaponSmallName, name, SnapWeaponOnHolder);
                    }

                    SetMaterial(goIn);

                    return goIn;
                }
            }
        }
        else
        {
            Debug.LogError("AttachWeapon Error: AttachedGo is null");
        }

        return null;
    }

    /// <summary>
    /// num picks a numbered snap on the wing: with num 0 the host snap name is SnapWeaponToWingName
    /// followed by "0". attachedGO must be non-null when a part matches, since its transform is
    /// read without a check.
    /// </summary>
    private GameObject AttachWeaponToWing(GameObject attachedGO, int num, int id)
    {
        for (int i = 0; i < RaceParts[_raceIndex].WeaponsSmall.Count; i++)
        {
            if (RaceParts[_raceIndex].WeaponsSmall[i].ID == id)
            {
                var goIn = Instantiate(RaceParts[_raceIndex].WeaponsSmall[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);

                goIn.transform.localPosition = Creatorhelper.GetPositionSnapAt(
                    attachedGO.transform,
                    goIn.transform,
                    SnapWeaponToWingName + num.ToString(), "no2ndsnap", SnapWeaponOnWing);
                goIn.transform.localRotation = Creatorhelper.GetRotationSnapAt(
                    attachedGO.transform,
                    goIn.transform,
                    SnapWeaponToWingName + num.ToString(), "no2ndsnap", SnapWeaponOnWing);

                SetMaterial(goIn);

                return goIn;
            }
        }

        return null;
    }

    /// <summary>
    /// The left and right wings share WingsID but come from separate lists. Each snaps with its own
    /// name against SnapWingOnModule.
    /// </summary>
    private GameObject AttachLeftWing(GameObject attachedGO, int id)
    {
        for (int i = 0; i < RaceParts[_raceIndex].WingsLeft.Count; i++)
        {
            if (RaceParts[_raceIndex].WingsLeft[i].ID == id)
            {
                var goIn = Instantiate(RaceParts[_raceIndex].WingsLeft[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);

                goIn.transform.localPosition = Creatorhelper.GetPositionSnapAt(
                    attachedGO.transform,
                    goIn.transform,
                    SnapWingLeftName, "no2ndsnap", SnapWingOnModule);
                goIn.transform.localRotation = Creatorhelper.GetRotationSnapAt(

                    attachedGO.transform,
                    goIn.transform,
                    SnapWingLeftName, "no2ndsnap", SnapWingOnModule);

                SetMaterial(goIn);

                return goIn;
            }
        }
        return null;
    }

    private GameObject AttachRightWing(GameObject attachedGO, int id)
    {
        for (int i = 0; i < RaceParts[_raceIndex].WingsRight.Count; i++)
        {
            if (RaceParts[_raceIndex].WingsRight[i].ID == id)
            {
                var goIn = Instantiate(RaceParts[_raceIndex].WingsRight[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);

                goIn.transform.localPosition = Creatorhelper.GetPositionSnapAt(
                    attachedGO.transform,
                    goIn.transform,
                    SnapWingRightName, "no2ndsnap", SnapWingOnModule);
                goIn.transform.localRotation = Creatorhelper.GetRotationSnapAt(
                    attachedGO.transform,
                    goIn.transform,
                    SnapWingRightName, "no2ndsnap", SnapWingOnModule);

                SetMaterial(goIn);

                return goIn;
            }
        }
        return null;
    }

    /// <summary>
    /// Uses no snap points: the part is spawned at the world origin, where InitEnemyShip also
    /// spawns the root, turned 90 degrees about world Y. fromCockpit picks the Cockpits or the
    /// Bodies list, and the matched index is read from that same list.
    /// </summary>
    public GameObject AttachBody(GameObject prefab, int id, bool fromCockpit = false)
    {
        var parts = fromCockpit ? RaceParts[_raceIndex].Cockpits : RaceParts[_raceIndex].Bodies;
        for (int i = 0; i < parts.Count; i++)
        {
            if (parts[i].ID == id)
            {
                GameObject attachedPart;

                if (fromCockpit)
                    attachedPart = Instantiate(RaceParts[_raceIndex].Cockpits[i].Part, Vector3.zero, Quaternion.Euler(0, 90, 0), prefab.transform);
                else
                    attachedPart = Instantiate(RaceParts[_raceIndex].Bodies[i].Part, Vector3.zero, Quaternion.Euler(0, 90, 0), prefab.transform);

                SetMaterial(attachedPart);

                return attachedPart;
            }
        }
        return null;
    }

    /// <summary>
    /// Assigns EnemyMaterial to the root's renderer whatever its tag. It then assigns it to every
    /// renderer from GetComponentsInChildren, which includes the root's own, skipping those tagged
    /// "Particle".
    /// </summary>
    private void SetMaterial(GameObject addGo)
    {
        if (addGo.GetComponent<Renderer>() != null)
            addGo.GetComponent<Renderer>().material = EnemySettings[_enemyIndex].EnemyMaterial;

        foreach (Renderer child in addGo.GetComponentsInChildren<Renderer>())
        {
            if (!child.CompareTag("Particle"))
                child.GetComponent<Renderer>().material = EnemySettings[_enemyIndex].EnemyMaterial;
        }
    }

    /// <summary>
    /// Public like AttachBody and likewise relies on the fields set by the last InitEnemyShip. It
    /// is the only helper that passes two host snap names, SnapCockpitName and SnapCockpitName2.
    /// </summary>
    public GameObject AttachCockpit(GameObject attachedGO, int id)
    {
        for (int i = 0; i < RaceParts[_raceIndex].Cockpits.Count; i++)
        {
            if (RaceParts[_raceIndex].Cockpits[i].ID == id)
            {
                var goIn = Instantiate(RaceParts[_raceIndex].Cockpits[i].Part, Vector3.zero, Quaternion.identity, attachedGO.transform);

                goIn.transform.localPosition = Creatorhelper.GetPositionSnapAt(
                    attachedGO.transform,
                    goIn.transform,
                    SnapCockpitName, SnapCockpitName2, SnapCockpitOnModule);
                goIn.transform.localRotation = Creatorhelper.GetRotationSnapAt(
                    attachedGO.transform,
                    goIn.transform,
                    SnapCockpitName, SnapCockpitName2, SnapCockpitOnModule);

                SetMaterial(goIn);

                return goIn;
            }
        }
        return null;
    }

    /// <summary>
    /// One race's catalogs of ShipPart entries; the helpers match on each entry's ID and spawn its
    /// Part.
    /// </summary>
    [Serializable]
    public class RacePart
    {
        public List<Globals.ShipPart> Bodies;
        public List<Globals.ShipPart> WeaponsSmall;
        public List<Globals.ShipPart> WeaponHolders;
        public List<Globals.ShipPart> Engines;
        public List<Globals.ShipPart> SteeringsLeft;
        public List<Globals.ShipPart> SteeringsRight;
        public List<Globals.ShipPart> Cockpits;
        public List<Globals.ShipPart> WingsLeft;
        public List<Globals.ShipPart> WingsRight;
        public List<Globals.ShipPart> TransportCube;
    }

}
