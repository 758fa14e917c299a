/*
 * Extends the page scroller so the deck placeholder sits at the first data slot. FillTiles hides
 * the placeholder and records the fill start. ShouldShow reveals it when data index 0 comes up,
 * shifted one page width plus the screen's page offset to the right when the walk reached 0 coming
 * down from an index other than the fill start.
 */
using UnityEngine;

public class PopupPicCardScroll : ScreenScroll {
	public PopupPicCardScreen screenRef;
	public GameObject deckPH;

	private Vector3 _deckPHFirstPos;
	private int _startFill;
	protected override void Awake ()
	{
		_deckPHFirstPos = deckPH.transform.localPosition;
		base.Awake ();
	}

	protected override void FillTiles (int dataIndex)
	{
		_startFill = dataIndex - 1;
		deckPH.SetActive (false);
		base.FillTiles (dataIndex);
	}

	protected override bool ShouldShow (Group<object>[] fillData, ref int dataIndex)
	{
		int prevDataIndex = dataIndex;
		bool shouldShow = base.ShouldShow (fillData, ref dataIndex);
		if (!deckPH.activeSelf && dataIndex == 0) {
			deckPH.SetActive (true);
			Vector3 pos = _deckPHFirstPos;
			if (prevDataIndex != _startFill && prevDataIndex > dataIndex) {
				pos.x += _tileDistances.x * amountPerPage + screenRef.nextPageOffset.x;
			}
			deckPH.transform.localPosition = pos;
		}
		return shouldShow;
	}
}
