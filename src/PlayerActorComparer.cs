/*
 * Orders user cards strongest first: higher HitPoints sorts earlier, and equal HitPoints fall back
 * to higher Attack.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class PlayerActorComparer : Comparer<UserCard> {
	public PlayerActorComparer() : base() {}
	public override int Compare(UserCard uc1, UserCard uc2) {
		if(uc1 == null || uc2 == null) {
			UnityEngine.Debug.Log("ACA!!!!");
		}
		
		return uc2.HitPoints.CompareTo(uc1.HitPoints) != 0 ? uc2.HitPoints.CompareTo(uc1.HitPoints) : (uc2.Attack.CompareTo(uc1.Attack));
	}
}
