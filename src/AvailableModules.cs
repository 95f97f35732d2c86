/*
 * Builds the module picker for the player being configured and records a choice in one of that
 * player's module slots (ModulIndex). For each button, module id i+1 shows as in use if the player
 * has it. Otherwise it is unlocked by the finished state of planet i in story modes, or by arcade
 * hiscore in arcade mode. ChooseModule writes the slot, updates the ship settings panel and
 * returns to it.
 */
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;

public class AvailableModules : MonoBehaviour
{
    public int ModulIndex;
    public Text[] Texts;
    public Text[] TextsRequirements;
    public GameObject[] ModuleButton;

    // Use this for initialization
    void Start()
    {
        FillModules();
    }

    public void FillModules()
    {
        for (int i = 0; i < Texts.Length; i++)
        {
            // Texts, TextsRequirements, ModuleButton and the GameManager sprite and text arrays
            // are all indexed by the same i, so they must have matching order and at least
            // Texts.Length entries.
            Texts[i].text = GUITranslator.Instance.GetLocalisedText(GameManager.Instance.ModuleTexts[i]);
            if (Globals.Players[Globals.ConfigurePlayerIndex].Modules.Contains(i + 1))
            {
                TextsRequirements[i].text = GUITranslator.Instance.GetLocalisedText("_AlreadyInUse");
                TextsRequirements[i].color = Color.green;
                // Takes the second Image found in the button's hierarchy, the icon, not the first.
                ModuleButton[i].GetComponentsInChildren<Image>()[1].sprite = GameManager.Instance.ModuleSprites[i];
                ModuleButton[i].GetComponent<Button>().enabled = true;
            }
            else if (Globals.GameMode != GameManager.GameModes.Arcade)
            {
                if (Globals.Players[0].Planets[i].HasFinished)
                {
                    TextsRequirements[i].text = "";
                    ModuleButton[i].GetComponentsInChildren<Image>()[1].sprite = GameManager.Instance.ModuleSprites[i];
                    ModuleButton[i].GetComponent<Button>().enabled = true;
                }
                else
                {
                    ModuleButton[i].GetComponentsInChildren<Image>()[1].sprite = GameManager.Instance.ModuleSpritesDisabled[i];
                    TextsRequirements[i].text = GUITranslator.Instance.GetLocalisedText("_FinishMissionToUnlock") + ": " + (i + 1);
                    TextsRequirements[i].color = Color.red;
                    ModuleButton[i].GetComponent<Button>().enabled = false;
                }
            }
            else
            {
                // The threshold rises by 150 per module, e.g. the fourth (i = 3) needs 450. The
                // first is always unlocked.
                if (Globals.PlayerBinary.ArcadeHiscore >= i * 150)
                {
                    TextsRequirements[i].text = "";
                    ModuleButton[i].GetComponentsInChildren<Image>()[1].sprite = GameManager.Instance.ModuleSprites[i];
                    ModuleButton[i].GetComponent<Button>().enabled = true;
                }
                else
                {
                    ModuleButton[i].GetComponentsInChildren<Image>()[1].sprite = GameManager.Instance.ModuleSpritesDisabled[i];
                    TextsRequirements[i].text = GUITranslator.Instance.GetLocalisedText("_ReachArcadeScoreToUnlock") + ": " + (i * 150);
                    ModuleButton[i].GetComponent<Button>().enabled = false;
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ChooseModule(int module)
    {
        GameManager.Instance.PlaySFX(GameManager.Instance.SFXClick);
        // An empty slot (below 1) takes the chosen module, and choosing the slot's current module
        // clears it to 0. If the slot holds a different module, nothing changes.
        if (Globals.Players[Globals.ConfigurePlayerIndex].Modules[ModulIndex] < 1 && Globals.Players[Globals.ConfigurePlayerIndex].Modules[ModulIndex] != module)
        {
            Globals.Players[Globals.ConfigurePlayerIndex].Modules[ModulIndex] = module;
            Globals.ShipSettingsPanel.GetComponent<AbiliesSettingsGui>().SetModule(module);
        } else if (Globals.Players[Globals.ConfigurePlayerIndex].Modules[ModulIndex] == module)
        {
            Globals.Players[Globals.ConfigurePlayerIndex].Modules[ModulIndex] = 0;
            Globals.ShipSettingsPanel.GetComponent<AbiliesSettingsGui>().SetModule(0);
        }

        Globals.AvailableModulesPanel.SetActive(false);
        Globals.ShipSettingsPanel.SetActive(true);
        Globals.SetGUI(Globals.ShipSettingsPanel);
        AchievmentsTrophiesHelper.CheckUnlock(false, false, true);
        GameManager.Instance.RefreshStartArcadeFromModulesButton(Globals.GameMode == GameManager.GameModes.Arcade);

        // Repeats the panel switch already done above.
        CloseModules();
    }

    public void CloseModules()
    {
        Globals.AvailableModulesPanel.SetActive(false);
        Globals.ShipSettingsPanel.SetActive(true);
        Globals.SetGUI(Globals.ShipSettingsPanel);
    }

    /// <summary>
    /// Only changes the buttons' look and enabled state; player data and unlock rules are
    /// untouched.
    /// </summary>
    public void Cheat()
    {
        for (int i = 0; i < this.ModuleButton.Length; i++)
        {
            ModuleButton[i].GetComponentsInChildren<Image>()[1].sprite = GameManager.Instance.ModuleSprites[i];
            ModuleButton[i].GetComponent<Button>().enabled = true;
            TextsRequirements[i].text = "";
        }
    }
}
