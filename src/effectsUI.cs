/*
 * Coroutines that fade a CanvasGroup in or out, optionally with a 30-unit vertical slide. isBusy
 * makes a second call return at once while one is running, rather than waiting. FadeOut finishes
 * by deactivating the object, or its parent, when the name starts with "panel".
 */
using System.Collections;
using UnityEngine;

public class effectsUI : MonoBehaviour
{
	public float fadeInSpeed = 0.6f;

	public float fadeOutSpeed = 0.2f;

	public bool useInitialApparition;

	public bool isBusy;

	private float prevDeltatime;

	public IEnumerator FadeIn()
	{
		if (isBusy)
		{
			yield break;
		}
		isBusy = true;
		if (Time.unscaledDeltaTime > 0f)
		{
			prevDeltatime = Time.unscaledDeltaTime;
		}
		// The per-frame step is fixed from the frame time at start. For example, 0.016 s / 0.6
		// gives about 0.027, which is roughly 38 frames. Unscaled time keeps fades working while
		// the game is paused. prevDeltatime covers a frame reporting zero.
		float velocidadFade = ((Time.unscaledDeltaTime > 0f) ? Time.unscaledDeltaTime : prevDeltatime) / fadeInSpeed;
		Vector3 originalPos = transform.position;
		float i = 0f;
		while (i < 1f)
		{
			GetComponent<CanvasGroup>().alpha = i;
			if (useInitialApparition)
			{
				transform.position = new Vector3(originalPos.x, originalPos.y - 30f + i * 30f, originalPos.z);
			}
			yield return null;
			i += velocidadFade;
		}
		// The loop can stop short of 1, so the final values are set exactly.
		GetComponent<CanvasGroup>().alpha = 1f;
		if (useInitialApparition)
		{
			transform.position = originalPos;
		}
		isBusy = false;
	}

	public IEnumerator FadeOut()
	{
		if (isBusy)
		{
			yield break;
		}
		isBusy = true;
		if (Time.unscaledDeltaTime > 0f)
		{
			prevDeltatime = Time.unscaledDeltaTime;
		}
		float velocidadFade = ((Time.unscaledDeltaTime > 0f) ? Time.unscaledDeltaTime : prevDeltatime) / fadeOutSpeed;
		Vector3 originalPos = transform.position;
		float i = 1f;
		while (i > 0f)
		{
			GetComponent<CanvasGroup>().alpha = i;
			if (useInitialApparition)
			{
				transform.position = new Vector3(originalPos.x, originalPos.y + 30f - i * 30f, originalPos.z);
			}
			yield return null;
			i -= velocidadFade;
		}
		GetComponent<CanvasGroup>().alpha = 0f;
		if (useInitialApparition)
		{
			transform.position = originalPos;
		}
		if (gameObject.name.StartsWith("panel"))
		{
			gameObject.SetActive(false);
		}
		else if (transform.parent.gameObject.name.StartsWith("panel"))
		{
			transform.parent.gameObject.SetActive(false);
		}
		isBusy = false;
	}
}
