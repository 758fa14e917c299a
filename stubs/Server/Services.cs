// Stand-in for the game server's services: answers each service id the game calls from the request and the player's state.
using System;
using System.Collections.Generic;
using System.Linq;
using Net;

namespace GameServer
{
	public partial class GameServerStandIn
	{
		/// <summary>
		/// The items every snapshot carries, in this order (a team slot names a card listed before it).
		/// </summary>
		private static readonly string[] SNAPSHOT_TAGS = { "usrc", "usrdc", "usrul", "usrwl", "usrtut", "usrar", "usraco" };

		private static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }

		private long EnergyPeriod { get { return long.Parse(Data.Text("GameConfiguration.millisForNextEnergy")); } }

		private Dictionary<string, Func<SharedObject, SharedObject>> Services()
		{
			return new Dictionary<string, Func<SharedObject, SharedObject>>
			{
				{ "aios", Login },
				{ "sspgs", StartGame },
				{ "espgs", EndGame },
				{ "ccs", CardCollection },
				{ "purpsv", BuyProduct },
				{ "cfs", Fuse },
				{ "mdt", ModifyDeck },
				{ "miifbs", ModifyBattleItems },
				{ "trs", rq => Change(() => Player.AddTutorial(Known("tut", "gr", rq.ObjectVar.getString("tut")))) },
				{ "cfdrws", rq => Snapshot(GiveDailyReward(new SharedObject())) },
				{ "rdrs", RedeemDailyReward },
				{ "litleas", EventLeaderboard },
				{ "mumsrs", ClaimMessages },
				{ "masms", ModifySettings },
				{ "clsvice", KeepLogs },
				{ "payps", rq => Reply("p", Player.NextId("pay")) },
				{ "rfiss", FacebookLogin },
				{ "utfa", rq => Change(() => LinkFacebook(rq.ObjectVar)) },
				{ "sffss", rq => Friends(new SharedObject()) },
				{ "chllanms", rq => Change(() => Player.U.set("usrlan", rq.ObjectVar.getString("l"))) },
				{ "macs", rq => Change(() => { Player.U.set("usrn", rq.ObjectVar.getString("nn")); Player.U.set("usrcn", rq.ObjectVar.getString("nn")); }) },
				{ "chguprss", rq => Change(() => Player.U.set("usrgvs", rq.ObjectVar.getString("v"))) },
				{ "cppsfu", rq => Change(() => Player.U.set("usrapn", rq.ObjectVar.getBooleanNullIsTrue("v"))) },
				{ "vacs", VerifyAccount },
				{ "eevvss", rq => Snapshot(new SharedObject()) },
				{ "gps", Profiles },
				{ "acas", AchievementProgress },
				// PvP
				{ "rros", rq => List(Ranked("otpv").Where(p => p.getString("_i") != Player.U.getString("usrid")), "reop") },
				{ "gadls", rq => List(Player.Items("adl"), null) },
				{ "qxspgs", rq => StartPvp(rq, new SharedObject()) },
				{ "cpgs", rq => StartPvp(rq, ChallengeReply(rq.ObjectVar.getString("id"))) },
				{ "pprs", rq => StartPvp(rq, List(new List<ObjectVar> { OtherPlayer(rq.ObjectVar.getString("oi")) }, "reop")) },
				{ "emps", rq => new SharedObject() },
				// Challenges
				{ "chs", rq => List(Player.Items("mcm"), null) },
				{ "gmmeos", rq => Reply(Player.Copy(Data.Players[_random.Next(Data.Players.Count)], "actusr")) },
				{ "gci", rq => ChallengeReply(rq.ObjectVar.getString("id")) },
				{ "gchosm", rq => Reply("clan", rq.ObjectVar.getString("lan"), List(Data.Players.Take(rq.ObjectVar.getIntegerNullIsZero("q")), "actusr")) },
				{ "fch", StartChallenge },
				{ "etr", EndChallenge },
				{ "rch", EndChallenge },
				{ "rmcs", rq => Reply("pkst", Player.Item("mcm", "_i", rq.ObjectVar.getString("id")) != null) },
				// Leaderboards
				{ "lrbs", Leaderboard },
				{ "goocs", rq => List(Data.Players.Where(p => p.getString("oci") == rq.ObjectVar.getString("ci")), "actusr") },
				{ "gros", rq => List(Player.U.GetStringList("srvrecent", '|').Where(id => id.Length > 0).Select(OtherPlayer), "actusr") },
			};
		}

		// ---- replies ----

		private static SharedObject Reply(ObjectVar root, SharedObject reply = null)
		{
			reply = reply ?? new SharedObject();
			reply.ObjectVar.set(root);
			return reply;
		}

		private static SharedObject Reply(string key, string value, SharedObject reply = null)
		{
			reply = reply ?? new SharedObject();
			reply.ObjectVar.set(key, value);
			return reply;
		}

		private static SharedObject Reply(string key, bool value)
		{
			var reply = new SharedObject();
			reply.ObjectVar.set(key, value);
			return reply;
		}

		/// <summary>
		/// Copies of the records as the reply's items, tagged with tag when one is given.
		/// </summary>
		private static SharedObject List(IEnumerable<ObjectVar> records, string tag, SharedObject reply = null)
		{
			reply = reply ?? new SharedObject();
			foreach (ObjectVar record in records)
				reply.addItem(Player.Copy(record, tag));
			return reply;
		}

