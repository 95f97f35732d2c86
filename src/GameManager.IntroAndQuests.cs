/*
 * Part of the GameManager that freezes gameplay objects, clears the first player's daily and
 * weekly quest counters by date, drives menu UI from a joystick, and runs the menu intro. The
 * joystick path moves the real mouse cursor and then raycasts the UI under it, so buttons,
 * toggles, input fields and sliders react as if they were clicked with a mouse. LateStart waits
 * for ShowIntro to finish. ShowIntro waits a set time and then sets up language, GUI, background,
 * environment, frame rate and menu music, with State set to Menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using Enviro;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Networking;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = System.Object;

#pragma warning disable 0109
public partial class GameManager : MonoBehaviour
{
    public enum States { None, Menu, Game, Hangar, Map, GameOver, CutScene, MenuGame, ShipSettings, ShipParts, Benchmark };
    public enum GameModes { Story, Arcade };
    public enum HangarMode { Parts, Weapons, Engines };
    [Serializable]
    public struct MaterialForQuality
    {
        public Material Material;
        public Color BaseColor;
        public float BaseSmoothness;
    }

    private bool _doPublish = true;

    /// <summary>
    /// Walks only the direct children of the GalaxySpawner instance and calls Freeze on every known
    /// controller type each child carries, so a child with several such components has each one
    /// frozen.
    /// </summary>
    private void FreezeGalaxySpawner()
    {
        foreach (Transform child in GalaxySpawner.Instance.transform)
        {
            if (child.GetComponent<EnemyController>() != null)
                child.GetComponent<EnemyController>().Freeze();


            if (child.GetComponent<SFB_DemoBomberBug>() != null)
                child.GetComponent<SFB_DemoBomberBug>().Freeze();

            if (child.GetComponent<BulletController>() != null)
                child.GetComponent<BulletController>().Freeze();

            if (child.GetComponent<AsteroidController>() != null)
                child.GetComponent<AsteroidController>().Freeze();

            if (child.GetComponent<ItemController>() != null)
                child.GetComponent<ItemController>().Freeze();

            if (child.GetComponent<RocketController>() != null)
                child.GetComponent<RocketController>().Freeze();
            if (child.GetComponent<SateliteController>() != null)
                child.GetComponent<SateliteController>().Freeze();
            if (child.GetComponent<SpacewormController>() != null)
                child.GetComponent<SpacewormController>().Freeze();

            if (child.GetComponent<TurretController>() != null)
                child.GetComponent<TurretController>().Freeze();
            if (child.GetComponent<WallController>() != null)
                child.GetComponent<WallController>().Freeze();
            // The landscape flag and the basis scroll speed are set inside the loop, so they
            // change only when the spawner has at least one child.
            if (CurrentLandscapeGO != null)
                Globals.FreezeLandscape = true;
            if (CurrentBasisGO != null && CurrentBasisGO.GetComponent<ScrollDownWardsY>() != null)
                CurrentBasisGO.GetComponent<ScrollDownWardsY>().Speed = 0;
        }
    }


    /// <summary>
    /// Clears counters only for Players[0], and only when the player list exists and is not empty;
    /// the daily and weekly checks run separately, so both can apply in one call.
    /// </summary>
    internal void ResetQuests(DateTime savedDate)
    {
        if (Globals.Players != null && Globals.Players.Count > 0)
        {
            // Example: a save from day 100 checked on day 101 of the same year clears the daily
            // counters; a save from the last day of the previous year also clears them through the
            // year comparison.
            if (savedDate.DayOfYear < DateTime.Now.DayOfYear || savedDate.Year < DateTime.Now.Year)
            {
                //Day
                Globals.Players[0].DayAsteroidsDestroyed = 0;
                Globals.Players[0].DayInsectoidsDestroyed = 0;
                Globals.Players[0].DayBugsDestroyed = 0;
                Globals.Players[0].DayPiratesDestroyed = 0;
                Globals.Players[0].DaySealifeDestroyed = 0;
                Globals.Players[0].DayBossesDestroyed = 0;

                //Day Tasks
                Globals.Players[0].DayCollectedEnergyItems = 0;
                Globals.Players[0].DayPassedAsteroids = 0;
                Globals.Players[0].DayPassedEnemyMines = 0;

                Globals.Players[0].MaxDayComboBullets = 0;
                Globals.Players[0].MaxDayComboDestroy = 0;
                Globals.Players[0].MaxDayComboPlayerWasNotHit = 0;
            }
            // Example: a save from eight days ago is older than now minus seven days and clears
            // the weekly counters; a save from six days ago keeps them.
            if (savedDate < DateTime.Now.AddDays(-7))
            {
                //Week
                Globals.Players[0].WeekAsteroidsDestroyed = 0;
                Globals.Players[0].WeekBossDestroyed1 = 0;
                Globals.Players[0].WeekBossDestroyed2 = 0;
                Globals.Players[0].WeekBossDestroyed3 = 0;
                Globals.Players[0].WeekCollectedMetal = 0;
                Globals.Players[0].WeekBoughtShipparts = 0;
            }

        }

    }

    private void ControlJoyStickMenu(bool isJoystickFired = false)
    {
        // Each axis value is scaled by 8, and both stick pairs add together; full right on both
        // sticks moves the cursor 16 pixels for that call.
        if (Joystick.current != null)
            Mouse.current.WarpCursorPosition(new Vector2(Mouse.current.position.x.value + Input.GetAxis("Horizontal") * 8 + Input.GetAxis("Horizontal2") * 8,
                                             Mouse.current.position.y.value + Input.GetAxis("Vertical") * 8 + Input.GetAxis("Vertical2") * 8));
        // The trigger counts as a click only while the left mouse button is not held.
        if (Input.GetButtonDown("Fire1") || (Joystick.current.trigger.IsPressed() && !Input.GetMouseButton(0)))
        {
            // A trigger press marks the single player's input as index 2; with zero or several
            // players, nothing is changed.
            if (Joystick.current.trigger.IsPressed())
                if (Globals.Players != null && Globals.Players.Count == 1)
                    if (Globals.Players[0] != null)
                        Globals.Players[0].InputIndex = 2;
            // Builds a pointer event at the current mouse position so the UI raycast finds what
            // lies under the warped cursor.
            PointerEventData p = new PointerEventData(EventSystem.current) { pointerId = -1 };
            p.position = Input.mousePosition;
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(p, raycastResults);
            // Results are checked in order; the first hit that matches a Button, Toggle,
            // InputField or Slider pattern is handled, then the method returns, and a hit that
            // matches nothing moves on to the next result.
            foreach (RaycastResult rr in raycastResults)
            {
                if (rr.gameObject != null)
                {
                    if (rr.gameObject.GetComponent<Button>() != null)
                    {
                        rr.gameObject.GetComponent<Button>().onClick.Invoke();
                        return;
                    }
                    if (rr.gameObject.GetComponent<Toggle>() != null)
                    {
                        rr.gameObject.GetComponent<Toggle>().isOn = !rr.gameObject.GetComponent<Toggle>().isOn;
                        return;
                    }
                    // The raycast often hits a toggle's child graphic, so the parent and then the
                    // grandparent are checked for the Toggle.
                    if (rr.gameObject.transform.parent != null)
                        if (rr.gameObject.transform.parent.GetComponent<Toggle>() != null)
                        {
                            rr.gameObject.transform.parent.GetComponent<Toggle>().isOn = !rr.gameObject.transform.parent.GetComponent<Toggle>().isOn;
                            return;
                        }

                    if (rr.gameObject.transform.parent != null && rr.gameObject.transform.parent.parent != null)
                        if (rr.gameObject.transform.parent.parent.GetComponent<Toggle>() != null)
                        {
                            rr.gameObject.transform.parent.parent.GetComponent<Toggle>().isOn = !rr.gameObject.transform.parent.parent.GetComponent<Toggle>().isOn;
                            return;
                        }
                    if (rr.gameObject.transform.parent != null)
                        if (rr.gameObject.transform.parent.GetComponent<InputField>() != null)
                        {
                            // Selects the field and opens the on-screen keyboard with empty
                            // starting text.
                            rr.gameObject.transform.parent.GetComponent<InputField>().Select();
                            TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default);
                            return;
                        }

                    // A slider is matched only through the hit object's grandparent, as a hit on a
                    // child two levels below the slider.
                    if (rr.gameObject.transform.parent != null && rr.gameObject.transform.parent.parent != null)
                        if (rr.gameObject.transform.parent.parent.GetComponent<Slider>() != null)
                        {
                            Slider _slider = rr.gameObject.transform.parent.parent.GetComponent<Slider>();

                            var stepSize = 1;
                            if (_slider.wholeNumbers)
                            {
                                // Example: with whole numbers from 0 to 10, stepSize is 11.
                                stepSize = (int)_slider.maxValue - (int)_slider.minValue + 1;
                            }

                            float width = _slider.GetComponent<RectTransform>().rect.width;
                            float stepWidth = width / stepSize;



                            // The value is set from the cursor x mapped across the slider's rect
                            // into its min/max range; stepWidth above is computed but not used here.
                            RectTransform sliderRect = _slider.GetComponent<RectTransform>();
                            Vector2 localPoint;
                            // A null camera is passed when the hit module has no event camera.
                            RectTransformUtility.ScreenPointToLocalPointInRectangle(sliderRect, Mouse.current.position.value, rr.module != null ? rr.module.eventCamera : null, out localPoint);
                            // Example: rect from -100 to 100 and cursor at local x 50 give 0.75;
                            // with range 0 to 10, that sets 7.5, which a whole-number slider
                            // rounds.
                            _slider.value = Mathf.Lerp(_slider.minValue, _slider.maxValue, Mathf.InverseLerp(sliderRect.rect.xMin, sliderRect.rect.xMax, localPoint.x));
                            _slider.OnPointerDown(new PointerEventData(EventSystem.current) { position = Mouse.current.position.value, clickCount = 1 });
                            return;
                        }

                }
            }
        }
    }
    private bool[] SpeechPlayed = new bool[100];

    #region Dreamlo

    string dreamloWebserviceURL = "https://www.dreamlo.com/lb/";

    #endregion
    /// <summary>
    /// Enviro audio is disabled before the wait; every later step runs only after waitTime seconds
    /// have passed.
    /// </summary>
    internal IEnumerator ShowIntro(float waitTime)
    {
        if (EnviroManager.instance != null)
            EnviroManager.instance.Audio.Disable();
        yield return new WaitForSeconds(waitTime);


        // The language check runs before TranslateGui so the menu texts use the saved language.
        GUITranslator.Instance.CheckLanguageAndCode(Globals.PlayerBinary.Language);
        CheckContinue();
        _updateRunning = true;

        BenchmarkManager.Instance.gameObject.SetActive(false);

        MenuSwitch = 0;
        TranslateGui(true);
        TextVersion.text = "v" + Application.version;


        State = States.Menu;


        // The start panel and hint finger coroutines are started and not waited for, so the
        // remaining setup runs in the same frame.
        StartCoroutine(ShowStartPanel());
        SwitchBackground(null, null, true);
        StartCoroutine(ShowHintFinger(ConfigButton.gameObject, _textConfigureHere));
        SetGlobalOptionsAndHDR();

        GameManager.Instance.SetEnviro(true, GameManager.Instance.EnviroClearSky, Enviro.EnviroEnvironment.Seasons.Summer, 8, 0.2f,0.2f,0.1f );

        RearrangeGui();

        // The option value is converted to Int16 before use; a value outside that range throws,
        // and the rest of the intro does not run.
        Application.targetFrameRate = (int)Convert.ToInt16(GameOptions.Instance.GetOptionValueByName("TargetFPS"));
        MusicPlayerManager.instance.EnableMusic(true);
        MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.MusicMenu, false);
    }

    /// <summary>
    /// Started by Start and QuitStartConfig: runs the intro, which waits and then shows the menu.
    /// </summary>
    internal IEnumerator LateStart(float waitTime)
    {
        // Yielding the started coroutine makes LateStart finish only when ShowIntro has completed.
        yield return StartCoroutine(ShowIntro(waitTime));
    }

    int _gimmick3 = 1;
    int _numberOfUpdatesToRunXFunction = 15;
    bool _quotationHint = true;



}
