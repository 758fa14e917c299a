/*
 * Builds one node of the location tree from the scene hierarchy. CreatePathPointsData orders each
 * branch's PathPoints into a route and stores it in pathPointsTo under the next PathLocation. It
 * then recurses into that location, which stores the same points reversed as its way back to the
 * parent. CheckLocked sets CanGoThere from the user's unlocked locations.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PathLocation : PathObject
{
	public List<PathLocation> pathchildren;
	public PathLocation pathparent;
	public List<PathLocation> possibleLocations = new List<PathLocation>();
	public Dictionary<PathLocation, List<PathPoint>>pathPointsTo = new Dictionary<PathLocation, List<PathPoint>>();
	public bool CanGoThere = true;
	public string LocID = "0";

	/// <summary>
	/// Must run once per location, parent before child, because the child reads
	/// pathparent.pathPointsTo[this], which the parent adds just before recursing. A second run
	/// would call Dictionary.Add with an existing key and throw.
	/// </summary>
	public void CreatePathPointsData()
	{

		List<Path2Ways> children = new List<Path2Ways>();
		foreach (Transform child in transform)
		{
			Path2Ways path = child.GetComponent<Path2Ways>();
			if (path != null)
			{
				children.Add(path);
			}
		}
		PathLocation location = null;
		if (children.Count > 0)
		{
			foreach (Path2Ways childpath in children)
			{
				List<PathPoint> points = GetPoints(childpath.transform);
				location = GetLocation(childpath.transform);
				if (location != null)
				{
					pathPointsTo.Add(location, points);
					pathchildren.Add(location);
					possibleLocations.Add(location);
					location.pathparent = this;
					location.CreatePathPointsData();
				}
			}
		}
		else
		{

			List<PathPoint> points = GetPoints(transform);
			location = GetLocation(transform);
			if (location != null)
			{
				pathPointsTo.Add(location, points);
				pathchildren.Add(location);
				possibleLocations.Add(location);
				location.pathparent = this;
				location.CreatePathPointsData();
			}
		}
		if (pathparent != null)
		{
			possibleLocations.Add(pathparent);
			List<PathPoint> points = new List<PathPoint>(pathparent.pathPointsTo[this]);
			points.Reverse();
			pathPointsTo.Add(pathparent, points);
		}
	}
	/// <summary>
	/// loc must be the parent or a child; otherwise points stays null and the List constructor
	/// throws. For the parent, the stored return route is reversed again, so the result runs in the
	/// parent's order.
	/// </summary>
	public List<PathPoint> CreatePathTo(PathLocation loc)
	{
		
		List<PathPoint> points = null;
		List<PathPoint> retPoints = null;

		if (loc == pathparent)
		{
			points = pathPointsTo[loc];
		}
		else
		{
			if (pathchildren.Contains(loc))
			{
				points = pathPointsTo[loc];
			}
		}

		retPoints = new List<PathPoint>(points);
		if (loc == pathparent)
		{
			retPoints.Reverse();
		}


		return retPoints;
	}
	public bool HavePathTo(PathLocation loc)
	{
		return pathPointsTo.ContainsKey(loc);
	}
	public List<PathPoint> GetReversalPath(PathLocation loc)
	{
		List<PathPoint> lpp = new List<PathPoint>(pathPointsTo[loc]);
		lpp.Reverse();
		return lpp;
	}
	/// <summary>
	/// Orders points by nearest neighbour, starting from this location. Points at distances 5, 1
	/// and 3 along a line come out as 1, 3, 5. Each point's location is set to this location.
	/// </summary>
	protected List<PathPoint> GetPoints(Transform parent)
	{
		List<PathPoint> points = GetAllPoints(parent);
		List<PathPoint> retpoints = new List<PathPoint>();
		Vector3 pos = transform.position;
		while (points.Count > 0)
		{
			PathPoint next = GetNextPoint(pos, points);
			retpoints.Add(next);
			points.Remove(next);
			pos = next.transform.position;
		}
		return retpoints;
	}
	private List<PathPoint> GetAllPoints(Transform parent)
	{
		List<PathPoint> points = new List<PathPoint>();
		foreach (Transform child in parent)
		{
			PathPoint pp = child.GetComponent<PathPoint>();
			if (pp != null)
			{
				pp.location = this;
				points.Add(pp);
			} 
		}
		return points;
	}
	
	/// <summary>
	/// On a tie the earlier point is kept, since only a strictly smaller distance replaces best. An
	/// empty list returns null.
	/// </summary>
	private PathPoint GetNextPoint(Vector3 position, List<PathPoint> points)
	{
		PathPoint best = null;
		float mindistance = float.MaxValue;
		foreach (PathPoint pp in points)
		{
			float distance = pp.GetDistance(position);
			if (distance < mindistance)
			{
				best = pp;
				mindistance = distance;
			}
		}
		return best;
	}

	protected PathLocation GetLocation()
	{
		return GetLocation(transform);
	}
	protected PathLocation GetLocation(Transform first)
	{
		PathLocation location = null;
		foreach (Transform child in first)
		{
			location = child.GetComponent<PathLocation>();
			if (location != null)
			{
				return location;
			}
		}
		return null;
	}

	public void CheckLocked () {

		foreach (Location location in ModelLocator.instance.UserInfo.UnlockedLocations) {
			if (location.Id == LocID) {
				CanGoThere = true;
				return;
			}
				
		}
		CanGoThere =  false;;

	}
}
