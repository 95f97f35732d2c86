// The hangar: the part viewer's panels (categories, part details with costs and benefits, upgrade,
// weapon slots and one-way actions, wing rotation), the resource counters, the ship settings
// (module sockets, power sliders), the module picker and the base buildings.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Sets the length of every module-picker array below: 18 buttons named Module1 to Module18,
    /// each with a text key from "_Module1" to "_Module18".
    /// </summary>
    const int ModuleCount = 18;

    /// <summary>
    /// Builds each hangar panel in turn and stores its controls in fields. Most go to the part
    /// viewer v or to gm. The ship settings and module picker controls go to their panels' own
    /// components. Fields named by a string are written through Set, so each label's object name
    /// and its field name are the same text.
    /// </summary>
    static partial void HangarScene(GameManager gm)
    {
        // The part viewer is looked up by object name. All of the part, detail, slot and rotation
        // controls below are stored on it.
        var v = GameObject.Find("ShipPartViewer").GetComponent<ShipPartViewer>();
        // Every hangar button gets a ToolTip. It also gets a BlinkUI unless blink is false, which
        // only the two part arrows pass.
        Button B(Transform p, string name, string label, System.Action click = null, int images = 2, bool blink = true)
        {
            var b = Btn(p, name, label, click, 1, images);
            if (blink) b.gameObject.AddComponent<BlinkUI>();
            b.gameObject.AddComponent<ToolTip>();
            return b;
        }
        // The one tooltip panel that the buttons' ToolTips show, with the Text they write.
        Label(Obj("ToolTipPanel", canvas, typeof(Image)).transform, "ToolTipText", "").transform.parent.gameObject.SetActive(false);

        // The summary panel holds the five resource counters as Text fields on gm, plus the button
        // that opens the ship settings.
        var sum = Panel("HangarSummaryPanel");
        gm.TextMetal = Label(sum, "TextMetal", ""); gm.TextPlasma = Label(sum, "TextPlasma", ""); gm.TextTitanium = Label(sum, "TextTitanium", "");
        gm.TextAdmantium = Label(sum, "TextAdmantium", ""); gm.TextIridium = Label(sum, "TextIridium", "");
        // This is the same handler that the new-game setup's abilities button calls.
        gm.ButtonSettings = B(sum, "ButtonSettings", "_ShipSettings", gm.OpenShipSettings);

        var parts = Panel("ConfigureShipPartsPanel");
        v.ButtonCockpit = B(parts, "ButtonCockpit", "_Cockpit", v.SwitchToCockpit);
        v.ButtonBody = B(parts, "ButtonBody", "_Body", v.SwitchToBody);
        v.ButtonWings = B(parts, "ButtonWings", "_Wings", v.SwitchToWings);
        v.ButtonEngines = B(parts, "ButtonEngines", "_Engines", v.SwitchToEngines);
        v.ButtonLightWeapons = B(parts, "ButtonLightWeapons", "_LightWeapons", v.SwitchToLightWeapons);
        v.ButtonHeavyWeapons = B(parts, "ButtonHeavyWeapons", "_HeavyWeapons", v.SwitchToHeavyWeapons);
        v.ButtonModules = B(parts, "ButtonModules", "_Equipment", v.SwitchToModules);
        // The one-way equipment button is not kept in any field; only its click is wired.
        B(parts, "ButtonOneWay", "_OneWayEquipment", v.SwitchToOneWayEquipment);
        // The switch-player button and the ">" ship arrow share ConfigureNextShip, so both step to
        // the next ship.
        v.SwitchPlayersStore = B(parts, "SwitchPlayersStore", "_SwitchPlayer", v.ConfigureNextShip);
        v.ButtonNextShip = B(parts, "ButtonNextShip", ">", v.ConfigureNextShip);
        v.ButtonPreviousShip = B(parts, "ButtonPreviousShip", "<", v.ConfigurePreviousShip);
        // Ten info labels are created on the parts panel, each stored in the viewer field that has
        // the same name as the label object.
        foreach (var f in new[] { "InfoShip", "InfoScore", "InfoRating", "InfoArmor", "InfoAsteroids", "InfoEnemies", "InfoBosses", "ShipName", "ShipName2", "ShipValues" })
            Set(v, f, Label(parts, f, ""));

        var det = Panel("ConfigureShipPartDetailsPanel");
        v.TextName = Label(det, "TextName", ""); v.TextValues = Label(det, "TextValues", ""); v.TextHangarStatus = Label(det, "TextHangarStatus", "");
        v.TextBenefits = Label(det, "TextBenefits", "");
        // The cost panel is a plain Image object. Its label and its four cost rows are parented to
        // it, not to the details panel.
        v.CostPanel = Obj("CostPanel", det, typeof(Image));
        v.TextCostLabel = Label(v.CostPanel.transform, "TextCostLabel", "");
        v.ButtonBuy = B(det, "ButtonBuy", "_BuyPart", v.BuyPart);
        v.ButtonUse = B(det, "ButtonUse", "_Use", v.UsePart);
        B(det, "ButtonNextPart", ">", v.ConfigureNextPart, 1, false);
        B(det, "ButtonPreviousPart", "<", v.ConfigurePreviousPart, 1, false);
        // The enhance panel repeats the cost layout. Its objects carry an "Enhance" suffix.
        var enh = Panel("ConfigureShipPartDetailsEnhancePanel");
        v.CostPanelEnhance = Obj("CostPanelEnhance", enh, typeof(Image));
        v.TextEnhanceCostLabel = Label(v.CostPanelEnhance.transform, "TextEnhanceCostLabel", "");
        v.TextBenefitsEnhance = Label(enh, "TextBenefitsEnhance", "");
        v.ButtonEnhance = B(enh, "ButtonEnhance", "_Enhance", v.EnhancePart);
        // Builds four numbered cost rows for each panel. For example, i = 2 makes TextCost2,
        // ImageCost2, TextCost2Enhance and ImageCost2Enhance. Each of these is stored in the
        // viewer field of the same name.
        for (int i = 1; i <= 4; i++)
        {
            Set(v, "TextCost" + i, Label(v.CostPanel.transform, "TextCost" + i, ""));
            Set(v, "ImageCost" + i, Obj("ImageCost" + i, v.CostPanel.transform, typeof(Image)).GetComponent<Image>());
            Set(v, "TextCost" + i + "Enhance", Label(v.CostPanelEnhance.transform, "TextCost" + i + "Enhance", ""));
            Set(v, "ImageCost" + i + "Enhance", Obj("ImageCost" + i + "Enhance", v.CostPanelEnhance.transform, typeof(Image)).GetComponent<Image>());
        }

        // The slots panel holds the front slot, six wing slots, two one-way action slots, the four
        // special buttons and a back button.
        var slots = Panel("ConfigureShipPartSlotsPanel");
        v.TitleConfigureShipPartSlots = Label(slots, "TitleConfigureShipPartSlots", "");
        v.LabelHint = Label(slots, "LabelHint", "");
        v.ButtonFrontWeapon = B(slots, "ButtonFrontWeapon", "", v.ClickFrontSlot, 4);
        v.LabelFrontWeapon = Label(slots, "LabelFrontWeapon", "_Front").gameObject;
        string[] wing = { "L1", "L2", "L3", "R1", "R2", "R3" };
        for (int i = 0; i < 6; i++)
        {
            // The copy is needed because a for-loop variable is shared by every lambda. Without
            // it, all six buttons would call ClickWingSlot(6) once the loop ends.
            int slot = i; // left wing slots 0-2, right 3-5
            // For example, i = 3 gives ButtonWingWeaponR1, which calls ClickWingSlot(3), and a
            // label reading R1.
            Set(v, "ButtonWingWeapon" + wing[i], B(slots, "ButtonWingWeapon" + wing[i], "", () => v.ClickWingSlot(slot), 4));
            Set(v, "LabelWingWeapon" + wing[i], Label(slots, "LabelWingWeapon" + wing[i], wing[i]).gameObject);
        }
        // The two action buttons pass slot indexes 0 and 1. Their labels name the F2 and F3 keys.
        v.ButtonFirstAction = B(slots, "ButtonFirstAction", "F2", () => v.ClickActionSlot(0), 3);
        v.ButtonSecondAction = B(slots, "ButtonSecondAction", "F3", () => v.ClickActionSlot(1), 3);
        v.ButtonSuperBomb = B(slots, "ButtonSuperBomb", "_SuperBomb", v.ClickSuperBomb);
        v.ButtonLaserTime = B(slots, "ButtonLaserTime", "_LaserTime", v.ClickLaserTime);
        v.ButtonSupporter = B(slots, "ButtonSupporter", "_Supporter", v.ClickSupporter);
        v.ButtonShield = B(slots, "ButtonShield", "_Shield", v.ClickShield);
        // The slots panel's back button and the rotation panel's back button both call
        // CloseRotationPanel.
        v.BackButtonSlots = B(slots, "BackButtonSlots", "_Back", v.CloseRotationPanel);

        var rot = Panel("RotateShipPartSlotsPanel");
        v.RotateModeImage = Obj("RotateModeImage", rot, typeof(Image)).GetComponent<Image>();
        v.RotatePlaceImage = Obj("RotatePlaceImage", rot, typeof(Image)).GetComponent<Image>();
        // A foreach variable is fresh on each pass, so every lambda keeps its own angle without a
        // copy. For example, r = 15 makes ButtonRotate15, labelled "15°", which calls
        // ClickRotateWingSlot(15).
        foreach (var r in new[] { 0, 15, 180 }) B(rot, "ButtonRotate" + r, r + "°", () => v.ClickRotateWingSlot(r));
        B(rot, "ButtonRotateClose", "_Back", v.CloseRotationPanel);

        // Ship settings: five module sockets that open the module picker, three power sliders.
        var ss = Panel("ShipSettingsPanel").GetComponent<AbiliesSettingsGui>();
        ss.LegendText = Label(ss.transform, "LegendText", "");
        // Both arrays have five entries, to match the five socket buttons made below.
        ss.ModuleImages = new Image[5];
        ss.ModuleTexts = new Text[5];
        for (int i = 0; i < 5; i++)
        {
            // The copy gives each socket's lambda its own index. Sockets are 0-based in
            // ChooseModule, but their names are 1-based: i = 0 makes ModuleButton1, which calls
            // ChooseModule(0).
            int n = i;
            var b = B(ss.transform, "ModuleButton" + (i + 1), "", () => ss.ChooseModule(n), 1);
            Set(ss, "ModuleButton" + (i + 1), b);
            // The socket's picture and caption are read from the button just built.
            // GetComponentInChildren returns the first Text found on it or its children.
            ss.ModuleImages[i] = b.GetComponent<Image>();
            ss.ModuleTexts[i] = b.GetComponentInChildren<Text>();
        }
        ss.SwitchPlayersButton = B(ss.transform, "SwitchPlayersButton", "_SwitchPlayer", ss.SwitchPlayers);
        string[] sliders = { "SliderMovement", "SliderEnergy", "SliderShoot" };
        for (int i = 0; i < 3; i++)
        {
            int n = i;
            var s = Obj(sliders[i], ss.transform, typeof(Slider)).GetComponent<Slider>();
            // Each slider keeps the default minimum of 0, so it runs over the whole numbers 0 to
            // 100.
            s.maxValue = 100; s.wholeNumbers = true;
            // The listener drops the new value and passes only the slider's index: 0 for movement,
            // 1 for energy, 2 for shoot.
            s.onValueChanged.AddListener(_ => ss.ShipSettingSliderChanged(n));
            Set(ss, sliders[i], s);
        }
        gm.StartMapButton = B(ss.transform, "StartMapButton", "_Map", gm.StartMap);
        // One button is stored in two gm fields, so both refer to the same object. Its click goes
        // to the settings panel's StartArcade.
        gm.StartGameArcadeButton = gm.StartArcadeFromModulesButton = B(ss.transform, "StartGameArcadeButton", "_Start", ss.StartArcade);

        var am = Panel("AvailableModulesPanel").GetComponent<AvailableModules>();
        gm.ModuleTexts = Enumerable.Range(1, ModuleCount).Select(i => "_Module" + i).ToArray();
        // Both sprite arrays start with 18 null entries; nothing here fills them.
        gm.ModuleSprites = new Sprite[ModuleCount];
        gm.ModuleSpritesDisabled = new Sprite[ModuleCount];
        am.Texts = new Text[ModuleCount];
        am.TextsRequirements = new Text[ModuleCount];
        am.ModuleButton = new GameObject[ModuleCount];
        for (int i = 0; i < ModuleCount; i++)
        {
            // Picker modules are 1-based. For example, i = 0 makes Module1, which calls
            // am.ChooseModule(1).
            int n = i + 1;
            // The picker buttons are made with Btn directly, so they get neither BlinkUI nor
            // ToolTip.
            var b = Btn(am.transform, "Module" + n, "", () => am.ChooseModule(n), 2, 2);
            am.ModuleButton[i] = b.gameObject;
            // Each module button's Text1 child becomes its name text and its Text0 child becomes
            // its requirements text.
            am.Texts[i] = b.transform.Find("Text1").GetComponent<Text>();
            am.TextsRequirements[i] = b.transform.Find("Text0").GetComponent<Text>();
        }
        Btn(am.transform, "CloseModules", "_Close", am.CloseModules);

        // The station model: buildings found by name, bots by tag, the rocket platform and its
        // robot; the escape rocket shows one child per built part.
        var station = Obj("HangarHumanPrefab", null);
        // Pointing at a building frames it with the camera, pointing away the whole station (the living module has no handler).
        foreach (var (n, over) in new (string, UnityAction)[] { ("hangar", gm.MouseOverHangar), ("landeplattform", gm.MouseOverLandplat), ("wohnmodul", null),
            ("schildgenerator", gm.MouseOverShild), ("funkturm", gm.MouseOverFunk), ("basis-modul-plattform (1)", gm.MouseOverEscapeRocket) })
        {
            // Every building object is created, including the living module, so the station model
            // has all six even where no handler is attached.
            var building = Obj(n, station.transform, typeof(MeshRenderer));
            // A building without a handler gets no PointerTrigger.
            if (over == null) continue;
            var pointer = building.AddComponent<PointerTrigger>();
            pointer.Enter.AddListener(over);
            // Every handled building shares the same leave handler, MouseLeftHangarEtc.
            pointer.Exit.AddListener(gm.MouseLeftHangarEtc);
        }
        // Six bots are made. Indexes 0 to 4 become Robot0 to Robot4, tagged HangarBot. Index 5
        // becomes the untagged Robot_EvasionRocket.
        for (int i = 0; i < 6; i++)
        {
            var bot = Obj(i < 5 ? "Robot" + i : "Robot_EvasionRocket", station.transform, typeof(Rigidbody), typeof(RandomFlying));
            // Gravity is switched off so the bodies do not fall.
            bot.GetComponent<Rigidbody>().useGravity = false;
            if (i < 5) bot.tag = "HangarBot";
        }
        // The finished station is turned into a prefab and stored on gm.
        gm.HangarHumanPrefab = Engine.Prefab(station);
        var rocket = Obj("EvasionRocket", null);
        // The rocket gets fourteen children, RocketPart0 to RocketPart13.
        for (int i = 0; i < 14; i++) Obj("RocketPart" + i, rocket.transform, typeof(MeshRenderer));
        gm.EvasionRocketPrefab = Engine.Prefab(rocket);

        // Base buildings: status, cost and a button whose label the manager sets.
        var ab = Panel("AbilitiesPanel").GetComponent<AbilitiesManager>();
        // The building names do not match their handlers. Lab calls ClickRepairFunk, Factory calls
        // ClickRepairShild, and Landing calls ClickRepairLandplat.
        foreach (var (n, click) in new (string, System.Action)[] { ("Hangar", gm.ClickRepairHangar), ("Lab", gm.ClickRepairFunk),
            ("Factory", gm.ClickRepairShild), ("Landing", gm.ClickRepairLandplat), ("Rocket", gm.ClickBuildRocket) })
        {
            Set(ab, "TxtStatus" + n, Label(ab.transform, "TxtStatus" + n, ""));
            Set(ab, "TxtCost" + n, Label(ab.transform, "TxtCost" + n, ""));
            // The button object is named "Build" plus the building, but the "Btn" field stores its
            // Text, not the Button. For example, BuildLab fills BtnLab.
            Set(ab, "Btn" + n, Btn(ab.transform, "Build" + n, "", click).GetComponentInChildren<Text>());
        }
    }

    // A scene object's pointer enter and exit wired to handlers, as Unity's EventTrigger does.
    class PointerTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Both events exist from construction, so listeners can be added right after AddComponent.
        /// </summary>
        public UnityEvent Enter = new UnityEvent(), Exit = new UnityEvent();
        public void OnPointerEnter(PointerEventData eventData) => Enter.Invoke();
        public void OnPointerExit(PointerEventData eventData) => Exit.Invoke();
    }
}
