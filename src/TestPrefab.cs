/*
 * Unity component holding a prefab reference for test runs.
 */
using IxvoDex.Tests;

public class TestPrefab : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject Prefab;

	public void Run(TestScenario<UserInfo> scenario)
	{
	}
}
