/*
 * Checks the boot path from the splash scene 0 to scene 1 after about two seconds, then to the
 * main menu at scene 2 showing a fresh save's default balances. It also checks that the terms
 * dialog builds one cell per line of the agree1 text.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void SplashLoadsSceneOneAfterItsWaits()
	{
		Play.Start();
		Assert.Equal(0, Application.loadedLevel);
		GameHost.Wait(1.9f);
		Assert.Equal(0, Application.loadedLevel);
		Assert.True(Play.Until(() => Application.loadedLevel != 0));
		Assert.Equal(1, Application.loadedLevel);
		Assert.InRange(Time.time, 2f, 2.2f);
	}
}

public class MainMenuStartTests
{

	[Fact]
	public void TheStartReachesTheMainMenuWithAFreshSavesBalances()
	{
		Play.Start();
		Assert.True(Play.Until(() => Application.loadedLevel == 2));
		GameHost.Wait(3f);
		// The checks below search Shown's text for "Name: text" pairs as substrings.
		var screen = Play.Shown();
		Assert.Contains("MoonstoneText: " + GameManager.DEFAULT_MOONSTONE, screen);
		Assert.Contains("GoldText: " + GameManager.DEFAULT_GOLD, screen);
		Assert.Contains("StampText: " + GameManager.DEFAULT_STAMP, screen);
		Assert.Contains("Stage1/Label: Stage 1: open", screen);
	}

	[Fact]
	public void TheAgreementShowsOneCellPerLine()
	{
		Play.Start();
		Assert.True(Play.Until(() => Application.loadedLevel == 2));
		GameHost.Wait(3f);
		GameHost.Execute("click BtnSetting");
		GameHost.Execute("click BtnTerms");
		GameHost.Wait(0.5f);
		// Splitting on '\n' counts a trailing newline as one more, empty, line.
		var lines = Resources.Load<TextAsset>("agree1").text.Split('\n');
		var cells = Object.FindObjectsOfType<UIAgreementCellView>();
		Assert.Equal(lines.Length, cells.Length);
		// A short line is one line high at the cell's own font size.
		var dialog = cells[0].GetComponentInParent<UIAgreementDialog>();
		int shortLine = System.Array.FindIndex(lines, l => l.Length > 0 && l.Length < 20);
		Assert.Equal(cells[0].contentText.fontSize, dialog.GetCellViewSize(dialog.Scroller, shortLine));
	}
}
