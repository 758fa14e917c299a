/*
 * Tip page tile: Fill records the page index and page count, then shows only the section whose
 * array index equals the page. The tile texts receive a 1-based page number, the page count and
 * fixed element labels.
 */
using DorviLor;
using System.Collections.Generic;
using UnityEngine;

public class TilePopupTipsScreen : TileBase<TileTipsScreenState>
{
	public GameObject[] sections;

	private int _sectionId;
	private int _totalPages;

	public override void Reset()
	{
	}

	protected override void RegisterButtons()
	{
		base.RegisterButtons();
	}

	protected override TileTipsScreenState GetNewStateData ()
	{
		return new TileTipsScreenState ();
	}

    public void Fill(TileTipsScreenData data)
    {
        _sectionId = data.sectionId;
        _totalPages = data.totalPages;

        SetSectionById(data.sectionId);
    }

	private void SetSectionById(int id)
	{
        SetSectionActive(id);
	}

	private void SetSectionActive(int id)
	{

        // An id outside the sections array leaves every section hidden.
        for (int i = 0; i < sections.Length; i++)
        {
            sections[i].SetActive(id == i);
        }

	}

	public override void Clear()
	{
        for (int i = 0; i < sections.Length; i++)
        {
            sections[i].SetActive(false);
        }
	}

    protected override void FillDynamicTextsParameters(Dictionary<string, object> target)
    {
        base.FillDynamicTextsParameters(target);

        // Page numbers shown are 1-based: sectionId 0 displays as page 1.
        target["page"] = _sectionId+1;
        target["totalPages"] = _totalPages;
        target["fire"] = "FIRE";
        target["water"] = "WATER";
        // The earth key carries the label LIFE; the other keys carry their own names in capitals.
        target["earth"] = "LIFE";
        target["electro"] = "ELECTRO";
        target["void"] = "VOID";
        target["ether"] = "ETHER";
    }
}

public class TileTipsScreenData
{
    public int sectionId;
    public int totalPages;
}
public class TileTipsScreenState
{
	public int sectionId;
    public int totalPages;
}
