/*
 * Sets up and animates each level's background. Init hides everything through HideBackgrounds,
 * then turns stars, nebulae, asteroid layers, clouds, a landscape, water and a cloned base back on
 * according to its flags, Globals.LevelIndex and Globals.IsSideScroller. Update keeps spawning
 * decorative back-layer asteroids in asteroid fields and scrolls the Landscape object. SetWater
 * switches the water system, underwater effects and post-processing, and Start, Init and
 * HideBackgrounds all call it. Reset returns the base clone and the landscape to positions stored
 * by Init, and Start sets the static instance that other code uses.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using System;
using Gaia;
using Enviro;

public class SpaceManager : MonoBehaviour
{
    /// <summary>
    /// Inspector value; Update forces it back to the copy taken in Start, so changing it at run
    /// time has no lasting effect.
    /// </summary>
    public ScrollDirection scrollDirection;
    /// <summary>
    /// Snapshot of scrollDirection taken in Start, used by Update to undo later changes.
    /// </summary>
    private ScrollDirection direction;
    /// <summary>
    /// Assigned in Start and null until then.
    /// </summary>
    public static SpaceManager instance;
    public PostProcessLayer v2_PostProcess;
    public GameObject Nebula1;
    public GameObject Nebula2;
    public GameObject Backclouds1;
    public GameObject Backclouds2;
    public GameObject Asteroids1;
    public GameObject Asteroids2;
    public GameObject Asteroids3;
    public GameObject Landscape;
    public GameObject Stars;
    public GameObject Stargroups;
    public Material BackAsterMaterial;
    /// <summary>
    /// Tints for the two cloud layers in asteroid fields; the 0.1 alpha keeps them faint.
    /// </summary>
    public  Color BlueCloud = new Color(0f, 0f, .4f, 0.1f);
    public  Color GreenCloud = new Color(0f, 0.4f, 0f, 0.1f);
    /// <summary>
    /// Time of the last back-layer asteroid spawn; it starts as DateTime.MinValue, so the first
    /// check in an asteroid field passes at once.
    /// </summary>
    private DateTime _lastSpawn;
    private bool _isAsterfield;
    /// <summary>
    /// The landscape passed to Init, plus its position before Init moved it; Reset restores that
    /// position.
    /// </summary>
    private GameObject _landscape;
    private Vector3 _landscapePos;
    /// <summary>
    /// Clone of the basis prefab owned by this object; the next Init that passes a basis destroys
    /// and replaces it.
    /// </summary>
    private GameObject _basis;
    /// <summary>
    /// Pose applied to the clone as local values in Init; Reset writes _basisPos back as a world
    /// position.
    /// </summary>
    private Vector3 _basisPos;
    private Quaternion _basisRot;

    void Start()
    {
        try
        {
            direction = scrollDirection;
            instance = this;

            // SetWater then switches the water system off at start.
            Landscape?.SetActive(false);
            SetWater(false, false, 0);
        }
        catch (Exception e)
        {
            // Errors are logged, not rethrown, so a failure leaves the remaining setup steps
            // undone.
            Debug.LogError("Error in SpaceManager Start: " + e);
        }
    }


    /// <summary>
    /// Moves the clone and the landscape back to the positions Init stored; objects that were never
    /// set are skipped.
    /// </summary>
    public void Reset()
    {
        if (_basis != null)
        {
            _basis.transform.position = _basisPos;
        }
        if (_landscape != null)
        {
            _landscape.transform.position = _landscapePos;
        }
    }
    

    void Update()
    {
        if (direction != scrollDirection)
        {
            scrollDirection = direction;
        }

        if (_isAsterfield)
        {
            // _lastSpawn minus Now drops below -1743 ms once more than 1743 ms have passed, so at
            // most one asteroid spawns per 1.743 s; level index 0 never spawns.
            if (_lastSpawn - DateTime.Now < -TimeSpan.FromMilliseconds(1743) && Globals.LevelIndex > 0)
            {
                // The timestamp only advances when a spawn happens, so after a long pause the
                // first unpaused frame spawns at once.
                if (!GameManager.Instance._isPaused)
                {
                    // Integer Random.Range excludes its max, so x is -35..34 at fixed depth 48;
                    // side-scrollers use x = -25 and y -25..24 instead.
                    Vector3 spawnPos = new Vector3(UnityEngine.Random.Range(-35, 35), UnityEngine.Random.Range(-15, -20), 48);
                    if (Globals.IsSideScroller)
                    {
                        spawnPos = new Vector3(-25, UnityEngine.Random.Range(-25, 25), 48);
                    }
                    // Index 0..14, so StaticEnemies needs at least 15 entries; clones are parented
                    // to the spawner.
                    var enemy = Instantiate(GalaxySpawner.Instance.StaticEnemies[UnityEngine.Random.Range(0, 15)], spawnPos, Quaternion.identity, GalaxySpawner.Instance.transform);
                    // Each axis is drawn separately, so the scale is non-uniform, e.g. (0.4, 0.47,
                    // 0.36).
                    enemy.transform.localScale = new Vector3(UnityEngine.Random.Range(0.35f, 0.5f), UnityEngine.Random.Range(0.35f, 0.5f), UnityEngine.Random.Range(0.35f, 0.5f));
                    // Marks it as a background asteroid and gives it, and its first child if any,
                    // BackAsterMaterial.
                    enemy.GetComponent<AsteroidController>().IsBack = true;
                    enemy.GetComponent<Renderer>().material = BackAsterMaterial;
                    if (enemy.transform.childCount > 0)
                    {
                        enemy.transform.GetChild(0).GetComponent<Renderer>().material = BackAsterMaterial;
                    }
                    _lastSpawn = DateTime.Now;
                }
            }
        }

        // Scrolls the Landscape field, which need not be the landscape object Init receives;
        // Translate moves along the object's own backward axis.
        if (Landscape.activeInHierarchy)
        {
            if (!Globals.FreezeLandscape)
            {
                // Speed in units per second is 2 for level 9, 3 for levels 14 and 15, and 1
                // otherwise, e.g. 3 s at level 14 moves 9 units.
                if(Globals.LevelIndex == 9)
                {
                    Landscape.transform.Translate(-Vector3.forward * Time.deltaTime * 2);
                }
                else if (Globals.LevelIndex == 14 || Globals.LevelIndex == 15)
                {
                    Landscape.transform.Translate(-Vector3.forward * Time.deltaTime * 3);
                }
                else
                {
                    Landscape.transform.Translate(-Vector3.forward * Time.deltaTime);
                }
            }
        }
    }

    /// <summary>
    /// Everything is hidden first, then each flag switches its parts back on in order, so later
    /// blocks win: an underwater level's stars come back on if toBigPlanet, toPlanet, isAsterfield,
    /// a basis or inNebula is given.
    /// </summary>
    internal void Init(Mesh planetMesh, Material planetMat, bool isAsterfield, GameObject landscape, bool toBigPlanet, bool toPlanet, bool inNebula, bool isUnderWater, int waterLevel, GameObject basis)
    {
        _isAsterfield = isAsterfield;
        HideBackgrounds();
        // Star placement below depends on the playfield bounds, so they are measured first if
        // either is still zero.
        if (Globals.XMax == 0 || Globals.ZMax == 0)
        {
            Camera.main.GetComponent<CameraController>().Measure(false);
        }
        // Side-scroller: the star layers are turned sideways and spread across y and z; with ZMax
        // 20, y falls in -40..40.
        if (Globals.IsSideScroller)
        {
            Stars.transform.rotation = Quaternion.Euler(10, -80, 0);
            Stargroups.transform.rotation = Quaternion.Euler(10, -80, 0);
            foreach (Transform star in Stars.transform)
            {
                star.transform.position = new Vector3(-64, UnityEngine.Random.Range(-Globals.ZMax, Globals.ZMax) * 2, UnityEngine.Random.Range(-Globals.XMax - 8, Globals.XMax + 64) * 8);
            }
            foreach (Transform star in Stargroups.transform)
            {
                star.transform.position = new Vector3(-64, UnityEngine.Random.Range(-Globals.ZMax, Globals.ZMax) * 2, UnityEngine.Random.Range(-Globals.XMax - 8, Globals.XMax + 64) * 8);
            }
        }
        else
        {
            // Top-down: stars lie in a plane at y -48; with XMax 30, x falls in -60..60, and z
            // spans six times ZMax each way.
            Stars.transform.rotation = Quaternion.Euler(90, 0, 0);
            Stargroups.transform.rotation = Quaternion.Euler(90, 0, 0);
            foreach (Transform star in Stars.transform)
            {
                star.transform.position = new Vector3(UnityEngine.Random.Range(-Globals.XMax, Globals.XMax) * 2, -48, UnityEngine.Random.Range(-Globals.ZMax, Globals.ZMax) * 6);
            }
            foreach (Transform star in Stargroups.transform)
            {
                star.transform.position = new Vector3(UnityEngine.Random.Range(-Globals.XMax, Globals.XMax) * 2, -48, UnityEngine.Random.Range(-Globals.ZMax, Globals.ZMax) * 6);
            }
        }
        GameManager.Instance.SineWave.enabled = isUnderWater;

        // Underwater means stars off, sea-level water with underwater effects, the underwater
        // skybox and no global reflections; above water, reflections are set to 1.2.
        if (isUnderWater)
        {
            Stars.SetActive(false);
            Stargroups.SetActive(false);
            SetWater(true, true);
            CameraController.Instance.SetSkyBox(CameraController.Instance.SkyBoxUnderWater);
            EnviroManager.instance.Reflections.Settings.globalReflectionsIntensity = 0;
        }
        else
        {
            EnviroManager.instance.Reflections.Settings.globalReflectionsIntensity = 1.2f;
        }


        if (landscape != null)
        {
            // At level 7 the tiles are prepared before the landscape is moved, so the x >= 30 test
            // in CheckBaseTile sees its original position; this goes through the static instance
            // that Start sets.
            if (Globals.LevelIndex == 7)
            {
                instance.PlaceBase(landscape);
            }
            _landscape = landscape;
            // Captured before repositioning, so Reset returns the landscape to where it was handed
            // in.
            _landscapePos = landscape.transform.position;
            if (Globals.IsSideScroller)
            {
                // Side-scroller: flattened to 75% height and placed per level; unlisted levels use
                // (240, 30, -485).
                _landscape.transform.localScale = new Vector3(1, 0.75f, 1);
                if (Globals.LevelIndex == 6)
                {
                    _landscape.transform.position = new Vector3(240, 30, -510);
                }
                else if (Globals.LevelIndex == 7)
                {
                    _landscape.transform.position = new Vector3(240, 30, -445);
                }
                else if (Globals.LevelIndex == 9)
                {
                    _landscape.transform.position = new Vector3(-1024, -128, -190);
                }
                else if (Globals.LevelIndex == 15)
                {
                    _landscape.transform.position = new Vector3(-1024, -100, -190);
                }
                else if (Globals.LevelIndex == 14)
                {
                    _landscape.transform.position = new Vector3(-1024, -300, -190);
                }
                else
                {
                    _landscape.transform.position = new Vector3(240, 30, -485);
                }
            }
            else
            {
                // Top-down: full scale; levels 7, 9, 14 and 15 get their own positions, all others
                // (250, 30, -485).
                _landscape.transform.localScale = new Vector3(1, 1, 1);
                if (Globals.LevelIndex != 7 && Globals.LevelIndex != 9 && Globals.LevelIndex != 14 && Globals.LevelIndex != 15)
                {
                    _landscape.transform.position = new Vector3(250, 30, -485);
                }
                else if (Globals.LevelIndex == 7)
                {
                    _landscape.transform.position = new Vector3(250, 50, -445);
                }
                else if (Globals.LevelIndex == 9)
                {
                    _landscape.transform.position = new Vector3(-512, -116, -190);
                }
                else if (Globals.LevelIndex == 15)
                {
                    _landscape.transform.position = new Vector3(-500, -98, -190);
                }
                else if (Globals.LevelIndex == 14)
                {
                    _landscape.transform.position = new Vector3(-512, -300, -190);
                }
            }
            if (landscape != null)
            {
                landscape.SetActive(true);
                // The parent is activated too, since an inactive parent would keep the landscape
                // hidden.
                if (landscape.transform.parent != null)
                {
                    landscape.transform.parent.gameObject.SetActive(true);
                }
            }
            // Level 7 uses the night skybox and, below, gets no surface water; other landscape
            // levels get water at waterLevel.
            if (Globals.LevelIndex == 7)
            {
                CameraController.Instance.SetSkyBox(CameraController.Instance.SkyBoxLandscapeNight);
            }
            else
            {
                CameraController.Instance.SetSkyBox(CameraController.Instance.SkyBoxLandscapeDay);
            }
            if (!isUnderWater)
            {
                SetWater(Globals.LevelIndex != 7, false, waterLevel);
            }
        }
        else
        {
            // Without a landscape the space skybox is used, and water stays as HideBackgrounds or
            // the underwater branch left it.
            CameraController.Instance.SetSkyBox(CameraController.Instance.SkyBoxUniverse);
        }
        if (toBigPlanet)
        {
            Stars.SetActive(true);
            Stargroups.SetActive(true);
        }
        if (toPlanet)
        {
            Stars.SetActive(true);
            Stargroups.SetActive(true);
        }
        // Asteroid fields show all three asteroid layers and two tinted cloud layers;
        // Renderer.material gives each cloud its own material instance, so the tint does not reach
        // the shared asset.
        if (isAsterfield)
        {
            Asteroids1.SetActive(true);
            Asteroids2.SetActive(true);
            Asteroids3.SetActive(true);
            Stars.SetActive(true);
            Stargroups.SetActive(true);
            Backclouds1.SetActive(true);
            Backclouds1.GetComponent<Renderer>().material.color = BlueCloud;
            Backclouds1.transform.localScale = new Vector3(32, 32, 32);
            Backclouds1.transform.rotation = Quaternion.Euler(90, 0, 0);
            Backclouds2.SetActive(true);
            Backclouds2.GetComponent<Renderer>().material.color = GreenCloud;
            Backclouds2.transform.localScale = new Vector3(32, 32, 32);
            Backclouds2.transform.rotation = Quaternion.Euler(90, 0, 0);
        }
        else
        {
            // Cloud layers are switched off here because HideBackgrounds leaves them alone.
            Backclouds1.SetActive(false);
            Backclouds2.SetActive(false);
        }
        if (basis != null)
        {
            _basisPos = basis.transform.position;
            _basisRot = basis.transform.rotation;
            if (Globals.LevelIndex == 13 && !Globals.IsSideScroller)
            {
                // The basis position cancels out: -back*120 adds 120 on z, plus 250, so the result
                // is always (0, 0, 370).
                _basisPos = basis.transform.position - Vector3.back*120 - basis.transform.position + Vector3.forward*250;
            }
            if (Globals.LevelIndex == 13 && Globals.IsSideScroller)
            {
                // Side-scroller level 13 shifts 420 units along -x and turns the base sideways;
                // level 16 only turns it.
                _basisPos = basis.transform.position + Vector3.left*420;
                _basisRot = Quaternion.Euler(0, -90, 0);
            }
			if (Globals.LevelIndex == 16 && Globals.IsSideScroller)
			{
				_basisRot = Quaternion.Euler(0, -90, 0);
			}
			// Replaces any previous clone, which HideBackgrounds has already deactivated; Destroy
			// takes effect at the end of the frame.
			if (_basis != null)
            {
                Destroy(_basis);
            }
            // Cloned as a child of this object, so the stored pose is applied below as local
            // position and rotation, overriding the prefab's world pose.
            _basis = Instantiate(basis, basis.transform.position, basis.transform.rotation, transform);
            if (Globals.LevelIndex == 13)
            {
                foreach (Transform baseElement in _basis.transform)
                {
                    if(baseElement.GetComponent<TurretController>() != null)
                    {
                        baseElement.gameObject.SetActive(false);
                    }
                }
            }
            GameManager.Instance.CurrentBasisGO = _basis;
            if (Globals.LevelIndex == 8 && Globals.IsSideScroller)
            {
                _basis.transform.localPosition = _basisPos + Vector3.left * 50;
            }
            else
            {
                _basis.transform.localPosition = _basisPos;
            }
            _basis.transform.localRotation = _basisRot;
            _basis.SetActive(true);
            Stars.SetActive(true);
            Stargroups.SetActive(true);
            // Tiles are prepared after the base is placed, so CheckBaseTile's x >= 30 test sees
            // the final world positions.
            if (_basis != null)
            {
                PlaceBase(_basis);
            }
        }

        // Nebulae reuse planetMat at 25% alpha when it is given, and are sized and turned to match
        // the view mode; without planetMat they keep their current material.
        if (inNebula)
        {
            Stars.SetActive(true);
            Stargroups.SetActive(true);
            Nebula1.SetActive(true);
            if (planetMat != null)
            {
                Nebula1.GetComponent<Renderer>().material = planetMat;
                Nebula1.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0.25f);
            }

            Nebula1.transform.localScale = new Vector3(25, 25, 25);
            if (Globals.IsSideScroller)
            {
                Nebula1.transform.rotation = Quaternion.Euler(90, 80, 0);
            }
            else
            {
                Nebula1.transform.rotation = Quaternion.Euler(90, 0, 0);
            }
            Nebula2.SetActive(true);
            if (planetMat != null)
            {
                Nebula2.GetComponent<Renderer>().material = planetMat;
                Nebula2.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0.25f);
            }

            Nebula2.transform.localScale = new Vector3(23, 23, 23);
            if (Globals.IsSideScroller)
            {
                Nebula2.transform.rotation = Quaternion.Euler(171, 80, 0);
            }
            else
            {
                Nebula2.transform.rotation = Quaternion.Euler(90, 171, 0);
            }

        }
    }

    /// <summary>
    /// Visits only the direct children and grandchildren of the base; deeper objects are left as
    /// they are.
    /// </summary>
    private void PlaceBase(GameObject basis)
    {
        foreach (Transform baseElement in basis.transform)
        {
            CheckBaseTile(baseElement);
            foreach (Transform baseElement2 in baseElement.transform)
            {
                CheckBaseTile(baseElement2);
            }
        }
    }

    /// <summary>
    /// Objects with a mesh or a Rigidbody are handled only if they have no OriginalPosition yet, so
    /// repeated calls leave prepared parts as they are.
    /// </summary>
    private void CheckBaseTile(Transform baseElement)
    {
        if (baseElement.GetComponent<MeshFilter>() != null || baseElement.GetComponent<Rigidbody>() != null)
        {
            if (baseElement.GetComponent<OriginalPosition>() == null)
            {
                if (baseElement.GetComponent<MeshFilter>() != null && baseElement.GetComponent<Collider>() == null)
                {
                    var col = baseElement.gameObject.AddComponent<BoxCollider>();
                    // Flags colliders whose local size magnitude exceeds 1; e.g. size (1, 1, 1)
                    // has magnitude about 1.73 and is reported.
                    if (col.size.magnitude > 1f)
                    {
                        Debug.LogError($"Large collider {col.name} {col.size}");
                    }
                }
                // Name matching is case-insensitive; matching parts record their world position
                // and get SetPos(0).
                var nameTile = baseElement.name.ToLower();
                if (nameTile.Contains("gasoline") || nameTile.Contains("turret") || nameTile.Contains("cannon") || nameTile.Contains("schlot"))
                {
                    baseElement.gameObject.AddComponent<OriginalPosition>().Init(baseElement.gameObject.transform.position);
                    baseElement.gameObject.GetComponent<OriginalPosition>().SetPos(0);
                }
                // Parts at world x 30 or more are hidden in side-scroller mode and shown
                // otherwise.
                if (baseElement.position.x >= 30)
                {
                    baseElement.gameObject.SetActive(!Globals.IsSideScroller);
                }
            }
        }
        else if (baseElement.name.ToLower().Contains("mech_"))
        {
            // Objects with neither a mesh nor a Rigidbody whose name contains mech_ record their
            // world position and get SetPos(2.6f).
            baseElement.gameObject.AddComponent<OriginalPosition>().Init(baseElement.gameObject.transform.position);
            baseElement.gameObject.GetComponent<OriginalPosition>().SetPos(2.6f);
        }
    }

    /// <summary>
    /// Deactivates each assigned layer and the current base clone, then turns water off; an
    /// exception is logged and skips the remaining steps.
    /// </summary>
    internal void HideBackgrounds()
    {
        try
        {
            if (Stars != null)
            {
                Stars.SetActive(false);
            }
            if (Stargroups != null)
            {
                Stargroups.SetActive(false);
            }
            if (_basis != null)
            {
                _basis.SetActive(false);
            }
            if (Nebula1 != null)
            {
                Nebula1?.SetActive(false);
            }
            if (Nebula2 != null)
            {
                Nebula2?.SetActive(false);
            }
            if (Asteroids1 != null)
            {
                Asteroids1?.SetActive(false);
            }
            if (Asteroids2 != null)
            {
                Asteroids2?.SetActive(false);
            }
            if (Asteroids3 != null)
            {
                Asteroids3?.SetActive(false);
            }
            if (Landscape != null)
            {
                Landscape.SetActive(false);
            }
            SetWater(false, false, 0);
        }
        catch (Exception e)
        {
            Debug.LogError("Error in HideBackgrounds: " + e);
        }
    }

    /// <summary>
    /// With enable false it switches the water and the underwater post-process off and the global
    /// post-process on; isUnderSea picks the underwater profile, which ignores waterLevel.
    /// </summary>
    public void SetWater(bool enable, bool isUnderSea = false, float waterLevel = 0)
    {
        try
        {
            GameManager.Instance.SineWave.enabled = enable && isUnderSea;
            // Underwater effects start off; the under-sea branch and the final enable line switch
            // them back on.
            GaiaUnderwaterEffects.Instance.m_useCaustics = false;
            GaiaUnderwaterEffects.Instance.enabled = false;
            // Refresh rate by quality: 0.05 above level 1, 0.25 at level 1, 0.5 at 0 or below.
            if(Globals.QualityLevel > 1)
            {
                PWS_WaterSystem.Instance.m_refreshRate = 0.05f;
            }
            else if (Globals.QualityLevel == 1)
            {
                PWS_WaterSystem.Instance.m_refreshRate = 0.25f;
            }
            else
            {
                PWS_WaterSystem.Instance.m_refreshRate = 0.5f;
            }
            if (enable)
            {
                if (GameManager.Instance.UnderWaterPostProcess != null)
                {
                    GameManager.Instance.UnderWaterPostProcess.enabled = isUnderSea && enable;
                }
                if (isUnderSea)
                {
                    // Under sea the sea level is fixed at 64; m_underwaterFogDensity is written
                    // three times and ends at 0.01.
                    PWS_WaterSystem.Instance.SeaLevel = 64;
                    PWS_WaterSystem.Instance.m_waterProfileValues.m_transparentDistance = 0.2f;
                    PWS_WaterSystem.Instance.m_waterProfileValues.m_underwaterFogDensity = 0.01f;
                    PWS_WaterSystem.Instance.m_waterProfileValues.m_constUnderwaterPostExposure = 0.01f;
                    PWS_WaterSystem.Instance.m_waterProfileValues.m_fadeStart = 5;
                    PWS_WaterSystem.Instance.m_waterProfileValues.m_underwaterFogDensity = 0.003f;
                    GaiaUnderwaterEffects.Instance.enabled = true;
                    GaiaUnderwaterEffects.Instance.m_useCaustics = true;
                    PWS_WaterSystem.Instance.m_waterProfileValues.m_fadeNormalStrength = 0.01f;
                    PWS_WaterSystem.Instance.m_waterProfileValues.m_fadeDistance = 150;
                    PWS_WaterSystem.Instance.m_waterProfileValues.m_underwaterFogDensity = 0.01f;
                }
                else
                {
                    // Surface water sits at waterLevel; fog density ends at 0.01, overwriting the
                    // 0.02 set first.
                    PWS_WaterSystem.Instance.SeaLevel = waterLevel;
                    PWS_WaterSystem.Instance.m_waterProfileValues.m_underwaterFogDensity = 0.02f;
                    PWS_WaterSystem.Instance.m_waterProfileValues.m_constUnderwaterPostExposure = 0.3f;
                    PWS_WaterSystem.Instance.m_waterProfileValues.m_fadeStart = 40;
                    PWS_WaterSystem.Instance.m_waterProfileValues.m_underwaterFogDensity = 0.01f;
                    PWS_WaterSystem.Instance.m_waterProfileValues.m_fadeNormalStrength = 0.08f;
                    PWS_WaterSystem.Instance.m_waterProfileValues.m_fadeDistance = 300;
                }

            }
            else
            {
                if (GameManager.Instance.UnderWaterPostProcess != null)
                {
                    GameManager.Instance.UnderWaterPostProcess.enabled = false;
                }
                // Only the disable path touches GlobalsPostProcess; enabling leaves it as it is.
                GameManager.Instance.GlobalsPostProcess.enabled = true;
            }

            // These final steps run on both paths and decide whether the water object, its parent
            // and the underwater effects end up active.
            GaiaUnderwaterEffects.Instance.SetupWaterSystems(isUnderSea, false);
            GaiaUnderwaterEffects.Instance.enabled = enable;
            PWS_WaterSystem.Instance.gameObject.SetActive(enable);
            PWS_WaterSystem.Instance.transform.parent.gameObject.SetActive(enable);
        }
        catch (Exception e)
        {
            // Errors are logged, so a failure part-way leaves the water system partly configured.
            Debug.LogError("Error in SetWater: " + e);
        }
    }
}
