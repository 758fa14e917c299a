using System;
using System.IO;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Points the engine's persistent data at a fresh folder for the run, and gives every test a fresh scene.
/// </summary>
[SetUpFixture]
public class TestSetup
{
	public static string DataPath;

	[OneTimeSetUp]
	public void PointDataAtTempFolder()
	{
		DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", DataPath);
		EngineLoop.LogToConsole = false;
	}
}

public abstract class SceneTest
{
	[SetUp]
	public void FreshScene()
	{
		EngineLoop.Reset();
	}
}
