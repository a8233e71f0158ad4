using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from a fresh engine world (objects, time, prefabs, scenes, PlayerPrefs in a new folder).
public abstract class EngineTest : IDisposable
{
    protected EngineTest() => EngineHost.Reset();

    public virtual void Dispose() => Assert.Empty(EngineHost.Exceptions);

    protected static bool Logged(string text) => EngineHost.Log.Any(l => l.Contains(text));
}
