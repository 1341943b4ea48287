using UnityEngine;
using System;
using TMPro;

/// <summary>
/// The stamp counter of the main menu: the number of stamps, and under it the time until the next
/// stamp is charged ("MAX" when full), or the time left of an unlimited-stamp pass. It also charges
/// the stamps that the passing time has earned, one per GameManager.STAMP_CHARGE_SECOND up to
/// GameManager.MAXIMUM_STAMP.
/// </summary>
public class UIPost : MonoBehaviour
{
	public TextMeshProUGUI postText;
	public TextMeshProUGUI timeText;
	public GameObject premiumIcon;

	float nextCheckTime;

	void OnEnable()
	{
		UpdatePost(-1);
	}

	void Update()
	{
		// The clock is checked twice a second, which is enough for a seconds display.
		if (Time.unscaledTime < nextCheckTime)
			return;
		nextCheckTime = Time.unscaledTime + 0.5f;

		int before = PlayerData.instance.Post;
		if (PlayerData.UpdatePostTime() && PlayerData.instance.Post != before)
		{
			// The main menu counts the new stamps up with its reward effect; elsewhere the number is
			// just written.
			if (UIMainControl.instance != null)
				UIMainControl.instance.UpdatePlayerData();
			else
				UpdatePost(-1);
		}
		UpdateTime();
	}

	/// <summary>
	/// Shows count stamps; a negative count shows the player's current stamps. The reward effect
	/// passes the numbers it counts through.
	/// </summary>
	public void UpdatePost(int count)
	{
		if (count < 0)
			count = PlayerData.instance.Post;

		postText.text = count.ToString();
		UpdateTime();
	}

	void UpdateTime()
	{
		long now = UnbiasedTime.Instance.Now().Ticks;

		if (PlayerData.instance.PremiumPostEndTime >= now)
		{
			premiumIcon.SetActive(true);
			timeText.text = FormatTime(TimeSpan.FromTicks(PlayerData.instance.PremiumPostEndTime - now));
			return;
		}
		premiumIcon.SetActive(false);

		if (PlayerData.instance.Post >= GameManager.MAXIMUM_STAMP)
		{
			timeText.text = "MAX";
			return;
		}

		// One stamp is charged each period counted from LastPostUseTime.
		long period = TimeSpan.TicksPerSecond * GameManager.STAMP_CHARGE_SECOND;
		long left = period - (now - PlayerData.instance.LastPostUseTime) % period;
		timeText.text = FormatTime(TimeSpan.FromTicks(left));
	}

	/// <summary>
	/// "04:07" under an hour, "1:04:07" under a day, "2d 01:04" beyond.
	/// </summary>
	static string FormatTime(TimeSpan span)
	{
		if (span.TotalDays >= 1)
			return string.Format("{0}d {1:00}:{2:00}", (int)span.TotalDays, span.Hours, span.Minutes);
		if (span.TotalHours >= 1)
			return string.Format("{0}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
		return string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
	}
}
