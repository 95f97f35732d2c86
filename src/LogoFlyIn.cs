using UnityEngine;

/// <summary>
/// Slides the logo from x = 10 to 0 at 10 units per second, after StartTime.
/// </summary>
public class LogoFlyIn : MonoBehaviour 
{
	public float StartTime;
	float _lifeTime;

	// Use this for initialization
	void Start ()
	{
		transform.localPosition = new Vector3(10, 0, 0);
	}
	
	// Update is called once per frame
	void Update () 
	{
		_lifeTime += Time.deltaTime;
		// Can overshoot slightly below 0 on the last frame.
		if (_lifeTime > StartTime && transform.localPosition.x > 0)
		{
			transform.localPosition -= Vector3.right * Time.deltaTime * 10;
		}
	}
}
