// Stand-in for the game server's data store: reads the game data file and builds the blob the game downloads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;
using Net;

namespace GameServer
{
	/// <summary>
	/// The data file (Resources/GameData/gamedata.json) holds "records", the game data served in order
	/// as the items of one SharedObject, and "server", what only the server reads: the oldest build
	/// version that is current ("version"; older builds are told to update), the new player's fields
	/// and items, the inbox gifts, the daily reward week and the other players. Some records carry keys
	/// the game does not read, the server's rules: "rws" the rewards of a location, "ens" the enemies of
	/// a wave ("cardId:level|..."), "pcs"/"pcq" the card pool and size of a booster, "ppi"/"ppq" the
	/// potion and quantity of a potion product, and the special moves' targets ("tg_0", "f_0" ...) that
	/// the server copies onto each card of that move.
	/// </summary>
	public class GameData
	{
		private static readonly Regex TARGET_KEY = new Regex(@"^(tg|at|f|dir|st|tf|aet|ip|tam)_\d+$");

		private readonly Dictionary<string, ObjectVar> _byTagAndId = new Dictionary<string, ObjectVar>();
		public readonly List<ObjectVar> Records = new List<ObjectVar>();
		public readonly Dictionary<string, string> Texts = new Dictionary<string, string>();
		public byte[] Blob { get; private set; }
		public string Version { get; private set; }
		/// <summary>The oldest build version that is current; a login from an older one is told to update.</summary>
		public string MinimumBuildVersion { get; set; }
		public readonly ObjectVar NewPlayer;
		public readonly ObjectVar DailyRewards;
		public readonly List<ObjectVar> NewPlayerItems;
		public readonly List<ObjectVar> Inbox;
		public readonly List<ObjectVar> Players;

		public GameData(string path)
		{
			byte[] bytes = File.ReadAllBytes(path);
			Version = Convert.ToHexString(SHA1.HashData(bytes)).Substring(0, 12).ToLowerInvariant();
			using (JsonDocument doc = JsonDocument.Parse(bytes))
			{
				var blob = new SharedObject();
				foreach (JsonElement element in doc.RootElement.GetProperty("records").EnumerateArray())
				{
					ObjectVar record = ToObjectVar(element);
					Records.Add(record);
					blob.addItem(record);
					Index(record);
				}
				Blob = blob.serialize();

				JsonElement server = doc.RootElement.GetProperty("server");
				MinimumBuildVersion = server.GetProperty("version").GetString();
				NewPlayer = ToObjectVar(server.GetProperty("player"));
				DailyRewards = ToObjectVar(server.GetProperty("dailyRewards"));
				NewPlayerItems = ToList(server.GetProperty("items"));
				Inbox = ToList(server.GetProperty("inbox"));
				Players = ToList(server.GetProperty("players"));
			}
		}

		private void Index(ObjectVar record)
		{
			string tag = record.getString("_t"), id = record.getString("_i");
			if (tag == "loc")
			{
				string key = record.getString("k");
				Texts[key.Substring(key.IndexOf('|') + 1)] = record.getString("v");
			}
			else if (id != null)
			{
				_byTagAndId[tag + "/" + id] = record;
			}
		}

		/// <summary>
		/// A new version of the data: the record is added (or replaces the one of its tag and id) and
		/// the blob is built again under a new version, which the game is told to download.
		/// </summary>
		public void Add(ObjectVar record)
		{
			int at = Records.IndexOf(Get(record.getString("_t"), record.getString("_i")));
			if (at >= 0)
				Records[at] = record;
			else
				Records.Add(record);
			Index(record);
			var blob = new SharedObject();
			Records.ForEach(blob.addItem);
			Blob = blob.serialize();
			Version = Convert.ToHexString(SHA1.HashData(Blob)).Substring(0, 12).ToLowerInvariant();
		}

		/// <summary>
		/// The record of that tag and id, or null.
		/// </summary>
		public ObjectVar Get(string tag, string id)
		{
			ObjectVar record;
			return id != null && _byTagAndId.TryGetValue(tag + "/" + id, out record) ? record : null;
		}

		public List<ObjectVar> All(string tag)
		{
			return Records.FindAll(r => r.getString("_t") == tag);
		}

		public string Text(string key)
		{
			string text;
			return Texts.TryGetValue(key, out text) ? text : null;
		}

