using UnityEngine;
using System.Collections;

/// <summary>
/// Music player which manages Audiosource
/// </summary>
public class MusicPlayerManager : MonoBehaviour
{
	private float _fadeSpeed = 75f;
	
	/// <summary>
	/// Main and crossfade music sources
	/// </summary>
	public AudioSource MusixSource, MusixSource2;
	
	/// <summary>
	/// Menu music
	/// </summary>
	public AudioClip MusicMenu;
	
	/// <summary>
	/// Shop music
	/// </summary>
	public AudioClip MusicShop;

	/// <summary>
	/// Options music
	/// </summary>
	public AudioClip MusicConfigure;
	
	/// <summary>
	/// Special facility
	/// </summary>
	public AudioClip MusicFacility;
	
	/// <summary>
	/// Game credits music
	/// </summary>
	public AudioClip MusicCredits;
	
	/// <summary>
	/// Finished game music
	/// </summary>
	public AudioClip MusicFinished;
	
	/// <summary>
	/// High score music
	/// </summary>
	public AudioClip MusicHiScore;
	
	/// <summary>
	/// Boss battle music
	/// </summary>
	public AudioClip MusicBoss, MusicBoss2;
	
	/// <summary>
	/// Game over music
	/// </summary>
	public AudioClip FanfareGameOver;
	
	/// <summary>
	/// Mission completed music
	/// </summary>
	public AudioClip FanfareMissionCompleted;
	
	/// <summary>
	/// Trophy earned music
	/// </summary>
	public AudioClip FanfareTrophy;
	
	/// <summary>
	/// Quest completed and reward earned
	/// </summary>
	public AudioClip FanfareQuest;
	
	/// <summary>
	/// High score alert
	/// </summary>
	public AudioClip FanfareScore;
	
	/// <summary>
	/// A combo score
	/// </summary>
	public AudioClip FanfareCombo;

    /// <summary>
    /// Ambient sound of level 1
    /// </summary>
    public AudioClip AmbientLevel1;

    /// <summary>
    /// Ambient sound of level 2
    /// </summary>
    public AudioClip AmbientLevel2;

    /// <summary>
    /// Ambient sound of level 3
    /// </summary>
    public AudioClip AmbientLevel3;

	/// <summary>
	/// Fade-out lowers the main source to a floor of 0.2 (or the music volume if lower) and then clears itself.
	/// </summary>
	bool _doFadeOut = false; // Indicates if the AudioSource should gradually fade out.
	bool _doFadeIn = false;

	// Music volume before the current fade, restored by the fade-in.
	float _musicVolume = 1f;
	bool _faded = false;

	/// <summary>
	/// Time of the last interlude; its default value lets the first interlude always play.
	/// </summary>
	System.DateTime _lastBetween;

	// Static instance of MusicPlayerManager which allows it to be accessed by any other script.
	public static MusicPlayerManager instance = null;

	/// <summary>
	/// If true, will start music via Start
	/// </summary>
	public bool StartAttachedClip = false;

	void Awake()
	{
		//check if there is a MusicPlayerManager already available
		if (instance == null) {
			//set the static instance to this
			instance = this;
		}
	}
	
	void Start () 
	{
		if (StartAttachedClip) {
			PlayMusic();
		}
	}

	public void Stop()
	{
		// Zero volume or a disabled source means music is off, so nothing is stopped.
		if (MusixSource == null || MusixSource.volume <= 0 || !MusixSource.enabled) {
			return;
		}
		MusixSource.Stop ();
	}

	public void PlayMusic(AudioClip clip, bool between = false)
	{
		try {
			// Interludes skip the volume check because they play on the second source.
			if (!between) {
				if (MusixSource == null || MusixSource.volume <= 0 || !MusixSource.enabled) {
					return;
				}
			} 
			// Clips are compared by name, so two distinct clips with the same name count as
			// already playing.
			if (MusixSource.clip != null && clip.name == MusixSource.clip.name ) {
				return;
			}
			if (!between) {
				MusixSource.Stop ();
				MusixSource.clip = clip;
				MusixSource.Play ();
			} else { //crossfade
				// Interludes closer than 16 seconds apart are dropped, not queued.
				if (System.DateTime.Now - _lastBetween > System.TimeSpan.FromSeconds (16)) {
					_lastBetween = System.DateTime.Now;
					MusixSource2.clip = clip;
					// The main music stays faded until the interlude ends plus one second, e.g. a
					// 3 s clip restores it after 4 s.
					float delay = 1f + clip.length;
					instance.FadeOut (delay, true);
					MusixSource2.Play ();
				}
			}
                        
		} catch {
			Debug.LogWarning("PlayMusic Error");
		}
	}
	public void PlayMusic()
	{
		try {
			if (MusixSource == null || MusixSource.volume <= 0 || !MusixSource.enabled) {
				return;
			}
				
			MusixSource.Play();
		} catch {
			Debug.LogWarning("PlayMusic Error");
		}
	}
	
	public void CheckMusic(AudioClip clip)
	{
		if (MusixSource == null || MusixSource.volume <= 0 || !MusixSource.enabled) {
			return;
		}
		// Restarts only when the clip differs, so an unchanged track keeps its position.
		if (MusixSource.clip == null || MusixSource.clip.name != clip.name) {
			PlayMusic(clip);
		}
	}
	
	public void EnableMusic(bool isOn)
	{
		try {
			// Set first, because PlayMusic returns early while the source is disabled.
			MusixSource.enabled = isOn;
			if (!isOn) {
				if (MusixSource.clip != null) {
					MusixSource.Stop();
				}
			} else {
				// Turning music on always switches back to the menu track.
				PlayMusic(MusicMenu);
			}
		}
		catch {
			Debug.LogWarning("EnableMusic Error");
		}
	}

	/// <summary>
	/// Fades the out the music.
	/// </summary>
	/// <param name="length">Length.</param>
	/// <param name="doFadeIn">If set to <c>true</c> do fade in.</param>
	internal void FadeOut(float length, bool doFadeIn)
	{
		if (!_faded) {
			_musicVolume = MusixSource.volume;
			_faded = true;
		}
		_doFadeOut=true;
		if(doFadeIn){
			StartCoroutine(FadeIn(length));	
		}

	}

	System.Collections.IEnumerator FadeIn(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		_doFadeIn=true;
	}



	// Update is called once per frame
	void Update () 
	{
		if (MusixSource.clip != null) {
						// if we are fading out, the volume will turn down over time
						if (_doFadeOut) {
								// At 300 units per second one frame already reaches the 0.2 floor,
								// so the fade-out is effectively instant.
								MusixSource.volume -= _fadeSpeed * 4* 1 * Time.deltaTime; 


								if (MusixSource.volume <= Mathf.Min(0.2f, _musicVolume)) { 
										MusixSource.volume = Mathf.Min(0.2f, _musicVolume); 
										// reset it back to the floor
										_doFadeOut = false;// and stop calling this function
								}

						} 

						if (_doFadeIn) {
								// At 75 units per second the fade-in reaches the music volume within
								// about one frame.
								MusixSource.volume += _fadeSpeed * 1 * Time.deltaTime; 

								if (MusixSource.volume >= _musicVolume) { 
										MusixSource.volume = _musicVolume; // cap the volume
										
									_doFadeIn = false; // and stop calling this function
									_faded = false;
								}
						}
				}
	}
}
