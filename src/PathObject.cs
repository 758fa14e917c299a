/*
 * Common MonoBehaviour base for locations, points, branch markers and the region map.
 */
using UnityEngine;

public class PathObject : MonoBehaviour
{
}