		/// <summary>
		/// Applies a change to the player and answers with the snapshot.
		/// </summary>
		private SharedObject Change(Action change)
		{
			change();
			return Snapshot(new SharedObject());
		}

		/// <summary>
		/// Adds the player's full state to a reply, with "usrib" so the game applies it: the "usr*"
		/// fields, the server time, the energy timer, the data version, the days since registration,
		/// the inbox ("usrusi", a nested SharedObject) and the inventory items.
		/// </summary>
		private SharedObject Snapshot(SharedObject reply)
		{
			long now = Now;
			long nextEnergy = Player.Regen(now, EnergyPeriod);
			foreach (KeyValuePair<string, object> entry in Player.U.varsMap)
			{
				if (entry.Key.StartsWith("usr"))
					reply.ObjectVar.varsMap[entry.Key] = entry.Value;
			}
			reply.ObjectVar.set("usrib", true);
			reply.ObjectVar.set("usrct", now);
			reply.ObjectVar.set("usrrtncu", nextEnergy);
			reply.ObjectVar.set("usrdvi", Data.Version);
			reply.ObjectVar.set("usrdsr", (int)((now - Player.U.getLongNullIsZero("usrrgt")) / TimeSpan.MillisecondsPerDay));
			reply.ObjectVar.varsMap["usrusi"] = List(Player.Items("inbox"), null).serialize();
			EventRanks(reply.ObjectVar);
			foreach (string tag in SNAPSHOT_TAGS)
				List(Player.Items(tag), null, reply);
			return reply;
		}

		/// <summary>
		/// The value, when a record of that tag has it under key; otherwise the request is refused.
		/// </summary>
		private string Known(string tag, string key, string value)
		{
			if (!Data.All(tag).Any(r => r.getString(key) == value))
				throw new ServiceError("unknown " + tag + " [" + value + "]");
			return value;
		}

		// ---- login, battles ----

		/// <summary>
		/// "aios": counts the login, gives the day's reward and names the game data ("d_ap"). A build
		/// ("bv") older than the data's minimum is told to update: "ubv" in the reply, and the player's
		/// "usrgsvss" until a login from a current build. A login without the player's saved session (a
		/// new device) gets a new session.
		/// </summary>
		private SharedObject Login(SharedObject request)
		{
			if (request.ObjectVar.getString("u") != Player.U.getString("usrid") || request.ObjectVar.getString("t") != Player.U.getString("usrt"))
				Player.U.set("usrt", Guid.NewGuid().ToString("N"));
			Player.Add("usrlct", 1);
			Player.U.set("usrjtrtd", Player.Int("usrlct") == 1);
			var reply = Reply("d_ap", "/gamedata/" + Data.Version);
			Version build;
			bool outdated = Version.TryParse(request.ObjectVar.getString("bv"), out build) && build < Version.Parse(Data.MinimumBuildVersion);
			reply.ObjectVar.set("ubv", outdated);
			Player.U.set("usrgsvss", outdated);
			return Snapshot(GiveDailyReward(reply));
		}

		/// <summary>
		/// "sspgs": an unlocked location, paid with its energy ("ec"). The first battle of the tutorial
		/// brings the hero chosen ("scftci") into the team. The reply names the battle ("gpyid"), the
		/// revive cost ("hcn"), the enemies of each wave ("locen") and the rewards of a win ("locRew"); an
		/// event floor with a hidden passage, a location of it ("pa") whose id holds "hiddenP", names it
		/// ("hidPLocId"), which the floor's win unlocks.
		/// </summary>
		private SharedObject StartGame(SharedObject request)
		{
			ObjectVar input = request.ObjectVar;
			string locationId = input.getString("loc");
			ObjectVar location = Data.Get("lcn", locationId);
			if ((location == null || Player.Item("usrul", "ulid", locationId) == null) && (location = OpenEventFloor(locationId)) == null)
				throw new ServiceError("location [" + locationId + "] is locked");
			foreach (ObjectVar item in request.Items)
				Player.Card(item.getString("ucid"));
			string hero = input.getString("scftci");
			if (hero != null && !Player.HasTutorial("basic") && Player.Items("usrdc").Count == 0)
			{
				if (!Data.Text("Tutorial.tutorialMainCharacters").Split(',').Any(id => id.Trim() == hero))
					throw new ServiceError("card [" + hero + "] is not a starting hero");
				Player.SetDeck(new[] { Player.AddCard(Data, hero, 1).getString("_i") });
			}
			Player.Regen(Now, EnergyPeriod);
			int cost = location.getIntegerNullIsZero("ec");
			if (Player.Int("usregy") < cost)
				throw new ServiceError("not enough energy");
			Player.Add("usregy", -cost);

			string gameId = Player.NextId("game");
			Player.AddItem("game", "_i", gameId).set("loc", locationId);
			var reply = Reply("gpyid", gameId);
			reply.ObjectVar.set("hcn", Data.Number("Resurrection.cost"));
			ObjectVar passage = location.getString("_t") != "ef" ? null
				: Data.All("lcn").Find(l => l.getString("pa") == locationId && l.getString("_i").Contains("hiddenP"));
			if (passage != null)
				reply.ObjectVar.set("hidPLocId", passage.getString("_i"));
			foreach (string waveId in location.GetStringList("wi", '|'))
			{
				int pos = 0;
				foreach (string enemy in Data.Get("lcw", waveId).GetStringList("ens", '|'))
				{
					string[] cardAndLevel = enemy.Split(':');
					ObjectVar card = Data.NewUserCard("locen", waveId + "_" + pos, cardAndLevel[0], int.Parse(cardAndLevel[1]));
					card.set("waveId", waveId);
					card.set("pos", pos++);
					reply.addItem(card);
				}
			}
			foreach (string reward in location.GetStringList("rws", '|').Where(r => r.Length > 0))
			{
				var item = new ObjectVar();
				item.set("_t", "locRew");
				item.set("rewstr", reward);
				reply.addItem(item);
			}
			return Snapshot(reply);
		}

