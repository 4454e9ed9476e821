/*
 * Rating prompt that hides itself on load and reappears only when no "RATESCORE" is saved, at
 * least HoursWaitingForRate hours have passed since "INSTALLDATE", and the network is reachable.
 * With an install 30 hours old and the default 24, it shows. Rate saves the score, so the prompt
 * never returns, and opens the store page for ratings of at least minValueRating.
 */
using System;
using System.Globalization;
using UnityEngine;

public class rateUs : MonoBehaviour
{
	public string PackageName = "";

	public int minValueRating = 4;

	public int HoursWaitingForRate = 24;

	private void Awake()
	{
		gameObject.SetActive(false);
		if (!PlayerPrefs.HasKey("INSTALLDATE"))
		{
			PlayerPrefs.SetString("INSTALLDATE", DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
		}
		ShowRatingPanel();
	}

	private void ShowRatingPanel()
	{
		DateTime installDate = Convert.ToDateTime(PlayerPrefs.GetString("INSTALLDATE"), CultureInfo.InvariantCulture);
		if (!PlayerPrefs.HasKey("RATESCORE") && (DateTime.UtcNow - installDate).TotalHours >= HoursWaitingForRate && Application.internetReachability != NetworkReachability.NotReachable)
		{
			gameObject.SetActive(true);
		}
	}

	public void Rate(int rating)
	{
		PlayerPrefs.SetInt("RATESCORE", rating);
		gameObject.SetActive(false);
		if (rating >= minValueRating)
		{
			Application.OpenURL("market://details?id=" + PackageName);
		}
	}
}
