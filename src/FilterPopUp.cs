/*
 * Lets the player narrow and order a list of user cards before it goes back to a caller. The
 * caller passes a FilterPopUpData, and ReadingParameters copies its callback and card list into
 * the state. Opening ticks the rarity and region boxes, and the stat boxes act as one radio group.
 * On OK, FilterCards keeps the cards the ticked boxes allow, the first ticked stat picks a
 * descending sort, the result goes to the callback and the popup closes.
 */
using System.Collections.Generic;
using Data.Local.Controllers;
using System;
using System.Linq;

/// <inheritdoc />
public class FilterPopUpScreen : ScreenFadeable<FilterPopUpState>
{
	public DorviLor.Checkbox btnBasicCollection = null;
	public DorviLor.Checkbox btnComun = null;
	public DorviLor.Checkbox btnInfrecuentes = null;
	public DorviLor.Checkbox btnRara = null;
	public DorviLor.Checkbox btnAxenrad = null;
	public DorviLor.Checkbox btnLythandell = null;
	public DorviLor.Checkbox btnIsenrok = null;
	public DorviLor.Checkbox btnAlNihil = null;
	public DorviLor.Checkbox btnGreatEmpire = null;
	public DorviLor.Checkbox btnShowRest = null;
	public DorviLor.Checkbox btnAtt = null;
	public DorviLor.Checkbox btnDef = null;
	public DorviLor.Checkbox btnHp = null;
	public DorviLor.Checkbox btnSpd = null;
	public DorviLor.Checkbox btnDmg = null;
	public DorviLor.Checkbox btnPow = null;

	public DorviLor.Checkbox[] radioBtns = null;

	public DorviLor.Button btnOk = null;
	/// <summary>
	/// Scrollable panel with the list of the cards
	/// </summary>
    public DorviLor.ScrollablePanel scroll = null;

    protected override FilterPopUpState GetNewStateData()
    {
        return new FilterPopUpState();
    }

    protected override void ReadingParameters(object parameters)
    {
        base.ReadingParameters(parameters);

        // The cast throws unless the caller passes a FilterPopUpData; the list and callback are
        // stored by reference, so the state shares the caller's list.
        FilterPopUpData filterPopUpData = (FilterPopUpData)parameters;
        stateData.returnList = filterPopUpData.returnList;
        stateData.userCards = filterPopUpData.userCards;
    }

	public override void Reset(){}

    public override void SetInteractivity(bool enabled)
    {
        base.SetInteractivity(enabled);
        // Scrolling is switched along with the buttons, so the card list cannot be dragged while
        // the screen is not interactive.
        scroll.enableScroll = enabled;
    }

	protected override void Opening()
	{
		base.Opening();

		// Every rarity and region box starts ticked on each opening, so by default FilterCards
		// drops no card for its rarity or region; the basic collection box and the stat boxes keep
		// their previous state.
		btnComun.isChecked = true;
		btnInfrecuentes.isChecked = true;
		btnRara.isChecked = true;
		btnAxenrad.isChecked = true;
		btnGreatEmpire.isChecked = true;
		btnLythandell.isChecked = true;
		btnIsenrok.isChecked = true;
		btnAlNihil.isChecked = true;
	}

	/// <summary>
	/// Ticks only the given box and unticks every other one in radioBtns; a box missing from that
	/// array leaves the whole group unticked.
	/// </summary>
	private void RadioButton(DorviLor.Checkbox checkBox)
	{
		foreach (DorviLor.Checkbox btn in radioBtns)
		{
			if (btn == checkBox)
			{
				btn.isChecked = true;
			}
			else
			{
				btn.isChecked = false;
			}
		}
	}

	protected override void RegisterButtons()
	{
		base.RegisterButtons();

		RegisterButton(btnOk, OkAction);
		RegisterButton(btnBasicCollection, BasicCollection);
		RegisterButton(btnComun, Comun);
		RegisterButton(btnInfrecuentes, Infrecuentes);
		RegisterButton(btnRara, Rara);
		RegisterButton(btnAxenrad, Axenrad);
		RegisterButton(btnLythandell, Lythandell);
		RegisterButton(btnIsenrok, Isenrok);
		RegisterButton(btnAlNihil, AlNihil);
		RegisterButton(btnGreatEmpire, GreatEmpire);
		RegisterButton(btnShowRest, ShowRest);
		RegisterButton(btnAtt, Att);
		RegisterButton(btnDef, Def);
		RegisterButton(btnHp, Hp);
		RegisterButton(btnDmg, Dmg);
		RegisterButton(btnPow, Pow);
		RegisterButton(btnSpd, Spd);
	}

	private void Att()
	{
		RadioButton(btnAtt);
	}

	private void Def()
	{
		RadioButton(btnDef);
	}