		/// <summary>
		/// "espgs": ends the battle "gpyid". Used potions leave the inventory. A win ("res" "w") gives the
		/// location's XP, levels up past each level's "rx" (max energy becomes the level's "mer" and the
		/// energy is refilled), gives the rewards, marks the location won and unlocks the locations whose
		/// parent ("pa") it is. The reply has the XP before ("xpbe"), the new level ("luid") and the revive
		/// cost ("rc").
		/// </summary>
		private SharedObject EndGame(SharedObject request)
		{
			ObjectVar input = request.ObjectVar;
			ObjectVar game = Player.Item("game", "_i", input.getString("gpyid"));
			if (game == null || game.getString("loc") != input.getString("loc"))
				throw new ServiceError("unknown battle [" + input.getString("gpyid") + "]");
			Player.State.removeItem(game);
			string locationId = game.getString("loc");

			List<string> battleItems = Player.U.GetStringList("usriinvty", '|');
			foreach (ObjectVar used in request.Items.Where(i => i.getString("_t") == "usrpot"))
			{
				string potion = used.getString("potid");
				int quantity = Math.Min(used.getIntegerNullIsZero("potqty"), Player.Article("0_" + potion));
				Player.AddArticle("0_" + potion, -quantity);
				for (int i = 0; i < quantity; i++)
					battleItems.Remove(potion);
			}
			Player.U.set("usriinvty", string.Join("|", battleItems));

			var reply = new SharedObject();
			ObjectVar output = reply.ObjectVar;
			output.set("xpbe", Player.Int("usrxp"));
			output.set("rc", Data.Number("Resurrection.cost"));
			output.set("twu", 0);
			output.set("ewrwds", string.Empty);
			if (input.getString("res") == "w")
			{
				ObjectVar location = Data.Get("lcn", locationId) ?? Data.Get("ef", locationId);
				Player.Add("usrxp", location.getIntegerNullIsZero("xp"));
				ObjectVar level = Data.Get("lvls", Player.Int("usrl").ToString());
				while (level != null && Player.Int("usrxp") >= level.getNotNullInteger("rx") && Data.Get("lvls", (Player.Int("usrl") + 1).ToString()) != null)
				{
					Player.Add("usrl", 1);
					Player.U.set("usrmey", Math.Max(Player.Int("usrmey"), level.getNotNullInteger("mer")));
					Player.U.set("usregy", Math.Max(Player.Int("usregy"), Player.Int("usrmey")));
					output.set("luid", Player.Int("usrl").ToString());
					level = Data.Get("lvls", Player.Int("usrl").ToString());
				}
				foreach (string reward in location.GetStringList("rws", '|').Where(r => r.Length > 0))
				{
					Player.Give(Data, reward);
					if (reward.StartsWith("Potion;") && output.getString("rp") == null)
						output.set("rp", reward.Split(';')[1]);
				}
				if (Player.Item("usrwl", "ulid", locationId) == null)
					Player.AddItem("usrwl", "ulid", locationId);
				foreach (ObjectVar next in Data.All("lcn").Where(l => l.getString("pa") == locationId))
				{
					if (Player.Item("usrul", "ulid", next.getString("_i")) == null)
						Player.AddItem("usrul", "ulid", next.getString("_i"));
				}
				if (location.getString("_t") == "ef")
					EventFloorWon(location, output);
			}
			return Snapshot(reply);
		}

		// ---- events ----

		/// <summary>
		/// An event floor ("ef") that can be played: its event ("ge") runs ("sts" to "ets") and the floor
		/// is the first of its difficulty's region ("locs") or unlocked; else null.
		/// </summary>
		private ObjectVar OpenEventFloor(string floorId)
		{
			ObjectVar floor = Data.Get("ef", floorId);
			ObjectVar gameEvent = floor == null ? null : Data.Get("ge", floor.getString("ei"));
			if (gameEvent == null || Now < gameEvent.getLongNullIsZero("sts") || Now >= gameEvent.getLongNullIsZero("ets"))
				return null;
			bool first = Data.All("reg").Any(r => r.getString("ev") == gameEvent.getString("_i") && r.GetStringList("locs", ',')[0] == floorId);
			return first || Player.Item("usrul", "ulid", floorId) != null ? floor : null;
		}

