// What the menu scene holds for save games and the options window: the save-slot buttons of
// GameDataPanel, and the options window's key bindings, waiting prompt, error line, its apply,
// cancel and reset buttons, and the quality dropdown's hook to the preset.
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
        // Key bindings of the F2/F3 special actions: the key button carries the option's name.
        foreach (var (name, key) in new[] { ("KeySpecial1", "F2"), ("KeySpecial2", "F3") })
        {
            var item = Obj(name + "Option", form, typeof(OptionItem)).GetComponent<OptionItem>();
            (item.type1, item.defaultValue) = (OptionType.Input, key);
            var button = Btn(item.transform, name, "", null, 0);
            button.onClick.AddListener(() => options.SetAwaitingInputKey(name, button.gameObject));
            item.inputKeyButton1 = button.gameObject.AddComponent<InputKeyButton>();
            (item.inputKeyButton1.button, item.inputKeyButton1.description, item.inputKeyButton1.shownKey) =
                (button, Label(button.transform, "Description", "_" + name), Label(button.transform, "ShownKey", key));
        }
        var waiting = Obj("AwaitingWindow", win, typeof(Image));
        Set(options, "AwaitingWindow", waiting);
        Set(options, "WaitKeyMsg", Label(waiting.transform, "WaitKeyMsg", ""));
        var error = Label(win, "ErrorMsg", "");
        error.gameObject.SetActive(false);
        Set(options, "errorMsg", error);
        Btn(win, "ApplyButton", "_Apply", options.ApplySaveAndHideWinow);
        Btn(win, "CancelButton", "_Cancel", options.CancelAndHide);
        Btn(win, "ResetButton", "_Reset", options.ResetOptions);
        var quality = form.Find("GlobalQualityOption/GlobalQuality").GetComponent<Dropdown>();
        quality.onValueChanged.AddListener(_ => options.SetQualityDropDown(quality));
    }
}
