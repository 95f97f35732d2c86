/*
 * MonoBehaviour holding a panel reference and a fixed folder path.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class IPBR_EnvironmentWarning : MonoBehaviour
{
    public GameObject panel;
    private string folderPath = "assets/BOTD_Standard Shader";
}