		/// <summary>
		/// A won event floor adds its points ("evp") to the player's in its event ("usrevtpot"), gives the
		/// rewards of the checkpoints ("ecprw") passed, which the reply lists ("ewrwds") and the last of
		/// which the player keeps ("usrgecrw"), and unlocks the next floor of its region.
		/// </summary>
		private void EventFloorWon(ObjectVar floor, ObjectVar output)
		{
			string eventId = floor.getString("ei"), floorId = floor.getString("_i");
			Dictionary<string, int> points = Player.U.GetStringIntDictionary("usrevtpot", '^', '*');
			int before;
			points.TryGetValue(eventId, out before);
			points[eventId] = before + floor.getIntegerNullIsZero("evp");
			Player.U.SetDictionary("usrevtpot", '^', '*', points);
			List<ObjectVar> passed = Data.All("ecprw").Where(c => c.getString("eid") == eventId && c.getIntegerNullIsZero("ep") > before
				&& c.getIntegerNullIsZero("ep") <= points[eventId]).OrderBy(c => c.getIntegerNullIsZero("ep")).ToList();
			passed.ForEach(c => Player.Give(Data, c.getString("rew")));
			output.set("ewrwds", string.Join("|", passed.Select(c => c.getString("_i"))));
			if (passed.Count > 0)
			{
				Dictionary<string, string> last = Player.U.GetStringStringDictionary("usrgecrw", '^', '*');
				last[eventId] = passed.Last().getString("_i");
				Player.U.SetDictionary("usrgecrw", '^', '*', last);
			}
			List<string> floors = Data.All("reg").Find(r => r.GetStringList("locs", ',').Contains(floorId)).GetStringList("locs", ',');
			int at = floors.IndexOf(floorId);
			if (at + 1 < floors.Count && Player.Item("usrul", "ulid", floors[at + 1]) == null)
				Player.AddItem("usrul", "ulid", floors[at + 1]);
		}

		/// <summary>
		/// The player's rank in each event where it has points ("usrevtrnk"), and the points it lacks to
		/// pass the one above ("usrevtrnkeptnp").
		/// </summary>
		private void EventRanks(ObjectVar output)
		{
			var ranks = new Dictionary<string, int>();
			var toNext = new Dictionary<string, int>();
			foreach (string eventId in Player.U.GetStringIntDictionary("usrevtpot", '^', '*').Keys)
			{
				List<ObjectVar> ranked = EventRanking(eventId);
				int mine = ranked.FindIndex(p => p.getString("_i") == Player.U.getString("usrid"));
				ranks[eventId] = mine + 1;
				if (mine > 0)
					toNext[eventId] = ranked[mine - 1].getIntegerNullIsZero("ep") - ranked[mine].getIntegerNullIsZero("ep") + 1;
			}
			output.SetDictionary("usrevtrnk", '^', '*', ranks);
			output.SetDictionary("usrevtrnkeptnp", '^', '*', toNext);
		}

		/// <summary>
		/// The other players and this one, best first by their points in the event ("ep"; the player's
		/// from "usrevtpot").
		/// </summary>
		private List<ObjectVar> EventRanking(string eventId)
		{
			int points;
			Player.U.GetStringIntDictionary("usrevtpot", '^', '*').TryGetValue(eventId ?? string.Empty, out points);
			ObjectVar me = Me();
			me.set("ep", points);
			return Data.Players.Concat(new[] { me }).OrderByDescending(p => p.getIntegerNullIsZero("ep")).Select(p => Player.Copy(p)).ToList();
		}

		// ---- the card collection, the shop ----

		/// <summary>
		/// "ccs", the operation in "_i": "res" revives the team for "Resurrection.cost" crowns, "ucssvc"
		/// sells cards (not in the team) for the price the game shows, "enre" refills the energy for
		/// "EnergyRefill.HardcashCost" crowns (or "EnergyRefill.SoftcashCost" coins).
		/// </summary>
		private SharedObject CardCollection(SharedObject request)
		{
			string operation = request.ObjectVar.getString("_i");
			List<string> ids = request.Items.Select(i => i.getString("uci")).ToList();
			ids.ForEach(id => Player.Card(id));
			switch (operation)
			{
				case "res":
					Player.Pay(0, Data.Number("Resurrection.cost"));
					break;
				case "ucssvc":
					if (ids.Count == 0 || ids.Distinct().Count() != ids.Count)
						throw new ServiceError("nothing to sell");
					int price = 0;
					foreach (string id in ids)
					{
						if (Player.InDeck(id))
							throw new ServiceError("card [" + id + "] is in the team");
						ObjectVar userCard = Player.Card(id), card = Data.Get("car", userCard.getString("c"));
						string rarity = card.getString("ra");
						price += Data.LevelForXp(card, userCard.getIntegerNullIsZero("xp")) * Data.Number("CardSellLevelPrice." + rarity)
							+ Data.Number("CardSellBasePrice." + rarity);
					}
					ids.ForEach(id => Player.State.removeItem(Player.Card(id)));
					Player.Add("usrsc", price);
					break;
				case "enre":
					Player.Regen(Now, EnergyPeriod);
					if (Player.Int("usregy") >= Player.Int("usrmey"))
						throw new ServiceError("the energy is full");
					string crowns = Data.Text("EnergyRefill.HardcashCost");
					if (string.IsNullOrEmpty(crowns))
						Player.Pay(Data.Number("EnergyRefill.SoftcashCost"), 0);
					else
						Player.Pay(0, int.Parse(crowns));
					Player.U.set("usregy", Player.Int("usrmey"));
					break;
				default:
					throw new ServiceError("operation [" + operation + "] is not offered");
			}
			return Snapshot(new SharedObject());
		}

