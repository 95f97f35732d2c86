/*
 * Runs timed speech-and-subtitle sequences for levels and header cutscenes, and plays random pilot
 * radio chatter and enemy lines during play, showing portraits, subtitles, a centred title and a
 * pause hint panel while asking the music player to fade out. A parent component holds the shared
 * UI and audio references. In header mode, Init instantiates a cutscene prefab, copies those
 * references into the prefab's own component through InitCurrentCutsceneGO, and lets that
 * component run InitCutscenes. Playback is a chain of PlayCutScene coroutines: each one handles
 * the entry at _currentIndex, waits until the next entry's Starttime, advances the index and
 * starts the next step. BlendOut, BlendoutBetween and the DelayedBlendout coroutines take
 * portraits down once the matching AudioSource reports time 0, and turn the HUD weapons back on.
 * _lastFunkTime throttles chatter and enemy lines, while IsAborted and QuitEndStop stop a running
 * chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CutsceneInGameManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. The first component flagged IsParent becomes ParentInstance, and the first
	/// flagged IsInstance without IsParent becomes Instance; later components leave the statics
	/// unchanged. Init and EndCutScene read Instance directly, so it has to be registered before
	/// they run.
	/// </summary>
	public static CutsceneInGameManager ParentInstance;
	public static CutsceneInGameManager Instance;

	/// <summary>
	/// Header cutscene prefabs indexed by scene number. Init replaces an index past the end with 2,
	/// while StartCutScene clamps it to the last element, so the two paths treat a large index
	/// differently.
	/// </summary>
	public GameObject[] CutSceneHeader;
	/// <summary>
	/// Parent transform for instantiated header cutscenes. Its CutsceneInGameManager is also the
	/// source that InitCurrentCutsceneGO copies UI and audio references from.
	/// </summary>
	public GameObject CutsceneParentGO;
	public GameObject CurrentCutsceneGO;
	public GameObject LandscapeGO;
	/// <summary>
	/// Depth-of-field values that InitCurrentCutsceneGO reads from the cutscene prefab's component
	/// and hands to Globals.SetDepthOfField, together with DepthLength.
	/// </summary>
	public float DepthDistance = 0;
	public float DepthAperture = 0;
	/// <summary>
	/// Euler angles that Init applies to the overview map's sun light whenever the map is shown and
	/// has a SunLight.
	/// </summary>
	public Vector3 OverviewMapLightRotation = Vector3.zero;
	public float DepthLength = 40;

	/// <summary>
	/// When set, the first entry plays only after its own Starttime instead of at once,
	/// BlendInControls does nothing, and PlayCutScene skips its mid-sequence HUD switch.
	/// </summary>
	public bool InitWithStart;

	public bool IsInstance;
	public bool IsParent;

	/// <summary>
	/// Fallback source. PlaySFXLeft and PlaySFXRight play here when their side's source is inactive
	/// in the hierarchy, and PlaySFXEnemy uses it when no enemy portrait is shown.
	/// </summary>
	public AudioSource AudioSourceOwn;
	/// <summary>
	/// Filled by SetAudioSource from AudioSourceLeft1 or AudioSourceLeft2, depending on the first
	/// player's pilot. BlendoutBetween reads its time to decide whether the left line has finished.
	/// </summary>
	public AudioSource AudioSourceLeft;
	public AudioSource AudioSourceLeft1;
	public AudioSource AudioSourceLeft2;
	public AudioSource AudioSourceRight;
	public GameObject PSArmageddon;
	public GameObject PSArmageddon2;
	public GameObject PSPlayerExplosion;
	public GameObject DyingPartParticle;

	/// <summary>
	/// Text and image of the hint panel filled by FillHintWithPausePanel, which also pauses the
	/// game.
	/// </summary>
	public UnityEngine.UI.Text HintWithPauseText = default;
	public UnityEngine.UI.RawImage HintWithPauseImage;

	public Sprite EmptySprite;

	public RawImage LeftImage;
	public Image LeftAddonImage;
	public Image LeftGimmickImage;
	public Texture LeftTextureDefault;
	public Texture LeftTextureDefaultNeutral;
	public Texture LeftTextureDefaultHappy;
	public Texture LeftTextureDefaultAfraid;
	/// <summary>
	/// Shown by Update during the closed-eyes phase of the portrait blink; EmptySprite is used for
	/// the open phase.
	/// </summary>
	public Sprite LeftEyesShut;

	public RawImage LeftImageFemale;
	public Image LeftAddonImageFemale;
	public Image LeftGimmickImageFemale;
	public Texture LeftTextureDefaultFemale;
	public Texture LeftTextureDefaultNeutralFemale;
	public Texture LeftTextureDefaultHappyFemale;
	public Texture LeftTextureDefaultAfraidFemale;
	public Sprite LeftEyesShutFemale;

	public RawImage RightImage;
	public Image RightAddonImage;
	public Image RightGimmickImage;
	public Texture RightTextureDefault;
	public Texture RightTextureDefaultNeutral;
	public Texture RightTextureDefaultHappy;
	public Texture RightTextureDefaultAfraid;
	public Sprite RightEyesShut;

	public Sprite EnemySprite1;
	public Sprite EnemySprite2;

	public GameObject PortraitLeft;
	public GameObject PortraitRight;

	public UnityEngine.UI.Text SubtitleNameLeft;
	public UnityEngine.UI.Text SubtitleNameRight;
	public UnityEngine.UI.Text SubtitleNameEnemy;
	public UnityEngine.UI.Text Subtitle;
	public UnityEngine.UI.Text TitleMiddle;
	public UnityEngine.UI.Text HintLeft;
	public UnityEngine.UI.Text HintRight;

	/// <summary>
	/// Checked by PlayCutScene before each entry. StartCutScene sets it so that a running in-level
	/// sequence stops; Init and InitCutscenes clear it when they start a Story-mode sequence.
	/// </summary>
	public bool IsAborted;

	/// <summary>
	/// The event behind the latest chatter line on each side. SetFinalPilotFace turns it into the
	/// afraid, happy or neutral face. Init resets both to None, so faces after scripted lines stay
	/// neutral until chatter sets them again.
	/// </summary>
	private Happenings LastLeftHappening;
	private Happenings LastRightHappening;

	/// <summary>
	/// Wall-clock time of the last chatter or enemy line. The cooldowns in PlayInGameFunk and
	/// PlaySFXEnemy compare DateTime.Now against it, so they keep counting while Time.timeScale is
	/// zero.
	/// </summary>
	private DateTime _lastFunkTime = DateTime.Now;

	/// <summary>
	/// Clip pools, each clip tagged with the event it answers; GetRandomClip picks one matching
	/// entry. The first player uses the first pool with pilot index 0 and the female pool
	/// otherwise, and the second player always uses SpeechPlayer2InGame.
	/// </summary>
	public HappeningAudios[] SpeechPlayer1InGame;
	public HappeningAudios[] SpeechPlayer1FemaleInGame;
	public HappeningAudios[] SpeechPlayer2InGame;

	/// <summary>
	/// Row of CutScenes being played. It is set only by Init, and InitCutscenes reads whatever
	/// value is already stored on the instance.
	/// </summary>
	private int _currentScene;
	/// <summary>
	/// Entry within the row. PlayCutScene advances it after each wait, Init resets it to 0, and
	/// QuitEndStop moves it to int.MaxValue.
	/// </summary>
	private int _currentIndex;
	/// <summary>
	/// Header prefab index chosen by StartCutScene. EndCutScene starts a new game when it is 0 and
	/// no planet is selected.
	/// </summary>
	private int _currentHeaderScene;

	/// <summary>
	/// One timed line of a sequence. The flags choose how it is shown: IsPauseHint opens the hint
	/// panel, IsMiddleText shows the centred title, IsLeft shows the left pilot, and otherwise the
	/// right speaker is used.
	/// </summary>
	[Serializable]
	public class SpeechAndSubtitles
	{
		public bool IsMiddleText;
		public bool IsLeft;
		public bool IsPauseHint;
		public Texture HintTexture;
		/// <summary>
		/// Seconds from the start of the sequence. Only differences matter: the chain waits the
		/// next Starttime minus this one before the next entry, so a row in ascending order gives
		/// non-negative waits.
		/// </summary>
		public float Starttime;
		/// <summary>
		/// How long the line stays. The last entry waits this long before clearing. Earlier entries
		/// use it to schedule the portrait blendout, and only when it fits before the next entry
		/// starts.
		/// </summary>
		public float ShowLength;
		public AudioClip SpeechOrSound;
		public AudioClip SpeechOrSoundFemale;
		/// <summary>
		/// Localisation key passed to GUITranslator. For level 0 entries 3, 13 and 14, PlayCutScene
		/// overwrites it with the translated text after placeholder replacement.
		/// </summary>
		public string Subtitle;
		/// <summary>
		/// Set when the entry plays, so a second chain cannot play it again; Init and InitCutscenes
		/// reset the whole row to false.
		/// </summary>
		public bool IsPlayed;
		public bool AtBeginning = true;
		public bool FocusPlayer;
	}

	/// <summary>
	/// A scripted row. Rows are picked by array position (_currentScene); LevelIndex is not read in
	/// this class.
	/// </summary>
	[Serializable]
	public class CutSceneInLevel
	{
		public int LevelIndex;
		public SpeechAndSubtitles[] SpeechAndSubtitle;
	}

	/// <summary>
	/// Pairs a chatter clip with the event that triggers it; one event may have several clips.
	/// </summary>
	[Serializable]
	public struct HappeningAudios
	{
		public AudioClip Clip;
		public Happenings Happening;
	}

	/// <summary>
	/// Set once PlayCutScene has turned the player HUD on mid-sequence, so that switch happens at
	/// most once per Init.
	/// </summary>
	private bool _tutHud;
	/// <summary>
	/// Makes the escape hint in Init appear for the first header scene only, for the lifetime of
	/// this component.
	/// </summary>
	private bool _showedFirstSubtitle;

	public CutSceneInLevel[] CutScenes;

	public Texture HintMalfunction;
	/// <summary>
	/// Image for the hint that EndCutScene shows in level 1 when the first player owns fewer than
	/// five parts; it is read from the static Instance.
	/// </summary>
	public Texture HintWeakAndPowerless;

	/// <summary>
	/// Passed to EnemyActivation.ActivateEnemy for the enemy portrait; PlaySFXEnemy shows no
	/// portrait for None.
	/// </summary>
	[Serializable]
	public enum EnemyTypes
	{
		Bug,
		Dog,
		Drone,
		Pirate,
		Insectoid,
		BossLeviathan,
		BossXeniCrab,
		BossPirate,
		BossCube,
		MechTitan,
		Default,
		None,
		BossCastle,
		BossMiniBoss
	}

	/// <summary>
	/// Events that can trigger chatter. PlayInGameFunk reacts only to EnergyLow, ThankGod,
	/// GreatFind, BeenShot, ShotEnemy, DestroyedEnemy and ShotAsteroid. BeenHit still selects the
	/// afraid face in SetFinalPilotFace.
	/// </summary>
	public enum Happenings
	{
		None,
		BeenShot,
		EnergyLow,
		ShotEnemy,
		ThankGod,
		GreatFind,
		BeenHit,
		ShotAsteroid,
		DestroyedEnemy
	}

	/// <summary>
	/// Registers the static instances and picks the left voice source before Init runs.
	/// </summary>
	void Awake()
	{
		// The IsParent test comes second, so a component flagged both IsInstance and IsParent can
		// only become ParentInstance.
		if(IsInstance && Instance == null && !IsParent)
			Instance = this;
		else if(ParentInstance == null && IsParent)
			ParentInstance = this;

		SetAudioSource();
	}

	/// <summary>
	/// Chooses the left voice source: a first player with pilot index 0 uses AudioSourceLeft1, and
	/// any other index uses AudioSourceLeft2. When Globals.Players is null, the inspector value
	/// stays.
	/// </summary>
	void SetAudioSource()
	{
		if(Globals.Players != null)
		{
			if(Globals.Players[0].PilotIndex == 0)
				AudioSourceLeft = AudioSourceLeft1;
			else
				AudioSourceLeft = AudioSourceLeft2;
		}
	}

	public void Start()
	{
	}

	/// <summary>
	/// Prepares a sequence. Without headerScene, it resets the row's IsPlayed flags and, in Story
	/// mode with a non-empty row, starts PlayCutScene; otherwise it shows the HUD at once. With
	/// headerScene, it instantiates a cutscene prefab, wires it up and lets the prefab's component
	/// run InitCutscenes. Example: with 3 rows in CutScenes and currentScene 1 holding 4 entries in
	/// Story mode, the four flags are cleared and the chain starts at entry 0.
	/// </summary>
	public void Init(int currentScene, bool headerScene = false, bool inGame = true, bool noMap = false, GameObject thisScene = null)
	{
		RefreshPilots();

		SetAudioSource();

		LastLeftHappening = Happenings.None;
		LastRightHappening = Happenings.None;

		// The pilot label shows the name, a line break, then the ship name in brackets; the right
		// label is set only when there is a second player.
		Globals.PlayerHUDLeft.PilotNameText.text = Globals.Players[0].PilotName + "\n(" + Globals.Players[0].InitShipName + ")";
		if(Globals.Players.Count > 1)
			Globals.PlayerHUDRight.PilotNameText.text = Globals.Players[1].PilotName + "\n(" + Globals.Players[1].InitShipName + ")";

		_tutHud = false;

		_currentIndex = 0;
		_currentScene = currentScene;

		// Clears the centred title, subtitle and portraits left over from an earlier sequence
		// before anything new is shown.
		BlendOut(false, false);

		// The escape hint appears for the first header scene only. The non-short-circuit &
		// evaluates both operands and gives the same result as && here.
		if(!_showedFirstSubtitle & headerScene)
		{
			Subtitle.text = GUITranslator.Instance.GetLocalisedText("_CutsceneEscape");
			Subtitle.gameObject.SetActive(true);
			_showedFirstSubtitle = true;
		}

		// Hides the overview map when noMap is set; the sun rotation further down is then skipped.
		CutsceneOverviewMap.Instance.gameObject.SetActive(!noMap);

		if(!headerScene)
		{
			// Steering hints appear only for in-game scenes, and DeactivateInputHints hides them 6
			// seconds later.
			if(HintLeft != null && inGame)
			{
				if(Globals.Players.Count == 1)
				{
					HintLeft.text = GetSteeringHint(Globals.Players[0].InputIndex);
					HintLeft.transform.parent.gameObject.SetActive(true);
				}
				else
				{
					HintLeft.text = GetSteeringHint(Globals.Players[0].InputIndex);
					HintRight.text = GetSteeringHint(Globals.Players[1].InputIndex);
					HintLeft.transform.parent.gameObject.SetActive(true);
					HintRight.transform.parent.gameObject.SetActive(true);
				}
			}

			// A scene number with no CutScenes row means there is no script: the HUD is shown and
			// the camera focus is released.
			if(_currentScene < CutScenes.Length)
			{
				for(int s = 0; s < CutScenes[_currentScene].SpeechAndSubtitle.Length; s++)
				{
					CutScenes[_currentScene].SpeechAndSubtitle[s].IsPlayed = false;
				}

				// An empty row sets Unfokus on the camera controller and then reaches the else
				// branch below, which shows the controls.
				if(CutScenes[_currentScene].SpeechAndSubtitle.Length == 0)
				{
					Camera.main.GetComponent<CameraController>().Unfokus = true;
				}

				// Sequences play only in Story mode; other modes go straight to the controls.
				if(CutScenes.Length > currentScene && CutScenes[_currentScene].SpeechAndSubtitle.Length > 0 && Globals.GameMode == GameManager.GameModes.Story)
				{
					IsAborted = false;
					// Example: with InitWithStart set and a first Starttime of 2.5, PlayCutScene
					// waits 2.5 seconds before entry 0; without it, entry 0 plays right away.
					if(InitWithStart && CutScenes[_currentScene].SpeechAndSubtitle.Length != 0)
						StartCoroutine(PlayCutScene(CutScenes[_currentScene].SpeechAndSubtitle[0].Starttime));
					else
						StartCoroutine(PlayCutScene());
				}
				else
				{
					BlendOut(false, false);
					BlendInControls(true);
				}
			}
			else
			{
				GameManager.Instance.SetPlayerHUD(true);
				Camera.main.GetComponent<CameraController>().NoFocus();
				Camera.main.GetComponent<CameraController>().Unfokus = false;
				BlendOut(false, false);
				BlendInControls(true);
			}
		}
		else
		{
			// Example: with 4 header prefabs, currentScene 5 becomes 2, both for the prefab lookup
			// and for the InitCutscenes call below.
			if(currentScene > CutSceneHeader.Length - 1)
				currentScene = 2;

			// A passed scene object overrides the header prefab.
			if(thisScene != null)
				CurrentCutsceneGO = Instantiate(thisScene, CutsceneParentGO.transform);
			else
				CurrentCutsceneGO = Instantiate(CutSceneHeader[currentScene], CutsceneParentGO.transform);

			// Runs before the prefab is activated and before InitCutscenes, so the prefab's
			// component already holds the parent's portraits, texts and audio sources when its
			// playback starts.
			InitCurrentCutsceneGO();

			CurrentCutsceneGO.SetActive(true);

			// The component may sit on the prefab root or on a child; GetComponentInChildren
			// covers the second case.
			var cutsceneManager = CurrentCutsceneGO.GetComponent<CutsceneInGameManager>();
			if(cutsceneManager == null)
				cutsceneManager = CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>();

			// InitCutscenes takes its row from that component's stored _currentScene; the argument
			// enters only a length check.
			cutsceneManager.InitCutscenes(currentScene, false);
		}

		// Resets the blink overlays to the open-eyes sprite.
		if(LeftAddonImage != null)
			LeftAddonImage.sprite = EmptySprite;

		if(LeftAddonImageFemale != null)
			LeftAddonImageFemale.sprite = EmptySprite;

		if (!noMap && CutsceneOverviewMap.Instance.SunLight != null)
			CutsceneOverviewMap.Instance.SunLight.transform.rotation = Quaternion.Euler(OverviewMapLightRotation);

		// Tests whether the static Instance's object is active, but the coroutine runs on this
		// component, which must itself be active for StartCoroutine to work.
		if(Instance.gameObject.activeInHierarchy)
			StartCoroutine(DeactivateInputHints());
	}

	/// <summary>
	/// Places and fills the gimmick overlays on the portraits through GameManager.MoveGimmickImage,
	/// using the male or female left portrait according to the first player's pilot index.
	/// </summary>
	void RefreshPilots()
	{
		if(Globals.Players[0].PilotIndex == 0)
		{
			GameManager.Instance.MoveGimmickImage(LeftGimmickImage, LeftImage, 0, Globals.Players[0].PilotGimmickIndex, 110);
			LeftGimmickImage.sprite = GameManager.Instance.PilotGimmicks[Globals.Players[0].PilotGimmickIndex];
		}
		else
		{
			GameManager.Instance.MoveGimmickImage(LeftGimmickImageFemale, LeftImageFemale, 0, Globals.Players[0].PilotGimmickIndex, 89);
			LeftGimmickImageFemale.sprite = GameManager.Instance.PilotGimmicks[Globals.Players[0].PilotGimmickIndex];
		}

		// Only a second human player supplies the right-side gimmick; otherwise gimmick 1 is used.
		if(Globals.Players.Count > 1 && Globals.HumanplayerCount > 1)
		{
			GameManager.Instance.MoveGimmickImage(RightGimmickImage, RightImage, 1, Globals.Players[1].PilotGimmickIndex, 100);
			RightGimmickImage.sprite = GameManager.Instance.PilotGimmicks[Globals.Players[1].PilotGimmickIndex];
		}
		else
		{
			GameManager.Instance.MoveGimmickImage(RightGimmickImage, RightImage, 1, 1, 100);
			RightGimmickImage.sprite = GameManager.Instance.PilotGimmicks[1];
		}
	}

	/// <summary>
	/// Returns the localised steering hint for an input index. Traced cases: one player with index
	/// 0 or 1 gets _MoveCursorOrWASD. Two humans get _MoveCursor for index 0 and _MoveWASD for
	/// index 1. One human with a second player at index 1 gets _MoveCursor. Every other case gets
	/// _MoveGamepad.
	/// </summary>
	string GetSteeringHint(int index)
	{
		//one player
		if(Globals.Players.Count == 1 && index < 2)
		{
			return GUITranslator.Instance.GetLocalisedText("_MoveCursorOrWASD");
		}

		//two players
		else if((Globals.HumanplayerCount == 1 && index == 1) || (Globals.HumanplayerCount == 2 && index == 0))
		{
			return GUITranslator.Instance.GetLocalisedText("_MoveCursor");
		}
		else if((Globals.HumanplayerCount == 2 && index == 0) || (Globals.HumanplayerCount == 2 && index == 1))
		{
			return GUITranslator.Instance.GetLocalisedText("_MoveWASD");
		}
		else return GUITranslator.Instance.GetLocalisedText("_MoveGamepad");
	}

	/// <summary>
	/// In-level setup shared with Init: configures the landscape if one is assigned, resets the
	/// row's flags, then either starts the chain or shows the controls. The row comes from the
	/// stored _currentScene, which stays 0 on a component that Init never ran on.
	/// </summary>
	public void InitCutscenes(int currentScene, bool headerScene = false, bool inGame = true, bool noMap = false)
	{
		if(LandscapeGO != null)
			GameManager.Instance.ConfigureLandscape(LandscapeGO);

		if(_currentScene < CutScenes.Length)
		{
			for(int s = 0; s < CutScenes[_currentScene].SpeechAndSubtitle.Length; s++)
			{
				CutScenes[_currentScene].SpeechAndSubtitle[s].IsPlayed = false;
			}

			if(CutScenes[_currentScene].SpeechAndSubtitle.Length == 0)
			{
				Camera.main.GetComponent<CameraController>().Unfokus = true;
			}

			if(CutScenes.Length > currentScene && CutScenes[_currentScene].SpeechAndSubtitle.Length > 0 && Globals.GameMode == GameManager.GameModes.Story)
			{
				IsAborted = false;
				if(InitWithStart && CutScenes[_currentScene].SpeechAndSubtitle.Length != 0)
					StartCoroutine(PlayCutScene(CutScenes[_currentScene].SpeechAndSubtitle[0].Starttime));
				else
					StartCoroutine(PlayCutScene());
			}
			else
			{
				BlendOut(false, false);
				BlendInControls(true);
			}
		}
		else
		{
			GameManager.Instance.SetPlayerHUD(true);

			Camera.main.GetComponent<CameraController>().NoFocus();
			Camera.main.GetComponent<CameraController>().Unfokus = false;
			BlendOut(false, false);
			BlendInControls(true);
		}
	}

	/// <summary>
	/// Hides both steering hint panels after 6 seconds of scaled time; HintRight is used whenever
	/// HintLeft is set.
	/// </summary>
	IEnumerator DeactivateInputHints()
	{
		yield return new WaitForSeconds(6);

		if(HintLeft != null)
		{
			HintLeft.transform.parent.gameObject.SetActive(false);
			HintRight.transform.parent.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides the enemy portrait panel after the given delay; PlaySFXEnemy starts it.
	/// </summary>
	public IEnumerator DeactivateEnemy(float seconds)
	{
		yield return new WaitForSeconds(seconds);

		if(SubtitleNameEnemy != null)
			SubtitleNameEnemy.transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Plays a line on the left or right voice source, records its time for the cooldowns, and puts
	/// newText into the subtitle when subtitles are on. An empty newText still activates the
	/// subtitle object.
	/// </summary>
	public void PlayFunk(bool isLeft, AudioClip clip, string newText)
	{
		_lastFunkTime = DateTime.Now;

		if(isLeft)
		{
			PlaySFXLeft(clip);
			// The music fade length equals the clip length; PlaySFXLeft and PlaySFXRight request
			// the same fade again.
			MusicPlayerManager.instance.FadeOut(clip.length, true);
			if(Globals.ShowSubtitles)
			{
				Subtitle.text = newText;
				Subtitle.gameObject.SetActive(true);
			}
		}
		else
		{
			PlaySFXRight(clip);
			MusicPlayerManager.instance.FadeOut(clip.length, true);
			if(Globals.ShowSubtitles)
			{
				Subtitle.text = newText;
				Subtitle.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Decides whether an in-game event triggers radio chatter. If it does, it plays a random
	/// matching clip with a portrait and schedules the blendout. Nothing plays in the menu game
	/// state.
	/// </summary>
	public void PlayInGameFunk(bool isLeft, Happenings happening)
	{

		// Each event has a chance and a cooldown since the last line: EnergyLow always after 4 s,
		// ThankGod and GreatFind 2 in 3 after 6 s, BeenShot 1 in 2 after 11 s, ShotEnemy 2 in 7
		// after 16 s, DestroyedEnemy 2 in 5 after 13 s, ShotAsteroid 1 in 4 after 16 s. Integer
		// Random.Range excludes the maximum, so Range(0, 7) < 2 hits 0 or 1 out of seven values.
		if(GameManager.Instance.State != GameManager.States.MenuGame
			&& ((happening == Happenings.EnergyLow && (DateTime.Now - _lastFunkTime > TimeSpan.FromSeconds(4)))
				|| ((happening == Happenings.ThankGod || happening == Happenings.GreatFind) && (UnityEngine.Random.Range(0, 3) < 2 && DateTime.Now - _lastFunkTime > TimeSpan.FromSeconds(6)))
				|| ((happening == Happenings.BeenShot) && (UnityEngine.Random.Range(0, 4) < 2 && DateTime.Now - _lastFunkTime > TimeSpan.FromSeconds(11)))
				|| ((happening == Happenings.ShotEnemy) && (UnityEngine.Random.Range(0, 7) < 2 && DateTime.Now - _lastFunkTime > TimeSpan.FromSeconds(16)))
				|| ((happening == Happenings.DestroyedEnemy) && (UnityEngine.Random.Range(0, 5) < 2 && DateTime.Now - _lastFunkTime > TimeSpan.FromSeconds(13)))
				|| ((happening == Happenings.ShotAsteroid) && (UnityEngine.Random.Range(0, 8) < 2 && DateTime.Now - _lastFunkTime > TimeSpan.FromSeconds(16)))
			))
		{
			if(isLeft)
			{
				// Recorded before the clip lookup, so later face changes use this event even when
				// no clip is found.
				LastLeftHappening = happening;
				AudioClip funk;
				if(Globals.Players[0].PilotIndex == 0)
				{
					funk = GetRandomClip(SpeechPlayer1InGame, happening);
				}
				else
				{
					funk = GetRandomClip(SpeechPlayer1FemaleInGame, happening);
				}

				if(funk != null)
				{
					_lastFunkTime = DateTime.Now;
					// Example: a 2-second clip gives wait 3. The music fades for 3 s, and
					// BlendoutBetween checks the portrait after 3 − 0.4 = 2.6 s.
					var wait = 1 + funk.length;
					MusicPlayerManager.instance.FadeOut(wait, true);

					if(Globals.ShowPilotPortraits)
						ShowPortraitLeft(true);

					// Chatter passes empty text, which blanks the subtitle when subtitles are on.
					PlayFunk(isLeft, funk, "");

					StartCoroutine(BlendoutBetween(wait, false, true, false));
				}
				else UnityEngine.Debug.LogError("Player1 AudioClip not found for happening: " + happening.ToString());
			}
			else
			{
				LastRightHappening = happening;
				// The second player's chatter does not depend on its pilot index.
				AudioClip funk = GetRandomClip(SpeechPlayer2InGame, happening);

				if(funk != null)
				{
					_lastFunkTime = DateTime.Now;
					var wait = 1 + funk.length;
					MusicPlayerManager.instance.FadeOut(wait, true);

					if(Globals.ShowPilotPortraits)
						ShowPortraitRight(true);

					PlayFunk(isLeft, funk, "");

					StartCoroutine(BlendoutBetween(wait, false, false, true));
				}
				else UnityEngine.Debug.LogError("Player2 AudioClip not found for happening: " + happening.ToString());
			}
		}
	}

	/// <summary>
	/// Starts at a random position and scans the pool once, wrapping around, and returns the first
	/// clip tagged with the event, or null. Example: with length 5 and start 3, it visits 3, 4, 0,
	/// 1, 2. An empty pool skips the loop and returns null.
	/// </summary>
	AudioClip GetRandomClip(HappeningAudios[] speechInGame, Happenings happening)
	{
		var start = UnityEngine.Random.Range(0, speechInGame.Length);

		for(int i = 0; i < speechInGame.Length; i++)
		{
			// Matches are not equally likely: a match that follows a run of non-matching entries
			// is found from every start in that run. With matches only at 0 and 3 out of 4, index
			// 3 wins for starts 1, 2 and 3.
			var index = i + start;
			if(index > speechInGame.Length - 1)
				index -= speechInGame.Length;

			if(speechInGame[index].Happening == happening)
				return speechInGame[index].Clip;
		}

		return null;
	}

	/// <summary>
	/// Plays an enemy line outside Arcade mode, when playAlways is set or at least 10 s have passed
	/// since the last line. With portraits on and a real enemy type, it shows the enemy panel
	/// instead of the right pilot; otherwise the clip goes to AudioSourceOwn.
	/// </summary>
	public void PlaySFXEnemy(AudioClip clip, EnemyTypes enemyType, string newText = "", bool playAlways = false)
	{
		if(playAlways || (DateTime.Now - _lastFunkTime >= TimeSpan.FromSeconds(10)))
		{
			if(Globals.GameMode != GameManager.GameModes.Arcade)
			{
				ShowPortraitRight(false);
				if(Globals.ShowPilotPortraits && enemyType != EnemyTypes.None)
				{
					SubtitleNameEnemy.transform.parent.gameObject.SetActive(true);
					Globals.PlayerHUDRight.ShowWeaponsAndMaterials(false);
					SubtitleNameEnemy.transform.parent.GetComponent<EnemyActivation>().ActivateEnemy(enemyType);
					// The panel stays for 1.5 s plus the clip length, capped at 2.5 s: a 0.6 s
					// clip gives 2.1 s, and a 3 s clip gives 2.5 s.
					StartCoroutine(DeactivateEnemy(Math.Min(2.5f, 1.5f + clip.length)));
				}
				else
				{
					AudioSourceOwn.clip = clip;
					AudioSourceOwn.loop = false;
					AudioSourceOwn.Play();
				}

				// When the enemy panel holds an AudioSource, the clip also plays there; errors are
				// only logged.
				if(clip != null)
				{
					try
					{
						_lastFunkTime = DateTime.Now;
						var audioSource = SubtitleNameEnemy.transform.parent.GetComponentInChildren<AudioSource>();
						if(audioSource != null)
						{
							audioSource.clip = clip;
							audioSource.loop = false;
							audioSource.Play();
						}
					}
					catch(Exception e)
					{
						UnityEngine.Debug.LogError("Error PlaySFXRight " + e.ToString());
					}
				}

				// newText goes into the enemy name label, and the shared Subtitle object is shown
				// only when newText is non-empty.
				SubtitleNameEnemy.text = newText;
				Subtitle.gameObject.SetActive(!string.IsNullOrEmpty(newText));
			}
		}
	}

	/// <summary>
	/// Makes the visible pilot portraits blink on real time, so they also blink while paused. Eyes
	/// stay open while (t·2) mod 7 is below 6, so each 3.5 s cycle ends with 0.5 s shut. Example: t
	/// = 3.2 gives 6.4 (shut), and t = 3.6 gives 0.2 (open).
	/// </summary>
	private void Update()
	{
		if(SubtitleNameLeft != null && SubtitleNameLeft.transform.parent.gameObject.activeInHierarchy)
		{
			if(Globals.Players[0].PilotIndex == 0)
			{
				if((Time.realtimeSinceStartup * 2) % 7 < 6)
				{
					LeftAddonImage.sprite = EmptySprite;
				}
				else
				{
					LeftAddonImage.sprite = LeftEyesShut;
				}
			}
			else
			{
				if((Time.realtimeSinceStartup * 2) % 7 < 6)
				{
					LeftAddonImageFemale.sprite = EmptySprite;
				}
				else
				{
					LeftAddonImageFemale.sprite = LeftEyesShutFemale;
				}

				// Falls back to EmptySprite when the female closed-eyes sprite is unassigned.
				if(LeftAddonImageFemale.sprite == null)
				{
					UnityEngine.Debug.LogError("LeftAddonImageFemale is null!");
					LeftAddonImageFemale.sprite = EmptySprite;
				}
			}
		}

		// The right portrait blinks on the same clock, so both close in the same frames.
		if(SubtitleNameRight != null && SubtitleNameRight.transform.parent.gameObject.activeInHierarchy)
		{
			if((Time.realtimeSinceStartup * 2) % 7 < 6)
			{
				RightAddonImage.sprite = EmptySprite;
			}
			else
			{
				RightAddonImage.sprite = RightEyesShut;
			}
		}
	}

	/// <summary>
	/// Plays one entry and schedules the next. It checks the row and index, hides the HUD controls
	/// outside level 0, blends out the other side, marks the entry played, starts the voice on the
	/// right source, shows the text and runs level-0 tutorial events. It then waits the Starttime
	/// gap and starts itself again for the next index. After the last entry, it waits ShowLength
	/// and clears the screen.
	/// </summary>
	IEnumerator PlayCutScene(float wait = 0)
	{
		// Only the first call from Init with InitWithStart passes a wait; later steps do their
		// waiting at the end.
		if(wait > 0)
			yield return new WaitForSeconds(wait);

		// An entry plays only if it exists, has not been played, and the sequence is not aborted.
		if(_currentScene < CutScenes.Length && _currentIndex < CutScenes[_currentScene].SpeechAndSubtitle.Length && !CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].IsPlayed && !IsAborted)
		{
			try
			{
				// Level 0 leaves the controls as they are during its sequence.
				if(Globals.LevelIndex > 0)
					BlendInControls(false);

				// Passing the entry's side clears the opposite portrait and the centred title. A
				// right-side entry passes false, false, which starts clearing both portraits and
				// the subtitle.
				BlendOut(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].IsLeft, CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].IsMiddleText);

				// Marked before the voice starts, so an exception below still leaves the entry
				// marked as played.
				CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].IsPlayed = true;

				// Focuses the camera on the player and shuts off the engines of both ships.
				if(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].FocusPlayer)
				{
					Camera.main.GetComponent<CameraController>().FocusPlayer(5);
					Globals.Player.GetComponent<EngineManager>().TurnOffEngines();
					if(Globals.Player2 != null)
						Globals.Player2.GetComponent<EngineManager>().TurnOffEngines();
				}

				// Branch order matters: pause hint first, then left voice, centred voice and right
				// voice. An entry without SpeechOrSound plays no sound, but its text is still
				// shown below.
				if(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].IsPauseHint)
				{
					Subtitle.text = "";
					FillHintWithPausePanel(GUITranslator.Instance.GetLocalisedText(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].Subtitle), CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].HintTexture);
				}
				else if(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].IsLeft && CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].SpeechOrSound != null)
				{
					if(Globals.ShowPilotPortraits && PortraitLeft != null)
						ShowPortraitLeft(true);

					// The female clip is used for a first player with a pilot index above 0, if
					// one is set.
					if(Globals.Players[0].PilotIndex > 0 && CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].SpeechOrSoundFemale != null)
						PlaySFXLeft(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].SpeechOrSoundFemale);
					else
						PlaySFXLeft(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].SpeechOrSound);

					// The early portrait blendout is scheduled only when ShowLength fits before
					// the next entry. Example: with Starttime 4, ShowLength 3 and the next entry
					// at 8, 3 ≤ 4, so the check runs after 2.6 s; with ShowLength 5, nothing is
					// scheduled here.
					if(_currentIndex == CutScenes[_currentScene].SpeechAndSubtitle.Length || (_currentIndex + 1 < CutScenes[_currentScene].SpeechAndSubtitle.Length && CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].ShowLength <= (CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex + 1].Starttime - CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].Starttime)))
						StartCoroutine(BlendoutBetween(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].ShowLength, false, true, false));

					// In the tutorial level, lines after entry 9 turn the player HUD on.
					if(Globals.LevelIndex == 0)
					{
						if(_currentIndex > 9)
						{
							GameManager.Instance.SetPlayerHUD(true);
						}
					}
				}
				else if(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].IsMiddleText && CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].SpeechOrSound != null)
				{
					// Centred lines play on the shared GameManager speech source, without a
					// portrait.
					if(Globals.Players[0].PilotIndex > 0 && CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].SpeechOrSoundFemale != null)
					{
						GameManager.Instance.SpeechAudioSource.clip = CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].SpeechOrSoundFemale;
						GameManager.Instance.SpeechAudioSource.Play();
					}
					else
					{
						GameManager.Instance.SpeechAudioSource.clip = CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].SpeechOrSound;
						GameManager.Instance.SpeechAudioSource.Play();
					}
				}
				else if(!CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].IsLeft && CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].SpeechOrSound != null)
				{
					if(Globals.ShowPilotPortraits && PortraitRight != null)
						ShowPortraitRight(true);

					// For the right speaker, the female clip needs a second player with a pilot
					// index above 3.
					if(Globals.Players.Count > 1 && Globals.Players[1].PilotIndex > 3 && CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].SpeechOrSoundFemale != null)
						PlaySFXRight(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].SpeechOrSoundFemale);
					else
						PlaySFXRight(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].SpeechOrSound);

					if(_currentIndex == CutScenes[_currentScene].SpeechAndSubtitle.Length || (_currentIndex + 1 < CutScenes[_currentScene].SpeechAndSubtitle.Length && CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].ShowLength <= (CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex + 1].Starttime - CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].Starttime)))
						StartCoroutine(BlendoutBetween(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].ShowLength, false, false, true));

				}

				// The text display is chosen independently of the voice branch above.
				if(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].IsMiddleText)
				{
					TitleMiddle.transform.parent.gameObject.SetActive(true);

					// Texts containing { get input names filled in by Replace mode 0.
					if(GUITranslator.Instance.GetLocalisedText(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].Subtitle).Contains("{"))
						TitleMiddle.text = Replace(GUITranslator.Instance.GetLocalisedText(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].Subtitle), 0);
					else
						TitleMiddle.text = GUITranslator.Instance.GetLocalisedText(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].Subtitle);

					// Long titles switch to the small font: 61 characters give size 24, and 60
					// give 42.
					if(TitleMiddle.text.Length > 60)
						TitleMiddle.fontSize = 24;
					else
						TitleMiddle.fontSize = 42;
				}
				else if(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].IsLeft)
				{
					if(Globals.LevelIndex == 0)
					{
						// Tutorial entries 3, 13 and 14 get key names. The result is written back
						// into the entry, so the stored Subtitle becomes translated text for later
						// runs of this row.
						if(_currentIndex == 3 || _currentIndex == 13)
							CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].Subtitle = Replace(GUITranslator.Instance.GetLocalisedText(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].Subtitle), 0);
					}

					if(Globals.LevelIndex == 0 && _currentIndex == 14)
						CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].Subtitle = Replace(GUITranslator.Instance.GetLocalisedText(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].Subtitle), 1);

					if(Globals.ShowPilotPortraits)
						ShowPortraitLeft(true);

					if(Globals.ShowSubtitles)
					{
						Subtitle.text = GUITranslator.Instance.GetLocalisedText(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].Subtitle);
						Subtitle.gameObject.SetActive(true);
					}
				}
				else
				{
					if(!CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].IsPauseHint)
					{
						if(Globals.ShowPilotPortraits)
							ShowPortraitRight(true);

						if(Globals.ShowSubtitles)
						{
							Subtitle.text = GUITranslator.Instance.GetLocalisedText(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].Subtitle);
							Subtitle.gameObject.SetActive(true);
						}
					}
				}

				// Tutorial entry 17 drops a GoodMetal item at (0, 0, ZMax), or at (0, 0, XMax) in
				// side-scroller mode.
				if(Globals.LevelIndex == 0 && _currentIndex == 17)
				{
					if(!Globals.IsSideScroller)
						ItemManager.Instance.SpawnItem(ItemManager.ItemTypes.GoodMetal, new Vector3(0, 0, Globals.ZMax));
					else
						ItemManager.Instance.SpawnItem(ItemManager.ItemTypes.GoodMetal, new Vector3(0, 0, Globals.XMax));
				}

				// Tutorial entry 22 marks every player dead and starts the screen-wide explosion.
				if(Globals.LevelIndex == 0 && _currentIndex == 22)
				{
					Globals.Players[0].IsDead = true;
					if(Globals.Players.Count == 2)
					{
						Globals.Players[1].IsDead = true;
					}

					StartCoroutine(ExplodeScreen());
				}

				// Mid-sequence HUD switch: the next entry must start after this one ends, and
				// (next start − this start + ShowLength) must exceed 3. Example: start 10,
				// ShowLength 2, next at 16 gives 12 < 16 and 6 + 2 = 8 > 3, so the HUD turns on if
				// this entry is past index 9.
				if(_currentIndex + 1 < CutScenes[_currentScene].SpeechAndSubtitle.Length
					&& (CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].Starttime
						+ CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].ShowLength
						< CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex + 1].Starttime)
					&& (CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex + 1].Starttime
						- CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].Starttime
						+ CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].ShowLength > 3)
					&& !_tutHud && !InitWithStart)
				{
					if(_currentIndex > 9)
					{
						_tutHud = true;
						GameManager.Instance.SetPlayerHUD(true);
					}
				}
			}
			catch(Exception e)
			{
				// Errors in one entry are logged, and the chain still continues with the wait
				// below.
				UnityEngine.Debug.LogError("Error in PlayCutScene: " + e.ToString());
			}

			if(CutScenes[_currentScene].SpeechAndSubtitle.Length == 0)
				Camera.main.GetComponent<CameraController>().Unfokus = true;

			// Example: starts of 0, 2.5 and 6 give waits of 2.5 s and then 3.5 s. Each step starts
			// a new coroutine and then ends, so the chain lives in a series of coroutines on this
			// component.
			if(_currentIndex + 1 < CutScenes[_currentScene].SpeechAndSubtitle.Length)
			{
				yield return new WaitForSeconds(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex + 1].Starttime - CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].Starttime);
				_currentIndex++;
				StartCoroutine(PlayCutScene());
			}
			else
			{
				// Last entry: wait its ShowLength, clear everything, then bring back the controls
				// unless the state is CutScene at level 0 or below.
				yield return new WaitForSeconds(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].ShowLength);

				BlendOut(false, false);
				if(GameManager.Instance.State != GameManager.States.CutScene || Globals.LevelIndex > 0)
				{
					BlendInControls(true);
				}
			}
		}
		else if(_currentScene < CutScenes.Length && _currentIndex + 1 < CutScenes[_currentScene].SpeechAndSubtitle.Length)
		{
			// Reached when the current entry was already played or the sequence is aborted; it
			// waits the gap to the next entry.
			yield return new WaitForSeconds(CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex + 1].Starttime - CutScenes[_currentScene].SpeechAndSubtitle[_currentIndex].Starttime);
			PlayCutScene();
		}
	}

	/// <summary>
	/// Shows the left pilot with the talking texture and its child overlay, choosing the male or
	/// female image by the first player's pilot index, and hides the left HUD weapons. Hiding only
	/// turns the portrait root off and leaves the image states for the next show.
	/// </summary>
	void ShowPortraitLeft(bool show)
	{
		if(show)
		{
			if(Globals.Players[0].PilotIndex == 0)
			{
				LeftImage.texture = LeftTextureDefault;
				LeftImage.transform.GetChild(0).gameObject.SetActive(true);
				LeftImage.gameObject.SetActive(true);
				LeftImageFemale.gameObject.SetActive(false);
			}
			else
			{
				LeftImageFemale.texture = LeftTextureDefaultFemale;
				LeftImageFemale.transform.GetChild(0).gameObject.SetActive(true);
				LeftImageFemale.gameObject.SetActive(true);
				LeftImage.gameObject.SetActive(false);
			}
		}
		if(Globals.PlayerHUDLeft != null & show)
		{
			Globals.PlayerHUDLeft.ShowWeaponsAndMaterials(false);
			Globals.PlayerHUDLeft.ShowWeaponsAndMaterials(false);
		}
		PortraitLeft.SetActive(show);
	}

	/// <summary>
	/// Right-side counterpart of ShowPortraitLeft; the right portrait has a single image.
	/// </summary>
	void ShowPortraitRight(bool show)
	{
		if(show)
		{
			RightImage.texture = RightTextureDefault;
			RightImage.transform.GetChild(0).gameObject.SetActive(true);
		}
		if(Globals.PlayerHUDRight != null & show)
		{
			Globals.PlayerHUDRight.ShowWeaponsAndMaterials(false);
			Globals.PlayerHUDRight.ShowWeaponsAndMaterials(false);
		}
		PortraitRight.SetActive(show);
	}

	/// <summary>
	/// Fills input placeholders according to the first player's input index. Mode 0 handles only
	/// the first group it finds, testing {0} to {5} in order and returning at once, with {2}/{3}
	/// and {4}/{5} filled in pairs. Mode 1 fills only {1}. Text without a match is returned
	/// unchanged.
	/// </summary>
	string Replace(string subtitle, int index)
	{
		if(index == 0)
		{
			// Example: with input index 1, "Press {0}" becomes "Press WASD keys". For an index
			// above 3, no branch returns and the next placeholder test runs.
			if(subtitle.Contains("{0}"))
			{
				if(Globals.Players[0].InputIndex == 0)
					return subtitle.Replace("{0}", "Cursor keys");
				else if(Globals.Players[0].InputIndex == 1)
					return subtitle.Replace("{0}", "WASD keys");
				else if(Globals.Players[0].InputIndex == 2)
					return subtitle.Replace("{0}", "Gamepad / Joystick 1");
				else if(Globals.Players[0].InputIndex == 3)
					return subtitle.Replace("{0}", "Gamepad / Joystick 2");
			}
			if(subtitle.Contains("{1}"))
			{
				if(Globals.Players[0].InputIndex == 0)
					return subtitle.Replace("{1}", "Left Ctrl");
				else if(Globals.Players[0].InputIndex == 1)
					return subtitle.Replace("{1}", "Right Ctrl");
				else if(Globals.Players[0].InputIndex == 2)
					return subtitle.Replace("{1}", "Gamepad / Joystick Fire 1");
				else if(Globals.Players[0].InputIndex == 3)
					return subtitle.Replace("{1}", "Gamepad / Joystick Fire 2");
			}
			// Index 2 and above all share the pad names.
			if(subtitle.Contains("{2}"))
			{
				if(Globals.Players[0].InputIndex == 0)
					return subtitle.Replace("{2}", "F1").Replace("{3}", "F4");
				else if(Globals.Players[0].InputIndex == 1)
					return subtitle.Replace("{2}", "F9").Replace("{3}", "F12");
				else
					return subtitle.Replace("{2}", "Left pad").Replace("{3}", "Right pad");
			}
			if(subtitle.Contains("{3}"))
			{
				if(Globals.Players[0].InputIndex == 0)
					return subtitle.Replace("{3}", "F4");
				else if(Globals.Players[0].InputIndex == 1)
					return subtitle.Replace("{3}", "F12");
				else
					return subtitle.Replace("{3}", "Right pad");
			}
			if(subtitle.Contains("{4}"))
			{
				if(Globals.Players[0].InputIndex == 0)
					return subtitle.Replace("{4}", "F2").Replace("{5}", "F3");
				else if(Globals.Players[0].InputIndex == 1)
					return subtitle.Replace("{4}", "F10").Replace("{5}", "F11");
				else
					return subtitle.Replace("{4}", "Joystick Btn 2").Replace("{5}", "Joystick Btn 3");
			}
			if(subtitle.Contains("{5}"))
			{
				if(Globals.Players[0].InputIndex == 0)
					return subtitle.Replace("{5}", "F3");
				else if(Globals.Players[0].InputIndex == 1)
					return subtitle.Replace("{5}", "F11");
				else
					return subtitle.Replace("{5}", "Joystick Btn 3");
			}
		}

		else if(index == 1)
		{
			// Mode 1 replaces {1} without checking that it is present; String.Replace leaves text
			// without it as it is.
			if(Globals.Players[0].InputIndex == 0)
				return subtitle.Replace("{1}", "Left Ctrl");
			else if(Globals.Players[0].InputIndex == 1)
				return subtitle.Replace("{1}", "Right Ctrl");
			else if(Globals.Players[0].InputIndex == 2)
				return subtitle.Replace("{1}", "Gamepad / Joystick Fire 1");
			else if(Globals.Players[0].InputIndex == 3)
				return subtitle.Replace("{1}", "Gamepad / Joystick Fire 2");
		}

		return subtitle;
	}

	/// <summary>
	/// Opens the map through GameManager after 4 seconds of scaled time.
	/// </summary>
	IEnumerator StartMap()
	{
		yield return new WaitForSeconds(4);

		if(GameManager.Instance != null)
			GameManager.Instance.ShowMap(true);
	}

	/// <summary>
	/// Fills the screen with explosions: 8 waves 0.3 s apart in real time, about 2.4 s in total.
	/// Each wave spawns 4 pairs of particle systems at random places, scaled 2.5 to 5, and explodes
	/// the player ships. Real-time waits keep it running when the time scale is 0.
	/// </summary>
	IEnumerator ExplodeScreen()
	{
		for(int j = 0; j < 8; j++)
		{
			yield return new WaitForSecondsRealtime(0.3f);

			for(int i = 0; i < 4; i++)
			{
				float size = UnityEngine.Random.Range(2.5f, 5f);

				GameObject go, go2;
				// The side-scroller layout uses the Y/Z plane with a 90° turn about Z; otherwise
				// positions lie on the X/Z plane. The second system sits one unit off the plane.
				if(Globals.IsSideScroller)
				{
					go = Instantiate(PSArmageddon, new Vector3(0, UnityEngine.Random.Range(-Globals.ZMax, Globals.ZMax), UnityEngine.Random.Range(-Globals.XMax, Globals.XMax)), Quaternion.identity);
					go2 = Instantiate(PSArmageddon2, new Vector3(1, UnityEngine.Random.Range(-Globals.ZMax, Globals.ZMax), UnityEngine.Random.Range(-Globals.XMax, Globals.XMax)), Quaternion.identity);
					go.transform.rotation = Quaternion.Euler(0, 0, 90);
					go2.transform.rotation = Quaternion.Euler(0, 0, 90);
					var mb = go.GetComponent<ParticleSystem>().main;
					// Atan2(0, 90) is 0, so the start rotation is set to zero radians.
					mb.startRotation = Mathf.Atan2(0, 90);
				}
				else
				{
					go = Instantiate(PSArmageddon, new Vector3(UnityEngine.Random.Range(-Globals.XMax, Globals.XMax), 0, UnityEngine.Random.Range(-Globals.ZMax, Globals.ZMax)), Quaternion.identity);
					go2 = Instantiate(PSArmageddon2, new Vector3(UnityEngine.Random.Range(-Globals.XMax, Globals.XMax), 1, UnityEngine.Random.Range(-Globals.ZMax, Globals.ZMax)), Quaternion.identity);
				}
				go.transform.localScale = new Vector3(size, size, size);
				go2.transform.localScale = new Vector3(size, size, size);

				// A sound plays on even waves for even i: 2 per wave over 4 waves, 8 sounds in
				// all. The position passed is the prefab's own position, not the spawned one.
				if(j % 2 == 0 && i % 2 == 0)
				{
					var ht = new Hashtable();
					ht.Add("Position", PSArmageddon.transform.position);
					GameManager.Instance.AudioManager.Play("EXPLOSION_Medium_Bright_Kickback_stereo", ht);
				}
			}

			if(Globals.Player != null)
				ExplosionsManager.Instance.Explode(Globals.Player, ExplosionsManager.ExplosionTypes.Player, true, DyingPartParticle, 1, 1, false, true);
			if((Globals.Players.Count > 1 && Globals.Player2 != null))
				ExplosionsManager.Instance.Explode(Globals.Player2, ExplosionsManager.ExplosionTypes.Player, true, DyingPartParticle, 1, 1, false, true);
		}
	}

	/// <summary>
	/// Plays on the component's own source; any failure is logged.
	/// </summary>
	void PlaySFXOwn(AudioClip sfx)
	{
		try
		{
			AudioSourceOwn.clip = sfx;
			AudioSourceOwn.loop = false;
			AudioSourceOwn.Play();
		}
		catch(Exception e)
		{
			UnityEngine.Debug.LogError("Error PlaySFXOwn " + e.ToString());
		}
	}

	/// <summary>
	/// First recorded position of the left portrait; Vector3.zero means it has not been captured
	/// yet.
	/// </summary>
	Vector3 _portraitLeftOriginalPosition = Vector3.zero;
	void PlaySFXLeft(AudioClip clip)
	{
		try
		{
			// Picks the left source on first use if it was not set.
			if(AudioSourceLeft == null)
				SetAudioSource();

			if(AudioSourceLeft.gameObject.activeInHierarchy)
			{
				// In the tutorial level, once the left HUD is active or the index is past 9, the
				// left portrait moves 64 units right of its recorded position; otherwise it goes
				// back.
				if(Globals.LevelIndex == 0 && (Globals.PlayerHUDLeft.isActiveAndEnabled || _currentIndex > 9))
				{
					if(_portraitLeftOriginalPosition == Vector3.zero)
						_portraitLeftOriginalPosition = PortraitLeft.GetComponent<RectTransform>().transform.position;

					PortraitLeft.GetComponent<RectTransform>().transform.position = _portraitLeftOriginalPosition + Vector3.right * 64;
				}
				else
				{
					if(_portraitLeftOriginalPosition != Vector3.zero)
						PortraitLeft.GetComponent<RectTransform>().transform.position = _portraitLeftOriginalPosition;
				}

				AudioSourceLeft.clip = clip;
				AudioSourceLeft.loop = false;
				AudioSourceLeft.Play();
			}
			else
			{
				// An inactive left source falls back to AudioSourceOwn.
				PlaySFXOwn(clip);
			}

			// A null clip throws here, and the catch below logs it.
			MusicPlayerManager.instance.FadeOut(clip.length, true);
		}
		catch(Exception e)
		{
			UnityEngine.Debug.LogError("Error PlaySFXLeft " + e.ToString());
		}
	}

	/// <summary>
	/// Right-side counterpart of PlaySFXLeft, without the portrait shift.
	/// </summary>
	public void PlaySFXRight(AudioClip clip)
	{
		try
		{
			if(AudioSourceRight.gameObject.activeInHierarchy)
			{
				AudioSourceRight.clip = clip;
				AudioSourceRight.loop = false;
				AudioSourceRight.Play();
			}
			else
			{
				PlaySFXOwn(clip);
			}

			MusicPlayerManager.instance.FadeOut(clip.length, true);
		}
		catch(Exception e)
		{
			UnityEngine.Debug.LogError("Error PlaySFXRight " + e.ToString());
		}
	}

	/// <summary>
	/// Waits, then takes down the portrait of the given side once its source has stopped. With
	/// blendIn false, it waits wait − 0.4 s and checks the source; if it is still playing, it looks
	/// again after 0.2 s. left takes priority over right, and with both false it only hides the
	/// subtitle.
	/// </summary>
	IEnumerator BlendoutBetween(float wait, bool blendIn, bool left, bool right)
	{
		if(!blendIn)
			yield return new WaitForSeconds(wait - 0.4f);
		else
			yield return new WaitForSeconds(wait);

		if(!blendIn)
		{
			if(left)
			{
				// AudioSource.time back at 0 is treated as finished playback.
				if(AudioSourceLeft.time == 0)
				{
					SetFinalPilotFace(true);
					yield return new WaitForSeconds(0.2f);
					Globals.PlayerHUDLeft.InitWeaponsHUD();
					Globals.PlayerHUDLeft.ShowWeaponsAndMaterials(true);
				}
				else
				{
					yield return new WaitForSeconds(0.2f);
					if(AudioSourceLeft.time == 0)
					{
						SetFinalPilotFace(true);
					}
				}
			}
			else if(right)
			{
				if(AudioSourceRight.time == 0)
				{
					SetFinalPilotFace(false);
					yield return new WaitForSeconds(0.2f);
					Globals.PlayerHUDLeft.InitWeaponsHUD();
					Globals.PlayerHUDRight.ShowWeaponsAndMaterials(true);
				}
				else
				{
					yield return new WaitForSeconds(0.2f);
					if(AudioSourceRight.time == 0)
					{
						SetFinalPilotFace(false);
					}
				}
			}
		}

		// With blendIn, the full wait passes, then the screen is cleared and the controls come
		// back.
		if(blendIn)
		{
			Debug.LogError("BlendoutBetween called with BlendIn. Okay?");
			BlendOut(false, false);
			BlendInControls(true);
		}
		else if(left)
		{
			// The portrait is hidden only if the line is over; a line still playing keeps it up.
			if(AudioSourceLeft.time == 0)
			{
				ShowPortraitLeft(false);
				Globals.PlayerHUDLeft.ShowWeaponsAndMaterials(true);
			}
		}
		else if(right)
		{
			if(AudioSourceRight.time == 0)
			{
				ShowPortraitRight(false);
				Globals.PlayerHUDRight.ShowWeaponsAndMaterials(true);
			}
		}
		else
		{
			// Path that BlendOut uses for the escape hint: it hides the subtitle after 5 − 0.4 =
			// 4.6 s.
			Subtitle.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Switches the speaking portrait to a resting face for the last event on that side and hides
	/// the talking overlay (child 0).
	/// </summary>
	void SetFinalPilotFace(bool isLeft)
	{
		if(isLeft)
		{
			if(Globals.Players[0].PilotIndex == 0)
			{
				LeftImage.transform.GetChild(0).gameObject.SetActive(false);

				// BeenHit, BeenShot or EnergyLow give the afraid face, GreatFind or ThankGod give
				// the happy face, and anything else gives the neutral one.
				if(LastLeftHappening == Happenings.BeenHit || LastLeftHappening == Happenings.BeenShot || LastLeftHappening == Happenings.EnergyLow)
					LeftImage.texture = LeftTextureDefaultAfraid;
				else if(LastLeftHappening == Happenings.GreatFind || LastLeftHappening == Happenings.ThankGod)
					LeftImage.texture = LeftTextureDefaultHappy;
				else
					LeftImage.texture = LeftTextureDefaultNeutral;
			}
			else
			{
				LeftImageFemale.transform.GetChild(0).gameObject.SetActive(false);

				if(LastLeftHappening == Happenings.BeenHit || LastLeftHappening == Happenings.BeenShot || LastLeftHappening == Happenings.EnergyLow)
					LeftImageFemale.texture = LeftTextureDefaultAfraidFemale;
				else if(LastLeftHappening == Happenings.GreatFind || LastLeftHappening == Happenings.ThankGod)
					LeftImageFemale.texture = LeftTextureDefaultHappyFemale;
				else
					LeftImageFemale.texture = LeftTextureDefaultNeutralFemale;
			}
		}
		else
		{
			RightImage.transform.GetChild(0).gameObject.SetActive(false);

			if(LastRightHappening == Happenings.BeenHit || LastRightHappening == Happenings.BeenShot || LastRightHappening == Happenings.EnergyLow)
				RightImage.texture = RightTextureDefaultAfraid;
			else if(LastRightHappening == Happenings.GreatFind || LastRightHappening == Happenings.ThankGod)
				RightImage.texture = RightTextureDefaultHappy;
			else
				RightImage.texture = RightTextureDefaultNeutral;
		}
	}

	/// <summary>
	/// Clears what the next entry does not need. With nextLeft and nextMiddle both false, it clears
	/// the title, the subtitle and both portraits. nextLeft keeps the left side and clears the
	/// right, while nextMiddle alone clears the left. atOnce skips the 0.2 s wait and empties the
	/// subtitle immediately.
	/// </summary>
	public void BlendOut(bool nextLeft, bool nextMiddle, bool atOnce = false)
	{
		if(!nextLeft && !nextMiddle)
		{
			if(TitleMiddle != null)
				TitleMiddle.transform.parent.gameObject.SetActive(false);

			// A subtitle containing "press esc" in any case stays up, and BlendoutBetween hides it
			// 4.6 s later.
			if(!Subtitle.text.ToLower().Contains("press esc"))
				Subtitle.gameObject.SetActive(false);
			else if(gameObject.activeInHierarchy)
				StartCoroutine(BlendoutBetween(5, false, false, false));

			if(PortraitRight != null)
			{
				if(RightImage.isActiveAndEnabled)
				{
					// StartCoroutine needs this component to be active; when it is not, the face
					// and the portrait stay as they are.
					if(isActiveAndEnabled)
					{
						SetFinalPilotFace(false);
						StartCoroutine(DelayedBlendoutRight(atOnce));
					}
				}
			}

			if(PortraitLeft != null)
			{
				if(LeftImage.isActiveAndEnabled || LeftImageFemale.isActiveAndEnabled)
				{
					if(isActiveAndEnabled)
					{
						SetFinalPilotFace(true);
						StartCoroutine(DelayedBlendoutLeft(atOnce));
					}
				}
			}

			if(atOnce)
			{
				Subtitle.text = "";
				Subtitle.gameObject.SetActive(false);
			}


		}
		else if(nextLeft)
		{
			// The next line is on the left: the right portrait is hidden at once and its HUD
			// weapons come back.
			if(PortraitRight != null)
			{
				if(RightImage.isActiveAndEnabled)
				{
					ShowPortraitRight(false);
					Globals.PlayerHUDRight.ShowWeaponsAndMaterials(true);
				}
			}

			if(TitleMiddle != null)
				TitleMiddle.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			if(PortraitLeft != null)
			{
				if(LeftImage.isActiveAndEnabled || LeftImageFemale.isActiveAndEnabled)
				{
					ShowPortraitLeft(false);
					Globals.PlayerHUDLeft.ShowWeaponsAndMaterials(true);

				}
			}

			if(TitleMiddle != null)
				TitleMiddle.transform.parent.gameObject.SetActive(false);
		}

		// Centred titles also hide both speaker name labels.
		if(nextMiddle)
		{
			if(SubtitleNameLeft != null)
				SubtitleNameLeft.transform.parent.gameObject.SetActive(false);

			if(SubtitleNameRight != null)
				SubtitleNameRight.transform.parent.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides the right portrait after 0.2 s, or at once, but only if the right source is silent.
	/// </summary>
	IEnumerator DelayedBlendoutRight(bool atOnce)
	{
		if(!atOnce)
			yield return new WaitForSeconds(0.2f);

		if(AudioSourceRight.time == 0)
		{
			ShowPortraitRight(false);
			Globals.PlayerHUDRight.ShowWeaponsAndMaterials(true);
		}
	}
	/// <summary>
	/// Left counterpart of DelayedBlendoutRight; it hides the portrait without checking the source.
	/// </summary>
	IEnumerator DelayedBlendoutLeft(bool atOnce)
	{
		if(!atOnce)
			yield return new WaitForSeconds(0.2f);

		ShowPortraitLeft(false);
		Globals.PlayerHUDLeft.ShowWeaponsAndMaterials(true);
	}


	/// <summary>
	/// Toggles the HUD panels, the right one only with two or more players. It does nothing when
	/// InitWithStart is set, and errors are logged.
	/// </summary>
	void BlendInControls(bool doShow)
	{
		try
		{
			if(Globals.Players != null && Globals.PlayerHUDLeft != null && !InitWithStart)
			{
				Globals.PlayerHUDLeftPanel.SetActive(doShow);
				if(Globals.Players.Count > 1)
					Globals.PlayerHUDRightPanel.SetActive(doShow);
			}
		}
		catch(Exception ex)
		{
			UnityEngine.Debug.LogError("Error in BlendInControls:" + ex?.ToString());
		}
	}

	/// <summary>
	/// Stops a sequence at once: moves the index past every row, clears the title, subtitle and
	/// portraits without delay, and hides the enemy panel and the overview map.
	/// </summary>
	public void QuitEndStop()
	{
		_currentIndex = int.MaxValue;
		BlendOut(false, false, true);

		if(SubtitleNameEnemy != null)
			SubtitleNameEnemy.transform.parent.gameObject.SetActive(false);

		CutsceneOverviewMap.Instance.gameObject.SetActive(false);
	}

	/// <summary>
	/// Switches from gameplay to a header cutscene. It saves, removes ships and spawned objects,
	/// hides level scenery and panels, and sets the space skybox and post-processing. It then
	/// initialises the timeline parts of the chosen header and, for any header past the first,
	/// shows the hangar. EndCutScene later uses the stored index to decide where to go next.
	/// </summary>
	internal void StartCutScene(int index)
	{
		Cursor.visible = false;
		GameManager.Instance.ResetTempItems();

		SpaceManager.instance.Stargroups.SetActive(false);
		SpaceManager.instance.Stars.SetActive(false);

		GameManager.Instance.State = GameManager.States.CutScene;

		if(Globals.HelpPanel.activeInHierarchy)
			GameManager.Instance.CloseHelp();

		// Example: with 4 header prefabs, index 7 becomes 3.
		index = Mathf.Min(index, CutSceneHeader.Length - 1);

		foreach(Transform item in GalaxySpawner.Instance.transform)
		{
			Destroy(item.gameObject);
		}

		Globals.SaveGame();

		// Stops any in-level chain still waiting in PlayCutScene.
		IsAborted = true;

		// Destroy is deferred to the end of the frame, so this loop still finds the objects queued
		// by the first one.
		foreach(Transform item in GalaxySpawner.Instance.transform)
		{
			if(item.GetComponent<Light>() == null)
				Destroy(item.gameObject);
		}

		if(Globals.Player != null)
			Destroy(Globals.Player);

		if(Globals.Player2 != null)
			Destroy(Globals.Player2);

		if(GameManager.Instance.CurrentLandscapeGO != null)
			GameManager.Instance.CurrentLandscapeGO.SetActive(false);

		SpaceManager.instance.SetWater(false);

		if(GameManager.Instance.CurrentBasisGO != null)
			GameManager.Instance.CurrentBasisGO.SetActive(false);

		Globals.HelpPanel.SetActive(false);
		GameManager.Instance.CloseHelp();
		Globals.PlayerInfoPanel.SetActive(false);
		Globals.SelectControlPanel.SetActive(false);
		GameManager.Instance.SetPlayerHUD(false);
		Globals.LastPanel = null;
		GameManager.Instance.BossHUD.SetActive(false);

		CameraController.Instance.SetSkyBox(CameraController.Instance.SkyBoxUniverse);
		GameManager.Instance.SineWave.enabled = false;

		if(GameManager.Instance.GlobalsPostProcess != null)
			GameManager.Instance.GlobalsPostProcess.enabled = true;
		if(GameManager.Instance.UnderWaterPostProcess != null)
			GameManager.Instance.UnderWaterPostProcess.enabled = false;

		ShowPortraitLeft(false);
		ShowPortraitRight(false);

		TitleMiddle.transform.parent.gameObject.SetActive(false);

		GameManager.Instance.State = GameManager.States.CutScene;

		if(GameManager.Instance.HangarMenuGO != null) GameManager.Instance.HangarMenuGO.SetActive(false);
		if(GameManager.Instance.PlanetGO != null) GameManager.Instance.PlanetGO.SetActive(false);
		if(GameManager.Instance.HangarHumanShip != null)
			Destroy(GameManager.Instance.HangarHumanShip);
		if(GameManager.Instance.HangarHumanShip2 != null)
			Destroy(GameManager.Instance.HangarHumanShip2);

		GameManager.Instance.ConfigButton.gameObject.SetActive(true);

		_currentHeaderScene = index;

		// Only direct children of the header object are initialised, because foreach over a
		// Transform does not go deeper.
		foreach(Transform item in CutSceneHeader[_currentHeaderScene].transform)
		{
			if(item.GetComponent<TransporterController>() != null)
				item.GetComponent<TransporterController>().Init();

			if(item.GetComponent<TimeLineCamera>() != null)
				item.GetComponent<TimeLineCamera>().Init();

			var trs = item.GetComponents<TimeLineGameObject>();
			foreach(var tr in trs)
				tr.Init();
		}

		// Headers past the first need the hangar; it is created from the prefab once and then
		// reused.
		if(index > 0)
		{
			if(GameManager.Instance.HangarMenuGO == null)
				GameManager.Instance.HangarMenuGO = Instantiate(GameManager.Instance.HangarHumanPrefab, Vector3.zero, Quaternion.identity);

			GameManager.Instance.HangarMenuGO.SetActive(true);
			GameManager.Instance.RefreshHumanBase();
		}

		SpaceManager.instance.HideBackgrounds();

		GameManager.Instance.SetEnviro(true, GameManager.Instance.EnviroClearSky, Enviro.EnviroEnvironment.Seasons.Summer, 12, 0.1f, 0.1f, 0.1f);
	}

	/// <summary>
	/// Copies audio sources, portrait images, textures, portrait roots and text fields from the
	/// parent's component onto the cutscene prefab's component. It then sets depth of field from
	/// the prefab's values and refreshes the pilot gimmicks. GetComponentInChildren also finds a
	/// component on the prefab root itself.
	/// </summary>
	void InitCurrentCutsceneGO()
	{
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().AudioSourceOwn = CutsceneParentGO.GetComponent<CutsceneInGameManager>().AudioSourceOwn;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().AudioSourceLeft1 = CutsceneParentGO.GetComponent<CutsceneInGameManager>().AudioSourceLeft1;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().AudioSourceLeft2 = CutsceneParentGO.GetComponent<CutsceneInGameManager>().AudioSourceLeft2;
		// If the parent has no left source, SetAudioSource runs on this component and the prefab
		// keeps its own value.
		if(CutsceneParentGO.GetComponent<CutsceneInGameManager>().AudioSourceLeft != null)
			CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().AudioSourceLeft = CutsceneParentGO.GetComponent<CutsceneInGameManager>().AudioSourceLeft;
		else
			SetAudioSource();

		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().AudioSourceRight = CutsceneParentGO.GetComponent<CutsceneInGameManager>().AudioSourceRight;

		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().LeftImage = CutsceneParentGO.GetComponent<CutsceneInGameManager>().LeftImage;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().LeftAddonImage = CutsceneParentGO.GetComponent<CutsceneInGameManager>().LeftAddonImage;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().LeftGimmickImage = CutsceneParentGO.GetComponent<CutsceneInGameManager>().LeftGimmickImage;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().RightImage = CutsceneParentGO.GetComponent<CutsceneInGameManager>().RightImage;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().RightAddonImage = CutsceneParentGO.GetComponent<CutsceneInGameManager>().RightAddonImage;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().RightGimmickImage = CutsceneParentGO.GetComponent<CutsceneInGameManager>().RightGimmickImage;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().LeftImageFemale = CutsceneParentGO.GetComponent<CutsceneInGameManager>().LeftImageFemale;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().LeftAddonImageFemale = CutsceneParentGO.GetComponent<CutsceneInGameManager>().LeftAddonImageFemale;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().LeftGimmickImageFemale = CutsceneParentGO.GetComponent<CutsceneInGameManager>().LeftGimmickImageFemale;

		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().LeftTextureDefault = CutsceneParentGO.GetComponent<CutsceneInGameManager>().LeftTextureDefault;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().LeftTextureDefaultFemale = CutsceneParentGO.GetComponent<CutsceneInGameManager>().LeftTextureDefaultFemale;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().LeftTextureDefaultNeutral = CutsceneParentGO.GetComponent<CutsceneInGameManager>().LeftTextureDefaultNeutral;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().LeftTextureDefaultNeutralFemale = CutsceneParentGO.GetComponent<CutsceneInGameManager>().LeftTextureDefaultNeutralFemale;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().LeftTextureDefaultHappy = CutsceneParentGO.GetComponent<CutsceneInGameManager>().LeftTextureDefaultHappy;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().LeftTextureDefaultHappyFemale = CutsceneParentGO.GetComponent<CutsceneInGameManager>().LeftTextureDefaultHappyFemale;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().LeftTextureDefaultAfraid = CutsceneParentGO.GetComponent<CutsceneInGameManager>().LeftTextureDefaultAfraid;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().LeftTextureDefaultAfraidFemale = CutsceneParentGO.GetComponent<CutsceneInGameManager>().LeftTextureDefaultAfraidFemale;

		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().RightTextureDefault = CutsceneParentGO.GetComponent<CutsceneInGameManager>().RightTextureDefault;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().RightTextureDefaultNeutral = CutsceneParentGO.GetComponent<CutsceneInGameManager>().RightTextureDefaultNeutral;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().RightTextureDefaultHappy = CutsceneParentGO.GetComponent<CutsceneInGameManager>().RightTextureDefaultHappy;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().RightTextureDefaultAfraid = CutsceneParentGO.GetComponent<CutsceneInGameManager>().RightTextureDefaultAfraid;

		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().PortraitLeft = CutsceneParentGO.GetComponent<CutsceneInGameManager>().PortraitLeft;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().PortraitRight = CutsceneParentGO.GetComponent<CutsceneInGameManager>().PortraitRight;

		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().Subtitle = CutsceneParentGO.GetComponent<CutsceneInGameManager>().Subtitle;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().SubtitleNameLeft = CutsceneParentGO.GetComponent<CutsceneInGameManager>().SubtitleNameLeft;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().SubtitleNameRight = CutsceneParentGO.GetComponent<CutsceneInGameManager>().SubtitleNameRight;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().SubtitleNameEnemy = CutsceneParentGO.GetComponent<CutsceneInGameManager>().SubtitleNameEnemy;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().TitleMiddle = CutsceneParentGO.GetComponent<CutsceneInGameManager>().TitleMiddle;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().HintLeft = CutsceneParentGO.GetComponent<CutsceneInGameManager>().HintLeft;
		CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().HintRight = CutsceneParentGO.GetComponent<CutsceneInGameManager>().HintRight;

		Globals.SetDepthOfField(CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().DepthDistance, CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().DepthAperture, CurrentCutsceneGO.GetComponentInChildren<CutsceneInGameManager>().DepthLength);

		// Runs on this component, using its own portrait references.
		RefreshPilots();
	}

	/// <summary>
	/// Ends a header cutscene: hides the map, stops speech, destroys the cutscene object and the
	/// ships, then routes on. Header 0 with no planet selected starts a new game, and a selected
	/// planet starts its level and is then cleared. Otherwise, reaching the last level returns to
	/// the start screen, and any other level shows the map.
	/// </summary>
	internal void EndCutScene()
	{
		CutsceneOverviewMap.Instance.gameObject.SetActive(false);

		GameManager.Instance.SpeechAudioSource.Stop();

		CurrentCutsceneGO.SetActive(false);
		Subtitle.gameObject.SetActive(false);
		Destroy(CurrentCutsceneGO);

		if(Globals.Player != null)
			Destroy(Globals.Player);

		if(Globals.Player2 != null)
		{
			Destroy(Globals.Player2);

			// With one human, the second Players entry is removed together with its ship.
			if(Globals.HumanplayerCount == 1)
				Globals.Players.Remove(Globals.Players[1]);
		}

		if(_currentHeaderScene == 0 && GameManager.Instance.CurrentPlanetInfo == null)
			GameManager.Instance.StartNewGame();
		else if(GameManager.Instance.CurrentPlanetInfo != null)
		{
			Navigator.Instance.StartNewLevel(GameManager.Instance.CurrentPlanetInfo, GameManager.Instance.CurrentPlanetInfo.transform);
			GameManager.Instance.CurrentPlanetInfo = null;
		}
		else
		{
			// Example: a LevelIndex equal to LevelMax returns to the start screen.
			if(Globals.LevelIndex >= Globals.LevelMax)
				GameManager.Instance.BackToStartClick();
			else
				GameManager.Instance.ShowMap(true);
		}

		Globals.CutSceneIsStarted = false;

		// In level 1, a first player with fewer than five parts gets the pause hint, but only in
		// the game state.
		if(Globals.LevelIndex == 1 && Globals.Players[0].PartsOwned.Count < 5 && GameManager.Instance.State == GameManager.States.Game)
		{
			FillHintWithPausePanel(GUITranslator.Instance.GetLocalisedText("_HintWeakAndPowerless"), Instance.HintWeakAndPowerless);
		}
	}

	/// <summary>
	/// Shows a centred title for 4 seconds, with the same font rule as PlayCutScene.
	/// </summary>
	public void SetMiddleText(string text)
	{
		TitleMiddle.transform.parent.gameObject.SetActive(true);
		TitleMiddle.text = text;

		if(TitleMiddle.text.Length > 60)
			TitleMiddle.fontSize = 24;
		else
			TitleMiddle.fontSize = 42;

		StartCoroutine(DelayedDeactivateMiddleText(4));
	}
	/// <summary>
	/// Hides the centred title after the delay, whatever it shows by then.
	/// </summary>
	IEnumerator DelayedDeactivateMiddleText(int seconds = 3)
	{
		yield return new WaitForSeconds(seconds);
		TitleMiddle.transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Opens the hint panel: it blurs the view with depth of field, switches the GUI, shows the
	/// cursor and starts the pause coroutine before filling the image and text.
	/// </summary>
	public void FillHintWithPausePanel(string hint, Texture texture)
	{
		Globals.SetDepthOfField(5, 2, 40);
		Globals.SetGUI(Globals.HintWithPausePanel);
		Cursor.visible = true;
		StartCoroutine(GameManager.Instance.SetPauseIENumerator(true));
		HintWithPauseImage.texture = texture;
		HintWithPauseText.text = hint;
	}
}
