/*
 * Drives a ship's thruster visuals and sound: each EnginePart pairs a GameObject holding particle
 * systems and a light with the direction component that switches it on. InitializeEngines finds or
 * adds each light, sizes the particle systems by part Size and picks the emission rate scales.
 * SetDirection and both TurnOnEngine overloads activate the parts that match a requested
 * direction, set their emission through Globals.SetRate, and pitch the thrust sound by the
 * returned rate. Update runs two automatic modes: random bursts that kick the rigidbody, and
 * following the object's own motion during cutscenes outside gameplay. RemoveDestroyablePart and
 * Die switch off or remove engines as parts are lost.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EngineManager : MonoBehaviour
{
    /// <summary>
    /// Names which component activates a part: Left and Right respond to x, Up and Down to z,
    /// Forward and Backward to y.
    /// </summary>
    public enum Directions
    {
        Up,
        Down,
        Left,
        Right,
        Forward,
        Backward
    }

    [Serializable]
    public class EnginePart
    {
        public GameObject EngineGO;
        public Directions EngineDirection;
        public float Size;
        public float Duration;
        /// <summary>
        /// A part marked this way does not start its particles in InitializeEngines and is forced
        /// inactive by the side-based TurnOnEngine.
        /// </summary>
        public bool Disactivated;
        /// <summary>
        /// Chooses which side a part belongs to in TurnOnEngine(bool, ...).
        /// </summary>
        public bool IsLeft;
        public Light Light;
        public bool IsDead;
    }

    public float Factor = 8;
    /// <summary>
    /// Base particle speed and size, each multiplied by a part's Size in InitializeEngines.
    /// </summary>
    public float StartSpeed = 10;
    public float StartSize = 1;

    public AudioSource audioSource;

    bool _inGame = true;
    /// <summary>
    /// These defaults are multiplied by the direction magnitude to give emission rates.
    /// InitializeEngines overwrites them with 480/240 outside gameplay or 45/21 in game.
    /// </summary>
    int _highRate = 64;
    int _lowRate = 24;
    public bool InitializeWithStart;
    /// <summary>
    /// In random mode SetDirection does nothing, and Update fires engines by itself.
    /// </summary>
    public bool IsRandom;

    /// <summary>
    /// Last position seen while moving in a cutscene, used to tell motion from standing still.
    /// </summary>
    Vector3 _oldPosition;
    /// <summary>
    /// Starts at DateTime.MinValue, so the first random switch happens at once.
    /// </summary>
    DateTime _lastSwitch;
    Rigidbody _rigidBody;

    public List<EnginePart> Engines;

    // Start is called before the first frame update
    void Start()
    {
        // Start initializes with inGame false, which clears _inGame and deactivates the engine
        // objects.
        if (InitializeWithStart)
        {
            InitializeEngines(false);
        }

        if (audioSource == null)
        {

            AddAudioSource();
        }
        else
        {
            Globals.ConfigureAudioSource(audioSource, Globals.MixingType.Engines);
        }

    }

    /// <summary>
    /// The mixer group and audio configuration are applied only when GameOptions exists; otherwise
    /// the new source keeps Unity defaults.
    /// </summary>
    private void AddAudioSource()
    {
        audioSource = gameObject.AddComponent<AudioSource>();
        if(GameOptions.Instance != null)
        {
            audioSource.outputAudioMixerGroup = GameOptions.Instance.footstepMixer;
            Globals.ConfigureAudioSource(audioSource, Globals.MixingType.Engines);
        }
    }
    
    public void InitializeEngines(bool inGame = true)
    {
        try
        {
            this._rigidBody = GetComponent<Rigidbody>();

            // Counts as in game only when asked and a GameManager exists.
            this._inGame = inGame && GameManager.Instance != null;

            foreach (EnginePart part in Engines)
            {
                if (part.EngineGO != null)
                {
                    // Light lookup order is the engine object, then its children, then a newly
                    // added point light.
                    if (part.Light == null)
                    {
                        part.Light = part.EngineGO.GetComponent<Light>();
                    }
                    if (part.Light == null)
                    {
                        part.Light = part.EngineGO.GetComponentInChildren<Light>();
                    }
                    if (part.Light == null)
                    {
                        part.Light = part.EngineGO.AddComponent<Light>();
                        part.Light.type = LightType.Point;
                    }
                    if (part.Light != null)
                    {
                        // Range is 6 in cutscenes, 5 underwater, 10 above quality level 2 and 9
                        // otherwise, checked in that order.
                        if (GameManager.Instance != null && GameManager.Instance.State == GameManager.States.CutScene)
                        {
                            part.Light.range = 6;
                        }
                        else if (Globals.UnderWater)
                        {
                            part.Light.range = 5;
                        }
                        else if (Globals.QualityLevel > 2)
                        {
                            part.Light.range = 10;
                        }
                        else
                        {
                            part.Light.range = 9;
                        }
                        part.Light.intensity = 1.1f;
                    }

                    foreach (var particle in part.EngineGO.GetComponentsInChildren<ParticleSystem>())
                    {
                        // The system is stopped and cleared first because Unity does not support
                        // setting duration while a particle system plays.
                        particle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                        var main = particle.main;
                        // Systems named with Glow are shorter, slower and larger. At Size 2,
                        // StartSpeed 10 and StartSize 1, normal ones get duration 0.8, speed 10
                        // and size 2, and glow ones get 0.6, 8 and 4.
                        if (!particle.name.Contains("Glow"))
                        {
                            main.duration = 0.4f * part.Size;
                            main.startSpeed = StartSpeed;
                            main.startSize = StartSize * part.Size;
                        }
                        else
                        {
                            main.duration = 0.3f * part.Size;
                            main.startSpeed = (StartSpeed / 2.5f) * part.Size;
                            main.startSize = StartSize * 2.0f * part.Size;
                        }
                        if (!part.Disactivated)
                        {
                            // Each particle system found on the engine or its children is played.
                            particle.Play(true);
                        }

                        // Set inside the particle loop, so an engine with no particle systems is
                        // neither deactivated nor given new rates.
                        if (!inGame)
                        {
                            part.EngineGO.SetActive(false);

                            this._highRate = 480;
                            this._lowRate = 240;
                        }
                        else
                        {
                            this._highRate = 45;
                            this._lowRate = 21;
                        }
                    }
                }
            }
        }

        catch (Exception ex)
        {
            Debug.LogError($"Error in InitializeEngines: {ex}");
        }

    }

    /// <summary>
    /// Each part is lit if any matching component of the direction passes a 0.000001 threshold, and
    /// turnOff forces it dark. Every part with an object then gets a new rate and is shown or
    /// hidden, so one call defines the whole set.
    /// </summary>
    public void SetDirection(Vector3 direction, bool reduce = false, AudioClip sfxThrust = null, bool turnOff = false, bool inTunnel = false)
    {
        try
        {
            if (IsRandom)
                return;

            // In side-scroller mode x and z are swapped before matching, except in cutscenes or
            // tunnels.
            if (Globals.IsSideScroller && !inTunnel)
            {
                if (GameManager.Instance.State != GameManager.States.CutScene)
                {
                    direction = SetSideScrollerDirection(direction);
                }
            }

            // if camera not unfocused OR in cutscene
            if (GameManager.Instance == null || (!GameManager.Instance.CameraManager.Unfokus || GameManager.Instance.State == GameManager.States.CutScene) || inTunnel)
            {
                bool playSoundThrustering = sfxThrust != null;
                float currentRate = 0;

                foreach (EnginePart part in Engines)
                {
                    bool anyDirection = false;

                    // Checks do not cancel each other: direction (0.5, 0, -0.2) lights both Left
                    // and Down parts.
                    if (direction.x > 0.000001 && part.EngineDirection == Directions.Left)
                    {
                        anyDirection = !turnOff;
                    }
                    else if (direction.x < -0.000001 && part.EngineDirection == Directions.Right)
                    {
                        anyDirection = !turnOff;
                    }

                    if (direction.z > 0.000001 && part.EngineDirection == Directions.Up)
                    {
                        anyDirection = !turnOff;
                    }
                    else if (direction.z < -0.000001 && part.EngineDirection == Directions.Down)
                    {
                        anyDirection = !turnOff;
                    }
                    if (direction.y > 0.000001 && part.EngineDirection == Directions.Forward)
                    {
                        anyDirection = !turnOff;
                    }
                    else if (direction.y < -0.000001 && part.EngineDirection == Directions.Backward)
                    {
                        anyDirection = !turnOff;
                    }


                    if (part.EngineGO != null)
                    {
                        if (!reduce)
                        {
                            // The rate is magnitude times the high scale; magnitude 0.5 with scale
                            // 45 passes 22.5. Reduce mode uses the low scale instead.
                            currentRate = Globals.SetRate(part.EngineGO, direction.magnitude * this._highRate, 0.5f, part.Size);
                        }
                        else
                        {
                            if (GameManager.Instance != null && GameManager.Instance.State != GameManager.States.CutScene)
                            {
                                currentRate = Globals.SetRate(part.EngineGO, direction.magnitude * this._lowRate, 1f, part.Size);
                            }
                            else
                            {
                                currentRate = Globals.SetRate(part.EngineGO, direction.magnitude * this._lowRate, 0.5f, part.Size);
                            }
                        }

                        if (playSoundThrustering && anyDirection)
                        {
                            // Pitch follows the last rate returned, so a rate of 25 gives pitch
                            // 1.5. The looping clip starts only when the source is idle.
                            audioSource.pitch = 1 + (currentRate / 50);
                            audioSource.clip = sfxThrust;
                            audioSource.loop = true;

                            if (audioSource.time == 0)
                            {

                                audioSource.Play();
                            }
                        }

                        // Parts that do not match are hidden, which switches off any engine left
                        // on by an earlier call.
                        part.EngineGO.SetActive(anyDirection);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Error in SetDirection: " + ex);
        }
    }



    public void StopAudio()
    {
        audioSource.Stop();
    }

    /// <summary>
    /// Touches only parts on the requested side, leaving the other side as it was. The rate is set
    /// only for matching parts. The sound is one-shot, and its pitch is 1 when no part matched.
    /// </summary>
    internal void TurnOnEngine(bool onleftSide, Vector3 direction, bool on = true, AudioClip sfxThrust = null)
    {
        

        if (Globals.IsSideScroller)
        {
            direction = SetSideScrollerDirection(direction);
        }

        if (!GameManager.Instance.CameraManager.Unfokus)
        {
            bool playSoundThrustering = sfxThrust != null;
            float currentRate = 0;

            foreach (EnginePart part in Engines)
            {
                if ((onleftSide && part.IsLeft) || (!onleftSide && !part.IsLeft))
                {
                    bool anyDirection = false;

                    if (!part.Disactivated)
                    {
                        if (direction.x > 0.000001 && part.EngineDirection == Directions.Left)
                        {
                            anyDirection = on;
                        }
                        else if (direction.x < -0.000001 && part.EngineDirection == Directions.Right)
                        {
                            anyDirection = on;
                        }

                        if (direction.z > 0.000001 && part.EngineDirection == Directions.Up)
                        {
                            anyDirection = on;
                        }
                        else if (direction.z < -0.000001 && part.EngineDirection == Directions.Down)
                        {
                            anyDirection = on;
                        }
                        if (direction.y > 0.000001 && part.EngineDirection == Directions.Forward)
                        {
                            anyDirection = on;
                        }
                        else if (direction.y < -0.000001 && part.EngineDirection == Directions.Backward)
                        {
                            anyDirection = on;
                        }


                        if (anyDirection && part.EngineGO != null)
                        {
                            currentRate = Globals.SetRate(part.EngineGO, (direction.magnitude * this._highRate), 0.7f, part.Size);
                        }
                    }

                    if (playSoundThrustering)
                    {
                        audioSource.pitch = 1 + (currentRate / 50);
                        audioSource.clip = sfxThrust;
                        audioSource.loop = false;
                        if (audioSource.time == 0)
                        {
                            audioSource.Play();
                        }
                    }
                    part.EngineGO?.SetActive(anyDirection);

                    
                }
            }
        }
    }

    /// <summary>
    /// Fires one engine at a fixed rate of 80 times the high scale, for example 3600 with the
    /// in-game value 45. The index must be within Engines, or the list indexer throws.
    /// </summary>
    internal void TurnOnEngine(int index, AudioClip sfxThrust = null)
    {
        if (!GameManager.Instance.CameraManager.Unfokus)
        {
            bool playSoundThrustering = sfxThrust != null;
            float currentRate = 0;

            EnginePart part = Engines[index];

            if (part.EngineGO != null)
            {
                currentRate = Globals.SetRate(part.EngineGO, (80 * this._highRate), 0.7f, part.Size);
            }
            if (playSoundThrustering)
            {
                audioSource.pitch = 1 + (currentRate / 50);
                audioSource.clip = sfxThrust;
                audioSource.loop = false;
                if (audioSource.time == 0)
                {
                    audioSource.Play();
                }
            }
            part.EngineGO?.SetActive(true);
        }
    }

    /// <summary>
    /// Swaps x and z, so side-scroller horizontal input drives Up and Down parts and depth drives
    /// Left and Right.
    /// </summary>
    private Vector3 SetSideScrollerDirection(Vector3 direction)
    {
        return new Vector3(direction.z, direction.y, direction.x);
    }

    /// <summary>
    /// Hides engine objects only; audio is stopped separately where needed.
    /// </summary>
    internal void TurnOffEngines()
    {
        foreach (EnginePart part in Engines)
        {
            if (part.EngineGO != null)
            {
                part.EngineGO.SetActive(false);
            }
        }
    }
    void Update()
    {
        if (this._inGame && IsRandom)
        {
            if (DateTime.Now - this._lastSwitch > TimeSpan.FromSeconds(4))
            {
                // Backdating by 0–2 whole seconds makes the next switch come 2 to 4 seconds later.
                this._lastSwitch = DateTime.Now.AddSeconds(-UnityEngine.Random.Range(0, 3));
                TurnOffEngines();
                audioSource.Stop();

                // The four extra values mean no engine fires: with three engines, 3 draws in 7
                // fire one.
                int part = UnityEngine.Random.Range(0, Engines.Count + 4);
                if (part < Engines.Count)
                {
                    if (this._rigidBody == null)
                    {
                        this._rigidBody = GetComponent<Rigidbody>();
                    }
                    if (this._rigidBody != null)
                    {
                        if (this.Engines[part].EngineGO != null)
                        {
                            // The engine's offset from the ship is used as an impulse vector, so the
                            // kick depends on where the engine sits on the ship.
                            this._rigidBody.AddForce(this.Engines[part].EngineGO.transform.position - transform.position, ForceMode.Impulse);
                            TurnOnEngine(part);
                        }
                    }
                }
            }
        }
        else if (!IsRandom)
        {
            // Outside gameplay during a cutscene, the engines follow the object's movement between
            // frames.
            if (!this._inGame && GameManager.Instance != null)
            {
                if (GameManager.Instance.State == GameManager.States.CutScene)
                {
                    if (transform.position != this._oldPosition)
                    {
                        // Cutscene 0 uses a fixed forward direction and the fallback engine sound.
                        // Other cutscenes use the actual displacement since the last moving frame.
                        if (Globals.CutSceneIndex == 0)
                        {
                            SetDirection(Vector3.forward * Time.deltaTime * 6, false, null);
                            if (audioSource==null)
                            {
                                AddAudioSource();
                            }
                            if (audioSource.time == 0)
                            {
                                audioSource.clip = GameManager.Instance.SFXEngineFallback;
                                audioSource.Play();
                            }
                        }
                        else
                        {
                            SetDirection(transform.position - this._oldPosition, false, null, false, false);
                        }
                        // Updated only while moving; a frame with no movement switches engines and
                        // sound off.
                        this._oldPosition = transform.position;
                    }
                    else
                    {
                        TurnOffEngines();
                        audioSource.Stop();
                    }
                }
            }
        }
    }

    /// <summary>
    /// A part matches when its object is the given one, its parent is the given one, or the given
    /// object's parent is the part's object. Any match stops the shared thrust audio.
    /// </summary>
    internal void RemoveDestroyablePart(GameObject gameObject)
    {
        foreach (var part in this.Engines)
        {
            if (part.EngineGO != null && gameObject != null)
            {
                if(part.EngineGO == gameObject || 
                    (part.EngineGO.transform.parent != null &&
                    part.EngineGO.transform.parent.gameObject == gameObject) ||
                    (gameObject.transform.parent != null &&
                    part.EngineGO == gameObject.transform.parent.gameObject))
                {
                    part.EngineGO?.SetActive(false);
                    StopAudio();
                    part.IsDead = true;
                }
            }
        }
    }

    /// <summary>
    /// Turns off and destroys every engine object. Inside the loop each part halves the
    /// EnemyController's Speed, so three engines leave an eighth of it.
    /// </summary>
    internal void Die()
    {
        TurnOffEngines();
        foreach (var part in this.Engines)
        {
            UnityEngine.Object.Destroy(part.EngineGO);
            if (GetComponent<EnemyController>() != null)
            {
                if (this.Engines.Count == 0)
                {
                    GetComponent<EnemyController>().Speed = GetComponent<EnemyController>().Speed / 4;
                }
                else
                {
                    GetComponent<EnemyController>().Speed = GetComponent<EnemyController>().Speed / 2;
                }
            }
        }
    }

}
