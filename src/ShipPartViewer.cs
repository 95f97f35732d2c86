/*
 * Drives a ship-configuration screen: a spinning 3D preview of one candidate part, plus text,
 * buttons and cost panels describing that part for the player at Globals.ConfigurePlayerIndex. The
 * Switch* handlers set State and choose a starting _index from the parts in PartsActive,
 * ConfigureNextPart and ConfigurePreviousPart step _index with wrap-around, and each ends in
 * RefreshView, which rebuilds the preview through an Init* method and recomputes names, benefits,
 * costs and button states. BuyPart, EquipShipPart and EnhancePart change owned parts, active
 * parts, weapon slots and upgrade levels, charge resources from Globals.Players[0], save and
 * refresh. State, _index, _slot and _currentPart are shared by most methods and must agree with
 * each other before RefreshView runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts;
using static PlayerManager;

/// <summary>
/// Most public fields are scene-assigned UI references. The preview GameObjects declared after the
/// States enum are destroyed and re-instantiated by the Init* methods, so whatever the scene
/// assigns to them only lasts until the first part of that category is shown.
/// </summary>
public class ShipPartViewer : MonoBehaviour
{
    /// <summary>
    /// Set by Awake to the first viewer that wakes up; RefreshView calls the Init* methods through
    /// this reference, so a later copy destroys its own GameObject instead of replacing it.
    /// </summary>
    public static ShipPartViewer instance;

    public UnityEngine.UI.Text TextName;
    public UnityEngine.UI.Text TextValues;
    public UnityEngine.UI.Text ShipName;
    public UnityEngine.UI.Text ShipName2;
    public UnityEngine.UI.Text ShipValues;
    public UnityEngine.UI.Text TextHangarStatus;
    public UnityEngine.UI.Text TitleConfigureShipPartSlots;
    public GameObject CostPanel;
    public Text TextCostLabel;
    public Text TextCost1;
    public Text TextCost2;
    public Text TextCost3;
    public Text TextCost4;
    public Text TextBenefits;
    public GameObject CostPanelEnhance;
    public Text TextEnhanceCostLabel;
    public Text TextCost1Enhance;
    public Text TextCost2Enhance;
    public Text TextCost3Enhance;
    public Text TextCost4Enhance;
    public Text TextBenefitsEnhance;
    public UnityEngine.UI.Image ImageCost1;
    public UnityEngine.UI.Image ImageCost2;
    public UnityEngine.UI.Image ImageCost3;
    public UnityEngine.UI.Image ImageCost4;
    public UnityEngine.UI.Image ImageCost1Enhance;
    public UnityEngine.UI.Image ImageCost2Enhance;
    public UnityEngine.UI.Image ImageCost3Enhance;
    public UnityEngine.UI.Image ImageCost4Enhance;
    /// <summary>
    /// Resource icons placed next to each cost row by SetCostText; each resource always uses the
    /// same sprite, whether it is a purchase cost or an upgrade cost.
    /// </summary>
    public Sprite AdmantiumSprite;
    public Sprite MetalSprite;
    public Sprite PlasmaSprite;
    public Sprite TitaniumSprite;
    public Sprite IridiumSprite;
    public Text InfoShip;
    public Text InfoScore;
    public Text InfoRating;
    public Text InfoArmor;
    public Text InfoAsteroids;
    public Text InfoEnemies;
    public Text InfoBosses;
    public Button ButtonBuy;
    public Button ButtonUse;
    public Button ButtonEnhance;
    public Button ButtonSuperBomb;
    public Button ButtonLaserTime;
    public Button ButtonSupporter;
    public Button ButtonShield;
    public Button BackButtonSlots;
    public Button ButtonCockpit;
    public Button ButtonBody;
    public Button ButtonWings;
    public Button ButtonEngines;
    public Button ButtonLightWeapons;
    public Button ButtonHeavyWeapons;
    public Button ButtonModules;
    public Button SwitchPlayersStore;
    public Button ButtonFirstAction;
    public Button ButtonSecondAction;
    public Button ButtonFrontWeapon;
    public Button ButtonWingWeaponL1;
    public Button ButtonWingWeaponL2;
    public Button ButtonWingWeaponL3;
    public Button ButtonWingWeaponR1;
    public Button ButtonWingWeaponR2;
    public Button ButtonWingWeaponR3;
    public Text LabelHint;
    public GameObject LabelFrontWeapon;
    public GameObject LabelWingWeaponL1;
    public GameObject LabelWingWeaponL2;
    public GameObject LabelWingWeaponL3;
    public GameObject LabelWingWeaponR1;
    public GameObject LabelWingWeaponR2;
    public GameObject LabelWingWeaponR3;
    public Button ButtonNextShip;
    public Button ButtonPreviousShip;
    public Image RotateModeImage;
    public Image RotatePlaceImage;
    public Sprite WingLeft;
    public Sprite WingRight;
    public Sprite WingSlotLeft1;
    public Sprite WingSlotLeft2;
    public Sprite WingSlotLeft3;
    public Sprite WingSlotRight1;
    public Sprite WingSlotRight2;
    public Sprite WingSlotRight3;
    /// <summary>
    /// Wing slot rotation icons, named by slot and angle. GetRotationSprite picks S0 to S5 by the
    /// WeaponWingSlots index and picks the G180 or G0 set for those stored rotations; every other
    /// rotation value, such as 15 or -15, uses the G15 set.
    /// </summary>
    public Sprite SpriteRotationS0G180;
    public Sprite SpriteRotationS1G180;
    public Sprite SpriteRotationS2G180;
    public Sprite SpriteRotationS3G180;
    public Sprite SpriteRotationS4G180;
    public Sprite SpriteRotationS5G180;
    public Sprite SpriteRotationS0G0;
    public Sprite SpriteRotationS1G0;
    public Sprite SpriteRotationS2G0;
    public Sprite SpriteRotationS3G0;
    public Sprite SpriteRotationS4G0;
    public Sprite SpriteRotationS5G0;
    public Sprite SpriteRotationS0G15;
    public Sprite SpriteRotationS1G15;
    public Sprite SpriteRotationS2G15;
    public Sprite SpriteRotationS3G15;
    public Sprite SpriteRotationS4G15;
    public Sprite SpriteRotationS5G15;
    /// <summary>
    /// These sprites go on the second Image (index 1) of the Buy, Enhance and Use buttons.
    /// EquipShipPart reads the Use sprite back to choose between equipping and unequipping, so the
    /// sprite also carries button state.
    /// </summary>
    public Sprite SpriteBuyEnabled;
    public Sprite SpriteBuyDisabled;
    public Sprite SpriteEnhanceEnabled;
    public Sprite SpriteEnhanceDisabled;
    public Sprite SpriteUseEnabled;
    public Sprite SpriteUseDisabled;
    public Sprite SpriteUseIsEquipped;
    /// <summary>
    /// Also used as the blank icon in cleared cost rows and for wing slots that hold no weapon.
    /// </summary>
    public Sprite ActionEmptySprite;
    public Sprite ActionBombSprite;
    public Sprite ActionLaserSprite;
    public Sprite ActionSupporterSprite;
    public Sprite ActionShieldSprite;

    /// <summary>
    /// Position in the PlayerCreator list that belongs to State (Cockpits, Bodies, WingsLeft,
    /// WeaponsSmall, WeaponsBig, EquipmentLeft, SteeringsLeft or Engines). RefreshView indexes that
    /// list directly, so every change of State must also leave _index in range for the new list.
    /// </summary>
    int _index;
    /// <summary>
    /// Which one-way action slot the Click* purchase handlers write to: 0 means ActionOne, any
    /// other value means ActionTwo. Set by ClickActionSlot.
    /// </summary>
    int _actionIndex;
    /// <summary>
    /// -1 selects the front weapon slot; 0 to 5 index WeaponWingSlots and WeaponWingRotation.
    /// SwitchToModules sets it to 0, and EquipShipPart then uses it as an index into
    /// WeaponBodySlots.
    /// </summary>
    internal int _slot;
    /// <summary>
    /// The part being previewed, assigned inside RefreshView's state blocks. Buy, use, enhance, the
    /// button logic and ShowEnhance all act on it, and it is null until RefreshView first assigns
    /// it.
    /// </summary>
    Globals.ShipPart _currentPart;
    /// <summary>
    /// Accumulated yaw in degrees. It grows by 16 per second in Update and is never wrapped;
    /// Quaternion.AngleAxis handles values past 360.
    /// </summary>
    float _rotate = 0;
    Quaternion _rotation;
    /// <summary>
    /// Next free cost row (0 to 3) for SetNextCostText in the purchase panel; SetCostText resets it
    /// to 0 before filling. _currentCostEnhance does the same for the upgrade panel.
    /// </summary>
    int _currentCost;
    int _currentCostEnhance;
    /// <summary>
    /// Chooses the part category being configured. It decides which PlayerCreator list _index
    /// refers to, which block of RefreshView runs, and which preview object Update keeps active.
    /// </summary>
    public States State = States.Cockpit;

    /// <summary>
    /// OneWay has no block in RefreshView or Update, so switching to it leaves every preview
    /// hidden. EnergyShields, Modules and SpecialWeapons all read from EquipmentLeft.
    /// </summary>
    public enum States
    {
        Cockpit,
        Body,
        Wings,
        LightGuns,
        HeavyGuns,
        SpecialWeapons,
        Steerings,
        Engines,
        EnergyShields,
        Modules,
        OneWay
    }

    /// <summary>
    /// Current preview instances. Each Init* method destroys the previous one and instantiates a
    /// new copy under this transform.
    /// </summary>
    public GameObject Cockpit;
    public GameObject Body;
    public GameObject LeftWing;
    public GameObject RightWing;
    public GameObject LightGun;
    public GameObject HeavyGun;
    public GameObject SpecialWeapon;
    public GameObject EnergyShield;
    public GameObject Engine;
    public GameObject Steering;
    public GameObject Modules;

    /// <summary>
    /// Keeps the first instance. Any later viewer destroys its whole GameObject, so a second viewer
    /// placed in the scene removes itself at startup.
    /// </summary>
    void Awake()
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
    /// Each frame spins every preview around the world up axis and activates only the one matching
    /// State. Steering and EnergyShield are not toggled or rotated here.
    /// </summary>
    void Update()
    {
        // Frame-rate independent: at 60 fps for 2 seconds, 120 frames add about 1/60*16 each, so
        // _rotate reaches about 32 degrees.
        _rotate += Time.deltaTime * 16;
        _rotation = Quaternion.AngleAxis(_rotate, Vector3.up);

        if (Cockpit != null)
        {
            Cockpit.SetActive(State == States.Cockpit);
            Cockpit.transform.rotation = _rotation;
        }
        if (Body != null)
        {
            Body.SetActive(State == States.Body);
            Body.transform.rotation = _rotation;
        }
        if (LeftWing != null)
        {
            // The LeftWing check also guards RightWing, because InitWings creates both together.
            // Only the left wing's active flag follows State. Both wings get the shared yaw
            // followed by a fixed 25 degree roll about z.
            LeftWing.SetActive(State == States.Wings);
            LeftWing.transform.rotation = _rotation * Quaternion.Euler(0, 0, 25);
            RightWing.transform.rotation = _rotation * Quaternion.Euler(0, 0, 25);
        }
        if (Engine != null)
        {
            Engine.SetActive(State == States.Engines);
            Engine.transform.rotation = _rotation;
        }
        if (LightGun != null)
        {
            LightGun.SetActive(State == States.LightGuns);
            LightGun.transform.rotation = _rotation;
        }
        if (HeavyGun != null)
        {
            HeavyGun.SetActive(State == States.HeavyGuns);
            HeavyGun.transform.rotation = _rotation;
        }
        if (SpecialWeapon != null)
        {
            SpecialWeapon.SetActive(State == States.SpecialWeapons);
            SpecialWeapon.transform.rotation = _rotation;
        }
        if (Modules != null)
        {
            Modules.SetActive(State == States.Modules);
            Modules.transform.rotation = _rotation;
        }
    }

    /// <summary>
    /// Counts the copies of id in PartsOwned, which holds one entry per purchased copy. A missing
    /// list is created empty first, so the result is false instead of an exception.
    /// </summary>
    public bool HasAtLeastOne(int playerIndex, int id, bool sub = true)
    {
        if (Globals.Players[playerIndex].PartsOwned == null)
        {
            Globals.Players[playerIndex].PartsOwned = new List<int>();
        }

        return Globals.Players[playerIndex].PartsOwned.Count(x => x == id) > 0;
    }

    /// <summary>
    /// Tells whether a copy is still free. In the light and heavy weapon states, one copy is
    /// subtracted when the front slot holds id and one for each of the six wing slots that hold it.
    /// Example: 3 owned, front slot plus 2 wing slots use it, 3-1-2=0, result false. The slot
    /// counts come from ConfigurePlayerIndex; every caller in this class passes that same index.
    /// </summary>
    public bool IsOwnedAndAvailable(int playerIndex, int id, bool sub = true)
    {
        if (Globals.Players[playerIndex].PartsOwned == null)
        {
            Globals.Players[playerIndex].PartsOwned = new List<int>();
        }

        var result = Globals.Players[playerIndex].PartsOwned.Count(x => x == id);

        if (sub)
        {
            if (State == States.LightGuns || State == States.HeavyGuns)
            {
                if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponFrontSlot == id)
                {
                    result--;
                }

                // Assumes WeaponWingSlots has at least six entries; fewer would throw inside the
                // loop.
                for (int i = 0; i < 6; i++)
                {
                    if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingSlots[i] == id)
                    {
                        result--;
                    }
                }
            }
        }

        return result > 0;
    }

    /// <summary>
    /// Total copies owned, including equipped ones. Unlike HasAtLeastOne, it expects PartsOwned to
    /// be non-null already.
    /// </summary>
    public int NoOwned(int playerIndex, int id)
    {
        return Globals.Players[playerIndex].PartsOwned.Count(x => x == id);
    }

    /// <summary>
    /// Same subtraction as IsOwnedAndAvailable, but returns the number. FillCost shows it as the
    /// available count. Example: 2 owned and the front slot holds the part, so 2-1=1. The count
    /// goes negative if more slots hold the id than copies are owned.
    /// </summary>
    public int NoAvailable(int playerIndex, int id)
    {
        var availableCount = Globals.Players[playerIndex].PartsOwned.Count(x => x == id);

        if (State == States.LightGuns || State == States.HeavyGuns)
        {
            if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponFrontSlot == id)
            {
                availableCount--;
            }

            for (int i = 0; i < 6; i++)
            {
                if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingSlots[i] == id)
                {
                    availableCount--;
                }
            }
        }

        return availableCount;
    }

    /// <summary>
    /// The central redraw. It starts blinking hints, refreshes pilot info and materials, rebuilds
    /// the preview and texts for State, and then enables the category buttons. Any exception is
    /// logged and swallowed, so a failure partway leaves the UI partly updated. show=false skips
    /// every EnablePartButtons call.
    /// </summary>
    public void RefreshView(bool show = true)
    {
        try
        {
            // manage blinking attention buttons
            if (!PlayerCreator.instance.ContainsBody(Globals.ConfigurePlayerIndex))
            {
                // Blinks the Body button when the configured ship has no body yet and Players[0]
                // can afford the first entry of Bodies. The wing and engine checks below follow
                // the same pattern.
                if (Globals.Players[0].Metal >= PlayerCreator.instance.Bodies[0].CostMetal && Globals.Players[0].Plasma >= PlayerCreator.instance.Bodies[0].CostPlasma)
                {
                    ButtonBody.GetComponent<BlinkUI>().StartBlinking(10);
                }
            }

            if (!PlayerCreator.instance.ContainsWings(Globals.ConfigurePlayerIndex, false))
            {
                if (Globals.Players[0].Metal >= PlayerCreator.instance.WingsLeft[0].CostMetal && Globals.Players[0].Plasma >= PlayerCreator.instance.WingsLeft[0].CostPlasma)
                {
                    ButtonWings.GetComponent<BlinkUI>().StartBlinking(10);
                }
            }

            if (!PlayerCreator.instance.ContainsEngine(Globals.ConfigurePlayerIndex))
            {
                if (Globals.Players[0].Metal >= PlayerCreator.instance.Engines[0].CostMetal && Globals.Players[0].Iridium >= PlayerCreator.instance.Bodies[0].CostIridium)
                {
                    ButtonEngines.GetComponent<BlinkUI>().StartBlinking(10);
                }
            }

            // Activates the viewer so a hidden viewer becomes visible again when a refresh is
            // requested.
            gameObject.SetActive(true);
            RefreshInfo();
            GameManager.Instance.RefreshMaterials();

            // This first call still sees the previous _currentPart. Each state block calls
            // EnablePartButtons again after assigning the new part, so the button states that
            // remain come from that second call.
            if (show)
                EnablePartButtons();

            // Every state block runs the same order: clear old previews, set _currentPart,
            // instantiate the preview, set texts, evaluate buttons, then costs and benefits.
            // FillCost reads ButtonBuy.enabled, so EnablePartButtons must run before it; the Body
            // and Cockpit blocks also call TrySetBlendshapes at the end.
            if (State == States.Body)
            {
                // Destroys all non-light children, including the current previews. Unity defers
                // Destroy to the end of the frame, so the Init method destroying the same object
                // again does no harm.
                ClearChildren();
                _currentPart = PlayerCreator.instance.Bodies[_index];
                instance.InitBody(PlayerCreator.instance.Bodies[_index].Part, PlayerCreator.instance.Bodies[_index].Material);
                SetNameText(PlayerCreator.instance.Bodies[_index].Text);
                TextValues.text = GUITranslator.Instance.GetLocalisedText(PlayerCreator.instance.Bodies[_index].Text2);

                if (show)
                    EnablePartButtons();

                FillCost(PlayerCreator.instance.Bodies[_index]);
                FillBenefits(PlayerCreator.instance.Bodies[_index]);
                // The second call with enhance=true fills the upgrade benefits text for the same
                // part. The special weapon, steering, shield and module blocks skip it.
                FillBenefits(PlayerCreator.instance.Bodies[_index], true);
                TrySetBlendshapes();
            }
            if (State == States.Cockpit)
            {
                ClearChildren();
                _currentPart = PlayerCreator.instance.Cockpits[_index];
                instance.InitCockpit(PlayerCreator.instance.Cockpits[_index].Part, PlayerCreator.instance.Cockpits[_index].Material);
                SetNameText(PlayerCreator.instance.Cockpits[_index].Text);
                TextValues.text = GUITranslator.Instance.GetLocalisedText(PlayerCreator.instance.Cockpits[_index].Text2);

                if (show)
                    EnablePartButtons();

                FillCost(PlayerCreator.instance.Cockpits[_index]);
                FillBenefits(PlayerCreator.instance.Cockpits[_index]);
                FillBenefits(PlayerCreator.instance.Cockpits[_index], true);
                TrySetBlendshapes();
            }
            // WingsLeft and WingsRight are indexed in parallel, so both lists need the same
            // length. _currentPart is the left entry, so its ID and costs stand for the pair, and
            // it must be assigned before InitWings, which reads _currentPart.ID.
            if (State == States.Wings)
            {
                ClearChildren();
                _currentPart = PlayerCreator.instance.WingsLeft[_index];
                instance.InitWings(PlayerCreator.instance.WingsLeft[_index].Part, PlayerCreator.instance.WingsRight[_index].Part, PlayerCreator.instance.WingsLeft[_index].Material);
                SetNameText(PlayerCreator.instance.WingsLeft[_index].Text);
                TextValues.text = GUITranslator.Instance.GetLocalisedText(PlayerCreator.instance.WingsLeft[_index].Text2);

                if (show)
                    EnablePartButtons();

                FillCost(PlayerCreator.instance.WingsLeft[_index]);
                FillBenefits(PlayerCreator.instance.WingsLeft[_index]);
                FillBenefits(PlayerCreator.instance.WingsLeft[_index], true);
            }
            if (State == States.LightGuns)
            {
                ClearChildren();
                _currentPart = PlayerCreator.instance.WeaponsSmall[_index];
                instance.InitLightGuns(PlayerCreator.instance.WeaponsSmall[_index].Part, PlayerCreator.instance.WeaponsSmall[_index].Material);
                SetNameText(PlayerCreator.instance.WeaponsSmall[_index].Text);
                TextValues.text = GUITranslator.Instance.GetLocalisedText(PlayerCreator.instance.WeaponsSmall[_index].Text2);

                if (show)
                    EnablePartButtons();

                FillCost(PlayerCreator.instance.WeaponsSmall[_index]);
                FillBenefits(PlayerCreator.instance.WeaponsSmall[_index]);
                FillBenefits(PlayerCreator.instance.WeaponsSmall[_index], true);
            }
            if (State == States.HeavyGuns)
            {
                ClearChildren();
                // Clamps a negative _index, which MarkBigWeaponslot can produce when FindIndex
                // returns -1 for an ID missing from WeaponsBig.
                if (_index < 0)
                {
                    _index = 0;
                }
                _currentPart = PlayerCreator.instance.WeaponsBig[_index];
                instance.InitHeavyGuns(PlayerCreator.instance.WeaponsBig[_index].Part, PlayerCreator.instance.WeaponsBig[_index].Material);
                SetNameText(PlayerCreator.instance.WeaponsBig[_index].Text);
                TextValues.text = GUITranslator.Instance.GetLocalisedText(PlayerCreator.instance.WeaponsBig[_index].Text2);

                if (show)
                    EnablePartButtons();

                FillCost(PlayerCreator.instance.WeaponsBig[_index]);
                FillBenefits(PlayerCreator.instance.WeaponsBig[_index]);
                FillBenefits(PlayerCreator.instance.WeaponsBig[_index], true);
            }
            // SpecialWeapons, EnergyShields and Modules all preview from EquipmentLeft and show no
            // upgrade benefits.
            if (State == States.SpecialWeapons)
            {
                ClearChildren();
                _currentPart = PlayerCreator.instance.EquipmentLeft[_index];
                instance.InitSpecialWeapons(PlayerCreator.instance.EquipmentLeft[_index].Part, PlayerCreator.instance.EquipmentLeft[_index].Material);
                SetNameText(PlayerCreator.instance.EquipmentLeft[_index].Text);
                TextValues.text = GUITranslator.Instance.GetLocalisedText(PlayerCreator.instance.EquipmentLeft[_index].Text2);

                if (show)
                    EnablePartButtons();

                FillCost(PlayerCreator.instance.EquipmentLeft[_index]);
                FillBenefits(PlayerCreator.instance.EquipmentLeft[_index]);
            }
            if (State == States.Steerings)
            {
                ClearChildren();
                _currentPart = PlayerCreator.instance.SteeringsLeft[_index];
                instance.InitSteerings(PlayerCreator.instance.SteeringsLeft[_index].Part, PlayerCreator.instance.SteeringsLeft[_index].Material);
                SetNameText(PlayerCreator.instance.SteeringsLeft[_index].Text);
                TextValues.text = GUITranslator.Instance.GetLocalisedText(PlayerCreator.instance.SteeringsLeft[_index].Text2);

                if (show)
                    EnablePartButtons();

                FillCost(PlayerCreator.instance.SteeringsLeft[_index]);
                FillBenefits(PlayerCreator.instance.SteeringsLeft[_index]);
            }
            if (State == States.Engines)
            {
                ClearChildren();
                _currentPart = PlayerCreator.instance.Engines[_index];
                instance.InitEngines(PlayerCreator.instance.Engines[_index].Part, PlayerCreator.instance.Engines[_index].Material);
                SetNameText(PlayerCreator.instance.Engines[_index].Text);
                TextValues.text = GUITranslator.Instance.GetLocalisedText(PlayerCreator.instance.Engines[_index].Text2);
                if (show)
                    EnablePartButtons();

                FillCost(PlayerCreator.instance.Engines[_index]);
                FillBenefits(PlayerCreator.instance.Engines[_index]);
                FillBenefits(PlayerCreator.instance.Engines[_index], true);
            }
            if (State == States.EnergyShields)
            {
                ClearChildren();
                _currentPart = PlayerCreator.instance.EquipmentLeft[_index];
                instance.InitEnergyShields(PlayerCreator.instance.EquipmentLeft[_index].Part, PlayerCreator.instance.EquipmentLeft[_index].Material);
                SetNameText(PlayerCreator.instance.EquipmentLeft[_index].Text);
                TextValues.text = GUITranslator.Instance.GetLocalisedText(PlayerCreator.instance.EquipmentLeft[_index].Text2);
                if (show)
                    EnablePartButtons();

                FillCost(PlayerCreator.instance.EquipmentLeft[_index]);
                FillBenefits(PlayerCreator.instance.EquipmentLeft[_index]);
            }
            if (State == States.Modules)
            {
                ClearChildren();
                _currentPart = PlayerCreator.instance.EquipmentLeft[_index];
                instance.InitModules(PlayerCreator.instance.EquipmentLeft[_index].Part, PlayerCreator.instance.EquipmentLeft[_index].Material);
                SetNameText(PlayerCreator.instance.EquipmentLeft[_index].Text);
                TextValues.text = GUITranslator.Instance.GetLocalisedText(PlayerCreator.instance.EquipmentLeft[_index].Text2);
                if (show)
                    EnablePartButtons();

                FillCost(PlayerCreator.instance.EquipmentLeft[_index]);
                FillBenefits(PlayerCreator.instance.EquipmentLeft[_index]);
            }

            // Category buttons unlock in sequence: cockpit always, body once a cockpit is fitted,
            // and wings, engines and modules once a body is fitted. The heavy weapons button is
            // handled in EnablePartButtons.
            ButtonCockpit.gameObject.SetActive(true);
            ButtonBody.gameObject.SetActive(PlayerCreator.instance.ContainsCockpit(Globals.ConfigurePlayerIndex));
            ButtonWings.gameObject.SetActive(PlayerCreator.instance.ContainsBody(Globals.ConfigurePlayerIndex));
            ButtonEngines.gameObject.SetActive(PlayerCreator.instance.ContainsBody(Globals.ConfigurePlayerIndex));
            ButtonModules.gameObject.SetActive(PlayerCreator.instance.ContainsBody(Globals.ConfigurePlayerIndex));
        }
        catch (Exception ex)
        {
            Debug.LogError(string.Format("Error in RefreshView {0}", ex));
        }
    }

    private void TrySetBlendshapes()
    {
    }

    /// <summary>
    /// The font size depends on the length of the untranslated string passed in, not on the
    /// localised text: a 40-character key gives 28, and a 20-character key gives 32.
    /// </summary>
    void SetNameText(string text)
    {
        TextName.text = GUITranslator.Instance.GetLocalisedText(text);
        TextName.fontSize = text.Length < 32 ? 32 : 28;
    }

    /// <summary>
    /// Recalculates the configured ship and fills the pilot panel. CalcPlayerShip is called twice:
    /// the first result is discarded, and the second call's string becomes the armor text.
    /// </summary>
    public void RefreshInfo()
    {
        try
        {
            Globals.CalcPlayerShip(Globals.ConfigurePlayerIndex);

            if (Globals.Players != null && Globals.Players.Count > 0)
            {
                InfoShip.text = Globals.Players[Globals.ConfigurePlayerIndex].PilotName + " / " + Globals.Players[Globals.ConfigurePlayerIndex].InitShipName;

                // Outside Arcade mode the score is always Players[0].OverallScore, even when
                // another player is being configured; Arcade mode shows the saved arcade high
                // score.
                if (Globals.GameMode != GameManager.GameModes.Arcade)
                {
                    InfoScore.text = GUITranslator.Instance.GetLocalisedText("_Score") + " " + Globals.Players[0].OverallScore;
                }
                else
                {
                    InfoScore.text = GUITranslator.Instance.GetLocalisedText("_ArcadeHiScore") + " " + Globals.PlayerBinary.ArcadeHiscore;
                }

                // The "F1" format rounds to one decimal, so a rating of 3.46 shows as "Rating:
                // 3.5".
                InfoRating.text = "Rating: " + Globals.Players[Globals.ConfigurePlayerIndex].Rating.ToString("F1");
                InfoArmor.text = Globals.CalcPlayerShip(Globals.ConfigurePlayerIndex);

                InfoAsteroids.text = GUITranslator.Instance.GetLocalisedText("_Asteroids") + ": " + Globals.Players[Globals.ConfigurePlayerIndex].AsteroidsDestroyed;
                InfoEnemies.text = GUITranslator.Instance.GetLocalisedText("_Enemies") + ": " + Globals.Players[Globals.ConfigurePlayerIndex].EnemiesDestroyed;
                InfoBosses.text = GUITranslator.Instance.GetLocalisedText("_Bosses") + ": " + Globals.Players[Globals.ConfigurePlayerIndex].BossDestroyed;
                if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips != null && Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips.Count > 0)
                {
                    ShipName.text = Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].ShipName;
                    ShipName2.text = Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].ShipName;
                }
                // Both ship buttons appear when the player has more than one ship or there is more
                // than one player. ConfigureNextShip and ConfigurePreviousShip only cycle between
                // players.
                ButtonNextShip.gameObject.SetActive(Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips != null && (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips.Count > 1 || Globals.Players.Count > 1));
                ButtonPreviousShip.gameObject.SetActive(Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips != null && (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips.Count > 1 || Globals.Players.Count > 1));

            }
        }
        catch (Exception ex)
        {
            Debug.LogError(string.Format("Error in Refreshinfo: {0}", ex));
        }
    }

    /// <summary>
    /// Stops all three button blinks first, so only the conditions below restart them. It then sets
    /// the Use, Enhance and Buy states for _currentPart, and does nothing further without a current
    /// part and a ship list.
    /// </summary>
    void EnablePartButtons()
    {
        ButtonUse.GetComponent<BlinkUI>().StopBlinking();
        ButtonBuy.GetComponent<BlinkUI>().StopBlinking();
        ButtonEnhance.GetComponent<BlinkUI>().StopBlinking();

        try
        {
            SwitchPlayersStore.gameObject.SetActive(Globals.Players.Count > 1);
            if (_currentPart != null && Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips != null)
            {
                // Heavy weapons can only be chosen once ContainsWings reports true with its second
                // argument set to true.
                ButtonHeavyWeapons.gameObject.SetActive(PlayerCreator.instance.ContainsWings(Globals.ConfigurePlayerIndex, true));
                if (State == States.HeavyGuns || State == States.LightGuns)
                {
                    // Only light guns may go in the front slot, so the front button and its label
                    // are hidden for heavy guns.
                    ButtonFrontWeapon.gameObject.SetActive(State == States.LightGuns);
                    LabelFrontWeapon.gameObject.SetActive(State == States.LightGuns);
                    // For the front slot, Use needs any owned copy. For a wing slot, it needs a
                    // copy not already placed in another slot, as counted by IsOwnedAndAvailable.
                    if (_slot == -1)
                    {
                        ButtonUse.enabled = HasAtLeastOne(Globals.ConfigurePlayerIndex, _currentPart.ID);
                        // The Use sprite has three states: already in this slot, usable (and
                        // blinking), or disabled. EquipShipPart reads this sprite later to choose
                        // its action.
                        if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponFrontSlot == _currentPart.ID)
                        {
                            ButtonUse.GetComponentsInChildren<Image>()[1].sprite = SpriteUseIsEquipped;
                        }
                        else if (ButtonUse.enabled && Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponFrontSlot != _currentPart.ID)
                        {
                            ButtonUse.GetComponentsInChildren<Image>()[1].sprite = SpriteUseEnabled;
                            ButtonUse.GetComponent<BlinkUI>().StartBlinking(10);
                        }
                        else
                        {
                            ButtonUse.GetComponentsInChildren<Image>()[1].sprite = SpriteUseDisabled;
                        }
                        // Enhance is allowed while the level is below 3 and either the level is at
                        // most LevelEnhanceparts or LevelEnhanceparts equals 2. Example: level 1
                        // with LevelEnhanceparts 0 is blocked; level 2 with LevelEnhanceparts 2 is
                        // allowed.
                        EnableButtonEnhance(HasAtLeastOne(Globals.ConfigurePlayerIndex, _currentPart.ID), Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, _currentPart.ID) < 3
                            && (Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, _currentPart.ID) <= Globals.Players[0].LevelEnhanceparts || Globals.Players[0].LevelEnhanceparts == 2));
                    }
                    else
                    {
                        ButtonUse.enabled = IsOwnedAndAvailable(Globals.ConfigurePlayerIndex, _currentPart.ID);
                        if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingSlots[_slot] == _currentPart.ID)
                        {
                            ButtonUse.GetComponentsInChildren<Image>()[1].sprite = SpriteUseIsEquipped;
                        }
                        else if (ButtonUse.enabled && Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingSlots[_slot] != _currentPart.ID)
                        {
                            ButtonUse.GetComponentsInChildren<Image>()[1].sprite = SpriteUseEnabled;
                            ButtonUse.GetComponent<BlinkUI>().StartBlinking(10);
                        }
                        else
                        {
                            ButtonUse.GetComponentsInChildren<Image>()[1].sprite = SpriteUseDisabled;
                        }
                        EnableButtonEnhance(HasAtLeastOne(Globals.ConfigurePlayerIndex, _currentPart.ID), Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, _currentPart.ID) < 3
                            && (Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, _currentPart.ID) <= Globals.Players[0].LevelEnhanceparts || Globals.Players[0].LevelEnhanceparts == 2));
                    }
                }
                else
                {
                    // Non-weapon categories have no slots, so the slot picker is hidden and
                    // equipped status comes from PartsActive instead of a slot value.
                    HideSlotButtons();

                    ButtonUse.enabled = HasAtLeastOne(Globals.ConfigurePlayerIndex, _currentPart.ID);
                    if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Contains(_currentPart.ID))
                    {
                        ButtonUse.GetComponentsInChildren<Image>()[1].sprite = SpriteUseIsEquipped;
                    }
                    else if (ButtonUse.enabled && !Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Contains(_currentPart.ID))
                    {
                        ButtonUse.GetComponentsInChildren<Image>()[1].sprite = SpriteUseEnabled;
                        ButtonUse.GetComponent<BlinkUI>().StartBlinking(10);
                    }
                    else
                    {
                        ButtonUse.GetComponentsInChildren<Image>()[1].sprite = SpriteUseDisabled;
                    }
                    // Here the enhance panel is shown only when the part is equipped, not merely
                    // owned as in the weapon branches.
                    EnableButtonEnhance(Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Contains(_currentPart.ID), Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, _currentPart.ID) < 3
                        && (Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, _currentPart.ID) <= Globals.Players[0].LevelEnhanceparts || Globals.Players[0].LevelEnhanceparts == 2));
                }

                if (State == States.LightGuns || State == States.HeavyGuns)
                {
                    if (_slot == -1)
                    {
                        // A weapon can be bought unless the selected slot already holds it. The
                        // purchase is allowed when no copy is owned, or when the ship has wings
                        // and fewer than 1 + 2*GetMaxWingSlots copies are owned. Example: 2 wing
                        // slots allow up to 5 copies, so owning 4 permits one more.
                        ButtonBuy.enabled = Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponFrontSlot != _currentPart.ID &&
                                            (NoOwned(Globals.ConfigurePlayerIndex, _currentPart.ID) < 1 ||
                                            (PlayerCreator.instance.ContainsWings(Globals.ConfigurePlayerIndex, false) &&
                                            NoOwned(Globals.ConfigurePlayerIndex, _currentPart.ID) < 1 + (PlayerCreator.instance.GetMaxWingSlots(State == States.HeavyGuns, Globals.ConfigurePlayerIndex, 0) * 2))) ;
                    }
                    else
                    {
                        ButtonBuy.enabled = Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingSlots[_slot] != _currentPart.ID &&
                                          (NoOwned(Globals.ConfigurePlayerIndex, _currentPart.ID) < 1 ||
                                          (PlayerCreator.instance.ContainsWings(Globals.ConfigurePlayerIndex, false) &&
                                          NoOwned(Globals.ConfigurePlayerIndex, _currentPart.ID) < 1 + (PlayerCreator.instance.GetMaxWingSlots(State == States.HeavyGuns, Globals.ConfigurePlayerIndex, 0) * 2)));
                    }
                    // Hangar-level requirements are checked on top of the slot rule;
                    // EnableButtonBuy then also checks affordability for the sprite.
                    EnableButtonBuy(ButtonBuy.enabled && CheckHangarLevelOkay(_currentPart));
                }
                else
                {
                    // Other parts can be bought only while no free copy exists and the hangar
                    // requirements are met.
                    EnableButtonBuy(CheckHangarLevelOkay(_currentPart) && !IsOwnedAndAvailable(Globals.ConfigurePlayerIndex, _currentPart.ID));
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Error in EnablePartButtons: " + ex);
        }
    }

    private void HideSlotButtons()
    {
        ButtonFrontWeapon.gameObject.SetActive(false);
        ButtonWingWeaponL1.gameObject.SetActive(false);
        ButtonWingWeaponL2.gameObject.SetActive(false);
        ButtonWingWeaponL3.gameObject.SetActive(false);
        ButtonWingWeaponR1.gameObject.SetActive(false);
        ButtonWingWeaponR2.gameObject.SetActive(false);
        ButtonWingWeaponR3.gameObject.SetActive(false);
        LabelFrontWeapon.SetActive(false);
        LabelWingWeaponL1.SetActive(false);
        LabelWingWeaponL2.SetActive(false);
        LabelWingWeaponL3.SetActive(false);
        LabelWingWeaponR1.SetActive(false);
        LabelWingWeaponR2.SetActive(false);
        LabelWingWeaponR3.SetActive(false);
    }

    /// <summary>
    /// ButtonBuy.enabled follows enable alone, so an unaffordable part keeps a clickable button
    /// with the disabled sprite. BuyPart checks CheckBuy again and plays the not-allowed sound in
    /// that case. The tooltip tells an owned part apart from one that cannot be bought.
    /// </summary>
    private void EnableButtonBuy(bool enable)
    {
        ButtonBuy.enabled = enable;

        if (enable && CheckBuy())
        {
            ButtonBuy.GetComponent<ToolTip>().TextTranslatableKey = "_BuyPart";
            ButtonBuy.GetComponentsInChildren<Image>()[1].sprite = SpriteBuyEnabled;
            if (!IsOwnedAndAvailable(Globals.ConfigurePlayerIndex, _currentPart.ID))
            {
                // Blinks only when no free copy exists, drawing attention to parts the player
                // still needs.
                ButtonBuy.GetComponent<BlinkUI>().StartBlinking(3);
            }
        }
        else
        {
            if (Globals.Players[Globals.ConfigurePlayerIndex].PartsOwned.Count(x => x == _currentPart.ID) > 0)
            {
                ButtonBuy.GetComponent<ToolTip>().TextTranslatableKey = "_YouOwn";
            }
            else
            {
                ButtonBuy.GetComponent<ToolTip>().TextTranslatableKey = "_PurchaseNotPossible";
            }
            ButtonBuy.GetComponentsInChildren<Image>()[1].sprite = SpriteBuyDisabled;
            ButtonBuy.GetComponent<BlinkUI>().StopBlinking();
        }
    }

    /// <summary>
    /// show opens the upgrade panel through ShowEnhance, which also refreshes costs, or closes it.
    /// Enhance is active only when enable holds and Players[0] can pay for the next level. Example:
    /// level 0 with CostUpdateMetal 5 needs 5 metal.
    /// </summary>
    private void EnableButtonEnhance(bool show, bool enable)
    {
        if (show)
        {
            ShowEnhance();
        }
        else
        {
            Globals.ConfigureShipPartDetailsEnhancePanel.SetActive(false);
        }

        var currentlevel = Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, _currentPart.ID);

        if (enable && CheckEnhance(_currentPart, currentlevel))
        {
            ButtonEnhance.enabled = true;
            ButtonEnhance.GetComponentsInChildren<Image>()[1].sprite = SpriteEnhanceEnabled;
            ButtonEnhance.GetComponent<BlinkUI>().StartBlinking(3);
        }
        else
        {
            ButtonEnhance.enabled = false;
            ButtonEnhance.GetComponentsInChildren<Image>()[1].sprite = SpriteEnhanceDisabled;
        }
    }

    /// <summary>
    /// Checks four building levels in a fixed order; the first unmet one writes its message and
    /// returns false without testing the rest. Success clears the status text, so this method also
    /// updates TextHangarStatus as a side effect.
    /// </summary>
    bool CheckHangarLevelOkay(Globals.ShipPart shipPart)
    {
        if (shipPart.MinLevelHangar > Globals.Players[0].LevelEnhanceparts)
        {
            TextHangarStatus.text = GUITranslator.Instance.GetLocalisedText("_ImproveYourHangarFirst!");
            return false;
        }
        if (shipPart.MinLevelLanding > Globals.Players[0].LevelLandplat)
        {
            TextHangarStatus.text = GUITranslator.Instance.GetLocalisedText("_ImproveYourLandingPlatformFirst!");
            return false;
        }
        if (shipPart.MinLevelPartFactory > Globals.Players[0].LevelHangar)
        {
            TextHangarStatus.text = GUITranslator.Instance.GetLocalisedText("_ImproveYourHangarFirst!");
            return false;
        }
        if (shipPart.MinLevelWeaponLab > Globals.Players[0].LevelWeapons)
        {
            TextHangarStatus.text = GUITranslator.Instance.GetLocalisedText("_ImproveYourWeaponLabFirst!");
            return false;
        }
        TextHangarStatus.text = "";
        return true;
    }

    /// <summary>
    /// Fills up to three texts: upgrade benefits (enhance=true), the gain or loss from swapping the
    /// equipped part for newPart (enhance=false), and always the ship's summed base stats in
    /// ShipValues.
    /// </summary>
    void FillBenefits(Globals.ShipPart newPart, bool enhance = false)
    {
        Globals.ShipPart currentPart = null;

        if (State == States.Cockpit)
        {
            // FirstOrDefault returns the first cockpit in catalogue order whose ID is in
            // PartsActive. It gives null when none is active, and the "new part" text is used
            // then.
            currentPart = (from x in PlayerCreator.instance.Cockpits where Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Contains(x.ID) select x).FirstOrDefault();
        }
        else if (State == States.Body)
        {
            currentPart = (from x in PlayerCreator.instance.Bodies where Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Contains(x.ID) select x).FirstOrDefault();
        }
        else if (State == States.Wings)
        {
            currentPart = (from x in PlayerCreator.instance.WingsLeft where Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Contains(x.ID) select x).FirstOrDefault();
        }
        else if (State == States.Engines)
        {
            currentPart = (from x in PlayerCreator.instance.Engines where Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Contains(x.ID) select x).FirstOrDefault();
        }
        else if (State == States.LightGuns)
        {
            // Weapons compare against whatever the selected slot holds instead of PartsActive.
            // When no small weapon's ID matches the slot value, currentPart stays null.
            int partId;
            if (_slot == -1)
            {
                partId = Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponFrontSlot;
            }
            else
            {
                partId = Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingSlots[_slot];
            }
            currentPart = (from x in PlayerCreator.instance.WeaponsSmall where x.ID == partId select x).FirstOrDefault();
        }
        else if (State == States.HeavyGuns)
        {
            int partId;
            if (_slot == -1)
            {
                partId = Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponFrontSlot;
            }
            else
            {
                partId = Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingSlots[_slot];
            }
            currentPart = (from x in PlayerCreator.instance.WeaponsBig where x.ID == partId select x).FirstOrDefault();
        }
        else if (State == States.Modules)
        {
            // Modules, special weapons and all states without a branch here keep currentPart null,
            // so they always show the absolute stats of the new part.
            currentPart = null;
        }
        else if (State == States.SpecialWeapons)
        {
            currentPart = null;
        }

        if (enhance)
        {
            // The upgrade text shows the bonus at the next level, Update*(level+1). Example: at
            // level 1 with ArmorUpdate 4 it shows Armor +8. Speed values are scaled by 2000 for
            // display, so SpeedUpdate 0.001 at level 0 shows as +2.
            var level = Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, newPart.ID);

            TextBenefitsEnhance.text = string.Format("{0}: {1}/3", GUITranslator.Instance.GetLocalisedText("_UpgradeBenefits"), Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, newPart.ID));
            if (newPart.ArmorUpdate > 0)
            {
                TextBenefitsEnhance.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Armor") + " +" + (newPart.ArmorUpdate * (level + 1));
            }
            if (newPart.EnergyUpdate > 0)
            {
                TextBenefitsEnhance.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Energy") + " +" + (newPart.EnergyUpdate * (level + 1));
            }
            if (newPart.EnduranceUpdate > 0)
            {
                TextBenefitsEnhance.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Endurance") + " +" + (newPart.EnduranceUpdate * (level + 1));
            }
            if (newPart.SpeedUpdate > 0)
            {
                TextBenefitsEnhance.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Speed") + " +" + ((newPart.SpeedUpdate * (level + 1)) * 2000);
            }
            if (newPart.DamageUpdate > 0)
            {
                TextBenefitsEnhance.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Damage") + " +" + (newPart.DamageUpdate * (level + 1));
            }
        }
        else
        {
            // Lists only the stats greater than zero, with base values and no upgrade levels.
            if (currentPart == null)
            {
                TextBenefits.text = GUITranslator.Instance.GetLocalisedText("_BenefitsForNewPart") + ":";
                if (newPart.Armor > 0)
                {
                    TextBenefits.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Armor") + " " + newPart.Armor;
                }
                if (newPart.Energy > 0)
                {
                    TextBenefits.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Energy") + " " + newPart.Energy;
                }
                if (newPart.Endurance > 0)
                {
                    TextBenefits.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Endurance") + " " + newPart.Endurance;
                }
                if (newPart.Speed > 0)
                {
                    TextBenefits.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Speed") + " " + (newPart.Speed * 2000);
                }
                if (newPart.Damage > 0)
                {
                    TextBenefits.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Damage") + " " + newPart.Damage;
                }
            }
            else
            {
                // Each difference is (new base + new level*update) minus (current base + current
                // level*update); zero differences are left out and negative ones keep their sign.
                // Example: new Armor 10 at level 1 with ArmorUpdate 2 gives 12, current Armor 8 at
                // level 0 gives 8, so the line reads Armor 4. If every difference is zero, the
                // text is cleared.
                bool hadUpdates = false;
                TextBenefits.text = GUITranslator.Instance.GetLocalisedText("_BenefitsWhenReplacing") + ": ";

                var tmpArmor = newPart.Armor + (Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, newPart.ID) * newPart.ArmorUpdate) - (currentPart.Armor + (Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, currentPart.ID) * currentPart.ArmorUpdate));
                if (tmpArmor != 0)
                {
                    TextBenefits.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Armor") + " " + tmpArmor;
                    hadUpdates = true;
                }

                var tmpEnergy = newPart.Energy + (Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, newPart.ID) * newPart.EnergyUpdate) - (currentPart.Energy + (Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, currentPart.ID) * currentPart.EnergyUpdate));
                if (tmpEnergy != 0)
                {
                    TextBenefits.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Energy") + " " + tmpEnergy;
                    hadUpdates = true;
                }

                var tmpEndurance = newPart.Endurance + (Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, newPart.ID) * newPart.EnduranceUpdate) - (currentPart.Endurance + (Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, currentPart.ID) * currentPart.EnduranceUpdate));
                if (tmpEndurance != 0)
                {
                    TextBenefits.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Endurance") + " " + tmpEndurance;
                    hadUpdates = true;
                }

                var tmpSpeed = newPart.Speed + (Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, newPart.ID) * newPart.SpeedUpdate) - (currentPart.Speed + (Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, currentPart.ID) * currentPart.SpeedUpdate));
                if (tmpSpeed != 0)
                {
                    TextBenefits.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Speed") + " " + (tmpSpeed * 2000);
                    hadUpdates = true;
                }

                var tmpDamage = newPart.Damage + (Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, newPart.ID) * newPart.DamageUpdate) - (currentPart.Damage + (Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, currentPart.ID) * currentPart.DamageUpdate));
                if (tmpDamage != 0)
                {
                    TextBenefits.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Damage") + " " + tmpDamage;
                    hadUpdates = true;
                }

                if (!hadUpdates)
                {
                    TextBenefits.text = "";
                }
            }
        }

        // Sums only base stats of all active parts; upgrade levels are not included in these
        // totals. IDs that GetShipPartById cannot resolve are logged, except the four IDs listed
        // below, which are skipped without a message.
        ShipValues.text = "";
        var armor = 0f;
        var endurance = 0f;
        var energy = 0f;
        var speed = 0f;
        var dmg = 0f;
        if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips != null)
        {
            // Assumes a non-null ship list has at least one ship, because SpaceShips[0] is read
            // directly.
            foreach (var pai in Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive)
            {
                var part = GetShipPartById(pai);
                if (part != null)
                {
                    armor += part.Armor;
                    endurance += part.Endurance;
                    energy += part.Energy;
                    speed += part.Speed;
                    dmg += part.Damage;
                }
                else if (pai != 201 && pai != 202 && pai != 501 && pai != 502)
                {
                    Debug.LogError("ShipPart not found: " + pai);
                }
            }
        }
        if (armor > 0)
        {
            ShipValues.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Armor") + " +" + armor;
        }
        if (energy > 0)
        {
            ShipValues.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Energy") + " +" + energy;
        }
        if (endurance > 0)
        {
            ShipValues.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Endurance") + " +" + endurance;
        }
        if (speed > 0)
        {
            ShipValues.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Speed") + " +" + (speed * 2000);
        }
        if (dmg > 0)
        {
            ShipValues.text += "\n" + GUITranslator.Instance.GetLocalisedText("_Damage") + " +" + dmg;
        }
    }
    /// <summary>
    /// Lays out the cost area in three cases. The upgrade section appears when the enhance panel is
    /// open and any copy is owned. The purchase section appears when Buy is enabled. Otherwise an
    /// ownership notice or a requirements warning is shown. The panel sits at y -430 by default,
    /// -340 for a purchase and -370 for unmet requirements.
    /// </summary>
    void FillCost(Globals.ShipPart part)
    {
        TextCostLabel.text = "";
        TextEnhanceCostLabel.text = "";
        CostPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(-200, -430);

        bool showEnhance = Globals.ConfigureShipPartDetailsEnhancePanel.activeInHierarchy && IsOwnedAndAvailable(Globals.ConfigurePlayerIndex, part.ID, false);
        // level is the level an upgrade would reach: current level 2 gives 3, and current level 3
        // gives 4, which counts as maxed below.
        int level = 1 + Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, part.ID);

        if (showEnhance)
        {
            if (State == States.LightGuns || State == States.HeavyGuns)
            {
                // For weapons, shows how many copies are owned and how many are unslotted, for
                // example Own 3, available 1.
                TextEnhanceCostLabel.text = string.Format("{0} {1}, {2} {3}\n", GUITranslator.Instance.GetLocalisedText("_Own"), NoOwned(Globals.ConfigurePlayerIndex, part.ID), GUITranslator.Instance.GetLocalisedText("_available"), NoAvailable(Globals.ConfigurePlayerIndex, part.ID));
            }
            else
            {
                TextCostLabel.text = GUITranslator.Instance.GetLocalisedText("_YouAlreadyOwnLevel") + ": " + Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, part.ID);
                ClearCostText();
            }

            SetCostText();

            if (level > 3)
            {
                TextEnhanceCostLabel.text += GUITranslator.Instance.GetLocalisedText("_UpgradedToMaximum.");
                CostPanelEnhance.SetActive(false);
            }
            else if (level > 1 && level - 1 > Globals.Players[0].LevelEnhanceparts)
            {
                TextEnhanceCostLabel.text += GUITranslator.Instance.GetLocalisedText("_UpgradeTheLaboratoryFirst");
                CostPanelEnhance.SetActive(false);
            }
            else
            {
                // The weapon counts line may already occupy the label, so the generic header is
                // added only when the label is empty.
                if (string.IsNullOrEmpty(TextEnhanceCostLabel.text))
                {
                    TextEnhanceCostLabel.text += GUITranslator.Instance.GetLocalisedText("_UpgradeCost") + ":";
                }
                // Upgrade costs are CostUpdate* times level. Example: CostUpdateMetal 5 at current
                // level 1 shows 10, the same amount EnhancePart charges, which is (current level +
                // 1) times the cost.
                SetCostText(part, true, level);
                CostPanelEnhance.SetActive(true);
            }

            if (CheckEnhance(part, level + 1))
            {
                TextCostLabel.color = Color.white;
            }
            else
            {
                TextCostLabel.color = Color.red;
            }
        }

        // Depends on ButtonBuy.enabled, which EnablePartButtons has just set. This branch
        // overwrites TextCostLabel, so any ownership text written above is replaced.
        if (ButtonBuy.enabled)
        {
            TextCostLabel.text = GUITranslator.Instance.GetLocalisedText("_Cost");
            CostPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(-200, -340);
            SetCostText(part);

            if (CheckBuy())
            {
                TextCostLabel.color = Color.white;
            }
            else
            {
                TextCostLabel.color = Color.red;
            }
        }
        else
        {
            // When Buy is off, a free copy produces an ownership and equipped notice. Otherwise
            // the label turns red and the missing requirements are shown with the costs.
            if (IsOwnedAndAvailable(Globals.ConfigurePlayerIndex, part.ID))
            {
                TextCostLabel.text = GUITranslator.Instance.GetLocalisedText("_YouAlreadyOwnLevel") + ": " + Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, part.ID);
                ClearCostText();
                if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Contains(_currentPart.ID))
                {
                    TextCostLabel.text += "\n" + GUITranslator.Instance.GetLocalisedText("_ItIsEquipped");
                }
                else
                {
                    TextCostLabel.text += "\n" + GUITranslator.Instance.GetLocalisedText("_ItIsReadyForUse");
                }
            }
            else
            {
                TextCostLabel.color = Color.red;
                TextCostLabel.text = GUITranslator.Instance.GetLocalisedText("_RequirementsNotMet");
                CostPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(-200, -370);
                // Passing showEnhance as isUpgrade fills the upgrade rows with scaled costs while
                // the enhance section is visible; otherwise the purchase rows are filled.
                SetCostText(part, showEnhance, level);
            }
        }
    }
    /// <summary>
    /// Resets the row counter and clears the target panel, then adds one row for each nonzero
    /// resource in fixed order: Plasma, Metal, Admantium, Iridium, Titanium. A row is painted red
    /// when Players[0] holds less than that cost.
    /// </summary>
    void SetCostText(Globals.ShipPart part = null, bool isUpgrade = false, int level = 0)
    {
        if (isUpgrade && part != null)
        {
            _currentCostEnhance = 0;
            ClearCostTextEnhance();
            if (part.CostUpdatePlasma > 0)
            {
                SetNextCostText(GUITranslator.Instance.GetLocalisedText("_Plasma") + ": " + (part.CostUpdatePlasma * level), PlasmaSprite, part.CostUpdatePlasma > Globals.Players[0].Plasma, true);
            }
            if (part.CostUpdateMetal > 0)
            {
                SetNextCostText(GUITranslator.Instance.GetLocalisedText("_Metal") + ": " + (part.CostUpdateMetal * level), MetalSprite, part.CostUpdateMetal > Globals.Players[0].Metal, true);
            }
            if (part.CostUpdateAdmantium > 0)
            {
                SetNextCostText(GUITranslator.Instance.GetLocalisedText("_Admantium") + ": " + (part.CostUpdateAdmantium * level), AdmantiumSprite, part.CostUpdateAdmantium > Globals.Players[0].Admantium, true);
            }
            if (part.CostUpdateIridium > 0)
            {
                SetNextCostText(GUITranslator.Instance.GetLocalisedText("_Iridium") + ": " + (part.CostUpdateIridium * level), IridiumSprite, part.CostUpdateIridium > Globals.Players[0].Iridium, true);
            }
            if (part.CostUpdateTitanium > 0)
            {
                SetNextCostText(GUITranslator.Instance.GetLocalisedText("_Titanium") + ": " + (part.CostUpdateTitanium * level), TitaniumSprite, part.CostUpdateTitanium > Globals.Players[0].Titanium, true);
            }
        }
        else if (part != null)
        {
            _currentCost = 0;
            ClearCostText();
            if (part.CostPlasma > 0)
            {
                SetNextCostText(GUITranslator.Instance.GetLocalisedText("_Plasma") + ": " + part.CostPlasma, PlasmaSprite, part.CostPlasma > Globals.Players[0].Plasma);
            }
            if (part.CostMetal > 0)
            {
                SetNextCostText(GUITranslator.Instance.GetLocalisedText("_Metal") + ": " + part.CostMetal, MetalSprite, part.CostMetal > Globals.Players[0].Metal);
            }
            if (part.CostAdmantium > 0)
            {
                SetNextCostText("Admantium: " + part.CostAdmantium, AdmantiumSprite, part.CostAdmantium > Globals.Players[0].Admantium);
            }
            if (part.CostIridium > 0)
            {
                SetNextCostText("Iridium: " + part.CostIridium, IridiumSprite, part.CostIridium > Globals.Players[0].Iridium);
            }
            if (part.CostTitanium > 0)
            {
                SetNextCostText("Titanium: " + part.CostTitanium, TitaniumSprite, part.CostTitanium > Globals.Players[0].Titanium);
            }
        }
    }

    /// <summary>
    /// Blanks the four purchase rows and gives them the empty icon, so rows left over from the
    /// previous part do not remain.
    /// </summary>
    void ClearCostText()
    {
        TextCost1.text = "";
        ImageCost1.sprite = ActionEmptySprite;
        TextCost2.text = "";
        ImageCost2.sprite = ActionEmptySprite;
        TextCost3.text = "";
        ImageCost3.sprite = ActionEmptySprite;
        TextCost4.text = "";
        ImageCost4.sprite = ActionEmptySprite;
    }

    void ClearCostTextEnhance()
    {
        TextCost1Enhance.text = "";
        ImageCost1Enhance.sprite = ActionEmptySprite;
        TextCost2Enhance.text = "";
        ImageCost2Enhance.sprite = ActionEmptySprite;
        TextCost3Enhance.text = "";
        ImageCost3Enhance.sprite = ActionEmptySprite;
        TextCost4Enhance.text = "";
        ImageCost4Enhance.sprite = ActionEmptySprite;
    }

    /// <summary>
    /// Writes into the row given by the running counter and then increments it. Only four rows
    /// exist: a fifth call logs "unexpected cost!" and its text is dropped. Example: a part costing
    /// all five resources loses the Titanium row.
    /// </summary>
    void SetNextCostText(string text, Sprite sprite, bool paintRed, bool enhance = false)
    {
        if (enhance)
        {
            if (_currentCostEnhance == 0)
            {
                TextCost1Enhance.text = text;
                ImageCost1Enhance.sprite = sprite;
                if (paintRed)
                {
                    TextCost1Enhance.color = Color.red;
                }
                else
                {
                    TextCost1Enhance.color = Color.white;
                }
            }
            else if (_currentCostEnhance == 1)
            {
                TextCost2Enhance.text = text;
                ImageCost2Enhance.sprite = sprite;
                if (paintRed)
                {
                    TextCost2Enhance.color = Color.red;
                }
                else
                {
                    TextCost2Enhance.color = Color.white;
                }
            }
            else if (_currentCostEnhance == 2)
            {
                TextCost3Enhance.text = text;
                ImageCost3Enhance.sprite = sprite;
                if (paintRed)
                {
                    TextCost3Enhance.color = Color.red;
                }
                else
                {
                    TextCost3Enhance.color = Color.white;
                }
            }
            else if (_currentCostEnhance == 3)
            {
                TextCost4Enhance.text = text;
                ImageCost4Enhance.sprite = sprite;
                if (paintRed)
                {
                    TextCost4Enhance.color = Color.red;
                }
                else
                {
                    TextCost4Enhance.color = Color.white;
                }
            }
            else
            {
                Debug.LogError("unexpected cost!");
            }

            _currentCostEnhance++;
        }
        else
        {
            if (_currentCost == 0)
            {
                TextCost1.text = text;
                ImageCost1.sprite = sprite;
                if (paintRed)
                {
                    TextCost1.color = Color.red;
                }
                else
                {
                    TextCost1.color = Color.white;
                }
            }
            else if (_currentCost == 1)
            {
                TextCost2.text = text;
                ImageCost2.sprite = sprite;
                if (paintRed)
                {
                    TextCost2.color = Color.red;
                }
                else
                {
                    TextCost2.color = Color.white;
                }
            }
            else if (_currentCost == 2)
            {
                TextCost3.text = text;
                ImageCost3.sprite = sprite;
                if (paintRed)
                {
                    TextCost3.color = Color.red;
                }
                else
                {
                    TextCost3.color = Color.white;
                }
            }
            else if (_currentCost == 3)
            {
                TextCost4.text = text;
                ImageCost4.sprite = sprite;
                if (paintRed)
                {
                    TextCost4.color = Color.red;
                }
                else
                {
                    TextCost4.color = Color.white;
                }
            }
            else
            {
                Debug.LogError("unexpected cost!");
            }

            _currentCost++;
        }

    }

    /// <summary>
    /// Sets State even when part is null. Given a prefab, it replaces the preview: destroys the old
    /// one, instantiates the new one as a child at world position (0,0,6), stops its particle
    /// systems, puts it on layer 8 and applies the material. The other Init* methods follow the
    /// same steps.
    /// </summary>
    public void InitBody(GameObject part, Material material)
    {
        State = States.Body;

        if (part != null)
        {
            Destroy(Body);
            Body = Instantiate(part, new Vector3(0, 0, 6), Quaternion.identity, transform);
            Globals.StopParticleSystems(Body);
            Globals.SetLayer(Body, 8, "");
            SetAllRenderer(Body, material);
        }
    }

    public void InitCockpit(GameObject part, Material material)
    {
        State = States.Cockpit;

        if (part != null)
        {
            Destroy(Cockpit);
            Cockpit = Instantiate(part, new Vector3(0, 0, 6), Quaternion.identity, transform);
            Globals.StopParticleSystems(Cockpit);
            Globals.SetLayer(Cockpit, 8, "");
            SetAllRenderer(Cockpit, material);
        }
    }

    public void InitLightGuns(GameObject part, Material material)
    {
        State = States.LightGuns;

        if (part != null)
        {
            Destroy(LightGun);
            LightGun = Instantiate(part, new Vector3(0, 0, 6), Quaternion.identity, transform);
            // Light guns are shown at double scale. The front slot preview is offset to one side,
            // and wing slot previews stay centred.
            LightGun.transform.localScale = Vector3.one * 2;
            if (_slot == -1)
            {
                LightGun.transform.localPosition = new Vector3(-0.25f, -0.6f, 6);
            }
            else
            {
                LightGun.transform.localPosition = new Vector3(0, 0, 6);
            }
            Globals.StopParticleSystems(LightGun);
            Globals.SetLayer(LightGun, 8, "");
            SetAllRenderer(LightGun, material);
        }
    }

    public void InitHeavyGuns(GameObject part, Material material)
    {
        State = States.HeavyGuns;

        if (part != null)
        {
            Destroy(HeavyGun);
            HeavyGun = Instantiate(part, new Vector3(0, -1, 6), Quaternion.identity, transform);
            // Matches the instantiated object's name. Prefabs whose name contains "tripple" keep
            // scale 1 and are raised; other heavy guns are scaled 1.6 at world y -1.
            if (HeavyGun.name.ToLower().Contains("tripple"))
            {
                HeavyGun.transform.localScale = Vector3.one * 1;
                HeavyGun.transform.localPosition = new Vector3(0, 0.5f, 6);
            }
            else
            {
                HeavyGun.transform.localScale = Vector3.one * 1.6f;
            }
            Globals.StopParticleSystems(HeavyGun);
            Globals.SetLayer(HeavyGun, 8, "");
            SetAllRenderer(HeavyGun, material);
        }
    }

    public void InitSpecialWeapons(GameObject part, Material material)
    {
        State = States.SpecialWeapons;

        if (part != null)
        {
            Destroy(SpecialWeapon);
            SpecialWeapon = Instantiate(part, new Vector3(0, 0, 6), Quaternion.identity, transform);
            Globals.StopParticleSystems(SpecialWeapon);
            Globals.SetLayer(SpecialWeapon, 8, "");
            SetAllRenderer(SpecialWeapon, material);
        }
    }

    void InitEnergyShields(GameObject part, Material material)
    {
        State = States.EnergyShields;

        if (part != null)
        {
            Destroy(EnergyShield);
            EnergyShield = Instantiate(part, new Vector3(0, 0, 6), Quaternion.identity, transform);
            Globals.StopParticleSystems(EnergyShield);
            Globals.SetLayer(EnergyShield, 8, "");
            SetAllRenderer(EnergyShield, material);
        }
    }

    void InitModules(GameObject part, Material material)
    {
        State = States.Modules;

        if (part != null)
        {
            Destroy(Modules);
            Modules = Instantiate(part, new Vector3(0, 1, 6), Quaternion.identity, transform);
            Globals.StopParticleSystems(Modules);
            // Scale and position depend on the prefab name: left rockets 1.85, right rockets 2,
            // and any other module 3.6 at its spawn height.
            if (part.name.ToLower().Contains("left-rocket"))
            {
                Modules.transform.localScale = new Vector3(1.85f, 1.85f, 1.85f);
                Modules.transform.localPosition = new Vector3(0, 0, 6);
            }
            else if (part.name.ToLower().Contains("right-rocket"))
            {
                Modules.transform.localScale = new Vector3(2, 2, 2);
                Modules.transform.localPosition = new Vector3(0, 0, 6);
            }
            else
            {
                Modules.transform.localScale = new Vector3(3.6f, 3.6f, 3.6f);
            }

            // A satellite-style module gets this viewer as owner and a distance of 0.
            SateliteController sateliteController = Modules.GetComponent<SateliteController>();
            if (sateliteController != null)
            {
                sateliteController.OwnerGO = this.gameObject;
                sateliteController.Distance = 0;
            }
            Globals.SetLayer(Modules, 8, "");
            SetAllRenderer(Modules, material);
        }
    }

    void InitEngines(GameObject part, Material material)
    {
        State = States.Engines;

        if (part != null)
        {
            Destroy(Engine);
            Engine = Instantiate(part, new Vector3(0, 1, 6), Quaternion.identity, transform);
            Engine.transform.localScale = Vector3.one * 2;
            Globals.StopParticleSystems(Engine);
            Globals.SetLayer(Engine, 8, "");
            SetAllRenderer(Engine, material);
        }
    }

    void InitSteerings(GameObject part, Material material)
    {
        State = States.Steerings;

        if (part != null)
        {
            Destroy(Steering);
            Steering = Instantiate(part, new Vector3(0, 0, 6), Quaternion.identity, transform);
            Globals.StopParticleSystems(Steering);
            Globals.SetLayer(Steering, 8, "");
            SetAllRenderer(Steering, material);
        }
    }

    /// <summary>
    /// Assigns the material to every renderer under the object except those tagged "Particle", so
    /// effect renderers keep their own materials.
    /// </summary>
    void SetAllRenderer(GameObject cockpit, Material material)
    {
        var renders = cockpit.GetComponentsInChildren<Renderer>();
        foreach (var r in renders)
        {
            if (!r.CompareTag("Particle"))
            {
                r.material = material;
            }
        }
    }

    /// <summary>
    /// Rebuilds both wings from the paired prefabs and attaches weapon holders. It reads
    /// _currentPart.ID, so _currentPart must already be the wing being shown. Update overwrites the
    /// initial Euler rotation on the next frame. Only the left prefab is checked for null.
    /// </summary>
    public void InitWings(GameObject left, GameObject right, Material material)
    {
        State = States.Wings;

        if (left != null)
        {
            Destroy(LeftWing);
            Destroy(RightWing);

            LeftWing = Instantiate(left, new Vector3(0, 0.8f, 6), Quaternion.identity, transform);
            LeftWing.transform.localScale = Vector3.one * 1.1f;
            LeftWing.transform.rotation = Quaternion.Euler(180, 90, 90);

            RightWing = Instantiate(right, new Vector3(0, 0.8f, 6), Quaternion.identity, transform);
            RightWing.transform.localScale = Vector3.one * 1.1f;
            RightWing.transform.rotation = Quaternion.Euler(180, 90, 90);

            // Holders are numbered across both sizes: with 2 small slots and 1 big slot, small
            // holders get 1 and 2 and the big holder gets 3 on each wing.
            var smallWeaponSlots = PlayerCreator.instance.GetMaxWingSlots(false, Globals.ConfigurePlayerIndex, _currentPart.ID);
            for (int i = 0; i < smallWeaponSlots; i++)
            {
                PlayerCreator.instance.AttachWeaponHolderToWing(LeftWing, i + 1, material);
                PlayerCreator.instance.AttachWeaponHolderToWing(RightWing, i + 1, material);
            }

            var bigWeaponSlots = smallWeaponSlots + PlayerCreator.instance.GetMaxWingSlots(true, Globals.ConfigurePlayerIndex, _currentPart.ID);
            for (int i = smallWeaponSlots; i < bigWeaponSlots; i++)
            {
                PlayerCreator.instance.AttachWeaponHolderBigToWing(LeftWing, i + 1, material);
                PlayerCreator.instance.AttachWeaponHolderBigToWing(RightWing, i + 1, material);
            }

            Globals.SetLayer(LeftWing, 8, "");
            Globals.SetLayer(RightWing, 8, "");
            SetAllRenderer(LeftWing, material);
            SetAllRenderer(RightWing, material);
        }
    }

    internal void SetActive(bool enable)
    {
        gameObject.SetActive(enable);
    }

    /// <summary>
    /// Returns to the cockpit details. ShowEnhance still sees the previous _currentPart, because
    /// RefreshView assigns the new one at the end. The loop has no break, so the last cockpit in
    /// catalogue order found in PartsActive decides _index, with 0 when none is active.
    /// </summary>
    public void SwitchToCockpit()
    {
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);

        State = States.Cockpit;
        Globals.RotateShipPartSlotsPanel.SetActive(false);
        SetGUIConfigureShipPartSlotsPanel();
        Globals.SetGUI(Globals.ConfigureShipPartDetailsPanel);
        ShowEnhance();
        LabelHint.gameObject.SetActive(false);

        _index = 0;
        for (var i = 0; i < PlayerCreator.instance.Cockpits.Count; i++)
        {
            for (var j = 0; j < Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Count; j++)
            {
                if (PlayerCreator.instance.Cockpits[i].ID == Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive[j])
                {
                    _index = i;
                }
            }
        }

        RefreshView();
    }

    /// <summary>
    /// Shows the two one-way action slots instead of part details. The second slot appears only
    /// once ActionOne holds a nonzero code. RefreshView has no OneWay block, so no preview is
    /// rebuilt and Update keeps all previews hidden.
    /// </summary>
    public void SwitchToOneWayEquipment()
    {
        TitleConfigureShipPartSlots.text = GUITranslator.Instance.GetLocalisedText("_OneWayEquipment");
        LabelHint.gameObject.SetActive(true);
        LabelHint.text = GUITranslator.Instance.GetLocalisedText("_OneWaySlot");
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);
        State = States.OneWay;
        Globals.ConfigureShipPartDetailsPanel.SetActive(false);
        Globals.ConfigureShipPartDetailsEnhancePanel.SetActive(false);
        Globals.RotateShipPartSlotsPanel.SetActive(false);
        SetGUIConfigureShipPartSlotsPanel();
        Globals.ConfigureShipPartSlotsPanel.SetActive(true);

        ButtonFrontWeapon.gameObject.SetActive(false);
        ButtonWingWeaponL2.gameObject.SetActive(false);
        ButtonWingWeaponL3.gameObject.SetActive(false);
        ButtonWingWeaponR2.gameObject.SetActive(false);
        ButtonWingWeaponR3.gameObject.SetActive(false);
        ButtonWingWeaponL1.gameObject.SetActive(false);
        ButtonWingWeaponR1.gameObject.SetActive(false);

        ButtonSuperBomb.gameObject.SetActive(false);
        ButtonLaserTime.gameObject.SetActive(false);
        ButtonSupporter.gameObject.SetActive(false);
        ButtonShield.gameObject.SetActive(false);

        LabelFrontWeapon.SetActive(false);

        LabelWingWeaponL1.SetActive(false);
        LabelWingWeaponR1.SetActive(false);
        LabelWingWeaponL2.SetActive(false);
        LabelWingWeaponR2.SetActive(false);
        LabelWingWeaponL3.SetActive(false);
        LabelWingWeaponR3.SetActive(false);

        ButtonFirstAction.gameObject.SetActive(true);
        // Image index 2 holds the chosen action icon, and index 1 holds the key hint sprite set
        // below.
        ButtonFirstAction.GetComponentsInChildren<Image>()[2].sprite = GetOneWaySprite(0, Globals.ConfigurePlayerIndex);
        ButtonSecondAction.gameObject.SetActive(Globals.Players[Globals.ConfigurePlayerIndex].ActionOne > 0);
        ButtonSecondAction.GetComponentsInChildren<Image>()[2].sprite = GetOneWaySprite(1, Globals.ConfigurePlayerIndex);

        // Key labels depend on input: InputIndex 1 or a single human player shows F2/F3, an
        // InputIndex below 2 otherwise shows F10/F11, and anything else shows joystick button
        // names.
        if (Globals.Players[Globals.ConfigurePlayerIndex].InputIndex == 1 || Globals.HumanplayerCount == 1)
        {
            ButtonFirstAction.GetComponentInChildren<Text>().text = "F2";
            ButtonSecondAction.GetComponentInChildren<Text>().text = "F3";
            ButtonFirstAction.GetComponentsInChildren<Image>()[1].sprite = GameManager.Instance.SpriteF2;
            ButtonSecondAction.GetComponentsInChildren<Image>()[1].sprite = GameManager.Instance.SpriteF3;
        }
        else if (Globals.Players[Globals.ConfigurePlayerIndex].InputIndex < 2)
        {
            ButtonFirstAction.GetComponentInChildren<Text>().text = "F10";
            ButtonSecondAction.GetComponentInChildren<Text>().text = "F11";
            ButtonFirstAction.GetComponentsInChildren<Image>()[1].sprite = GameManager.Instance.SpriteF10;
            ButtonSecondAction.GetComponentsInChildren<Image>()[1].sprite = GameManager.Instance.SpriteF11;
        }
        else
        {
            ButtonFirstAction.GetComponentInChildren<Text>().text = "Joystick Btn 2";
            ButtonSecondAction.GetComponentInChildren<Text>().text = "Joystick Btn 3";
        }

        RefreshView();
    }

    public void SwitchToBody()
    {
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);

        State = States.Body;
        Globals.RotateShipPartSlotsPanel.SetActive(false);
        SetGUIConfigureShipPartSlotsPanel();
        Globals.SetGUI(Globals.ConfigureShipPartDetailsPanel);
        ShowEnhance();
        LabelHint.gameObject.SetActive(false);

        _index = 0;
        for (var i = 0; i < PlayerCreator.instance.Bodies.Count; i++)
        {
            for (var j = 0; j < Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Count; j++)
            {
                if (PlayerCreator.instance.Bodies[i].ID == Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive[j])
                {
                    _index = i;
                }
            }
        }

        RefreshView();
    }

    /// <summary>
    /// Unlike SwitchToCockpit and SwitchToBody, this first closes the enhance panel; ShowEnhance
    /// can reopen it only if the previous _currentPart is owned.
    /// </summary>
    public void SwitchToWings()
    {
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);

        State = States.Wings;
        Globals.RotateShipPartSlotsPanel.SetActive(false);
        Globals.ConfigureShipPartDetailsEnhancePanel.SetActive(false);
        SetGUIConfigureShipPartSlotsPanel();
        Globals.SetGUI(Globals.ConfigureShipPartDetailsPanel);
        ShowEnhance();
        LabelHint.gameObject.SetActive(false);

        _index = 0;
        for (var i = 0; i < PlayerCreator.instance.WingsLeft.Count; i++)
        {
            for (var j = 0; j < Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Count; j++)
            {
                if (PlayerCreator.instance.WingsLeft[i].ID == Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive[j])
                {
                    _index = i;
                }
            }
        }

        RefreshView();
    }

    public void SwitchToEngines()
    {
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);

        State = States.Engines;
        Globals.RotateShipPartSlotsPanel.SetActive(false);
        Globals.ConfigureShipPartDetailsEnhancePanel.SetActive(false);
        SetGUIConfigureShipPartSlotsPanel();
        Globals.SetGUI(Globals.ConfigureShipPartDetailsPanel);
        ShowEnhance();
        LabelHint.gameObject.SetActive(false);

        _index = 0;
        for (var i = 0; i < PlayerCreator.instance.Engines.Count; i++)
        {
            for (var j = 0; j < Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Count; j++)
            {
                if (PlayerCreator.instance.Engines[i].ID == Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive[j])
                {
                    _index = i;
                }
            }
        }

        RefreshView();
    }

    /// <summary>
    /// Without wings only the front slot exists, so the details open directly for that slot. The
    /// parts panel is shifted left by half the scaled details width plus 10: a width of 800 at
    /// scale factor 1.5 gives -590. With wings, the slot picker opens instead.
    /// </summary>
    public void SwitchToLightWeapons()
    {
        if (!PlayerCreator.instance.ContainsWings(Globals.ConfigurePlayerIndex, false))
        {
            State = States.LightGuns;
            ClickFrontSlot();
            Globals.ConfigureShipPartsPanel.GetComponent<FlyIn>().SetLocal(-(Globals.ConfigureShipPartDetailsPanel.GetComponent<RectTransform>().sizeDelta.x / 2 * GameManager.Instance.MainCanvas.scaleFactor) + 10);
            RefreshView();
        }
        else
        {
            TitleConfigureShipPartSlots.text = GUITranslator.Instance.GetLocalisedText("_SelectSlotForLightWeapon");
            GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);

            State = States.LightGuns;
            Globals.ConfigureShipPartDetailsPanel.SetActive(false);
            Globals.ConfigureShipPartDetailsEnhancePanel.SetActive(false);
            Globals.RotateShipPartSlotsPanel.SetActive(false);
            SetGUIConfigureShipPartSlotsPanel();

            ButtonFirstAction.gameObject.SetActive(false);
            ButtonSecondAction.gameObject.SetActive(false);
            ButtonSuperBomb.gameObject.SetActive(false);
            ButtonLaserTime.gameObject.SetActive(false);
            ButtonSupporter.gameObject.SetActive(false);
            ButtonShield.gameObject.SetActive(false);

            var maxSlots = PlayerCreator.instance.GetMaxWingSlots(false, Globals.ConfigurePlayerIndex, 0);
            SetupWingWeaponIcons(maxSlots);

            // The back button appears only while the third right slot label is inactive, that is,
            // when fewer than three slots per side exist.
            BackButtonSlots.gameObject.SetActive(!LabelWingWeaponR3.activeInHierarchy);

            // With the default -2, _index points at an equipped small weapon rather than a
            // particular slot.
            MarkSmallWeaponslot();

            RefreshView();
        }
    }

    /// <summary>
    /// L1 to L3 show wing slots 0 to 2 and R1 to R3 show slots 3 to 5 (tooltips 1 to 6, rotation
    /// indexes 0 to 5). maxSlots buttons are shown per side. Only the first pair gets its rotation
    /// icon resized: 140 wide for IDs above 150, else 100.
    /// </summary>
    private void SetupWingWeaponIcons(int maxSlots)
    {
        ButtonFrontWeapon.GetComponent<ToolTip>().TextTranslatableKey = GetToolTip(0);

        var buttonSize = 100f;
        ButtonWingWeaponL1.gameObject.SetActive((maxSlots > 0));
        ButtonWingWeaponL1.GetComponent<ToolTip>().TextTranslatableKey = GetToolTip(1);
        ButtonWingWeaponL1.GetComponentsInChildren<Image>()[2].sprite = WingSlotLeft1;
        ButtonWingWeaponL1.GetComponentsInChildren<Image>()[3].sprite = GetRotationSprite(0, out buttonSize);
        ButtonWingWeaponL1.GetComponentsInChildren<Image>()[3].GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, buttonSize);

        ButtonWingWeaponR1.gameObject.SetActive((maxSlots > 0));
        ButtonWingWeaponR1.GetComponent<ToolTip>().TextTranslatableKey = GetToolTip(4);
        ButtonWingWeaponR1.GetComponentsInChildren<Image>()[2].sprite = WingSlotRight1;
        ButtonWingWeaponR1.GetComponentsInChildren<Image>()[3].sprite = GetRotationSprite(3, out buttonSize);
        ButtonWingWeaponR1.GetComponentsInChildren<Image>()[3].GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, buttonSize);

        LabelHint.gameObject.SetActive(true);
        LabelHint.text = GUITranslator.Instance.GetLocalisedText("_BulletWingsSize");
        LabelFrontWeapon.SetActive(true);
        // isActiveAndEnabled reflects the SetActive call just above, so each label follows its
        // button's visibility.
        LabelWingWeaponL1.SetActive(ButtonWingWeaponL1.isActiveAndEnabled);
        LabelWingWeaponR1.SetActive(ButtonWingWeaponR1.isActiveAndEnabled);

        ButtonWingWeaponL2.gameObject.SetActive((maxSlots > 1));
        ButtonWingWeaponL2.GetComponent<ToolTip>().TextTranslatableKey = GetToolTip(2);
        ButtonWingWeaponL2.GetComponentsInChildren<Image>()[2].sprite = WingSlotLeft2;
        ButtonWingWeaponL2.GetComponentsInChildren<Image>()[3].sprite = GetRotationSprite(1, out buttonSize);

        ButtonWingWeaponR2.gameObject.SetActive((maxSlots > 1));
        ButtonWingWeaponR2.GetComponent<ToolTip>().TextTranslatableKey = GetToolTip(5);
        ButtonWingWeaponR2.GetComponentsInChildren<Image>()[2].sprite = WingSlotRight2;
        ButtonWingWeaponR2.GetComponentsInChildren<Image>()[3].sprite = GetRotationSprite(4, out buttonSize);

        LabelWingWeaponL2.SetActive(ButtonWingWeaponL2.isActiveAndEnabled);
        LabelWingWeaponR2.SetActive(ButtonWingWeaponR2.isActiveAndEnabled);

        ButtonWingWeaponL3.gameObject.SetActive((maxSlots > 2));
        ButtonWingWeaponL3.GetComponent<ToolTip>().TextTranslatableKey = GetToolTip(3);
        ButtonWingWeaponL3.GetComponentsInChildren<Image>()[2].sprite = WingSlotLeft3;
        ButtonWingWeaponL3.GetComponentsInChildren<Image>()[3].sprite = GetRotationSprite(2, out buttonSize);

        ButtonWingWeaponR3.gameObject.SetActive((maxSlots > 2));
        ButtonWingWeaponR3.GetComponent<ToolTip>().TextTranslatableKey = GetToolTip(6);
        ButtonWingWeaponR3.GetComponentsInChildren<Image>()[2].sprite = WingSlotRight3;
        ButtonWingWeaponR3.GetComponentsInChildren<Image>()[3].sprite = GetRotationSprite(5, out buttonSize);

        LabelWingWeaponL3.SetActive(ButtonWingWeaponL3.isActiveAndEnabled);
        LabelWingWeaponR3.SetActive(ButtonWingWeaponR3.isActiveAndEnabled);
    }

    /// <summary>
    /// slotNo 0 is the front slot, and 1 to 6 map to WeaponWingSlots[slotNo-1]. A stored 0 means
    /// empty; any other value is resolved to the part's text key.
    /// </summary>
    private string GetToolTip(int slotNo)
    {
        if (slotNo == 0)
        {
            if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponFrontSlot == 0)
            {
                return "_Empty";
            }
            else
            {
                return GetShipPartById(Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponFrontSlot).Text;
            }
        }
        else
        {
            if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingSlots[slotNo-1] == 0)
            {
                return "_Empty";
            }
            else
            {
                return GetShipPartById(Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingSlots[slotNo - 1]).Text;
            }
        }
    }

    /// <summary>
    /// With -2, the outer loop scans the catalogue and break only leaves the inner loop, so the
    /// last small weapon in catalogue order that is in PartsActive wins. With -1 or a wing index,
    /// it finds the weapon stored in that slot; FindIndex returns -1 when the ID is not in
    /// WeaponsSmall. Everything else leaves 0.
    /// </summary>
    private void MarkSmallWeaponslot(int slot = -2)
    {
        _index = 0;

        if (slot == -2)
        {
            // Set _index to an equipped small weapon
            for (var i = 0; i < PlayerCreator.instance.WeaponsSmall.Count; i++)
            {
                for (var j = 0; j < Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Count; j++)
                {
                    if (PlayerCreator.instance.WeaponsSmall[i].ID == Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive[j])
                    {
                        _index = i;
                        break;
                    }
                }
            }
        }
        else
        {
            // Set _index to current equipted item
            for (var j = 0; j < Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Count; j++)
            {
                if ((slot == -1 && Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponFrontSlot == Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive[j])
                    || (slot >= 0 && Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingSlots[slot] == Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive[j])) 
                {
                    _index = PlayerCreator.instance.WeaponsSmall.FindIndex(m => m.ID == Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive[j]);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Same lookup as MarkSmallWeaponslot over WeaponsBig; a -1 result is clamped to 0 in
    /// RefreshView's heavy gun block.
    /// </summary>
    private void MarkBigWeaponslot(int slot = -2)
    {
        _index = 0;

        if (slot == -2)
        {
            // Set _index to an equipped big weapon
            for (var i = 0; i < PlayerCreator.instance.WeaponsBig.Count; i++)
            {
                for (var j = 0; j < Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Count; j++)
                {
                    if (PlayerCreator.instance.WeaponsBig[i].ID == Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive[j])
                    {
                        _index = i;
                        break;
                    }
                }
            }
        }
        else
        {
            // Set _index to current equipted item
            for (var j = 0; j < Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Count; j++)
            {
                if ((slot == -1 && Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponFrontSlot == Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive[j])
                    || (slot >= 0 && Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingSlots[slot] == Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive[j]))
                {
                    _index = PlayerCreator.instance.WeaponsBig.FindIndex(m => m.ID == Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive[j]);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Icon for wing slot index. The width is 140 when the slot's ID is above 150, else 100. Empty
    /// slots and indexes above 5 return the empty sprite. Reads WeaponWingRotation without a null
    /// check; ClickRotateWingSlot is what creates that list.
    /// </summary>
    private Sprite GetRotationSprite(int index, out float size)
    {
        size = 100;
        if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingSlots[index] > 150)
        {
            size = 140;
        }

        if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingSlots[index] > 0)
        {
            if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingRotation[index] == 180)
            {
                if (index == 0)
                {
                    return SpriteRotationS0G180;
                }
                else if (index == 1)
                {
                    return SpriteRotationS1G180;
                }
                else if (index == 2)
                {
                    return SpriteRotationS2G180;
                }
                else if (index == 3)
                {
                    return SpriteRotationS3G180;
                }
                else if (index == 4)
                {
                    return SpriteRotationS4G180;
                }
                else if (index == 5)
                {
                    return SpriteRotationS5G180;
                }
            }
            else if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingRotation[index] == 0)
            {
                if (index == 0)
                {
                    return SpriteRotationS0G0;
                }
                else if (index == 1)
                {
                    return SpriteRotationS1G0;
                }
                else if (index == 2)
                {
                    return SpriteRotationS2G0;
                }
                else if (index == 3)
                {
                    return SpriteRotationS3G0;
                }
                else if (index == 4)
                {
                    return SpriteRotationS4G0;
                }
                else if (index == 5)
                {
                    return SpriteRotationS5G0;
                }
            }
            else
            {
                if (index == 0)
                {
                    return SpriteRotationS0G15;
                }
                else if (index == 1)
                {
                    return SpriteRotationS1G15;
                }
                else if (index == 2)
                {
                    return SpriteRotationS2G15;
                }
                else if (index == 3)
                {
                    return SpriteRotationS3G15;
                }
                else if (index == 4)
                {
                    return SpriteRotationS4G15;
                }
                else if (index == 5)
                {
                    return SpriteRotationS5G15;
                }
            }
        }

        return ActionEmptySprite;
    }

    /// <summary>
    /// Always opens the slot picker, because heavy weapons have no front-only path, and uses the
    /// big slot count.
    /// </summary>
    public void SwitchToHeavyWeapons()
    {
        TitleConfigureShipPartSlots.text = GUITranslator.Instance.GetLocalisedText("_SelectSlotForHeavyWeapon");

        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);

        State = States.HeavyGuns;
        Globals.ConfigureShipPartDetailsPanel.SetActive(false);
        Globals.ConfigureShipPartDetailsEnhancePanel.SetActive(false);
        Globals.RotateShipPartSlotsPanel.SetActive(false);
        SetGUIConfigureShipPartSlotsPanel();

        ButtonFirstAction.gameObject.SetActive(false);
        ButtonSecondAction.gameObject.SetActive(false);
        ButtonSuperBomb.gameObject.SetActive(false);
        ButtonLaserTime.gameObject.SetActive(false);
        ButtonSupporter.gameObject.SetActive(false);
        ButtonShield.gameObject.SetActive(false);

        var maxSlots = PlayerCreator.instance.GetMaxWingSlots(true, Globals.ConfigurePlayerIndex, 0);
        SetupWingWeaponIcons(maxSlots);

        BackButtonSlots.gameObject.SetActive(!LabelWingWeaponR3.activeInHierarchy);

        MarkBigWeaponslot();

        RefreshView();
    }

    public void SwitchToModules()
    {
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);

        // Modules always equip into WeaponBodySlots[0], because _slot is set to 0 below. The
        // details panel is deactivated first and then reopened through SetGUI. ShowEnhance is not
        // called on this path.
        State = States.Modules;
        Globals.ConfigureShipPartDetailsPanel.SetActive(false);
        Globals.RotateShipPartSlotsPanel.SetActive(false);
        SetGUIConfigureShipPartSlotsPanel();
        Globals.SetGUI(Globals.ConfigureShipPartDetailsPanel);
        LabelHint.gameObject.SetActive(false);

        _index = 0;
        _slot = 0;
        for (var i = 0; i < PlayerCreator.instance.EquipmentLeft.Count; i++)
        {
            for (var j = 0; j < Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Count; j++)
            {
                if (PlayerCreator.instance.EquipmentLeft[i].ID == Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive[j])
                {
                    _index = i;
                }
            }
        }

        RefreshView();
    }

    /// <summary>
    /// Cycles ConfigurePlayerIndex with wrap-around, for example from 2 to 0 with three players.
    /// _index is kept, so the same catalogue position is shown for the next player.
    /// </summary>
    public void ConfigureNextShip()
    {
        try
        {
            GameManager.Instance.PlaySFX(GameManager.Instance.SFXClick);
            if (Globals.Players.Count > 1)
            {
                Globals.ConfigurePlayerIndex++;
                if (Globals.ConfigurePlayerIndex > Globals.Players.Count - 1)
                {
                    Globals.ConfigurePlayerIndex = 0;
                }
            }

            RefreshView();
            GameManager.Instance.RefreshPlayerShip(Globals.ConfigurePlayerIndex, kidMode: false);
        }
        catch (Exception ex)
        {
            Debug.LogError("Error in ConfigureNextShip: " + ex);
        }
    }

    /// <summary>
    /// Mirror of ConfigureNextShip: index 0 wraps to Players.Count - 1.
    /// </summary>
    public void ConfigurePreviousShip()
    {
        try
        {
            GameManager.Instance.PlaySFX(GameManager.Instance.SFXClick);
            if (Globals.Players.Count > 1)
            {
                Globals.ConfigurePlayerIndex--;
                if (Globals.ConfigurePlayerIndex < 0)
                {
                    Globals.ConfigurePlayerIndex = Globals.Players.Count - 1;
                }
            }

            RefreshView();
            GameManager.Instance.RefreshPlayerShip(Globals.ConfigurePlayerIndex, kidMode: false);
        }
        catch (Exception ex)
        {
            Debug.LogError("Error in ConfigurePrevShip: " + ex);
        }
    }

    /// <summary>
    /// Steps forward and wraps to 0 past the end of the list for State. For light guns in a wing
    /// slot only indexes 0 to 2 cycle, so 2 goes to 3 and then 0. States without a rule here, such
    /// as OneWay, are not clamped.
    /// </summary>
    public void ConfigureNextPart()
    {
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClick);
        _index++;

        if (State == States.Body)
        {
            if (_index > PlayerCreator.instance.Bodies.Count - 1)
            {
                _index = 0;
            }
        }
        if (State == States.Cockpit)
        {
            if (_index > PlayerCreator.instance.Cockpits.Count - 1)
            {
                _index = 0;
            }
        }
        if (State == States.Wings)
        {
            if (_index > PlayerCreator.instance.WingsLeft.Count - 1)
            {
                _index = 0;
            }
        }
        if (State == States.LightGuns)
        {
            if (_slot > -1 && _index > 2)
            {
                _index = 0;
            }
            else if (_index > PlayerCreator.instance.WeaponsSmall.Count - 1)
            {
                _index = 0;
            }
        }
        if (State == States.HeavyGuns)
        {
            if (_index > PlayerCreator.instance.WeaponsBig.Count - 1)
            {
                _index = 0;
            }
        }
        if (State == States.SpecialWeapons)
        {
            if (_index > PlayerCreator.instance.EquipmentLeft.Count - 1)
            {
                _index = 0;
            }
        }
        if (State == States.Steerings)
        {
            if (_index > PlayerCreator.instance.SteeringsLeft.Count - 1)
            {
                _index = 0;
            }
        }
        if (State == States.Engines)
        {
            if (_index > PlayerCreator.instance.Engines.Count - 1)
            {
                _index = 0;
            }
        }
        if (State == States.EnergyShields)
        {
            if (_index > PlayerCreator.instance.EquipmentLeft.Count - 1)
            {
                _index = 0;
            }
        }
        if (State == States.Modules)
        {
            if (_index > PlayerCreator.instance.EquipmentLeft.Count - 1)
            {
                _index = 0;
            }
        }

        RefreshView();
    }

    /// <summary>
    /// Steps back and wraps to the last entry; light guns in a wing slot wrap to 2 to match the
    /// three-item cycle.
    /// </summary>
    public void ConfigurePreviousPart()
    {
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClick);
        _index--;

        if (State == States.Body)
        {
            if (_index < 0)
            {
                _index = PlayerCreator.instance.Bodies.Count - 1;
            }
        }
        if (State == States.Cockpit)
        {
            if (_index < 0)
            {
                _index = PlayerCreator.instance.Cockpits.Count - 1;
            }
        }
        if (State == States.Wings)
        {
            if (_index < 0)
            {
                _index = PlayerCreator.instance.WingsLeft.Count - 1;
            }
        }
        if (State == States.LightGuns)
        {
            if (_slot > -1 && _index < 0)
            {
                _index = 2;
            }
            else if (_index < 0)
            {
                _index = PlayerCreator.instance.WeaponsSmall.Count - 1;
            }
        }
        if (State == States.HeavyGuns)
        {
            if (_index < 0)
            {
                _index = PlayerCreator.instance.WeaponsBig.Count - 1;
            }
        }
        if (State == States.SpecialWeapons)
        {
            if (_index < 0)
            {
                _index = PlayerCreator.instance.EquipmentLeft.Count - 1;
            }
        }
        if (State == States.Steerings)
        {
            if (_index < 0)
            {
                _index = PlayerCreator.instance.SteeringsLeft.Count - 1;
            }
        }
        if (State == States.Engines)
        {
            if (_index < 0)
            {
                _index = PlayerCreator.instance.Engines.Count - 1;
            }
        }
        if (State == States.EnergyShields)
        {
            if (_index < 0)
            {
                _index = PlayerCreator.instance.EquipmentLeft.Count - 1;
            }
        }
        if (State == States.Modules)
        {
            if (_index < 0)
            {
                _index = PlayerCreator.instance.EquipmentLeft.Count - 1;
            }
        }
        RefreshView();
    }

    /// <summary>
    /// Re-checks affordability, then adds one copy to the configured player's PartsOwned and
    /// charges Players[0]. Equipping is attempted at once with equipAlways, and Use blinks when
    /// that fails. The quest check and save run even when the purchase is refused.
    /// </summary>
    public void BuyPart()
    {
        if (CheckBuy())
        {
            GameManager.Instance.PlaySFX(GameManager.Instance.SFXBuy);

            Globals.Players[Globals.ConfigurePlayerIndex].PartsOwned.Add(_currentPart.ID);
            Globals.Players[0].WeekBoughtShipparts++;
            Globals.Players[0].Metal -= _currentPart.CostMetal;
            Globals.Players[0].Admantium -= _currentPart.CostAdmantium;
            Globals.Players[0].Iridium -= _currentPart.CostIridium;
            Globals.Players[0].Plasma -= _currentPart.CostPlasma;
            Globals.Players[0].Titanium -= _currentPart.CostTitanium;

            RefreshView();
            GameManager.Instance.RefreshMaterials();
            if (!EquipShipPart(true))
            {
                ButtonUse.GetComponent<BlinkUI>().StartBlinking(10);
            }
        }
        else
        {
            GameManager.Instance.PlaySFX(GameManager.Instance.SFXNotAllowed);
        }

        Globals.QuestOfDayPanel.GetComponent<QuestOfThe>().CheckQuestsForInfo();
        Globals.SaveGame();
    }

    /// <summary>
    /// Every one of the five resources must cover its cost, so a zero cost always passes.
    /// </summary>
    private bool CheckBuy()
    {
        return Globals.Players[0].Metal >= _currentPart.CostMetal &&
               Globals.Players[0].Admantium >= _currentPart.CostAdmantium &&
               Globals.Players[0].Iridium >= _currentPart.CostIridium &&
               Globals.Players[0].Plasma >= _currentPart.CostPlasma &&
               Globals.Players[0].Titanium >= _currentPart.CostTitanium;
    }

    public void UsePart()
    {
        EquipShipPart();
    }

    /// <summary>
    /// The Use sprite chooses the action: any sprite except SpriteUseDisabled, or equipAlways,
    /// leads to equipping when a free copy exists. The disabled sprite leads to unequipping for
    /// every state except Cockpit. Weapons record the ID in the selected slot and modules in
    /// WeaponBodySlots[_slot]. Returns true when something changed; the refresh, save and
    /// achievement checks run in either case.
    /// </summary>
    public bool EquipShipPart(bool equipAlways = false)
    {
        var result = false;
        ButtonUse.GetComponent<BlinkUI>().StopBlinking();
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXMechanics);
        if (ButtonUse.GetComponentsInChildren<Image>()[1].sprite != SpriteUseDisabled || equipAlways)
        {
            if (IsOwnedAndAvailable(Globals.ConfigurePlayerIndex, _currentPart.ID))
            {
                // ClearSimilarParts runs before the ID is added, so the new ID is not part of what
                // it sees.
                PlayerCreator.instance.ClearSimilarParts(Globals.ConfigurePlayerIndex, _currentPart.ID);
                Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Add(_currentPart.ID);
                if (State == States.LightGuns || State == States.HeavyGuns)
                {
                    if (_slot == -1)
                    {
                        Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponFrontSlot = _currentPart.ID;
                    }
                    else
                    {
                        Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingSlots[_slot] = _currentPart.ID;
                    }
                }
                if (State == States.Modules)
                {
                    Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponBodySlots[_slot] = _currentPart.ID;
                }
                result = true;
            }

        }
        else
        {
            if (State != States.Cockpit)
            {
                if (NoOwned(Globals.ConfigurePlayerIndex, _currentPart.ID) > 0)
                {
                    PlayerCreator.instance.ClearSimilarParts(Globals.ConfigurePlayerIndex, _currentPart.ID);
                    // List.Remove drops only the first matching entry, so one equipped copy is
                    // removed per call.
                    Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].PartsActive.Remove(_currentPart.ID);
                    if (State == States.LightGuns || State == States.HeavyGuns)
                    {
                        if (_slot == -1)
                        {
                            Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponFrontSlot = 0;
                        }
                        else
                        {
                            Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingSlots[_slot] = 0;
                        }
                    }
                    if (State == States.Modules)
                    {
                        Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponBodySlots[_slot] = 0;
                    }
                    result = true;
                }
            }
        }

        RefreshView();
        FillBenefits(_currentPart);
        Globals.SaveGame();
        Globals.CalcPlayerShip(Globals.ConfigurePlayerIndex);
        RefreshInfo();
        GameManager.Instance.RefreshPlayerShip(Globals.ConfigurePlayerIndex, kidMode: false);
        AchievmentsTrophiesHelper.CheckUnlock(false, true);
        return result;
    }

    /// <summary>
    /// Levels are stored per part ID for the configured player, so all copies share one level, with
    /// a maximum of 3. Example: at level 1 with CostUpdateMetal 5, metal drops by 10 and the level
    /// becomes 2. The Enhance button is then re-evaluated with the same rule EnablePartButtons
    /// uses.
    /// </summary>
    public void EnhancePart()
    {
        var newPart = GetShipPartById(_currentPart.ID);
        var level = Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, _currentPart.ID);
        if (level < 3)
        {
            if (CheckEnhance(newPart, level))
            {
                GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);
                SetLevelFromPart(Globals.ConfigurePlayerIndex, _currentPart.ID, level + 1);
                Globals.Players[0].Metal -= newPart.CostUpdateMetal * (level + 1);
                Globals.Players[0].Admantium -= newPart.CostUpdateAdmantium * (level + 1);
                Globals.Players[0].Iridium -= newPart.CostUpdateIridium * (level + 1);
                Globals.Players[0].Plasma -= newPart.CostUpdatePlasma * (level + 1);
                Globals.Players[0].Titanium -= newPart.CostUpdateTitanium * (level + 1);

                Globals.SaveGame();
            }
            else
            {
                GameManager.Instance.PlaySFX(GameManager.Instance.SFXNotAllowed);
            }
        }
        else
        {
            GameManager.Instance.PlaySFX(GameManager.Instance.SFXNotAllowed);
        }

        RefreshView();
        FillBenefits(_currentPart);

        RefreshInfo();
        Globals.SaveGame();
        Globals.CalcPlayerShip(Globals.ConfigurePlayerIndex);
        GameManager.Instance.RefreshPlayerShip(Globals.ConfigurePlayerIndex, kidMode: false);
        EnableButtonEnhance(HasAtLeastOne(Globals.ConfigurePlayerIndex, _currentPart.ID), Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, _currentPart.ID) < 3
            && (Globals.GetLevelFromPart(Globals.ConfigurePlayerIndex, _currentPart.ID) <= Globals.Players[0].LevelEnhanceparts || Globals.Players[0].LevelEnhanceparts == 2));
    }

    /// <summary>
    /// level is the current level, and the next upgrade costs CostUpdate* times (level+1): at level
    /// 0 with CostUpdatePlasma 4, 4 plasma is needed.
    /// </summary>
    private bool CheckEnhance(Globals.ShipPart shipPart, int level)
    {
        return Globals.Players[0].Metal >= shipPart.CostUpdateMetal * (level + 1) &&
               Globals.Players[0].Admantium >= shipPart.CostUpdateAdmantium * (level + 1) &&
               Globals.Players[0].Iridium >= shipPart.CostUpdateIridium * (level + 1) &&
               Globals.Players[0].Plasma >= shipPart.CostUpdatePlasma * (level + 1) &&
               Globals.Players[0].Titanium >= shipPart.CostUpdateTitanium * (level + 1);
    }

    /// <summary>
    /// Light children are kept so the preview stays lit. Unity defers Destroy to the end of the
    /// frame, so removing children while iterating is allowed.
    /// </summary>
    private void ClearChildren()
    {
        foreach (Transform child in transform)
        {
            if (child.GetComponent<Light>() == null) // leave lights
            {
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Gets the Shippart by Id
    /// </summary>
    public Globals.ShipPart GetShipPartById(int partId)
    {
        // Searches in a fixed order: Cockpits, Bodies, WingsLeft, SteeringsLeft, WeaponsSmall,
        // WeaponsBig, Engines, EquipmentLeft. The first list containing the ID wins, WingsRight is
        // not searched, and null is returned when nothing matches.
        if (PlayerCreator.instance.Cockpits.Exists(m => m.ID == partId))
            return PlayerCreator.instance.Cockpits.First(m => m.ID == partId);
        if (PlayerCreator.instance.Bodies.Exists(m => m.ID == partId))
            return PlayerCreator.instance.Bodies.First(m => m.ID == partId);
        if (PlayerCreator.instance.WingsLeft.Exists(m => m.ID == partId))
            return PlayerCreator.instance.WingsLeft.First(m => m.ID == partId);
        if (PlayerCreator.instance.SteeringsLeft.Exists(m => m.ID == partId))
            return PlayerCreator.instance.SteeringsLeft.First(m => m.ID == partId);
        if (PlayerCreator.instance.WeaponsSmall.Exists(m => m.ID == partId))
            return PlayerCreator.instance.WeaponsSmall.First(m => m.ID == partId);
        if (PlayerCreator.instance.WeaponsBig.Exists(m => m.ID == partId))
            return PlayerCreator.instance.WeaponsBig.First(m => m.ID == partId);
        if (PlayerCreator.instance.Engines.Exists(m => m.ID == partId))
            return PlayerCreator.instance.Engines.First(m => m.ID == partId);
        if (PlayerCreator.instance.EquipmentLeft.Exists(m => m.ID == partId))
            return PlayerCreator.instance.EquipmentLeft.First(m => m.ID == partId);

        return null;
    }

    internal void Init(GameManager.HangarMode hangarMode)
    {
        // Shows the first entry of the next category and puts the parts panel back in its start
        // position.
        _index = 0;
        Globals.ConfigureShipPartsPanel.GetComponent<FlyIn>().ResetPos();
    }

    public void ClickFrontSlot()
    {
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);
        // _slot must be set before MarkSmallWeaponslot or MarkBigWeaponslot, because they read the
        // slot passed in to find the weapon stored there.
        _slot = -1;
        Globals.SetGUI(Globals.ConfigureShipPartDetailsPanel);
        if (State == States.LightGuns)
        {
            MarkSmallWeaponslot(_slot);
        }
        else
        {
            MarkBigWeaponslot(_slot);
        }
        RefreshView();
    }

    /// <summary>
    /// i is a WeaponWingSlots index. The rotation panel opens showing the left wing for 0 to 2 and
    /// the right wing for 3 to 5, and _index moves to the weapon currently in that slot.
    /// </summary>
    public void ClickWingSlot(int i)
    {
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);
        _slot = i;
        Globals.SetGUI(Globals.RotateShipPartSlotsPanel);
        if (i < 3)
        {
            RotateModeImage.sprite = WingLeft;
        }
        else
        {
            RotateModeImage.sprite = WingRight;
        }
        if (i == 0)
        {
            RotatePlaceImage.sprite = WingSlotLeft1;
        }
        else if (i == 1)
        {
            RotatePlaceImage.sprite = WingSlotRight1;
        }
        if (i == 2)
        {
            RotatePlaceImage.sprite = WingSlotLeft2;
        }
        else if (i == 3)
        {
            RotatePlaceImage.sprite = WingSlotRight2;
        }
        if (i == 4)
        {
            RotatePlaceImage.sprite = WingSlotLeft3;
        }
        else if (i == 5)
        {
            RotatePlaceImage.sprite = WingSlotRight3;
        }

        if (State == States.LightGuns)
        {
            MarkSmallWeaponslot(_slot);
        }
        else
        {
            MarkBigWeaponslot(_slot);
        }
        RefreshView();
    }

    /// <summary>
    /// Creates a six-entry rotation list of zeros when missing. A 15 on a left slot (0 to 2) is
    /// stored as -15: left slot 1 stores -15, right slot 4 stores 15. An empty slot then opens the
    /// weapon details; otherwise the 3D ship is rebuilt.
    /// </summary>
    public void ClickRotateWingSlot(int rotation)
    {
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);
        if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingRotation == null)
        {
            Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingRotation = new List<int>(new[] { 0, 0, 0, 0, 0, 0 });
        }
        if (rotation == 15 && _slot < 3)
        {
            rotation = -15;
        }
        Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingRotation[_slot] = rotation;
        RefreshView();
        if (Globals.Players[Globals.ConfigurePlayerIndex].SpaceShips[0].WeaponWingSlots[_slot] == 0)
        {
            OpenWeaponPanel();
        }
        else
        {
            GameManager.Instance.RefreshPlayerShip(Globals.ConfigurePlayerIndex, kidMode: false);
        }
    }

    public void CloseRotationPanel()
    {
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);
        Globals.SetGUI(Globals.ConfigureShipPartsPanel);
        RefreshView();
    }

    /// <summary>
    /// Starts the weapon list at its first entry for the selected slot.
    /// </summary>
    public void OpenWeaponPanel()
    {
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);
        _index = 0;
        Globals.SetGUI(Globals.ConfigureShipPartDetailsPanel);
        RefreshView();
    }

    /// <summary>
    /// Removes every earlier entry for the part ID before adding one, so at most one Upgrade exists
    /// per part. Example: an entry for part 7 at level 1 becomes a single entry at level 2.
    /// </summary>
    private void SetLevelFromPart(int playerIndex, int partID, int level)
    {
        if (Globals.Players[playerIndex].Upgrades == null)
        {
            Globals.Players[playerIndex].Upgrades = new List<Upgrade>();
        }
        Globals.Players[playerIndex].Upgrades.RemoveAll(x => x.PartID == partID);
        Globals.Players[playerIndex].Upgrades.Add(new Upgrade { PartID = partID, Level = level });
    }    

    public void Quit()
    {
        Globals.ConfigureShipPartsPanel.GetComponent<FlyIn>().Reset();
        Globals.ConfigureShipPartDetailsEnhancePanel.SetActive(false);
        GameManager.Instance.StartMap();
    }

    /// <summary>
    /// Shows the four one-way choices and enables each one only when Players[0] can pay the amount
    /// its handler deducts: 1 Admantium, 3 Plasma, 3 Metal, 2 Plasma.
    /// </summary>
    public void ClickActionSlot(int index)
    {
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);
        _actionIndex = index;
        ButtonFirstAction.gameObject.SetActive(false);
        ButtonSecondAction.gameObject.SetActive(false);

        ButtonSuperBomb.gameObject.SetActive(true);
        ButtonLaserTime.gameObject.SetActive(true);
        ButtonSupporter.gameObject.SetActive(true);
        ButtonShield.gameObject.SetActive(true);

        ButtonSuperBomb.enabled = Globals.Players[0].Admantium >= 1;
        ButtonLaserTime.enabled = Globals.Players[0].Plasma >= 3;
        ButtonSupporter.enabled = Globals.Players[0].Metal >= 3;
        ButtonShield.enabled = Globals.Players[0].Plasma >= 2;

        GameManager.Instance.TranslateGui(true);
    }

    /// <summary>
    /// Stores action code 1 in the chosen slot after charging 1 Admantium. Each handler sets its
    /// own UsedOneWay flag, and the achievement unlocks once all four flags are set.
    /// </summary>
    public void ClickSuperBomb()
    {
        Globals.Players[0].UsedOneWay1 = true;
        if (Globals.Players[0].UsedOneWay1 && Globals.Players[0].UsedOneWay2 && Globals.Players[0].UsedOneWay3 && Globals.Players[0].UsedOneWay4)
        {
            AchievmentsTrophiesHelper.UnlockAchievement(AchievmentsTrophiesHelper.Achievments.UseAllOneWay);
        }

        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);
        Globals.Players[0].Admantium -= 1;
        if (_actionIndex == 0)
        {
            Globals.Players[Globals.ConfigurePlayerIndex].ActionOne = 1;
        }
        else
        {
            Globals.Players[Globals.ConfigurePlayerIndex].ActionTwo = 1;
        }
        Globals.SetGUI(Globals.ConfigureShipPartsPanel);
        Globals.SaveGame();
        Globals.PlayerInfoPanel.GetComponent<PlayerInfoUpdate>().Refresh();
        GameManager.Instance.RefreshMaterials();

    }

    /// <summary>
    /// Stores action code 2 after charging 3 Plasma.
    /// </summary>
    public void ClickLaserTime()
    {
        Globals.Players[0].UsedOneWay2 = true;
        if (Globals.Players[0].UsedOneWay1 && Globals.Players[0].UsedOneWay2 && Globals.Players[0].UsedOneWay3 && Globals.Players[0].UsedOneWay4)
        {
            AchievmentsTrophiesHelper.UnlockAchievement(AchievmentsTrophiesHelper.Achievments.UseAllOneWay);
        }

        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);
        Globals.Players[0].Plasma -= 3;
        if (_actionIndex == 0)
        {
            Globals.Players[Globals.ConfigurePlayerIndex].ActionOne = 2;
        }
        else
        {
            Globals.Players[Globals.ConfigurePlayerIndex].ActionTwo = 2;
        }
        Globals.SetGUI(Globals.ConfigureShipPartsPanel);
        Globals.SaveGame();
        Globals.PlayerInfoPanel.GetComponent<PlayerInfoUpdate>().Refresh();
        GameManager.Instance.RefreshMaterials();
    }

    /// <summary>
    /// Stores action code 3 after charging 3 Metal.
    /// </summary>
    public void ClickSupporter()
    {
        Globals.Players[0].UsedOneWay3 = true;
        if (Globals.Players[0].UsedOneWay1 && Globals.Players[0].UsedOneWay2 && Globals.Players[0].UsedOneWay3 && Globals.Players[0].UsedOneWay4)
        {
            AchievmentsTrophiesHelper.UnlockAchievement(AchievmentsTrophiesHelper.Achievments.UseAllOneWay);
        }

        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);
        Globals.Players[0].Metal -= 3;
        if (_actionIndex == 0)
        {
            Globals.Players[Globals.ConfigurePlayerIndex].ActionOne = 3;
        }
        else
        {
            Globals.Players[Globals.ConfigurePlayerIndex].ActionTwo = 3;
        }
        Globals.SetGUI(Globals.ConfigureShipPartsPanel);
        Globals.SaveGame();
        Globals.PlayerInfoPanel.GetComponent<PlayerInfoUpdate>().Refresh();
        GameManager.Instance.RefreshMaterials();
    }

    /// <summary>
    /// Stores action code 4 after charging 2 Plasma.
    /// </summary>
    public void ClickShield()
    {
        Globals.Players[0].UsedOneWay4 = true;
        if (Globals.Players[0].UsedOneWay1 && Globals.Players[0].UsedOneWay2 && Globals.Players[0].UsedOneWay3 && Globals.Players[0].UsedOneWay4)
        {
            AchievmentsTrophiesHelper.UnlockAchievement(AchievmentsTrophiesHelper.Achievments.UseAllOneWay);
        }

        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClickWrench);
        Globals.Players[0].Plasma -= 2;
        if (_actionIndex == 0)
        {
            Globals.Players[Globals.ConfigurePlayerIndex].ActionOne = 4;
        }
        else
        {
            Globals.Players[Globals.ConfigurePlayerIndex].ActionTwo = 4;
        }
        Globals.SetGUI(Globals.ConfigureShipPartsPanel);
        Globals.SaveGame();
        Globals.PlayerInfoPanel.GetComponent<PlayerInfoUpdate>().Refresh();
        GameManager.Instance.RefreshMaterials();
    }

    /// <summary>
    /// Index 0 reads ActionOne and any other index reads ActionTwo. Codes 1 to 4 map to bomb,
    /// laser, supporter and shield; 0 or an unknown code gives the empty sprite.
    /// </summary>
    public Sprite GetOneWaySprite(int actionSlotIndex, int playerIndex)
    {
        var slot = 0;

        if (actionSlotIndex == 0)
        {
            slot = Globals.Players[playerIndex].ActionOne;
        }
        else
        {
            slot = Globals.Players[playerIndex].ActionTwo;
        }

        if (slot == 1)
        {
            return ActionBombSprite;
        }
        if (slot == 2)
        {
            return ActionLaserSprite;
        }
        if (slot == 3)
        {
            return ActionSupporterSprite;
        }
        if (slot == 4)
        {
            return ActionShieldSprite;
        }

        return ActionEmptySprite;
    }

    /// <summary>
    /// The reset and the left shift happen only when neither the details panel nor the slot panel
    /// is open yet, so the panel is moved once on first opening rather than on every category
    /// switch. Both panels are opened afterwards.
    /// </summary>
    private void SetGUIConfigureShipPartSlotsPanel()
    {
        if (!Globals.ConfigureShipPartDetailsPanel.activeInHierarchy && !Globals.ConfigureShipPartSlotsPanel.activeInHierarchy)
            Globals.ConfigureShipPartsPanel.GetComponent<FlyIn>().ResetPos();

        if (!Globals.ConfigureShipPartDetailsPanel.activeInHierarchy && !Globals.ConfigureShipPartSlotsPanel.activeInHierarchy)
            Globals.ConfigureShipPartsPanel.GetComponent<FlyIn>().SetLocal(-(Globals.ConfigureShipPartDetailsPanel.GetComponent<RectTransform>().sizeDelta.x / 2 * GameManager.Instance.MainCanvas.scaleFactor) + 10);

        Globals.ConfigureShipPartsPanel.SetActive(true);
        Globals.ConfigureShipPartSlotsPanel.SetActive(true);

    }

    /// <summary>
    /// Only opens the enhance panel, while the details panel is active and a copy of _currentPart
    /// is owned; it never closes it. FillCost always runs afterwards, so the cost area matches the
    /// panel's new state.
    /// </summary>
    private void ShowEnhance()
    {
        if (Globals.ConfigureShipPartDetailsPanel.activeInHierarchy && HasAtLeastOne(Globals.ConfigurePlayerIndex, _currentPart.ID))
        {
            Globals.ConfigureShipPartDetailsEnhancePanel.SetActive(true);
        }
        FillCost(_currentPart);
    }
}
