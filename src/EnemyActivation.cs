/*
 * Shows the talking enemy's pilot portrait during in-game cutscenes. ActivateEnemy turns on only
 * the portrait that matches the given enemy type when the ShowPilotPortraits option reads "true"
 * in any letter case. Otherwise it hides all eight.
 */
using UnityEngine;

public class EnemyActivation : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Needs at least eight entries in the order Bug, Dog, Drone, Insectoid, Pirate, BossLeviathan,
    /// MechTitan, Default, because ActivateEnemy indexes them directly.
    /// </summary>
    public GameObject[] EnemyPortraits;

    #endregion

    #region MonoBehaviour

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    #endregion

    #region Public

    internal void ActivateEnemy(CutsceneInGameManager.EnemyTypes enemyType)
    {
        // The option value is lowercased before the check, so "True" and "TRUE" also enable
        // portraits. An enemy type outside the eight listed leaves every portrait hidden.
        if (GameOptions.Instance.GetOptionValueByName("ShowPilotPortraits").ToLower() == "true")
        {
            EnemyPortraits[0].SetActive(enemyType == CutsceneInGameManager.EnemyTypes.Bug);
            EnemyPortraits[1].SetActive(enemyType == CutsceneInGameManager.EnemyTypes.Dog);
            EnemyPortraits[2].SetActive(enemyType == CutsceneInGameManager.EnemyTypes.Drone);
            EnemyPortraits[3].SetActive(enemyType == CutsceneInGameManager.EnemyTypes.Insectoid);
            EnemyPortraits[4].SetActive(enemyType == CutsceneInGameManager.EnemyTypes.Pirate);
            EnemyPortraits[5].SetActive(enemyType == CutsceneInGameManager.EnemyTypes.BossLeviathan);
            EnemyPortraits[6].SetActive(enemyType == CutsceneInGameManager.EnemyTypes.MechTitan);
            EnemyPortraits[7].SetActive(enemyType == CutsceneInGameManager.EnemyTypes.Default);
        }
        else
        {
            // With portraits turned off, any portrait left active by an earlier call is hidden.
            EnemyPortraits[0].SetActive(false);
            EnemyPortraits[1].SetActive(false);
            EnemyPortraits[2].SetActive(false);
            EnemyPortraits[3].SetActive(false);
            EnemyPortraits[4].SetActive(false);
            EnemyPortraits[5].SetActive(false);
            EnemyPortraits[6].SetActive(false);
            EnemyPortraits[7].SetActive(false);
        }
    }

    #endregion
}
