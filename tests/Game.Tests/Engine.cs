using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a new player: no objects, a fresh clock and an empty data folder.</summary>
public abstract class EngineTest : IDisposable
{
	protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected EngineTest()
	{
		PlayerLoop.Reset();
		PlayerLoop.echoLog = false;
		PlayerLoop.dataPath = dataDir;
	}

	public virtual void Dispose()
	{
		PlayerLoop.Reset();
		if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
	}
}
