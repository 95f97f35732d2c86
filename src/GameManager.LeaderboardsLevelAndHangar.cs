/*
 * Fills the leaderboard text columns from three sources (a piped text reply from a web service,
 * Steam leaderboard entries and the locally saved high-score tables), pads each list to 20 rows
 * and lets the player cycle planets or switch source, which re-runs the fill with the shared
 * _leaderboardIndex and _steamLeaderBoards. It also starts a level and builds the hangar view.
 * StartLevel resets per-level globals, sets environment and state, then in game mode builds each
 * player ship, HUD and control before placing them. StartHangar builds display-only ships and
 * points the hangar camera at one of them.
 */
using Assets.Scripts;
using Enviro;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour
{
	private void FillHiscoresOnline(int levelIndex)
	{
		// Not an else: highScores is checked again below after the request has been started, and
		// the list is filled only once a reply is stored.
		if (highScores == null) { StartCoroutine(GetRequest(dreamloWebserviceURL + LeaderBoard.publicCode + "/pipe")); }
		if (highScores != null)
		{
			// Each line is one entry whose '|' fields are read as: 0 name#level, 1 score, 2
			// rating, 3 ship, 4 date followed by a space and more text (only the part before the
			// space is shown), 5 difficulty (first character shown).
			string[] entryArray = highScores.Split('\n');
			HiscoresPlaceText.text = "";
			HiscoresNameText.text = "";
			HiscoresScoreText.text = "";
			HiscoresShipText.text = "";
			HiscoresDateText.text = "";
			HiscoresDifficultyText.text = "";
			HiscoresRatingText.text = "";
			// Iterate through the entries, they should only list those for the one level, locally.
			int fillIndex = 0;
			int i = 0;
			try
			{
				// Runs until 20 rows are written. i keeps advancing over entries for other levels.
				// Once i passes the end, each pass writes a "-" placeholder row. Only the place
				// and name columns get placeholder lines.
				for (; fillIndex < 20; i++)
				{
					if (i < entryArray.Length && entryArray[i] != "")
					{
						// Check if it's for our level, if not: continue without incrementing the fill index.
						string level = entryArray[i].Split('|')[0].Split('#')[1];
						if (levelIndex == 0 && level != "OA")
						{
							continue;
						}
						if (levelIndex == 1 && level != "AR")
						{
							continue;
						}
						// Negative indexes reject every entry. Above 1, the entry's level tag must
						// equal levelIndex - 1, so levelIndex 3 matches "2". For 0 and 1 this test
						// is false, so the two checks above decide.
						if (levelIndex < 0 || (levelIndex > 1 && (levelIndex - 1).ToString() != level))
						{
							continue;
						}
						// Good entry, continue
						HiscoresPlaceText.text += fillIndex + 1 + ". \n";
						HiscoresNameText.text += entryArray[i].Split('|')[0].Split('#')[0] + "\n";
						HiscoresScoreText.text += entryArray[i].Split('|')[1] + "\n";
						HiscoresShipText.text += entryArray[i].Split('|')[3] + "\n";
						fillIndex++;
						HiscoresDateText.text += entryArray[i].Split('|')[4].Split(' ')[0] + "\n";
						HiscoresRatingText.text += entryArray[i].Split('|')[2] + "\n";
						string englishSpanish = entryArray[i].Split('|')[5];
						// An empty difficulty field still adds a newline so this column stays in
						// step with the others.
						if (englishSpanish.Length > 0) { HiscoresDifficultyText.text += englishSpanish[0] + "\n"; }
						else { HiscoresDifficultyText.text += "\n"; }
					}
					else
					{
						HiscoresPlaceText.text += fillIndex + 1 + ".\n";
						HiscoresNameText.text += "-\n";
						fillIndex++;
					}
				}
			}
			catch (Exception ex) { Debug.LogError("Error parsing a score: " + ex); }
		}
	}

	private async void FillHiscoresSteam(int levelIndex)
	{
		// Any index above 1 is read from the arcade board, so every planet past index 1 shows the
		// same Steam list.
		if (levelIndex > 1) { levelIndex = 1; }// Arcade leaderboard id 1, 2 is challenge
		Steamworks.Data.LeaderboardEntry[] entries = null;
		if (levelIndex == 0)
		{
			LeaderBoardIndexText.text = "Steam: " + GUITranslator.Instance.GetLocalisedText("_OverallHiscores");
			entries = await SteamLeaderboard.GetScores();
		}
		else if (levelIndex == 1)
		{
			LeaderBoardIndexText.text = "Steam: " + GUITranslator.Instance.GetLocalisedText("_ArcadeHiscores");
			entries = await SteamLeaderboard.GetScoresArcade();
		}
		else { Debug.LogError("Steam Scores Level???"); }
		HiscoresPlaceText.text = "";
		HiscoresNameText.text = "";
		HiscoresScoreText.text = "";
		HiscoresShipText.text = "";
		HiscoresDateText.text = "";
		HiscoresDifficultyText.text = "";
		HiscoresRatingText.text = "";
		int realIndex = 0;
		int count = 0;
		try
		{
			if (entries != null)
			{
				while (realIndex < 20)
				{
					// Entries past the end or with an empty user name become "-" rows. Real rows
					// show the global rank from Steam, not the local row number.
					if (count < entries.Length && entries[count].User.Name != "")
					{
						HiscoresPlaceText.text += entries[count].GlobalRank + ". \n";
						HiscoresNameText.text += entries[count].User.Name + "\n";
						HiscoresScoreText.text += entries[count].Score + "\n";
						// Difficulty, rating and date come from the entry details and are written
						// only when there are more than four values. Otherwise those three columns
						// get no line for that row.
						if (entries[count].Details != null && entries[count].Details.Count() > 4)
						{
							HiscoresDifficultyText.text += entries[count].Details[0] + "\n";
							HiscoresRatingText.text += entries[count].Details[1] + "\n";
							HiscoresDateText.text += entries[count].Details[2] + "-" + entries[count].Details[3] + "-" + entries[count].Details[4] + "\n";
						}
						realIndex++;
					}
					else
					{
						HiscoresPlaceText.text += realIndex + 1 + ".\n";
						HiscoresNameText.text += "-\n";
						HiscoresScoreText.text += "-\n";
						HiscoresDifficultyText.text += "-\n";
						HiscoresRatingText.text += "-\n";
						realIndex++;
					}
					count++;
				}
			}
		}
		catch (Exception ex) { Debug.LogError("Error parsing a score: " + ex); }
	}

	private void FillHiscoresLocal(int levelIndex)
	{
		// Runs before LevelHighScores[levelIndex] is indexed below.
		CheckOrAddHighscoreTables();
		int realIndex = 0;
		HiscoresLocalPlaceText.text = "";
		HiscoresLocalNameText.text = "";
		HiscoresLocalScoreText.text = "";
		HiscoresLocalShipText.text = "";
		HiscoresLocalDateText.text = "";
		HiscoresLocalDifficultyText.text = "";
		HiscoresLocalRatingText.text = "";
		// Shows every stored score and at least 20 rows. With 5 stored scores it writes 5 real
		// rows and 15 "-" rows. With 25 stored scores it writes 25 rows.
		for (int i = 0; i < Math.Max(20, Globals.PlayerBinary.LevelHighScores[levelIndex].Count); i++)
		{
			try
			{
				if (i < Globals.PlayerBinary.LevelHighScores[levelIndex].Count)
				{
					HiscoresLocalPlaceText.text += (realIndex + 1) + ". \n";
					HiscoresLocalNameText.text += Globals.PlayerBinary.LevelHighScores[levelIndex][i].PilotName + "\n";
					HiscoresLocalScoreText.text += Globals.PlayerBinary.LevelHighScores[levelIndex][i].Score + "\n";
					HiscoresLocalShipText.text += Globals.PlayerBinary.LevelHighScores[levelIndex][i].ShipName + "\n";
					HiscoresLocalDifficultyText.text += Globals.PlayerBinary.LevelHighScores[levelIndex][i].Difficulty + "\n";
					HiscoresLocalRatingText.text += Globals.PlayerBinary.LevelHighScores[levelIndex][i].Rating + "\n";
					HiscoresLocalDateText.text += Globals.PlayerBinary.LevelHighScores[levelIndex][i].Date.ToShortDateString() + "\n";
				}
				else
				{
					HiscoresLocalPlaceText.text += (realIndex + 1) + ".\n";
					HiscoresLocalNameText.text += "-\n";
				}
				// Reached only when the whole row was written. A row that throws part way leaves
				// its partial text and does not advance the place number.
				realIndex++;
			}
			catch { Debug.LogError("Error parsing a local score"); }
		}
	}

	public void HiscoreNextPlanet()
	{
		PlaySFX(SFXClick);
		WaitIndicator.SetActive(true);
		_leaderboardIndex++;
		// Wraps around: with 10 levels, index 9 steps to 10 and is reset to 0.
		if (_leaderboardIndex > GalaxySpawner.Instance.LevelDatas.Count - 1) { _leaderboardIndex = 0; }
		HiscoreSetScrollLocation();
		StartCoroutine(FillLeaderBoards(_leaderboardIndex));
	}

	private void HiscoreSetScrollLocation()
	{
		// Returns both scroll views' content to the origin so a new list starts at its top; the
		// content is taken as the first child of the first child.
		ScrollViewLeaderboardLocal.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().localPosition = Vector2.zero;
		ScrollViewLeaderboardOnline.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().localPosition = Vector2.zero;
	}
	/// <summary>
	/// Switching source keeps the current planet index and refills it.
	/// </summary>
	public void HiscoreSetSteam()
	{
		_steamLeaderBoards = true;
		HiscoreSetScrollLocation();
		StartCoroutine(FillLeaderBoards(_leaderboardIndex));
	}
	public void HiscoreSetOwn()
	{
		_steamLeaderBoards = false;
		HiscoreSetScrollLocation();
		StartCoroutine(FillLeaderBoards(_leaderboardIndex));
	}

	public void HiscorePreviousPlanet()
	{
		PlaySFX(SFXClick);
		WaitIndicator.SetActive(true);
		_leaderboardIndex--;
		// Wraps below zero to the last level.
		if (_leaderboardIndex < 0) { _leaderboardIndex = GalaxySpawner.Instance.LevelDatas.Count - 1; }
		HiscoreSetScrollLocation();
		StartCoroutine(FillLeaderBoards(_leaderboardIndex));
	}

	public void ClickValtaRioHome()
	{
		Application.OpenURL("https://steamcommunity.com/app/STEAM_APP_ID/");
	}
	public void ClickValtaRioBuy()
	{
		Application.OpenURL("https://store.steampowered.com/app/STEAM_APP_ID/Evasion_from_cluster_42/");
	}
	public void ClickPrivacyGoogle()
	{
	}
	public void ClickPrivacyItch()
	{
	}

	public void ShowGDRP()
	{
		PlaySFX(SFXClick);
		Globals.SetGUI(Globals.GDRPPanel);
	}

	public void ShowGDRPText()
	{
		PlaySFX(SFXClick);
		Globals.SetGUI(Globals.GDRPTextPanel);
	}
	public void AllowOnline(bool allow)
	{
		PlaySFX(SFXClick);
		// Allowing online play only changes whether the leaderboard button is shown.
		LeaderboardButton.gameObject.SetActive(allow);
	}

	public void ShowSubtitles(bool allow)
	{
		PlaySFX(SFXClick);
		Globals.ShowSubtitles = allow;
	}
	public void ChangeRandomizes()
	{
		PlaySFX(SFXClick);
		if (Globals.Players.Count > 0)
    {
      // Only the first player's flag follows the toggle.
      Globals.Players[0].RandomGameplay = ToggleRandomize.isOn;
		}
	}

	private string ResToString(Resolution res)
	{
		// Width, height and refresh rate, for example "1920 x 1080 " followed by the refresh-rate
		// ratio.
		return res.width + " x " + res.height + " " + res.refreshRateRatio;
  }
	/// <summary>
	/// The whole body is in one try block, so an exception logs and leaves the level half set up.
	/// Globals.LevelIndex must already hold the target level, since level data is read from it.
	/// </summary>
	public void StartLevel(Mesh planetMesh, Material planetMat, bool isAsterfield, GameObject landscape, bool toBigPlanet, bool toPlanet, bool inNebula, bool isUnderWater, int waterLevel, GameObject basis, bool fullEquipped, bool isMenu)
	{
        try
        {
			Globals.LevelSpawnedPowerup = false;
			if (landscape != null) { ConfigureLandscape(landscape); }
			Globals.FreezeLandscape = false;
			if (!isMenu)
			{
				// ScoreFactor = clamp(10 - ratings / 10, 1, 10). Two players rated 30 and 20 give
				// 10 - 5 = 5. One player rated 95 gives 0.5, clamped to 1.
				if (Globals.Players.Count > 1) { Globals.ScoreFactor = Mathf.Min(10f, Mathf.Max(1f, 10f - (Globals.Players[0].Rating + Globals.Players[1].Rating) / 10f)); }
				else { Globals.ScoreFactor = Mathf.Min(10f, Mathf.Max(1f, 10f - Globals.Players[0].Rating / 10f)); }
						 
				Globals.Players[0].IsDead = false;
				if (Globals.Players.Count > 1) { Globals.Players[1].IsDead = false; }
			}
			Globals.QuestOfDayPanel.GetComponent<QuestOfThe>().ResetAlert();
			// Captured before the possible decrement below, so the warp tunnel at the end uses the
			// level data for the index on entry.
			int oldLevelIndex = Globals.LevelIndex;
			Globals.LevelAsteroids = 0;
			Globals.LevelEnemies = 0;
			Globals.LevelBoss = 0;
			Globals.LevelStructures = 0;
			Globals.CameraWasNear = 0;
			if (!isMenu && Globals.LevelIndex == 2)
			{
				// FindLastIndex returns -1 when no planet is free to play, and 2 > -1 then also
				// moves the player back to index 1.
				if (Globals.LevelIndex > Globals.Players[0].Planets.FindLastIndex(x => x.IsFreeToPlay == true))
				{ Globals.LevelIndex--; // Fixes new player on No premium planet, starts again on premium one
				}
			}
			// The level's own side-scroller setting is restored first. A pending override then
			// forces side-scroller once and is consumed.
			if (!isMenu) { Globals.IsSideScroller = Globals.IsSideScrollerOriginal; }
			if (Globals.IsSideScrollerOverwritten) { Globals.IsSideScroller = true; Globals.IsSideScrollerOverwritten = false; }
			if (Globals.HelpPanel.activeInHierarchy) { Instance.CloseHelp(); } // Close it if it was open
			Globals.Swarm1CircleCenter = Vector3.zero;
			IsBossLevel = false;
			ShipPartViewer.instance.gameObject.SetActive(false);
			Globals.PlayerInfoPanel.SetActive(false);
			BossHUD.SetActive(false);
			ResetTempItems();
			Completed = false;
			int timeOfDay = GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex].HourOfDayTime;
			// Level 3 in side-scroller mode runs two hours earlier than its data says.
			if(Globals.LevelIndex==3 && Globals.IsSideScroller) { timeOfDay = timeOfDay - 2; }
			SetEnviro(true, GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex].Weather, EnviroEnvironment.Seasons.Summer, timeOfDay, GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex].FogDensity, GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex].FogDensity2, 0.1f);
			if (!isMenu)
			{
				//Hide cursor in game
				Cursor.visible = false;
				State = States.Game;
				// The first player is marked initialized only for levels above 0.
				if (Globals.LevelIndex > 0) { Globals.Players[0].Initialized = true; }
				SwitchBackground(planetMesh, planetMat, isAsterfield, landscape, toBigPlanet, toPlanet, inNebula, isUnderWater, waterLevel, basis, false);
			}
			else
			{
				State = States.MenuGame;
				// Water is enabled for underwater scenes and always for levels 3 and 9.
				SpaceManager.instance.SetWater(isUnderWater || Globals.LevelIndex == 3 || Globals.LevelIndex == 9, isUnderWater, waterLevel);
            }
			// All children of the spawner are destroyed before StartNewLevel.
			foreach (Transform child in GalaxySpawner.Instance.transform) { Destroy(child.gameObject); }
			GalaxySpawner.Instance.StartNewLevel(isMenu);
			CameraManager.SetActionCam(landscape != null, isUnderWater, true);
            if (!isMenu)
            {
                ConfigButton.gameObject.SetActive(false);
                Globals.SelectControlPanel.SetActive(false);
                CutsceneInGameManager.Instance.gameObject.SetActive(true);
                // Arcade runs start with the first player's owned parts and ships cleared before
                // the ship is built.
                if (Globals.GameMode == GameModes.Arcade) { ClearPlayerStuff(); }
                // Order per player: build ship, compute stats, init HUD, init control. Positions
                // are set only after both ships exist, because SetPlayerStartPos moves Player2
                // too.
                Globals.Player = PlayerCreator.instance.InitPlayerShip(0, fullEquipped, true, false, false, false);
                Globals.Player.name = "Player1";
                InitPlayer(0);
                Globals.PlayerHUDLeft.Init();
                Globals.Player.GetComponent<PlayerControl>().Init(0);
                if (Globals.Players.Count > 1)
                {
                    Globals.Player2 = PlayerCreator.instance.InitPlayerShip(1, fullEquipped, true, false, false, false);
                    Globals.Player2.name = "Player2";
                    InitPlayer(1);
                    Globals.PlayerHUDRight.Init();
                    Globals.Player2.GetComponent<PlayerControl>().Init(1);
                }
                SetPlayerStartPos();
                PlayerControlInputManager.Instance?.Init();
                CutsceneInGameManager.Instance.Init(Globals.LevelIndex, false, true, true);
                if (GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex].LevelMusic != null && !isMenu) { MusicPlayerManager.instance.PlayMusic(GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex].LevelMusic); }
                if (Globals.GameMode == GameModes.Arcade)
                {
                    CutsceneInGameManager.Instance.SetMiddleText(GUITranslator.Instance.GetLocalisedText("_SurviveCost"));
                }
                else
                {
                    // Campaign hints are shown only for levels above 0.
                    if (Globals.LevelIndex > 0) { CutsceneInGameManager.Instance.SetMiddleText(GUITranslator.Instance.GetLocalisedText(GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex].Hint)); }
                }
				GalaxySpawner.Instance.InitWarpTunnel(GalaxySpawner.Instance.LevelDatas[oldLevelIndex].WarpTunnel);
			}
			// Gravity is set in both menu and game modes.
			Globals.SetGravity();
		} catch (Exception e) { Debug.LogError("Error in StartLevel: "+e); }
    }

    internal void ConfigureLandscape(GameObject landscape)
    {
		Terrain[] terrains = landscape.GetComponentsInChildren<Terrain>();
		foreach (var t in terrains)
		{
			// Draw distances grow with quality: at quality level 2, details reach 200 and trees
			// 900.
			t.detailObjectDistance = 100 + Globals.QualityLevel * 50;
			t.treeDistance = 400 + Globals.QualityLevel * 250;
		}
    }

    /// <summary>
    /// Places the ships at the default spawn (half scale, yaw -90). A second player is set side by
    /// side, or stacked in side-scroller mode. forWarpTunnel takes priority over levelStartPos when
    /// both are set. Player2 must exist whenever there are two players.
    /// </summary>
    public void SetPlayerStartPos(bool forWarpTunnel = false, bool levelStartPos = false)
	{
		Globals.Player.transform.position = new Vector3(0, 20, -12);
		Globals.Player.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		Globals.Player.transform.rotation = Quaternion.Euler(0, -90, 0);
		if (Globals.Players.Count > 1)
		{
			Globals.Player2.name = "Player2";
			if (!Globals.IsSideScroller)
			{
				Globals.Player.transform.position = new Vector3(-3, 20, -12);
				Globals.Player2.transform.position = new Vector3(3, 20, -12);
				Globals.Player2.transform.rotation = Quaternion.Euler(0, -90, 0);
			}
			else
			{
				Globals.Player.transform.position = new Vector3(0, 2, 4);
				Globals.Player2.transform.position = new Vector3(0, 8, 10);
				Globals.Player2.transform.rotation = Quaternion.Euler(0, -90, 0);
			}
			Globals.Player2.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		}
		if (forWarpTunnel)
		{
			Globals.Player.transform.position = new Vector3(0, 0, 0);
			if (Globals.Players.Count > 1)
			{
				Globals.Player.transform.position = new Vector3(-2, 1, 0);
				// The two-argument Vector3 leaves z at 0.
				Globals.Player2.transform.position = new Vector3(1, 0);
			}
		}
		else if (levelStartPos)
		{
			if (!Globals.IsSideScroller)
			{
				Globals.Player.transform.position = new Vector3(0, 0, -10);
				if (Globals.Players.Count > 1)
				{
					Globals.Player.transform.position = new Vector3(-3, 0, -10);
					Globals.Player2.transform.position = new Vector3(3, 0, -10);
				}
			}
			else
			{
				Globals.Player.transform.position = new Vector3(0, 0, -10);
				if (Globals.Players.Count > 1)
				{
					Globals.Player.transform.position = new Vector3(0, 2, -7);
					Globals.Player2.transform.position = new Vector3(0, 7, -9);
				}
			}
		}
	}

	private void InitPlayer(int index)
	{
		// Pickup distance is reset to 4 before the ship stats are computed. Depth of field is
		// reset only for player 0.
		Globals.Players[index].ItemSuckDistance = 4;
		Globals.CalcPlayerShip(index);
		if (index == 0) { Globals.SetDepthOfField(0, 0, 0); }
	}

	public void StartHangarParts()
	{
		StartHangar(HangarMode.Parts);
		ResetHangarBots();
		// Only the parts hangar also opens help.
		ShowHelp(1, 3);
	}
	public void StartHangarEngines()
	{
		StartHangar(HangarMode.Engines);
		ResetHangarBots();
	}

	public void StartHangarWeapons()
	{
		StartHangar(HangarMode.Weapons);
		ResetHangarBots();
	}

	/// <summary>
	/// The environment is fixed to a clear afternoon sky. The hangar base object is created once
	/// and reused on later visits. ResetHangarBots runs here and again in each caller.
	/// </summary>
	private void StartHangar(HangarMode hangarMode)
	{
		Instance.SetEnviro(true, Instance.EnviroClearSky, EnviroEnvironment.Seasons.Summer, 16, 0.2f, 0.2f, 0.1f);
		Globals.CalcOverallScore();
		Globals.PlayerInfoPanel.SetActive(true);
		Globals.PlayerInfoPanel.GetComponent<PlayerInfoUpdate>().Refresh();
		ShipPartViewer.instance.Init(hangarMode);
		// The first display ship is built with kidMode on.
		GameObject tmpPlayerShip = RefreshPlayerShip(0, true);
		if (Globals.Players.Count == 2)
		{
			RefreshPlayerShip(1);
			if (HangarHumanShip2 != null)
			{
				HangarHumanShip2.SetActive(true);
				// When the second player is being configured, the camera targets the second ship
				// instead.
				if (Globals.ConfigurePlayerIndex > 0) { tmpPlayerShip = HangarHumanShip2; }
			}
		}
		ShipPartViewer.instance.RefreshView(true);
		State = States.Hangar;
		SwitchBackground(null, null, true, null, false, false, false, false, 0, null, false);
		if (HangarMenuGO == null) { HangarMenuGO = Instantiate(HangarHumanPrefab, new Vector3(), Quaternion.identity); }
		ResetHangarBots();
		HangarMenuGO.SetActive(true);
		RefreshHumanBase();
		Globals.SetGUI(Globals.HangarSummaryPanel);
		ConfigureShip();
		CameraManager.SetHangarCam(tmpPlayerShip);
		RefreshMaterials();
	}
	public void RefreshMaterials()
	{
		TextMetal.text = Globals.Players[0].Metal.ToString();
		TextPlasma.text = Globals.Players[0].Plasma.ToString();
		TextTitanium.text = Globals.Players[0].Titanium.ToString();
		TextAdmantium.text = Globals.Players[0].Admantium.ToString();
		TextIridium.text = Globals.Players[0].Iridium.ToString();
	}

	public GameObject RefreshPlayerShip(int index,  bool kidMode = false)
	{
		try
		{
			if (index == 0)
			{
				// The old display ship is destroyed before rebuilding, so only one exists per
				// slot.
				if (HangarHumanShip != null) { Destroy(HangarHumanShip); }
				// The first hangar ship is built from ConfigurePlayerIndex, the second from its own index.
				// They are placed 60 units apart and have control disabled so they stay in place.
				HangarHumanShip = PlayerCreator.instance.InitPlayerShip(Globals.ConfigurePlayerIndex, false, false, false,false, kidMode);//regardless of  CampaignBlueprintMode
				HangarHumanShip.transform.position = new Vector3(0, 7, 0);
				HangarHumanShip.GetComponent<PlayerControl>().enabled = false;
				return HangarHumanShip;
			}
			else
			{
				if (HangarHumanShip2 != null) { Destroy(HangarHumanShip2); }
				HangarHumanShip2 = PlayerCreator.instance.InitPlayerShip(index, false, false, false, false, false);
				HangarHumanShip2.transform.position = new Vector3(60, 7, 0);
				HangarHumanShip2.GetComponent<PlayerControl>().enabled = false;
				return HangarHumanShip2;
			}
		}
		catch (Exception ex)
        {
			Debug.LogError("Error in RefreshPlayerShip: " + ex);
		}
		// Returned after a logged failure. StartHangar passes this straight to the hangar camera.
		return null;
	}

	public void ClearPlayerStuff()
	{
		// PartsOwned ends up as an empty list either way. SpaceShips is dropped after the first
		// ship's active parts are cleared, so SpaceShips[0] must exist whenever the list does.
		if (Globals.Players[0].PartsOwned != null) { Globals.Players[0].PartsOwned.Clear(); }
		else { Globals.Players[0].PartsOwned = new List<int>(); }
		if (Globals.Players[0].SpaceShips != null)
		{
			Globals.Players[0].SpaceShips[0].PartsActive.Clear();
			Globals.Players[0].SpaceShips[0].PartsActive = null;
			Globals.Players[0].SpaceShips = null;
		}
		if (Globals.Players.Count > 1)
		{
			if (Globals.Players[1].PartsOwned != null) { Globals.Players[1].PartsOwned.Clear(); }
			else { Globals.Players[1].PartsOwned = new List<int>(); }
			if (Globals.Players[1].SpaceShips != null)
			{
				Globals.Players[1].SpaceShips[0].PartsActive.Clear();
				Globals.Players[1].SpaceShips[0].PartsActive = null;
			}
			// For the second player, SpaceShips is set to null even when it was already null.
			Globals.Players[1].SpaceShips = null;
		}
	}

}
