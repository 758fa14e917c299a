/*
 * Moves the player avatar across the location graph. GoTo turns a target into a queue in
 * pendingmove: either one direct hop or a slice of a PossiblePath. Move runs TransitPath for the
 * first hop, and EndedPath pops that hop and starts the next one until the queue empties and
 * onTravelEnded fires. Because animating and objective are shared, a GoTo made during travel
 * rewrites the queue behind the hop in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PathAvatar : MonoBehaviour
{
	private const string PATH_AVATAR_MOVING = "pathAvatarMoving";
	public PeonSprite peonSprite;
	public GameObject particles;
	public tk2dSprite sprite;
	public List<PathLocation> pendingmove;
	public bool animating = false;
	public PathLocation objective;
	public PathLocation currentLoc;
	public RegionMapPath regionmap;
	public System.Action onTravelEnded;

	protected float jumptime = 0.4f;
	protected float jumpEndTime = 0.95f;
	protected float pathPointSpeed = 0.1f;
	private bool _doingIn = false;
	
	

	#region Public callable
	public void ClearParticles() {
		Destroy(particles);
	}
	public void GoIdle() {
		animating = false;
		_doingIn = false;
		peonSprite.GoIdle();
	}

	public void DoIn()
	{
		animating = true;
		_doingIn = true;
		peonSprite.DoIn();
		Waiter.Instance.Wait(1.0f, gameObject, EndedIn);
	}
	private void EndedIn() {
		_doingIn = false;
		animating = false;
	}

	public void SetPosition(Vector3 pos, PathLocation loc)
	{
		transform.position = pos;
		currentLoc = loc;
		objective = loc;
	}
	public void SetPosition(PathPoint point)
	{
		transform.position = point.transform.position;
		currentLoc = point.location;
	}
	/// <summary>
	/// Input is ignored during the spawn animation. Choosing the current objective again jumps
	/// straight to the end through ForceTravel.
	/// </summary>
	public void GoTo(PathLocation location)
	{
		if (_doingIn)
			return;
		if (location == objective)
		{
			ForceTravel();
			return;
		}

		if (!location.CanGoThere)
			return;

		objective = location;
		// While a hop runs, pendingmove[0] is that hop's target and is kept, so the new route
		// starts from it.
		if (animating)
		{
			PathLocation cpl = pendingmove[0];
			pendingmove.Clear();
			pendingmove.Add(cpl);
			if (cpl == objective)
				return;
			if (cpl.pathPointsTo.ContainsKey(location))
			{
				pendingmove.Add(location);
			}
			else
			{
				// If no PossiblePath contains both ends, GetPossiblePath returns null, and the
				// avatar stops at the next point.
				List<PathLocation> possiblePath = GetPossiblePath(cpl);
				if (possiblePath == null)
				{
					objective = cpl;
					return;
				}
				pendingmove.AddRange(TrimPathBorders(possiblePath, cpl, objective));
			}
		}
		else
		{
			animating = true;
			if (currentLoc.pathPointsTo.ContainsKey(location))
			{
				pendingmove.Clear();
				pendingmove.Add(location);
				Move();
			}
			else
			{
				List<PathLocation> possiblePath = GetPossiblePath(currentLoc);
				if (possiblePath == null)
				{
					objective = currentLoc;
					animating = false;
					return;
				}
				pendingmove = TrimPathBorders(possiblePath, currentLoc, objective);
				Move();
			}
			
		}
	}
	#endregion

	#region Selection
	private List<PathLocation> GetPossiblePath(PathLocation origin)
	{
		foreach (PossiblePath possiblePath in regionmap.possibleLocationPaths)
		{
            
			if (possiblePath.path.Contains(origin) && possiblePath.path.Contains(objective))
			{
				return possiblePath.GetCopy();
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the locations after lfrom, up to and including lto, in travel order. For path
	/// A,B,C,D,E, going from B to E gives indices 2..4, so C,D,E. Going from D to A gives 0..2
	/// reversed, so C,B,A.
	/// </summary>
	protected List<PathLocation> TrimPathBorders(List<PathLocation> path, PathLocation lfrom, PathLocation lto)
	{
		int fromIdx = path.IndexOf(lfrom);
		int toIdx = path.IndexOf(lto);
		if (fromIdx < toIdx)
			fromIdx++;
		else
			fromIdx--;
		int minIdx = fromIdx > toIdx ? toIdx : fromIdx;
		int maxIdx = fromIdx > toIdx ? fromIdx : toIdx;
		List<PathLocation> locs = new List<PathLocation>();
		for (int i = minIdx; i <= maxIdx; i++)
		{
			locs.Add(path[i]);
		}
		if (fromIdx > toIdx)
			locs.Reverse();
		return locs;
	}

	#endregion
	
	#region Moving
	/// <summary>
	/// A hop takes pathPointSpeed per point, so 5 points take 0.5 s. A 0.4 s tween then lands the
	/// avatar on the location, and the 0.95 s wait lets it finish before EndedPath runs.
	/// </summary>
	protected IEnumerator TransitPath(List<Transform> points)
	{

		Vector3[] vpoints = new Vector3[points.Count];
		int idx = 0;
		foreach (Transform pp in points)
		{
			vpoints[idx] = pp.position;
			idx++;
		}
		float totalTime = pathPointSpeed * vpoints.Length;
		jump();
		iTween.MoveTo 
		( 
		 	gameObject, 
		 	iTween.Hash
			(  
				"path", vpoints, 
			  	"time", totalTime , 
			  	"easetype", iTween.EaseType.linear,
				"name", PATH_AVATAR_MOVING 
			) 
		); 
		yield return new WaitForSeconds(pathPointSpeed * vpoints.Length);
		jump();
		waitForJump();
		yield return new WaitForSeconds(jumpEndTime);
		EndedPath();
	}
	
	protected void waitForJump()
	{
		iTween.MoveTo 
		( 
		 	gameObject, 
		 	iTween.Hash
			(  
				"position", pendingmove[0].transform.position, 
			  	"time", jumptime , 
			  	"easetype", iTween.EaseType.linear,
				"name", PATH_AVATAR_MOVING 
			) 
		); 
	}
	
	protected void jump()
	{
		peonSprite.Jump();
	}
	
	protected void EndedPath()
	{
		PathLocation cpl = pendingmove[0];
		currentLoc = cpl;
		pendingmove.RemoveAt(0);
		if (pendingmove.Count > 0)
		{
			Move();
		}
		else
		{
			animating = false;
			// The callback is cleared before it runs, so it fires once and can register a new one.
			if (onTravelEnded != null) {
				System.Action cacheonend = onTravelEnded;
				onTravelEnded = null;
				cacheonend();
			}	
		}
	}
	
	/// <summary>
	/// Each queue entry must be linked from the previous one in pathPointsTo, or the dictionary
	/// lookup throws. The coroutine is started by name so that ForceTravel can stop it.
	/// </summary>
	protected void Move()
	{
		List<PathPoint> points = currentLoc.pathPointsTo[pendingmove[0]];
		List<Transform> trs = new List<Transform> ();
		foreach (PathPoint point in points)
		{
			trs.Add(point.transform);
		}
		StartCoroutine("TransitPath", trs);
	}
	/// <summary>
	/// Acts only while moving: it stops the tweens and the coroutine, then snaps to the last queued
	/// location.
	/// </summary>
	private void ForceTravel()
	{
		if (!animating)
			return;
		iTween.Stop();
		StopCoroutine("TransitPath");
		PathLocation cpl = pendingmove[pendingmove.Count - 1]; 
		SetPosition(cpl.transform.position, cpl);
		animating = false;
		pendingmove.Clear();
	}
	#endregion
}