	private void Hp()
	{
		RadioButton(btnHp);
	}

	private void Dmg()
	{
		RadioButton(btnDmg);
	}

	private void Pow()
	{
		RadioButton(btnPow);
	}

	private void Spd()
	{
		RadioButton(btnSpd);
	}

	private void BasicCollection()
	{
		
	}
	private void Comun()
	{
		
	}
	private void Infrecuentes()
	{
		
	}
	private void Rara()
	{
		
	}
	private void Axenrad()
	{
		
	}
	private void Lythandell()
	{
		
	}
	private void Isenrok()
	{
		
	}
	private void AlNihil()
	{
		
	}
	private void GreatEmpire()
	{
		
	}
	private void ShowRest()
	{
		
	}

	private void OkAction()
	{
		List<UserCard> cards = FilterCards();

		// Only the first ticked stat in this order (attack, defense, hit points, damage, power) is
		// applied; with none ticked the cards keep the order of stateData.userCards.
		if (btnAtt.isChecked)
		{
			cards.Sort(compareAttack);
		}
		else if (btnDef.isChecked)
		{
			cards.Sort(compareDefense);
		}
		else if (btnHp.isChecked)
		{
			cards.Sort(compareHitPoints);
		}
		else if (btnDmg.isChecked)
		{
			cards.Sort(compareDamage);
		}
		else if (btnPow.isChecked)
		{
			cards.Sort(comparePowerGain);
		} 

        // The callback receives the new list built by FilterCards, not stateData.userCards itself.
        if (stateData.returnList != null) 
		{
            stateData.returnList(cards);
		}

		Close();
	}

	private List<UserCard> FilterCards()
	{
		List<UserCard> userCards = new List<UserCard>();

		foreach (UserCard card in stateData.userCards)
		{
			var tmp_card = card.Card;
			Rarity cardRarity = tmp_card.Rarity;
            string cardRegion = tmp_card.RegionBackground;

			//basic cards
			if (btnBasicCollection.isChecked && !tmp_card.CollectionIds.Contains("0"))
			{
				// With the basic collection box ticked, a card is kept only if its CollectionIds
				// contains "0".
				continue;
			}

			//check rarity
			if (Rarity.COMMON.Equals(cardRarity))
			{
				// A card whose rarity matches none of the three checks passes this stage whatever
				// the boxes say.
				if (!btnComun.isChecked) continue;
			}

			if (Rarity.UNCOMMON.Equals(cardRarity))
			{
				if (!btnInfrecuentes.isChecked) continue;
			}

			if (Rarity.RARE.Equals(cardRarity))
			{
				if (!btnRara.isChecked) continue;
			}

			//cards by region
			if (cardRegion == "0")
			{
				// Region is compared as a string; a card whose RegionBackground is not one of "0"
				// to "4" is kept whatever the region boxes say.
				if (!btnGreatEmpire.isChecked) continue;
			}

			if (cardRegion == "1")
			{
				if (!btnAlNihil.isChecked) continue;
			}

			if (cardRegion == "2")
			{
				if (!btnLythandell.isChecked) continue;
			}

			if (cardRegion == "3")
			{
				if (!btnAxenrad.isChecked) continue;
			}

			if (cardRegion == "4")
			{
				if (!btnIsenrok.isChecked) continue;
			}

			// Reached only when no check above skipped the card, so kept cards stay in their input
			// order.
			userCards.Add(card);

		}

		return userCards;
	}

	/// <summary>
	/// Arguments are reversed so List.Sort puts higher values first: attacks 3 and 7 sort as 7, 3.
	/// All five comparers follow this pattern.
	/// </summary>
	private static int compareAttack(UserCard card1, UserCard card2)
    {
		return card2.Attack.CompareTo(card1.Attack);
	}
	private static int compareDamage(UserCard card1, UserCard card2)
	{
		return card2.Damage.CompareTo(card1.Damage);
	}
	private static int comparePowerGain(UserCard card1, UserCard card2)
	{
		return card2.Power.CompareTo(card1.Power);
	}
	private static int compareHitPoints(UserCard card1, UserCard card2)
	{
		return card2.HitPoints.CompareTo(card1.HitPoints);
	}
	private static int compareDefense(UserCard card1, UserCard card2)
	{
		return card2.Defense.CompareTo(card1.Defense);
	}
}
/// <summary>
/// Data of the filter popup
/// </summary>
public class FilterPopUpData
{
	public Action<List<UserCard>> returnList;
	public List<UserCard> userCards = new List<UserCard>();

}
/// <summary>
/// Filter pop up state.
/// </summary>
public class FilterPopUpState
{
    public Action<List<UserCard>> returnList;
	public List<UserCard> userCards = new List<UserCard>();
}
