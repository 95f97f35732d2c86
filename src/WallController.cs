/*
 * Moves a wall down the screen while it sweeps side to side, bouncing between lateral bounds, and
 * damages the player for as long as they touch it. Freeze stops the movement and locks its
 * position.
 */
using UnityEngine;

public class WallController : MonoBehaviour
{
	public float DownSpeed = 10f;

	public float LeftRightSpeed = 10f;

	private Rigidbody _rigidbody;

	private bool _freeze;

	private void Start()
	{
		this._rigidbody = GetComponent<Rigidbody>();
		if (this._rigidbody == null)
		{
			this._rigidbody = GetComponentInChildren<Rigidbody>();
		}
	}

	private void Update()
	{
		if (GameManager.Instance._isPaused || _freeze)
		{
			return;
		}

		Vector3 velocity;
		if (Globals.IsSideScroller)
		{
			// The lateral axis is y in side-scroller mode and x otherwise. Speeds are divided by
			// 10 and later scaled by 4, so the defaults of 10 give 4 units per second on each
			// axis.
			velocity = Vector3.up * this.LeftRightSpeed / 10f + Vector3.back * this.DownSpeed / 10f;
			// Flipping only while still heading outward keeps the wall from reversing every frame
			// once it is past ±16 (±20 top-down).
			if (transform.position.y > 16f && this.LeftRightSpeed > 0f)
			{
				this.LeftRightSpeed = -this.LeftRightSpeed;
			}
			else if (transform.position.y < -16f && this.LeftRightSpeed < 0f)
			{
				this.LeftRightSpeed = -this.LeftRightSpeed;
			}
		}
		else
		{
			velocity = Vector3.right * this.LeftRightSpeed / 10f + Vector3.back * this.DownSpeed / 10f;
			if (transform.position.x > 20f && this.LeftRightSpeed > 0f)
			{
				this.LeftRightSpeed = -this.LeftRightSpeed;
			}
			else if (transform.position.x < -20f && this.LeftRightSpeed < 0f)
			{
				this.LeftRightSpeed = -this.LeftRightSpeed;
			}
		}

		this._rigidbody.velocity = velocity * 4f;
	}

	private void OnCollisionStay(Collision collision)
	{
		if (collision.gameObject.CompareTag("Player") && collision.gameObject.GetComponent<PlayerControl>() != null)
		{
			// Damage repeats on every contact step: frame time times 32.
			collision.gameObject.GetComponent<PlayerControl>().Hit(Time.deltaTime * 32f, gameObject);
		}
	}

	internal void Freeze()
	{
		_freeze = true;

		if (_rigidbody != null)
			_rigidbody.constraints = RigidbodyConstraints.FreezePosition;
	}
}
