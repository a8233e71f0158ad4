// Stand-in for the ads/analytics SDK's module tracking (ModuleManager), not the real SDK: it only
// logs the module entered; no ad is shown on entering.
using UnityEngine;

public class ModuleManager
{
    /// <summary>The single instance.</summary>
    public static ModuleManager Instance { get; } = new ModuleManager();

    public void EnterModule(string moduleName, bool showAd = true)
    {
        Debug.Log("[ModuleManager] EnterModule " + moduleName + " " + showAd);
    }
}
