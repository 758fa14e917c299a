/*
 * Marks its GameObject to survive scene loads as soon as the component awakes.
 */
using UnityEngine;

namespace Commons
{
	public class DontDestroyMe : MonoBehaviour
	{
		void Awake()
		{
			DontDestroyOnLoad(this);
		}
	}
}
