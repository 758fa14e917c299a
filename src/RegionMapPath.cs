/*
 * Holds the whole location map and the PossiblePath routes used for travel over several hops.
 * Contruct must run before any lookup. It builds the tree from the first PathLocation child, fills
 * locations, and refreshes each CanGoThere. It then hides every route point and shows the points
 * of unlocked branches.
 */
using UnityEngine;
using System.Collections.Generic;

public class RegionMapPath : PathObject
{
	public List<PossiblePath> possibleLocationPaths;
	public int currentLocationIdx;

	public List<PathLocation> locations;
	
	 
		void Start ()
		{
		}
	
		void Update ()
		{
		
		}

		public void Contruct ()
		{
				PathLocation location = GetLocation ();
				if (location == null) {
						Debug.LogError ("mal formado");
				}

				location.CreatePathPointsData ();
				locations = new List<PathLocation> (GetComponentsInChildren<PathLocation> ());

				foreach (PathLocation localpath in locations) {
						localpath.CheckLocked ();
				}
		PathLocation firstloc = GetLocation ();
		foreach (PathLocation localpath in locations) {
						foreach (KeyValuePair<PathLocation, List<PathPoint>> pathpoints in localpath.pathPointsTo) {
								foreach (PathPoint pathpoint in pathpoints.Value) {
										pathpoint.SetEnabled (false);
								}
						}
				}
		firstloc = GetLocation();
		RecursiveCheckPoints (firstloc);
		
	}
	/// <summary>
	/// Follows chains of single children in the loop and recurses only where a location branches.
	/// All of a location's routes, including its way back to its parent, are shown when any child
	/// is unlocked in ModelLocator.instance.Locations.
	/// </summary>
	private void RecursiveCheckPoints(PathLocation currentTested){
		bool run = false;
		while (!run){
			foreach (PathLocation child in currentTested.pathchildren){
				Location loc;
				if(ModelLocator.instance.Locations.TryGet(child.LocID, out loc)){
					if(loc.isUnlocked){
						foreach (KeyValuePair<PathLocation, List<PathPoint>> childpoints in currentTested.pathPointsTo) {
							foreach (PathPoint childpoint in childpoints.Value) {
								childpoint.SetEnabled (true);
							}
						}
					}
				}
			}
			if(currentTested.pathchildren.Count == 0){
				run = true;
			} else if(currentTested.pathchildren.Count == 1){
				currentTested = currentTested.pathchildren[0];
			} else {
				foreach(PathLocation child in currentTested.pathchildren){
					RecursiveCheckPoints(child);
				}
				run = true;
			}
				
		}
		
	}

	public PathLocation GetPathLocationById(string id) {
		foreach (PathLocation loc in locations) {
			if (loc.LocID == id) {
				return loc;
			}
		}
		return null;
	}
	protected PathLocation GetLocation ()
	{
		PathLocation location = null;
		foreach (Transform child in transform) {
			location = child.GetComponent<PathLocation> ();
			if (location != null) {
				return location;
			}
		}
		return null;

	}

	/// <summary>
	/// currentLocationIdx indexes locations, which follow GetComponentsInChildren hierarchy order.
	/// </summary>
	public Vector3 GetCurrentLocationPosition ()
	{
		return locations [currentLocationIdx].transform.position;
	}

	/// <summary>
	/// id must match a LocID in locations, since GetPathLocationById returns null otherwise.
	/// </summary>
	public Vector3 GetLocationPosition(string id)
	{


		return GetPathLocationById(id).transform.position;
	}

		public PathPoint getCurrentPoint() {
				return null;
		}

		public PathLocation getCurrentLocation() {
				return locations[currentLocationIdx];
		}
}
