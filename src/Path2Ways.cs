/*
 * Marks a child object that holds one outgoing branch of route points.
 */
using UnityEngine;

public class Path2Ways : PathObject
{
	
}
