/*
 * Animates one target object along a timed path, plays scheduled audio clips and drives the
 * target's first blend shape, all from one clock that starts when the target lookup begins. The
 * target is either assigned directly or found by name after a 0.2 s delay. An empty SearchTarget
 * starts the lookup from Start, a named one from every OnEnable, and the lookup coroutine also
 * resets the clock and the audio flags. Update then interpolates position, rotation and blend
 * weight between consecutive keys, and starts each clip once its start time has passed.
 */
using UnityEngine;
using System.Collections;

public class TimeLineGameObject : MonoBehaviour
{
    /// <summary>
    /// Captured in Start; Init restores this object's own transform, not the Target's.
    /// </summary>
    public Vector3 OriginalPosition;
    public Quaternion OriginalRotation;

    /// <summary>
    /// Blend key: the weight of blend shape 0 at TimeInSeconds.
    /// </summary>
    [System.Serializable]
    public struct BlendShapeWithTime
    {
        public float TimeInSeconds;
        public float Value;
    }

    [System.Serializable]
    public struct VectorWithTime
    {
        public float TimeInSeconds;
        public Vector3 Position;
        public Vector3 Rotation;
    }
    public BlendShapeWithTime[] BlendShapesWithTime;

    public VectorWithTime[] Positions;
    public string GOBlendshapeName;
    public GameObject Target;
    public GameObject TrailRenderer;

    /// <summary>
    /// Name passed to GameObject.Find when Target isn't assigned; a missing "Player2" produces no
    /// error.
    /// </summary>
    public string SearchTarget;
    EngineManager engineManager;
    WeaponManager weaponManager;

    /// <summary>
    /// Parallel arrays by index. audioStartTime needs an entry for each clip; audioLoops may be
    /// shorter, and clips without an entry leave the source's loop setting unchanged.
    /// </summary>
    public AudioClip[] audioClips;
    public float[] audioStartTime;
    public bool[] audioLoops;
    /// <summary>
    /// Per-clip played flags, created in LateStart with the clip count.
    /// </summary>
    private bool[] isAudioPlayed;
    private bool[] isSubtitleSet;

    float timeElapsed;
    private AudioSource audioSource;
    private GameObject projection;


    void Start()
    {
        // With no search name, the lookup runs once from Start; otherwise OnEnable runs it on each
        // enable.
        if (string.IsNullOrEmpty(SearchTarget))
        {
            StartCoroutine(LateStart(0.2f));
        }

        OriginalPosition = transform.position;
        OriginalRotation = transform.rotation;
    }

    internal void Init()
    {
        transform.position = OriginalPosition;
        transform.rotation = OriginalRotation;
    }

    // This method gets called whenever the object is enabled.
    private void OnEnable()
    {
        if (!string.IsNullOrEmpty(SearchTarget))
        {
            StartCoroutine(LateStart(0.2f));
        }

    }

    // Resolves the target after the given delay
    IEnumerator LateStart(float waitTime)
    {
        // Runs before the wait, so the clock and played flags reset immediately and Update keeps
        // counting time during the delay.
        audioSource = GetComponent<AudioSource>();
        isAudioPlayed = new bool[audioClips.Length];
        timeElapsed = 0;
        yield return new WaitForSeconds(waitTime);
        if (Target == null)
        {
            Target = GameObject.Find(SearchTarget);
        }
        if (Target == null && SearchTarget != "Player2")
        {
            if (SearchTarget == "")
            {
                Debug.LogError("Target Null for TimeLineGameObject with empty SearchTarget!");
            }
            else
            {
                Debug.LogError("Target Null for TimeLineGameObject:" + SearchTarget);
            }
        }
        else if (Target != null)
        {
            // Engine and weapon managers are taken from the target itself or, failing that, from
            // its children.
            if (engineManager == null)
            {
                engineManager = Target.GetComponent<EngineManager>();
                if (engineManager == null)
                {
                    engineManager = Target.GetComponentInChildren<EngineManager>();
                }
            }
            if (weaponManager == null)
            {
                weaponManager = Target.GetComponent<WeaponManager>();
                if (weaponManager == null)
                {
                    weaponManager = Target.GetComponentInChildren<WeaponManager>();
                }
            }
            // The trail effect is attached as a child of the target, so it moves with it.
            if (TrailRenderer != null && Target != null)
            {
                Instantiate(TrailRenderer, Target.transform);
            }
            if (Target != null)
            {
                // Faces the target along the first path key; Positions needs at least one entry.
                Target.transform.rotation = Quaternion.Euler(Positions[0].Rotation);
            }
        }
    }

