/*
 * Explode looks up the particle prefabs for an explosion type and spawns them at the target. It
 * can then scatter random scrap pieces inside the target's collider through InstantiateRuinParts,
 * and break the target's child meshes loose as physics parts. Spawned objects are parented under
 * GalaxySpawner.Instance so they outlive the target. A counter limits fire effects on scrap:
 * InstantiateRuinParts raises it and Update drains it over time.
 */
using System;
using System.Linq;
using UnityEngine;

public class ExplosionsManager : MonoBehaviour
{
    /// <summary>
    /// Counts fire effects spawned recently; InstantiateRuinParts spawns no more while it is at or
    /// above 2 + QualityLevel.
    /// </summary>
    private float _fireSpawnedRecently;

    /// <summary>
    /// Links an explosion type to its main particle prefab and an optional trail prefab, and
    /// Explode spawns the trail without scaling.
    /// </summary>
    [Serializable]
    public struct Explosion
    {
        public ExplosionTypes ExplosionType;
        public GameObject ExplosionPS;
        public GameObject ExplosionTrailPS;
    }
    
    /// <summary>
    /// Explode uses the first Explosions entry whose ExplosionType matches, so any later entry of
    /// the same type is ignored.
    /// </summary>
    public enum ExplosionTypes
    {
        Player,
        AsteroidsStone,
        AsteroidsSand,
        Bugs,
        Insectoids,
        PiratesAndMetalEnemies,
        XenidisEnemies,
        Turret,
        WormHead,
        WormPart,
        Mine,
        Building,
        Magic,
        UnderWater
    }
    
    public static ExplosionsManager Instance;

    public Explosion[] Explosions;
    
    public GameObject[] ExplosionAlternatives;
    /// <summary>
    /// Scrap prefabs picked at random; Explode also takes the mesh of element 0 as the replacement
    /// mesh for broken-off parts.
    /// </summary>
    public GameObject[] RuinsParts;
    /// <summary>
    /// Fire prefabs picked at random per scrap piece, and element 0 is always the second fire at
    /// QualityLevel above 1.
    /// </summary>
    public GameObject[] FireParticles;
    
    /// <summary>
    /// Template whose MeshFilter, Renderer, MeshCollider and scale Explode overwrites before each
    /// Instantiate, so it keeps the values of the last part copied.
    /// </summary>
    public GameObject ScrapCustom;
    
