/*
 * Drives one player's in-game HUD: the armor, energy and endurance bars, the score counter, combo
 * banners, collected-resource slots and weapon status icons. Game code changes player stats
 * through AddArmor, AddEnergy, ReduceEnergy, AddEndurance, ReduceEndurance and AddScore, which
 * write to Globals.Players[PlayerIndex] and arm per-bar blink timers. LateUpdate then redraws
 * everything from that shared data each frame through RefreshPlayerHud. Update moves queued score
 * points into the player's CurrentScore in small steps, runs timed endurance regeneration and
 * computes the Arcade score. Init must run before any of this, because it binds HudWeaponManager,
 * the bar scale factors and the weapon icon layout that later calls read.
 */
using System;
using System.Collections;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// PlayerIndex selects the Globals.Players entry this HUD reads and writes, and in Init also which
/// ship object and which screen side the combo banner uses.
/// </summary>
public class PlayerHUD : MonoBehaviour
{

    /// <summary>
    /// Low-energy alarm; ReduceEnergy starts it when energy is critical and StopEnergyAlert stops
    /// it.
    /// </summary>
    public AudioSource AudioSource;
    /// <summary>
    /// Backdrop bars for full capacity. Update copies the live bars' scale onto them once after
    /// each Init, and Init uses the armor and energy backdrops' right edges to place the combo
    /// banner.
    /// </summary>
    public GameObject GoMaxArmorBar;
    public GameObject GoMaxEnergyBar;
    public GameObject GoMaxEnduranceBar;
    /// <summary>
    /// Live bars whose X scale RefreshPlayerHud sets to value / max * the matching Scale*Bar
    /// factor, and whose Image colour it blinks.
    /// </summary>
    public GameObject GoArmorBar;
    public GameObject GoEnergyBar;
    public GameObject GoEnduranceBar;
    /// <summary>
    /// Blink colour pairs: each bar fades from the first colour to the second while blinking and
    /// snaps back to the first when its blink timer runs out.
    /// </summary>
    private readonly Color ColArmor1 = new Color(0.75f, 0.75f, 0.75f);
    private readonly Color ColArmor2 = new Color(0.25f, 0.25f, 0.25f);
    private readonly Color ColEnergy1 = new Color(0.8f, 0.05f, 0.05f);
    private readonly Color ColEnergy2 = new Color(0.5f, 0f, 0f);
    private readonly Color ColEndurance1 = new Color(0.05f, 0.8f, 0.05f);
    private readonly Color ColEndurance2 = new Color(0f, 0.5f, 0f);
    /// <summary>
    /// Prefabs for the piece that ReduceEnergy spawns next to a bar to show the amount just lost.
    /// </summary>
    public GameObject GoArmorPart;
    public GameObject GoEnergyPart;
    public GameObject GoEndurancePart;
    /// <summary>
    /// Its child Text shows the first player's temporary keys as "n/4".
    /// </summary>
    public Image SecretKeyImage;
    /// <summary>
    /// Three resource slots filled in order by FillResource; which resource lands in which slot
    /// depends on which ones the player currently holds.
    /// </summary>
    public Image ResourceImage1;
    public Image ResourceImage2;
    public Image ResourceImage3;
    public Sprite AdmantiumSprite;
    public Sprite MetalSprite;
    public Sprite PlasmaSprite;
    public Sprite TitaniumSprite;
    public Sprite IridiumSprite;
    /// <summary>
    /// WeaponImages starts with the one-way action icons (_foundWeapons of them), followed by one
    /// icon per equipped weapon; WeaponSubImages holds the action sprite for each action icon.
    /// </summary>
    public Image[] WeaponImages;
    public Image[] WeaponSubImages;
    /// <summary>
    /// Indexed 0 to 4 by GetSpriteFromWeaponId according to the range the weapon id falls in.
    /// </summary>
    public Sprite[] WeaponSprite;
    public Image ComboImage;
    public Sprite ComboShotSprite;
    public Sprite ComboDestroySprite;
    public Sprite ComboPlayerWasNotHitSprite;
    public Sprite ComboStopped;
    public Text ComboText;
    public Text PilotNameText;
    public Text ArmorText;
    public Text EnergyText;
    public Text EnduranceText;
    public Text ProgressText;
    public Text ScoreText;
    public WeaponManager HudWeaponManager;
    public GameObject ScoreTextPrefab;
    /// <summary>
    /// Index into Globals.Players for this HUD; Init treats 0 as the first player and every other
    /// value as the second.
    /// </summary>
    public int PlayerIndex;
    /// <summary>
    /// Factors applied to the live bars' width at full value. Init overwrites them from the
    /// player's maxima; for example, MaxArmor 36 gives ScaleArmorBar 36 / 18 = 2, so a full armor
    /// bar is drawn at X scale 2.
    /// </summary>
    public float ScaleArmorBar;
    public float ScaleEnergyBar;
    public float ScaleEnduranceBar;

    /// <summary>
    /// Set by Init so that the next Update copies the live bar scales onto the max bars once.
    /// </summary>
    private bool _unScaled = true;

    /// <summary>
    /// Seconds of timed endurance regeneration left; while it is positive, Update adds 4 endurance
    /// per second.
    /// </summary>
    private float _addEndurance;
    /// <summary>
    /// Seconds each bar keeps blinking; RefreshPlayerHud counts them down.
    /// </summary>
    private float _blinkArmor;
    private float _blinkEnergy;
    private float _blinkEndurance;

    /// <summary>
    /// _timeScore is a countdown gate for draining _addScore: Update moves points only while it is
    /// negative, and combo milestones push it up to 2 seconds. _addScore holds points earned but
    /// not yet added to CurrentScore.
    /// </summary>
    private float _timeScore;
    private int _addScore;
    /// <summary>
    /// Last combo milestone shown for each combo kind, or 0. CheckCombos compares the global
    /// counters against these values to detect a broken combo.
    /// </summary>
    private int _comboBullets;
    private int _comboDestroyed;
    private int _comboPlayerWasNotHit;
    private bool _resourcesHidden;
    /// <summary>
    /// Resource id reported by ResourceChanged, or 0 when nothing is pending; the next
    /// RefreshPlayerHud rebuilds the resource slots and resets it.
    /// </summary>
    private int _resourceChanged;
    /// <summary>
    /// Number of leading WeaponImages used by one-way actions (0 to 2); weapon icon i shows weapon
    /// i - _foundWeapons.
    /// </summary>
    private int _foundWeapons;

    /// <summary>
    /// Lets OnEnable skip the first enable, which Unity runs before Start, so the first Init comes
    /// from Start.
    /// </summary>
    private bool _alreadyInit;

    void Awake()
    {
    }

    void Start()
    {
        Init();
        _alreadyInit = true;
    }

    void OnEnable()
    {
        // Re-enabling the HUD later re-runs Init, which resets blinks, combos and the layout.
        if (_alreadyInit)
        {
            Init();
        }
    }

