/*
 * Runs a ship setup screen for the player at Globals.ConfigurePlayerIndex, with three sliders and
 * five module sockets. The sliders split a budget of 100 among movement, life energy and shoot
 * speed. Each socket unlocks at a score threshold. Init loads the player's values into the
 * sliders, sets the legend and then draws the sockets through RefreshModules. ChooseModule stores
 * the socket being edited in modulNum and opens the available modules panel; SetModule later
 * writes the picked module into that socket, so ChooseModule has to come first. Slider handlers
 * write back to the player only after Init has finished, and StartArcade launches a game only when
 * CheckArcadeStart finds every unlocked socket filled.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbiliesSettingsGui : MonoBehaviour
{
    /// <summary>
    /// Set by Init: the current arcade high score in Arcade mode once one exists, otherwise a
    /// prompt to choose modules and consumption.
    /// </summary>
    public Text LegendText;

    public Button ModuleButton1;
    public Button ModuleButton2;
    public Button ModuleButton3;
    public Button ModuleButton4;
    public Button ModuleButton5;

    public Button SwitchPlayersButton;

    /// <summary>
    /// ModuleImages and ModuleTexts are indexed 0 to 4 in step with ModuleButton1 to ModuleButton5
    /// and with the player's Modules list. RefreshModules writes all five slots, so each array
    /// needs at least five entries.
    /// </summary>
    public Image[] ModuleImages;
    public Text[] ModuleTexts;

    /// <summary>
    /// ModuleSocketOn marks an unlocked socket that has no module yet; ModuleSocketOff marks a
    /// socket still locked by score.
    /// </summary>
    public Sprite ModuleSocketOn;
    public Sprite ModuleSocketOff;

    public Slider SliderMovement;
    public Slider SliderEnergy;
    public Slider SliderShoot;

    /// <summary>
    /// ShipSettingChanged does nothing while this is false. Because of that, Init can assign the
    /// three sliders one at a time without a half-updated set being clamped and written back to the
    /// player.
    /// </summary>
    private bool _sliderInitiated;

    /// <summary>
    /// Socket index saved by ChooseModule and used by SetModule as the position in the player's
    /// Modules list.
    /// </summary>
    private int modulNum;

    private void Start()
    {

    }

    private void Update()
    {

    }

    /// <summary>
    /// Call this before showing the screen. It reads and may initialise the configured player, then
    /// fills the sliders, the legend and the sockets.
    /// </summary>
    public void Init()
    {
        _sliderInitiated = false;
        // A life energy of 0 counts as never configured. The defaults 34 + 33 + 33 add up to
        // exactly the 100 budget that the slider logic enforces.
        if (Globals.Players[Globals.ConfigurePlayerIndex].LifeEnergyPercentage == 0)
        {
            Globals.Players[Globals.ConfigurePlayerIndex].LifeEnergyPercentage = 34;
            Globals.Players[Globals.ConfigurePlayerIndex].MovementPercentage = 33;
            Globals.Players[Globals.ConfigurePlayerIndex].ShootSpeedPercentage = 33;
        }
        // Must run before RefreshModules, which reads Modules[0] to Modules[4] of the configured
        // player.
        Globals.InitPlayerModules();
        // The switch button appears only when there is more than one player to switch between.
        SwitchPlayersButton.gameObject.SetActive(Globals.Players.Count > 1);
        SliderMovement.value = Globals.Players[Globals.ConfigurePlayerIndex].MovementPercentage;
        SliderEnergy.value = Globals.Players[Globals.ConfigurePlayerIndex].LifeEnergyPercentage;
        SliderShoot.value = Globals.Players[Globals.ConfigurePlayerIndex].ShootSpeedPercentage;

        // With an arcade high score of 300, for example, the legend reads as the localised label
        // followed by ": 300". A score of 0 falls back to the prompt.
        if (Globals.GameMode == GameManager.GameModes.Arcade && Globals.PlayerBinary.ArcadeHiscore > 0)
        {
            LegendText.text = GUITranslator.Instance.GetLocalisedText("_CurrentArcadeHiScore") + ":" + " " + Globals.PlayerBinary.ArcadeHiscore.ToString();
        }
        else
        {
            LegendText.text = GUITranslator.Instance.GetLocalisedText("_CHoseModuls&Consumption");
        }
        // Set only after all three sliders hold the player's values, so later slider events are
        // treated as user edits.
        _sliderInitiated = true;
        RefreshModules();
    }

    /// <summary>
    /// Each socket ends in one of three states. A locked socket gets the off sprite, unlock text
    /// and a disabled button. An unlocked empty socket gets the on sprite, "choose" text and an
    /// enabled button. An unlocked filled socket shows its module's sprite and text. Module ids are
    /// stored 1-based, with 0 meaning empty. In Arcade mode the thresholds come from
    /// PlayerBinary.ArcadeHiscore: socket 1 is always open, then 250, 1000, 2500 and 5000. Other
    /// modes use Players[0].OverallScore with 5000, 25000, 50000, 100000 and 250000.
    /// </summary>
    private void RefreshModules()
    {
        if (Globals.GameMode == GameManager.GameModes.Arcade)
        {
            // check if a module was chosen for the first socket
            if (Globals.Players[Globals.ConfigurePlayerIndex].Modules[0] > 0)
            {
                // Because ids are 1-based, a stored id of 3 selects ModuleSprites[2].
                ModuleImages[0].sprite = GameManager.Instance.ModuleSprites[Globals.Players[Globals.ConfigurePlayerIndex].Modules[0] - 1];
                ModuleTexts[0].text = GetModuleText(Globals.Players[Globals.ConfigurePlayerIndex].Modules[0]);
                ModuleButton1.enabled = true;
            }
            else
            {
                ModuleImages[0].sprite = ModuleSocketOn;
                ModuleTexts[0].text = GUITranslator.Instance.GetLocalisedText("_ChooseModule") + " 1";
                ModuleButton1.enabled = true;
            }
            // arcadescore needs to be 250 to try this exiting module
            if (Globals.PlayerBinary.ArcadeHiscore >= 250)
            {
                // check if a module was chosen for the second socket
                if (Globals.Players[Globals.ConfigurePlayerIndex].Modules[1] > 0)
                {
                    ModuleImages[1].sprite = GameManager.Instance.ModuleSprites[Globals.Players[Globals.ConfigurePlayerIndex].Modules[1] - 1];
                    ModuleTexts[1].text = GetModuleText(Globals.Players[Globals.ConfigurePlayerIndex].Modules[1]);
                    ModuleButton2.enabled = true;
                }
                else
                {
                    ModuleImages[1].sprite = ModuleSocketOn;
                    ModuleTexts[1].text = GUITranslator.Instance.GetLocalisedText("_ChooseModule") + " 2";
                    ModuleButton2.enabled = true;
                }
            }
            else
            {
                // The button's enabled flag set here is what CheckArcadeStart later reads to
                // decide whether this socket must be filled.
                ModuleImages[1].sprite = ModuleSocketOff;
                ModuleTexts[1].text = GUITranslator.Instance.GetLocalisedText("_ArcadeHiScoreToUnlock") + " 250";
                ModuleButton2.enabled = false;
            }
            // arcadescore needs to be 1000 to try this exiting module
            if (Globals.PlayerBinary.ArcadeHiscore >= 1000)
            {
                // check if a module was chosen for the third socket
                if (Globals.Players[Globals.ConfigurePlayerIndex].Modules[2] > 0)
                {
                    ModuleImages[2].sprite = GameManager.Instance.ModuleSprites[Globals.Players[Globals.ConfigurePlayerIndex].Modules[2] - 1];
                    ModuleTexts[2].text = GetModuleText(Globals.Players[Globals.ConfigurePlayerIndex].Modules[2]);
                    ModuleButton3.enabled = true;
                }
                else
                {
                    ModuleImages[2].sprite = ModuleSocketOn;
                    ModuleTexts[2].text = GUITranslator.Instance.GetLocalisedText("_ChooseModule") + " 3";
                    ModuleButton3.enabled = true;
                }
            }
            else
            {
                ModuleImages[2].sprite = ModuleSocketOff;
                ModuleTexts[2].text = GUITranslator.Instance.GetLocalisedText("_ArcadeHiScoreToUnlock") + " 1000";
                ModuleButton3.enabled = false;
            }
            // arcadescore needs to be 2500 to try this exiting module
            if (Globals.PlayerBinary.ArcadeHiscore >= 2500)
            {
                // check if a module was chosen for the 4th socket
                if (Globals.Players[Globals.ConfigurePlayerIndex].Modules[3] > 0)
                {
                    ModuleImages[3].sprite = GameManager.Instance.ModuleSprites[Globals.Players[Globals.ConfigurePlayerIndex].Modules[3] - 1];
                    ModuleTexts[3].text = GetModuleText(Globals.Players[Globals.ConfigurePlayerIndex].Modules[3]);
                    ModuleButton4.enabled = true;
                }
                else
                {
                    ModuleImages[3].sprite = ModuleSocketOn;
                    ModuleTexts[3].text = GUITranslator.Instance.GetLocalisedText("_ChooseModule") + " 4";
                    ModuleButton4.enabled = true;
                }
            }
            else
            {
                ModuleImages[3].sprite = ModuleSocketOff;
                ModuleTexts[3].text = GUITranslator.Instance.GetLocalisedText("_ArcadeHiScoreToUnlock") + " 2500";
                ModuleButton4.enabled = false;
            }
             //arcadescore needs to be 5000 to try this exiting module
            if (Globals.PlayerBinary.ArcadeHiscore >= 5000)
            {
                // check if a module was chosen for the 5th socket
                if (Globals.Players[Globals.ConfigurePlayerIndex].Modules[4] > 0)
                {
                    ModuleImages[4].sprite = GameManager.Instance.ModuleSprites[Globals.Players[Globals.ConfigurePlayerIndex].Modules[4] - 1];
                    ModuleTexts[4].text = GetModuleText(Globals.Players[Globals.ConfigurePlayerIndex].Modules[4]);
                    ModuleButton5.enabled = true;
                }
                else
                {
                    ModuleImages[4].sprite = ModuleSocketOn;
                    ModuleTexts[4].text = GUITranslator.Instance.GetLocalisedText("_ChooseModule") + " 5";
                    ModuleButton5.enabled = true;
                }
            }
            else
            {
                ModuleImages[4].sprite = ModuleSocketOff;
                ModuleTexts[4].text = GUITranslator.Instance.GetLocalisedText("_ArcadeHiScoreToUnlock") + " 5000";
                ModuleButton5.enabled = false;
            }
            // Returning here keeps the non-arcade thresholds below from overwriting the arcade
            // layout.
            return;
        }
        // if game mode isn't Arcade
        // global highscore needs to be 5000 to try this exiting module
        if (Globals.Players[0].OverallScore >= 5000)
        {
            // check if a module was chosen for the first socket
            if (Globals.Players[Globals.ConfigurePlayerIndex].Modules[0] > 0)
            {
                ModuleImages[0].sprite = GameManager.Instance.ModuleSprites[Globals.Players[Globals.ConfigurePlayerIndex].Modules[0] - 1];
                ModuleTexts[0].text = GetModuleText(Globals.Players[Globals.ConfigurePlayerIndex].Modules[0]);
                ModuleButton1.enabled = true;
            }
            else
            {
                ModuleImages[0].sprite = ModuleSocketOn;
                ModuleTexts[0].text = GUITranslator.Instance.GetLocalisedText("_ChooseModule") + " 1";
                ModuleButton1.enabled = true;
            }
        }
        else
        {
            // Unlike Arcade mode, the first socket can be locked here: with an overall score below
            // 5000, no socket is usable.
            ModuleImages[0].sprite = ModuleSocketOff;
            ModuleTexts[0].text = GUITranslator.Instance.GetLocalisedText("_ScoreToUnlock") + " 5000";
            ModuleButton1.enabled = false;
        }
        // global highscore needs to be 25000 to try this exiting module
        if (Globals.Players[0].OverallScore >= 25000)
        {
            // check if a module was chosen for the second socket
            if (Globals.Players[Globals.ConfigurePlayerIndex].Modules[1] > 0)
            {
                ModuleImages[1].sprite = GameManager.Instance.ModuleSprites[Globals.Players[Globals.ConfigurePlayerIndex].Modules[1] - 1];
                ModuleTexts[1].text = GetModuleText(Globals.Players[Globals.ConfigurePlayerIndex].Modules[1]);
                ModuleButton2.enabled = true;
            }
            else
            {
                ModuleImages[1].sprite = ModuleSocketOn;
                ModuleTexts[1].text = GUITranslator.Instance.GetLocalisedText("_ChooseModule") + " 2";
                ModuleButton2.enabled = true;
            }
        }
        else
        {
            // With an overall score of 30000, for example, sockets 1 and 2 are open and sockets 3
            // to 5 show unlock texts of 50000, 100000 and 250000.
            ModuleImages[1].sprite = ModuleSocketOff;
            ModuleTexts[1].text = GUITranslator.Instance.GetLocalisedText("_ScoreToUnlock") + " 25000";
            ModuleButton2.enabled = false;
        }
        // global highscore needs to be 50000 to try this exiting module
        if (Globals.Players[0].OverallScore >= 50000)
        {
            // check if a module was chosen for the third socket
            if (Globals.Players[Globals.ConfigurePlayerIndex].Modules[2] > 0)
            {
                ModuleImages[2].sprite = GameManager.Instance.ModuleSprites[Globals.Players[Globals.ConfigurePlayerIndex].Modules[2] - 1];
                ModuleTexts[2].text = GetModuleText(Globals.Players[Globals.ConfigurePlayerIndex].Modules[2]);
                ModuleButton3.enabled = true;
            }
            else
            {
                ModuleImages[2].sprite = ModuleSocketOn;
                ModuleTexts[2].text = GUITranslator.Instance.GetLocalisedText("_ChooseModule") + " 3";
                ModuleButton3.enabled = true;
            }
        }
        else
        {
            ModuleImages[2].sprite = ModuleSocketOff;
            ModuleTexts[2].text = GUITranslator.Instance.GetLocalisedText("_ScoreToUnlock") + " 50000";
            ModuleButton3.enabled = false;
        }
        // global highscore needs to be 100000 to try this exiting module
        if (Globals.Players[0].OverallScore >= 100000)
        {
            // check if a module was chosen for the 4th socket
            if (Globals.Players[Globals.ConfigurePlayerIndex].Modules[3] > 0)
            {
                ModuleImages[3].sprite = GameManager.Instance.ModuleSprites[Globals.Players[Globals.ConfigurePlayerIndex].Modules[3] - 1];
                ModuleTexts[3].text = GetModuleText(Globals.Players[Globals.ConfigurePlayerIndex].Modules[3]);
                ModuleButton4.enabled = true;
            }
            else
            {
                ModuleImages[3].sprite = ModuleSocketOn;
                ModuleTexts[3].text = GUITranslator.Instance.GetLocalisedText("_ChooseModule") + " 4";
                ModuleButton4.enabled = true;
            }
        }
        else
        {
            ModuleImages[3].sprite = ModuleSocketOff;
            ModuleTexts[3].text = GUITranslator.Instance.GetLocalisedText("_ScoreToUnlock") + " 100000";
            ModuleButton4.enabled = false;
        }
        // global highscore needs to be 250000 to try this exiting module
        if (Globals.Players[0].OverallScore >= 250000)
        {
            // check if a module was chosen for the 5th socket
            if (Globals.Players[Globals.ConfigurePlayerIndex].Modules[4] > 0)
            {
                ModuleImages[4].sprite = GameManager.Instance.ModuleSprites[Globals.Players[Globals.ConfigurePlayerIndex].Modules[4] - 1];
                ModuleTexts[4].text = GetModuleText(Globals.Players[Globals.ConfigurePlayerIndex].Modules[4]);
                ModuleButton5.enabled = true;
            }
            else
            {
                ModuleImages[4].sprite = ModuleSocketOn;
                ModuleTexts[4].text = GUITranslator.Instance.GetLocalisedText("_ChooseModule") + " 5";
                ModuleButton5.enabled = true;
            }
        }
        else
        {
            ModuleImages[4].sprite = ModuleSocketOff;
            ModuleTexts[4].text = GUITranslator.Instance.GetLocalisedText("_ScoreToUnlock") + " 250000";
            ModuleButton5.enabled = false;
        }
    }

    /// <summary>
    /// The id is 1-based, like the sprites, so id n reads localisation key ModuleTexts[n - 1].
    /// Callers pass only ids above 0, because 0 means an empty socket.
    /// </summary>
    private string GetModuleText(int index)
    {
        return (GUITranslator.Instance.GetLocalisedText(GameManager.Instance.ModuleTexts[index - 1]));
    }

    /// <summary>
    /// Hides the abilities and ship settings panels and shows the module picker for socket num.
    /// ModulIndex is set before FillModules so the picker is filled for the right socket. The game
    /// is then saved, the sockets are redrawn and achievements are checked.
    /// </summary>
    public void ChooseModule(int num)
    {
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClick);
        // show dialog to choose a module
        modulNum = num;
        Globals.AbilitiesPanel.SetActive(false);
        Globals.ShipSettingsPanel.SetActive(false);
        Globals.AvailableModulesPanel.GetComponent<AvailableModules>().ModulIndex = num;
        Globals.AvailableModulesPanel.SetActive(true);
        Globals.AvailableModulesPanel.GetComponent<AvailableModules>().FillModules();
        Globals.SaveGame();
        RefreshModules();
        Assets.Scripts.AchievmentsTrophiesHelper.CheckUnlock(false, false, false);
    }

    /// <summary>
    /// Stores module in the socket that the last ChooseModule call recorded in modulNum. The
    /// sockets are redrawn before the save.
    /// </summary>
    public void SetModule(int module)
    {
        Globals.Players[Globals.ConfigurePlayerIndex].Modules[modulNum] = module;
        RefreshModules();

        Globals.SaveGame();
    }

    /// <summary>
    /// Starts only when CheckArcadeStart succeeds. The hangar menu is hidden only if GameManager
    /// holds one, and the ship settings panel is always hidden before StartGame.
    /// </summary>
    public void StartArcade()
    {
        if (CheckArcadeStart())
        {
            if (GameManager.Instance.HangarMenuGO != null)
            {
                GameManager.Instance.HangarMenuGO.SetActive(false);
            }
            Globals.ShipSettingsPanel.SetActive(false);
            GameManager.Instance.StartGame();
            GameManager.Instance.RefreshStartArcadeFromModulesButton(false);
        }
    }

    /// <summary>
    /// Socket 1 is always required, with no length or enabled check, so Modules needs at least one
    /// entry. Sockets 2 to 5 are required only when the list is long enough and their button is
    /// enabled, which means unlocked by RefreshModules. There is no early return, so every missing
    /// socket blinks. For example, with an arcade high score of 300 and Modules [2, 0, 0, 0, 0],
    /// socket 2 is open and empty, so it blinks and the method returns false.
    /// </summary>
    internal bool CheckArcadeStart()
    {
        // draw user's attention to modules with YellowBlinking if needed
        var bRet = true;
        if (Globals.Players[Globals.ConfigurePlayerIndex].Modules[0] < 1)
        {
            ModuleButton1.GetComponent<BlinkUI>().StartBlinking(10, Globals.FocusColor);
            bRet = false;
        }
        if (Globals.Players[Globals.ConfigurePlayerIndex].Modules.Count > 1)
        {
            if (ModuleButton2.enabled && Globals.Players[Globals.ConfigurePlayerIndex].Modules[1] < 1)
            {
                ModuleButton2.GetComponent<BlinkUI>().StartBlinking(10, Globals.FocusColor);
                bRet = false;
            }
        }
        if (Globals.Players[Globals.ConfigurePlayerIndex].Modules.Count > 2)
        {
            if (ModuleButton3.enabled && Globals.Players[Globals.ConfigurePlayerIndex].Modules[2] < 1)
            {
                ModuleButton3.GetComponent<BlinkUI>().StartBlinking(10, Globals.FocusColor);
                bRet = false;
            }
        }
        if (Globals.Players[Globals.ConfigurePlayerIndex].Modules.Count > 3)
        {
            if (ModuleButton4.enabled && Globals.Players[Globals.ConfigurePlayerIndex].Modules[3] < 1)
            {
                ModuleButton4.GetComponent<BlinkUI>().StartBlinking(10, Globals.FocusColor);
                bRet = false;
            }
        }
        if (Globals.Players[Globals.ConfigurePlayerIndex].Modules.Count > 4)
        {
            if (ModuleButton5.enabled && Globals.Players[Globals.ConfigurePlayerIndex].Modules[4] < 1)
            {
                ModuleButton5.GetComponent<BlinkUI>().StartBlinking(10, Globals.FocusColor);
                bRet = false;
            }
        }

        return bRet;
    }

    /// <summary>
    /// Index 0 is movement, 1 is energy and 2 is shoot speed. Any change clears
    /// Players[0].LevelSuccessful. When the total goes over 100, the other two sliders drop by 1
    /// each, with a floor of 10, and ShipSettingChanged trims the rest. For example, movement 50,
    /// energy 30 and shoot 30 with index 0 give energy 29 and shoot 29. ShipSettingChanged then
    /// sets movement to 100 - 58 = 42, for a total of 100.
    /// </summary>
    public void ShipSettingSliderChanged(int index)
    {
        if (Globals.Players.Count > 0)
        {
            Globals.Players[0].LevelSuccessful = false;
        }

        if (SliderMovement.value + SliderEnergy.value + SliderShoot.value > 100)
        {
            if (index == 0)
            {
                SliderEnergy.value = Mathf.Max(SliderEnergy.value - 1, 10);
                SliderShoot.value = Mathf.Max(SliderShoot.value - 1, 10);
            }
            else if (index == 1)
            {
                SliderMovement.value = Mathf.Max(SliderMovement.value - 1, 10);
                SliderShoot.value = Mathf.Max(SliderShoot.value - 1, 10);
            }
            else if (index == 2)
            {
                SliderMovement.value = Mathf.Max(SliderMovement.value - 1, 10);
                SliderEnergy.value = Mathf.Max(SliderEnergy.value - 1, 10);
            }
        }

        ShipSettingChanged();
    }

    /// <summary>
    /// Raises each slider to at least 10. If the total still exceeds 100, the slider that is
    /// strictly larger than both others is cut to whatever is left of 100. The results are then
    /// stored as the configured player's percentages.
    /// </summary>
    public void ShipSettingChanged()
    {
        if (_sliderInitiated)
        {
            SliderMovement.value = Mathf.Max(10, SliderMovement.value);
            SliderEnergy.value = Mathf.Max(10, SliderEnergy.value);
            SliderShoot.value = Mathf.Max(10, SliderShoot.value);
            if (SliderMovement.value + SliderEnergy.value + SliderShoot.value > 100)
            {
                if (SliderMovement.value > SliderEnergy.value && SliderMovement.value > SliderShoot.value)
                {
                    SliderMovement.value = 100 - (SliderEnergy.value + SliderShoot.value);
                }
                if (SliderEnergy.value > SliderMovement.value && SliderEnergy.value > SliderShoot.value)
                {
                    SliderEnergy.value = 100 - (SliderMovement.value + SliderShoot.value);
                }
                if (SliderShoot.value > SliderMovement.value && SliderShoot.value > SliderEnergy.value)
                {
                    SliderShoot.value = 100 - (SliderMovement.value + SliderEnergy.value);
                }
            }

            Globals.Players[Globals.ConfigurePlayerIndex].MovementPercentage = SliderMovement.value;
            Globals.Players[Globals.ConfigurePlayerIndex].LifeEnergyPercentage = SliderEnergy.value;
            Globals.Players[Globals.ConfigurePlayerIndex].ShootSpeedPercentage = SliderShoot.value;
        }
    }

    /// <summary>
    /// Player switching is handled entirely by GameManager.
    /// </summary>
    public void SwitchPlayers()
    {
        GameManager.Instance.SwitchPlayer();
    }
}
