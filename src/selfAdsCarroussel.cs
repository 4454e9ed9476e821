/*
 * Cycles through parallel lists of videos, names and store IDs. Each entry fades the icon and name
 * in over fadeDuration, holds for showDuration, fades them out, then advances, wrapping to 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class selfAdsCarroussel : MonoBehaviour
{
	public VideoPlayer vPlayer;

	public RawImage iconHolder;

	public Text nameHolder;

	public List<string> URLs = new List<string>();

	public List<VideoClip> videos = new List<VideoClip>();

	public List<string> names = new List<string>();

	public float fadeDuration = 0.5f;

	public float showDuration = 5f;

	private bool cancelTransition;

	private int curIndex;

	private void OnEnable()
	{
		cancelTransition = false;
		iconHolder.color = new Color(iconHolder.color.r, iconHolder.color.g, iconHolder.color.b, 0f);
		nameHolder.color = new Color(nameHolder.color.r, nameHolder.color.g, nameHolder.color.b, 0f);
		// The carousel starts only when all three lists are non-empty and of equal length, since
		// one index is used for all of them.
		if (URLs.Count > 0 && URLs.Count == videos.Count && URLs.Count == names.Count && iconHolder != null && nameHolder != null)
		{
			StartCoroutine(DoCarroussel());
		}
	}

	private void OnDisable()
	{
		// Checked at each fade frame, so the loop exits at the next fade step after disabling.
		cancelTransition = true;
	}

	private System.Collections.IEnumerator DoCarroussel()
	{
		do
		{
			vPlayer.clip = videos[curIndex];
			nameHolder.text = names[curIndex];
			float t = 0f;
			while (t < fadeDuration)
			{
				if (cancelTransition)
				{
					yield break;
				}
				t += Time.deltaTime;
				float progress = Mathf.Clamp01(t / fadeDuration);
				float alpha = Mathf.Lerp(0f, 1f, progress);
				iconHolder.color = new Color(iconHolder.color.r, iconHolder.color.g, iconHolder.color.b, alpha);
				nameHolder.color = new Color(nameHolder.color.r, nameHolder.color.g, nameHolder.color.b, alpha);
				yield return null;
			}
			// Scaled time, so the hold pauses when timeScale is 0.
			yield return new WaitForSeconds(showDuration);
			t = 0f;
			while (t < fadeDuration)
			{
				if (cancelTransition)
				{
					yield break;
				}
				t += Time.deltaTime;
				float progress = Mathf.Clamp01(t / fadeDuration);
				float alpha = Mathf.Lerp(1f, 0f, progress);
				iconHolder.color = new Color(iconHolder.color.r, iconHolder.color.g, iconHolder.color.b, alpha);
				nameHolder.color = new Color(nameHolder.color.r, nameHolder.color.g, nameHolder.color.b, alpha);
				yield return null;
			}
			curIndex++;
			if (curIndex >= videos.Count)
			{
				curIndex = 0;
			}
		}
		while (!cancelTransition);
	}

	public void OpenGame()
	{
		// curIndex isn't reset on enable, so this opens the entry currently shown or fading.
		Application.OpenURL("market://details?id=" + URLs[curIndex]);
	}
}
