using System.Collections;
using UnityEngine;

/// <summary>
/// Bug enemy (spawn types 15 to 20). It flies toward the player's side of the play area, steering
/// after the nearest player and dropping a bomb now and then. A returning bug (type 15) turns back
/// once it has crossed the middle; a boss (type 19) stays in the far half and sweeps from side to
/// side. Hits from bullets, rockets, lasers and explosions reduce its energy.
/// </summary>
public class SFB_DemoBomberBug : MonoBehaviour
{
    public float Energy = 6f;
    public float MaxEnergy = 6f;
    public bool IsDead;
    public bool IsBoss;
    public bool DoReturn;
    public float Speed = 4f;
    public float SteerSpeed = 2f;
    public float BombPause = 4f;
    public GameObject Bomb;
    public GameObject PSImpact;
    public GameObject DyingPartParticle;
    public Renderer BodyRenderer;
    public Material[] BodyMaterials;
    public AudioClip SFXIntro;
    public string SFXDieName = "Explode500";

    private Rigidbody _rigidbody;
    private float _lifeTime;
    private float _bombTime;
    private bool _returning;
    private bool _freeze;
    private float _sweep = 1f;

    void Start()
    {
        Globals.LevelEnemies++;
        tag = "Enemy";
        _rigidbody = GetComponent<Rigidbody>();
        if (_rigidbody != null)
        {
            _rigidbody.useGravity = false;
        }
    }

    /// <summary>
    /// firstBug is false only for the first bug of a spawner, which announces itself.
    /// </summary>
    public void Init(int enemyNumber, bool firstBug)
    {
        Globals.EnemyCountBorn++;
        Energy *= Globals.DifficultyFactor;
        MaxEnergy = Energy;
        _bombTime = UnityEngine.Random.Range(0f, BombPause);
        if (IsBoss)
        {
            // A boss bug shows the boss bar and plays the boss music, as EnemyController.Init does for number 19.
            Globals.LevelBoss++;
            GameManager.Instance.ShowBossBar(Energy, MaxEnergy, "Boss", gameObject, true);
            MusicPlayerManager.instance.PlayMusic(Globals.LevelIndex % 2 == 0 ? MusicPlayerManager.instance.MusicBoss : MusicPlayerManager.instance.MusicBoss2);
        }
        if (!firstBug && SFXIntro != null && CutsceneInGameManager.Instance != null)
        {
            CutsceneInGameManager.Instance.PlaySFXEnemy(SFXIntro, CutsceneInGameManager.EnemyTypes.Bug);
        }
    }

    public void UpdateBodyMaterial(int index)
    {
        if (BodyRenderer == null)
        {
            BodyRenderer = GetComponentInChildren<Renderer>();
        }
        if (BodyRenderer != null && BodyMaterials != null && index >= 0 && index < BodyMaterials.Length)
        {
            BodyRenderer.material = BodyMaterials[index];
        }
    }

    public void Freeze()
    {
        _freeze = true;
    }

    void Update()
    {
        if (_freeze || (GameManager.Instance != null && GameManager.Instance._isPaused))
        {
            return;
        }
        if (IsDead)
        {
            transform.localScale *= 1f - Time.deltaTime / 2f;
            return;
        }
        _lifeTime += Time.deltaTime;

        // Forward in the play area is +z; sideways is x in the top-down view, y in the side view.
        Vector3 side = Globals.IsSideScroller ? Vector3.up : Vector3.right;
        float edge = Globals.IsSideScroller ? Globals.XMax : Globals.ZMax;
        float sideMax = Globals.IsSideScroller ? Globals.ZMax : Globals.XMax;
        float along = transform.position.z;
        float across = Vector3.Dot(transform.position, side);
        Vector3 move;

        if (IsBoss)
        {
            // The boss comes down to a quarter of the way in and sweeps between the side bounds.
            if ((across > sideMax * 0.8f && _sweep > 0) || (across < -sideMax * 0.8f && _sweep < 0))
            {
                _sweep = -_sweep;
            }
            move = side * _sweep * SteerSpeed + (along > edge * 0.5f ? Vector3.back * Speed / 2f : Vector3.zero);
        }
        else
        {
            if (DoReturn && !_returning && along < 0f)
            {
                _returning = true;
            }
            GameObject player = NearestPlayer();
            float steer = player != null ? Mathf.Clamp(Vector3.Dot(player.transform.position, side) - across, -1f, 1f) : 0f;
            move = (_returning ? Vector3.forward : Vector3.back) * Speed + side * steer * SteerSpeed;
        }
        transform.position += move * Time.deltaTime;

        _bombTime += Time.deltaTime;
        if (Bomb != null && _bombTime > BombPause && !_returning)
        {
            _bombTime = 0f;
            Instantiate(Bomb, transform.position + Vector3.back, Quaternion.identity, GalaxySpawner.Instance.transform);
        }

        // Leaving behind the player resets the destroy combo; a returning bug leaves at the far end.
        if (along < -edge - 5f)
        {
            Globals.ComboDestroyP1 = 0;
            Globals.IncPlayerNotHitCombo();
            Destroy(gameObject);
        }
        else if (_returning && along > edge + 5f)
        {
            Destroy(gameObject);
        }
    }