		/// <summary>
		/// "purpsv": a product in game currency ("scc" coins or "hcc" crowns). A summon adds "pcq" cards
		/// drawn from "pcs" and lists them ("ci"); a potion product adds "ppq" of potion "ppi". "pur" is
		/// false when the product is out of its time window ("sts"/"ets") or daily/total caps
		/// ("mduP"/"mtuP"), or the player can't pay or hold the cards.
		/// </summary>
		private SharedObject BuyProduct(SharedObject request)
		{
			string productId = request.ObjectVar.getString("pi");
			ObjectVar product = Data.Get("prdconf", productId);
			string type = product == null ? null : product.getString("pt");
			if (type != "Summon" && type != "Potion")
				throw new ServiceError("product [" + productId + "] is not sold in game currency");

			string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
			if (Player.U.getString("srvcpptyday") != today)
				Player.U.set("usrcppty", string.Empty);
			Player.U.set("srvcpptyday", today);
			Dictionary<string, int> boughtToday = Player.U.GetStringIntDictionary("usrcppty", '^', '*');
			Dictionary<string, int> boughtEver = Player.U.GetStringIntDictionary("usrppfat", '^', '*');
			int todayCount, ever, cards = type == "Summon" ? product.getIntegerNullIsZero("pcq") : 0;
			boughtToday.TryGetValue(productId, out todayCount);
			boughtEver.TryGetValue(productId, out ever);
			long now = Now, ends = product.getLongNullIsZero("ets");
			int coins = product.getIntegerNullIsZero("scc"), crowns = product.getIntegerNullIsZero("hcc");
			int dailyCap = product.getIntegerNullIsZero("mduP"), totalCap = product.getIntegerNullIsZero("mtuP");
			bool bought = (ends <= 0 || (product.getLongNullIsZero("sts") <= now && now <= ends))
				&& (dailyCap <= 0 || todayCount < dailyCap) && (totalCap <= 0 || ever < totalCap)
				&& Player.Int("usrsc") >= coins && Player.Int("usrhc") >= crowns
				&& Player.Items("usrc").Count + cards <= Player.CARDS_LIMIT;

			var reply = new SharedObject();
			reply.ObjectVar.set("pur", bought);
			if (bought)
			{
				Player.Pay(coins, crowns);
				Player.Items("usrc").ForEach(c => c.varsMap.Remove("sanwsb"));
				List<string> pool = product.GetStringList("pcs", ',');
				for (int i = 0; i < cards; i++)
				{
					ObjectVar card = Player.AddCard(Data, pool[_random.Next(pool.Count)].Trim(), 1);
					card.set("sanwsb", true);
					var summoned = new ObjectVar();
					summoned.set("ci", card.getString("_i"));
					reply.addItem(summoned);
				}
				if (type == "Potion")
					Player.AddArticle("0_" + product.getString("ppi"), product.getIntegerNullIsZero("ppq"));
				boughtToday[productId] = todayCount + 1;
				boughtEver[productId] = ever + 1;
				Player.U.SetDictionary("usrcppty", '^', '*', boughtToday);
				Player.U.SetDictionary("usrppfat", '^', '*', boughtEver);
			}
			return Snapshot(reply);
		}

		/// <summary>
		/// "cfs": the cards listed ("ucid" items, not in the team) give their experience to card "ucid",
		/// as CardFusionService previews it, and the fusion costs the same coins.
		/// </summary>
		private SharedObject Fuse(SharedObject request)
		{
			ObjectVar target = Player.Card(request.ObjectVar.getString("ucid"));
			ObjectVar card = Data.Get("car", target.getString("c"));
			List<string> ids = request.Items.Select(i => i.getString("ucid")).ToList();
			if (ids.Count == 0 || ids.Distinct().Count() != ids.Count || ids.Contains(target.getString("_i")))
				throw new ServiceError("nothing to fuse");
			int xp = target.getIntegerNullIsZero("xp"), levels = target.getIntegerNullIsZero("lvl");
			foreach (string id in ids)
			{
				if (Player.InDeck(id))
					throw new ServiceError("card [" + id + "] is in the team");
				ObjectVar sacrifice = Player.Card(id), sacrificed = Data.Get("car", sacrifice.getString("c"));
				int level = Data.LevelForXp(sacrificed, sacrifice.getIntegerNullIsZero("xp"));
				int gain = sacrificed.getInteger("fxpv") ?? level * level + Data.Number("FusionService.xpGainedModifier");
				xp += sacrificed.getString("el") == card.getString("el") ? 2 * gain : gain;
				levels += sacrifice.getIntegerNullIsZero("lvl");
			}
			int maxLevel = card.getNotNullInteger("ml");
			if (Data.LevelForXp(card, xp) > maxLevel)
				xp = Data.XpForLevel(card, maxLevel - 1);
			Player.Pay(levels * Data.Number("FusionService.fusionCostMultiplier"), 0);
			ids.ForEach(id => Player.State.removeItem(Player.Card(id)));
			Data.SetXp(target, xp);
			return Snapshot(new SharedObject());
		}

		/// <summary>
		/// "mdt": the team, one to five of the player's cards at positions 0..n-1.
		/// </summary>
		private SharedObject ModifyDeck(SharedObject request)
		{
			var team = new string[request.Items.Count];
			foreach (ObjectVar slot in request.Items)
			{
				int pos = slot.getIntegerNullIsZero("pos");
				string id = slot.getString("uci");
				Player.Card(id);
				if (pos < 0 || pos >= team.Length || team[pos] != null || team.Contains(id))
					throw new ServiceError("invalid team");
				team[pos] = id;
			}
			if (team.Length == 0 || team.Length > 5)
				throw new ServiceError("invalid team");
			Player.SetDeck(team);
			return Snapshot(new SharedObject());
		}

