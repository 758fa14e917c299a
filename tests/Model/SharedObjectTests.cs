/*
 * Net's SharedObject and ObjectVar are checked on three counts. Every value type, a nested object
 * and the items must survive serialize and deserialize. Typed getters must not convert between
 * types. mergeWith with a prefix copies only the keys that start with it, while a plain merge also
 * takes the other keys and appends the items.
 */
using Net;
using NUnit.Framework;

public class SharedObjectTests
{
	[Test]
	public void EveryValueTypeAndTheItemsSurviveSerialization()
	{
		var inner = new SharedObject();
		inner.ObjectVar.set("n", "inside");
		var so = new SharedObject();
		so.ObjectVar.set("s", "text");
		so.ObjectVar.set("i", 42);
		so.ObjectVar.set("l", 1408665600000L);
		so.ObjectVar.set("b", true);
		// A null string is stored and comes back as null.
		so.ObjectVar.set("z", (string)null);
		// The nested object goes into varsMap as the inner object's serialized bytes and is read
		// back with getSerializedSharedObject.
		so.ObjectVar.varsMap["nested"] = inner.serialize();
		var item = new ObjectVar();
		item.set("_t", "usrc");
		so.addItem(item);

		byte[] bytes = so.serialize();
		var back = SharedObject.deserialize(bytes);

		// The serialized bytes must not start with '*'.
		Assert.That(bytes[0], Is.Not.EqualTo((byte)'*'));
		Assert.That(back.ObjectVar.getString("s"), Is.EqualTo("text"));
		Assert.That(back.ObjectVar.getNotNullInteger("i"), Is.EqualTo(42));
		Assert.That(back.ObjectVar.getNotNullLong("l"), Is.EqualTo(1408665600000L));
		Assert.That(back.ObjectVar.getBooleanNullIsFalse("b"), Is.True);
		Assert.That(back.ObjectVar.getString("z"), Is.Null);
		Assert.That(back.ObjectVar.getSerializedSharedObject("nested").ObjectVar.getString("n"), Is.EqualTo("inside"));
		Assert.That(back.Items[0].getString("_t"), Is.EqualTo("usrc"));
	}

	[Test]
	public void GettersKeepTheTypeTheValueWasSetWith()
	{
		var ov = new ObjectVar();
		ov.set("f_1", "7");
		ov.set("f_2", 7);

		// A value set as int reads as null through getString, and "7" set as a string reads as
		// null through getInteger.
		Assert.That(ov.getString("f_2"), Is.Null);
		Assert.That(ov.getInteger("f_1"), Is.Null);
		// For a missing key, the NullIsZero getter gives 0, the NotNull getter throws
		// KeyNotFoundException, and GetStringList gives an empty list.
		Assert.That(ov.getIntegerNullIsZero("missing"), Is.EqualTo(0));
		Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => ov.getNotNullInteger("missing"));
		Assert.That(ov.GetStringList("missing", ','), Is.Empty);
	}

	[Test]
	public void MergeWithAPrefixTakesOnlyThoseKeysAndAPlainMergeAppendsItems()
	{
		var user = new SharedObject();
		user.ObjectVar.set("usrn", "old");
		var reply = new SharedObject();
		reply.ObjectVar.set("usrn", "new");
		reply.ObjectVar.set("d_ap", "/blob");
		reply.addItem(new ObjectVar());

		// With prefix "usr", "usrn" is replaced but "d_ap" is skipped and the reply's item is not
		// appended.
		user.mergeWith(reply, "usr");
		Assert.That(user.ObjectVar.getString("usrn"), Is.EqualTo("new"));
		Assert.That(user.ObjectVar.getString("d_ap"), Is.Null);
		Assert.That(user.Items, Is.Empty);

		// A plain merge takes "d_ap" and appends the reply's one item, so the count goes from 0 to
		// 1.
		user.mergeWith(reply);
		Assert.That(user.ObjectVar.getString("d_ap"), Is.EqualTo("/blob"));
		Assert.That(user.Items.Count, Is.EqualTo(1));
	}
}