    private GameObject NearestPlayer()
    {
        GameObject nearest = null;
        float distance = float.MaxValue;
        foreach (PlayerControl player in FindObjectsOfType<PlayerControl>())
        {
            float d = Vector3.Distance(player.transform.position, transform.position);
            if (d < distance)
            {
                distance = d;
                nearest = player.gameObject;
            }
        }
        return nearest;
    }

    /// <summary>
    /// playerIndex -1 means no player gets the kill.
    /// </summary>
    public void ReduceEnergy(float amount, Vector3 position, int playerIndex)
    {
        if (IsDead)
        {
            return;
        }
        Energy -= amount;
        if (IsBoss)
        {
            GameManager.Instance.ShowBossBar(Energy, MaxEnergy, "Boss", gameObject, false);
        }
        if (Energy > 0f)
        {
            if (PSImpact != null)
            {
                Instantiate(PSImpact, position, transform.rotation, transform);
            }
        }
        else
        {
            Die(playerIndex);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (IsDead)
        {
            return;
        }
        if (other.gameObject.CompareTag("PlayerBullet"))
        {
            LaserController laser = other.gameObject.GetComponentInParent<LaserController>();
            if (laser != null)
            {
                ReduceEnergy(Time.deltaTime * 500f, other.transform.position, laser.PlayerIndex);
                return;
            }
            int playerIndex = other.GetComponent<BulletController>() != null ? other.GetComponent<BulletController>().PlayerIndex : -1;
            Destroy(other.gameObject);
            ReduceEnergy(1f, other.transform.position, playerIndex);
        }
        else if (other.gameObject.CompareTag("Rocket"))
        {
            int playerIndex = other.GetComponent<RocketController>() != null ? other.GetComponent<RocketController>().PlayerIndex : -1;
            Destroy(other.gameObject);
            ReduceEnergy(4f, other.transform.position, playerIndex);
        }
        else if (other.gameObject.CompareTag("Player") && other.GetComponent<PlayerControl>() != null)
        {
            other.GetComponent<PlayerControl>().Hit(IsBoss ? 4f : 2f, gameObject);
            ReduceEnergy(IsBoss ? 1f : Energy, transform.position, other.GetComponent<PlayerControl>().PlayerIndex);
        }
    }

    private void Die(int playerIndex)
    {
        IsDead = true;
        Globals.EnemyDestroyed++;
        Globals.DestroyedEnemiesCount++;
        if (playerIndex >= 0 && Globals.Players != null && playerIndex < Globals.Players.Count)
        {
            Globals.Players[playerIndex].TempEnemiesDestroyed++;
            Globals.Players[playerIndex].EnemiesDestroyed++;
            Globals.Players[playerIndex].BugsDestroyed++;
            Globals.Players[0].DayBugsDestroyed++;
            Globals.ComboDestroyP1++;
            // Points are the energy at spawn, ten times over for a boss.
            Globals.PlayerHUDLeft.AddScore((int)MaxEnergy * (IsBoss ? 10 : 1), transform.position);
            if (CutsceneInGameManager.Instance != null)
            {
                CutsceneInGameManager.Instance.PlayInGameFunk(playerIndex == 0, CutsceneInGameManager.Happenings.DestroyedEnemy);
            }
        }
        Hashtable parameters = new Hashtable();
        parameters.Add("Position", transform.position);
        GameManager.Instance.AudioManager.Play(SFXDieName, parameters);
        ExplosionsManager.Instance.Explode(gameObject, ExplosionsManager.ExplosionTypes.Bugs, false, DyingPartParticle);
        Destroy(gameObject, 2f);
    }
}