		/// <summary>
		/// "miifbs": the potions taken into battle ("usriinvty"), no more than the player has. As in the
		/// game, this also finishes the basic tutorial.
		/// </summary>
		private SharedObject ModifyBattleItems(SharedObject request)
		{
			List<string> ids = request.Items.Select(i => i.getString("itmid")).ToList();
			foreach (IGrouping<string, string> potion in ids.GroupBy(id => id))
			{
				if (Data.Get("pon", potion.Key) == null || Player.Article("0_" + potion.Key) < potion.Count())
					throw new ServiceError("not enough potions [" + potion.Key + "]");
			}
			Player.U.set("usriinvty", string.Join("|", ids));
			Player.AddTutorial("basic");
			return Snapshot(new SharedObject());
		}

		// ---- daily reward, inbox, settings, logs ----

		/// <summary>
		/// Once a day, gives the next reward of the week and adds the week ("usrdr") to the reply.
		/// </summary>
		private SharedObject GiveDailyReward(SharedObject reply)
		{
			string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
			if (Player.U.getString("srvdrdate") == today)
				return reply;
			List<string> rewards = Data.DailyRewards.GetStringList("rew", '|');
			int day = Player.Int("srvdrday") % rewards.Count;
			Player.Give(Data, rewards[day]);
			Player.U.set("srvdrday", day + 1);
			Player.U.set("srvdrdate", today);
			ObjectVar week = Player.Copy(Data.DailyRewards, "usrdr");
			week.set("day", day);
			reply.addItem(week);
			return reply;
		}

		/// <summary>
		/// "rdrs": gives the day's reward if not given yet, and answers with the week.
		/// </summary>
		private SharedObject RedeemDailyReward(SharedObject request)
		{
			var reply = Reply(Data.DailyRewards, GiveDailyReward(new SharedObject()));
			int days = Data.DailyRewards.GetStringList("rew", '|').Count;
			reply.ObjectVar.set("day", (Player.Int("srvdrday") + days - 1) % days);
			return Snapshot(reply);
		}

		/// <summary>
		/// "mumsrs": claiming inbox messages gives their reward ("reward" or "rw") and removes them.
		/// </summary>
		private SharedObject ClaimMessages(SharedObject request)
		{
			foreach (ObjectVar claimed in request.Items)
			{
				ObjectVar message = Player.Item("inbox", "_i", claimed.getString("_i"));
				if (message == null)
					throw new ServiceError("no message [" + claimed.getString("_i") + "]");
				Player.Give(Data, message.getString("reward") ?? message.getString("rw"));
				Player.State.removeItem(message);
			}
			return Snapshot(new SharedObject());
		}

		/// <summary>
		/// "masms": left mode, music, sound, Facebook like, watched video, leaderboard rewards seen, country.
		/// </summary>
		private SharedObject ModifySettings(SharedObject request)
		{
			ObjectVar input = request.ObjectVar;
			var flags = new Dictionary<string, string> { { "lmo", "usrlmo" }, { "ms", "usrimo" }, { "fx", "usrifo" }, { "fbl", "usrfbl" }, { "wvd", "usrwvd" }, { "lrw", "usrlrw" } };
			foreach (KeyValuePair<string, string> flag in flags)
			{
				if (input.getBoolean(flag.Key) != null)
					Player.U.set(flag.Value, input.getBoolean(flag.Key));
			}
			if (input.getString("nci") != null)
			{
				Player.U.set("usruc", input.getString("nci"));
				Player.U.set("usrcwc", true);
			}
			return Snapshot(new SharedObject());
		}

		/// <summary>
		/// "clsvice": the game's logs ("t" type, "l" text, "s" stack), kept in Logs.
		/// </summary>
		private SharedObject KeepLogs(SharedObject request)
		{
			foreach (ObjectVar entry in request.Items)
				Logs.Add(entry.getString("t") + ": " + entry.getString("l"));
			return new SharedObject();
		}

		/// <summary>
		/// "vacs": the account is this player's ("_i", "t"), to keep and unpaid.
		/// </summary>
		private SharedObject VerifyAccount(SharedObject request)
		{
			var reply = Reply("_i", Player.U.getString("usrid"));
			reply.ObjectVar.set("t", Player.U.getString("usrt"));
			reply.ObjectVar.set("du", false);
			reply.ObjectVar.set("ip", false);
			return reply;
		}

		/// <summary>
		/// "acas": adds each achievement's progress ("aid", "q") to the player's ("usraco").
		/// </summary>
		private SharedObject AchievementProgress(SharedObject request)
		{
			foreach (ObjectVar progress in request.Items)
			{
				string id = progress.getString("aid");
				ObjectVar achievement = Player.Item("usraco", "ai", id) ?? Player.AddItem("usraco", "ai", id);
				achievement.set("aq", achievement.getIntegerNullIsZero("aq") + progress.getIntegerNullIsZero("q"));
			}
			return Snapshot(new SharedObject());
		}

		// ---- Facebook ----

