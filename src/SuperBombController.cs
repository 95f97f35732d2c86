/*
 * A falling bomb that sinks at 4 units per second until it passes a height limit or touches
 * terrain or a building, and then stages its blast. Each Explode call spawns a growing atomic
 * effect, up to four of them. The first call also starts a coroutine that spawns a wave, then the
 * explosion and area damage for PlayerIndex, and destroys the bomb 1.5 seconds after starting.
 */
using System.Collections;
using UnityEngine;
public class SuperBombController : MonoBehaviour 
{
  public AudioSource AudioSourceExplode;
  public AudioClip SFXExplosion;
  public GameObject PSAtomic;
  public GameObject PSWave;
  public GameObject PSExplosion;
  public int PlayerIndex;

  /// <summary>
  /// Counts the Explode calls that spawned an effect. The scale is 1 + _deads/3, giving 1, 1.33,
  /// 1.67 and 2.
  /// </summary>
  private int _deads = 0;

  void Start()
  {
    Globals.ConfigureAudioSource(AudioSourceExplode, Globals.MixingType.Combat);
    Globals.SetReflections(this.gameObject, 1.5f);
  }
 
  void Update()
  {     
    transform.position -= (Vector3.up * Time.deltaTime * 4f);

    if (! Globals.IsSideScroller)
    {
      // The limit is y 20 normally and y 0 in side-scroller mode. Update keeps calling Explode
      // each frame below it, which builds the four effects over four frames.
      if (transform.position.y < 20f)
      {
        Explode();
      }
    }else if (transform.position.y < 0f)
    {
      Explode();
    }
  }

  private void OnTriggerStay(Collider other)
  {
    if (other.gameObject.CompareTag("TerrainMesh") 
    || other.gameObject.CompareTag("Building"))
    {
      Explode();
    }
  }

  private void Explode()
  {
    if (_deads == 0)
    {
      StartCoroutine(Explode2());
    }    

    if (_deads < 4)
    {
      GameObject ps =       
      Instantiate(PSAtomic, transform.position, Quaternion.identity, GalaxySpawner.Instance.transform);
      Globals.ScaleParticleSystem(ps, 1f + (((float)_deads) / 3f), true);

      _deads++;
    }
  }

  private IEnumerator Explode2()
  {    
    yield return new WaitForSeconds(0.75f);
    GameObject ps2 = Instantiate(PSWave, this.transform.position, Quaternion.identity, GalaxySpawner.Instance.transform);
    Globals.ScaleParticleSystem(ps2, 1.5f, true);

    yield return new WaitForSeconds(0.75f);
    AudioSource.PlayClipAtPoint(SFXExplosion, this.transform.position);
    GameObject ps = 
    Instantiate(PSExplosion, this.transform.position, Quaternion.identity, GalaxySpawner.Instance.transform);
    Globals.ScaleParticleSystem(ps, 1.5f, true);
    ps.transform.localScale = new Vector3(2000f, 2000f, 2000f);

    // Deals 50 damage, credited to PlayerIndex, before the bomb object is removed.
    Globals.ExplodeWithForceAndDamage(this.transform, index: PlayerIndex, damage: 50);
    Destroy(this.gameObject);
  }
}