    void Update()
    {
        // When the only audio entry starts at 9.8 s, the source is stopped once 16 s have passed.
        if (timeElapsed > 16 && audioStartTime.Length == 1 && audioStartTime[0] == 9.8f) //workaround
        {
            audioSource.Stop();
        }

        for (var i = 0; i < audioClips.Length; i++)
        {
            // Each clip plays once. A null clip is not marked as played and is checked again every
            // frame. All clips share one AudioSource, so a new clip replaces the one playing.
            if (timeElapsed > audioStartTime[i] && !isAudioPlayed[i])
            {
                audioSource.clip = audioClips[i];
                if (audioSource.clip != null)
                {
                    if (audioLoops.Length > i)
                    {
                        audioSource.loop = audioLoops[i];
                    }
                    if (audioSource.time != 0)
                    {
                        audioSource.Stop();
                    }
                    audioSource.Play();
                    isAudioPlayed[i] = true;
                }
            }
        }

        // Later passed keys overwrite earlier ones, so the target follows its current segment. The
        // last key has no successor, so after it the target stays where the final segment ended.
        for (var i = 0; i < Positions.Length; i++)
        {
            if (timeElapsed > Positions[i].TimeInSeconds && Target != null)
            {
                var lastPosition = Target.transform.position;
                if ((i + 1) < Positions.Length)
                {
                    var duration = Positions[i + 1].TimeInSeconds - Positions[i].TimeInSeconds;
                    var passed = timeElapsed - Positions[i].TimeInSeconds;
                    Target.transform.position = Vector3.Lerp(Positions[i].Position, Positions[i + 1].Position, (passed) / duration);
                    Target.transform.rotation = Quaternion.Euler(Vector3.Lerp(Positions[i].Rotation, Positions[i + 1].Rotation, (passed) / duration));
                    if (TrailRenderer != null)
                    {
                        var speedX = Vector3.Distance(Target.transform.position, lastPosition);
                    }
                }
            }
        }

        for (var i = 0; i < BlendShapesWithTime.Length; i++)
        {
            if (timeElapsed > BlendShapesWithTime[i].TimeInSeconds && Target != null && (i + 1) < BlendShapesWithTime.Length)
            {
                var childs = Target.GetComponentsInChildren<SkinnedMeshRenderer>();
                foreach (var child in childs)
                {
                    // Same interpolation as the path: keys of 0 at 1 s and 100 at 3 s give 50 at 2
                    // s, and Mathf.Lerp clamps the value past the later key. Every skinned mesh
                    // under the target receives the value.
                    float blendValue = Mathf.Lerp(BlendShapesWithTime[i].Value, BlendShapesWithTime[i + 1].Value, (timeElapsed - BlendShapesWithTime[i].TimeInSeconds) / (BlendShapesWithTime[i + 1].TimeInSeconds - BlendShapesWithTime[i].TimeInSeconds));
                    child.SetBlendShapeWeight(0, blendValue);
                }
            }
        }

        // Time advances after evaluation, so keys are compared with the time at the start of the
        // frame.
        timeElapsed += Time.deltaTime;
    }

    IEnumerator DelayedDeactivate(GameObject go, float sec)
    {
        yield return new WaitForSeconds(sec);
        go.SetActive(false);
    }
}
