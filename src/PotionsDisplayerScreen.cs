/*
 * Abstract base for screens listing every catalog potion in a paged scroll. The scroll's data is
 * built from the potion catalog joined with the user's potion inventory. Each tile is wired to the
 * screen's select and details handlers, and subclasses decide what those clicks do. Refresh
 * rebuilds the data and redraws the tiles.
 */
using DorviLor;
using UnityEngine;
using System;

public abstract class PotionsDisplayerScreen<StateData> : ScreenWithScrollTiles<StateData, PotionTile, PotionDisplayerInfo>
{
	public PotionsDisplayerScroll scroll;

    protected override PageScrollable<PotionTile, PotionDisplayerInfo> GetScroll() 
	{
		return scroll;
	}

	protected override PotionDisplayerInfo[] GetFillData()
	{
		return GetPotionsList();
	}

	protected virtual PotionDisplayerInfo[] GetPotionsList()
	{
        // Produces one entry per catalog potion, in catalog order. The amount comes from the
        // inventory by potion Id and is 0 when the Id is absent, so a potion with no inventory
        // entry still appears with 0.
        var data = loc.Potions.GetAll();

        var userInventory = loc.UserInfo.GetArticlesWithType(ArticleTypes.POTION);

        PotionDisplayerInfo[] potionsInfo = new PotionDisplayerInfo[data.Count];
        for (int i = 0; i < data.Count; i++)
        {
            var p = data[i];
            int amount;
            if (!userInventory.TryGetValue(p.Id, out amount))
            {
                amount = 0;
            }
            potionsInfo[i] = new PotionDisplayerInfo(p, amount);
        }

        return potionsInfo;
	}

	protected int GetPotionIndex(Potion data)
	{
		return loc.Potions.GetAll().IndexOf (data);
	}

    protected override void InitTile(PotionTile tile, int row, int col)
    {
        tile.textureManager = textureManager;
		tile.onSelectClicked = PotionSelectClicked;
		tile.onDetailsClicked = PotionDetailsClicked;
    }

    protected override void FillTile(PotionTile tile, PotionDisplayerInfo data)
    {
        tile.Fill(data, false, false);
    }

    protected override void ClearTile(PotionTile tile)
    {
        // Tiles left without data are also deactivated, not just cleared.
        tile.Clear();
        tile.gameObject.SetActive(false);
    }

	protected abstract void PotionSelectClicked (PotionDisplayerInfo potion);
	protected abstract void PotionDetailsClicked (PotionDisplayerInfo potion);

	protected virtual void DetailsCallUpdate()
	{
		Refresh ();
	}

	protected void Refresh()
	{
		UpdateFillData ();
		scroll.RefreshTiles(false);
	}
}

public class PotionDisplayerInfo
{
    public Potion data;
    public int amount;

    public PotionDisplayerInfo(Potion data, int amount)
    {
        this.data = data;
        this.amount = amount;
    }
}
