/*
 * Sets a galaxy map marker's status cubes from player 0's planet at the given index. Each frame it
 * shrinks the empty cube while the marker sits outside the Navigator's current object.
 */
using System;
using UnityEngine;

public class GalaxyMarker : MonoBehaviour
{
    public GameObject CubeEmpty, CubeFokus, CubeHasFinished, CubeHasCollectedKey, CubeHasCollectedSpecial, CubeHasLastMission;
    public void Init(int index, bool showEmpty = false)
    {
        try
        {
            if (Globals.Players != null && Globals.Players.Count > 0)
            {
                if (Globals.Players[0].Planets == null) { Globals.InitPlanets(0); }
                // An index at or beyond the planet count leaves every cube as it was.
                if (index < Globals.Players[0].Planets.Count)
                {
                    // With showEmpty, the cubes still show status, but their colliders, including
                    // the focus cube's, are switched off.
                    bool enableColliders = !showEmpty;
                    Globals.PlanetData p = Globals.Players[0].Planets[index];
                    CubeHasFinished.SetActive(p.HasFinished);
                    CubeHasFinished.GetComponent<Collider>().enabled = enableColliders;
                    CubeHasCollectedKey.SetActive(p.HasCollectedKey);
                    CubeHasCollectedKey.GetComponent<Collider>().enabled = enableColliders;
                    CubeHasCollectedSpecial.SetActive(p.HasCollectedSpecial);
                    CubeHasCollectedSpecial.GetComponent<Collider>().enabled = enableColliders;
                    CubeHasLastMission.SetActive(p.HasLastMission);
                    CubeHasLastMission.GetComponent<Collider>().enabled = enableColliders;
                    CubeFokus.GetComponent<Collider>().enabled = enableColliders;
                }
            }

        }
        catch (Exception e)
        {
            // Any failure is logged with the index and is not rethrown.
            Debug.LogError("Error in GalaxyMarker Init for : " + index + " " +e);
        }

    }

    void Start()
    {
    }
    void Update()
    {
        if (transform.parent != Navigator.Instance.CurrentGO.transform) {
            // This runs every frame, so the 0.18 scale overrides other changes while the marker is
            // outside the current object.
            CubeEmpty.transform.localScale = Vector3.one * .18f;
        }
    }
}
