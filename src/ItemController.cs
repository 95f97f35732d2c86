/*
 * Drives a collectible pickup that tumbles and moves toward negative Z until a player comes within
 * that player's ItemSuckDistance. The player then pulls it in with a force, and the pickup is
 * collected and destroyed once it is within a small distance in the play plane. CollectItem
 * credits the item to the collecting player's data and HUD, which can mean energy, armor,
 * endurance, a shield, resources, keys, a prototype or ship parts. It also plays a sound or an
 * in-game cutscene line and refreshes quest info. Globals.IsSideScroller picks which axis is
 * frozen, the plane used for distances, the pull force and the despawn bound.
 */
using Assets.Scripts;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ItemController : MonoBehaviour
{
    /// <summary>
    /// Decides both whether a player pulls the item and what CollectItem credits.
    /// </summary>
    public ItemManager.ItemTypes ItemType;
    /// <summary>
    /// Passed to AddNewShipParts when a ShipPart item is collected.
    /// </summary>
    public int Id;
    /// <summary>
    /// YPlus is the speed toward negative Z. In Start, XPlus is replaced by a random value in
    /// [-XPlus, XPlus], so the default gives a value between -2 and 2.
    /// </summary>
    public float YPlus = 3f, XPlus = 2f ;
    public Light Light;
    /// <summary>
    /// While set, rotation, pulling and drifting are skipped, so vel stays zero and the velocity is
    /// eased to zero.
    /// </summary>
    public bool IsAttached = false;

    /// <summary>
    /// Lets the item move toward negative Z when no player is pulling it.
    /// </summary>
    bool _movingDown = true;
    Rigidbody _rigidbody;
    /// <summary>
    /// Flipped by the Randomizer coroutine.
    /// </summary>
    bool _movingSideways = false;
    /// <summary>
    /// Once set by Freeze, Update returns at once, which also skips the velocity easing and the
    /// despawn check.
    /// </summary>
    bool _freeze = false;

    // Start is called before the first frame update
    void Start()
    {
        // Start needs a Rigidbody on the same object, and Update also uses it.
        _rigidbody = GetComponent<Rigidbody>();
        XPlus = Random.Range(-XPlus, XPlus);
        StartCoroutine(Randomizer());
        if (Light == null)
            Light = GetComponent<Light>();
        Light.enabled = Globals.ShootLights;
        // Freezing X in side-scroller mode and Y otherwise keeps the item in the active play
        // plane.
        if(Globals.IsSideScroller)
            _rigidbody.constraints = RigidbodyConstraints.FreezePositionX;
        else
            _rigidbody.constraints = RigidbodyConstraints.FreezePositionY;
    }

    internal void Freeze()
    {
        _freeze = true;
    }


    // Update is called once per frame
    void Update()
    {
        // A paused game leaves the Rigidbody velocity untouched.
        if (GameManager.Instance._isPaused || _freeze)
            return;
        
        // Stays zero unless the item is moving toward negative Z, so attached or pulled items have
        // their own velocity eased toward zero.
        var vel = Vector3.zero;
        if (!IsAttached)
        {
            // Rotate works in degrees, so each frame the item turns by at most about one degree
            // around each axis.
            transform.Rotate(Vector3.up * Mathf.Cos(Time.realtimeSinceStartup) + Vector3.right * Mathf.Sin(Time.realtimeSinceStartup/2));

            // Starts true for the other item types, so they are pulled whenever a player is in
            // range. The energy and endurance checks below can set it for those types.
            bool moveTowards = ItemType != ItemManager.ItemTypes.EnergyUp
                && ItemType != ItemManager.ItemTypes.EnergyUpLarge
                && ItemType != ItemManager.ItemTypes.EnduranceUp
                && ItemType != ItemManager.ItemTypes.EnergyUpLarge;
            
            // Player 1 is checked first, so when both players are in range, player 1's armour
            // and energy alone decide whether energy is pulled.
            if (ItemType == ItemManager.ItemTypes.EnergyUp || ItemType == ItemManager.ItemTypes.EnergyUpLarge)
            {
                // Energy items move to a player in range only if that player lacks armor or
                // energy. A player at full armor and full energy leaves them drifting.
                if(Globals.Player != null && Vector3.Distance(transform.position, Globals.Player.transform.position) < Globals.Players[0].ItemSuckDistance)
                    moveTowards = Globals.Players[0].Armor < Globals.Players[0].MaxArmor || Globals.Players[0].Energy < Globals.Players[0].MaxEnergy;
                else if (Globals.Player2 != null && Vector3.Distance(transform.position, Globals.Player2.transform.position) < Globals.Players[1].ItemSuckDistance)
                    moveTowards = Globals.Players[1].Armor < Globals.Players[1].MaxArmor || Globals.Players[1].Energy < Globals.Players[1].MaxEnergy;
            }
            else if (ItemType == ItemManager.ItemTypes.EnduranceUp || ItemType == ItemManager.ItemTypes.EnduranceUpLarge)
            {
                // Endurance items are pulled by any player in range, whatever that player's state.
                if (Globals.Player != null && Vector3.Distance(transform.position, Globals.Player.transform.position) < Globals.Players[0].ItemSuckDistance)
                    moveTowards = true;
                else if (Globals.Player2 != null && Vector3.Distance(transform.position, Globals.Player2.transform.position) < Globals.Players[1].ItemSuckDistance)
                    moveTowards = true;
            }

            // Collection distance in the play plane: 1.2 units from above, 0.85 in side-scroller
            // mode.
            var distTreshold = 1.2f;
            if (Globals.IsSideScroller)
                distTreshold = 0.85f;
            // Player 1 is tried first, so player 2 pulls only when player 1 is absent or out of
            // range.
            if (moveTowards && Globals.Player != null && Vector3.Distance(transform.position, Globals.Player.transform.position) < Globals.Players[0].ItemSuckDistance)
            {
                var direction = Globals.Player.transform.position - transform.position;
                if (Globals.IsSideScroller)
                {
                    // The force grows with the offset. An item 4 units away gets a force of 656 in
                    // side-scroller mode or 600 from above.
                    _rigidbody.AddForce(164f * direction);
                }
                else
                    _rigidbody.AddForce(150 * direction);

                // With X frozen, side-scroller distance is measured in the Y-Z plane. With Y
                // frozen, the top-down distance uses the X-Z plane.
                if (Globals.IsSideScroller && Vector2.Distance(new Vector2(transform.position.y, transform.position.z), new Vector2(Globals.Player.transform.position.y, Globals.Player.transform.position.z)) < distTreshold
                    || !Globals.IsSideScroller && Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(Globals.Player.transform.position.x, Globals.Player.transform.position.z)) < distTreshold)
                {
                    // Destroy takes effect only after the current frame, so the rest of Update
                    // still runs on this object.
                    CollectItem(ItemType, Globals.Players[0], 0);
                    Destroy(gameObject);
                }
            }
            else if (moveTowards && Globals.Player2 != null && Vector3.Distance(transform.position, Globals.Player2.transform.position) < Globals.Players[1].ItemSuckDistance)
            {
                var direction = Globals.Player2.transform.position - transform.position;
                if(Globals.IsSideScroller)
                    _rigidbody.AddForce(164f * direction);
                else
                _rigidbody.AddForce(150 * direction);

                // Same test as for player 1, credited to the second player entry with index 1.
                if (Globals.IsSideScroller && Vector2.Distance(new Vector2(transform.position.y, transform.position.z), new Vector2(Globals.Player2.transform.position.y, Globals.Player2.transform.position.z)) < distTreshold
                    || !Globals.IsSideScroller && Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(Globals.Player2.transform.position.x, Globals.Player2.transform.position.z)) < distTreshold)
                    {
                    CollectItem(ItemType, Globals.Players[1], 1);
                    Destroy(gameObject);
                }
            }
            else if (_movingDown)
            {
                // Moves toward negative Z at YPlus units per second.
                vel = -Vector3.forward * YPlus;
            }
        }

            // Lerp clamps its factor to 1, so at 60 fps (0.0167 × 250 ≈ 4.2) the velocity is set
            // to vel outright. Only frames shorter than 4 ms blend.
            _rigidbody.velocity = Vector3.Lerp(_rigidbody.velocity, vel, Time.deltaTime * 250f);

        // The despawn bound along Z is XMax + 3 beyond zero in side-scroller mode and ZMax + 1
        // otherwise.
        if (Globals.IsSideScroller)
        {
            if (transform.position.z < -Globals.XMax - 3)
            {
                Destroy(gameObject);
            }
        }
        else if(transform.position.z < -Globals.ZMax -1)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Runs until the object is destroyed. Each second there is a 3-in-10 chance to flip
    /// _movingSideways, but only while XPlus is nonzero.
    /// </summary>
    private IEnumerator Randomizer()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            int rand = Random.Range(0, 10);

            if (XPlus != 0)
            {
                if (rand < 3)
                    _movingSideways = !_movingSideways;
            }
        }
    }

    /// <summary>
    /// Does nothing unless playerIndex is within Globals.Players and the player exists and is
    /// alive.
    /// </summary>
    private void CollectItem(ItemManager.ItemTypes itemType, PlayerManager.PlayerData player, int playerIndex)
    {
        if (playerIndex < Globals.Players.Count && player != null && !player.IsDead)
        {
            Globals.ItemsCollected++;

            // Normal energy and endurance items give 2 and large ones give 4.
            int add = 2;
            if (itemType == ItemManager.ItemTypes.EnergyUpLarge || itemType == ItemManager.ItemTypes.EnduranceUpLarge)
            {
                add = 4;
            }

            if (itemType == ItemManager.ItemTypes.EnduranceUp || itemType == ItemManager.ItemTypes.EnduranceUpLarge) // EnduranceUp Collected
            {
                player.CancelMalfunction = true;

                if(playerIndex == 0)
                    Globals.PlayerHUDLeft.AddEndurance(add, 5f);
                else
                    Globals.PlayerHUDRight.AddEndurance(add, 5f);

                // Gives an endurance time of 2 for normal items and 3 for large ones.
                player.EnduranceTime = add / 2f + 1f;
            }
            // A separate if from the endurance check, so an endurance item also falls through to
            // the final else below and plays SFX-Collect.
            if (itemType == ItemManager.ItemTypes.PowerUp) // Powerup
            {
                player.CancelMalfunction = true;
                if (playerIndex == 0)
                    Globals.PlayerHUDLeft.AddEndurance(add, 10f);
                else
                    Globals.PlayerHUDRight.AddEndurance(add, 10f);

                player.EnduranceTime = 10f;
                // Only the first player gets the 10-second shield from a PowerUp.
                if (playerIndex == 0)
                    Globals.Player.GetComponent<PlayerControl>().ActionShield(10);
            }
            else if (itemType == ItemManager.ItemTypes.EnergyUp || itemType == ItemManager.ItemTypes.EnergyUpLarge) // Energy Charge Collected
            {
                player.DayCollectedEnergyItems++;

                // Below maximum energy the item adds energy; at full energy it adds half as much
                // armor instead, 1 or 2.
                if (player.Energy < player.MaxEnergy)
                {
                    // The ThankGod line plays only when the player was nearly out of energy, below
                    // 2.
                    if(player.Energy < 2f)
                    {
                        CutsceneInGameManager.Instance.PlayInGameFunk(playerIndex == 0, CutsceneInGameManager.Happenings.ThankGod);
                    }

                    if (playerIndex == 0)
                        Globals.PlayerHUDLeft.AddEnergy(add);
                    else if (playerIndex == 1)
                        Globals.PlayerHUDRight.AddEnergy(add);
                }
                else
                {
                    if (playerIndex == 0)
                        Globals.PlayerHUDLeft.AddArmor((int)(add / 2));
                    else if (playerIndex == 1)
                        Globals.PlayerHUDRight.AddArmor((int)(add / 2));
                }

                var p1 = new Hashtable();
                p1.Add("Position", gameObject.transform.position);
                GameManager.Instance.AudioManager.Play("SFX-PickHeart", p1);
            }
            else
            {
                var p1 = new Hashtable();
                p1.Add("Position", gameObject.transform.position);
                GameManager.Instance.AudioManager.Play("SFX-Collect", p1);
            }

            if (itemType == ItemManager.ItemTypes.CrapMetal) // Metal
            {
                player.OverallMetal++;
                // The achievement unlock is requested on every metal pickup once OverallMetal
                // exceeds 665, that is from 666 on.
                if(player.OverallMetal > 665)
                {
                    AchievmentsTrophiesHelper.UnlockAchievement(AchievmentsTrophiesHelper.Achievments.HeavyMetal);
                }
                player.TemporaryCrapMetal++;

                // The weekly metal count and the left HUD are updated on Players[0] whichever
                // player collected the item. Crap, good and great metal add 1, 2 and 3.
                Globals.Players[0].WeekCollectedMetal++;
                Globals.PlayerHUDLeft.ResourceChanged(2);
            }
            else if (itemType == ItemManager.ItemTypes.GoodMetal) // Good Metal
            {
                player.TemporaryGoodMetal++;
                player.OverallMetal++;
                if (player.OverallMetal > 665)
                {
                    AchievmentsTrophiesHelper.UnlockAchievement(AchievmentsTrophiesHelper.Achievments.HeavyMetal);
                }

                Globals.Players[0].WeekCollectedMetal += 2;
                Globals.PlayerHUDLeft.ResourceChanged(2);
            }
            else if (itemType == ItemManager.ItemTypes.GreatMetal) // Great Metal
            {
                player.TemporaryGreatMetal++;
                player.OverallMetal++;
                if (player.OverallMetal > 665)
                {
                    AchievmentsTrophiesHelper.UnlockAchievement(AchievmentsTrophiesHelper.Achievments.HeavyMetal);
                }

                Globals.Players[0].WeekCollectedMetal += 3;
                Globals.PlayerHUDLeft.ResourceChanged(2);
            }

            else if (itemType == ItemManager.ItemTypes.Plasma) // Plasma
            {
                player.OverallPlasma++;
                player.TemporaryPlasma++;
                // Resource codes passed to ResourceChanged here are keys 1, metal 2, plasma 3,
                // titanium 4, iridium 5, admantium 6 and prototype 7.
                Globals.PlayerHUDLeft.ResourceChanged(3);
            }
            else if (itemType == ItemManager.ItemTypes.BigPlasma) // Plasma
            {
                player.OverallPlasma++;
                player.TemporaryBigPlasma++;
                Globals.PlayerHUDLeft.ResourceChanged(3);
            }
            else if (itemType == ItemManager.ItemTypes.Titanium) // Titanium
            {
                player.OverallTitanium++;
                player.TemporaryTitanium++;
                Globals.PlayerHUDLeft.ResourceChanged(4);

            }
            else if (itemType == ItemManager.ItemTypes.Iridium) // Iridium
            {
                player.OverallIridium++;
                player.TemporaryIridium++;
                Globals.PlayerHUDLeft.ResourceChanged(5);
            }
            else if (itemType == ItemManager.ItemTypes.Admantium) // Admantium
            {
                player.OverallAdmantium++;
                player.TemporaryAdmantium++;
                Globals.PlayerHUDLeft.ResourceChanged(6);
            }
            else if (itemType == ItemManager.ItemTypes.SecretKey1 || // Secret Key
                itemType == ItemManager.ItemTypes.SecretKey2 || // Secret Key
                itemType == ItemManager.ItemTypes.SecretKey3 || // Secret Key
                itemType == ItemManager.ItemTypes.SecretKey4
                ) // Secret Key
            {
                CutsceneInGameManager.Instance.PlayInGameFunk(playerIndex == 0, CutsceneInGameManager.Happenings.GreatFind);

                // Keys go to the first player's temporary count and also add 25 score at the
                // item's position.
                Globals.Players[0].TemporaryKeys++;
                Globals.PlayerHUDLeft.ResourceChanged(1);
                Globals.PlayerHUDLeft.AddScore(25, transform.position);
            }
            else if (itemType == ItemManager.ItemTypes.SecretPrototype) // Secret Prototype
            {
                CutsceneInGameManager.Instance.PlayInGameFunk(playerIndex == 0, CutsceneInGameManager.Happenings.GreatFind);

                // Shows a popup at the pickup spot and points the in-game camera at the collecting
                // player.
                var popup = Instantiate(ItemManager.Instance.PopupPrefab, transform.position, Quaternion.identity);
                popup.GetComponent<TMPro.TextMeshPro>().fontSize = 21;
                popup.GetComponent<ScoreTextController>().InitText("Got the\nPrototype");
                GameManager.Instance.CameraManager.SetTargetInGame(playerIndex == 0 ? Globals.Player : Globals.Player2);
                Globals.Players[0].TempSecretPrototype = true;
                Globals.PlayerHUDLeft.ResourceChanged(7);
            }
            else if (itemType == ItemManager.ItemTypes.ShipPart) // Shipart Collected
            {
                CutsceneInGameManager.Instance.PlayInGameFunk(playerIndex == 0, CutsceneInGameManager.Happenings.GreatFind);

                // Each collected ship part advances GalaxySpawner's item index.
                GalaxySpawner.Instance.ItemIndex++;
                // In two-player Arcade mode both players receive the part; otherwise only the
                // collector does.
                if (Globals.GameMode != GameManager.GameModes.Arcade || Globals.Players.Count == 1)
                {
                    PlayerCreator.instance.AddNewShipParts(Id, player);
                }
                else
                {
                    PlayerCreator.instance.AddNewShipParts(Id, Globals.Players[0]);
                    PlayerCreator.instance.AddNewShipParts(Id, Globals.Players[1]);
                }

                //extensive health!
                Globals.Players[playerIndex].MaxEndurance += 0.25f;
                // Current values rise together with the maximums, so the extra endurance and
                // energy are usable at once.
                Globals.Players[playerIndex].Endurance += 0.25f;
                Globals.Players[playerIndex].MaxEnergy += 1;
                Globals.Players[playerIndex].Energy += 1;
            }

            
            // Runs after every successful collection so quest progress reflects the new totals.
            Globals.QuestOfDayPanel.GetComponent<QuestOfThe>().CheckQuestsForInfo();
        }
    }

    /// <summary>
    /// Called from outside to mark the item attached, which halts its own movement in Update.
    /// </summary>
    internal void SetAttached()
    {
        IsAttached = true;
    }
}
