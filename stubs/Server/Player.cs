// Stand-in for the game server's player store: the one player's state, kept as the game's own SharedObject.
using System;
using System.Collections.Generic;
using Net;

namespace GameServer
{
	/// <summary>
	/// The root record holds the player's "usr*" fields, which every snapshot carries, and the
	/// server's own "srv*" fields. The items are the player's inventory as the snapshot carries it
	/// ("usrc" cards, "usrdc" team slots, "usrul"/"usrwl" unlocked and won locations, "usrtut" finished
	/// tutorials, "usrar" articles, "usraco" achievements) and the server's own records ("inbox"
	/// messages, "game" battles in progress, "mcm" challenges, "adl" battle logs).
	/// </summary>
	public class Player
	{
		public const int CARDS_LIMIT = 50;

		public readonly SharedObject State;

		public Player(SharedObject state)
		{
			State = state;
		}

		public ObjectVar U { get { return State.ObjectVar; } }

		public static Player New(GameData data)
		{
			var player = new Player(new SharedObject());
			player.U.set(data.NewPlayer);
			player.U.set("usrid", Guid.NewGuid().ToString("N"));
			player.U.set("usrt", Guid.NewGuid().ToString("N"));
			player.U.set("usrrgt", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
			foreach (ObjectVar item in data.NewPlayerItems)
				player.State.addItem(Copy(item));
			foreach (ObjectVar message in data.Inbox)
				player.State.addItem(Copy(message, "inbox"));
			return player;
		}

		public static ObjectVar Copy(ObjectVar record, string tag = null)
		{
			var copy = new ObjectVar();
			copy.set(record);
			if (tag != null)
				copy.set("_t", tag);
			return copy;
		}

		public List<ObjectVar> Items(string tag)
		{
			return State.Items.FindAll(i => i.getString("_t") == tag);
		}

		public ObjectVar Item(string tag, string key, string value)
		{
			return State.Items.Find(i => i.getString("_t") == tag && i.getString(key) == value);
		}

		public ObjectVar AddItem(string tag, string key, string value)
		{
			var item = new ObjectVar();
			item.set("_t", tag);
			item.set(key, value);
			State.addItem(item);
			return item;
		}

		public int Int(string key)
		{
			return U.getIntegerNullIsZero(key);
		}

		public void Add(string key, int delta)
		{
			U.set(key, Int(key) + delta);
		}

		public string NextId(string prefix)
		{
			Add("srvseq", 1);
			return prefix + Int("srvseq");
		}

		public int Article(string articleId)
		{
			ObjectVar article = Item("usrar", "ai", articleId);
			return article == null ? 0 : article.getIntegerNullIsZero("aq");
		}

		public void AddArticle(string articleId, int delta)
		{
			ObjectVar article = Item("usrar", "ai", articleId) ?? AddItem("usrar", "ai", articleId);
			article.set("aq", article.getIntegerNullIsZero("aq") + delta);
		}

		public ObjectVar Card(string userCardId)
		{
			ObjectVar card = Item("usrc", "_i", userCardId);
			if (card == null)
				throw new ServiceError("the player has no card [" + userCardId + "]");
			return card;
		}

		public ObjectVar AddCard(GameData data, string cardId, int level)
		{
			ObjectVar card = data.NewUserCard("usrc", NextId(""), cardId, level);
			State.addItem(card);
			return card;
		}

		public bool InDeck(string userCardId)
		{
			return Item("usrdc", "dc", userCardId) != null;
		}

		/// <summary>
		/// The team in slot order, from position 0.
		/// </summary>
		public void SetDeck(IList<string> userCardIds)
		{
			Items("usrdc").ForEach(State.removeItem);
			for (int pos = 0; pos < userCardIds.Count; pos++)
				AddItem("usrdc", "dc", userCardIds[pos]).set("pos", pos);
		}

		public bool HasTutorial(string group)
		{
			return Item("usrtut", "tut", group) != null;
		}

		public void AddTutorial(string group)
		{
			if (!HasTutorial(group))
				AddItem("usrtut", "tut", group);
		}

		/// <summary>
		/// Pays coins and crowns, or refuses when either is short.
		/// </summary>
		public void Pay(int coins, int crowns)
		{
			if (Int("usrsc") < coins)
				throw new ServiceError("not enough coins");
			if (Int("usrhc") < crowns)
				throw new ServiceError("not enough crowns");
			Add("usrsc", -coins);
			Add("usrhc", -crowns);
		}

		/// <summary>
		/// Gives a reward written as the game's Reward reads it: "type;id;quantity".
		/// </summary>
		public void Give(GameData data, string reward)
		{
			string[] parts = reward.Split(';');
			int quantity = int.Parse(parts[2]);
			switch (parts[0])
			{
				case "SoftCash": Add("usrsc", quantity); break;
				case "HardCash": Add("usrhc", quantity); break;
				case "Potion": AddArticle("0_" + parts[1], quantity); break;
				case "Card":
					for (int i = 0; i < quantity && Items("usrc").Count < CARDS_LIMIT; i++)
						AddCard(data, parts[1].Split('_')[0], 1);
					break;
			}
		}

		/// <summary>
		/// Energy comes back one unit each period up to the maximum; returns the millis left to the next
		/// unit (a whole period when the energy is full).
		/// </summary>
		public long Regen(long now, long period)
		{
			int energy = Int("usregy"), max = Int("usrmey");
			long since = U.getLongNullIsZero("srvegyat");
			if (energy < max && now - since >= period)
			{
				long units = (now - since) / period;
				energy = (int)Math.Min(max, energy + units);
				U.set("usregy", energy);
				since += units * period;
			}
			if (energy >= max)
				since = now;
			U.set("srvegyat", since);
			return period - (now - since);
		}
	}
}