    public void Init()
    {
        // Clears all blink timers and combo milestones so the HUD starts without leftover effects.
        _resourcesHidden = false;
        _unScaled = true;
        _blinkArmor = 0f;
        _blinkEnergy = 0f;
        _blinkEndurance = 0f;

        _comboBullets = 0;
        _comboDestroyed = 0;
        _comboPlayerWasNotHit = 0;

        // Also resets the shared global combo counters, so the current combos restart whenever
        // this runs.
        Globals.ComboBulletsP1 = 0;
        Globals.ComboBulletsP2 = 0;
        Globals.ComboDestroyP1 = 0;
        Globals.ComboPlayerWasNotHitP1 = 0;
        Globals.ComboPlayerWasNotHitP2 = 0;

        EnergyText.text = "";
        if (PlayerIndex == 0)
        {
            // Only the first player's HUD writes the score, which throughout this class is
            // Players[0].CurrentScore.
            ScoreText.text = Globals.VZero(6, 0);
        }

        // Empties the three resource slots; they are refilled when ResourceChanged next reports a
        // pickup.
        ClearResources();
        ComboImage.gameObject.SetActive(false);


        // The key icon's visibility is set here only when the player list exists but is empty;
        // with players present, only its text is updated below.
        if (Globals.Players != null && Globals.Players.Count == 0)
        {
            SecretKeyImage.gameObject.SetActive(!Globals.ShowSimpleActionUI);
        }

        foreach (var image in WeaponSubImages)
        {
            image.gameObject.SetActive(false);
        }
        
        // The arcade progress line is shown only in Arcade mode with the full UI.
        ProgressText?.gameObject.SetActive(Globals.GameMode == GameManager.GameModes.Arcade && !Globals.ShowSimpleActionUI);
        if (Globals.Players != null && Globals.Players.Count > 0)
        {
            if (SecretKeyImage != null)
            {
                SecretKeyImage.GetComponentInChildren<Text>().text = string.Format("{0}/4", Globals.Players[0].TemporaryKeys);
            }

            // Binds the weapon manager of the matching ship object. GetWeaponSpriteAndState reads
            // it, and ShowWeaponsAndMaterials does nothing while it is null.
            if (PlayerIndex == 0)
            {
                HudWeaponManager = Globals.Player.GetComponent<WeaponManager>();
                // Pilot name, with the starting ship name in parentheses on a second line.
                PilotNameText.text = Globals.Players[0].PilotName + "\n(" + Globals.Players[0].InitShipName + ")";
            }
            else
            {
                HudWeaponManager = Globals.Player2.GetComponent<WeaponManager>();
                PilotNameText.text = Globals.Players[1].PilotName + "\n(" + Globals.Players[1].InitShipName + ")";
            }

            InitWeaponsHUD();
        }

        if (Globals.Players != null && PlayerIndex < Globals.Players.Count)
        {
            // Bar scale factors come from the player's maxima; for example, MaxEnergy 70 gives 70
            // / 14 = 5 and MaxEndurance 15 gives 15 / 7.5 = 2. A player with larger maxima gets
            // proportionally longer bars.
            ScaleArmorBar = Globals.Players[PlayerIndex].MaxArmor / 18.0f;
            ScaleEnergyBar = Globals.Players[PlayerIndex].MaxEnergy / 14.0f;
            ScaleEnduranceBar = Globals.Players[PlayerIndex].MaxEndurance / 7.5f;
        }

        // Combo banner X offset: the farther right edge of the armor and energy max bars (anchored
        // X + right offset * scale), plus 190. For example, edges of 100 + 200 * 1 = 300 and 100 +
        // 150 * 1 = 250 give 300 + 190 = 490.
        float comboValue = Math.Max(GoMaxArmorBar.GetComponent<RectTransform>().anchoredPosition.x + GoMaxArmorBar.GetComponent<RectTransform>().offsetMax.x * GoMaxArmorBar.GetComponent<RectTransform>().localScale.x + 190,
                                    GoMaxEnergyBar.GetComponent<RectTransform>().anchoredPosition.x + GoMaxEnergyBar.GetComponent<RectTransform>().offsetMax.x * GoMaxArmorBar.GetComponent<RectTransform>().localScale.x + 190);
        if (PlayerIndex == 0)
        {
            // The first player's banner goes to the right; any other PlayerIndex mirrors it to the
            // negative X side.
            ComboImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(comboValue, ComboImage.GetComponent<RectTransform>().anchoredPosition.y);
        }
        else
        {
            ComboImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(-comboValue, ComboImage.GetComponent<RectTransform>().anchoredPosition.y);
        }
    }

    /// <summary>
    /// Lays out WeaponImages. Each one-way action that is present takes the next leading slot with
    /// a key-prompt sprite and shows its action sprite in the matching WeaponSubImages entry. Every
    /// later slot shows one equipped weapon. With ActionOne empty but ActionTwo set, the second
    /// action takes slot 0.
    /// </summary>
    public void InitWeaponsHUD()
    {
        _foundWeapons = 0;
        if (Globals.Players[PlayerIndex].ActionOne > 0)
        {
            WeaponImages[_foundWeapons].gameObject.SetActive(true);
            WeaponSubImages[_foundWeapons].gameObject.SetActive(true);

            // Input index 1, or a single human player, gets the F2 / F3 prompt sprites; otherwise
            // the HUD uses F10 / F11.
            if (Globals.Players[PlayerIndex].InputIndex == 1 || Globals.HumanplayerCount == 1)
            {
                WeaponImages[_foundWeapons].gameObject.GetComponent<Image>().sprite = GameManager.Instance.SpriteF2;
            }
            else
            {
                WeaponImages[_foundWeapons].gameObject.GetComponent<Image>().sprite = GameManager.Instance.SpriteF10;
            }
            WeaponSubImages[_foundWeapons].sprite = ShipPartViewer.instance.GetOneWaySprite(0, PlayerIndex);
            _foundWeapons++;
        }
        else
        {
            // With no first action, sub-image 0 is hidden; the second action below may then reuse
            // that index and show it again.
            WeaponSubImages[_foundWeapons].gameObject.SetActive(false);
        }

        if (Globals.Players[PlayerIndex].ActionTwo > 0)
        {
            WeaponImages[_foundWeapons].gameObject.SetActive(true);
            WeaponSubImages[_foundWeapons].gameObject.SetActive(true);

            if (Globals.Players[PlayerIndex].InputIndex == 1 || Globals.HumanplayerCount == 1)
            {
                WeaponImages[_foundWeapons].gameObject.GetComponent<Image>().sprite = GameManager.Instance.SpriteF3;
            }
            else
            {
                WeaponImages[_foundWeapons].gameObject.GetComponent<Image>().sprite = GameManager.Instance.SpriteF11;
            }
            WeaponSubImages[_foundWeapons].sprite = ShipPartViewer.instance.GetOneWaySprite(1, PlayerIndex);
            _foundWeapons++;
        }
        else
        {
            WeaponSubImages[_foundWeapons].gameObject.SetActive(false);
        }

        // Remaining slots map to weapons by offset; for example, with one action, slot 1 shows
        // weapon 0 and slot 2 shows weapon 1. Slots with no weapon are hidden, and so is every
        // slot in the simple UI.
        for (int i = _foundWeapons; i < WeaponImages.Length; i++)
        {
            WeaponManager.WeaponStatus status;
            int salve;
            Sprite sprite;
            var result = GetWeaponSpriteAndState(i - _foundWeapons, out sprite, out status, out salve);
            WeaponImages[i].gameObject.SetActive(result && !Globals.ShowSimpleActionUI);
            WeaponImages[i].gameObject.GetComponent<Image>().sprite = sprite;
        }
    }

