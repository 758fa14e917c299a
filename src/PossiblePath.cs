/*
 * A serializable ordered list of locations; GetCopy hands out a new list with the same entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable()]
public class PossiblePath
{
	public List<PathLocation> path;



	public List<PathLocation> GetCopy()
	{
		return new List<PathLocation>(path);
	}
}
