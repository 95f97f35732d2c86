/*
 * MonoBehaviour holding an inspector-set URL and a panel reference.
 */
using UnityEngine;
using UnityEngine.Networking;


public class IPBR_SupportAndReview : MonoBehaviour
{
    public string url;
    public GameObject panel;
}
