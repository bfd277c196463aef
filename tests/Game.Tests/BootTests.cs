using System.IO;
using UnityEngine;
using Xunit;

public class BootTests : World
{
	static void Boot()
	{
		new GameObject("Loading").AddComponent<Loading>();
		Until(() => Host.lastLevelRequested != null);
	}

	[Fact]
	public void Boot_asks_for_main_then_shop_with_the_buy_hint_on_the_second_launch()
	{
		Boot();
		Assert.Equal("main", Host.lastLevelRequested);
		Assert.Contains(Host.logLines, l => l.Contains("StartWithAppKeyAndChannelId"));
		Assert.NotNull(NetData.Instance);
		Assert.False(ShopUI.hintBuy);
		Host.Quit();
		NoExceptions();

		Host.Reset();
		Host.persistentDataPath = dataDir;
		NewProcess();
		Boot();
		Assert.Equal("shop", Host.lastLevelRequested);
		Assert.True(ShopUI.hintBuy);
		Assert.Equal(2, GameData.Instance.gameCount);
		NoExceptions();
	}
}
