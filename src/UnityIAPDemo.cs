/*
 * Empty component listed under the Unity IAP component menu.
 */
using UnityEngine;

[AddComponentMenu("Unity IAP/UnityIAPDemo")]
public class UnityIAPDemo : MonoBehaviour
{
}
