using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void SplashLoadsSceneOneAfterItsWaits()
	{
		Play.Start();
		Assert.Equal(0, Application.loadedLevel);
		GameHost.Wait(1.5f);
		Assert.Equal(0, Application.loadedLevel);
		GameHost.Wait(1f);
		Assert.Equal(1, Application.loadedLevel);
	}
}
