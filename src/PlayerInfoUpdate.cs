/*
 * Shows the first player's total play time as a running clock and shows or hides two extra-weapon
 * icons for the player at Globals.ConfigurePlayerIndex. Update rewrites the clock text every frame
 * from the stored PlayTime plus the time elapsed since a start or save moment. Refresh is not
 * called here, so the icons only change when other code calls it after ActionOne or ActionTwo
 * change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfoUpdate : MonoBehaviour
{
    public Text PlayerInfoPlayTimeText;

    public Image ExtraWeaponF2;
    public Image ExtraWeaponF3;

    private void Start()
    {

    }

    private void Update()
    {
        // The first frame that finds WasAlreadySaved false counts from PlayStartTime and sets the
        // flag, so every later frame counts from LastSaveTime instead.
        if (!Globals.WasAlreadySaved)
        {
            Globals.WasAlreadySaved = true;
            TimeSpan t = Globals.Players[0].PlayTime + (DateTime.Now - Globals.PlayStartTime);
            // The hours do not wrap at 24, so 25:10:00 of play shows as 25:10:00.
            PlayerInfoPlayTimeText.text = ((int)t.TotalHours).ToString("00") + t.ToString(@"\:mm\:ss");
        }
        else
        {
            TimeSpan t = Globals.Players[0].PlayTime + (DateTime.Now - Globals.LastSaveTime);
            PlayerInfoPlayTimeText.text = ((int)t.TotalHours).ToString("00") + t.ToString(@"\:mm\:ss");
        }
    }

    public void Refresh()
    {
        // A value below 1, including 0 or negatives, hides the icon. Otherwise the icon is shown
        // and gets sprite slot 0 for F2 or slot 1 for F3 from ShipPartViewer.
        if (Globals.Players[Globals.ConfigurePlayerIndex].ActionOne < 1)
        {
            ExtraWeaponF2.gameObject.SetActive(false);
        }
        else
        {
            ExtraWeaponF2.gameObject.SetActive(true);
            ExtraWeaponF2.sprite = ShipPartViewer.instance.GetOneWaySprite(0, Globals.ConfigurePlayerIndex);
        }
        if (Globals.Players[Globals.ConfigurePlayerIndex].ActionTwo < 1)
        {
            ExtraWeaponF3.gameObject.SetActive(false);
        }
        else
        {
            ExtraWeaponF3.gameObject.SetActive(true);
            ExtraWeaponF3.sprite = ShipPartViewer.instance.GetOneWaySprite(1, Globals.ConfigurePlayerIndex);
        }
    }
}
