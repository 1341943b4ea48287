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
