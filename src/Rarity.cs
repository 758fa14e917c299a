/*
 * Defines the fixed set of card rarities as six shared instances, each with a string Id and a
 * weight from 0 (C) to 5 (BOSS). The weight drives ordering in Compare and the star count. ValueOf
 * maps a stored Id back to its shared instance. WorkOnCardDetails dresses a card view's frame, six
 * decorator sprites and background for the rarity. Because the constructor is private, rarities
 * are told apart by reference, as the == checks in WorkOnCardDetails do.
 */
using System;
using DorviLor;
using Memory;

public sealed class Rarity : PersistentObject {
	
	private int _weight;
	
	private Rarity (string name, int weight)
	{
		this.Id = name;
		this._weight = weight;
	}
	
	public static readonly Rarity COMMON = new Rarity ("C", 0);
	public static readonly Rarity UNCOMMON = new Rarity ("U", 1);
	public static readonly Rarity RARE = new Rarity ("R", 2);
	public static readonly Rarity SUPER_RARE = new Rarity ("SR", 3);
	public static readonly Rarity ULTRA_RARE = new Rarity ("UR", 4);
	public static readonly Rarity BOSS = new Rarity ("BOSS", 5);
	/// <summary>
	/// This array's order is the order GetAll returns and ValueOf searches, and GetAll hands out
	/// this same array on every call.
	/// </summary>
	private static readonly Rarity[] LIST = new Rarity[]{COMMON, UNCOMMON, RARE, SUPER_RARE, ULTRA_RARE, BOSS};
	
	
	/// <summary>
	/// Expects at least six decorators, indexed 0 to 5. Everything is hidden first, then each
	/// rarity turns on its own set: COMMON only changes the frame, UNCOMMON and RARE show pieces 0,
	/// 2, 3 and 5, and SUPER_RARE and ULTRA_RARE show all six plus a background. BOSS matches no
	/// branch, so it leaves every decorator and the background hidden and keeps the frame sprite as
	/// it was.
	/// </summary>
	public void WorkOnCardDetails (tk2dSprite[] frameDecorators, tk2dSprite frameSprite, tk2dSprite rarityBackground)
	{
		// A view shown last as ultra rare has its top piece moved up 14 units; it goes back first.
		if (frameDecorators [0].gameObject.activeSelf && frameDecorators [0].CurrentSprite != null && frameDecorators [0].CurrentSprite.name == "UR_UR")
			frameDecorators [0].gameObject.transform.localPosition -= new UnityEngine.Vector3 (0, 14, 0);

		// Hiding runs only after the shift is undone, because the undo tests activeSelf and would
		// be skipped once piece 0 is inactive.
		foreach (tk2dSprite frameDecorator in frameDecorators) {
			frameDecorator.gameObject.SetActive (false);
			
		}
		rarityBackground.gameObject.SetActive (false);

		if (this == Rarity.COMMON) {
			frameSprite.SetSprite ("Marco_C");
		}
		
		if (this == Rarity.UNCOMMON) {
			
			frameDecorators [0].SetSprite ("UC_BR");
			frameDecorators [0].gameObject.SetActive (true);
			frameDecorators [2].SetSprite ("UC_BR");
			frameDecorators [2].gameObject.SetActive (true);
			frameDecorators [3].SetSprite ("UC_BR");
			frameDecorators [3].gameObject.SetActive (true);
			frameDecorators [5].SetSprite ("UC_BR");
			frameDecorators [5].gameObject.SetActive (true);
			
			
			frameSprite.SetSprite ("Marco_UC");
			
		}
		
		if (this == Rarity.RARE) {
			
			frameDecorators [0].SetSprite ("R_BR");
			frameDecorators [0].gameObject.SetActive (true);
			frameDecorators [2].SetSprite ("R_BR");
			frameDecorators [2].gameObject.SetActive (true);
			frameDecorators [3].SetSprite ("R_BR");
			frameDecorators [3].gameObject.SetActive (true);
			frameDecorators [5].SetSprite ("R_BR");
			frameDecorators [5].gameObject.SetActive (true);
			
			frameSprite.SetSprite ("Marco_R");
			
		}
		
		if (this == Rarity.SUPER_RARE) {
			

			frameDecorators [0].SetSprite ("SR_BR");
			frameDecorators [0].gameObject.SetActive (true);
			frameDecorators [1].SetSprite ("SR_CR");
			frameDecorators [1].gameObject.SetActive (true);
			frameDecorators [2].SetSprite ("SR_BR");
			frameDecorators [2].gameObject.SetActive (true);
			frameDecorators [3].SetSprite ("SR_BR");
			frameDecorators [3].gameObject.SetActive (true);
			frameDecorators [4].SetSprite ("SR_CR");
			frameDecorators [4].gameObject.SetActive (true);
			frameDecorators [5].SetSprite ("SR_BR");
			frameDecorators [5].gameObject.SetActive (true);
			
			
			frameSprite.SetSprite ("Marco_SR");
			rarityBackground.gameObject.SetActive (true);
			rarityBackground.SetSprite ("Background_Super_Rare");
			
		}
		
		if (this == Rarity.ULTRA_RARE) {
			
			frameDecorators [0].SetSprite ("UR_UR");
			// The ultra rare top piece is unrotated and moved up 14 units from its place.
			frameDecorators [0].gameObject.transform.localRotation = UnityEngine.Quaternion.identity;
			frameDecorators [0].gameObject.transform.localPosition += new UnityEngine.Vector3 (0, 14, 0);
			
			frameDecorators [0].gameObject.SetActive (true);
			frameDecorators [1].SetSprite ("UR_CR");
			frameDecorators [1].gameObject.SetActive (true);
			frameDecorators [2].SetSprite ("UR_BR");
			frameDecorators [2].gameObject.SetActive (true);
			frameDecorators [3].SetSprite ("UR_BL");
			frameDecorators [3].gameObject.SetActive (true);
			frameDecorators [4].SetSprite ("UR_CL");
			frameDecorators [4].gameObject.SetActive (true);
			frameDecorators [5].SetSprite ("UR_UL");
			frameDecorators [5].gameObject.SetActive (true);
			
			frameSprite.SetSprite ("Marco_UR");
			rarityBackground.gameObject.SetActive (true);
			rarityBackground.SetSprite ("Background_Ultra_Rare");
			
		}
		
	}
	
	
	public override string ToString ()
	{
		return this.Id;
	}
	
