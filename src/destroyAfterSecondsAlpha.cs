/*
 * Destroys its object after delayTime seconds, fading the SpriteRenderer's alpha to zero over the
 * last alphaTime seconds. With the defaults, the fade starts at 6 s and the object goes at 8 s. A
 * SpriteRenderer is needed only when alphaTime is positive.
 */
using System.Collections;
using UnityEngine;

public class destroyAfterSecondsAlpha : MonoBehaviour
{
	public float delayTime = 8f;

	public float alphaTime = 2f;

	private Vector3 prevScale;

	private void Awake()
	{
		prevScale = transform.localScale;
	}

	private void Start()
	{
		if (alphaTime > 0f)
		{
			StartCoroutine(FadeOut());
		}
		StartCoroutine(Destroy());
	}

	private void Update()
	{
	}

	private IEnumerator Destroy()
	{
		yield return new WaitForSeconds(delayTime);
		Object.Destroy(gameObject);
	}

	private IEnumerator FadeOut()
	{
		yield return new WaitForSeconds(delayTime - alphaTime);
		float t = 0f;
		Color c = GetComponent<SpriteRenderer>().color;
		while (t < alphaTime)
		{
			t += Time.deltaTime;
			// Clamped so the last frame, whose t overshoots alphaTime, still ends at alpha 0.
			float progress = Mathf.Clamp01(t / alphaTime);
			c.a = Mathf.Lerp(1f, 0f, progress);
			GetComponent<SpriteRenderer>().color = c;
			yield return null;
		}
	}
}
