/*
 * Component with an empty constructor, Start and Update, so adding it has no effect.
 */
using UnityEngine;

public class TestingGrid : MonoBehaviour
{
	public TestingGrid ()
	{
	}

	void Start () {
	
	}

	void Update () {
	
	}
}
