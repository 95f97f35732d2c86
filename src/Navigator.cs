/*
 * Drives the mission map: it builds one UI button per planet child of MapGO and keeps the selected
 * planet in CurrentGO. It mirrors each planet's unlock and completion state from
 * Globals.Players[0].Planets into the buttons, markers, info panel and the focus and forbidden
 * cubes. Init and RefreshAll rebuild the map state, while NextAbove, NextBelow, Move and
 * ClickMissionButton change Globals.LevelIndex or CurrentGO and then call RefreshInfo, which calls
 * RearrangeButton and RefreshCursor. Update moves the layer highlight when the selection changes,
 * and StartNewLevel hands the chosen planet to GameManager.StartLevel. Planet data is looked up by
 * a child's sibling index, so MapGO's child order must match the Planets list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Navigator : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the first Navigator; any later instance destroys its own GameObject.
    /// </summary>
    public static Navigator Instance;
    /// <summary>
    /// Planet GameObject currently selected on the map; RefreshInfo uses its sibling index to find
    /// its entry in Planets.
    /// </summary>
    public GameObject CurrentGO;
    /// <summary>
    /// The last CurrentGO that Update put on the highlight layer; comparing against it detects a
    /// new selection.
    /// </summary>
    public GameObject LastCurrentGO;
    /// <summary>
    /// Selection saved by ClickMissionButton before it moves CurrentGO.
    /// </summary>
    public GameObject ClickedCurrentGO;
    public GameObject MapGO;
    public GameObject FokusCube;
    public GameObject PlaneQuotation;
    public GameObject LandscapeParentGO;

    public GameObject EffectsGo;

    public GameObject MenuButton;
    public GameObject PlaneInfo;
    public GameObject PlaneUnknown;
    public GameObject ForbiddenCube;

    public Text CurrentName;
    public Text CurrentDifficulty; //Short version
    public Text Description; //Description of the hint

    public Text TextHiScore;
    public Text LastMission;
    public Text Difficulty; //Details
    public Text LootFactor;
    public Toggle HasFinished;
    public Toggle HasCollectedKey;
    public Toggle HasCollectedSpecial;
    public Toggle ToggleHasLastMission;
    public Sprite SpriteAllSucceeded;
    public Sprite SpriteSucceeded;
    public Sprite SpriteFreeToPlay;
    public Sprite SpriteLocked;
    public Sprite SpriteFailed;
    public Sprite SpriteEmpty;

    /// <summary>
    /// One button per planet child of MapGO, in child order, so the list index doubles as the
    /// planet and level index.
    /// </summary>
    readonly List<GameObject> MissionButtons = new List<GameObject>();
    public Material VerbinderAktiv;
    public Material VerbinderBekannt;

    /// <summary>
    /// True on the map view and false on the detail view; flipped by SwitchView and checked when
    /// deciding whether GalaxyMarkers and ForbiddenCube show.
    /// </summary>
    public bool IsCamInOverview;

    public Image SwitchImage;
    public Sprite ZoomIn;
    public Sprite ZoomOut;

    public float PlusX;
    public float PlusY;
    public float PlusZ;
    /// <summary>
    /// Copied from the selected PlanetInfo in RefreshInfo.
    /// </summary>
    public int CamDist;
    /// <summary>
    /// -1 means RearrangeButton has not run yet, which forces it to compute the visible button
    /// window.
    /// </summary>
    int _oldbtnMin = -1;
    /// <summary>
    /// Index of the first of the twelve mission buttons shown in the scrolling list.
    /// </summary>
    int _btnMin;
    /// <summary>
    /// Set by the first non-menu StartNewLevel; after that, later calls advance LevelIndex unless
    /// Globals says it already advanced this turn.
    /// </summary>
    bool initial;

    /// <summary>
    /// Seconds accumulated in Update; nothing in this class resets it.
    /// </summary>
    public float LastOverTime;

    /// <summary>
    /// Index of the previous button click; together with _lastClickTime it detects a double click.
    /// </summary>
    public float LastClickIndex;

    public DateTime _lastClickTime;

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
            Destroy(gameObject);
    }

    void Start()
    {
    }

    public void Init()
    {
        // Navigator
        try
        {
            // Init assumes the map view; SwitchView calls it only after switching back to the map.
            IsCamInOverview = true;
            // Buttons are created only on the first Init; later calls, such as from SwitchView,
            // refresh the existing ones.
            var needsButton = MissionButtons.Count == 0;
            // The last four children of MapGO are skipped, and only children carrying a PlanetInfo
            // count as planets.
            for (int i = 0; i < MapGO.transform.childCount - 4; i++)
            {
                Transform missionTransform = MapGO.transform.GetChild(i);
                PlanetInfo planetInfo = missionTransform.GetComponent<PlanetInfo>();
                if (planetInfo != null)
                {
                    // RefreshMissionButton indexes MissionButtons by child index i, which only
                    // lines up while every earlier child has a PlanetInfo.
                    if (needsButton)
                        CreateMissionButton(i, planetInfo);
                    else
                        RefreshMissionButton(i);


                    // Reuses a marker found by name from an earlier Init; otherwise it spawns one
                    // from PlaneQuotation, parented to the planet. The name is set so the next
                    // Find succeeds.
                    var galaxyMarker = missionTransform.transform.Find("GalaxyMarker")?.gameObject;
                    if (galaxyMarker == null)
                        galaxyMarker = Instantiate(PlaneQuotation, missionTransform.transform.position,
                            Quaternion.Euler(90f, 90f, -90f),
                            missionTransform.transform);
                    galaxyMarker.name = "GalaxyMarker";

                    // A marker shows only for planets that are unlocked and below
                    // Globals.LevelMax.
                    galaxyMarker.SetActive(Globals.Players[0].Planets[i].IsFreeToPlay && i < Globals.LevelMax);

                    galaxyMarker.GetComponent<GalaxyMarker>().Init(missionTransform.GetSiblingIndex());


                    SphereCollider sc = missionTransform.gameObject.AddComponent<SphereCollider>();
                    sc.isTrigger = true;
                    sc.radius = 3f;

                    // Each qualifying planet overwrites CurrentGO, so the selection ends on the
                    // last unlocked planet below LevelMax; the index guard avoids reading past the
                    // Planets list.
                    int index = MapGO.transform.GetChild(i).transform.GetSiblingIndex();
                    if (index < Globals.Players[0].Planets.Count &&
                        Globals.Players[0].Planets[index].IsFreeToPlay && i < Globals.LevelMax)
                        CurrentGO = MapGO.transform.GetChild(i).gameObject;
                }

                // Falls back to the first child while nothing has qualified yet; a later
                // qualifying planet still replaces it.
                if (CurrentGO == null) CurrentGO = MapGO.transform.GetChild(0).gameObject;
            }

            // RefreshInfo places the cursor and info panel for the chosen planet before RefreshAll
            // re-focuses it and refreshes the markers.
            RefreshInfo();
            Instance.RefreshAll();

            // Shows the seventh child of the selected planet's marker; RefreshInfo later limits
            // this to the planet at Globals.LevelIndex.
            if (CurrentGO.GetComponentInChildren<GalaxyMarker>() != null &&
                CurrentGO.GetComponentInChildren<GalaxyMarker>().transform.childCount > 6)
                CurrentGO.GetComponentInChildren<GalaxyMarker>().transform.GetChild(6).gameObject
                    .SetActive(true);
        }
        catch (Exception ex)
        {
            // Errors are logged and not rethrown, so a failure here leaves the map partly built.
            if (Globals.Players == null) Debug.LogError("Error in Navigator Players null");
            if (MapGO == null) Debug.LogError("Error in Navigator Players null");
            if (Globals.Players != null && Globals.Players.Count == 0) Debug.LogError("Error in Navigator Players 0");
            Debug.LogError("Error in Navigator Init: " + ex);
        }
    }

    /// <summary>
    /// Updates one button's icons from the saved planet state. Image and Text slots are positions
    /// in GetComponentsInChildren order, so the button prefab must keep its hierarchy: slot 2 shows
    /// the overall state, and slots 3 to 6 show the finish, key, special and last-mission results.
    /// </summary>
    void RefreshMissionButton(int index)
    {
        var button = MissionButtons[index];

        //Set State
        if (Globals.Players[0].Planets[index].HasFinished)
        {
            // The overall icon becomes SpriteAllSucceeded only when key, special and last mission
            // are all done; a finished planet missing any of them shows SpriteFreeToPlay.
            if (Globals.Players[0].Planets[index].HasCollectedSpecial &&
                Globals.Players[0].Planets[index].HasLastMission &&
                Globals.Players[0].Planets[index].HasCollectedKey)
                button.GetComponentsInChildren<Image>()[2].sprite = SpriteAllSucceeded;
            else
                button.GetComponentsInChildren<Image>()[2].sprite = SpriteFreeToPlay;

            // Slot 3 reflects finishing itself, so it is always a success in this branch.
            button.GetComponentsInChildren<Image>()[3].sprite = SpriteSucceeded;
            if (Globals.Players[0].Planets[index].HasCollectedKey)
                button.GetComponentsInChildren<Image>()[4].sprite = SpriteSucceeded;
            else
                button.GetComponentsInChildren<Image>()[4].sprite = SpriteFailed;
            if (Globals.Players[0].Planets[index].HasCollectedSpecial)
                button.GetComponentsInChildren<Image>()[5].sprite = SpriteSucceeded;
            else
                button.GetComponentsInChildren<Image>()[5].sprite = SpriteFailed;
            if (Globals.Players[0].Planets[index].HasLastMission)
                button.GetComponentsInChildren<Image>()[6].sprite = SpriteSucceeded;
            else
                button.GetComponentsInChildren<Image>()[6].sprite = SpriteFailed;
        }
        else if (Globals.Players[0].Planets[index].IsFreeToPlay && index < Globals.LevelMax)
        {
            button.GetComponentsInChildren<Image>()[2].sprite = SpriteFreeToPlay;
        }
        else
        {
            button.GetComponentsInChildren<Image>()[2].sprite = SpriteLocked;
        }

        // The second Text shows only on an unlocked, unfinished planet below LevelMax that has
        // never scored, e.g. Hiscore 0 and HasFinished false.
        button.GetComponentsInChildren<Text>()[1].enabled = Globals.Players[0].Planets[index].IsFreeToPlay &&
                                                            index < Globals.LevelMax &&
                                                            !Globals.Players[0].Planets[index].HasFinished &&
                                                            Globals.Players[0].Planets[index].Hiscore == 0;

        // Refreshing the info here also re-lays out the button list through RearrangeButton.
        RefreshInfo();
    }

    /// <summary>
    /// Builds the button for planet index and appends it, so calls must come in ascending index
    /// order for the list position to equal the index.
    /// </summary>
    private void CreateMissionButton(int index, PlanetInfo planetInfo)
    {
        var newButton = Instantiate(MenuButton, Globals.OverviewMapPanel.transform);
        // The label is the GameObject name up to the first ';'. A name without ';' makes IndexOf
        // return -1 and Substring throw, which Init's catch logs.
        newButton.GetComponentInChildren<Text>().text =
            planetInfo.name.Substring(0, planetInfo.name.IndexOf(";"));
        // Initial row is 48 pixels per index below y -80, e.g. index 3 gives y -224;
        // RearrangeButton later repositions it.
        newButton.GetComponentInChildren<RectTransform>()
            .anchoredPosition = new Vector2(120, -80 - index * 48);
        var button = newButton.GetComponent<Button>();
        // The lambda captures this call's index parameter, so each button reports its own planet.
        button.onClick.AddListener(() => { ClickMissionButton(index); });

        MissionButtons.Add(newButton);
        RefreshMissionButton(index);
    }


    public void RefreshAll()
    {
        //Navigator
        try
        {
            //Focus last planet
            FocusLastMission();
            RefreshCursor();

            //Refresh Markers
            foreach (Transform transform in MapGO.transform)
            {
                // Markers are re-initialized with the planet's sibling index only when that index
                // has a Planets entry.
                if (transform.GetComponentInChildren<GalaxyMarker>() != null &&
                    transform.GetSiblingIndex() < Globals.Players[0].Planets.Count)
                    transform.GetComponentInChildren<GalaxyMarker>().Init(transform.GetSiblingIndex());

                //Refr Blinking
                if (transform.GetComponent<PlanetInfo>() != null &&
                    transform.transform.GetSiblingIndex() < Globals.Players[0].Planets.Count)
                {
                    if (!Globals.Players[0].Planets[transform.transform.GetSiblingIndex()].HasFinished &&
                        Globals.Players[0].Planets[transform.transform.GetSiblingIndex()].IsFreeToPlay)
                        transform.GetComponent<PlanetInfo>().Blink(16f);

                    // Looks for the connector first as a direct child named Verbinder, then as any
                    // transform tagged Verbinder, including the planet itself.
                    var verbinder = transform.transform.Find("Verbinder");
                    if (verbinder == null)
                        verbinder = transform.GetComponentsInChildren<Transform>().FirstOrDefault(r => r.tag == "Verbinder");
                    if (verbinder != null)
                    {
                        if (Globals.Players[0].Planets[transform.transform.GetSiblingIndex()].IsFreeToPlay ||
                            Globals.Players[0].Planets[transform.transform.GetSiblingIndex()].HasFinished)
                            verbinder.gameObject.SetActive(true);
                        else
                            verbinder.gameObject.SetActive(false);

                        // This call sets the state the connector ends with: it stays visible only
                        // while the planet is unlocked.
                        verbinder.gameObject.SetActive(Globals.Players[0]
                            .Planets[transform.transform.GetSiblingIndex()].IsFreeToPlay);
                    }
                }
            }

            RefreshInfo();
        }
        catch (Exception ex)
        {
            Debug.LogError("Error in Navigator Init: " + ex);
        }
    }


    /// <summary>
    /// Selects the last planet in child order that is unlocked and below LevelMax, calling
    /// RefreshInfo for each candidate along the way; if none qualifies, CurrentGO is left
    /// unchanged.
    /// </summary>
    void FocusLastMission()
    {
        foreach (Transform transform in MapGO.transform)
            if (transform.GetComponent<PlanetInfo>() != null && Globals.Players != null && Globals.Players.Count > 0 &&
                Globals.Players[0].Planets.Count > transform.transform.GetSiblingIndex() &&
                Globals.Players[0].Planets[transform.transform.GetSiblingIndex()].IsFreeToPlay &&
                transform.transform.GetSiblingIndex() < Globals.LevelMax)
            {
                CurrentGO = transform.gameObject;

                RefreshInfo();
            }
    }

    /// <summary>
    /// Gives FokusCube a PlanetInfo if it lacks one, so the Blink calls below find a component. It
    /// then calls Blink(16) on the selected planet and the cube while that planet is unlocked but
    /// unfinished, and Blink(0) on the cube otherwise.
    /// </summary>
    void RefreshCursor()
    {
        try
        {
            if (FokusCube.GetComponent<PlanetInfo>() == null)
                FokusCube
                    .AddComponent<PlanetInfo>();
            int index = CurrentGO.transform.GetSiblingIndex();
            if (CurrentGO != null && index < Globals.Players[0].Planets.Count)
            {
                if (!Globals.Players[0].Planets[index].HasFinished &&
                    Globals.Players[0].Planets[index].IsFreeToPlay)
                {
                    CurrentGO.GetComponentInChildren<PlanetInfo>().Blink(16f);
                    FokusCube.GetComponent<PlanetInfo>().Blink(16f);
                }
                else
                {
                    FokusCube.GetComponent<PlanetInfo>().Blink(0);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Error in RefreshCursor Init: " + ex);
        }
    }


    /// <summary>
    /// Decrements Globals.LevelIndex, stopping at 0, and selects the MapGO child at that index;
    /// sourceGO is not used. Passing true makes RearrangeButton recompute the visible window.
    /// </summary>
    public GameObject NextAbove(GameObject sourceGO)
    {
        if (Globals.LevelIndex > 0) Globals.LevelIndex--;
        CurrentGO = MapGO.transform.GetChild(Globals.LevelIndex).gameObject;
        RefreshInfo(true);
        return CurrentGO;
    }

    public GameObject NextBelow(GameObject sourceGO)
    {
        // The upper bound is childCount - 6, e.g. 30 children allow LevelIndex up to 24.
        if (Globals.LevelIndex < MapGO.transform.childCount - 6)
            Globals.LevelIndex++;

        CurrentGO = MapGO.transform.GetChild(Globals.LevelIndex).gameObject;
        RefreshInfo(true);
        return CurrentGO;
    }

    public void Move(UnityEngine.InputSystem.InputValue value)
    {
        // Horizontal input is checked first, so a diagonal moves by its x sign; left or up selects
        // the previous level, and right or down selects the next.
        Vector2 vector = value.Get<Vector2>();
        if (vector.x < 0f)
        {
            CurrentGO = NextAbove(CurrentGO);
        }
        else if (vector.x > 0f)
        {
            CurrentGO = NextBelow(CurrentGO);
        }
        else if (vector.y < 0f)
        {
            CurrentGO = NextBelow(CurrentGO);
        }
        else if (vector.y > 0f)
        {
            CurrentGO = NextAbove(CurrentGO);
        }
    }

    void Update()
    {
        // Runs only when the selection changed: the previous planet returns to layer 0 and the new
        // one goes to layer 17 via Globals.SetLayer, so the swap happens once per change rather
        // than every frame.
        if (CurrentGO != null && CurrentGO != LastCurrentGO)
        {
            if (LastCurrentGO != null)
                Globals.SetLayer(LastCurrentGO, 0, "");

            LastCurrentGO = CurrentGO;

            Globals.SetLayer(LastCurrentGO, 17, "Verbinder");
        }

        LastOverTime += Time.deltaTime;
    }

    /// <summary>
    /// Central refresh for the current selection: lays out the button list, selects a button,
    /// places the cursor, and fills or hides the info panel. checkButton forces RearrangeButton to
    /// recompute its window.
    /// </summary>
    void RefreshInfo(bool checkButton = false)
    {
        try
        {
            // In the detail view, the selected planet's marker and ForbiddenCube are hidden.
            if (!IsCamInOverview && CurrentGO != null)
            {
                var galaxyMarker = CurrentGO.transform.Find("GalaxyMarker")?.gameObject;
                if(galaxyMarker != null)
                    galaxyMarker.SetActive(IsCamInOverview);
                ForbiddenCube.SetActive(false);
            }

            RearrangeButton(checkButton);

            // Selection moves to the next button when the current level is unlocked and the next
            // index is below LevelMax, e.g. LevelIndex 3 with planet 3 unlocked and LevelMax 10
            // selects button 4. Otherwise the current button is selected, and nothing is selected
            // when no next button exists.
            if (MissionButtons.Count > Globals.LevelIndex + 1)
            {
                if (Globals.Players[0].Planets[Globals.LevelIndex].IsFreeToPlay &&
                    Globals.LevelIndex + 1 < Globals.LevelMax)
                    MissionButtons[Globals.LevelIndex + 1].GetComponent<Button>().Select();
                else
                    MissionButtons[Globals.LevelIndex].GetComponent<Button>().Select();
            }

            if (null == CurrentGO)
            {
                PlaneInfo.SetActive(false);
                PlaneUnknown.SetActive(true);
            }
            else
            {
                int siblingIndex = CurrentGO.transform.GetSiblingIndex();
                FokusCube.transform.position = CurrentGO.transform.position;
                if (CurrentGO.GetComponentInChildren<GalaxyMarker>() != null &&
                    CurrentGO.GetComponentInChildren<GalaxyMarker>().transform.childCount > 6)
                {
                    // All seventh marker children are switched off first, so at most one stays on:
                    // the selected planet's, and only when it is the planet at LevelIndex.
                    foreach (Transform transform in MapGO.transform)
                        if (transform.GetComponentInChildren<GalaxyMarker>() != null &&
                            transform.GetComponentInChildren<GalaxyMarker>().transform.childCount > 6)
                            transform.GetComponentInChildren<GalaxyMarker>().transform.GetChild(6).gameObject
                                .SetActive(false);
                    CurrentGO.GetComponentInChildren<GalaxyMarker>().transform.GetChild(6).gameObject
                        .SetActive(siblingIndex == Globals.LevelIndex);
                }

                RefreshCursor();

                PlanetInfo planetInfo = CurrentGO.GetComponent<PlanetInfo>();

                CamDist = planetInfo.CamDist;


                if (planetInfo != null && siblingIndex < Globals.Players[0].Planets.Count)
                {
                    // Details are offered for unlocked or finished planets below LevelMax; every
                    // other planet takes the forbidden branch.
                    if ((Globals.Players[0].Planets[siblingIndex].IsFreeToPlay ||
                         Globals.Players[0].Planets[siblingIndex].HasFinished) &&
                        siblingIndex < Globals.LevelMax)
                    {
                        ForbiddenCube.SetActive(false);

                        PlaneInfo.SetActive(true);
                        PlaneUnknown.SetActive(false);
                        if (CurrentGO.name.Contains(";"))
                            CurrentName.text =
                                CurrentGO.name.Substring(0, CurrentGO.name.IndexOf(";"));
                        else
                            CurrentName.text = CurrentGO.name;

                        LastMission.text = GUITranslator.Instance.GetLocalisedText("_FinishWith2Players");

                        // Full stats show only for a finished planet with a following entry in
                        // LevelDatas, because the hint shown is the next level's, read at
                        // siblingIndex + 1.
                        if (siblingIndex + 1 < GalaxySpawner.Instance.LevelDatas.Count &&
                            Globals.Players[0].Planets[siblingIndex].HasFinished)
                        {
                            Description.text =
                                GUITranslator.Instance.GetLocalisedText(
                                    GalaxySpawner.Instance.LevelDatas[siblingIndex + 1].Hint);
                            CurrentDifficulty.text = planetInfo.Difficulty;

                            Difficulty.text = GUITranslator.Instance.GetLocalisedText("_EstdDifficulty") +
                                              ": " + planetInfo.Difficulty;

                            // LootFactor is shown as a whole percent, e.g. 1.25 becomes 125.
                            LootFactor.text = GUITranslator.Instance.GetLocalisedText("_Lootfactor100") + " " +
                                              (Globals.Players[0].Planets[siblingIndex].LootFactor * 100f)
                                              .ToString("F0");

                            HasFinished.isOn = Globals.Players[0].Planets[siblingIndex].HasFinished;
                            HasCollectedKey.isOn = Globals.Players[0].Planets[siblingIndex].HasCollectedKey;
                            HasCollectedSpecial.isOn =
                                Globals.Players[0].Planets[siblingIndex].HasCollectedSpecial;
                            ToggleHasLastMission.isOn =
                                Globals.Players[0].Planets[siblingIndex].HasLastMission;

                            TextHiScore.text =
                                Globals.Players[0].Planets[siblingIndex].Hiscore.ToString();
                        }
                        else
                        {
                            // An unlocked but unfinished planet shows the localized unknown hint
                            // with every stat cleared.
                            Description.text = GUITranslator.Instance.GetLocalisedText("_Unknown");
                            CurrentDifficulty.text = "";
                            Difficulty.text = "";
                            LootFactor.text = "";
                            HasFinished.isOn = false;
                            HasCollectedKey.isOn = false;
                            HasCollectedSpecial.isOn = false;
                            ToggleHasLastMission.isOn = false;
                            TextHiScore.text = "";
                        }
                    }
                    else
                    {
                        // ForbiddenCube appears only on the map view, but it is always moved onto
                        // the locked planet.
                        if (IsCamInOverview)
                            ForbiddenCube.SetActive(true);
                        ForbiddenCube.transform.position = CurrentGO.transform.position;
                        PlaneInfo.SetActive(false);
                        PlaneUnknown.SetActive(true);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Error in RefreshInfo for " + (CurrentGO != null ? CurrentGO.name : "") + " : " + ex);
        }
    }

    /// <summary>
    /// Chooses which twelve buttons, _btnMin to _btnMin + 11, are visible and stacks them at 48
    /// pixels per row. It then sets each button's enabled state and text colour.
    /// </summary>
    void RearrangeButton(bool checkButton = false)
    {
        // The window is recomputed while fewer than 52 buttons exist, on the first call, when
        // _btnMin equals LevelIndex, or when checkButton is set; otherwise the previous _btnMin is
        // kept.
        if (MissionButtons.Count < 52 || _oldbtnMin == -1 || _btnMin == Globals.LevelIndex ||
            _btnMin + 11 == _btnMin | checkButton)
        {
            // Levels near the start pin the window to 0. Beyond childCount - 10 it is pinned to
            // childCount - 14, e.g. 60 children give buttons 46 to 57. A jump of more than 8 past
            // the old start slides it forward, e.g. old 10 and LevelIndex 20 give min(11, 15) =
            // 11.
            if (Globals.LevelIndex < 6 || CurrentGO != null && CurrentGO.transform.GetSiblingIndex() < 6)
                _btnMin = 0;
            else if (Globals.LevelIndex > MapGO.transform.childCount - 10 || CurrentGO != null &&
                CurrentGO.transform.GetSiblingIndex() > MapGO.transform.childCount - 10)
                _btnMin = MapGO.transform.childCount - 14;
            else if (Globals.LevelIndex - _oldbtnMin > 8)
                _btnMin = Math.Min(_oldbtnMin + 1, Globals.LevelIndex - 5);

            // Shifts the window up one row when the current level would otherwise sit at its top
            // edge.
            if (_btnMin == Globals.LevelIndex && _btnMin > 0) _btnMin--;
        }

        // Stored so the next call can measure how far LevelIndex has moved from the window start.
        _oldbtnMin = _btnMin;
        int _btnMax = _btnMin + 11;
        for (int i = 0; i < MapGO.transform.childCount - 4; i++)
        {
            if (i < MissionButtons.Count)
            {
                // Buttons outside the inclusive range are hidden, and visible ones are placed by
                // their row inside the window.
                MissionButtons[i].SetActive(i >= _btnMin && !(i > _btnMax));
                MissionButtons[i].GetComponentInChildren<RectTransform>()
                    .anchoredPosition = new Vector2(128, -80 - (i - _btnMin) * 48);

                // Button 0 is clickable whenever it is below LevelMax; the others also need their
                // planet unlocked.
                MissionButtons[i].GetComponent<Button>().enabled =
                    (i == 0 || Globals.Players[0].Planets[i].IsFreeToPlay) && i < Globals.LevelMax;

                if (MissionButtons[i].GetComponent<Button>().enabled)
                    MissionButtons[i].GetComponent<Button>().GetComponentInChildren<Text>().color = Color.white;
                else
                    MissionButtons[i].GetComponent<Button>().GetComponentInChildren<Text>().color = Color.gray;

                // The current level is coloured yellow when unlocked and red when locked,
                // overriding white or gray.
                if (i == Globals.LevelIndex && i < Globals.LevelMax)
                {
                    if (Globals.Players[0].Planets[i].IsFreeToPlay)
                        MissionButtons[i].GetComponent<Button>().GetComponentInChildren<Text>().color =
                            Color.yellow;
                    else
                        MissionButtons[i].GetComponent<Button>().GetComponentInChildren<Text>().color = Color.red;
                }
            }
        }
    }

    /// <summary>
    /// Starts the given planet's level or a menu scene. LevelIndex advances only after an earlier
    /// non-menu start or when alwaysincreaseLevelIndex is set, and not if Globals says it already
    /// advanced this turn; the result is clamped to LevelMax and the flag is cleared.
    /// </summary>
    public void StartNewLevel(PlanetInfo planetInfo, Transform transform, bool isMenu = false, bool alwaysincreaseLevelIndex = false)
    {
        GameManager.Instance.CloseHelp();
        if (!Globals.LevelIndexWasIncreasedAlreadyInThisTurn && (initial || alwaysincreaseLevelIndex))
            Globals.LevelIndex++;
        if (Globals.LevelIndex > Globals.LevelMax) Globals.LevelIndex = Globals.LevelMax;
        Globals.LevelIndexWasIncreasedAlreadyInThisTurn = false;

        // The previous basis and landscape are destroyed and their references cleared before the
        // new ones are built.
        if (GameManager.Instance.CurrentBasisGO != null)
            Destroy(GameManager.Instance.CurrentBasisGO);
        GameManager.Instance.CurrentBasisGO = null;

        if (GameManager.Instance.CurrentLandscapeGO != null)
            Destroy(GameManager.Instance.CurrentLandscapeGO);
        GameManager.Instance.CurrentLandscapeGO = null;

        if (!isMenu)
        {
            initial = true;
        }

        Globals.OverviewMapPanel.SetActive(false);
        Globals.QuestOfDayPanel.SetActive(false);

        bool isAsterfield = planetInfo.IsAsterfield;

        if (planetInfo.Landscape != null)
        {
            GameManager.Instance.ClearChilds(LandscapeParentGO);

            // The clone sits at local zero under LandscapeParentGO, which takes the prefab's local
            // position as its world position, so the landscape lands there.
            var child = Instantiate(planetInfo.Landscape, LandscapeParentGO.transform);
            Vector3 originalLocalPosition = planetInfo.Landscape.transform.localPosition;
            LandscapeParentGO.transform.position = originalLocalPosition;
            child.transform.localPosition = Vector3.zero;
            child.SetActive(true);
            LandscapeParentGO.SetActive(true);
            GameManager.Instance.CurrentLandscapeGO = child;
        }
        else
        {
            LandscapeParentGO.SetActive(false);
            GameManager.Instance.CurrentLandscapeGO = null;
        }

        bool isBig = planetInfo.ToBigPlanet;
        bool isplanet = planetInfo.ToPlanet;
        bool isNebula = planetInfo.InNebula;
        bool isUnderwater = planetInfo.IsUnderwater;
        GameObject basis = planetInfo.Basis;

        Mesh mesh = null;
        Material material = null;

        try
        {
            // Mesh and material come from the first MeshFilter and Renderer under the planet; if
            // either lookup throws, the exception is swallowed and whatever was not read stays
            // null.
            mesh = planetInfo.transform.GetComponentInChildren<MeshFilter>().mesh;
            material = planetInfo.transform.GetComponentInChildren<Renderer>().material;
        }
        catch
        {
        }


        // Non-menu starts happen only for unlocked planets, looked up by the planet's sibling
        // index.
        if (isMenu || Globals.Players[0].Planets[planetInfo.transform.GetSiblingIndex()].IsFreeToPlay)
            GameManager.Instance.StartLevel(mesh, material, isAsterfield, GameManager.Instance.CurrentLandscapeGO,
                isBig, isplanet, isNebula, isUnderwater, planetInfo.WaterLevel, basis, false, isMenu);
    }


    /// <summary>
    /// Toggles between map and detail view. Returning to the map calls Init to rebuild markers and
    /// refresh buttons; leaving it hides every direct child of each planet whose lower-cased name
    /// contains galaxymarker or verbinder.
    /// </summary>
    public void SwitchView()
    {
        IsCamInOverview = !IsCamInOverview;
        if (IsCamInOverview)
        {
            SwitchImage.sprite = ZoomIn;
            SwitchImage.transform.parent.GetComponentInChildren<Text>().text = "Switch to details";
        }
        else
        {
            SwitchImage.sprite = ZoomOut;
            SwitchImage.transform.parent.GetComponentInChildren<Text>().text = "Switch to map";
        }

        if (CurrentGO != null)
        {
            var galaxyMarker = CurrentGO.transform.Find("GalaxyMarker")?.gameObject;
            if (galaxyMarker != null)
                galaxyMarker.SetActive(IsCamInOverview);

            // Effects follow the view, but only when a planet is selected.
            EffectsGo.SetActive(IsCamInOverview);
            ForbiddenCube.SetActive(false);
        }

        if (IsCamInOverview)
        {
            Init();
        }
        else
        {
            foreach (Transform subpart in MapGO.transform)
            {
                foreach (Transform mark in subpart)
                    if (mark.name.ToLower().Contains("galaxymarker") ||
                        mark.name.ToLower().Contains("verbinder"))
                        mark.gameObject.SetActive(false);
            }
        }

        RefreshInfo();
    }

    /// <summary>
    /// Selects the clicked level, clamping LevelIndex to the last Planets entry with an error log,
    /// moves CurrentGO to the matching MapGO child and refreshes.
    /// </summary>
    public void ClickMissionButton(int index)
    {
        ClickedCurrentGO = CurrentGO != null ? CurrentGO : LastCurrentGO;
        MissionButtons[index].GetComponent<Button>().Select();
        Globals.LevelIndex = index;
        if (Globals.LevelIndex > Globals.Players[0].Planets.Count - 1)
        {
            Globals.LevelIndex = Globals.Players[0].Planets.Count - 1;
            Debug.LogError("ClickMissionButton impossible LevelIndex! More than " +
                           Globals.Players[0].Planets.Count);
        }

        CurrentGO = MapGO.transform.GetChild(Globals.LevelIndex).gameObject;

        RefreshInfo();
       
        // A second click on the same button within one second starts the next mission, e.g. clicks
        // at 0.0 s and 0.6 s on button 5; the time is recorded on every click.
        if (LastClickIndex == index && DateTime.Now - _lastClickTime < TimeSpan.FromSeconds(1))
            GameManager.Instance.StartNextMission(true);

        LastClickIndex = index;
        _lastClickTime = DateTime.Now;
    }
}
