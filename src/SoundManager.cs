/*
 * Holds shared sound-effect clips on one scene-wide instance. The first Awake claims Instance, and
 * any later copy destroys its own GameObject.
 */
using UnityEngine;
public class SoundManager : MonoBehaviour 
{   
  public static SoundManager Instance;

  #region Sounds
  public AudioClip SFXAsterHit;
  public AudioClip SFXAsterExplosion;
  public AudioClip SFXAsterHitPlayer;
  public AudioClip RocketExplosion;
  #endregion
  private void Awake()
  {   
    if(Instance == null)
    {     
      Instance = this;     
    }else if(Instance != this)
      Destroy(this.gameObject);  
  }
}
