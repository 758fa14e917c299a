/*
 * Scrolls a row of text labels from right to left and reuses them as they leave the screen. Build
 * places the component at screen centre and creates a single prototype label in code. SetTexts
 * stores the texts and settings and enables movement. Update starts the UpdateTicker coroutine on
 * every fifth eligible frame. That coroutine shifts the row left, moves the first label to the end
 * once it is past the left edge, then calls CreateNeededLabels. CreateNeededLabels clones labels
 * and lays them end to end until the screen width is covered. Build must run before movement
 * starts, because the update reads the first label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalvoNo;
using UnityEngine;

public sealed class TickerComponent : AbstractComponent<TickerComponentData>
{
	#region Constants

	private const int SKIP_FRAMES_FOR_MOVE_TICKER = 5;

	#endregion

	#region Private fields

	/// <summary>
	/// Labels in screen order, left to right. Index 0 is the label checked for leaving the screen
	/// and also the prototype for clones.
	/// </summary>
	private readonly List<LabelComponent> _tickerLabels = new List<LabelComponent>(10);

	/// <summary>
	/// Offset into Data.Texts for the label at index 0. GetTextItem adds it to each label's index.
	/// </summary>
	private int _firstTextIndex;
	private float _screenMaxSizeX;
	private float _screenMinPosition;
	/// <summary>
	/// Cleared while an UpdateTicker coroutine runs and set again when it ends, so at most one
	/// update runs at a time.
	/// </summary>
	private bool _canMoveTicker;
	private int _updateCounter;

	#endregion

	#region Computed properties

	private bool HasItems { get { return Data.Texts.Count > 0; } }

	#endregion

	#region Private methods

	#region Logic related

	#region ApplyProperties

	public override void ApplyProperties()
	{
		// Apply labels sizes.
		if (Data.LabelsSize > 0)
		{
			foreach (var label in _tickerLabels)
			{
				ApplyPropertiesToOneLabel(label);
			}
		}

		// Convert text to uppercase.
		if (Data.UpperCase)
		{
			// Uppercasing writes back into Data.Texts, which is the same list passed to SetTexts,
			// so the caller's list changes too.
			for (int counter = 0; counter < Data.Texts.Count; ++counter)
			{
				Data.Texts[counter] = Data.Texts[counter].ToUpper();
			}
		}
	}

	#endregion

	#region Move ticker's logic

	private IEnumerator CreateNeededLabels()
	{
		var firstTickerLabel = _tickerLabels[0];

		var firstTickerLabelSizeX = firstTickerLabel.gameObject.GetBoundsRecursively().size.x;

		var firstTickerLabelMostLeftPosition = firstTickerLabel.transform.position.x - firstTickerLabelSizeX;

		var sizeX = 0f;
		var index = 0;

		// Loops until the laid-out width covers the screen. If the first label's left edge is
		// already past the left screen edge, that negative amount widens the target. Example: a
		// screen width of 1024 and a left edge at -100 give a target of 1124.
		while (sizeX < (_screenMaxSizeX - (firstTickerLabelMostLeftPosition < _screenMinPosition ? firstTickerLabelMostLeftPosition : 0)))
		{
			// If there is no enough components, clone it.
			if (index == _tickerLabels.Count)
			{
				var tickerLabelPrototype = _tickerLabels[0];

				var labelComponentHolder = tickerLabelPrototype.CloneComponentHolder();

				var labelComponent = labelComponentHolder.GetComponentInstance<LabelComponent>();

				labelComponentHolder.transform.parent = tickerLabelPrototype.transform.parent.parent;

				labelComponentHolder.name += index;

				labelComponentHolder.transform.localPosition = Vector3.zero.SetX(_screenMaxSizeX * 2);

				ApplyPropertiesToOneLabel(labelComponent);

				_tickerLabels.Add(labelComponent);
			}

			var tickerLabel = _tickerLabels[index];

			var textItem = GetTextItem(index);

			// Waits a frame only when the text changed, so the bounds read below reflect the new
			// text. Unchanged labels are measured at once.
			if (tickerLabel.Text != textItem)
			{
				tickerLabel.Text = textItem;

				// Wait for layout.
				yield return new WaitForEndOfFrame();
			}

			var tickerLabelSizeX = tickerLabel.gameObject.GetBoundsRecursively().size.x;

			sizeX += tickerLabelSizeX;

			// Holder positions are running totals of the widths. Example: widths 200 and 300 place
			// the first holder at x 200 and the second at 500.
			tickerLabel.transform.parent.localPosition = tickerLabel.transform.parent.localPosition.SetX(sizeX);

			++index;
		}

		// Move all other labels if needed.
		while (index < _tickerLabels.Count)
		{
			var tickerLabel = _tickerLabels[index];

			tickerLabel.transform.parent.localPosition = tickerLabel.transform.parent.localPosition.SetX(_screenMaxSizeX * 2);

			++index;
		}
	}

	private string GetTextItem(int index)
	{
		// Wraps around the text list. Example: with 3 texts and _firstTextIndex 2, label index 1
		// gives 3, which wraps to Texts[0]. The modulo needs a non-empty list, and Update starts
		// updates only when HasItems is true.
		index += _firstTextIndex;
		if (index >= Data.Texts.Count)
		{
			index %= Data.Texts.Count;
		}

		return Data.Texts[index];
	}

	private void MoveFirstLabelToLastPositionIfNoMoreVisible()
	{
		var firstLabel = _tickerLabels[0];

		var firstLabelSize = firstLabel.gameObject.GetBoundsRecursively().size.x;

		var firstLabelPosition = firstLabel.transform.position.x;

		// When the first label is left of the screen edge, it moves to the end of the list. The
		// whole ticker then shifts right by that label's width, so the other labels keep their
		// place on screen while the text offset advances by one.
		if (firstLabelPosition < _screenMinPosition)
		{
			// Change ticker text index.
			_firstTextIndex = _firstTextIndex == Data.Texts.Count ? 1 : _firstTextIndex + 1;

			_tickerLabels.RemoveAt(0);
			_tickerLabels.Insert(_tickerLabels.Count, firstLabel);

			gameObject.transform.position = gameObject.transform.position.SetX(gameObject.transform.position.x + firstLabelSize);
		}
	}

	private void MoveTicker()
	{
		// Velocity is subtracted once per update and is not scaled by frame time, so the speed
		// depends on the frame rate and on SKIP_FRAMES_FOR_MOVE_TICKER.
		gameObject.transform.position = new Vector3(gameObject.transform.position.x - Data.Velocity,
			gameObject.transform.position.y,
			gameObject.transform.position.z);
	}

	private IEnumerator UpdateTicker()
	{
		MoveTicker();

		MoveFirstLabelToLastPositionIfNoMoreVisible();

		yield return StartCoroutine(CreateNeededLabels());

		_canMoveTicker = true;
	}

	private void ApplyPropertiesToOneLabel(LabelComponent labelComponent)
	{
		labelComponent.Data.Anchor = TextAnchor.MiddleRight;
		labelComponent.Data.Scale = new Vector3(Data.LabelsSize, Data.LabelsSize, Data.LabelsSize);
		labelComponent.Data.FontName = Data.Font.FontName;
	}

	#endregion

	#endregion

	#region GUI related

	#region Build

	/// <summary>
	/// This component's works with only ONE label, and clones it to fill component. It moves label to left,
	/// and allign it depending on previous label size.
	/// </summary>
	public override void Build()
	{
		// Needs a main camera that has a tk2dCamera. The width used is that camera's native
		// resolution width, not the device screen width.
		var tkCamera = Camera.main.GetComponent<tk2dCamera>();
		_screenMinPosition = 0;
		_screenMaxSizeX = tkCamera.nativeResolutionWidth;

		// Set component to center of the screen.
		transform.position = transform.position.SetX(_screenMaxSizeX / 2);

		var emptyGameObject = new GameObject("TickerLabelComponentPrototype");
		emptyGameObject.transform.parent = transform;
		emptyGameObject.transform.localPosition = Vector3.zero.SetX(_screenMaxSizeX * 2);

		// The single prototype label is created in code and parked off-screen. CreateNeededLabels
		// clones it when more labels are needed.
		var componentHolder = ComponentHolder.CreateComponentAt<LabelComponent>(emptyGameObject);
		_tickerLabels.Add(componentHolder.GetComponentInstance<LabelComponent>());
	}

	#endregion

	#region Show in editor

	public override void ShowInEditor()
	{
	}

	#endregion

	#region Save Objects References

	public override void SaveObjectsReferences()
	{
		// This component doesn't have prefab yet.
	}

	#endregion

	#endregion

	#endregion

	#region Public methods

	public void SetTexts(List<string> items, float velocity, Fonts font, float labelsSize = 1, bool upperCase = true)
	{
		Data.Texts = items;
		Data.Velocity = velocity;
		Data.LabelsSize = labelsSize;
		Data.UpperCase = upperCase;
		Data.Font = font;

		ApplyProperties();

		// Enabling movement here means Build must already have run, since the next update reads
		// _tickerLabels[0].
		_canMoveTicker = true;
	}

	#endregion

	#region Unity callbacks

	private void Update()
	{
		if (_canMoveTicker && HasItems)
		{
			// The counter advances only while movement is allowed and texts exist. An update
			// starts on every fifth such frame.
			if (++_updateCounter % SKIP_FRAMES_FOR_MOVE_TICKER == 0)
			{
				_canMoveTicker = false;

				StartCoroutine(UpdateTicker());

				_updateCounter = 0;
			}
		}
	}

	#endregion
}
