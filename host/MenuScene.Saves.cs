// What the menu scene holds for save games and the options window: the save-slot buttons of
// GameDataPanel, and the options window's waiting prompt, error line, its apply, cancel and reset
// buttons, and the quality dropdown's hook to the preset.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void SavesScene(GameManager gm)
    {
        var slots = Panel("GameDataPanel");
        var data = slots.GetComponent<GameDataController>();
        data.Title = Label(slots, "Title", "");
        data.Buttons = Enumerable.Range(1, 4).Select(i => Btn(slots, "Slot" + i, "", () => data.ChooseSlot(i))).ToList();
        gm.ContinueButton.onClick.AddListener(gm.Continue);
        gm.LoadGameButton.onClick.AddListener(gm.ShowGameDatas);

        var options = GameObject.Find("GameOptions").GetComponent<GameOptions>();
        var win = GameObject.Find("OptionsWindow").transform;
        var form = win.Find("OptionsForm");
        var waiting = Obj("AwaitingWindow", win, typeof(Image));
        Set(options, "AwaitingWindow", waiting);
        Set(options, "WaitKeyMsg", Label(waiting.transform, "WaitKeyMsg", ""));
        var error = Label(win, "ErrorMsg", "");
        error.gameObject.SetActive(false);
        Set(options, "errorMsg", error);
        // Closing the window also hides its form 0, the language chooser that opening it shows.
        Btn(win, "ApplyButton", "_Apply", () => { options.ApplySaveAndHideWinow(); options.HideOptionForms(); });
        Btn(win, "CancelButton", "_Cancel", () => { options.CancelAndHide(); options.HideOptionForms(); });
        Btn(win, "ResetButton", "_Reset", options.ResetOptions);
        var quality = form.Find("GlobalQualityOption/GlobalQuality").GetComponent<Dropdown>();
        quality.onValueChanged.AddListener(_ => options.SetQualityDropDown(quality));
    }
}
