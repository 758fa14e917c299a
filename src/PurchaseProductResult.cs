/*
 * Wraps a purchase reply: it counts as a summon when SummmonedCards is non-empty, and as purchased
 * from "pur", with a missing value read as false.
 */
using System.Collections.Generic;
using Net;

public sealed class PurchaseProductResult : ObjectVar
{
    public PurchaseProductResult(ObjectVar other) : base(other)
    {
    }

    public readonly List<UserCard> SummmonedCards = new List<UserCard>();

	public bool IsSummon
	{
		get
		{
			return SummmonedCards.Count > 0;
		}
	}

	public bool ProductWasPurchased
	{
		get
		{
			return getBooleanNullIsFalse("pur");
		}
	}
}
