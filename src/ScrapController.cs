/*
 * Debris that may gain a light and reflections depending on quality, sticks to terrain by
 * reparenting and turning kinematic, and removes itself once off screen past a random lifetime.
 * _lifeTime advances only inside OnCollisionStay, so every time limit counts seconds of contact
 * rather than age.
 */
using TMPro;
using UnityEngine;

public class ScrapController : MonoBehaviour
{
    public bool IsFromPlayer;
    private Rigidbody _rigidBody;
    private GameObject _attachGo;
    private float _timeFreeze;
    private float _lifeTime;
    private float _addLife;
    Vector3 lastPosition;
    Vector3 lastMove;

    void Start()
    {
        _rigidBody = GetComponent<Rigidbody>();
    }

    public void Init(bool isFromPlayer)
    {
        IsFromPlayer = isFromPlayer;

        // A light is added with a one-in-three chance, since the integer Range excludes 3, and
        // only when none exists in the children, quality is above 0 and the scene is not
        // underwater.
        if (!GetComponentInChildren<Light>() && Globals.QualityLevel > 0 && !Globals.UnderWater && Random.Range(0, 3) == 0)
        {
            var lightComponent = gameObject.AddComponent<Light>();
            lightComponent.range = (3 + Globals.QualityLevel);
        }

        if (Globals.QualityLevel > 2 && GameManager.Instance.FPSCounter.m_CurrentFps > 60 && Random.Range(0, 2) == 0)
        {
            Globals.SetReflections(gameObject, 1.25f, searchChildren: false);
        }
        // The integer Range excludes the top, so quality 1 gives 3 or 4.
        _addLife = Random.Range(3, Globals.QualityLevel + 4);
    }

    private void FixedUpdate()
    {
        if (_attachGo != null)
        {
            lastMove = (_attachGo.transform.position - lastPosition);
            lastPosition = _attachGo.transform.position;
        }
    }

    public void OnDestroy()
    {
    }

    void OnCollisionStay(Collision collision)
    {
        _lifeTime += Time.deltaTime;

        if (collision.gameObject.CompareTag("Terrain"))
        {
            // Reparenting makes the scrap move with the terrain it landed on; that is why
            // parenting and lifetime run once per new parent.
            if (transform.parent != collision.transform)
            {
                // Each new terrain parent adds 4 to 5 + 2*quality more seconds of life.
                _addLife += Random.Range(4, 6 + Globals.QualityLevel * 2);
                transform.parent = collision.transform;
                foreach (var destroyWhileInSpace in GetComponentsInChildren<DestroyWhileInSpace>())
                {
                    // The total is capped at 16 seconds.
                    destroyWhileInSpace.MaxLifeTime = Mathf.Min(16, destroyWhileInSpace.MaxLifeTime + Random.Range(8, 16) + Globals.QualityLevel * 2);
                }
            }

            _timeFreeze += Time.deltaTime;
            // && binds tighter than ||, so the object freezes after 0.5 s of slow contact (speed
            // under 0.16) or after 1.5 s regardless. Retagging as Terrain lets other scrap landing
            // here attach to it.
            if (_timeFreeze > 0.5f && _rigidBody.velocity.magnitude < 0.16f || _timeFreeze > 1.5f)
            {
                _rigidBody.isKinematic = true;
                tag = "Terrain";
            }

            foreach (var light in GetComponentsInChildren<Light>())
            {
                // This runs every frame of terrain contact, so dimming compounds.
                light.intensity *= Random.Range(0.5f, 0.75f);
            }
        }

        // Scrap not from the player is removed 0.5 s after touching the player.
        if (collision.gameObject.CompareTag("Player") && !IsFromPlayer)
        {
            Destroy(gameObject, 0.5f);
        }
    }

    void Update()
    {
        // Removed when off screen with contact time past _addLife, or when still non-kinematic
        // after more than 100 seconds of contact.
        if ((!GalaxySpawner.Instance.InScreen(transform.position, _rigidBody) && _lifeTime > _addLife) || (!_rigidBody.isKinematic && _lifeTime > 100))
        {
            Destroy(gameObject);
        }

        if (_lifeTime > 10 + _addLife)
        {
            foreach (var light in GetComponentsInChildren<Light>())
            {
                light.intensity -= Time.deltaTime / 32f;
                if (light.intensity <= 0)
                {
                    // A light added by Init sits on this object itself, so fading it out destroys
                    // the scrap too.
                    Destroy(light.gameObject);
                }
            }
        }
    }
}
