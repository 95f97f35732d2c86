/*
 * Empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;
public class StorytellerController : MonoBehaviour
{
  void Start()
  {

  }
 
  void Update()
  {

  }
}
