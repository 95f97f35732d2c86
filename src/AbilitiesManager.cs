/*
 * Fills the base-building panel for the first player only (Players[0]) each time Init is called.
 * Four buildings each show a repair offer at level 0, an improve offer at level 1, or a finished
 * state with a disabled button above level 1. FillCost writes a localised cost list and colours it
 * white when the player holds enough metal, plasma and admantium, or red otherwise. The last block
 * reports escape rocket progress out of 14 parts and decides whether its button can be pressed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AbilitiesManager : MonoBehaviour
{
    public Text TxtCostHangar;
    public Text TxtCostLab;
    public Text TxtCostFactory;
    public Text TxtCostLanding;
    public Text TxtCostRocket;

    public Text TxtStatusHangar;
    public Text TxtStatusLab;
    public Text TxtStatusFactory;
    public Text TxtStatusLanding;
    public Text TxtStatusRocket;

    public Text BtnHangar;
    public Text BtnLab;
    public Text BtnFactory;
    public Text BtnLanding;
    public Text BtnRocket;

    private void Start()
    {

    }

    private void Update()
    {

    }

    /// <summary>
    /// Only nonzero costs get a line, each ending in a newline. For example, (20, 5, 0) gives a
    /// metal line and a plasma line but no admantium line. The colour check compares all three
    /// resources even when a cost is 0.
    /// </summary>
    private void FillCost(Text text, int costMetal, int costPlasma, int costAdmantium)
    {
        // costs
        if (Globals.Players[0].Admantium >= costAdmantium && Globals.Players[0].Metal >= costMetal && Globals.Players[0].Plasma >= costPlasma)
        {
            text.color = Color.white;
        }
        else
        {
            text.color = Color.red;
        }

        text.text = GUITranslator.Instance.GetLocalisedText("_Cost") + " ";
        if (costMetal > 0)
        {
            text.text += costMetal + " " + GUITranslator.Instance.GetLocalisedText("_Metal") + "\n";
        }
        if (costPlasma > 0)
        {
            text.text += costPlasma + " " + GUITranslator.Instance.GetLocalisedText("_Plasma") + "\n";
        }
        if (costAdmantium > 0)
        {
            text.text += costAdmantium + " " + GUITranslator.Instance.GetLocalisedText("_Admantium") + "\n";
        }
    }

    /// <summary>
    /// The Lab text fields display the weapons factory (LevelWeapons), and the Factory fields
    /// display the research laboratory (LevelEnhanceparts).
    /// </summary>
    internal void Init()
    {
        // Landing platform
        if (Globals.Players[0].LevelLandplat == 0)
        {
            // repair the landplat
            FillCost(TxtCostLanding, 20, 5, 0);

            TxtStatusLanding.text = GUITranslator.Instance.GetLocalisedText("_StatusOffline") + "\n";
            BtnLanding.text = GUITranslator.Instance.GetLocalisedText("_RepairLandingPlatform");
        }
        else if (Globals.Players[0].LevelLandplat == 1)
        {
            // improve the landplat
            FillCost(TxtCostLanding, 50, 15, 2);

            TxtStatusLanding.text = GUITranslator.Instance.GetLocalisedText("_StatusOnline") + "\n";
            BtnLanding.text = GUITranslator.Instance.GetLocalisedText("_ImproveLandingPlatform");
        }
        else
        {
            // max level reached
            TxtCostLanding.text = "";
            TxtStatusLanding.text = "";
            // At max level, the Button on the label's parent object is disabled, and the cost and
            // status texts are cleared.
            BtnLanding.transform.parent.GetComponent<Button>().enabled = false;
            BtnLanding.text = GUITranslator.Instance.GetLocalisedText("_StatusImproved");
        }

        // Hangar
        if (Globals.Players[0].LevelHangar == 0)
        {
            // repair the hangar
            FillCost(TxtCostHangar, 10, 20, 1);

            TxtStatusHangar.text = GUITranslator.Instance.GetLocalisedText("_StatusOffline") + "\n";
            BtnHangar.text = GUITranslator.Instance.GetLocalisedText("_RepairHangar");
        }
        else if (Globals.Players[0].LevelHangar == 1)
        {
            // improve the hangar
            FillCost(TxtCostHangar, 20, 50, 2);

            TxtStatusHangar.text = GUITranslator.Instance.GetLocalisedText("_StatusOnline") + "\n";
            BtnHangar.text = GUITranslator.Instance.GetLocalisedText("_ImproveHangar");
        }
        else
        {
            // max level reached
            TxtCostHangar.text = "";
            TxtStatusHangar.text = "";
            BtnHangar.transform.parent.GetComponent<Button>().enabled = false;
            BtnHangar.text = GUITranslator.Instance.GetLocalisedText("_StatusImproved");
        }

        // Weapons factory
        if (Globals.Players[0].LevelWeapons == 0)
        {
            // repair the factory
            FillCost(TxtCostLab, 16, 16, 2);

            TxtStatusLab.text = GUITranslator.Instance.GetLocalisedText("_StatusOffline") + "\n";
            BtnLab.text = GUITranslator.Instance.GetLocalisedText("_RepairFactory");
        }
        else if (Globals.Players[0].LevelWeapons == 1)
        {
            // improve the factory
            FillCost(TxtCostLab, 32, 32, 5);

            TxtStatusLab.text = GUITranslator.Instance.GetLocalisedText("_StatusOnline") + "\n";
            BtnLab.text = GUITranslator.Instance.GetLocalisedText("_ImproveFactory");
        }
        else
        {
            // max level reached
            TxtCostLab.text = "";
            TxtStatusLab.text = "";
            BtnLab.transform.parent.GetComponent<Button>().enabled = false;
            BtnLab.text = GUITranslator.Instance.GetLocalisedText("_StatusImproved");
        }
        // Research laboratory
        if (Globals.Players[0].LevelEnhanceparts == 0)
        {
            // repair the laboratory
            FillCost(TxtCostFactory, 8, 8, 16);
            TxtStatusFactory.text = GUITranslator.Instance.GetLocalisedText("_StatusOffline") + "\n";
            BtnFactory.text = GUITranslator.Instance.GetLocalisedText("_RepairLaboratory");
        }
        else if (Globals.Players[0].LevelEnhanceparts == 1)
        {
            // improve the laboratory
            FillCost(TxtCostFactory, 20, 20, 32);
            TxtStatusFactory.text = GUITranslator.Instance.GetLocalisedText("_StatusOnline") + "\n";
            BtnFactory.text = GUITranslator.Instance.GetLocalisedText("_ImproveLaboratory");
        }
        else
        {
            // max level reached
            TxtCostFactory.text = "";
            TxtStatusFactory.text = "";
            BtnFactory.transform.parent.GetComponent<Button>().enabled = false;
            BtnFactory.text = GUITranslator.Instance.GetLocalisedText("_StatusImproved");
        }
        // Spaceship parts
        if (Globals.Players[0].Planets.Where(x => x.HasCollectedSpecial).Count() > Globals.Players[0].BuildRocketParts && Globals.Players[0].BuildRocketParts < 16)
        {
            // not enough parts built to seupply energy for a rocket start, find all parts first
            TxtCostRocket.text = GUITranslator.Instance.GetLocalisedText("_RocketPartBuilt") + " " + Globals.Players[0].BuildRocketParts + "/14";
            TxtStatusRocket.text = GUITranslator.Instance.GetLocalisedText("_BuildEscapeRocket");
            BtnRocket.text = GUITranslator.Instance.GetLocalisedText("_BuildEscapeRocket");
            BtnRocket.transform.parent.GetComponent<Button>().enabled = true;
            return;
        }

        // Reached only when the collected count does not exceed the built count, or when 16 or
        // more parts are built. Exactly 14 built parts enables take-off.
        if (Globals.Players[0].BuildRocketParts == 14)
        {
            // all 14 rocket parts collected, enough to supply energy for a rocket start, can go home with the escape rocket
            TxtCostRocket.text = "";
            BtnRocket.transform.parent.GetComponent<Button>().enabled = true;
            TxtStatusRocket.text = GUITranslator.Instance.GetLocalisedText("_ReadyForTakeOff");
            BtnRocket.text = GUITranslator.Instance.GetLocalisedText("_ClickToEvade");
            return;
        }

        // not found enough parts to build the rocket, find some in the planets with the special scanner
        TxtCostRocket.text = GUITranslator.Instance.GetLocalisedText("_RocketPartBuilt") + " " + Globals.Players[0].BuildRocketParts + "/14";
        TxtStatusRocket.text = GUITranslator.Instance.GetLocalisedText("_CollectMoreRocketParts");
        BtnRocket.transform.parent.GetComponent<Button>().enabled = false;
        BtnRocket.text = GUITranslator.Instance.GetLocalisedText("_CollectMoreRocketParts");
    }
}
