/*
 * Cycles a fire hazard on for DurationOn seconds and off for DurationOff seconds. Each switch-on
 * spawns a fire particle child and plays the sound, but only in the Game state. While the fire is
 * on, anything tagged Player or Enemy inside the trigger takes damage.
 */
using UnityEngine;

public class FireStarterController : MonoBehaviour
{
    public AudioSource AudioSource;
    public float DurationOn = 3;
    public float DurationOff = 4;
    public Collider FireCollider;
    public GameObject FireParticle;
    
    private bool _isOn;
    private float _phaseTime;
    
    void Start()
    {
        // A random starting phase keeps several starters out of step; since the cycle starts off,
        // with the defaults the first switch-on comes after 0 to 4 seconds.
        _phaseTime = UnityEngine.Random.Range(0f, Mathf.Max(DurationOn, DurationOff));
    }

    void Update()
    {
        _phaseTime += Time.deltaTime;
        if (_phaseTime > DurationOn && _isOn || _phaseTime > DurationOff && !_isOn)
        {
            _isOn = !_isOn;
            _phaseTime = 0;
            if (_isOn)
            {
                var obj = Instantiate(FireParticle, transform);
                obj.transform.localPosition = -Vector3.forward*0.1f;
                obj.transform.localScale = transform.localScale/40;
                if (GameManager.Instance.State == GameManager.States.Game)
                {
                    AudioSource.Play();
                }

            }
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (_isOn)
        {
            if (other.gameObject.CompareTag("Player"))
            {
                var control = Globals.GetComponentHereOrParent<PlayerControl>(other.transform);
                if (control != null)
                {
                    // Physics callbacks see Time.deltaTime as the fixed timestep, so damage is per
                    // second: 25 for the player, 16 for enemies and 24 for asteroids, which also
                    // get the fire's position.
                    control.Hit(Time.deltaTime * 25, gameObject);
                }
            } 
            if (other.gameObject.CompareTag("Enemy"))
            {
                var enemyControl = Globals.GetComponentHereOrParent<EnemyController>(other.transform);
                if (enemyControl != null)
                {
                    enemyControl.ReduceEnergy(Time.deltaTime * 16f);
                }
                else
                {
                    // Enemy-tagged objects without an EnemyController are tried as asteroids, and
                    // if neither fits an error is logged.
                    var asteroidController = Globals.GetComponentHereOrParent<AsteroidController>(other.transform);
                    if (asteroidController != null)
                    {
                        asteroidController.ReduceEnergy(Time.deltaTime * 24, transform.position);
                    }
                    else
                    {
                        Debug.LogError("Error get control for " + other.gameObject.name);
                    }
                }    
            } 
        }
    }
}