    /// <summary>
    /// Shows or hides the key, resource and weapon icons as a group, and records the hidden state
    /// so that FillResource keeps newly filled resource slots hidden.
    /// </summary>
    public void ShowWeaponsAndMaterials(bool show)
    {
        _resourcesHidden = !show;
        if (HudWeaponManager != null)
        {
            // On level index 0 only hiding is applied and showing is ignored. The second player's
            // HUD acts only when two or more players exist.
            if (Globals.LevelIndex > 0 || !show)
            {
                if (Globals.Players.Count > 1 || PlayerIndex == 0)
                {
                    SecretKeyImage?.gameObject.SetActive(show);

                    if (show)
                    {
                        // When showing, a resource slot comes back only if its count text is not
                        // "0".
                        ResourceImage1?.gameObject.SetActive(ResourceImage1.GetComponentInChildren<Text>().text != "0");
                        ResourceImage2?.gameObject.SetActive(ResourceImage2.GetComponentInChildren<Text>().text != "0");
                        ResourceImage3?.gameObject.SetActive(ResourceImage3.GetComponentInChildren<Text>().text != "0");
                    }
                    else
                    {
                        ResourceImage1?.gameObject.SetActive(show);
                        ResourceImage2?.gameObject.SetActive(show);
                        ResourceImage3?.gameObject.SetActive(show);
                    }

                    if (!show)
                    {
                        for (int i = 0; i < WeaponImages.Length; i++)
                        {
                            WeaponImages[i].gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        // Showing rebuilds the weapon icons the same way as InitWeaponsHUD. For
                        // the action slots, icons 0 and 1 are re-enabled when their actions exist.
                        for (int i = 0; i < WeaponImages.Length; i++)
                        {
                            if (i >= _foundWeapons)
                            {
                                WeaponManager.WeaponStatus status;
                                int salve;
                                Sprite sprite;
                                var result = GetWeaponSpriteAndState(i - _foundWeapons, out sprite, out status, out salve);
                                WeaponImages[i].gameObject.SetActive(result && !Globals.ShowSimpleActionUI);
                                WeaponImages[i].gameObject.GetComponent<Image>().sprite = sprite;
                            }
                            else
                            {
                                if (Globals.Players[PlayerIndex].ActionOne > 0)
                                {
                                    WeaponImages[0].gameObject.SetActive(true);
                                }
                                if (Globals.Players[PlayerIndex].ActionTwo > 0)
                                {
                                    WeaponImages[1].gameObject.SetActive(true);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds the index-th equipped weapon of the first ship and returns true when one is found. The
    /// front slot is counted first, then wing slots 0 to 5, then body slots 0 and 1. The running
    /// count also indexes HudWeaponManager.Weapons, so that list must hold weapons in the same
    /// order. For example, with the front slot empty and wing slots 2 and 4 filled, index 0 is wing
    /// 2 and index 1 is wing 4.
    /// </summary>
    private bool GetWeaponSpriteAndState(int index, out Sprite sprite, out WeaponManager.WeaponStatus status, out int salve)
    {
        int weaponIndex = -1;
        salve = 0;
        sprite = null;
        // Defaults returned when nothing matches: no sprite, Ready status and no salve.
        status = WeaponManager.WeaponStatus.Ready;
        if (Globals.Players[PlayerIndex].SpaceShips != null && Globals.Players[PlayerIndex].SpaceShips[0].WeaponFrontSlot > 0)
        {
            weaponIndex++;
            if (index == 0)
            {
                sprite = GetSpriteFromWeaponId(Globals.Players[PlayerIndex].SpaceShips[0].WeaponFrontSlot);
                status = HudWeaponManager.Weapons[0].Status;

                // Only a Gatling front weapon reports a salve count; RefreshPlayerHud shows it
                // while the status is Shooting.
                if (HudWeaponManager.Weapons[0].WeaponType == Globals.WeaponTypes.Gatling)
                {
                    salve = HudWeaponManager.Weapons[0].SalveShot;
                }
                return Globals.Players[PlayerIndex].SpaceShips[0].WeaponFrontSlot > 0;
            }
        }
        // Wing slots are counted only while PlayerCreator.instance.ContainsWings(PlayerIndex,
        // false) returns true.
        for (int i = 0; i < 6; i++)
        {
            if (PlayerCreator.instance.ContainsWings(PlayerIndex, false) && Globals.Players[PlayerIndex].SpaceShips[0].WeaponWingSlots[i] > 0)
            {
                weaponIndex++;
                if (index == weaponIndex)
                {
                    sprite = GetSpriteFromWeaponId(Globals.Players[PlayerIndex].SpaceShips[0].WeaponWingSlots[i]);
                    status = HudWeaponManager.Weapons[weaponIndex].Status;
                    return Globals.Players[PlayerIndex].SpaceShips[0].WeaponWingSlots[i] > 0;
                }
            }
        }
        for (int i = 0; i < 2; i++)
        {
            // Body slots holding any ShieldPiercer variant are skipped, so they get no icon and do
            // not shift later indices.
            if (PlayerCreator.instance.ContainsBody(PlayerIndex) && Globals.Players[PlayerIndex].SpaceShips[0].WeaponBodySlots[i] > 0 &&
            Globals.Players[PlayerIndex].SpaceShips[0].WeaponBodySlots[i] != (int)Globals.WeaponId.ShieldPiercer &&
            Globals.Players[PlayerIndex].SpaceShips[0].WeaponBodySlots[i] != (int)Globals.WeaponId.ShieldPiercerII &&
            Globals.Players[PlayerIndex].SpaceShips[0].WeaponBodySlots[i] != (int)Globals.WeaponId.ShieldPiercerIII)
            {
                weaponIndex++;
                if (index == weaponIndex)
                {
                    // A body weapon is read from Weapons only when the index is in range;
                    // otherwise true is still returned, with a null sprite and Ready status.
                    if (HudWeaponManager != null && weaponIndex < HudWeaponManager.Weapons.Count)
                    {
                        sprite = GetSpriteFromWeaponId(Globals.Players[PlayerIndex].SpaceShips[0].WeaponBodySlots[i]);
                        status = HudWeaponManager.Weapons[weaponIndex].Status;
                    }
                    return Globals.Players[PlayerIndex].SpaceShips[0].WeaponBodySlots[i] > 0;
                }
            }
        }
        // The index is past the last counted weapon.
        return false;
    }

    /// <summary>
    /// Called from AddScore. Records new best combo values per player and detects combos that have
    /// dropped below the last milestone shown. At most one milestone per call shows the banner,
    /// plays the fanfare and queues bonus points equal to the milestone.
    /// </summary>
    internal void CheckCombos()
    {
        // Skips everything when there are no players, or when both the level index and the game
        // mode value are 0.
        if (Globals.Players == null || Globals.Players.Count == 0 || (Globals.LevelIndex == 0 && (int)Globals.GameMode == 0)) return;

        // Best-ever maxima. The second player's values are tracked for bullet and no-hit combos
        // only; destroy combos use the first player's counter only.
        if (Globals.ComboBulletsP1 > Globals.Players[0].MaxComboBullets)
        {
            Globals.Players[0].MaxComboBullets = Globals.ComboBulletsP1;
        }
        if (Globals.Players.Count > 1 && Globals.ComboBulletsP2 > Globals.Players[1].MaxComboBullets)
        {
            Globals.Players[1].MaxComboBullets = Globals.ComboBulletsP2;
        }

        if (Globals.ComboPlayerWasNotHitP1 > Globals.Players[0].MaxComboPlayerWasNotHit)
        {
            Globals.Players[0].MaxComboPlayerWasNotHit = Globals.ComboPlayerWasNotHitP1;
        }
        if (Globals.Players.Count > 1 && Globals.ComboPlayerWasNotHitP2 > Globals.Players[1].MaxComboPlayerWasNotHit)
        {
            Globals.Players[1].MaxComboPlayerWasNotHit = Globals.ComboPlayerWasNotHitP2;
        }

        if (Globals.ComboDestroyP1 > Globals.Players[0].MaxComboDestroy)
        {
            Globals.Players[0].MaxComboDestroy = Globals.ComboDestroyP1;
        }

        // The same comparisons, applied to the MaxDay* fields.
        if (Globals.ComboBulletsP1 > Globals.Players[0].MaxDayComboBullets)
        {
            Globals.Players[0].MaxDayComboBullets = Globals.ComboBulletsP1;
        }
        if (Globals.Players.Count > 1 && Globals.ComboBulletsP2 > Globals.Players[1].MaxDayComboBullets)
        {
            Globals.Players[1].MaxDayComboBullets = Globals.ComboBulletsP2;
        }

        if (Globals.ComboPlayerWasNotHitP1 > Globals.Players[0].MaxDayComboPlayerWasNotHit)
        {
            Globals.Players[0].MaxDayComboPlayerWasNotHit = Globals.ComboPlayerWasNotHitP1;
        }
        if (Globals.Players.Count > 1 && Globals.ComboPlayerWasNotHitP2 > Globals.Players[1].MaxDayComboPlayerWasNotHit)
        {
            Globals.Players[1].MaxDayComboPlayerWasNotHit = Globals.ComboPlayerWasNotHitP2;
        }


        if (Globals.ComboDestroyP1 > Globals.Players[0].MaxDayComboDestroy)
        {
            Globals.Players[0].MaxDayComboDestroy = Globals.ComboDestroyP1;
        }

        // A bullet combo counts as broken only when both players' counters are below the last
        // milestone; for example, milestone 25 with P1 at 3 and P2 at 30 keeps it. If a destroy
        // milestone of 5 or more is still held, the banner switches to the destroy sprite instead
        // of closing.
        if (Globals.ComboBulletsP1 < _comboBullets && Globals.ComboBulletsP2 < _comboBullets)
        {
            _comboBullets = 0;
            if (_comboDestroyed < 5)
            {
                StartCoroutine(DeactivateCombo());
            }
            else
            {
                ComboImage.sprite = ComboDestroySprite;
            }
        }
        // The same broken-combo check for the no-hit combo.
        if (Globals.ComboPlayerWasNotHitP1 < _comboPlayerWasNotHit && Globals.ComboPlayerWasNotHitP2 < _comboPlayerWasNotHit)
        {
            _comboPlayerWasNotHit = 0;
            if (_comboPlayerWasNotHit < 5)
            {
                StartCoroutine(DeactivateCombo());
            }
            else
            {
                ComboImage.sprite = ComboPlayerWasNotHitSprite;
            }
        }
        // A destroy combo breaks as soon as the first player's counter drops below its last
        // milestone.
        if (Globals.ComboDestroyP1 < _comboDestroyed)
        {
            _comboDestroyed = 0;
            StartCoroutine(DeactivateCombo());
        }

        // Milestones match exact counter values, so each fires on a call where the counter equals
        // it. Destroy milestones are checked before bullet ones, and bullet before no-hit, so only
        // the first match runs. For example, destroy counter 10 and bullet counter 25 on the same
        // call show only the destroy banner.
        if (Globals.ComboDestroyP1 == 5)
        {
            _comboDestroyed = 5;
            // Queues the milestone value as bonus points for Update to drain.
            _addScore += _comboDestroyed;
            ComboImage.sprite = ComboDestroySprite;
            ComboImage.gameObject.SetActive(true);
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareCombo, true);
            ComboText.text = "5";
            // Pushes the score drain delay up by 2 seconds but never past 2; for example, -0.5
            // becomes 1.5.
            _timeScore = Mathf.Min(2f, _timeScore += 2f);
        }
        else if (Globals.ComboDestroyP1 == 10)
        {
            _comboDestroyed = 10;
            _addScore += _comboDestroyed;
            ComboImage.sprite = ComboDestroySprite;
            ComboImage.gameObject.SetActive(true);
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareCombo, true);
            ComboText.text = "10";
            _timeScore = Mathf.Min(2f, _timeScore += 2f);
        }
        else if (Globals.ComboDestroyP1 == 25)
        {
            _comboDestroyed = 25;
            _addScore += _comboDestroyed;
            ComboImage.sprite = ComboDestroySprite;
            ComboImage.gameObject.SetActive(true);
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareCombo, true);
            ComboText.text = "25";
            _timeScore = Mathf.Min(2f, _timeScore += 2f);
        }
        else if (Globals.ComboDestroyP1 == 50)
        {
            _comboDestroyed = 50;
            _addScore += _comboDestroyed;
            ComboImage.sprite = ComboDestroySprite;
            ComboText.text = "50";
            ComboImage.gameObject.SetActive(true);
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareCombo, true);
            _timeScore = Mathf.Min(2f, _timeScore += 2f);
        }
        else if (Globals.ComboDestroyP1 == 100)
        {
            _comboDestroyed = 100;
            _addScore += _comboDestroyed;
            ComboImage.sprite = ComboDestroySprite;
            ComboText.text = "100";
            ComboImage.gameObject.SetActive(true);
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareCombo, true);
            _timeScore = Mathf.Min(2f, _timeScore += 2f);
        }
        else if (Globals.ComboDestroyP1 == 250)
        {
            _comboDestroyed = 250;
            _addScore += _comboDestroyed;
            ComboImage.sprite = ComboDestroySprite;
            ComboText.text = "250";
            ComboImage.gameObject.SetActive(true);
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareCombo, true);
            _timeScore = Mathf.Min(2f, _timeScore += 2f);
        }


        else if (Globals.ComboBulletsP1 == 10 || Globals.ComboBulletsP2 == 10)
        {
            // Bullet milestones trigger when either player's counter reaches the value.
            _comboBullets = 10;
            _addScore += _comboBullets;
            ComboImage.sprite = ComboShotSprite;
            ComboImage.gameObject.SetActive(true);
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareCombo, true);
            ComboText.text = "10";
            _timeScore = Mathf.Min(2f, _timeScore += 2f);
        }
        else if (Globals.ComboBulletsP1 == 25 || Globals.ComboBulletsP2 == 25)
        {
            _comboBullets = 25;
            _addScore += _comboBullets;
            ComboImage.sprite = ComboShotSprite;
            ComboText.text = "25";
            ComboImage.gameObject.SetActive(true);
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareCombo, true);
            _timeScore = Mathf.Min(2f, _timeScore += 2f);
        }
        else if (Globals.ComboBulletsP1 == 100 || Globals.ComboBulletsP2 == 100)
        {
            _comboBullets = 100;
            _addScore += _comboBullets;
            ComboImage.sprite = ComboShotSprite;
            ComboText.text = "100";
            ComboImage.gameObject.SetActive(true);
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareCombo, true);
            _timeScore = Mathf.Min(2f, _timeScore += 2f);
        }
        else if (Globals.ComboBulletsP1 == 250 || Globals.ComboBulletsP2 == 250)
        {
            _comboBullets = 250;
            _addScore += _comboBullets;
            ComboImage.sprite = ComboShotSprite;
            ComboText.text = "250";
            ComboImage.gameObject.SetActive(true);
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareCombo, true);
            _timeScore = Mathf.Min(2f, _timeScore += 2f);
        }
        else if (Globals.ComboBulletsP1 == 500 || Globals.ComboBulletsP2 == 500)
        {
            _comboBullets = 500;
            _addScore += _comboBullets;
            ComboImage.sprite = ComboShotSprite;
            ComboText.text = "500";
            ComboImage.gameObject.SetActive(true);
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareCombo, true);
            _timeScore = Mathf.Min(2f, _timeScore += 2f);
        }
        else if (Globals.ComboBulletsP1 == 1000 || Globals.ComboBulletsP2 == 1000)
        {
            _comboBullets = 1000;
            _addScore += _comboBullets;
            ComboImage.sprite = ComboShotSprite;
            ComboText.text = "1000";
            ComboImage.gameObject.SetActive(true);
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareCombo, true);
            _timeScore = Mathf.Min(2f, _timeScore += 2f);
        }




        else if (Globals.ComboPlayerWasNotHitP1 == 25 || Globals.ComboPlayerWasNotHitP2 == 25)
        {
            // No-hit milestones start at 25 and also trigger on either player's counter.
            _comboPlayerWasNotHit = 25;
            _addScore += _comboPlayerWasNotHit;
            ComboImage.sprite = ComboPlayerWasNotHitSprite;
            ComboText.text = "25";
            ComboImage.gameObject.SetActive(true);
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareCombo, true);
            _timeScore = Mathf.Min(2f, _timeScore += 2f);
        }
        else if (Globals.ComboPlayerWasNotHitP1 == 50 || Globals.ComboPlayerWasNotHitP2 == 50)
        {
            _comboPlayerWasNotHit = 50;
            _addScore += _comboPlayerWasNotHit;
            ComboImage.sprite = ComboPlayerWasNotHitSprite;
            ComboText.text = "50";
            ComboImage.gameObject.SetActive(true);
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareCombo, true);
            _timeScore = Mathf.Min(2f, _timeScore += 2f);
        }
        else if (Globals.ComboPlayerWasNotHitP1 == 100 || Globals.ComboPlayerWasNotHitP2 == 100)
        {
            _comboPlayerWasNotHit = 100;
            _addScore += _comboPlayerWasNotHit;
            ComboImage.sprite = ComboPlayerWasNotHitSprite;
            ComboText.text = "100";
            ComboImage.gameObject.SetActive(true);
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareCombo, true);
            _timeScore = Mathf.Min(2f, _timeScore += 2f);
        }
        else if (Globals.ComboPlayerWasNotHitP1 == 250 || Globals.ComboPlayerWasNotHitP2 == 250)
        {
            _comboPlayerWasNotHit = 250;
            _addScore += _comboPlayerWasNotHit;
            ComboImage.sprite = ComboPlayerWasNotHitSprite;
            ComboText.text = "250";
            ComboImage.gameObject.SetActive(true);
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareCombo, true);
            _timeScore = Mathf.Min(2f, _timeScore += 2f);
        }

        // The achievement check runs after every call, whether or not a milestone fired.
        AchievmentsTrophiesHelper.CheckUnlock(true, false, false);
    }

    /// <summary>
    /// Shows the stopped sprite with empty text for 2 seconds of scaled game time, then hides the
    /// banner. A milestone reached during the wait sets the sprite and shows the banner, but this
    /// coroutine still hides it when the wait ends.
    /// </summary>
    private IEnumerator DeactivateCombo()
    {
        ComboText.text = "";
        ComboImage.sprite = ComboStopped;
        yield return new WaitForSeconds(2f);
        ComboImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Picks a weapon sprite by the WeaponId range the id falls in, using the enum's numeric order
    /// as boundaries. Below Admantium gives sprite 0, below BlueLaser gives sprite 2, below Gauss
    /// gives sprite 1, below Pulse gives sprite 3, and anything else gives sprite 4. WeaponSprite
    /// therefore needs at least five entries.
    /// </summary>
    private Sprite GetSpriteFromWeaponId(int weaponFrontSlot)
    {
        if (weaponFrontSlot < (int)Globals.WeaponId.Admantium)
        {
            return WeaponSprite[0];
        }
        if (weaponFrontSlot < (int)Globals.WeaponId.BlueLaser)
        {
            return WeaponSprite[2];
        }
        if (weaponFrontSlot < (int)Globals.WeaponId.Gauss)
        {
            return WeaponSprite[1];
        }
        if (weaponFrontSlot < (int)Globals.WeaponId.Pulse)
        {
            return WeaponSprite[3];
        }

        return WeaponSprite[4];
    }

    void Update()
    {
        if (_addEndurance > 0f)
        {
            // Regeneration runs at 4 per second of scaled time and is clamped at MaxEndurance; for
            // example, addTime 3 restores up to 12.
            _addEndurance -= Time.deltaTime;
            Globals.Players[PlayerIndex].Endurance = Mathf.Min(Globals.Players[PlayerIndex].MaxEndurance, Globals.Players[PlayerIndex].Endurance + Time.deltaTime * 4f);
        }
        if (Globals.GameMode == GameManager.GameModes.Arcade && PlayerIndex == 0)
        {
            // Arcade score = distance + 10 per enemy + 100 per boss. For example, distance 120, 5
            // enemies and 1 boss give 120 + 50 + 100 = 270, which is stored as CurrentScore and
            // shown multiplied by ScoreFactor.
            Globals.ProgScore = Globals.ProgDistance + Globals.ProgEnemies * 10 + Globals.ProgBosses * 100;
            // The formula text is hidden while the combo banner is up.
            if (!ComboImage.gameObject.activeInHierarchy)
            {
                ProgressText.text = string.Format("Score = {0} {1} + {2} {3} *10 + {4} {5} *100 => {6}", GameManager.Instance._textDistance, Globals.ProgDistance.ToString("F0"),
                GameManager.Instance._textEnemiesDestroyed, Globals.ProgEnemies, GameManager.Instance._textEnemiesDestroyed, Globals.ProgBosses,
                Globals.ProgScore.ToString("F0"));
            }
            else
            {
                ProgressText.text = "";
            }

            Globals.Players[0].CurrentScore = (int)Globals.ProgScore;
            ScoreText.text = Globals.VZero(6, (int)(Globals.Players[0].CurrentScore * Globals.ScoreFactor));

            // Checked every frame once the distance passes 300.
            if (Globals.ProgDistance > 300f)
            {
                AchievmentsTrophiesHelper.UnlockAchievement(AchievmentsTrophiesHelper.Achievments.ArcadeSurvivor);
            }
        }

        // Drain step, run when points are queued and the delay has run out. The delay restarts at
        // 0.1 s, since Min(0.1, _addScore * 10) is 0.1 for any positive queue. Outside Arcade, 1
        // point moves into CurrentScore, or 10 while more than 19 remain; for example, 25 queued
        // drops to 15, then takes 15 single steps, about 1.6 s in all. In Arcade the delay
        // restarts but nothing is drained.
        if (_addScore > 0 && _timeScore < 0f)
        {
            _timeScore = Mathf.Min(0.1f, _addScore * 10);
            if (Globals.GameMode != GameManager.GameModes.Arcade)
            {
                ScoreText.text = Globals.VZero(6, (int)(Globals.Players[0].CurrentScore * Globals.ScoreFactor)) + "+" + ((int)(_addScore * Globals.ScoreFactor)).ToString();
                int add = 1;
                if (_addScore > 19)
                {
                    add = 10;
                }
                _addScore -= add;
                Globals.Players[0].CurrentScore += add;
                // Once the queue is empty, the "+n" suffix and the highlight colour are removed.
                if (_addScore <= 0)
                {
                    ScoreText.text = Globals.VZero(6, (int)(Globals.Players[0].CurrentScore * Globals.ScoreFactor));
                    ScoreText.color = Color.white;
                }
            }
        }
        else
        {
            // The delay counts down only on frames without a drain step.
            _timeScore -= Time.deltaTime;
        }

        // Runs once per Init: copies the live bar scales onto the max bars so the backdrops match
        // the bars' length at that moment.
        if (_unScaled)
        {
            GoMaxArmorBar.transform.localScale = GoArmorBar.transform.localScale;
            GoMaxEnergyBar.transform.localScale = GoEnergyBar.transform.localScale;
            GoMaxEnduranceBar.transform.localScale = GoEnduranceBar.transform.localScale;
            _unScaled = false;
        }

    }

    /// <summary>
    /// Redraws the bars, blink effects, resource slots and weapon status from Globals in each
    /// LateUpdate. Any exception is logged and ends that frame's refresh early, so the later
    /// sections are skipped for that frame.
    /// </summary>
    void RefreshPlayerHud()
    {
        try
        {

            // Bar width = value / max * scale factor, or zero when the value is not positive; for
            // example, Armor 9 of 36 with ScaleArmorBar 2 gives X scale 0.5.
            if (Globals.Players[PlayerIndex].Armor > 0f)
            {
                GoArmorBar.transform.localScale = new Vector3(Globals.Players[PlayerIndex].Armor / Globals.Players[PlayerIndex].MaxArmor * ScaleArmorBar, 1f, 1f);
            }
            else
            {
                GoArmorBar.transform.localScale = new Vector3(0f, 1f, 1f);
            }
            if (Globals.Players[PlayerIndex].Energy > 0f)
            {
                GoEnergyBar.transform.localScale = new Vector3(Globals.Players[PlayerIndex].Energy / Globals.Players[PlayerIndex].MaxEnergy * ScaleEnergyBar, 1f, 1f);
            }
            else
            {
                GoEnergyBar.transform.localScale = new Vector3(0f, 1f, 1f);
            }
            if (Globals.Players[PlayerIndex].Endurance > 0f)
            {
                GoEnduranceBar.transform.localScale = new Vector3(Globals.Players[PlayerIndex].Endurance / Globals.Players[PlayerIndex].MaxEndurance * ScaleEnduranceBar, 1f, 1f);
            }
            else
            {
                GoEnduranceBar.transform.localScale = new Vector3(0f, 1f, 1f);
            }

            if (_blinkArmor > 0f)
            {
                _blinkArmor -= Time.deltaTime;
                // Color.Lerp clamps t to 0..1, so with t = real time mod 2 the colour fades to the
                // second colour over one second and holds it for the next, independent of time
                // scale.
                GoArmorBar.GetComponent<Image>().color = Color.Lerp(ColArmor1, ColArmor2, Time.realtimeSinceStartup % 2);
                if (_blinkArmor <= 0f)
                {
                    GoArmorBar.GetComponent<Image>().color = ColArmor1;
                    ArmorText.text = "";
                }
            }
            // Energy keeps blinking while it is below 6 + MaxEnergy / 8, even when its timer is
            // spent; for example, MaxEnergy 80 gives a threshold of 16.
            if (_blinkEnergy > 0f || Globals.Players[PlayerIndex].Energy < 6f + Globals.Players[PlayerIndex].MaxEnergy / 8.0f)
            {
                _blinkEnergy -= Time.deltaTime;
                GoEnergyBar.GetComponent<Image>().color = Color.Lerp(ColEnergy1, ColEnergy2, Time.realtimeSinceStartup % 2);
                if (_blinkEnergy <= 0f)
                {
                    GoEnergyBar.GetComponent<Image>().color = ColEnergy1;
                    // The text is cleared when the timer runs out, unless it reads "Critical!"
                    // with energy below 6 or below MaxEnergy / 8.
                    if (Globals.Players[PlayerIndex].Energy >= 6f && Globals.Players[PlayerIndex].Energy >= Globals.Players[PlayerIndex].MaxEnergy / 8f
                        || EnergyText.text != "Critical!")
                    {
                        EnergyText.text = "";
                    }
                }
            }

            // Endurance also blinks while the player's EnduranceTime is positive, and returns to
            // its base colour only once both have run out.
            if (_blinkEndurance > 0f || Globals.Players[PlayerIndex].EnduranceTime > 0f)
            {
                _blinkEndurance -= Time.deltaTime;
                GoEnduranceBar.GetComponent<Image>().color = Color.Lerp(ColEndurance1, ColEndurance2, Time.realtimeSinceStartup % 2);

                if (_blinkEndurance <= 0f && Globals.Players[PlayerIndex].EnduranceTime <= 0f)
                {
                    GoEnduranceBar.GetComponent<Image>().color = ColEndurance1;
                    EnduranceText.text = "";
                }
            }

            if (!Globals.ShowSimpleActionUI)
            {
                // Rebuilds the resource slots once per reported change. The resources present are
                // packed into slots 0, 1 and 2 in the fixed order admantium, plasma, metal,
                // titanium, iridium, and only the slot whose resource id matches _resourceChanged
                // blinks.
                if (_resourceChanged > 0)
                {
                    if (Globals.Players[0].TemporaryKeys > 0 && Globals.Players[0] != null && SecretKeyImage != null)
                    {
                        SecretKeyImage.GetComponentInChildren<Text>().text = string.Format("{0}/4", Globals.Players[0].TemporaryKeys);
                        // A change value of 1 blinks the key icon in green.
                        if (_resourceChanged == 1)
                        {
                            SecretKeyImage.GetComponent<BlinkUI>().StartBlinking(3, Color.green);
                        }
                    }
                    int resourceId = 0;
                    if (Globals.Players[PlayerIndex].TemporaryAdmantium > 0)
                    {
                        FillResource(resourceId, Globals.Players[PlayerIndex].TemporaryAdmantium.ToString(), AdmantiumSprite,
                            _resourceChanged == (int)Globals.FoundResourceId.Admantium);
                        resourceId++;
                    }
                    if (Globals.Players[PlayerIndex].TemporaryBigPlasma > 0 || Globals.Players[PlayerIndex].TemporaryPlasma > 0)
                    {
                        // Plasma is shown as large pieces * 3 + small ones; for example, 2 large
                        // and 1 small show 7.
                        FillResource(resourceId, ((Globals.Players[PlayerIndex].TemporaryBigPlasma * 3) + Globals.Players[PlayerIndex].TemporaryPlasma).ToString(), PlasmaSprite,
                            _resourceChanged == (int)Globals.FoundResourceId.Plasma);
                        resourceId++;
                    }
                    if (Globals.Players[PlayerIndex].TemporaryCrapMetal > 0 || Globals.Players[PlayerIndex].TemporaryGoodMetal > 0 || Globals.Players[PlayerIndex].TemporaryGreatMetal > 0)
                    {
                        // The metal total weights the three grades as 1, 3 and 10; for example, 4,
                        // 2 and 1 pieces show 4 + 6 + 10 = 20.
                        FillResource(resourceId, ((Globals.Players[PlayerIndex].TemporaryCrapMetal) + (Globals.Players[PlayerIndex].TemporaryGoodMetal * 3) + (Globals.Players[PlayerIndex].TemporaryGreatMetal * 10)).ToString(), MetalSprite,
                            _resourceChanged == (int)Globals.FoundResourceId.Metal);
                        resourceId++;
                    }
                    if (Globals.Players[PlayerIndex].TemporaryTitanium > 0)
                    {
                        FillResource(resourceId, Globals.Players[PlayerIndex].TemporaryTitanium.ToString(), TitaniumSprite,
                            _resourceChanged == (int)Globals.FoundResourceId.Titanium);
                        resourceId++;
                    }
                    if (Globals.Players[PlayerIndex].TemporaryIridium > 0)
                    {
                        FillResource(resourceId, Globals.Players[PlayerIndex].TemporaryIridium.ToString(), IridiumSprite,
                            _resourceChanged == (int)Globals.FoundResourceId.Iridium);
                        resourceId++;
                    }
                    // Resetting ends the rebuild until the next report. Slots beyond those filled
                    // keep their previous contents until ClearResources.
                    _resourceChanged = 0;
                }


                if (Globals.Players.Count > 0)
                {
                    // Every frame, the weapon icons after the action slots are tinted and labelled
                    // by their weapon's current status.
                    for (int i = _foundWeapons; i < WeaponImages.Length; i++)
                    {
                        WeaponManager.WeaponStatus status;
                        int salve;
                        Sprite sprite;
                        GetWeaponSpriteAndState(i - _foundWeapons, out sprite, out status, out salve);
                        if (status == WeaponManager.WeaponStatus.MalFunction)
                        {
                            WeaponImages[i].color = GameManager.Instance.BlinkRed;
                            WeaponImages[i].GetComponentInChildren<Text>().color = GameManager.Instance.BlinkRed;
                            WeaponImages[i].GetComponentInChildren<Text>().text = "Malfunction";
                        }
                        else if (status == WeaponManager.WeaponStatus.Overheated)
                        {
                            WeaponImages[i].color = GameManager.Instance.BlinkRed;
                            WeaponImages[i].GetComponentInChildren<Text>().color = GameManager.Instance.BlinkRed;
                            WeaponImages[i].GetComponentInChildren<Text>().text = "Overheated";
                        }
                        else if (status == WeaponManager.WeaponStatus.Reloading)
                        {
                            WeaponImages[i].color = GameManager.Instance.BlinkYellow;
                            WeaponImages[i].GetComponentInChildren<Text>().color = GameManager.Instance.BlinkYellow;
                            WeaponImages[i].GetComponentInChildren<Text>().text = "Reloading";
                        }
                        else if (status == WeaponManager.WeaponStatus.Shooting)
                        {
                            WeaponImages[i].color = Color.green;
                            if (salve > 0)
                            {
                                WeaponImages[i].color = Color.green;
                                WeaponImages[i].GetComponentInChildren<Text>().color = Color.green;
                                // A Gatling salve shows 42 minus SalveShot; for example, SalveShot
                                // 10 shows 32.
                                WeaponImages[i].GetComponentInChildren<Text>().text = (42 - salve).ToString();
                            }
                            else
                            {
                                WeaponImages[i].color = Color.green;
                                WeaponImages[i].GetComponentInChildren<Text>().color = Color.green;
                                WeaponImages[i].GetComponentInChildren<Text>().text = "";
                            }

                        }
                        else
                        {
                            // This branch indexes by i, like the other branches.
                            WeaponImages[i].color = Color.white;
                            WeaponImages[i].GetComponentInChildren<Text>().color = Color.white;
                            WeaponImages[i].GetComponentInChildren<Text>().text = "";
                        }
                    }
                }
            }
        }

        catch (Exception exc)
        {
            Debug.LogError("Error in RefreshPlayerHud " + exc);
        }
    }

    /// <summary>
    /// Writes one resource slot (0 to 2) with its count and icon, and optionally starts its
    /// BlinkUI. The slot stays hidden while ShowWeaponsAndMaterials has hidden resources. Index 3
    /// or higher only logs a warning, which happens when more than three kinds are held. Nothing
    /// happens in the simple UI.
    /// </summary>
    private void FillResource(int index, string text, Sprite sprite, bool startBlinking)
    {
        if (!Globals.ShowSimpleActionUI)
        {
            if (index == 0)
            {
                ResourceImage1.gameObject.SetActive(!_resourcesHidden);
                ResourceImage1.GetComponentInChildren<Text>().text = text;
                ResourceImage1.GetComponentInChildren<Image>().sprite = sprite;
                if (startBlinking)
                {
                    ResourceImage1.GetComponent<BlinkUI>().StartBlinking(3);
                }
            }
            else if (index == 1)
            {
                ResourceImage2.gameObject.SetActive(!_resourcesHidden);
                ResourceImage2.GetComponentInChildren<Text>().text = text;
                ResourceImage2.GetComponentInChildren<Image>().sprite = sprite;
                if (startBlinking)
                {
                    ResourceImage2.GetComponent<BlinkUI>().StartBlinking(3);
                }
            }
            else if (index == 2)
            {
                ResourceImage3.gameObject.SetActive(!_resourcesHidden);
                ResourceImage3.GetComponentInChildren<Text>().text = text;
                ResourceImage3.GetComponentInChildren<Image>().sprite = sprite;
                if (startBlinking)
                {
                    ResourceImage3.GetComponent<BlinkUI>().StartBlinking(3);
                }
            }
            else
            {
                Debug.LogWarning("Index too high in Resources!");
            }
        }
    }

    /// <summary>
    /// Hides all three slots and resets their text and icon to empty; Init calls it.
    /// </summary>
    public void ClearResources()
    {
        ResourceImage1.gameObject.SetActive(false);
        ResourceImage1.GetComponentInChildren<Text>().text = "";
        ResourceImage1.GetComponentInChildren<Image>().sprite = GameManager.Instance.IconEmpty;

        ResourceImage2.gameObject.SetActive(false);
        ResourceImage2.GetComponentInChildren<Text>().text = "";
        ResourceImage2.GetComponentInChildren<Image>().sprite = GameManager.Instance.IconEmpty;

        ResourceImage3.gameObject.SetActive(false);
        ResourceImage3.GetComponentInChildren<Text>().text = "";
        ResourceImage3.GetComponentInChildren<Image>().sprite = GameManager.Instance.IconEmpty;
    }

    void LateUpdate()
    {

        // Refresh runs after Update, so it draws this frame's score drain and regeneration.
        if (Globals.Players != null && Globals.Players.Count > 0)
        {
            RefreshPlayerHud();
        }


    }

    /// <summary>
    /// Entry point for score gains. It spawns a popup for values at or above
    /// Globals.ScorePopupValue, runs CheckCombos, adds the EnergyMaster bonus and, outside Arcade
    /// mode, queues the points for Update to drain.
    /// </summary>
    public void AddScore(float value, Vector3 position)
    {
        if (value >= Globals.ScorePopupValue)
        {
            var popup = Instantiate(ScoreTextPrefab, position, Quaternion.identity);
            // The popup shows the value before the module bonus.
            popup.GetComponent<ScoreTextController>().Init((int)value);
        }
        CheckCombos();

        if (GameManager.Instance.State == GameManager.States.Game && Globals.Players[PlayerIndex].Modules != null &&
                            Globals.Players[PlayerIndex].Modules.Contains((int)Globals.Modules.EnergyMaster))
        {
            // A 15% bonus, truncated to an integer; for example, 100 becomes 115 and 7 becomes 7 +
            // 1 = 8.
            value += (int)(0.15f * value);
        }

        if (Globals.Players.Count > 0 && Globals.GameMode != GameManager.GameModes.Arcade)
        {
            // The queued amount is scaled by DifficultyFactor, while the "+n" text shows the
            // unscaled value. Yellow marks an active bullet combo; green is used otherwise.
            if (_comboBullets > 0)
            {
                ScoreText.text = Globals.VZero(6, (int)(Globals.Players[0].CurrentScore * Globals.ScoreFactor)) + "+" + (value).ToString();
                _addScore += (int)((value) * Globals.DifficultyFactor);
                ScoreText.color = Color.yellow;
            }
            else
            {
                ScoreText.text = Globals.VZero(6, (int)(Globals.Players[0].CurrentScore * Globals.ScoreFactor)) + "+" + (value).ToString();
                _addScore += (int)((value) * Globals.DifficultyFactor);
                ScoreText.color = Color.green;
            }
        }
    }

    /// <summary>
    /// Adds energy up to MaxEnergy and blinks the bar for 3 seconds. "+" appears only when the bar
    /// was not already blinking, and a zero amount clears the text. Leaving the low range (energy
    /// at least 6 and at least MaxEnergy / 8) ends the alarm. PlayerIndex values outside the player
    /// list are ignored.
    /// </summary>
    public void AddEnergy(float amount)
    {
        if (PlayerIndex >= 0 && PlayerIndex < Globals.Players.Count)
        {
            if (amount == 0f)
            {
                EnergyText.text = "";
            }
            else if (_blinkEnergy <= 0f)
            {
                EnergyText.text = "+";
            }
            _blinkEnergy = 3f;
            Globals.Players[PlayerIndex].Energy = Mathf.Min(Globals.Players[PlayerIndex].MaxEnergy, Globals.Players[PlayerIndex].Energy + amount);

            if (Globals.Players[PlayerIndex].Energy >= 6f && Globals.Players[PlayerIndex].Energy >= Globals.Players[PlayerIndex].MaxEnergy / 8f)
            {
                StopEnergyAlert();
            }
        }
    }

    /// <summary>
    /// Works like AddEnergy, but for armor, without the index check or the alarm.
    /// </summary>
    public void AddArmor(float amount)
    {
        if (amount == 0f)
        {
            ArmorText.text = "";
        }
        else if (_blinkArmor <= 0f)
        {
            ArmorText.text = "+";
        }
        _blinkArmor = 3f;
        Globals.Players[PlayerIndex].Armor = Mathf.Min(Globals.Players[PlayerIndex].MaxArmor, Globals.Players[PlayerIndex].Armor + amount);
    }

    /// <summary>
    /// Applies damage: armor absorbs first, and any remainder reduces energy. Each bar that is hit
    /// blinks for up to 2 seconds and spawns a part piece beside it. Afterwards the low-energy
    /// alarm is raised or cleared.
    /// </summary>
    public void ReduceEnergy(float amount)
    {
        // Both damage tallies count the full amount, including what armor absorbed.
        Globals.Players[PlayerIndex].DamageTaken += amount;
        Globals.Players[PlayerIndex].TempDamageTaken += amount;

        if (Globals.Players[PlayerIndex].Armor > 0f)
        {
            // diff keeps the armor value before the hit, so amount - diff is the overflow. For
            // example, armor 5 hit by 8 leaves armor 0 and 3 for energy, while armor 10 hit by 4
            // leaves -6 and energy is untouched.
            float diff = Globals.Players[PlayerIndex].Armor;
            Globals.Players[PlayerIndex].Armor -= amount;
            if (Globals.Players[PlayerIndex].Armor < 0f)
            {
                Globals.Players[PlayerIndex].Armor = 0f;
            }

            // Blink time is twice the damage, capped at 2 seconds; for example, 0.5 damage blinks
            // for 1 second.
            _blinkArmor = Mathf.Min(2f, Mathf.Abs(amount * 2f));
            ArmorText.text = "-" + amount.ToString();

            var armorReduced = Instantiate(GoArmorPart, Vector3.zero, Quaternion.identity, GoArmorBar.transform.parent);
            armorReduced.GetComponent<RectTransform>().localScale = new Vector3((float)Math.Min(diff, amount) * Globals.Players[PlayerIndex].Armor / 75, 1f, 1f);
            // The piece is parented to the bar's parent and offset to the right of the bar's
            // anchor by bar scale * absorbed amount * 8.
            armorReduced.GetComponent<RectTransform>().anchoredPosition = GoArmorBar.GetComponent<RectTransform>().anchoredPosition + Vector2.right * (GoArmorBar.transform.localScale.x) * (float)Math.Min(diff, amount) * 8f;
            amount -= diff;
        }
        else
        {
            ArmorText.text = "";
        }

        if (amount > 0f)
        {
            EnergyText.text = "-" + amount.ToString();
            Globals.Players[PlayerIndex].Energy = Mathf.Max(0f, Globals.Players[PlayerIndex].Energy - amount);
            _blinkEnergy = Mathf.Min(2f, Mathf.Abs(amount * 2f));

            var energyReduced = Instantiate(GoEnergyPart, Vector3.zero, Quaternion.identity, GoEnergyBar.transform.parent);
            energyReduced.GetComponent<RectTransform>().localScale = new Vector3((float)Math.Min(amount, Globals.Players[PlayerIndex].Energy) * Globals.Players[PlayerIndex].Energy / 75, 1f, 1f);
            energyReduced.GetComponent<RectTransform>().anchoredPosition = GoEnergyBar.GetComponent<RectTransform>().anchoredPosition + Vector2.right * (GoEnergyBar.transform.localScale.x) * (float)Math.Min(amount, Globals.Players[PlayerIndex].Energy) * 8f;
        }
        else
        {
            // With no overflow, both text labels are cleared.
            EnergyText.text = "";
            ArmorText.text = "";
        }

        // Low energy means below 6 or below MaxEnergy / 8. It turns on the ship's emergency light,
        // keeps the energy bar blinking for 120 seconds, shows "Critical!" and starts the alarm if
        // its playback time is 0.
        if (Globals.Players[PlayerIndex].Energy < 6f || Globals.Players[PlayerIndex].Energy < Globals.Players[PlayerIndex].MaxEnergy / 8f)
        {
            if (Globals.Player != null && PlayerIndex == 0)
            {
                Globals.Player.GetComponent<PlayerControl>().EmergencyLightGo.SetActive(true);
            }
            else if (Globals.Player2 != null && PlayerIndex == 1)
            {
                Globals.Player2.GetComponent<PlayerControl>().EmergencyLightGo.SetActive(true);
            }
            _blinkEnergy = 120f;
            if (Globals.Players[PlayerIndex].Energy <= 0f && Globals.HumanplayerCount > 1)
            {
                EnergyText.text = "";
                AudioSource.Stop();
            }
            EnergyText.text = "Critical!";

            if (AudioSource.time == 0f)
            {
                AudioSource.Play();
            }
        }
        else if (Globals.Players[PlayerIndex].Energy >= 6f && Globals.Players[PlayerIndex].Energy >= Globals.Players[PlayerIndex].MaxEnergy / 8f)
        {
            StopEnergyAlert();
        }

        if (Globals.Players[PlayerIndex].Energy < 0f)
        {
            EnergyText.text = "";
        }
    }

    /// <summary>
    /// Turns off this HUD's ship emergency light, the energy blink, the text and the alarm sound.
    /// AddEnergy and ReduceEnergy call it when energy leaves the low range.
    /// </summary>
    internal void StopEnergyAlert()
    {
        if (PlayerIndex == 0 && Globals.Player != null)
        {
            Globals.Player.GetComponent<PlayerControl>().EmergencyLightGo.SetActive(false);
        }
        else if (PlayerIndex == 1 && Globals.Player2 != null)
        {
            Globals.Player2.GetComponent<PlayerControl>().EmergencyLightGo.SetActive(false);
        }

        _blinkEnergy = 0f;
        EnergyText.text = "";
        AudioSource.Stop();
    }

    /// <summary>
    /// Lowers endurance, never below 0, and blinks the bar for twice the amount in seconds; the
    /// "-n" text is skipped while timed regeneration runs. Setting EnduranceTime to 0 ends the
    /// blink that RefreshPlayerHud keeps up while it is positive.
    /// </summary>
    public void ReduceEndurance(float amount)
    {
        if (_addEndurance <= 0f)
        {
            EnduranceText.text = "-" + amount.ToString();
        }
        Globals.Players[PlayerIndex].Endurance = Mathf.Max(0f, Globals.Players[PlayerIndex].Endurance - amount);
        _blinkEndurance = Mathf.Abs(amount * 2f);
        Globals.Players[PlayerIndex].EnduranceTime = 0f;
    }

    /// <summary>
    /// Hides the sub-icons of actions that are gone, using the same packing as InitWeaponsHUD. For
    /// example, ActionOne set with ActionTwo empty hides sub-icon 1, and both empty hides 0 and 1.
    /// It never shows a sub-icon.
    /// </summary>
    public void RefreshOneWayActions()
    {
        int found = 0;
        if (Globals.Players[PlayerIndex].ActionOne > 0)
        {
            found++;
        }
        else
        {
            WeaponSubImages[0].gameObject.SetActive(false);
        }
        if (Globals.Players[PlayerIndex].ActionTwo <= 0)
        {
            WeaponSubImages[found].gameObject.SetActive(false);
            if (found == 0)
            {
                WeaponSubImages[1].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// With addTime &gt; 0, it only starts timed regeneration for that many seconds and ignores
    /// amount. Otherwise, a zero amount outside regeneration clears the text. Any other amount is
    /// added up to MaxEndurance, starting a blink of twice the amount in seconds if none is
    /// running.
    /// </summary>
    public void AddEndurance(float amount, float addTime = 0f)
    {
        if (addTime > 0f)
        {
            _addEndurance = addTime;
            EnduranceText.text = "+";
            return;
        }
        else if (amount == 0f && _addEndurance <= 0f)
        {
            EnduranceText.text = "";
            return;
        }
        else if (_blinkEndurance <= 0f)
        {
            EnduranceText.text = "+";
            _blinkEndurance = Mathf.Abs(amount * 2f);
        }

        Globals.Players[PlayerIndex].Endurance = Mathf.Min(Globals.Players[PlayerIndex].MaxEndurance, Globals.Players[PlayerIndex].Endurance + amount);
        Globals.Players[PlayerIndex].EnduranceTime = 0f;
    }

    /// <summary>
    /// Records the resource id to blink; RefreshPlayerHud applies and clears it on the next frame
    /// unless the simple UI is on.
    /// </summary>
    internal void ResourceChanged(int index)
    {
        _resourceChanged = index;
    }
}