		/// <summary>
		/// A config number the game also parses from the texts (GameConfiguration.millisForNextEnergy ...).
		/// </summary>
		public int Number(string key)
		{
			return int.Parse(Text(key));
		}

		/// <summary>
		/// The level for an experience, as CardLevelClass.GetLevelForXp counts it.
		/// </summary>
		public int LevelForXp(ObjectVar card, int xp)
		{
			int level = 1;
			foreach (int threshold in XpTable(card))
			{
				if (threshold > xp)
					break;
				level++;
			}
			return level;
		}

		/// <summary>
		/// The experience at which a level ends, as CardLevelClass.GetXpForLevel gives it.
		/// </summary>
		public int XpForLevel(ObjectVar card, int level)
		{
			List<int> table = XpTable(card);
			return level <= 0 ? 0 : table[Math.Min(level, table.Count) - 1];
		}

		private List<int> XpTable(ObjectVar card)
		{
			return Get("clc", card.getString("clci")).GetStringList("xpxlvl", ',').ConvertAll(int.Parse);
		}

		/// <summary>
		/// A card of the game data as a player owns it: its level's stats and its special move's targets.
		/// </summary>
		public ObjectVar NewUserCard(string tag, string id, string cardId, int level)
		{
			ObjectVar card = Get("car", cardId);
			if (card == null)
				throw new ServiceError("unknown card [" + cardId + "]");
			var userCard = new ObjectVar();
			userCard.set("_t", tag);
			userCard.set("_i", id);
			userCard.set("c", cardId);
			userCard.set("qlty", 1);
			foreach (KeyValuePair<string, object> entry in Get("csm", card.getString("sm")).varsMap)
			{
				if (TARGET_KEY.IsMatch(entry.Key))
					userCard.varsMap[entry.Key] = entry.Value;
			}
			SetXp(userCard, XpForLevel(card, level - 1));
			return userCard;
		}

		/// <summary>
		/// Sets a player's card experience, and with it its level (up to the card's "ml"), its level's
		/// experience bounds and its stats: attack and hit points grow from the card's base at level 1 to
		/// its "mat"/"mhp" at the last level.
		/// </summary>
		public void SetXp(ObjectVar userCard, int xp)
		{
			ObjectVar card = Get("car", userCard.getString("c"));
			int maxLevel = card.getNotNullInteger("ml");
			int level = Math.Min(LevelForXp(card, xp), maxLevel);
			userCard.set("xp", xp);
			userCard.set("lvl", level);
			userCard.set("lxp", XpForLevel(card, level - 1));
			userCard.set("hxp", XpForLevel(card, level));
			Func<string, string, int> grow = (baseKey, maxKey) => card.getNotNullInteger(baseKey)
				+ (card.getNotNullInteger(maxKey) - card.getNotNullInteger(baseKey)) * (level - 1) / Math.Max(1, maxLevel - 1);
			userCard.set("at", grow("at", "mat"));
			userCard.set("hp", grow("hp", "mhp"));
			foreach (string key in new[] { "dmg", "de", "pw", "en" })
				userCard.set(key, card.getNotNullInteger(key));
		}

		public static ObjectVar ToObjectVar(JsonElement element)
		{
			var record = new ObjectVar();
			foreach (JsonProperty property in element.EnumerateObject())
			{
				JsonElement value = property.Value;
				int number;
				switch (value.ValueKind)
				{
					case JsonValueKind.String: record.set(property.Name, value.GetString()); break;
					case JsonValueKind.Number:
						if (value.TryGetInt32(out number)) record.set(property.Name, number);
						else record.set(property.Name, value.GetInt64());
						break;
					case JsonValueKind.True:
					case JsonValueKind.False: record.set(property.Name, value.GetBoolean()); break;
					default: record.set(property.Name, (string)null); break;
				}
			}
			return record;
		}

		private static List<ObjectVar> ToList(JsonElement array)
		{
			var list = new List<ObjectVar>();
			foreach (JsonElement element in array.EnumerateArray())
				list.Add(ToObjectVar(element));
			return list;
		}
	}

	/// <summary>
	/// A request the server refuses; the game gets an error reply ("*" and the message).
	/// </summary>
	public class ServiceError : Exception
	{
		public ServiceError(string message) : base(message)
		{
		}
	}
}
