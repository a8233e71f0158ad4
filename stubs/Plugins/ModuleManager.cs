// Stand-in for the ads/analytics SDK's module tracking (ModuleManager), not the real SDK: it only
// records the module entered and logs it; no ad is shown on entering.
using UnityEngine;

public class ModuleManager
{
    static ModuleManager instance;

    /// <summary>The single instance; a world reset starts a new one.</summary>
    public static ModuleManager Instance => instance ??= new ModuleManager();

    static ModuleManager()
    {
        EngineHost.OnWorldReset += () => instance = null;
    }

    /// <summary>The last module entered, null before any.</summary>
    public string CurrentModule { get; private set; }

    public void EnterModule(string moduleName, bool showAd = true)
    {
        CurrentModule = moduleName;
        Debug.Log("[ModuleManager] EnterModule " + moduleName + " " + showAd);
    }
}
