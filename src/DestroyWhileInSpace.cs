/*
 * Fades out and then removes a short-lived particle object. Update adds frame time to a lifetime
 * counter, and during the last second before MaxLifeTime it lowers the alpha of live particles and
 * of every particle system's start colour. Once the counter passes MaxLifeTime, the GameObject is
 * destroyed. Fading needs a ParticleSystem cached in Start, which happens only above quality level
 * 1, and a frame rate above 30; otherwise the object just disappears at the end.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;


/// <summary>
/// For exploded StarCruisers that touch asteroids and things - fade away...
/// </summary>
public class DestroyWhileInSpace : MonoBehaviour
{
    #region Constants and Definitions

    /// <summary>
    /// Set from Globals.QualityLevel when the component is created, so quality 2 gives 5 seconds.
    /// </summary>
    public float MaxLifeTime = 3 + Globals.QualityLevel;

    #endregion

    #region Variables

    // Components
    private float _lifeTime;
    /// <summary>
    /// Stays null at quality 1 or lower, which turns off every fading step below.
    /// </summary>
    private ParticleSystem _ps = null;

    #endregion

    #region MonoBehaviour

    private void Start()
    {
        if (Globals.QualityLevel > 1)
        {
            _ps = GetComponent<ParticleSystem>();
        }
    }

    private void Update()
    {
        try
        {
            _lifeTime += Time.deltaTime;
            if (Globals.LevelIndex == 11)
            {
                // Together with the line above, lifetime runs at triple speed on level 11, so a 5
                // second lifetime ends after about 1.67 seconds.
                _lifeTime += Time.deltaTime * 2;
            }

            // Fading covers only the final second, where MaxLifeTime minus lifetime drops from 1
            // toward 0.
            if (_lifeTime > MaxLifeTime - 1)
            {
                if (_ps != null)
                {
                    // Fading is skipped on slow frames because reading and writing every particle
                    // each frame is costly.
                    if (GameManager.Instance.FPSCounter.m_CurrentFps > 30)
                    {
                        var particles = new ParticleSystem.Particle[_ps.particleCount];
                        _ps.GetParticles(particles);
                        if (particles != null)
                        {
                            for (var i = 0; i < particles.Length; i++)
                            {
                                var color = particles[i].startColor;
                                // Alpha falls from full to 0 over the last second: with MaxLifeTime 5
                                // and _lifeTime 4.5 it is half.
                                color.a = (byte)(Mathf.Clamp01(MaxLifeTime - _lifeTime) * 255f);

                                particles[i].startColor = color;
                            }

                            if (particles.Length > 0)
                            {
                                _ps.SetParticles(particles, particles.Length);
                            }
                        }

                        // Particles emitted from now on start with the same falling alpha.
                        var main = _ps.main;
                        var color2 = main.startColor.color;
                        color2.a = MaxLifeTime - _lifeTime;
                        main.startColor = color2;

                        // The result includes this object's own system as well as its children's.
                        var piecesOfPS = GetComponentsInChildren<ParticleSystem>();
                        foreach (var ps in piecesOfPS)
                        {
                            if (ps != null)
                            {
                                var main2 = ps.main;
                                var color3 = main2.startColor.color;
                                color3.a = MaxLifeTime - _lifeTime;
                                main2.startColor = color3;
                            }
                        }
                    }
                }
            }

            if (_lifeTime > MaxLifeTime)
            {
                Destroy(gameObject);
            }
        }
        catch (Exception e)
        {
            // An exception ends this frame's update before the destroy check, and the next frame
            // tries again.
            Debug.LogError("No burn fading: " + e);
        }
    }

    #endregion
}
