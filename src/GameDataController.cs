/*
 * Drives a save/load slot picker: Init sets the mode, title and each button's label from the
 * stored slot data, and ChooseSlot then acts on the chosen slot in that mode. Init must run before
 * ChooseSlot, because it sets the mode flag.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameDataController : MonoBehaviour {

    /// <summary>
    /// Set by Init and read by ChooseSlot; false means save mode.
    /// </summary>
    private bool _isLoad;

    public List<Button> Buttons;
    public Text Title;

    // Use this for initialization
    void Start () {
	
	}

    public void Init(bool isLoad)
    {
        _isLoad = isLoad;
        if(isLoad)
        {
            Title.text = GUITranslator.Instance.GetLocalisedText("_ChooseSlotLoad");
        }else
        {
            Title.text = GUITranslator.Instance.GetLocalisedText("_ChooseSlotSave");
        }
        for (var i=0; i<Buttons.Count; ++i)
        {
            // Slots are numbered from 1, so button i shows slot i + 1; the first button shows slot
            // 1.
            string gameData = Globals.GetGameData(i + 1);
            string s;
            if (gameData == string.Empty)
            {
                s = (i + 1) + " " + GUITranslator.Instance.GetLocalisedText("_EmtySlot");
            }
            else
            {
                if (isLoad)
                    s = (i + 1) + " " + GUITranslator.Instance.GetLocalisedText("_Load") + "\n" + gameData;
                else
                    s = (i + 1) + " " + GUITranslator.Instance.GetLocalisedText("_Overwrite") + "\n" + gameData;
            }
            // Writes the label into the first Text found under the button.
            Buttons[i].GetComponentsInChildren<Text>()[0].text = (s);
            Buttons[i].enabled = true;
        }
    }

    public void ChooseSlot(int i)
    {
        // In save mode nothing is loaded, so ok stays true and the slot is accepted.
        bool ok = true;
        if (_isLoad)
            ok = Globals.LoadGame(Globals.DataPath + "/Players" + i +".sav", false);

        // ok is false only when a load failed, which leaves the panel open and the slot unchanged.
        if (ok)
        {
            Globals.Players[0].SaveGameSlot = i;
            Globals.GameDataPanel.SetActive(false);

            if (!_isLoad)
                GameManager.Instance.StartGame();
            else
                GameManager.Instance.ShowMap(false);
        }
    }

// Update is called once per frame
void Update () {
	
	}
}