	public int GetWeight ()
	{
		return _weight;
	}
	
	/// <summary>
	/// One more than the weight: COMMON gives 1 star, ULTRA_RARE 5 and BOSS 6.
	/// </summary>
	public int GetStarsCount ()
	{
		return this._weight + 1;
	}
	
	/// <summary>
	/// Higher weight sorts first: RARE.Compare(COMMON) is -1 because 2 &gt; 0, and
	/// COMMON.Compare(RARE) is 1. The same Id gives 0, and since each Id has its own weight, no
	/// other pair ties.
	/// </summary>
	public int Compare (Rarity other)
	{
		
		//if the rarity is BOSS it must be treated as equal always - this is so it can work on the battle engine
		if (other.Id == this.Id || other.Id == Rarity.BOSS.Id) {
			return 0;
		}
		
		return (this._weight > other._weight) ? -1 : 1;
	}
	
	public static Rarity[] GetAll ()
	{
		return LIST;
	}
	
	/// <summary>
	/// Matches the Id exactly and case-sensitively, so "sr" or an unknown string throws, with the
	/// value in brackets in the message.
	/// </summary>
	public static Rarity ValueOf (string s)
	{
		
		foreach (Rarity rarity in LIST) {
			if (s == rarity.Id) {
				return rarity;
			}
		}
		throw new Exception (string.Concat ("Invalid rarity: [", s, "]"));
	}	
}
