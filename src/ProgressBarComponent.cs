/*
 * Sizes and fills a horizontal bar from ProgressBarComponentData. ApplyProperties stretches the
 * front and back border sprites to verticalSize and sets the filler width from currentFillValue
 * over totalFillValue. It then centres the in-bar label over the front border and picks the icon
 * and filler sprites by Mode. SaveObjectsReferences must run first, because ApplyProperties reads
 * every field it fills. The two level labels are looked up only in LEVEL mode, so the LEVEL branch
 * relies on Mode being the same at both calls.
 */
using UnityEngine;
using DorviLor;
using RalvoNo;

public sealed class ProgressBarComponent :
	AbstractComponentFromPrefab <ProgressBarComponentData>
{
	private tk2dSlicedSprite borderBackSprite;
	private tk2dSlicedSprite borderFrontSprite;
	private tk2dSlicedSprite fillerSprite;
	private tk2dSprite iconSprite;
	private LabelComponent inBarLabel;

	private LabelComponent levelNumberLabel;
	private LabelComponent levelWordLabel;

	public override string PrefabPath {
		get {
			return "Prefabs/Components/ProgressBarComponent";
		}
	}

	public override void ApplyProperties ()
	{
		Vector2 dimensions;

		dimensions = borderFrontSprite.dimensions;
		dimensions.x = Data.verticalSize;
		borderFrontSprite.dimensions = dimensions;

		dimensions = borderBackSprite.dimensions;
		// The back border stays two units narrower than the front one: a verticalSize of 300 gives
		// a front of 300 and a back of 298.
		dimensions.x = Data.verticalSize - 2;
		borderBackSprite.dimensions = dimensions;

		//	Recalculate the sprite of the filler
		ReCalculateFiller ();
		//	Set the position of the label (which is always on centrer of sprite)
		//		also, set the text
		float initialXPosition = borderFrontSprite.transform.position.x;
		float spriteXSize = borderFrontSprite.dimensions.x;
		// The midpoint is taken as the front border's x plus half its width, so x 10 and width 300
		// give 160.
		float middlePointX = initialXPosition + spriteXSize / 2;

		inBarLabel.Text = Data.InBarText;

		Vector3 labelPosition = inBarLabel.transform.position;
		labelPosition.x = middlePointX;
		inBarLabel.transform.position = labelPosition;

		// The icon is turned back on at every call, so a bar that leaves LEVEL mode shows it
		// again; the LEVEL branch below hides it.
		iconSprite.gameObject.SetActive (true);

		if (Data.Mode == ProgressBarMode.LEVEL) {
			levelNumberLabel.Text = Data.LevelWhenLevelMode;
			levelWordLabel.Text = "LV";
			iconSprite.gameObject.SetActive (false);

			fillerSprite.SetSprite ("Barra_XP");
		} else if (Data.Mode == ProgressBarMode.ENERGY) {
			iconSprite.SetSprite ("Icono_Energia");
		} else if (Data.Mode == ProgressBarMode.HARDCASH) {
			Vector3 scale = iconSprite.scale;
			iconSprite.SetSprite ("Diamante");
			scale.x = 1.4f;
			scale.y = 1.4f;
			iconSprite.scale = scale;
		} else if (Data.Mode == ProgressBarMode.SOFTCASH) {
			iconSprite.SetSprite ("Coin");
			Vector3 scale = iconSprite.scale;
			scale.x = 0.9f;
			scale.y = 0.9f;
			iconSprite.scale = scale;
		}

		inBarLabel.Data.LabelMaxLengthFitStrategy = LabelMaxSizeFitStrategy.WordCut;
		// The label's length limit follows the back border minus 25, so a back width of 298 allows
		// 273, and words are cut to fit.
		inBarLabel.Data.MaxLength = (int)(borderBackSprite.dimensions.x - 25f);
		// The same text is assigned again after MaxLength and the fit strategy change, so it goes
		// through the label's text setter under the new settings.
		inBarLabel.Text = inBarLabel.Text;
	}

	public override void SaveObjectsReferences ()
	{
		fillerSprite = ComponentGameObject.transform.FindChild ("filler").GetComponent<tk2dSlicedSprite> ();
		borderBackSprite = ComponentGameObject.transform.FindChild ("borderBack").GetComponent<tk2dSlicedSprite> ();
		borderFrontSprite = ComponentGameObject.transform.FindChild ("borderFront").GetComponent<tk2dSlicedSprite> ();
		iconSprite = ComponentGameObject.transform.FindChild ("iconSprite").GetComponent<tk2dSprite> ();
		inBarLabel = Find<LabelComponent> ("progressLabel", ComponentGameObject);

		// Outside LEVEL mode the level labels stay null, and ApplyProperties only touches them in
		// its LEVEL branch.
		if (Data.Mode == ProgressBarMode.LEVEL) {
			levelNumberLabel = Find<LabelComponent> ("levelNumberLabel", ComponentGameObject);
			levelWordLabel = Find<LabelComponent> ("levelWordLabel", ComponentGameObject);
		}
	}

	public override void ShowInEditor ()
	{
	}

	/// <summary>
	/// The filler width is (verticalSize - 14) times the fill ratio. Ratios from 0.98 up to just
	/// under 1 become 0.97, and ratios above 1 become 1. Any positive fill is widened to at least
	/// 10, and a zero or negative fill gives 0. For example, 50 of 100 with verticalSize 300 gives
	/// 286 × 0.5 = 143.
	/// </summary>
	private void ReCalculateFiller ()
	{
		// This is float division. A totalFillValue of 0 gives infinity for a positive current
		// value, which is clamped to 1 below. With a zero current value it gives NaN, which fails
		// the > 0 test and leaves the width at 0.
		float fillingAmount = (float)Data.currentFillValue / (float)Data.totalFillValue;
		int borderWidth = 0;
		if (fillingAmount > 0) {
			float totalWidthKind = 0;
			float margenesValue = -14;
			totalWidthKind = Data.verticalSize + margenesValue;

			// Near-full ratios are held at 0.97, so only a ratio of exactly 1 or more draws the
			// full width: 99 of 100 on 286 gives 277 instead of 283.
			if (fillingAmount >= 0.98f && fillingAmount < 1f) {
				fillingAmount = 0.97f;
			}

			if (fillingAmount > 1f) {
				fillingAmount = 1f;
			}

			borderWidth = (int)(totalWidthKind * fillingAmount);
			// The minimum visible width is 10: 1 of 100 on 286 gives 2, which is raised to 10.
			if (borderWidth < 10) {
				borderWidth = 10;
			}
		}

		Vector2 dimensions = fillerSprite.dimensions;
		dimensions.x = borderWidth;
		fillerSprite.dimensions = dimensions;
	}
}
