/*
 * Shared static state and helpers for a space shooter's menu and race, driving menu panels, save
 * files, ship stats and effects. Init must run once the menu scene is built: it loads the ES_Save
 * settings and finds each panel by name, so SetGUI can later show one panel and its companion
 * panels. LoadGame and SaveGame move the Players list to and from BinaryFormatter files with a
 * backup copy. The _loadorsave flag keeps a load and a save from overlapping. CalcPlayerShip turns
 * a player's active parts, upgrade levels and modules into ship stats, and
 * ExplodeWithForceAndDamage and GetNearestEnemy scan the direct children of GalaxySpawner.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Enviro;
using SoldeRel.EncryptedSave;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

/// <summary>
/// Every member is static, so values last across scene loads until something resets them; panel
/// fields stay null until Init has found them, and any SetGUI call before that throws.
/// </summary>
public static class Globals
{
	public static int LevelMax = 16;
	public static float ScoreFactor;

	public enum Scenes
	{
		GMenu,
		GRace
	}

	[Serializable]
	public enum WeaponTypes
	{
		Default,
		Electro,
		Gatling,
		Triple,
		RocketLauncher,
		Laser,
		SlowBullet,
		MineBullet,
		DeathSphere
	}

	/// <summary>
	/// ConfigureAudioSource gives only Combat, SFX and Engines their own mixer group; every other
	/// value is sent to the main mixer's output group and logs an error.
	/// </summary>
	public enum MixingType
	{
		SFX,
		Ambience,
		Voice,
		Combat,
		Shot,
		Music,
		Engines
	}

	// Part ids that start a weapon group (small weapons 101-106, big 151-155, satellites 903-905).
	public enum WeaponId
	{
		Admantium = 104,
		BlueLaser = 106,
		Gauss = 151,
		Pulse = 153,
		ShieldPiercer = 903,
		ShieldPiercerII = 904,
		ShieldPiercerIII = 905
	}

	// Ids passed to PlayerHUD.ResourceChanged (1 is a secret key, 7 the secret prototype).
	public enum FoundResourceId
	{
		Metal = 2,
		Plasma = 3,
		Titanium = 4,
		Iridium = 5,
		Admantium = 6
	}

	// Module numbers as stored in PlayerData.Modules.
	public enum Modules
	{
		EnergyMaster = 14
	}

	public static int EnemyCountBorn;
	public static int EnemyDestroyed;
	public static int ItemsCollected;     
	public static bool PlayerHasShot;         
	public static int DestroyedEnemiesCount;       
	public static Color FocusColor = new Color(0.75f, 0.5f, 0f);
	public static bool UseDepthOfField;
	public static bool LevelIndexWasIncreasedAlreadyInThisTurn;
	public static DateTime LastSaveTime;         
	public static int ScorePopupValue;
	public static int QualityLevel;     
	public static bool ShootLights;
	public static Vector3 Swarm1CircleCenter;
	public static float Swarm1CircleRadius;
	public static AudioMixerGroup MixerCombat; 
	#region GraphicMenu

	public static GameObject
		TitlePanel,
		LogoPanel,
		HelpPanel,
		StartPanel,
		GameDataPanel,
		ExtrasPanel,
		SelectPlayerPanel,
		SelectPilotPanel,
		ControlDetailsPanel,
		SelectControlPanel,
		ConfigurePanel,
		MissionCompletedPanel,
		ConfigureShipPanel,
		ConfigureShipPartsPanel,
		ConfigureShipPartDetailsPanel,
		ConfigureShipPartDetailsEnhancePanel,
		ConfigureShipPartSlotsPanel,
		RotateShipPartSlotsPanel,
		WaitPanel,
		TrophiesPanel,
		OverviewMapPanel,
		QuestOfDayPanel,
		GameOverPanel,
		ScoreInfoPanel,
		HangarSummaryPanel,
		PlayerInfoPanel,
		ShipSettingsPanel,
		AbilitiesPanel,
		AvailableModulesPanel,
		GameOptionsPanel,
		SolvedQuestPanel,
		StartConfigPanel1,
		StartConfigPanel2,
		BenchmarkPanel,
		HintWithPausePanel,
		ConfigureColorPanel;

	/// <summary>
	/// Init fills these from the scene; ExplodeWithForceAndDamage sends player damage to the left
	/// HUD for player index 0 and to the right HUD for any other index.
	/// </summary>
	public static PlayerHUD PlayerHUDLeft, PlayerHUDRight;     
	public static GameObject PlayerHUDLeftPanel, PlayerHUDRightPanel;
	public static float Inch;

	#endregion
	public static float CamDistance = 1f;

	#region Save game
	
	public static float ProgScore, ProgDistance;
	public static int  ProgEnemies;
	internal static DateTime PlayStartTime;
	public static int ProgBosses;
	public static Scenes Scene = Scenes.GMenu;
	/// <summary>
	/// LoadGame sets this to the number of loaded players, so it is 1 or 2 for a normal save.
	/// </summary>
	public static int HumanplayerCount;

	[Serializable]
	public class ShipPart
	{
		public int ID;
		public string Text;
		public string Text2;
		public float Armor, Speed, Energy, Endurance, Damage;
		public int CostMetal, CostPlasma, CostTitanium, CostIridium, CostAdmantium;
		public int MinLevelHangar, MinLevelWeaponLab,  MinLevelPartFactory, MinLevelLanding;
		public float ArmorUpdate, SpeedUpdate, EnergyUpdate, EnduranceUpdate, DamageUpdate;
		public int CostUpdateMetal, CostUpdatePlasma, CostUpdateTitanium, CostUpdateIridium, CostUpdateAdmantium;
		public GameObject Part;
		public Material Material;
	}

	[Serializable]
	public class ShipPartWeapon : ShipPart
	{
		public GameObject BulletGo;
		public WeaponTypes WeaponType;
	}

	[Serializable]
	public class PlanetData
	{
		public bool IsFreeToPlay;
		public int  Hiscore;
		public float LootFactor;
		public bool HasFinished;
		public bool HasFinishedWith2;
		public bool HasCollectedKey;
		public bool HasCollectedSpecial;
		public bool HasLastMission;
	}
	[Serializable]
	public struct LevelHighScore
	{
		public int LevelIndex;
		public int Score;          
		public string ShipName;   
		public string PilotName;      
		public int Difficulty;      
		public int Rating;    
		public bool IsTwoPlayers;
		public DateTime Date;
	}
	
	[Serializable]
	public struct PlayerBinaryStruct
	{
		public string Language;
		public string LastSaveGame;
		public int ArcadeHiscore;
		public int[]    PlayerLock;
		public bool[]   PlayerTrophy;
		public List<List<LevelHighScore>> LevelHighScores;
	}
	
	/// <summary>
	/// Struct held in a static field, so edits change it in place; they reach disk only through
	/// SaveBinary, SaveGame or the first-run write in LoadPlayerBinary.
	/// </summary>
	public static PlayerBinaryStruct PlayerBinary ;
	/// <summary>
	/// Set by Init to Application.persistentDataPath. Save paths are built as DataPath + "/Players"
	/// + slot + ".sav" or ".backup", so slot 2 gives ".../Players2.sav".
	/// </summary>
	public static string DataPath;

	#endregion

	/// <summary>
	/// Index 0 is the first human player and index 1 the second. LoadGame replaces the whole list,
	/// and most helpers here index element 0 without checking.
	/// </summary>
	public static List<PlayerManager.PlayerData> Players { get; set; }

	internal static GameObject Player, Player2, PlayerSidekick;

	internal static int    LevelIndex;
	internal static GameManager.GameModes GameMode;

	internal static bool ShowSubtitles;
	internal static bool UseHDR;
	internal static bool ShowFPS;
	internal static bool ShowSimpleActionUI;
	internal static bool IsGameStarted;
	internal static bool UnderWater;
	internal static int CutSceneIndex;
	internal static float ScrollSpeed;
	internal static bool CutSceneIsStarted;
	internal static int SpecialKeyEnemyBornIndex;
	internal static bool FreezeLandscape;
	internal static bool ShowPilotPortraits;
	internal static bool UseJoystickLikeMouse;
	internal static bool HintWasShownMalfunction;
	internal static int LevelAsteroids;
	internal static int LevelEnemies;
	internal static int LevelBoss;
	internal static int LevelStructures;
	internal static bool LevelSpawnedPowerup;
	internal static int ConfigurePlayerIndex = 0;

	public static bool IsReloaded = false;
	public static float TimeSpeed = 1f;

	/// <summary>
	/// Returns the first component of type T found on the transform itself, then up its parent
	/// chain, and otherwise default(T), which is null for component types.
	/// </summary>
	internal static T GetComponentHereOrParent<T>(Transform tr)
	{
		if (tr.GetComponent<T>() != null)
			return tr.GetComponent<T>();

		if (tr.parent != null && tr.GetComponentInParent<T>() != null)
			return tr.GetComponentInParent<T>();
		
		if (tr.parent != null && 
		    tr.parent.parent != null && 
		    tr.parent.GetComponentInParent<T>() != null)
			return tr.parent.GetComponentInParent<T>();

		return default;
	}
	
	/// <summary>
	/// Only direct children of GalaxySpawner are checked, because iterating a Transform yields just
	/// its immediate children. Returns null when the guard fails or no living enemy is found.
	/// </summary>
	internal static GameObject GetNearestEnemy(Vector3 position)
	{
		var       nearestDistance = float.MaxValue;
		GameObject nearestEnemy    = null;
		if (GameManager.Instance?.SpaceManagerGO != null)
		{
			// Iterate through all enemies in the scene.
			foreach(Transform child in GalaxySpawner.Instance.transform)
			{
				// An object counts only if it is tagged Enemy and has an EnemyController,
				// AsteroidController or SFB_DemoBomberBug that is not dead; other Enemy-tagged
				// objects are skipped.
				if (child.CompareTag("Enemy") && 
				    (child.GetComponent<EnemyController>() != null && !child.GetComponent<EnemyController>().IsDead ||
				     child.GetComponent<AsteroidController>() != null && !child.GetComponent<AsteroidController>().IsDead ||
				     child.GetComponent<SFB_DemoBomberBug>() != null && !child.GetComponent<SFB_DemoBomberBug>().IsDead))
				{
					// Check if the enemy's distance is less than the current nearest distance.
					if (Vector3.Distance(position, child.transform.position) < nearestDistance)
					{
						// Update the nearest distance and store the reference.
						nearestDistance = Vector3.Distance(position, child.transform.position);
						nearestEnemy = child.gameObject;
					}
				}
			}
		}

		// Now 'nearestEnemy' holds a reference to the nearest enemy.
		return nearestEnemy;
	}
	
	/// <summary>
	/// Routes the source to the GameOptions mixer group for its kind, then applies one shared 3D
	/// falloff. A null source logs an error and nothing is changed.
	/// </summary>
	internal static void ConfigureAudioSource(AudioSource audioSource, MixingType mixingType)
	{
		if (audioSource == null)
		{
			Debug.LogError("Missing audioSource");
			return;
		}
		if (mixingType == MixingType.Combat)
		{
			audioSource.outputAudioMixerGroup = GameOptions.Instance.combatMixer;
		}
		else if (mixingType == MixingType.SFX)
		{
			audioSource.outputAudioMixerGroup = GameOptions.Instance.sfxMixer;
		}
		else if (mixingType == MixingType.Engines)
		{
			audioSource.outputAudioMixerGroup = GameOptions.Instance.footstepMixer;
		}
		else
		{
			audioSource.outputAudioMixerGroup = GameOptions.Instance.mainMixer.outputAudioMixerGroup;
			Debug.LogError("Missing or unfound Ouput Mixer for: " + audioSource.gameObject.name);
		}

		// Mostly 3D sound, with the volume falling off logarithmically from full at 8 units toward
		// 32 units.
		audioSource.spatialBlend = 0.75f;
		audioSource.minDistance = 8;
		audioSource.maxDistance = 32;
		audioSource.rolloffMode = AudioRolloffMode.Logarithmic;
	}
    
    /// <summary>
    /// Designed for pure static classes
    /// </summary>
	public static bool Init()
	{
		// Any failure, including a panel name that is missing from the scene, lands in the catch,
		// which logs it and returns false. Panels found before the failure keep their references.
		try
		{
			// Starts the one-second window used by IncPlayerNotHitCombo.
			_lastNotHitTime = DateTime.Now;

			DataPath = Application.persistentDataPath;
			Debug.Log("Config DataPath: " + DataPath);
			// The return value of Init is this load result, so a first run with no settings file
			// returns false even when every panel is found.
			var loaded = LoadPlayerBinary();

			// GameObject.Find sees only active objects, so each panel must be active in the scene
			// when Init runs. It is found first and hidden afterwards; swapping that order would
			// make the lookup fail.
			PlayerHUDLeftPanel = GameObject.Find("PlayerHUDLeft");
			PlayerHUDLeftPanel.SetActive(false);
			PlayerHUDLeft = PlayerHUDLeftPanel.GetComponent<PlayerHUD>();

			PlayerHUDRightPanel = GameObject.Find("PlayerHUDRight");
			PlayerHUDRightPanel.SetActive(false);
			PlayerHUDRight = PlayerHUDRightPanel.GetComponent<PlayerHUD>();

			StartPanel = GameObject.Find("StartPanel");
			StartPanel.SetActive(false);

			GameDataPanel = GameObject.Find("GameDataPanel");
			GameDataPanel.SetActive(false);

			// Sets the panel history so the first SetGUI call has a previous panel to store in
			// OldPanel.
			LastPanel = StartPanel;

			// Title and logo are found but left visible; SetGUI later shows them only with the
			// start and player-selection panels.
			TitlePanel = GameObject.Find("TitlePanel");
			LogoPanel = GameObject.Find("LogoPanel");

			HelpPanel = GameObject.Find("HelpPanel");
			HelpPanel.SetActive(false);

			ExtrasPanel = GameObject.Find("ExtrasPanel");
			ExtrasPanel.SetActive(false);

			TrophiesPanel = GameObject.Find("TrophiesPanel");
			TrophiesPanel.SetActive(false);

			WaitPanel = GameObject.Find("WaitPanel");
			WaitPanel.SetActive(false);

			SelectPlayerPanel = GameObject.Find("SelectPlayerPanel");
			SelectPlayerPanel.SetActive(false);

			SelectPilotPanel = GameObject.Find("SelectPilotPanel");
			SelectPilotPanel.SetActive(false);

			StartConfigPanel1 = GameObject.Find("StartConfigPanel1");
			StartConfigPanel1.SetActive(false);

			StartConfigPanel2 = GameObject.Find("StartConfigPanel2");
			StartConfigPanel2.SetActive(false);

			BenchmarkPanel = GameObject.Find("BenchmarkPanel");
			BenchmarkPanel.SetActive(false);

			HintWithPausePanel = GameObject.Find("HintWithPausePanel");
			HintWithPausePanel.SetActive(false);
		
			ControlDetailsPanel = GameObject.Find("ControlDetailsPanel");
			ControlDetailsPanel.SetActive(false);

			OverviewMapPanel = GameObject.Find("OverviewMapPanel");
			OverviewMapPanel.SetActive(false);

			QuestOfDayPanel = GameObject.Find("QuestOfDayPanel");
			QuestOfDayPanel.SetActive(false);

			CreditsPanel = GameObject.Find("CreditsPanel");
			CreditsPanel.SetActive(false);

			GDRPPanel = GameObject.Find("GDRPPanel");
			GDRPPanel.SetActive(false);

			GDRPTextPanel = GameObject.Find("GDRPTextPanel");
			GDRPTextPanel.SetActive(false);

			LeaderBoardPanel = GameObject.Find("LeaderBoardPanel");
			LeaderBoardPanel.SetActive(false);

			WonTrophyPanel = GameObject.Find("WonTrophyPanel");
			WonTrophyPanel.SetActive(false);

			SelectControlPanel = GameObject.Find("SelectControlPanel");
			SelectControlPanel.SetActive(false);

			ConfigurePanel = GameObject.Find("ConfigurePanel");
			ConfigurePanel.SetActive(false);

			GameOverPanel = GameObject.Find("GameOverPanel");
			GameOverPanel.SetActive(false);

			ScoreInfoPanel = GameObject.Find("ScoreInfoPanel");
			ScoreInfoPanel.SetActive(false);

			HangarSummaryPanel = GameObject.Find("HangarSummaryPanel");
			HangarSummaryPanel.SetActive(false);

			PlayerInfoPanel = GameObject.Find("PlayerInfoPanel");
			PlayerInfoPanel.SetActive(false);

			ShipSettingsPanel = GameObject.Find("ShipSettingsPanel");
			ShipSettingsPanel.SetActive(false);

			AbilitiesPanel = GameObject.Find("AbilitiesPanel");
			AbilitiesPanel.SetActive(false);

			GameOptionsPanel = GameObject.Find("GameOptionsPanel");
			GameOptionsPanel.SetActive(false);

			SolvedQuestPanel = GameObject.Find("SolvedQuestPanel");
			SolvedQuestPanel.SetActive(false);

			AvailableModulesPanel = GameObject.Find("AvailableModulesPanel");
			AvailableModulesPanel.SetActive(false);

			MissionCompletedPanel = GameObject.Find("MissionCompletedPanel");
			MissionCompletedPanel.SetActive(false);

			ConfigureShipPanel = GameObject.Find("ConfigureShipPanel");
			ConfigureShipPanel.SetActive(false);

			ConfigureShipPartsPanel = GameObject.Find("ConfigureShipPartsPanel");
			ConfigureShipPartsPanel.SetActive(false);

			ConfigureShipPartDetailsPanel = GameObject.Find("ConfigureShipPartDetailsPanel");
			ConfigureShipPartDetailsPanel.SetActive(false);

			ConfigureShipPartDetailsEnhancePanel = GameObject.Find("ConfigureShipPartDetailsEnhancePanel");
			ConfigureShipPartDetailsEnhancePanel.SetActive(false);

			ConfigureShipPartSlotsPanel = GameObject.Find("ConfigureShipPartSlotsPanel");
			ConfigureShipPartSlotsPanel.SetActive(false);

			RotateShipPartSlotsPanel = GameObject.Find("RotateShipPartSlotsPanel");
			RotateShipPartSlotsPanel.SetActive(false);

			ConfigureColorPanel = GameObject.Find("ConfigureColorPanel");
			ConfigureColorPanel.SetActive(false);

			// Keeps a list that is already filled, so an earlier load survives a second Init call.
			if (Players == null)
			{
				Players = new List<PlayerManager.PlayerData>();
			}
			Scene = Scenes.GMenu;
			return loaded;
		}

		catch(Exception ex2)
        {
			Debug.LogError("Error in globals.init: " + ex2);
			return false;
		}
	}

	/// <summary>
	/// Week number of today under the current culture's calendar week rule and first day of week,
	/// so the result can differ between locales.
	/// </summary>
	internal static int GetWeek()
	{
		CultureInfo ciCurr = CultureInfo.CurrentCulture;

		var weekOfYear = ciCurr.Calendar.GetWeekOfYear(
			DateTime.Now, ciCurr.DateTimeFormat.CalendarWeekRule,
			ciCurr.DateTimeFormat.FirstDayOfWeek);
		return weekOfYear;
	}


	/// <summary>
	/// Returns true only when an existing settings file was read. When none exists, the current
	/// PlayerBinary is written as a new file and false is returned. Any exception is logged and
	/// also returns false.
	/// </summary>
	public static bool LoadPlayerBinary()
	{
		// LocalSettings file
		var result = false;
		try
		{
			if (ES_Save.Exists("/PlayerData"))
			{
				// Settings File Exist.
				PlayerBinary = ES_Save.Load<PlayerBinaryStruct>("/PlayerData");
				result = true;
			}
			else
			{
				// Else create new file.
				ES_Save.Save(PlayerBinary, "PlayerData");
			}

			// Covers the first run and any loaded struct without a lock array; CreateLock fills
			// the lock, trophy and high-score members together.
			if (PlayerBinary.PlayerLock == null)
			{
				CreateLock();
			}

        }
        catch (Exception ex)
		{
			Debug.LogError("Error Load Player Binary: " + ex);
			return false;
		}
		return result;
	}

	/// <summary>
	/// Shows the requested panel and its companion panels and hides every other panel listed here.
	/// Panels not listed, such as HelpPanel, keep their state. With null, all listed panels are
	/// hidden and the history is left unchanged.
	/// </summary>
	internal static void SetGUI(GameObject panel)
	{
		// Overlay panels such as wait, credits, trophies and leaderboard are left out of the
		// history, so LastPanel still points to the screen to return to after they close.
		if (panel != null && 
		    panel != ConfigurePanel && 
		    panel != CreditsPanel &&
		    panel != WaitPanel &&
		    panel != GDRPPanel && 
		    panel != GDRPTextPanel && 
		    panel != ExtrasPanel && 
		    panel != BenchmarkPanel && 
		    panel != TrophiesPanel && 
		    panel != WonTrophyPanel && 
		    panel != LeaderBoardPanel)
        {
			OldPanel = LastPanel;
			LastPanel = panel;
		}

		MissionCompletedPanel.SetActive(panel == MissionCompletedPanel);

		// Title and logo go with both the start panel and player selection.
		TitlePanel.SetActive(panel == StartPanel || panel == SelectPlayerPanel);
		LogoPanel.SetActive(panel == StartPanel || panel == SelectPlayerPanel);

		OverviewMapPanel.SetActive(panel == OverviewMapPanel);
		QuestOfDayPanel.SetActive(panel == OverviewMapPanel);
		TrophiesPanel.SetActive(panel == TrophiesPanel);
		GameOverPanel.SetActive(panel == GameOverPanel);
		// The score summary appears under both the game-over panel and the mission-completed
		// panel.
		ScoreInfoPanel.SetActive(panel == GameOverPanel || panel == MissionCompletedPanel);
		// The hangar summary stays visible on every ship configuration screen, including part
		// details and slot rotation.
		HangarSummaryPanel.SetActive(
			panel == HangarSummaryPanel || 
			panel == ConfigureShipPanel ||
			panel == ConfigureShipPartsPanel ||
			panel == ConfigureShipPartDetailsPanel ||
			panel == ConfigureShipPartSlotsPanel ||
			panel == RotateShipPartSlotsPanel);
		ShipSettingsPanel.SetActive(panel == ShipSettingsPanel);
		AbilitiesPanel.SetActive(panel == AbilitiesPanel);
		BenchmarkPanel.SetActive(panel == BenchmarkPanel);
		GameOptionsPanel.SetActive(panel == GameOptionsPanel);
		SolvedQuestPanel.SetActive(panel == SolvedQuestPanel);
		StartPanel.SetActive(panel == StartPanel);
		StartConfigPanel1.SetActive(panel == StartConfigPanel1);
		StartConfigPanel2.SetActive(panel == StartConfigPanel2);
		HintWithPausePanel.SetActive(panel == HintWithPausePanel);
		GameDataPanel.SetActive(panel == GameDataPanel);
		ExtrasPanel.SetActive(panel == ExtrasPanel);
		SelectPlayerPanel.SetActive(panel == SelectPlayerPanel);
		SelectPilotPanel.SetActive(panel == SelectPilotPanel);
		ControlDetailsPanel.SetActive(panel == ControlDetailsPanel);
		SelectControlPanel.SetActive(panel == SelectControlPanel);
		CreditsPanel.SetActive(panel == CreditsPanel);
		GDRPPanel.SetActive(panel == GDRPPanel);
		GDRPTextPanel.SetActive(panel == GDRPTextPanel);
		LeaderBoardPanel.SetActive(panel == LeaderBoardPanel);

		ConfigurePanel.SetActive(panel == ConfigurePanel);
		ConfigureShipPanel.SetActive(panel == ConfigureShipPanel);
		// The parts list stays visible behind the part details and the slot rotation screens.
		ConfigureShipPartsPanel.SetActive(
			panel == ConfigureShipPartsPanel || 
			panel == ConfigureShipPartDetailsPanel || 
			panel == RotateShipPartSlotsPanel);
		ConfigureShipPartDetailsPanel.SetActive(panel == ConfigureShipPartDetailsPanel);
		ConfigureShipPartSlotsPanel.SetActive(panel == ConfigureShipPartSlotsPanel);
		RotateShipPartSlotsPanel.SetActive(panel == RotateShipPartSlotsPanel);
		ConfigureColorPanel.SetActive(panel == ConfigureColorPanel);
		WaitPanel.SetActive(panel == WaitPanel);

		// Help is closed through GameManager whenever any other panel is requested.
		if (panel != HelpPanel)
		{
			GameManager.Instance.CloseHelp();
		}

		// Every panel except the ship configuration panel puts the scene state back to the menu.
		if (panel != ConfigureShipPanel)
		{
			Scene = Scenes.GMenu;
		}
		// Only StartConfigPanel1 is translated with false; every other panel passes true.
		GameManager.Instance.TranslateGui(panel != StartConfigPanel1);
	}

	/// <summary>
	/// Indexes past the end are moved back by two, and negative indexes become 0. With two players,
	/// index 3 gives 1 and index -1 gives 0.
	/// </summary>
	internal static int SetPlayerIndex(int playerIndex)
	{
		if (playerIndex >= Players.Count)
			return playerIndex - 2;
		return Math.Max(0, playerIndex);
	}

	/// <summary>
	/// Set while a load or save is running. Both LoadGame and SaveGame skip their work while it is
	/// set, and every exit path clears it again.
	/// </summary>
	private static bool _loadorsave;
	public  static bool IsSideScroller = false;
	public  static bool IsSideScrollerOriginal = false;
	public  static bool IsSideScrollerOverwritten = false;
	public  static int CameraWasNear = 0;
	public  static float XMax = 28;
	public  static float ZMax = 16;
	public  static float Difficulty = 0;
	public  static float DifficultyFactor = 1.0f; // 1 : 1
	public  static int SlowTicks = 0;
	internal static GameObject
		LastPanel,
		OldPanel,
		CreditsPanel,
		GDRPPanel,
		GDRPTextPanel,
		LeaderBoardPanel,
		WonTrophyPanel;

	/// <summary>
	/// Reads the Players list from a file: the given path, or the current first player's slot file
	/// when the filename is empty. On failure it calls itself once with tryBackup set, so a damaged
	/// .sav falls back to the .backup copy. Returns true only after a full load.
	/// </summary>
	public static bool LoadGame(string filename = "", bool tryBackup = false)
	{
		try
		{
            LastSaveTime = DateTime.Now;
            DateTime modified = DateTime.Now;
            // When another load or save is running, nothing is read and false is returned.
            if (!_loadorsave)
			{
				Debug.Log("Load Game " + DataPath);
				_loadorsave = true;
				// A given .sav path is turned into the matching .backup path.
				if (tryBackup)
				{
					filename = filename.Replace(".sav", ".backup");
				}
				Stream originalStream;
				// The empty-filename branch needs Players[0] to exist already, because its
				// SaveGameSlot chooses the file.
				if (filename != "")
				{
					modified = File.GetLastWriteTime(filename);
					originalStream = File.Open(filename, FileMode.Open, FileAccess.Read);
				}
				else
				{
					if (tryBackup)
					{
						modified = File.GetLastWriteTime(DataPath + "/Players" + Players[0].SaveGameSlot + ".backup");
						originalStream = File.Open(DataPath + "/Players" + Players[0].SaveGameSlot + ".backup", FileMode.Open, FileAccess.Read);
					}
					else
					{
						modified = File.GetLastWriteTime(DataPath + "/Players" + Players[0].SaveGameSlot + ".sav");
						originalStream = File.Open(DataPath + "/Players" + Players[0].SaveGameSlot + ".sav", FileMode.Open, FileAccess.Read);
					}
				}
				// The whole Players list is replaced by the file's content, and the stream is
				// closed before quest data is checked.
				var bmFormat = new BinaryFormatter();
				Players = (List<PlayerManager.PlayerData>) bmFormat.Deserialize(originalStream);
				originalStream.Close();
				// *** Reset Quests
				if (modified.DayOfYear < DateTime.Now.DayOfYear || modified.Year < DateTime.Now.Year)
				{
					// Runs when the file was last written on an earlier calendar day. The year
					// test covers the new year: a file from 31 December read on 1 January has a
					// higher DayOfYear but an older Year.
					GameManager.Instance.ResetQuests(modified);
				}

				// Loaded players always start alive, whatever state was saved.
				Players[0].IsDead = false;
				if (Players.Count > 1)
				{
					Players[1].IsDead = false;
				}
				// HumanplayerCount follows the file, and the side-scroller mode, with its gravity,
				// comes from the first player.
				HumanplayerCount = Players.Count;
				SetGlobalsSideScroller(Players[0].SideScroller);
				Players[0].LevelSuccessful = false;

				// Daily and weekly quest counters are checked against today before the load counts
				// as successful.
				CheckQuestDoneDates();			
				Debug.LogWarning("Load Game Successful. Players : " + Players.Count + "/" + HumanplayerCount + " in: " + DataPath);

				_loadorsave = false;
                // SaveGame measures the first play-time slice from this moment.
                PlayStartTime = DateTime.Now;
                return true;
            }
		}
		catch (Exception e)
		{
			// Only the first failure retries, with tryBackup set; a backup failure is logged and
			// ends with false.
			if (!tryBackup)
			{
				Debug.LogError("Load Game Error: " + e);
				_loadorsave = false;
				return LoadGame(filename, true);
			}
			else
			{
				Debug.LogError("Load Game Backup Error: " + e);
				_loadorsave = false;
			}
		}
		return false;
	}

	/// <summary>
	/// Each daily quest slot whose stored date is before today is cleared and stamped with today,
	/// and the weekly quest is cleared when the stored week index is below the current week. It
	/// does nothing when there are no players.
	/// </summary>
	public static void CheckQuestDoneDates()
	{
		if (Players != null && Players.Count > 0)
		{
			if (Players[0].DayDone1Date.Date < DateTime.Now.Date)
			{
				ResetDay();
				Players[0].DayDone1     = false;
				Players[0].DayDone1Date = DateTime.Now.Date;
			}
			if (Players[0].DayDone2Date.Date < DateTime.Now.Date)
			{
				ResetDay();
				Players[0].DayDone2     = false;
				Players[0].DayDone2Date = DateTime.Now.Date;
			}
			// Weekly reset compares plain week numbers from GetWeek.
			int week = GetWeek();
			if (Players[0].WeekIndexDone < week)
			{
				ResetWeek();
				Players[0].WeekDone     = false;
				Players[0].WeekIndexDone = week;
			}
		}
	}

	/// <summary>
	/// Clears the first player's daily kill and collect counters. CheckQuestDoneDates can call it
	/// twice in one check, once for each daily slot, with the same result.
	/// </summary>
	public static void ResetDay()
	{
		Players[0].DayAsteroidsDestroyed  = 0;
		Players[0].DayBugsDestroyed       = 0;
		Players[0].DayInsectoidsDestroyed = 0;
		Players[0].DayPiratesDestroyed    = 0;
		Players[0].DayCollectedEnergyItems = 0;
		Players[0].DaySealifeDestroyed    = 0;
		Players[0].DayBossesDestroyed     = 0;
		Players[0].DayPassedAsteroids     = 0;
		Players[0].DayPassedEnemyMines    = 0;
	}
	/// <summary>
	/// Clears the first player's weekly counters.
	/// </summary>
	public static void ResetWeek()
	{
		Players[0].WeekAsteroidsDestroyed = 0;
		Players[0].WeekBossDestroyed1     = 0;
		Players[0].WeekBossDestroyed2     = 0;
		Players[0].WeekBossDestroyed3     = 0;
		Players[0].WeekCollectedMetal     = 0;
		Players[0].WeekBoughtShipparts    = 0;
	}

	/// <summary>
	/// Stores the mode both as current and as original, then updates gravity to match.
	/// </summary>
	public static void SetGlobalsSideScroller(bool sideScroller)
	{
		IsSideScroller         = sideScroller;
		IsSideScrollerOriginal = sideScroller;
		SetGravity();
	}

	/// <summary>
	/// Picks one of four gravity values from the mode and from whether a landscape is loaded. A
	/// side-scroller with no landscape gets -2.9, the top-down view with a landscape gets -9.81.
	/// Call it again after the landscape changes.
	/// </summary>
	public static void SetGravity()
	{
		if (IsSideScroller)
		{
			if (GameManager.Instance.CurrentLandscapeGO == null)
		    	Physics.gravity = new Vector3(0, -2.9f, 0);
			else
		    	Physics.gravity = new Vector3(0, -4.9f, 0);
		}
		else
		{
			if (GameManager.Instance.CurrentLandscapeGO == null)
		    	Physics.gravity = new Vector3(0, -6.9f, 0);
			else
		    	Physics.gravity = new Vector3(0, -9.81f, 0);
		}
	}

	/// <summary>
	/// Current depth-of-field values; SetDepthOfField updates them and pushes them to GameOptions.
	/// </summary>
	public static float
		DepthOfFieldTime,
		DepthOfFieldDistance = 40.0f,
		DepthOfFieldAperture = 5.0f,
		DepthOfFieldLength = 40.0f;

	/// <summary>
	/// Tells SaveGame whether play time is counted from PlayStartTime (first save) or from
	/// LastSaveTime (later saves).
	/// </summary>
	public static bool WasAlreadySaved;
	/// <summary>
	/// Writes the Players list to the slot's .sav file, then a separate .backup copy. Arcade mode
	/// never saves.
	/// </summary>
	public static void SaveGame()
	{
		if (GameMode != GameManager.GameModes.Arcade)
		{
			try
			{
				// The main save needs at least one player with planet data and no load or save in
				// progress; otherwise only the backup step below runs.
				if (Players != null && Players.Count > 0 && Players[0].Planets != null && Players[0].Planets.Count > 0 && !_loadorsave)
				{
					// Play time is added in slices. With a load at 10:00, a first save at 10:05
					// adds 5 minutes and a save at 10:12 adds 7 more.
					if (!WasAlreadySaved)
					{
						WasAlreadySaved          =  true;
						Players[0].PlayTime += DateTime.Now - PlayStartTime;
					}
					else
					{
						Players[0].PlayTime += DateTime.Now - LastSaveTime;				
					}
					LastSaveTime = DateTime.Now;
					_loadorsave    = true;

					// The settings record the path of the last written save, and they are stored
					// again right after the player file.
					PlayerBinary.LastSaveGame                  = DataPath + "/Players" + Players[0].SaveGameSlot + ".sav";
					Stream TestFileStream = File.Open(DataPath + "/Players" + Players[0].SaveGameSlot + ".sav", FileMode.Create, FileAccess.Write);
					var    serializer     = new BinaryFormatter();
					Debug.Log("Writing Players Data");
					serializer.Serialize(TestFileStream, Players);
					TestFileStream.Close();

					// Settings are saved only after the player file was written and closed.
					ES_Save.Save(PlayerBinary, "PlayerData");
					Debug.LogWarning("Save Game Successful, Players: " + Players.Count);
					_loadorsave = false;
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Save Game Error " + e);
				_loadorsave = false;
			}
			// The backup runs in its own try, so it is attempted even when the main save failed or
			// was skipped. A failure here is only logged.
			try
			{
				Stream TestFileStream2 = File.Open(DataPath + "/Players" + Players[0].SaveGameSlot + ".backup", FileMode.Create, FileAccess.Write);
				var    serializer      = new BinaryFormatter();
				serializer.Serialize(TestFileStream2, Players);
				TestFileStream2.Close();
			}
			catch (Exception e)
			{
				Debug.LogError("Save Game Backup Error " + e);
			}
			
		}
	}

	/// <summary>
	/// Allocates 25 trophy flags, 250 lock entries and an empty high-score list, then writes ship
	/// model values into fixed index ranges. Indexes outside these ranges stay 0.
	/// </summary>
	private static void CreateLock()
	{
		PlayerBinary.PlayerTrophy = new bool [25];
		PlayerBinary.PlayerLock = new int [250];
		PlayerBinary.LevelHighScores = new List<List<LevelHighScore>>();

		// Each loop's upper bound is exclusive, so this one fills indexes 4 to 19.
		for (var i = 4; i < 20; i++)
			PlayerBinary.PlayerLock[i] = (int)ShipDetails.ShipModels.Small1;
		for (var i = 103; i < 104; i++)
			PlayerBinary.PlayerLock[i] = (int)ShipDetails.ShipModels.SmallA;
		for (var i = 104; i < 110; i++)
			PlayerBinary.PlayerLock[i] = (int)ShipDetails.ShipModels.Joystick1Green;

		for (var i = 122; i < 123; i++)
			PlayerBinary.PlayerLock[i] = (int)ShipDetails.ShipModels.Large1;
		for (var i = 123; i < 126; i++)
			PlayerBinary.PlayerLock[i] = (int)ShipDetails.ShipModels.MediumA;
		for (var i = 126; i < 129; i++)
			PlayerBinary.PlayerLock[i] = (int)ShipDetails.ShipModels.MouseWhite;

		for (var i = 143; i < 147; i++)
			PlayerBinary.PlayerLock[i] = (int)ShipDetails.ShipModels.Medium1;
		for (var i = 147; i < 160; i++)
			PlayerBinary.PlayerLock[i] = (int)ShipDetails.ShipModels.Huge1;
		for (var i = 160; i < 163; i++)
			PlayerBinary.PlayerLock[i] = (int)ShipDetails.ShipModels.LargeA;

		for (var i = 166; i < 169; i++)
			PlayerBinary.PlayerLock[i] = (int)ShipDetails.ShipModels.HugeA;
		for (var i = 169; i < 180; i++)
			PlayerBinary.PlayerLock[i] = (int)ShipDetails.ShipModels.Keyboard;

		for (var i = 191; i < 195; i++)
			PlayerBinary.PlayerLock[i] = (int)ShipDetails.ShipModels.Joystick2Black;

		for (var i = 195; i < 200; i++)
			PlayerBinary.PlayerLock[i] = (int)ShipDetails.ShipModels.SmallA;
	}

	/// <summary>
	/// Packs a color as r, g, b, a, the order ColorFromFloat reads back.
	/// </summary>
	internal static float[] ColorToFloat(Color color)
	{
		return new []    {color.r, color.g, color.b, color.a};
	}

	/// <summary>
	/// Needs at least four elements; element 0 is red and element 3 is alpha.
	/// </summary>
	internal static Color ColorFromFloat(float[] myColor)
	{
		return new Color(myColor[0], myColor[1], myColor[2], myColor[3]);
	}

	/// <summary>
	/// Used for ambient effekts and stuff happens nearly every second
	/// </summary>
	public static bool IsRandom(int howOftenIn100000)
	{
		// The chance per frame depends on frame time. At 60 fps the range is about 0 to 1667, so a
		// value of 100 is true in about 6% of frames; at 30 fps the range doubles and the chance
		// halves. Values above the range are always true.
		var deltaT = Time.deltaTime * 100000;
		return howOftenIn100000 > Random.Range(0.0f, deltaT);
	}

	/// <summary>
	/// Saves only the settings struct, leaving the player save files untouched.
	/// </summary>
	internal static void SaveBinary() { ES_Save.Save(PlayerBinary, "PlayerData"); }

	/// <summary>
	/// Assigns a new Layer for all transforms in the object, skipping objects with the given tag and markers.
	/// </summary>
	public static void SetLayer(GameObject go, int layerNumber, string tag = "")
	{
		if (go == null)
			return;

		// Includes the root and inactive children.
		foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
		{
			// With an empty tag every transform is changed; otherwise objects with that tag or the
			// "Marker" tag keep their layer.
			if (tag=="" || trans.gameObject.tag != tag && trans.gameObject.tag != "Marker")
				trans.gameObject.layer = layerNumber;
		}
	}

	/// <summary>
	/// Only direct children are handled, each getting its own probe. Children that carry a
	/// ReflectionProbeGalaxy are skipped.
	/// </summary>
	internal static void SetReflectionsChildren(GameObject shipGO, float baseIntensity)
	{
		foreach (Transform child in shipGO.transform)
		{
			if (child.GetComponent<ReflectionProbeGalaxy>() == null)
            SetReflections(child.gameObject, baseIntensity, false);
		}
	}

	/// <summary>
	/// Does nothing at quality 0. Otherwise it reuses or adds a realtime reflection probe fitted to
	/// the object's renderers, with resolution, blend and shadow distance rising with QualityLevel.
	/// </summary>
	internal static void SetReflections(GameObject shipGO, float baseIntensity = 1.5f, bool searchChildren = false)
	{
		// When searchChildren is set, a probe on a child is reused before a new one is added to
		// the object.
		if (QualityLevel > 0)
		{
				var rpScript = shipGO.GetComponent<ReflectionProbe>();
				if (rpScript == null && searchChildren) 
					rpScript = shipGO.GetComponentInChildren<ReflectionProbe>();
				if (rpScript == null)
						rpScript = shipGO.AddComponent<ReflectionProbe>();
			// Probe importance equals the quality level, so higher settings give this probe
			// priority.
			rpScript.importance = QualityLevel;
			if (QualityLevel > 2)
			{
				// Above quality 2, an Enviro probe is also set up for standalone custom rendering.
				var epScript = shipGO.GetComponent<EnviroReflectionProbe>();
				if (epScript == null && searchChildren)
					epScript = shipGO.GetComponentInChildren<EnviroReflectionProbe>();
				if (epScript == null)
					epScript = shipGO.AddComponent<EnviroReflectionProbe>();
				epScript.standalone = true;
				epScript.customRendering = true;
			}

			rpScript.cullingMask = int.MaxValue;
			rpScript.boxProjection = true;
			// Extents are half the bounds size, so the probe spans 0.75 of the renderers' full
			// bounds; a ship 10 units wide gets a 7.5-unit probe.
			rpScript.size = GetMaxBounds(shipGO).extents * 1.5f;
			// Blend distance grows with quality: 4 at quality 1, 6 at quality 3.
			rpScript.blendDistance = 3 + QualityLevel;
			if (UnderWater)
			{
				rpScript.intensity = 0.1f;
			}
			else
			{
				rpScript.intensity = 1.2f;
			}

			rpScript.mode = ReflectionProbeMode.Realtime;
			rpScript.hdr = UseHDR;
			rpScript.refreshMode = ReflectionProbeRefreshMode.EveryFrame;
			rpScript.enabled = QualityLevel > 0;
			// Quality 3 gives 512 resolution, face-by-face time slicing and a shadow distance of
			// 24 + 3 × 16 = 72; quality 2 gives 256 and 32, and quality 1 gives 128 and 24.
			if (QualityLevel > 2)
			{
				rpScript.resolution = 512;
				rpScript.timeSlicingMode = ReflectionProbeTimeSlicingMode.IndividualFaces;
				rpScript.renderDynamicObjects = true;
				rpScript.shadowDistance = 24 + QualityLevel * 16;
			}
			else if (QualityLevel > 0)
			{
				if (QualityLevel==2)
				{
					rpScript.resolution = 256;
					rpScript.shadowDistance = 32;
				}
				else 
				{
					rpScript.resolution = 128;
					rpScript.shadowDistance = 24;
				}
				rpScript.timeSlicingMode = ReflectionProbeTimeSlicingMode.AllFacesAtOnce;
				rpScript.renderDynamicObjects = true;
			}
		}
	}

	/// <summary>
	/// Rebuilds a player's maximum and current stats from the active parts, upgrade levels, stat
	/// split, owned equipment and modules. Sets Rating and returns a localized summary. Any
	/// exception logs and returns "Data Error".
	/// </summary>
	internal static string CalcPlayerShip(int index)
	{
		try
		{
			if (Players == null || Players.Count == 0)
			{
				Players = new List<PlayerManager.PlayerData>(1);
			}
			// A player without ships gets one default ship with parts 601, 401 and 501 and the
			// front weapon 101.
			if (Players[index].SpaceShips == null || Players[index].SpaceShips.Count == 0)
			{
				InitPlayer(index);
				Players[index].SpaceShips[0].PartsActive.Add(601);
				Players[index].SpaceShips[0].PartsActive.Add(401);
				Players[index].SpaceShips[0].PartsActive.Add(501);
				Players[index].SpaceShips[0].WeaponFrontSlot = 101;
			}

			if (Players[index].SpaceShips != null)
			{
				// A zero life-energy share counts as unset, and the three shares default to
				// 34/33/33.
				if (Players[index].LifeEnergyPercentage == 0)
				{
					Players[index].LifeEnergyPercentage = 34;
					Players[index].MovementPercentage = 33;
					Players[index].ShootSpeedPercentage = 33;
				}
				// Maximums are cleared first because the loops below add to them.
				Players[index].MaxEndurance = 0;
				Players[index].MaxEnergy = 0;
				Players[index].MaxArmor = 0;
				Players[index].MaxSpeed = 0;
				// Every catalog part whose ID is active adds base + update × level; speed is
				// scaled by 2000, so Speed 1.5, SpeedUpdate 0.1 and level 2 add 3400.
				foreach (var item in PlayerCreator.instance.Cockpits)
				{
					if (Players[index].SpaceShips[0].PartsActive.Contains(item.ID))
					{
						var lev = GetLevelFromPart(index, item.ID);
						Players[index].MaxSpeed     += (item.Speed + item.SpeedUpdate * lev) * 2000;
						Players[index].MaxArmor     += item.Armor + item.ArmorUpdate * lev;
						Players[index].MaxEndurance += item.Endurance + item.EnduranceUpdate * lev;
						Players[index].MaxEnergy    += item.Energy + item.EnergyUpdate * lev;
					}
				}
				foreach (var item in PlayerCreator.instance.Bodies)
				{
					if (Players[index].SpaceShips[0].PartsActive.Contains(item.ID))
					{
						var lev = GetLevelFromPart(index, item.ID);
						Players[index].MaxSpeed     += (item.Speed + item.SpeedUpdate * lev) * 2000;
						Players[index].MaxArmor     += item.Armor + item.ArmorUpdate * lev;
						Players[index].MaxEndurance += item.Endurance + item.EnduranceUpdate * lev;
						Players[index].MaxEnergy    += item.Energy + item.EnergyUpdate * lev;
					}
				}              
				foreach (var item in PlayerCreator.instance.WingsLeft)
				{
					if (Players[index].SpaceShips[0].PartsActive.Contains(item.ID))
					{
						var lev = GetLevelFromPart(index, item.ID);
						Players[index].MaxSpeed     += (item.Speed + item.SpeedUpdate * lev) * 2000;
						Players[index].MaxArmor     += item.Armor + item.ArmorUpdate * lev;
						Players[index].MaxEndurance += item.Endurance + item.EnduranceUpdate * lev;
						Players[index].MaxEnergy    += item.Energy + item.EnergyUpdate * lev;
					}
				}
				foreach (var item in PlayerCreator.instance.SteeringsLeft)
				{
					if (Players[index].SpaceShips[0].PartsActive.Contains(item.ID))
					{
						var lev = GetLevelFromPart(index, item.ID);
						Players[index].MaxSpeed     += (item.Speed + item.SpeedUpdate * lev) * 2000;
						Players[index].MaxArmor     += item.Armor + item.ArmorUpdate * lev;
						Players[index].MaxEndurance += item.Endurance + item.EnduranceUpdate * lev;
						Players[index].MaxEnergy    += item.Energy + item.EnergyUpdate * lev;
					}
				}
				foreach (var item in PlayerCreator.instance.SteeringsRight)
				{
					if (Players[index].SpaceShips[0].PartsActive.Contains(item.ID))
					{
						var lev = GetLevelFromPart(index, item.ID);
						Players[index].MaxSpeed     += (item.Speed + item.SpeedUpdate * lev) * 2000;
						Players[index].MaxArmor     += item.Armor + item.ArmorUpdate * lev;
						Players[index].MaxEndurance += item.Endurance + item.EnduranceUpdate * lev;
						Players[index].MaxEnergy    += item.Energy + item.EnergyUpdate * lev;
					}
				}
				foreach (var item in PlayerCreator.instance.Engines)
				{
					if (Players[index].SpaceShips[0].PartsActive.Contains(item.ID))
					{
						var lev = GetLevelFromPart(index, item.ID);
						Players[index].MaxSpeed     += (item.Speed + item.SpeedUpdate * lev) * 2000;
						Players[index].MaxArmor     += item.Armor + item.ArmorUpdate * lev;
						Players[index].MaxEndurance += item.Endurance + item.EnduranceUpdate * lev;
						Players[index].MaxEnergy    += item.Energy + item.EnergyUpdate * lev;
					}
				}
				// Gets the summed weapon damage and the weapon text before the percentage bonuses
				// are added.
				var strWeapon = GetWeaponString(index, out var damage);

				// The movement share adds 68 per percent, so 33 adds 2244 speed.
				Players[index].MaxSpeed     += Players[index].MovementPercentage * 68; // 0 - 6800 : + 6800
				Players[index].MaxEndurance += Players[index].ShootSpeedPercentage / 30; // 2 - 6 | 0 - 9
				Players[index].MaxEnergy    += Players[index].LifeEnergyPercentage / 24; // 10 - 15 | 0 - 19

				//ProtectiveShield
				if (Players[index].PartsOwned.Contains(906))
				{
					// An owned protective shield adds a flat 10 energy, then its catalog
					// EnergyUpdate for each upgrade level.
					Players[index].MaxEnergy      += 10;
					var lev = GetLevelFromPart(Globals.ConfigurePlayerIndex, 906);
					var part = PlayerCreator.instance.EquipmentLeft.FirstOrDefault(x => x.ID == 906);
					Players[index].MaxEnergy += lev * part.EnergyUpdate; // 2|3..25
				}
				//ConcussionAbsorber
				if (Players[index].PartsOwned.Contains(907))
				{
					// An owned concussion absorber adds a flat 5 endurance, then its catalog
					// EnduranceUpdate for each upgrade level.
					Players[index].MaxEndurance   += 5;
					var lev  = GetLevelFromPart(Globals.ConfigurePlayerIndex, 907);
					var part = PlayerCreator.instance.EquipmentLeft.FirstOrDefault(x => x.ID == 907);
					Players[index].MaxEndurance += lev * part.EnduranceUpdate; // 2|3..10
				}

				// Current stats start at their maximums before module bonuses are applied on top.
				Players[index].Speed      = Players[index].MaxSpeed;
				Players[index].Endurance  = Players[index].MaxEndurance;
				Players[index].Energy     = Players[index].MaxEnergy;
				Players[index].Armor      = Players[index].MaxArmor;

				// Module 11 adds 10% energy, 12 adds 20% endurance and 13 adds 25% armor, only for
				// a living player; module 5 adds 10% speed even when the player is dead. Energy 20
				// with module 11 becomes 22.
				if (Players[index].Modules != null)
				{
					if (Players[index].Modules.Contains(11) && !Players[index].IsDead)
					{
						Players[index].Energy = Players[index].Energy + Players[index].Energy * 10 / 100;
					}
					if (Players[index].Modules.Contains(12) && !Players[index].IsDead)
					{
						Players[index].Endurance = Players[index].Endurance + Players[index].Endurance * 20 / 100;
					}
					if (Players[index].Modules.Contains(13) && !Players[index].IsDead)
					{
						Players[index].Armor = Players[index].Armor + Players[index].Armor * 25 / 100;
					}
					if (Players[index].Modules.Contains(5))
					{
						Players[index].Speed = Players[index].Speed + Players[index].Speed * 10 / 100;
					}
				}
				// MaxSpeed 20000, armor 10, endurance 4, energy 12 and damage 5 give 1 + 2 + 3 + 2
				// + 5 = 13.
				Players[index].Rating = (Players[index].MaxSpeed - 12000) / 8000 + Players[index].MaxArmor - 8 +
				                    ((Players[index].MaxEndurance - 2) * 1.5f) + Players[index].MaxEnergy - 10 +
				                    damage;
				// One line for each stat with the share bonus, then damage with the weapon text in
				// brackets.
				return string.Format("{0}: {1}", GUITranslator.Instance.GetLocalisedText("_Armor"), Players[index].MaxArmor) + "\n" +
				       GUITranslator.Instance.GetLocalisedText("_Energy") + ": " + Players[index].MaxEnergy.ToString("F1") + "+" + ((Players[index].LifeEnergyPercentage) / 24).ToString("F1") + "\n" +
				       GUITranslator.Instance.GetLocalisedText("_Endurance") + ": " + Players[index].MaxEndurance.ToString("F1") + "+" + ((Players[index].ShootSpeedPercentage) / 30).ToString("F1") + 
				       string.Format("\n{0}: {1}+{2}", GUITranslator.Instance.GetLocalisedText("_Speed"), Players[index].MaxSpeed, Players[index].MovementPercentage * 68) + 
				       "\n" + GUITranslator.Instance.GetLocalisedText("_Damage") + ": " + damage.ToString("F1") + " (" + strWeapon + ")";
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("Error in CalcPlayerShip for index " + index + ": " + ex);
			return "Data Error";
		}
		return "No Data";
	}

	/// <summary>
	/// Damage is the slot part's base damage plus the viewer part's DamageUpdate times the player's
	/// level for that part. The text is "G" for Gatling parts, otherwise the first letter of the
	/// part text. An unknown part gives 0 and an empty string.
	/// </summary>
	public static string GetDamage(int partId, int playerIndex, out float damage)
	{
		damage = 0;
		var part = ShipPartViewer.instance.GetShipPartById(partId);
		if (part != null)
		{
			// The name test is case-insensitive because the text is lowered first.
			if (part.Text.ToLower().Contains("gatling"))
			{
				damage =  PlayerCreator.instance.GetSlotPart(partId).Damage + part.DamageUpdate * GetLevelFromPart(playerIndex, partId);
				return "G";
			}
			else
			{
				damage =  PlayerCreator.instance.GetSlotPart(partId).Damage + part.DamageUpdate * GetLevelFromPart(playerIndex, partId);
				return part.Text[0] + ""; 
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Adds damage from the front slot, the wing slots and the body slots, counting each slot above
	/// 0 and raising the player's Rating for each.
	/// </summary>
	private static string GetWeaponString(int playerIndex, out float damage)
	{
		damage = 0;
		float damageAdd;
		var   strWeapon = "";
		var   count   = 0;
		var slotId = Players[playerIndex].SpaceShips[0].WeaponFrontSlot;
		var add = GetDamage(slotId, playerIndex, out damageAdd);
		damage +=  damageAdd;
		if (slotId>0)
		{
			count++;
			Players[playerIndex].Rating += (PlayerCreator.instance.GetSlotPart(slotId).Damage - 1) * 3f;
		}
		strWeapon += add;
		foreach (var item in Players[playerIndex].SpaceShips[0].WeaponWingSlots)
		{
			if (item > 0)
			{
				count++;
				Players[playerIndex].Rating += PlayerCreator.instance.GetSlotPart(item).Damage * 3f;
				add = GetDamage(item, playerIndex, out damageAdd);
				damage += damageAdd;
				strWeapon += add;
			}
		}
		foreach (var item in Players[playerIndex].SpaceShips[0].WeaponBodySlots)
		{
			if (item > 0)
			{
				count++;
				Players[playerIndex].Rating += PlayerCreator.instance.GetSlotPart(item).Damage * 3f;
				add = GetDamage(item, playerIndex, out damageAdd);
				damage += damageAdd;
				strWeapon += add;
			}
		}

		// The returned text is the slot count and an asterisk; a front weapon plus two wing
		// weapons gives "3*".
		strWeapon = count + "*";
		return strWeapon;
	}

	/// <summary>
	/// Appends the part's damage at the player's upgrade level to the text; Damage 2, DamageUpdate
	/// 0.5 and level 3 append 3.5.
	/// </summary>
	private static string GetWeaponStringPart(int playerIndex, ShipPart part, string text)
	{
		var lev = GetLevelFromPart(playerIndex, part.ID);
		text += (part.Damage + part.DamageUpdate * lev).ToString();
		return text;
	}

	/// <summary>
	/// Gives a player with no ships one empty ship named from InitShipName. A list that already has
	/// ships is left alone.
	/// </summary>
	public static void InitPlayer(int index)
	{
		if (Players[index].SpaceShips == null)
		{
			Players[index].SpaceShips = new List<PlayerManager.SpaceShip>(1);
		}
		if (Players[index].SpaceShips.Count == 0)
		{
			Players[index].SpaceShips.Add(new PlayerManager.SpaceShip
			{
				ShipName = Players[index].InitShipName
			});
			Players[index].SpaceShips[0].PartsActive = new List<int>();
			// Six wing slots with matching rotations and two body slots, all 0, which the weapon
			// loops treat as empty.
			Players[index].SpaceShips[0].WeaponWingSlots = new List<int> { 0, 0, 0, 0, 0, 0 };
			Players[index].SpaceShips[0].WeaponWingRotation = new List<int> { 0, 0, 0, 0, 0, 0 };
			Players[index].SpaceShips[0].WeaponBodySlots = new List<int> { 0, 0 };
		}
	}

	/// <summary>
	/// Turns on gravity for every Enemy-tagged direct child of GalaxySpawner that has a Rigidbody,
	/// so they fall; no object is destroyed here.
	/// </summary>
	public static void RemoveAllEnemies()
	{
		foreach(Transform child in GalaxySpawner.Instance.transform)
		{
			if (child.CompareTag("Enemy") && child.GetComponent<Rigidbody>()!=null)
			{
				child.GetComponent<Rigidbody>().useGravity = true;
			}
		}
	}

	/// <summary>
	/// The damage value is also the radius: objects closer than it are pushed and lose damage minus
	/// distance. With damage 8 at distance 3, an enemy loses 5 energy and gets a force of 160 with
	/// a radius of 500. Only the first matching branch is used for each object.
	/// </summary>
	public static void ExplodeWithForceAndDamage(Transform transform, int index, int damage = 8)
	{
		foreach (Transform obj in GalaxySpawner.Instance.transform)
		{
			var dist = Vector3.Distance(obj.position, transform.position);
			// Only direct children of GalaxySpawner are scanned, so objects placed elsewhere are
			// never hit.
			if (dist< damage)
			{
				if (obj.GetComponent<EnemyController>() != null)
				{
					obj.GetComponent<Rigidbody>().AddExplosionForce(160f, transform.position, 100 * (8 - dist));
					obj.GetComponent<EnemyController>().ReduceEnergy(damage - dist, -1);
				}
				else if (obj.GetComponent<AsteroidController>() != null)
				{
					obj.GetComponent<Rigidbody>().AddExplosionForce(160f, transform.position, 100 * (8 - dist));
					obj.GetComponent<AsteroidController>().ReduceEnergy(damage - dist, transform.position, -1, false);
				}
				else if (obj.GetComponent<SFB_DemoBomberBug>() != null)
				{
					obj.GetComponent<Rigidbody>().AddExplosionForce(160f, transform.position, 100 * (8 - dist));
					obj.GetComponent<SFB_DemoBomberBug>().ReduceEnergy(damage - dist, transform.position, -1);
				}					
				else if (obj.GetComponent<EnemyMineController>() != null)
				{
					obj.GetComponent<Rigidbody>().AddExplosionForce(160f, transform.position, 100 * (8 - dist));
					obj.GetComponent<EnemyMineController>().ReduceEnergy(damage - dist, index);
				}
				else if (obj.GetComponent<PlayerControl>() != null && index < 0)
				{
					// Players are hurt only when index is negative, and lose half of 8 minus
					// distance; at distance 3 that is 2.5.
					obj.GetComponent<Rigidbody>().AddExplosionForce(160f, transform.position, 100 * (8 - dist));
					if (obj.GetComponent<PlayerControl>().PlayerIndex == 0)
					{
						PlayerHUDLeft.ReduceEnergy((8 - dist)/2);
					}
					else
					{
						PlayerHUDRight.ReduceEnergy((8 - dist) / 2);
					}
				}
				else if (obj.CompareTag("EnemyBullet"))
				{
					obj.GetComponent<BulletController>().Explode();
				}
				else if (obj.CompareTag("RocketEnemy"))
				{
					obj.GetComponent<RocketController>().Explode();
				}
			}
		}
	}
	/// <summary>
	/// Replaces the planet list with 52 new planets; only planet 0 is free to play, and each loot
	/// factor starts at 1.
	/// </summary>
	internal static void InitPlanets(int playerIndex)
	{
		Players[playerIndex].Planets = new List<PlanetData>(52);
		for (int i = 0; i < 52; i++)
		{
			var newPlanet = new PlanetData();
			if (i==0)
			{
				newPlanet.IsFreeToPlay = true;
			}
			newPlanet.LootFactor = 1.0f;
			Players[playerIndex].Planets.Add(newPlanet);
		}
	}

	/// <summary>
	/// Returns 0 for player indexes above 1, for players without upgrades and for parts never
	/// upgraded; otherwise the level of the first matching upgrade entry.
	/// </summary>
	public static int GetLevelFromPart(int playerIndex, int partID)
	{
		if (playerIndex>1 || Players[playerIndex].Upgrades == null || Players[playerIndex].Upgrades.Count == 0)
		{
			return 0;
		}
		var pl = Players[playerIndex].Upgrades.FirstOrDefault(x => x.PartID == partID);
		if (pl != null)
		{
			return pl.Level;
		}
		return 0;
	}

	/// <summary>
	/// Only active renderers are included, because GetComponentsInChildren skips inactive ones by
	/// default.
	/// </summary>
	public static Bounds GetMaxBounds(GameObject go)
	{
		// Starting with a zero-size box at the object's position keeps the pivot inside the result
		// even when the renderers are elsewhere.
		var bounds = new Bounds(go.transform.position, Vector3.zero);
		foreach (var currRenderer in go.GetComponentsInChildren<Renderer>())
		{
			bounds.Encapsulate(currRenderer.bounds);
		}
		return bounds;
	}
	/// <summary>
	/// Sets the first player's overall score to the sum of all planet high scores, then saves
	/// outside Arcade mode.
	/// </summary>
	internal static void CalcOverallScore()
	{
		if (Players != null && Players.Count > 0)
		{
			Players[0].OverallScore = 0;
			// The sum is taken only when the planet list is longer than LevelIndex - 1; otherwise
			// the score stays 0.
			if (Players[0].Planets != null && Players[0].Planets.Count > LevelIndex-1)
			{
				for (int i = 0; i < Players[0].Planets.Count; i++)
				{
					Players[0].OverallScore += Players[0].Planets[i].Hiscore;
				}
			}
		}
		if (GameMode != GameManager.GameModes.Arcade)
		{
			SaveGame();
		}
	}

	/// <summary>
	/// Scales every particle system on the object and its children by the same factor.
	/// </summary>
	public static void ScaleParticleSystem(GameObject particleSystem, float scale, bool scaleTransformLocalPosition)
	{
		foreach (var ps in particleSystem.GetComponentsInChildren<ParticleSystem>())
		{
			ps.ScalePS(scale, scaleTransformLocalPosition);
		}
	}

	/// <summary>
	/// Module properties write through to the system, but curve values are structs, so each is
	/// copied, scaled and assigned back.
	/// </summary>
	private static void ScalePS(this ParticleSystem particleSystem, float scale, bool scaleTransformLocalPosition) 
	{
		if (scaleTransformLocalPosition) 
		{
			particleSystem.transform.localPosition *= scale;
		}

		var main      = particleSystem.main;
		var shape     = particleSystem.shape;
		var velo      = particleSystem.velocityOverLifetime;
		var limit     = particleSystem.limitVelocityOverLifetime;
		var force     = particleSystem.forceOverLifetime;
		
		// Without this reassignment, the scaled copy would be thrown away.
		var startSpeed = main.startSpeed;
		startSpeed.constantMin *= scale;
		startSpeed.constantMax *= scale;
		main.startSpeed = startSpeed;

		var startSize = main.startSize;
		startSize.constantMin *= scale;
		startSize.constant *= scale;
		main.startSize = startSize;

		main.startSizeMultiplier  *= scale;
		main.startSizeXMultiplier *= scale;
		main.startSizeYMultiplier *= scale;
		main.startSizeZMultiplier *= scale;

		// Emitter shape, angle and direction spread are multiplied by the same factor as the sizes
		// and speeds.
		shape.radius                    *= scale;
		shape.scale                     *= scale;
		shape.angle                     *= scale;

		shape.randomDirectionAmount     *= scale;
		shape.sphericalDirectionAmount  *= scale;
		shape.normalOffset              *= scale;

		// Each axis of velocity and force over lifetime scales its constant range the same way.
		var velocity = velo.x;
		velocity.constantMin *= scale;
		velocity.constantMax *= scale;
		velo.x = velocity;

		velocity = velo.y;
		velocity.constantMin *= scale;
		velocity.constantMax *= scale;
		velo.y = velocity;

		velocity = velo.z;
		velocity.constantMin *= scale;
		velocity.constantMax *= scale;
		velo.z = velocity;

		var force1 = force.x;
		force1.constantMin *= scale;
		force1.constantMax *= scale;
		force.x = force1;

		force1 = force.y;
		force1.constantMin *= scale;
		force1.constantMax *= scale;
		force.y = force1;

		force1 = force.z;
		force1.constantMin *= scale;
		force1.constantMax *= scale;
		force.z = force1;
	}


	/// <summary>
	/// Summary for save slot i, or empty when that slot has no file.
	/// </summary>
	public static string GetGameData(int i)
	{
		if (File.Exists(DataPath + "/Players" + i + ".sav"))
		{
			return GetGameData(DataPath + "/Players" + i + ".sav");
		}
		return string.Empty;
	}


	/// <summary>
	/// Reads a save without changing Players and returns a short text with the player count and
	/// pilot names. When a .sav cannot be read it shows the matching .backup instead; a second
	/// failure returns an empty string.
	/// </summary>
	public static string GetGameData(string file)
	{
		if (File.Exists(file))
		{
			using Stream originalStream = File.Open(file, FileMode.Open, FileAccess.Read);
			var bmFormat = new BinaryFormatter();
			List<PlayerManager.PlayerData> playersLocal;
			try
			{
				playersLocal = (List<PlayerManager.PlayerData>) bmFormat.Deserialize(originalStream);
			}
			catch (Exception)
			{
				// A save that cannot be read shows its backup, which LoadGame falls back to.
				return file.EndsWith(".sav") ? GetGameData(file.Replace(".sav", ".backup")) : string.Empty;
			}
			originalStream.Close();
			// A file with one player names one pilot; any other count reads the first two names.
			if (playersLocal.Count == 1)
			{
				return "\n" + playersLocal.Count + "Player, \n" + playersLocal[0].PilotName;
			}
			else
			{
				return "\n" + playersLocal.Count + "Players\n" + playersLocal[0].PilotName + " & " + playersLocal[1].PilotName;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Picks a uniform point in the box's local space, then converts it to world space, so rotation
	/// and scale are respected.
	/// </summary>
	public static Vector3 GetRandomPointInsideCollider(BoxCollider boxCollider)
	{
		Vector3 extents = boxCollider.size/2f;
		var    point   = new Vector3(Random.Range(-extents.x, extents.x), Random.Range(-extents.y, extents.y), Random.Range(-extents.z, extents.z)) + boxCollider.center;
		return boxCollider.transform.TransformPoint(point);
	}
	/// <summary>
	/// Samples the world bounding box and keeps a point only if ClosestPoint returns it unchanged,
	/// which means it is inside.
	/// </summary>
	public static Vector3 GetRandomPointInsideCollider(Collider collider, int tried = -1)
	{
		Vector3 point = new Vector3(
			Random.Range(collider.bounds.min.x, collider.bounds.max.x),
			Random.Range(collider.bounds.min.y, collider.bounds.max.y),
			Random.Range(collider.bounds.min.z, collider.bounds.max.z)
		);

		if (point != collider.ClosestPoint(point))
		{
			// Starting from -1, the search tries about a dozen points; after the last one the
			// error is logged and that point is returned even if it lies outside.
			if (tried < 10)
			{
				point = GetRandomPointInsideCollider(collider, tried + 1);
            }
			else
			{
	            Debug.LogError("Out of the collider! Looking for other point...");
			}
		}

		return point;
	}


	/// <summary>
	/// Depth-first search returning the first transform whose lowered name contains childName, and
	/// childName2 when given. Only the child's name is lowered, so both search strings must be
	/// lowercase.
	/// </summary>
	public static Transform FindChild(string childName, Transform parent, string childName2 = "", bool snapToo = true)
	{
		foreach (Transform child in parent)
		{
			// When snapToo is set, names containing "snap" never match.
			if (child.name.ToLower().Contains(childName) && childName2 == "" && 
			    (!snapToo || !child.name.ToLower().Contains("snap")))
			{
				return child;
			}
			if (child.name.ToLower().Contains(childName) && child.name.ToLower().Contains(childName2) && 
			    (!snapToo || !child.name.ToLower().Contains("snap")))
			{
				return child;
			}
			// Each child's own subtree is searched before its next sibling.
			Transform child_ = FindChild(childName, child, childName2);
			if (child_ != null)
			{
				return child_;
			}
		}
		return null;
	}

	/// <summary>
	/// Disables the active lights on the object and its children.
	/// </summary>
	internal static void TurnOffLights(GameObject gameObject)
	{
		foreach (var item in gameObject.GetComponentsInChildren<Light>())
		{
			item.enabled = false;
		}
	}

	/// <summary>
	/// Sets size and emission rate on every particle system under the engine and returns the
	/// highest rate set, or 0 when there are none.
	/// </summary>
	public static float SetRate(GameObject engineGO, float rate, float size, float engineSize, float duration = 0)
	{
		var result = 0f;
		foreach (var pss in engineGO.GetComponentsInChildren<ParticleSystem>())
		{
			// Size grows by a tenth of the engine size; size 1 with engine size 5 gives 1.5.
			pss.startSize = size + engineSize / 10;
			var em = pss.emission;
			// A positive duration restarts each system cleared, with duration and lifetime both
			// set to it.
			if (duration > 0)
			{
				pss.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
				var m = pss.main;
				m.duration = duration;
				m.startLifetime = duration;
				if (engineGO.activeInHierarchy)
				{
					pss.Play();
				}
			}
			em.rateOverTime = rate;
			// Every system gets the same rate, so the result is that rate whenever one system
			// exists.
			if (result < rate)
			{
				result = rate;
			}
			if (!pss.isPlaying)
			{
				pss.Play();
			}
		}
		return result;
	}

	/// <summary>
	/// Stops every particle system on the object and its children, turning off auto-destruct first
	/// so stopping does not destroy them.
	/// </summary>
	internal static void StopParticleSystems(GameObject go)
	{
		foreach (var item in go.GetComponentsInChildren<CFX_AutoDestructShuriken>())
		{
			item.GetComponent<CFX_AutoDestructShuriken>().enabled = false;
		}
		foreach (var item in go.GetComponents<ParticleSystem>())
		{
			item.Stop();
			// Muzzle-flash objects named with "wfx_mf" are also deactivated.
			if (item.name.ToLower().Contains("wfx_mf"))
			{
				item.gameObject.SetActive(false);
			}
		}
		foreach (var item in go.GetComponentsInChildren<ParticleSystem>())
		{
			item.Stop();
			if (item.name.ToLower().Contains("wfx_mf"))
			{
				item.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Gives the material to the root renderer and to every child renderer not tagged Particle.
	/// Renderer.material creates a separate instance on each renderer.
	/// </summary>
	internal static void SetMaterial(GameObject addGo, Material material)
	{
		if (addGo.GetComponent<Renderer>() != null)
		{
			addGo.GetComponent<Renderer>().material = material;
		}
		foreach (var rendC in addGo.GetComponentsInChildren<Renderer>())
		{
			if (!rendC.CompareTag("Particle"))
			{
				rendC.GetComponent<Renderer>().material = material;
			}
		}
	}

	/// <summary>
	/// Set in Init and moved forward each time IncPlayerNotHitCombo counts.
	/// </summary>
	private static DateTime _lastNotHitTime;

	/// <summary>
	/// Increases the not-hit combo at most once per second. Player 1 counts only when its object
	/// exists and LevelIndex is above 0; player 2 counts when there are two players and its object
	/// exists.
	/// </summary>
	internal static void IncPlayerNotHitCombo()
	{
		if ((DateTime.Now - _lastNotHitTime) > TimeSpan.FromMilliseconds(999))
		{
			_lastNotHitTime = DateTime.Now;
			if (Player != null && LevelIndex > 0)
			{
				ComboPlayerWasNotHitP1++;
			}
			if (Players.Count > 1 && Player2   != null)
			{
				ComboPlayerWasNotHitP2++;
			}
		}
	}

	/// <summary>
	/// Sets the tag on the object and all descendants, including inactive ones; the tag must be
	/// defined in the project or Unity throws.
	/// </summary>
	internal static void AddTagRecursively(Transform trans, string tag)
	{
		trans.gameObject.tag = tag;
		if (trans.childCount > 0)
		{
			foreach (Transform item in trans)
			{
				AddTagRecursively(item, tag);
			}
		}
	}

	/// <summary>
	/// Zero-pads to the given width without cutting: VZero(5, 42) is "00042" and VZero(2, 123) is
	/// "123".
	/// </summary>
	internal static string VZero(int length, int textValue)
	{
		return textValue.ToString("D" + length);
	}

	/// <summary>
	/// Per-player combo counters kept across frames.
	/// </summary>
	internal static int ComboBulletsP1,
		ComboBulletsP2,
		ComboDestroyP1,
		ComboPlayerWasNotHitP1,
		ComboPlayerWasNotHitP2;

	/// <summary>
	/// Case-insensitive mapping: "ultra" 3, "high" 2, "normal" 1, and anything else 0.
	/// </summary>
	public static int SetQuality(string qualityLevelOption)
	{
		if (qualityLevelOption.ToLower() == "ultra")
		{
			return 3;
		}
		if (qualityLevelOption.ToLower() == "high")
		{
			return 2;
		}
		if (qualityLevelOption.ToLower() == "normal")
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Gives each player that has no module list one with five entries of -1, which match none of
	/// the module numbers CalcPlayerShip tests.
	/// </summary>
	internal static void InitPlayerModules()
	{
		if (Players[0].Modules == null)
		{
			Players[0].Modules = new List<int>(5);
			if (Players[0].Modules.Count == 0)
			{
				Players[0].Modules.Add(-1);
				Players[0].Modules.Add(-1);
				Players[0].Modules.Add(-1);
				Players[0].Modules.Add(-1);
				Players[0].Modules.Add(-1);
			}
		}
		if (Players.Count > 1 && Players[1].Modules == null)
		{
			Players[1].Modules = new List<int>(5);
			if (Players[1].Modules.Count == 0)
			{
				Players[1].Modules.Add(-1);
				Players[1].Modules.Add(-1);
				Players[1].Modules.Add(-1);
				Players[1].Modules.Add(-1);
				Players[1].Modules.Add(-1);
			}
		}
	}

	/// <summary>
	/// With depth of field off, the stored values are not changed but are still sent to
	/// GameOptions.
	/// </summary>
	public static void SetDepthOfField(float distance, float aperture, float length)
	{
		if (UseDepthOfField)
		{
			// Zero distance and aperture select defaults: 54 and 2, with length 120 in
			// side-scroller mode while a player exists, and 40 otherwise.
			if (distance == 0 && aperture == 0)
			{
				if (Player != null)
				{
					if (IsSideScroller)
					{
						DepthOfFieldDistance = 54.0f;
						DepthOfFieldAperture = 2.0f;
						DepthOfFieldLength   = 120f;
					}
					else
					{
						DepthOfFieldDistance = 54.0f;
						DepthOfFieldAperture = 2.0f;
						DepthOfFieldLength = 40f;
					}
				}
				else
				{
					DepthOfFieldDistance = 54.0f;
					DepthOfFieldAperture = 2.0f;
					DepthOfFieldLength   = 40f;
				}
			}
			else
			{
				DepthOfFieldDistance = distance;
				DepthOfFieldAperture = aperture;
				DepthOfFieldLength   = length;
			} 
		}
#pragma warning disable CS0618
        GameOptions.Instance.SetGFXDepthOfField(DepthOfFieldDistance, DepthOfFieldAperture, DepthOfFieldLength);
#pragma warning restore CS0618

        }

    /// <summary>
    /// With a second player present, each call picks one of the two players with equal chance;
    /// otherwise it returns the first player.
    /// </summary>
    internal static GameObject GetPlayerTarget()
	{
		var result = Player;
		if (Player2 != null && Random.Range(0, 2) == 0)
		{
			result = Player2;
		}
		return result;
	}

	#region GoogleAdd

	public static bool GotF = true;


	#endregion
}
