/*
 * Empty MonoBehaviour base for the data components that components read.
 */
using UnityEngine;

namespace RalvoNo {
	public abstract class AbstractComponentData : MonoBehaviour {

	}
}
