/*
 * Builds a player ship for a showcase one part at a time, stepping through PlayerCreator's part
 * catalogs. Once _timeElapsed passes ChangeTime, Update runs the first branch whose condition
 * still holds, attaches one part and resets the timer. The order is: base ship, then every
 * cockpit, small front weapon, body, wing pair and engine in turn, each replacing the previous
 * one. Then come six wing weapons, two big wing weapons and two rockets. Every step, including
 * those whose own test uses ChangeTime / 3f, first passes the outer ChangeTime check. Later parts
 * hang off CockpitGO, BodyGO and the wing objects left by earlier steps, so the branch order
 * matters.
 */
using UnityEngine;

public class PresentationTargetRandomizer : MonoBehaviour
{
    public bool growing = true;
    public float ChangeTime = 1;
    public Material Material1;
    public Material Material2;
    public Material Material3;

    /// <summary>
    /// Seconds since the last step. A negative value delays the next step by that many extra
    /// seconds.
    /// </summary>
    float _timeElapsed;
    int _material;

    public GameObject CockpitGO;
    public int CockPitIndex;
    public GameObject FrontWeaponGO;
    public GameObject WeaponHolder;
    public int FrontWeaponIndex;
    public GameObject BodyGO;
    public int BodyIndex;
    public GameObject WingsLeftGO;
    public GameObject WingsRightGO;
    public int WingsIndex;
    public GameObject BoosterGO;
    public int BoosterIndex;

    public GameObject WeaponWing1;
    public GameObject WeaponWing2;
    public GameObject WeaponWing3;
    public GameObject WeaponWing4;
    public GameObject WeaponWing5;
    public GameObject WeaponWing6;

    public GameObject WeaponWing1B;
    public GameObject WeaponWing2B;
    public GameObject WeaponWing3B;
    public GameObject WeaponWing4B;
    public GameObject WeaponWing5B;
    public GameObject WeaponWing6B;

    public GameObject RocketLeft;
    public GameObject RocketRight;

    public int WeaponRotation;
    public bool WeaponWingMissing1 = true;
    public bool WeaponWingMissing2 = true;
    public bool WeaponWingMissing3 = true;
    public bool WeaponWingMissing4 = true;
    public bool WeaponWingMissing5 = true;
    public bool WeaponWingMissing6 = true;

    void Start()
    {
        // Forces 1920x1080 exclusive fullscreen at 60 Hz and keeps the cursor visible.
        Screen.SetResolution(1920, 1080, FullScreenMode.ExclusiveFullScreen, 60);
        Cursor.visible = true;
    }

