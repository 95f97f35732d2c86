/*
 * Loops the Image material's _Fillpercentage from 0 to 1 about once per second, then wraps back to
 * 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitIndicator : MonoBehaviour
{
	private float _fill;

	private Image image;

	private void Start()
	{
		this.image = base.GetComponent<Image>();
	}

	private void Update()
	{
		this.image.material.SetFloat("_Fillpercentage", this._fill);
		this._fill += Time.deltaTime;
		if (this._fill > 1f)
		{
			this._fill = 0f;
		}
	}
}