		/// <summary>
		/// "rfiss": a Facebook id already linked to this player ("peu") sends the game back to log in as
		/// it ("_i", "t"); a new one is linked and the friends come in the reply.
		/// </summary>
		private SharedObject FacebookLogin(SharedObject request)
		{
			if (Player.U.getString("usrfi") != null && Player.U.getString("usrfi") == request.ObjectVar.getString("fi"))
			{
				SharedObject reply = VerifyAccount(request);
				reply.ObjectVar.set("peu", true);
				return reply;
			}
			LinkFacebook(request.ObjectVar);
			return Snapshot(Friends(new SharedObject()));
		}

		private void LinkFacebook(ObjectVar input)
		{
			if (string.IsNullOrEmpty(input.getString("fi")))
				throw new ServiceError("no Facebook id");
			Player.U.set("usrfi", input.getString("fi"));
			Player.U.set("usrfat", input.getString("fat"));
		}

		/// <summary>
		/// "sffss": once linked to Facebook, the other players with a Facebook id: "actusr" those who
		/// play, "friend" the others.
		/// </summary>
		private SharedObject Friends(SharedObject reply)
		{
			if (Player.U.getString("usrfi") == null)
				return reply;
			foreach (ObjectVar other in Data.Players.Where(p => p.getString("ofi") != null))
				reply.addItem(Player.Copy(other, other.getBooleanNullIsFalse("oha") ? "actusr" : "friend"));
			return reply;
		}

		/// <summary>
		/// "gps": the profile ("usrpfl") of a player ("aui"), and the player's own with "sam".
		/// </summary>
		private SharedObject Profiles(SharedObject request)
		{
			string id = request.ObjectVar.getString("aui");
			var profiles = new List<ObjectVar> { id == Player.U.getString("usrid") ? Me() : OtherPlayer(id) };
			if (request.ObjectVar.getBooleanNullIsFalse("sam"))
				profiles.Add(Me());
			SharedObject reply = List(profiles, "usrpfl");
			foreach (ObjectVar profile in reply.Items)
			{
				int won = profile.getIntegerNullIsZero("otpv"), lost = profile.getIntegerNullIsZero("otpd");
				profile.set("tce", won + lost);
				profile.set("ef", won + lost == 0 ? 0 : won * 100 / (won + lost));
				profile.set("bps", 0);
				profile.set("avg", 0);
				profile.set("rp", (long)(Ranked("otpv").FindIndex(p => p.getString("_i") == profile.getString("_i")) + 1));
				profile.set("brp", profile.getLongNullIsZero("rp"));
			}
			return reply;
		}

		// ---- other players: PvP, challenges, leaderboards ----

		private ObjectVar OtherPlayer(string id)
		{
			ObjectVar other = Data.Players.Find(p => p.getString("_i") == id);
			if (other == null)
				throw new ServiceError("unknown player [" + id + "]");
			return other;
		}

		/// <summary>
		/// The player as the other players are listed (ActiveUser's keys).
		/// </summary>
		private ObjectVar Me()
		{
			var me = new ObjectVar();
			string[] keys = { "_i", "usrid", "osn", "usrn", "ocn", "usrcn", "oci", "usruc", "ofi", "usrfi" };
			for (int i = 0; i < keys.Length; i += 2)
				me.set(keys[i], Player.U.getString(keys[i + 1]));
			string[] numbers = { "oli", "usrl", "otpv", "usrtpv", "otpd", "usrtpd", "owpv", "usrwpv", "owpd", "usrwpd", "opvic", "usrpvic", "opdef", "usrpdef", "ottr", "usrttr" };
			for (int i = 0; i < numbers.Length; i += 2)
				me.set(numbers[i], Player.Int(numbers[i + 1]));
			me.set("omsla", 0);
			me.set("oha", true);
			me.set("cds", string.Join("|", Player.Items("usrdc").OrderBy(s => s.getIntegerNullIsZero("pos")).Select(s => Player.Card(s.getString("dc")).getString("c"))));
			return me;
		}

		/// <summary>
		/// The other players and this one, best first by a count; "ork" is the rank.
		/// </summary>
		private List<ObjectVar> Ranked(string key)
		{
			var ranked = Data.Players.Concat(new[] { Me() }).OrderByDescending(p => p.getIntegerNullIsZero(key)).Select(p => Player.Copy(p)).ToList();
			for (int i = 0; i < ranked.Count; i++)
			{
				ranked[i].set("ork", (long)(i + 1));
				ranked[i].set("tpw", 10);
				ranked[i].set("tpl", 5);
				ranked[i].set("cw", 50);
			}
			return ranked;
		}

		/// <summary>
		/// "qxspgs", "cpgs", "pprs": the opponent's team ("oppuc" cards at the opponent's level) and the
		/// revive cost ("hcn"); the battle goes to the battle log and the opponent to the recent ones.
		/// </summary>
		private SharedObject StartPvp(SharedObject request, SharedObject reply)
		{
			ObjectVar opponent = OtherPlayer(request.ObjectVar.getString("oi"));
			List<string> used = request.Items.Select(i => i.getString("ucid")).ToList();
			used.ForEach(id => Player.Card(id));
			List<string> cards = opponent.GetStringList("cds", '|');
			for (int i = 0; i < cards.Count; i++)
				reply.addItem(Data.NewUserCard("oppuc", opponent.getString("_i") + "_" + i, cards[i], opponent.getIntegerNullIsZero("oli")));
			reply.ObjectVar.set("hcn", Data.Number("Resurrection.cost"));

			ObjectVar log = Player.AddItem("adl", "_i", Player.NextId("log"));
			log.set("oi", opponent.getString("_i"));
			log.set("on", opponent.getString("osn"));
			log.set("ofi", opponent.getString("ofi"));
			log.set("lt", "0");
			log.set("uc", string.Join("|", used));
			log.set("ouc", opponent.getString("cds"));
			log.set("or", (long)(Ranked("otpv").FindIndex(p => p.getString("_i") == opponent.getString("_i")) + 1));
			foreach (string key in new[] { "ot", "ut", "tw", "cw", "tla" })
				log.set(key, 0);
			List<string> recent = Player.U.GetStringList("srvrecent", '|').Where(id => id.Length > 0 && id != opponent.getString("_i")).ToList();
			recent.Insert(0, opponent.getString("_i"));
			Player.U.set("srvrecent", string.Join("|", recent));
			return reply;
		}

