/*
 * One test saves a UserMock through ModelService and reads it back twice: through ModelService,
 * and straight from the database store under "c_usr". The other checks that
 * UserInfo.UpdateInventory replaces the cards and the deck from each snapshot. A card present in
 * both snapshots must keep the same UserCard instance.
 */
using System.Linq;
using Net;
using NUnit.Framework;

public class UserDataTests : SceneTest
{
	[Test]
	public void SavedUserComesBackFromTheLocalStore()
	{
		var user = new UserMock();
		ModelService.getInstance().SavePersistentUserData(user);

		var loaded = ModelService.getInstance().LoadPersistentUserData();
		var onDisk = Memory.DatabasePersistence<UserInfo>.Instance.Read("c_usr", false);

		Assert.That(loaded.Id, Is.EqualTo(user.Id));
		Assert.That(onDisk.Id, Is.EqualTo(user.Id));
		Assert.That(onDisk.ObjectVar.getNotNullLong("usrrgt"), Is.EqualTo(1408665600000L));
		Assert.That(onDisk.Items.Count, Is.EqualTo(user.Items.Count));
	}

	/// <summary>
	/// Builds a user snapshot with one "usrc" item for each id and one deck slot at position 0 that
	/// holds the first id. At least one id is needed, because cardIds[0] is read.
	/// </summary>
	static SharedObject Snapshot(params string[] cardIds)
	{
		var so = new SharedObject();
		so.ObjectVar.set("usrl", 3);
		so.ObjectVar.set("usrct", 1408665600000L);
		so.ObjectVar.set("usrrtncu", 0L);
		foreach (string id in cardIds)
		{
			var card = new ObjectVar();
			card.set("_t", "usrc");
			card.set("_i", id);
			card.set("c", "card-" + id);
			so.addItem(card);
		}
		var slot = new ObjectVar();
		slot.set("_t", "usrdc");
		slot.set("dc", cardIds[0]);
		slot.set("pos", 0);
		so.addItem(slot);
		return so;
	}

	[Test]
	public void InventorySnapshotSetsCardsAndDeckAndALaterOneDropsAMissingCard()
	{
		var user = new UserInfo();
		user.UpdateInventory(Snapshot("u1", "u2"));
		UserCard kept = user.Cards.First(c => c.Id == "u1");

		Assert.That(user.Cards.Select(c => c.Id), Is.EquivalentTo(new[] { "u1", "u2" }));
		// The deck slot refers to the same UserCard instance as the card list.
		Assert.That(user.DeckCardTeam[0], Is.SameAs(kept));

		user.UpdateInventory(Snapshot("u1"));

		Assert.That(user.Cards.Select(c => c.Id), Is.EquivalentTo(new[] { "u1" }));
		// The second snapshot drops "u2" and reuses the existing "u1" object instead of making a
		// new one.
		Assert.That(user.Cards[0], Is.SameAs(kept));
	}
}
