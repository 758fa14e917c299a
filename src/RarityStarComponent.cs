/*
 * Draws Rarity stars in a row by cloning the single star sprite under the component. Clones are
 * spaced by the star's width plus Separation, and the row can be centred by moving the parent.
 * Setting Rarity or calling ApplyProperties destroys the old clones and rebuilds them, so
 * SaveObjectsReferences must have run first.
 */
using UnityEngine;
using System.Collections.Generic;
using RalvoNo;

public class RarityStarComponent :
	AbstractComponentFromPrefab <RarityStarComponentData>
{
	private tk2dSprite _raritySprite;

	public override string PrefabPath {
		get {
			return "Prefabs/Components/RarityStarComponent";
		}
	}

	public int Rarity {
		get {
			return Data.Rarity;
		}
		set {
			Data.Rarity = value;
			SetStarSprites ();
		}
	}

	/// <summary>
	/// Holds only the clones from the last rebuild; the original sprite is not in it and is never
	/// destroyed here.
	/// </summary>
	private List <GameObject> _starClones = new List<GameObject> ();

	public override void ApplyProperties ()
	{
		SetStarSprites ();
	}

	public override void SaveObjectsReferences ()
	{
		_raritySprite = ComponentGameObject.GetComponentInChildren <tk2dSprite> ();
	}

	public override void ShowInEditor ()
	{
	}

	private void SetStarSprites ()
	{
		float starWidth = GameObjectUtils.GetBoundsRecursively (_raritySprite.gameObject).size.x;
		var localScale = _raritySprite.transform.localScale;
		//	Clones stars
		_starClones.ForEach (c => GameObjectUtils.Destroy (c));
		_starClones.Clear ();
		// The loop starts at 1 because the original sprite is the first star: Rarity 3 makes two
		// clones, and Rarity 1 or less makes none.
		for (int i = 1; i < Data.Rarity; i++) {
			var newClone = (GameObject)GameObject.Instantiate (_raritySprite.gameObject);
			newClone.transform.parent = _raritySprite.transform.parent;
			// Clone i is placed i × (width + Separation) right of the original, so width 1 and
			// Separation 0.2 put the third star at 2.4.
			newClone.transform.position = _raritySprite.transform.position +
			new Vector3 ((starWidth + Data.Separation) *
				i, 0, 0);
			newClone.transform.localScale = localScale;

			_starClones.Add (newClone);
		}

		// The parent is reset before centring, so repeated rebuilds do not add up offsets.
		_raritySprite.transform.parent.transform.localPosition = Vector3.zero;

		//	Translate to center
		if (Data.Centred) {
			// Shifts the row left by half its span: 3 stars of width 1 with Separation 0.2 span
			// 3.4, so the parent moves to -1.7.
			_raritySprite.transform.parent.transform.localPosition -= new Vector3 ((starWidth * Data.Rarity + Data.Separation * (Data.Rarity - 1)) / 2, 0, 0);
		}
	}
}