		/// <summary>
		/// "fch": a challenge to another player ("f"), waiting for them; its record carries the
		/// opponent's fields ("oi", "osn" ...) and the state ("st").
		/// </summary>
		private SharedObject StartChallenge(SharedObject request)
		{
			ObjectVar opponent = OtherPlayer(request.ObjectVar.getString("f"));
			ObjectVar challenge = Player.Copy(opponent, "mcm");
			challenge.set("_i", Player.NextId("ch"));
			challenge.set("oi", opponent.getString("_i"));
			challenge.set("st", "WAITING");
			Player.State.addItem(challenge);
			return new SharedObject();
		}

		/// <summary>
		/// "etr" (played) and "rch" (resigned) end a challenge.
		/// </summary>
		private SharedObject EndChallenge(SharedObject request)
		{
			Challenge(request.ObjectVar.getString("id")).set("st", "ENDED");
			return new SharedObject();
		}

		private ObjectVar Challenge(string id)
		{
			ObjectVar challenge = Player.Item("mcm", "_i", id);
			if (challenge == null)
				throw new ServiceError("unknown challenge [" + id + "]");
			return challenge;
		}

		private SharedObject ChallengeReply(string id)
		{
			return Reply(Challenge(id));
		}

		/// <summary>
		/// "litleas": the event's ranking by event points ("ep"; the player's from "usrevtpot"): the top
		/// ten ("mode" "tu") and the two above and below the player ("ne").
		/// </summary>
		private SharedObject EventLeaderboard(SharedObject request)
		{
			List<ObjectVar> ranked = EventRanking(request.ObjectVar.getString("ev"));
			int mine = ranked.FindIndex(p => p.getString("_i") == Player.U.getString("usrid"));
			var reply = new SharedObject();
			for (int i = 0; i < ranked.Count; i++)
			{
				ranked[i].set("ra", (long)(i + 1));
				ranked[i].set("lev", ranked[i].getIntegerNullIsZero("oli"));
				ranked[i].set("mflas", ranked[i].getIntegerNullIsZero("omsla"));
				foreach (string mode in new[] { "tu", "ne" })
				{
					if (mode == "tu" ? i < 10 : Math.Abs(i - mine) <= 2)
					{
						ObjectVar entry = Player.Copy(ranked[i]);
						entry.set("mode", mode);
						reply.addItem(entry);
					}
				}
			}
			return reply;
		}

		/// <summary>
		/// "lrbs": PvP rankings of all times ("att" top, "atn" neighbours, by "otpv") and of the week
		/// ("wt", "wn", by "owpv"): "tq" at the top, "nr" around the player; with "cy", the countries
		/// ("ct": victories "vi" and defeats "de").
		/// </summary>
		private SharedObject Leaderboard(SharedObject request)
		{
			ObjectVar input = request.ObjectVar;
			int top = input.getIntegerNullIsZero("tq"), range = input.getIntegerNullIsZero("nr");
			var reply = new SharedObject();
			foreach (string[] board in new[] { new[] { "otpv", "att", "atn" }, new[] { "owpv", "wt", "wn" } })
			{
				List<ObjectVar> ranked = Data.Players.Concat(new[] { Me() }).OrderByDescending(p => p.getIntegerNullIsZero(board[0])).ToList();
				int mine = ranked.FindIndex(p => p.getString("_i") == Player.U.getString("usrid"));
				for (int i = 0; i < ranked.Count; i++)
				{
					ObjectVar entry = Player.Copy(ranked[i]);
					entry.set(board[0] == "otpv" ? "oar" : "owr", (long)(i + 1));
					if (i < top)
						reply.addItem(Player.Copy(entry, board[1]));
					if (Math.Abs(i - mine) <= range)
						reply.addItem(Player.Copy(entry, board[2]));
				}
			}
			if (input.getBooleanNullIsFalse("cy"))
			{
				var countries = Data.Players.Concat(new[] { Me() }).GroupBy(p => p.getString("oci"))
					.OrderByDescending(g => g.Sum(p => p.getIntegerNullIsZero("otpv"))).Take(Math.Max(1, input.getIntegerNullIsZero("ctq")));
				foreach (IGrouping<string, ObjectVar> country in countries)
				{
					var entry = new ObjectVar();
					entry.set("_t", "ct");
					entry.set("_i", country.Key);
					entry.set("vi", country.Sum(p => p.getIntegerNullIsZero("otpv")));
					entry.set("de", country.Sum(p => p.getIntegerNullIsZero("otpd")));
					reply.addItem(entry);
				}
			}
			return reply;
		}
	}
}