    /// <summary>
    /// The first manager to wake keeps Instance, and any later one destroys its whole GameObject.
    /// </summary>
    void Awake()
    {
        if (Instance == null) // If there is no instance already
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Fills the target's collider bounds with random scrap pieces, gives each a scale, the
    /// target's material and a Rigidbody, and pushes it outward from the target. A burnRuinScale of
    /// 0 turns fire off. Any exception is logged with the target and ends the loop, leaving pieces
    /// already spawned in place.
    /// </summary>
    public void InstantiateRuinParts(GameObject targetGo, float ruinPartScale, bool fromPlayer = false, float burnRuinScale = 1f)
    {
        try
        {
            if (targetGo == null)
            {
                Debug.LogError("TargetGo null in InstantiateRuinParts");
                return;
            }

            // The collider is looked up on the target first and then in its children, and its
            // bounds set both the piece count and where pieces and fires appear.
            var collider = targetGo.GetComponent<Collider>();
            if (collider == null)
            {
                collider = targetGo.GetComponentInChildren<Collider>();
            }
    
            // The count is the product of the bound extents, rounded and clamped to 8..30: extents
            // 2, 3, 4 give 24 pieces, 1, 1, 1 give 8, and 5, 5, 5 (product 125) give 30.
            var ruinPartsMax = Math.Max(8, (int)Math.Round(collider.bounds.extents.x * collider.bounds.extents.y * collider.bounds.extents.z));
             ruinPartsMax = Math.Min(30, ruinPartsMax);
            for (var i = 0; i < ruinPartsMax; i++)
            {
                var go = Instantiate(RuinsParts[UnityEngine.Random.Range(0, RuinsParts.Length)], Globals.GetRandomPointInsideCollider(collider),
                    UnityEngine.Random.rotation, GalaxySpawner.Instance.transform);
                if (go.GetComponent<ScrapController>() != null)
                {
                    go.GetComponent<ScrapController>().Init(fromPlayer);
                }
    
                // Scale factors depend on the piece count. For 8 pieces X is drawn between 0.667
                // (8/12) and 0.421 (8/19), Y between 0.615 and 0.444, and Z between 0.571 and
                // 0.421, and each is then multiplied by ruinPartScale times 100.
                var randomX = UnityEngine.Random.Range(Math.Max(0.4f, ruinPartsMax / 12f), Math.Min(1.11f, ruinPartsMax / 19f));
                var randomY = UnityEngine.Random.Range(Math.Max(0.4f, ruinPartsMax / 13f), Math.Min(1.22f, ruinPartsMax / 18f));
                var randomZ = UnityEngine.Random.Range(Math.Max(0.4f, ruinPartsMax / 14f), Math.Min(1.33f, ruinPartsMax / 19f));
                var local = go.transform.localScale;
                local.Set(randomX * ruinPartScale * 100, randomY * ruinPartScale * 100, randomZ * ruinPartScale * 100);
                go.transform.localScale = local;
    
                // Random.Range(0, 6) yields 0 to 5, so the chance of fire per piece is
                // QualityLevel in 6: none at QualityLevel 0 and one in two at 3. The counter must
                // also be below 2 + QualityLevel, though the second fire can push it one past
                // that.
                if (!Globals.UnderWater && burnRuinScale > 0 && UnityEngine.Random.Range(0, 6) < Globals.QualityLevel && _fireSpawnedRecently < 2 + Globals.QualityLevel)
                {
                    _fireSpawnedRecently++;
                    var go2 = Instantiate(FireParticles[UnityEngine.Random.Range(0, FireParticles.Length)], Globals.GetRandomPointInsideCollider(collider),
                        UnityEngine.Random.rotation, go.transform);
                    // Fires are parented to the piece so they move with it, and they are scaled to
                    // burnRuinScale/1000, which is 0.001 for a normal burn.
                    Globals.ScaleParticleSystem(go2, burnRuinScale/1000, false);
                    var destWhileSpace = go2.AddComponent<DestroyWhileInSpace>();
                    // Integer Random.Range excludes its maximum, so lifetimes are 4..7 plus
                    // QualityLevel on level index 11 and 4..11 plus QualityLevel elsewhere.
                    if (Globals.LevelIndex == 11)
                    {
                        destWhileSpace.MaxLifeTime = UnityEngine.Random.Range(4, 8) + Globals.QualityLevel;
                    }
                    else
                    {
                        destWhileSpace.MaxLifeTime = UnityEngine.Random.Range(4, 12) + Globals.QualityLevel;
                    }

                    if (Globals.QualityLevel > 1)
                    {
                        _fireSpawnedRecently++;
                        var go3 = Instantiate(FireParticles[0], Globals.GetRandomPointInsideCollider(collider),
                            UnityEngine.Random.rotation, go.transform);
                        Globals.ScaleParticleSystem(go3, burnRuinScale/1000, false);
                        var destWhileSpace3 = go3.AddComponent<DestroyWhileInSpace>();
                        if (Globals.LevelIndex == 11)
                        {
                            destWhileSpace3.MaxLifeTime = UnityEngine.Random.Range(4, 12) + Globals.QualityLevel;
                        }
                        else
                        {
                            destWhileSpace3.MaxLifeTime = UnityEngine.Random.Range(8, 16) + Globals.QualityLevel;
                        }
                    }
                }
                // The material comes from a MeshRenderer on the target or its children, or else
                // from a SkinnedMeshRenderer there.
                var material = targetGo.GetComponent<MeshRenderer>() != null ? targetGo.GetComponent<MeshRenderer>().material
                    : targetGo.GetComponentInChildren<MeshRenderer>() != null ? targetGo.GetComponentInChildren<MeshRenderer>().material : null;
                if (material== null)
                {
                    material = targetGo.GetComponent<SkinnedMeshRenderer>() != null ? targetGo.GetComponent<SkinnedMeshRenderer>().material 
                        : targetGo.GetComponentInChildren<SkinnedMeshRenderer>().material;

                }

                go.GetComponent<MeshRenderer>().material = material;
                var rigidbody = go.GetComponent<Rigidbody>();
                if (rigidbody == null)
                {
                    rigidbody = go.gameObject.AddComponent<Rigidbody>();
                }
    
                if (Globals.UnderWater)
                {
                    // The force is a whole number in 74..89 underwater and 116..163 elsewhere,
                    // applied from the target's centre with radius 1.
                    rigidbody.AddExplosionForce(UnityEngine.Random.Range(74,90), targetGo.transform.position, 1);
                }
                else
                {
                    rigidbody.AddExplosionForce(UnityEngine.Random.Range(116,164), targetGo.transform.position, 1);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"Error in InstantiateRuinParts for {targetGo} {e}");
        }
    }
    
    /// <summary>
    /// Spawns the typed explosion at targetGO scaled by factor, adds scrap when addRuinParts is
    /// set, and with intoPieces turns each visible mesh under the target's direct children into a
    /// loose rigidbody. Only the particle spawn checks targetGO for null.
    /// </summary>
    public void Explode(GameObject targetGO, ExplosionTypes explosionType, bool intoPieces = false, GameObject DyingPartParticle = null,  float factor = 1f, float trailFactor = 1f, bool scaleLocal = false, 
        bool addRuinParts = true, float ownPartscaleFactor = 1f, float ruinPartScale = 1f, int enemyTypeIndex = 0)
    {
        // Fire on scrap is off underwater; Insectoids burn at 0.3 scale and all other types at 1.
        float burnRuinScale = 0;
        if (!Globals.UnderWater)
        {
            burnRuinScale = 1;
            if (explosionType == ExplosionTypes.Insectoids)
            {
                burnRuinScale = 0.3f;
            }
        }
        
        var explosion = Explosions.FirstOrDefault(x => x.ExplosionType == explosionType);

        if (targetGO != null)
        {
            Globals.ScaleParticleSystem(Instantiate(explosion.ExplosionPS, targetGO.transform.position, targetGO.transform.rotation,
                GalaxySpawner.Instance.transform), factor, scaleLocal);
            if (explosion.ExplosionTrailPS != null)
            {
                Instantiate(explosion.ExplosionTrailPS, targetGO.transform.position, targetGO.transform.rotation, GalaxySpawner.Instance.transform);
            }
        }

        if (addRuinParts)
        {
            InstantiateRuinParts(targetGO, ruinPartScale, explosionType == ExplosionTypes.Player, burnRuinScale);
        }

        if (intoPieces)
        {
            //transform that should be separated
            foreach (Transform item in targetGO.transform)
            {
                foreach (var renderer in item.GetComponentsInChildren<Renderer>())
                {
                    var renderirng = renderer.transform;
                    // Every renderer is rescaled by ownPartscaleFactor, including those the checks
                    // below skip.
                    renderirng.transform.localScale *= ownPartscaleFactor;

                    // Only active, currently visible objects with a MeshFilter take this path, and
                    // skinned meshes fall through to the branch below.
                    if (renderirng.gameObject.activeInHierarchy && renderirng.GetComponent<MeshFilter>() != null && renderirng.GetComponent<Renderer>().isVisible)
                    {  
                        var rigidbody = renderirng.GetComponent<Rigidbody>();
                        if (rigidbody == null)
                        {
                            rigidbody = renderirng.gameObject.AddComponent<Rigidbody>();
                        }
                        if (renderirng.GetComponent<EnemyController>() == null)
                        {
                            renderirng.gameObject.AddComponent<ScrapController>();
                            renderirng.GetComponent<ScrapController>().Init(explosionType == ExplosionTypes.Player);
                        }
                        // The part is unconstrained and made non-kinematic so the push can move
                        // it, with strength 80 underwater and 116 otherwise.
                        rigidbody.constraints = RigidbodyConstraints.None;
                        rigidbody.isKinematic = false;
                        if (Globals.UnderWater)
                        {
                            rigidbody.AddExplosionForce(80f, item.transform.position, 1);
                        }
                        else
                        {
                            rigidbody.AddExplosionForce(116f, item.transform.position, 1);
                        }

                        if (DyingPartParticle != null)
                        {
                            Instantiate(DyingPartParticle, renderirng);
                        } 
                        else if(addRuinParts && ruinPartScale >= 1)
                        {
                            // The spawned copy takes the part's mesh, material and scale, while
                            // the part itself switches to the mesh of RuinsParts[0]. The copy's
                            // MeshCollider is set after that swap, so it collides with the
                            // RuinsParts[0] mesh while showing the original one.
                            ScrapCustom.GetComponent<MeshFilter>().sharedMesh = renderirng.GetComponent<MeshFilter>().sharedMesh;
                            ScrapCustom.GetComponent<Renderer>().material = renderirng.GetComponent<Renderer>().material;
                            ScrapCustom.transform.localScale = renderirng.transform.localScale;
                            renderirng.GetComponent<MeshFilter>().sharedMesh = RuinsParts[0].GetComponent<MeshFilter>().sharedMesh;
                            ScrapCustom.GetComponent<MeshCollider>().sharedMesh = renderirng.GetComponent<MeshFilter>().sharedMesh;
                            Instantiate(ScrapCustom, renderirng.transform.position, renderirng.transform.rotation, GalaxySpawner.Instance.transform);
                        }
                    } else if (renderirng.GetComponent<SkinnedMeshRenderer>() != null)
                    {
                        if (renderirng.GetComponent<Animation>() != null)
                        {
                            renderirng.GetComponent<Animation>().Stop(name);
                            renderirng.GetComponent<Animation>().enabled = false;
                        }
                        var rigidbody = renderirng.GetComponent<Rigidbody>();
                        if (rigidbody == null)
                        {
                            rigidbody = renderirng.gameObject.AddComponent<Rigidbody>();
                            rigidbody.useGravity = true;
                        }

                        rigidbody.constraints = RigidbodyConstraints.None;
                        if (Globals.UnderWater)
                        {
                            rigidbody.AddExplosionForce(80f, item.transform.position, 1);
                        }
                        else
                        {
                            rigidbody.AddExplosionForce(116f, item.transform.position, 1);
                        }

                        if (DyingPartParticle != null)
                        {
                            Instantiate(DyingPartParticle, renderirng);
                        }
                        else
                        {
                            // This is the same copy-and-swap as for rigid meshes, using the
                            // skinned mesh, and here it runs whenever no DyingPartParticle is
                            // given.
                            ScrapCustom.GetComponent<MeshFilter>().sharedMesh = renderirng.GetComponent<SkinnedMeshRenderer>().sharedMesh;
                            ScrapCustom.GetComponent<Renderer>().material = renderirng.GetComponent<Renderer>().material;
                            ScrapCustom.transform.localScale = renderirng.transform.localScale;
                            renderirng.GetComponent<SkinnedMeshRenderer>().sharedMesh = RuinsParts[0].GetComponent<MeshFilter>().sharedMesh;
                            ScrapCustom.GetComponent<MeshCollider>().sharedMesh = renderirng.GetComponent<SkinnedMeshRenderer>().sharedMesh;
                            Instantiate(ScrapCustom, renderirng.transform.position, renderirng.transform.rotation, GalaxySpawner.Instance.transform);
                        }
                    }
                }
                
                // Every particle system under the child is stopped and the GameObject holding it
                // is destroyed.
                foreach (var particleSystem in item.GetComponentsInChildren<ParticleSystem>())
                {
                    particleSystem.Stop();
                    Destroy(particleSystem.gameObject);
                }
            }
        }        
    }

    /// <summary>
    /// The drain rate falls with quality. It is 420 per second at QualityLevel 0 and 294 per second
    /// at QualityLevel 3, and the value never drops below zero.
    /// </summary>
    public void Update()
    {
        // At QualityLevel 3 and 60 frames per second this removes about 4.9 per frame, so a
        // counter of 6 empties within two frames.
        _fireSpawnedRecently = Math.Max(0f, _fireSpawnedRecently - Time.deltaTime * (420f - Globals.QualityLevel*42));
    }
}
