/*
 * Animates a UI lock icon made of an Image and a child Text. Init shows or hides both at opaque
 * white, fetching them itself if Start has not run. Remove marks the lock as removing and re-inits
 * it, after which Update fades alpha down. Shake starts a coroutine that jitters the z angle
 * randomly for shakeTime seconds and then restores the starting rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LockController : MonoBehaviour
{
	Image image;
	Text text;
	
 	float shakeTime = 0.3f;  
	/// <summary>
	/// Each shake frame picks an offset in [-12.5, 12.5] degrees.
	/// </summary>
	float shakeRange = 25;  
	
	Quaternion originalRotation;
	
	Color fadeWhite = new Color(1, 1, 1, 0);
	void Start () 
	{
        originalRotation = transform.rotation;
		image = GetComponent<Image>();
		text = GetComponentInChildren<Text>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (removing)
		{
			if (image.color.a > 0.01f)
			{
				// Alpha drops by a third per second, so text fading from 1 takes about 3 s.
				Color fade = new Color(image.color.r, image.color.g, image.color.b, image.color.a - Time.deltaTime / 3f);
				image.color = fade;
			}
			if (text.color.a > 0.01f)
			{
				Color fade = new Color(text.color.r, text.color.g, text.color.b, text.color.a - Time.deltaTime / 3f);
				text.color = fade;
			}
			else
			{
				// Removing ends on the text's alpha alone.
				removing = false;
			}
		}
	}
	bool removing = false;
	
	public void Reset()
	{
		removing = false;
	}

	public void Init(bool activate)
	{
		// Init can run before Start, so it fetches the components here.
		if (image == null)
		{
            originalRotation = transform.rotation;
			image = GetComponent<Image>();
			image.color = Color.white;
			text = GetComponentInChildren<Text>();
			text.color = Color.white;
		}
		if (image != null)
		{
			image.color = Color.white;
			image.gameObject.SetActive(activate);
			text.color = Color.white;
			text.gameObject.SetActive(activate);
		}
		else
		{
			Debug.LogError("Lock image is null");
		}
		
		if (removing)
		{
			// Coming from Remove, the image goes transparent at once, so only the text visibly
			// fades.
			image.color = new Color(0, 0, 0, 0);
		}

        shakeTime = 0.3f;
    }

    public void Shake()
    {
        StartCoroutine(EnemyShake());
    }

    public void Remove()
    {
		removing = true;

		Init(true);
	}

	void Damage() 
	{
		float t = 0f;
		if (image != null)
		{
			image.color = Color.white;
			Color endColor = Color.white;
			
			while (image.color.a > 0)
			{
				t += Time.deltaTime;
				float refill = 1 - t;
				Color nowColor = new Color(1, 1, 1, refill);
				image.color = nowColor;
				text.color = nowColor;
			}
		}
		else
		{
			Debug.LogError("Lock image is null");
		}
	}
	

    IEnumerator EnemyShake()
    {
        float elapsed = 0.0f;

        while (elapsed < shakeTime)
        {
            elapsed += Time.deltaTime;          

            float range = Random.value * shakeRange - shakeRange / 2;
            transform.eulerAngles = new Vector3(originalRotation.x, originalRotation.y, originalRotation.z+range);
            yield return null;
        }

        // Restores the rotation captured in Start or Init once the shake time is used up.
        transform.rotation = originalRotation;
    }
}