    void Update()
    {
        _timeElapsed += Time.deltaTime;

        if (_timeElapsed > ChangeTime)
        {
            // Runs once, while this object has no children and no cockpit exists. It creates the
            // base ship, parents it with a zeroed local transform and points its engine along this
            // object's forward axis.
            if (transform.childCount == 0 && CockpitGO == null)
            {
                GameObject ge = PlayerCreator.instance.InitPlayerShip(0, false, false, true, false, false);
                ge.transform.parent = this.transform;
                ge.transform.localPosition = Vector3.zero;
                ge.transform.localRotation = Quaternion.identity;
                ge.GetComponentInChildren<EngineManager>().SetDirection(transform.forward);
                _timeElapsed = 0;
                // Leaves the first ship of the first player with only part 0 marked active.
                Globals.Players[0].SpaceShips[0].PartsActive.Clear();
                Globals.Players[0].SpaceShips[0].PartsActive.Add(0);
                transform.GetChild(0).GetChild(3).gameObject.SetActive(false);
                // DestroyImmediate removes the ship's fourth child (index 3) at once, so later
                // childCount and GetChild reads already see it gone.
                DestroyImmediate(transform.GetChild(0).GetChild(3).gameObject);
                // A timer of -5 means the first cockpit appears ChangeTime + 5 seconds later, for
                // example 6 seconds when ChangeTime is 1.
                _timeElapsed = -5f;
                return;
            }

            else if (_timeElapsed > ChangeTime && CockPitIndex < PlayerCreator.instance.Cockpits.Count)
            {
                // Only on the first cockpit step: if the ship root still has a child at index 3,
                // it is removed again, and the childCount checks keep GetChild in range.
                if (CockPitIndex == 0 && transform.childCount > 0 && transform.GetChild(0).childCount > 3)
                {
                    transform.GetChild(0).GetChild(3).gameObject.SetActive(false);
                    DestroyImmediate(transform.GetChild(0).GetChild(3).gameObject);
                }

                if (CockpitGO != null)
                {
                    CockpitGO.SetActive(false);
                    DestroyImmediate(CockpitGO);
                }

                // The new cockpit goes on the ship root (child 0). After the increment below,
                // CockPitIndex - 1 names the cockpit now shown, and later branches read its
                // material from there.
                CockpitGO = PlayerCreator.instance.AttachCockpit(transform.GetChild(0).gameObject, true, PlayerCreator.instance.Cockpits[CockPitIndex].ID);

                // The left and right steering parts use fixed IDs and receive identical SetRate
                // values.
                var g = PlayerCreator.instance.AttachLeftSteer(CockpitGO, 402);
                var h = PlayerCreator.instance.AttachRightSteer(CockpitGO, 502);

                // DisableGO matches child names exactly, so only objects named exactly like these
                // afterburners under the cockpit are hidden.
                DisableGO(CockpitGO, "AfterburnerBackward");
                DisableGO(CockpitGO, "AfterburnerUp");
                DisableGO(CockpitGO, "AfterburnerDown");
                DisableGO(CockpitGO, "AfterburnerLeft");
                DisableGO(CockpitGO, "AfterburnerRight");

                Globals.SetRate(g, 100f, 0.4f, 0.1f, 0.06f);
                Globals.SetRate(h, 100f, 0.4f, 0.1f, 0.06f);

                CockPitIndex++;
                _timeElapsed = 0;
            }
            else if (_timeElapsed > ChangeTime && FrontWeaponIndex < PlayerCreator.instance.WeaponsSmall.Count)
            {
                if (FrontWeaponGO != null)
                {
                    FrontWeaponGO.SetActive(false);
                    DestroyImmediate(FrontWeaponGO);
                }

                // The holder is created only on the first front-weapon step, using the last
                // cockpit's material. This needs Cockpits to be non-empty, because CockPitIndex -
                // 1 would otherwise be -1. Every front weapon then attaches to this same holder.
                if (WeaponHolder == null)
                {
                    WeaponHolder = PlayerCreator.instance.AttachWeaponHolder(CockpitGO, PlayerCreator.instance.GetShipPart(PlayerCreator.instance.Cockpits[CockPitIndex - 1].ID).Material);
                }

                FrontWeaponGO = PlayerCreator.instance.AttachWeapon(WeaponHolder, PlayerCreator.instance.WeaponsSmall[FrontWeaponIndex].ID);
                DisableGO(FrontWeaponGO, "Flare");
                DisableGO(FrontWeaponGO, "Smoke");

                FrontWeaponIndex++;
                _timeElapsed = 0;
            }
            else if (_timeElapsed > ChangeTime && BodyIndex < PlayerCreator.instance.Bodies.Count)
            {
                if (BodyGO != null)
                {
                    BodyGO.SetActive(false);
                    DestroyImmediate(BodyGO);
                }

                BodyGO = PlayerCreator.instance.AttachBody(CockpitGO, PlayerCreator.instance.Bodies[BodyIndex].ID);
                // Zeroing the local transform places the body at the cockpit's origin and
                // orientation.
                BodyGO.transform.localPosition = Vector3.zero;
                BodyGO.transform.localRotation = Quaternion.identity;

                BodyIndex++;
                _timeElapsed = 0;
            }
            else if (_timeElapsed > ChangeTime && WingsIndex < PlayerCreator.instance.WingsLeft.Count)
            {
                // Both wings are swapped as a pair, so WingsRightGO must exist whenever
                // WingsLeftGO does.
                if (WingsLeftGO != null)
                {
                    WingsLeftGO.SetActive(false);
                    WingsRightGO.SetActive(false);
                    DestroyImmediate(WingsLeftGO);
                    DestroyImmediate(WingsRightGO);
                }

                WingsLeftGO = PlayerCreator.instance.AttachLeftWing(BodyGO, PlayerCreator.instance.WingsLeft[WingsIndex].ID);
                // WingsRight is read with the same index, so it needs an entry at every index
                // reached in WingsLeft.
                WingsRightGO = PlayerCreator.instance.AttachRightWing(BodyGO, PlayerCreator.instance.WingsRight[WingsIndex].ID);

                WingsIndex++;
                // After index 2 the index jumps to 6, skipping entries 3 to 5. With 8 left wings
                // the shown indexes are 0, 1, 2, 6 and 7; with 4 to 6 left wings the wing loop
                // ends after three pairs.
                if (WingsIndex == 3)
                    WingsIndex = 6;
                _timeElapsed = 0;
            }
            else if (_timeElapsed > ChangeTime && BoosterIndex < PlayerCreator.instance.Engines.Count)
            {
                if (BoosterGO != null)
                {
                    BoosterGO.SetActive(false);
                    DestroyImmediate(BoosterGO);
                }

                // The engine attaches to the current body and gets higher SetRate values than the
                // steering parts.
                BoosterGO = PlayerCreator.instance.AttachEngine(BodyGO, PlayerCreator.instance.Engines[BoosterIndex].ID);

                Globals.SetRate(BoosterGO, 200.0f, 0.6f, 0.3f, 0.12f);

                BoosterIndex++;
                _timeElapsed = 0;
            }

            else if (_timeElapsed > ChangeTime && WeaponWingMissing1)
            {
                WeaponWingMissing1 = false;

                WeaponHolder = PlayerCreator.instance.AttachWeaponHolderToWing(WingsLeftGO, 1, PlayerCreator.instance.GetShipPart(PlayerCreator.instance.Cockpits[CockPitIndex - 1].ID).Material);
                WeaponWing1 = PlayerCreator.instance.AttachWeapon(WeaponHolder, 103);
                // Stopping the particle systems keeps the weapon's effects idle on display.
                Globals.StopParticleSystems(WeaponWing1);

                _timeElapsed = 0;
            }
            else if (_timeElapsed > ChangeTime / 3f && WeaponWingMissing2)
            {
                WeaponWingMissing2 = false;

                WeaponHolder = PlayerCreator.instance.AttachWeaponHolderToWing(WingsLeftGO, 2, PlayerCreator.instance.GetShipPart(PlayerCreator.instance.Cockpits[CockPitIndex - 1].ID).Material);
                WeaponWing2 = PlayerCreator.instance.AttachWeapon(WeaponHolder, 106);
                Globals.StopParticleSystems(WeaponWing2);

                _timeElapsed = 0;
            }
            else if (_timeElapsed > ChangeTime / 3f && WeaponWingMissing3)
            {
                WeaponWingMissing3 = false;

                WeaponHolder = PlayerCreator.instance.AttachWeaponHolderToWing(WingsLeftGO, 3, PlayerCreator.instance.GetShipPart(PlayerCreator.instance.Cockpits[CockPitIndex - 1].ID).Material);
                WeaponWing3 = PlayerCreator.instance.AttachWeapon(WeaponHolder, 103);
                Globals.StopParticleSystems(WeaponWing3);

                _timeElapsed = 0;
            }

            else if (_timeElapsed > ChangeTime / 3f && WeaponWingMissing4)
            {
                WeaponWingMissing4 = false;

                WeaponHolder = PlayerCreator.instance.AttachWeaponHolderToWing(WingsRightGO, 1, PlayerCreator.instance.GetShipPart(PlayerCreator.instance.Cockpits[CockPitIndex - 1].ID).Material);
                WeaponWing4 = PlayerCreator.instance.AttachWeapon(WeaponHolder, 103);
                Globals.StopParticleSystems(WeaponWing4);

                _timeElapsed = 0;
            }
            else if (_timeElapsed > ChangeTime / 3f && WeaponWingMissing5)
            {
                WeaponWingMissing5 = false;

                WeaponHolder = PlayerCreator.instance.AttachWeaponHolderToWing(WingsRightGO, 2, PlayerCreator.instance.GetShipPart(PlayerCreator.instance.Cockpits[CockPitIndex - 1].ID).Material);
                WeaponWing5 = PlayerCreator.instance.AttachWeapon(WeaponHolder, 106);
                Globals.StopParticleSystems(WeaponWing5);

                _timeElapsed = 0;
            }

            else if (_timeElapsed > ChangeTime / 3f && WeaponWingMissing6)
            {
                WeaponWingMissing6 = false;

                WeaponHolder = PlayerCreator.instance.AttachWeaponHolderToWing(WingsRightGO, 3, PlayerCreator.instance.GetShipPart(PlayerCreator.instance.Cockpits[CockPitIndex - 1].ID).Material);
                WeaponWing6 = PlayerCreator.instance.AttachWeapon(WeaponHolder, 103);
                Globals.StopParticleSystems(WeaponWing6);

                _timeElapsed = 0;
            }

            else if (_timeElapsed > ChangeTime / 3f && WeaponWing2B == null)
            {
                if (WeaponWing2 != null)
                {
                    WeaponWing2.SetActive(false);
                    DestroyImmediate(WeaponWing2);
                }

                WeaponHolder = PlayerCreator.instance.AttachWeaponHolderBigToWing(WingsLeftGO, 2, PlayerCreator.instance.GetShipPart(PlayerCreator.instance.Cockpits[CockPitIndex - 1].ID).Material);
                WeaponWing2B = PlayerCreator.instance.AttachWeaponBig(WeaponHolder, 153);
                Globals.StopParticleSystems(WeaponWing2B);

                _timeElapsed = 0;
            }
            else if (_timeElapsed > ChangeTime / 3f && WeaponWing5B == null)
            {
                if (WeaponWing1 != null)
                {
                    WeaponWing5.SetActive(false);
                    DestroyImmediate(WeaponWing5);
                }

                // The same big holder and weapon go into slot 2 of the right wing.
                WeaponHolder = PlayerCreator.instance.AttachWeaponHolderBigToWing(WingsRightGO, 2, PlayerCreator.instance.GetShipPart(PlayerCreator.instance.Cockpits[CockPitIndex - 1].ID).Material);
                WeaponWing5B = PlayerCreator.instance.AttachWeaponBig(WeaponHolder, 153);
                Globals.StopParticleSystems(WeaponWing5B);

                _timeElapsed = 0;
            }

            else if (_timeElapsed > ChangeTime / 3f && RocketLeft == null)
            {
                // Rockets attach to the body with their Smoke and Explosion children hidden. After
                // RocketRight is set no branch matches, and later frames past ChangeTime only
                // reapply reflections.
                RocketLeft = PlayerCreator.instance.AttachEquipment(BodyGO, 901);
                DisableGO(RocketLeft, "Smoke");
                DisableGO(RocketLeft, "Explosion");
                Globals.StopParticleSystems(RocketLeft);

                _timeElapsed = 0;
            }
            else if (_timeElapsed > ChangeTime / 3f && RocketRight == null)
            {
                RocketRight = PlayerCreator.instance.AttachEquipment(BodyGO, 902);
                DisableGO(RocketRight, "Smoke");
                DisableGO(RocketRight, "Explosion");
                Globals.StopParticleSystems(RocketRight);

                _timeElapsed = 0;
            }

            // This is skipped only on the base-ship frame, which returns early. Searching children
            // lets the 1.2 intensity reach every part attached below the cockpit.
            Globals.SetReflections(CockpitGO, 1.2f, true);
        }
    }

    void SetRandMaterial(GameObject go)
    {
        // The int overload of Random.Range excludes its upper bound, so rn is 0, 1 or 2 and
        // exactly one material is applied.
        int rn = UnityEngine.Random.Range(0, 3);

        if (rn == 0) Globals.SetMaterial(go, Material1);
        if (rn == 1) Globals.SetMaterial(go, Material2);
        if (rn == 2) Globals.SetMaterial(go, Material3);
    }

    void DisableGO(GameObject go, string search)
    {
        // GetComponentsInChildren includes go itself and skips inactive objects by default. Every
        // active match is disabled, not just the first one found.
        Transform[] ts = go.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            if (t.name == search)
            {
                t.gameObject.SetActive(false);
            }
        }
    }
}
