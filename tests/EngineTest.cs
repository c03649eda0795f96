using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine and runs frames through its frame entry.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        Debug.Quiet = true;
        Engine.Reset();
        Engine.RethrowExceptions = true;
    }

    protected static void Frames(int count, float deltaTime = 0.02f)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame(deltaTime);
        }
    }

    public void Dispose()
    {
        Engine.RethrowExceptions = false;
        Engine.Reset();
    }
}
