/*
 * Parses a gacha result object into four reward lists by the "_t" tag of each item: cards, potion
 * groups, coin amounts and crown amounts. Items with any other tag are ignored. The lists are
 * filled once in the constructor, and ToString prints them back.
 */
using System.Collections.Generic;
using System.Text;
using Net;
using UnityEngine;

public class GashaResutlData {
	public readonly List<Card> cards = new List<Card>();
	public readonly List<List<Potion>> potions = new List<List<Potion>>();
	public readonly List<int> coins = new List<int>();
	public readonly List<int> crowns = new List<int>();

	public GashaResutlData(SharedObject other) {
		foreach (ObjectVar ov in other.Items) {
			string type = ov.getString("_t");

			switch (type) {
				case "gc":
					string cardId = ov.getString("id");
					cards.Add(ModelLocator.instance.Cards.Get(cardId));
					Debug.Log("CARD OBTAINED THROUGH GASHA [" + cardId + "]");
					break;
				// Each "gpot" item becomes its own inner list holding qty results of the same
				// potion lookup. For example, id "p1" with qty 3 adds [p1, p1, p1], and qty 0
				// still adds an empty list.
				case "gpot":
					int qty = ov.getNotNullInteger("qty");
					List<Potion> potions = new List<Potion>();

					for (int i = 0; i < qty; i++) {
						string potionId = ov.getString("id");
						potions.Add(ModelLocator.instance.Potions.Get(potionId));
						Debug.Log("POTION OBTAINED THROUGH GASHA [" + potionId + "]");
					}

					// The local list shadows the field of the same name, so "this." is needed to
					// reach the field.
					this.potions.Add(potions);
					break;
				case "gcn":
					int coinsQty = ov.getNotNullInteger("qty");
					coins.Add(coinsQty);
					Debug.Log("COINS OBTAINED THROUGH GASHA [" + coinsQty + "]");
					break;
				case "gcw":
					int crownsQty = ov.getNotNullInteger("qty");
					crowns.Add(crownsQty);
					Debug.Log("CROWNS OBTAINED THROUGH GASHA [" + crownsQty + "]");
					break;
			}
		}
	}

	public override string ToString() {
		StringBuilder sb = new StringBuilder(100);

		sb.Append("GashaResutlData ").Append("Cards [\n");

		foreach (Card card in cards) {
			sb.Append(card.Id).Append("\n");
		}

		sb.Append("] Potions [\n");

		// Potion groups are flattened here, one id per line.
		foreach (List<Potion> potionList in potions) {
			foreach (Potion potion in potionList) {
				sb.Append(potion.Id).Append("\n");
			}
		}

		sb.Append("] Coins [\n");

		foreach (int aCoins in coins) {
			sb.Append(aCoins).Append("\n");
		}

		sb.Append("] Crowns [\n");

		foreach (int aCrowns in crowns) {
			sb.Append(aCrowns).Append("\n");
		}

		sb.Append("]");

		return sb.ToString();
	}
}
