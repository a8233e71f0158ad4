using UnityEngine;
using Xunit;

// J1: LaunchScene -> UIManager.OpenHomeScene(5, true, true) -> scene "Home" -> Home.Start.
public class StartTests : EngineTest
{
    static void Launch()
    {
        EngineHost.RegisterScene("Home", () => Scenes.Home());
        new GameObject("LaunchScene").AddComponent<LaunchScene>();
        EngineHost.RunSeconds(7);
    }

    [Fact]
    public void LaunchLoadsHomeWhichStartsMusicReportsTheModuleAndShowsTheBanner()
    {
        Launch();

        Assert.Equal("Home", EngineHost.ActiveScene);
        Assert.Equal("food0.0_unicornsundeaicecream_home", ModuleManager.Instance.CurrentModule);
        Assert.True(Logged("The happy pop"));
        Assert.True(Logged("Unicorn Sundae Ice Cream"));
        Assert.Equal(ADType.Banner_Bottom, PluginManager.Instance.adsPlugin.LastShownAd);
    }

    [Fact]
    public void NoBannerOnceTheNoAdsRightIsOwned()
    {
        var iap = IapManager.instance;
        PluginManager.Instance.OnPurchaseSuccessEvent(UnlockManager.no_ads);

        Launch();

        Assert.Equal("Home", EngineHost.ActiveScene);
        Assert.Null(PluginManager.Instance.adsPlugin.LastShownAd);
    }
}
