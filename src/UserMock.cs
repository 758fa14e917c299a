/// <summary>
/// Builds a fixed user profile in memory by writing literal values into the shared-object
/// structures that UserInfo provides; no value is computed. The constructor passes the instance
/// itself as a Net.SharedObject, which compiles only because UserInfo converts to that type. It
/// goes first to AddPrincipalObjectVar, which fills the ObjectVar the object already holds with
/// scalar fields, and then to AddItems, which builds new ObjectVar records and appends each through
/// addItem. Every appended record carries a "_t" string naming its kind. Several records repeat
/// string values found in other records, so editing one can leave the others without a match.
/// </summary>
public class UserMock : UserInfo{
		
	/// <summary>
	/// This is the only sequencing in the class: the principal ObjectVar is filled before any item
	/// is appended. Both helpers take the SharedObject as a parameter instead of using this
	/// directly, so they act on whatever SharedObject they are given.
	/// </summary>
	public UserMock(){
		AddPrincipalObjectVar(this);
		AddItems(this);
	}

	/// <summary>
	/// Writes each user field into the ObjectVar already exposed by so rather than a new one, so
	/// the values land on the object the caller holds. Each key is set once. The argument's static
	/// C# type is what set receives, so changing 0 to 0L or true to "true" changes the argument
	/// type.
	/// </summary>
	private void AddPrincipalObjectVar(Net.SharedObject so){

		Net.ObjectVar data;	
		
		// so.ObjectVar is read once and kept in data; every following set call acts on that same
		// instance.
		data = so.ObjectVar;
		// 1408665600000 exceeds int.MaxValue (2147483647), so C# types this literal as long
		// without any suffix.
		data.set("usrrgt", 1408665600000);
		data.set("usrg", "u");
		data.set("usrsc", 4790);
		// usrn and usrcn are set to the same string separately; changing one here does not change
		// the other.
		data.set("usrn","MockPlayer0001");
		data.set("usrl", 1);
		// The cast gives null the static type string, so the call binds to a string parameter
		// instead of passing a bare null whose overload C# may not be able to pick. usrtlc below
		// uses the same cast.
		data.set("usrnblc", (string)null);
		// Flags in this object are C# bool values, unlike the "true" and "false" strings used in
		// the item records.
		data.set("usrimo", true);
		data.set("usrscgd", false);
		data.set("usrthcp", 0);
		// An empty string, not null: usrgak and usrgvs pass a non-null value, unlike usrnblc and
		// usrtlc.
		data.set("usrgak", string.Empty);
		data.set("usrcwc", false);
		data.set("usrlrw", false);
		// The L suffix makes 169 a long; without it the literal would be an int, so the suffix
		// alone decides the argument type. usrrtncu (175228L) and usrfhcp (0L) rely on the same
		// suffix, while the other zero-valued fields are passed as int.
		data.set("usrlct", 169L);
		data.set("usrclv", "np");
		data.set("usrpdef", 0);
		data.set("usrcwl", 0);
		data.set("usrche", true);
		data.set("usrt","USER_TOKEN_PLACEHOLDER");
		data.set("usregy", 15);
		data.set("usrcn","MockPlayer0001");
		data.set("usrapn", true);
		data.set("usrcdl", 0);
		data.set("usrtpbwt", 0);
		data.set("usrrtncu", 175228L);
		data.set("usrtpv", 0);
		data.set("usrgvs", string.Empty);
		data.set("usrwpv", 0);
		data.set("usrmlm", 0);
		data.set("usrfhcp", 0L);
		data.set("usrdsr", 50);
		data.set("usrhc", 0);
		// Like usrrgt, this value is above the int range and so is a long literal without a
		// suffix.
		data.set("usrct", 1410385253894);
		data.set("usruc","AR");
		data.set("usrfbl", true);
		data.set("usrlan","en");
		data.set("usrdrr", true);
		data.set("usrmey", 15);
		data.set("usrtlc", (string)null);
		data.set("usrifo", true);
		data.set("usrlmo", false);
		data.set("usrwpd", 0);
		data.set("usrttr", 0);
		data.set("usrtpd", 0);
		data.set("usrib", true);
		data.set("usrid","WWX1TAW2DB0HR337JDZWRBJ6Y");
		data.set("usrpvic", 0);
		data.set("usrll","-34.603723,-58.381593");
		data.set("usrxp", 10);
	}

	/// <summary>
	/// Appends every secondary record to so, one addItem call per record, in source order. Each
	/// record is a freshly constructed ObjectVar. Reusing a variable such as itemData only
	/// reassigns the variable, so later set calls never touch objects already passed to addItem. In
	/// order of appearance, the kinds added are usrc, usror, usrul, usrdc, usrwl, usrbc, usrtut and
	/// usrar.
	/// </summary>
	private void AddItems(Net.SharedObject so){

		
		Net.ObjectVar itemData;
		
		// The usrc block adds 23 records, each identified by "_i". Per-effect keys carry a numeric
		// suffix. A record with effects 0 to n has dir, at, aet, ip, tg and f for every index,
		// while st, tf and tam appear only on some indices. This first record uses index 0 only.
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "1");
		itemData.set("dmg", 58);
		itemData.set("hp", 267);
		// _i is stored as a string and is not the record's position. The fifth usrc record has _i
		// "6", and 4, 5, 15 to 17, 25 and 26 never appear.
		itemData.set("_i", "0");
		// Across all usrc records, lxp ≤ xp < hxp, and records at the same lvl share lxp and hxp.
		// For example, lvl 1 always uses 0 and 5, and lvl 5 always uses 50 and 75.
		itemData.set("hxp", 5);
		// c, dir_n, f_n, aet_n and ip_n are passed as strings even when they hold numbers or
		// "true"/"false". hp, dmg, at, de, pw, en, lvl, xp, lxp, hxp and qlty are ints. Every
		// record here keeps each key's type the same.
		itemData.set("c", "0");
		itemData.set("at", 75);
		itemData.set("aet_0", "false");
		itemData.set("xp", 0);
		itemData.set("at_0", "damage");
		itemData.set("de", 105);
		itemData.set("lxp", 0);
		itemData.set("f_0", "-26");
		itemData.set("lvl", 1);
		itemData.set("st_0", "WEAK");
		itemData.set("tg_0", "all-enemies");
		itemData.set("en", 50);
		itemData.set("pw", 73);
		itemData.set("ip_0", "false");
		itemData.set("_t","usrc");
		itemData.set("qlty", 1);
		// The record is appended only after all its keys are set.
		so.addItem(itemData);
		
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "1");
		itemData.set("dmg", 84);
		itemData.set("hp", 257);
		itemData.set("_i", "1");
		itemData.set("hxp", 5);
		itemData.set("c", "88");
		itemData.set("at", 154);
		itemData.set("aet_0", "false");
		itemData.set("xp", 0);
		itemData.set("at_0", "attack");
		itemData.set("de", 141);
		itemData.set("lxp", 0);
		itemData.set("f_0", "10000");
		itemData.set("lvl", 1);
		itemData.set("st_0", "STRONG");
		itemData.set("tg_0", "myself");
		itemData.set("en", 50);
		itemData.set("pw", 165);
		itemData.set("ip_0", "false");
		itemData.set("_t","usrc");
		itemData.set("qlty", 15);
		so.addItem(itemData);
		
		// This record has no st_0, so st_n is not present for every index.
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "0");
		itemData.set("dmg", 54);
		itemData.set("hp", 353);
		itemData.set("_i", "2");
		itemData.set("hxp", 5);
		itemData.set("c", "8");
		itemData.set("at", 63);
		itemData.set("aet_0", "false");
		itemData.set("xp", 0);
		itemData.set("at_0", "hitPoints");
		itemData.set("de", 156);
		itemData.set("lxp", 0);
		itemData.set("f_0", "-27");
		itemData.set("lvl", 1);
		itemData.set("tg_0", "one-enemy");
		// en is 50 on every usrc record except this one, _i "2", which uses 66.
		itemData.set("en", 66);
		itemData.set("pw", 101);
		itemData.set("ip_0", "false");
		itemData.set("_t","usrc");
		itemData.set("qlty", 41);
		so.addItem(itemData);
		
		// This is the first two-effect record. Index 1 gets its own dir, at, aet, ip, tg and f
		// keys, and the record carries st_1 while having no st_0.
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "0");
		itemData.set("dir_1", "1");
		itemData.set("hp", 243);
		itemData.set("_i", "3");
		itemData.set("hxp", 5);
		itemData.set("xp", 0);
		itemData.set("at_1", "round");
		itemData.set("at_0", "hitPoints");
		itemData.set("de", 147);
		itemData.set("st_1", "STUN");
		itemData.set("ip_1", "false");
		itemData.set("qlty", 1);
		itemData.set("_t","usrc");
		itemData.set("ip_0", "false");
		itemData.set("dmg", 70);
		itemData.set("c", "54");
		itemData.set("at", 108);
		itemData.set("aet_1", "false");
		itemData.set("aet_0", "false");
		itemData.set("lxp", 0);
		itemData.set("f_0", "-87");
		itemData.set("lvl", 1);
		itemData.set("tg_1", "my-direct-enemy");
		itemData.set("tg_0", "my-direct-enemy");
		itemData.set("en", 50);
		itemData.set("pw", 187);
		itemData.set("f_1", "0");
		so.addItem(itemData);
		
		// This is the only lvl 2 record: lxp 5 ≤ xp 14 < hxp 15 fits the same range rule as the
		// others.
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "2");
		itemData.set("dmg", 63);
		itemData.set("hp", 222);
		itemData.set("_i", "6");
		itemData.set("hxp", 15);
		itemData.set("c", "144");
		itemData.set("at", 99);
		itemData.set("aet_0", "false");
		itemData.set("xp", 14);
		itemData.set("at_0", "hitPoints");
		itemData.set("de", 114);
		itemData.set("lxp", 5);
		itemData.set("f_0", "-39");
		itemData.set("lvl", 2);
		itemData.set("tg_0", "all-enemies");
		itemData.set("en", 50);
		itemData.set("pw", 197);
		itemData.set("ip_0", "false");
		itemData.set("_t","usrc");
		itemData.set("qlty", 45);
		so.addItem(itemData);
		
		// Keys are set in a different order from the single-effect records above. Each key is
		// still set exactly once in this record.
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "0");
		itemData.set("dir_1", "0");
		itemData.set("hp", 294);
		itemData.set("_i", "7");
		itemData.set("hxp", 75);
		itemData.set("xp", 50);
		itemData.set("at_1", "hitPoints");
		itemData.set("at_0", "hitPoints");
		itemData.set("de", 102);
		itemData.set("ip_1", "false");
		itemData.set("qlty", 1);
		itemData.set("_t","usrc");
		itemData.set("ip_0", "false");
		itemData.set("dmg", 132);
		itemData.set("c", "65");
		itemData.set("at", 217);
		itemData.set("aet_1", "false");
		itemData.set("aet_0", "false");
		itemData.set("lxp", 50);
		itemData.set("f_0", "-66");
		itemData.set("lvl", 5);
		itemData.set("tg_1", "myself");
		itemData.set("tg_0", "all-enemies");
		itemData.set("en", 50);
		itemData.set("pw", 113);
		itemData.set("f_1", "-66");
		so.addItem(itemData);
		
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "0");
		itemData.set("dmg", 181);
		itemData.set("hp", 296);
		itemData.set("_i", "8");
		itemData.set("hxp", 75);
		itemData.set("c", "140");
		itemData.set("at", 292);
		itemData.set("aet_0", "false");
		itemData.set("xp", 50);
		itemData.set("at_0", "hitPoints");
		itemData.set("de", 109);
		itemData.set("lxp", 50);
		itemData.set("f_0", "-241");
		itemData.set("lvl", 5);
		itemData.set("tg_0", "my-direct-enemy");
		itemData.set("en", 50);
		itemData.set("pw", 100);
		itemData.set("ip_0", "false");
		itemData.set("_t","usrc");
		itemData.set("qlty", 61);
		so.addItem(itemData);
		
		// Records _i "9" and _i "24" share one layout: HEAL on index 1, aimed at all-allies, with
		// a positive f_1 (29 and 31) where their f_0 values are negative.
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "0");
		itemData.set("dir_1", "0");
		itemData.set("hp", 330);
		itemData.set("_i", "9");
		itemData.set("hxp", 75);
		itemData.set("xp", 50);
		itemData.set("at_1", "hitPoints");
		itemData.set("at_0", "hitPoints");
		itemData.set("de", 137);
		itemData.set("st_1", "HEAL");
		itemData.set("ip_1", "false");
		itemData.set("qlty", 13);
		itemData.set("_t","usrc");
		itemData.set("ip_0", "false");
		itemData.set("dmg", 140);
		itemData.set("c", "149");
		itemData.set("at", 290);
		itemData.set("aet_1", "false");
		itemData.set("aet_0", "false");
		itemData.set("lxp", 50);
		itemData.set("f_0", "-59");
		itemData.set("lvl", 5);
		itemData.set("tg_1", "all-allies");
		itemData.set("tg_0", "my-direct-enemy");
		itemData.set("en", 50);
		itemData.set("pw", 118);
		itemData.set("f_1", "29");
		so.addItem(itemData);
		
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "0");
		itemData.set("dmg", 117);
		itemData.set("hp", 298);
		itemData.set("_i", "10");
		itemData.set("hxp", 75);
		itemData.set("c", "52");
		itemData.set("at", 189);
		itemData.set("aet_0", "false");
		itemData.set("xp", 50);
		itemData.set("at_0", "hitPoints");
		itemData.set("de", 89);
		itemData.set("lxp", 50);
		itemData.set("f_0", "-58");
		itemData.set("lvl", 5);
		itemData.set("tg_0", "all-enemies");
		itemData.set("en", 50);
		itemData.set("pw", 109);
		itemData.set("ip_0", "false");
		itemData.set("_t","usrc");
		itemData.set("qlty", 18);
		so.addItem(itemData);
		
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "0");
		itemData.set("dmg", 138);
		itemData.set("hp", 309);
		itemData.set("_i", "11");
		itemData.set("hxp", 75);
		itemData.set("c", "52");
		itemData.set("at", 189);
		itemData.set("aet_0", "false");
		itemData.set("xp", 50);
		itemData.set("at_0", "hitPoints");
		itemData.set("de", 97);
		itemData.set("lxp", 50);
		itemData.set("f_0", "-69");
		itemData.set("lvl", 5);
		itemData.set("tg_0", "all-enemies");
		itemData.set("en", 50);
		itemData.set("pw", 116);
		itemData.set("ip_0", "false");
		itemData.set("_t","usrc");
		itemData.set("qlty", 61);
		so.addItem(itemData);
		
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "0");
		itemData.set("dmg", 133);
		itemData.set("hp", 311);
		itemData.set("_i", "12");
		itemData.set("hxp", 75);
		itemData.set("c", "124");
		itemData.set("at", 239);
		itemData.set("aet_0", "false");
		itemData.set("xp", 50);
		itemData.set("at_0", "hitPoints");
		itemData.set("de", 129);
		itemData.set("lxp", 50);
		itemData.set("f_0", "-199");
		itemData.set("lvl", 5);
		itemData.set("tg_0", "all-enemies");
		itemData.set("en", 50);
		itemData.set("pw", 101);
		itemData.set("ip_0", "false");
		itemData.set("_t","usrc");
		itemData.set("qlty", 11);
		so.addItem(itemData);
		
		// Records _i "13", "22" and "23" share one effect layout, with round and STUN on index 0
		// and hitPoints and POISON on index 1. They differ only in stat values, qlty and f_1 (-27,
		// -32, -31).
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "1");
		itemData.set("dir_1", "3");
		itemData.set("hp", 310);
		itemData.set("_i", "13");
		itemData.set("hxp", 75);
		itemData.set("xp", 50);
		itemData.set("at_1", "hitPoints");
		itemData.set("at_0", "round");
		itemData.set("de", 92);
		itemData.set("st_1", "POISON");
		itemData.set("st_0", "STUN");
		itemData.set("ip_1", "false");
		itemData.set("qlty", 1);
		itemData.set("_t","usrc");
		itemData.set("ip_0", "false");
		itemData.set("dmg", 152);
		itemData.set("c", "141");
		itemData.set("at", 266);
		itemData.set("aet_1", "false");
		itemData.set("aet_0", "false");
		itemData.set("lxp", 50);
		itemData.set("f_0", "0");
		itemData.set("lvl", 5);
		itemData.set("tg_1", "my-direct-enemy");
		itemData.set("tg_0", "my-direct-enemy");
		itemData.set("en", 50);
		itemData.set("pw", 92);
		itemData.set("f_1", "-27");
		so.addItem(itemData);
		
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "0");
		itemData.set("dir_1", "0");
		itemData.set("hp", 307);
		itemData.set("_i", "14");
		itemData.set("hxp", 75);
		itemData.set("xp", 50);
		itemData.set("at_1", "hitPoints");
		itemData.set("at_0", "hitPoints");
		itemData.set("de", 116);
		itemData.set("ip_1", "false");
		itemData.set("qlty", 63);
		itemData.set("_t","usrc");
		itemData.set("ip_0", "false");
		itemData.set("dmg", 147);
		itemData.set("c", "125");
		itemData.set("at", 233);
		itemData.set("aet_1", "false");
		itemData.set("aet_0", "false");
		itemData.set("lxp", 50);
		itemData.set("f_0", "-147");
		itemData.set("lvl", 5);
		itemData.set("tg_1", "one-enemy");
		itemData.set("tg_0", "my-direct-enemy");
		itemData.set("en", 50);
		itemData.set("pw", 115);
		itemData.set("f_1", "-147");
		so.addItem(itemData);
		
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "0");
		itemData.set("dmg", 144);
		itemData.set("hp", 300);
		itemData.set("_i", "18");
		itemData.set("hxp", 75);
		itemData.set("c", "124");
		itemData.set("at", 245);
		itemData.set("aet_0", "false");
		itemData.set("xp", 50);
		itemData.set("at_0", "hitPoints");
		itemData.set("de", 131);
		itemData.set("lxp", 50);
		itemData.set("f_0", "-216");
		itemData.set("lvl", 5);
		itemData.set("tg_0", "all-enemies");
		itemData.set("en", 50);
		itemData.set("pw", 98);
		itemData.set("ip_0", "false");
		itemData.set("_t","usrc");
		itemData.set("qlty", 1);
		so.addItem(itemData);
		
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "0");
		itemData.set("dmg", 136);
		itemData.set("hp", 292);
		itemData.set("_i", "19");
		itemData.set("hxp", 75);
		itemData.set("c", "52");
		itemData.set("at", 182);
		itemData.set("aet_0", "false");
		itemData.set("xp", 50);
		itemData.set("at_0", "hitPoints");
		itemData.set("de", 96);
		itemData.set("lxp", 50);
		itemData.set("f_0", "-68");
		itemData.set("lvl", 5);
		itemData.set("tg_0", "all-enemies");
		itemData.set("en", 50);
		itemData.set("pw", 110);
		itemData.set("ip_0", "false");
		itemData.set("_t","usrc");
		itemData.set("qlty", 29);
		so.addItem(itemData);
		
		// Record _i "20" is the only usrc record with a tam_0 key and the only one whose ip_0 is
		// "true". Every other ip_n and every aet_n in this block is "false".
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "2");
		itemData.set("dmg", 143);
		itemData.set("hp", 306);
		itemData.set("_i", "20");
		itemData.set("hxp", 75);
		itemData.set("c", "78");
		itemData.set("at", 256);
		itemData.set("tam_0", "attack");
		itemData.set("aet_0", "false");
		itemData.set("xp", 50);
		itemData.set("at_0", "attack");
		itemData.set("de", 110);
		itemData.set("lxp", 50);
		itemData.set("f_0", "-25");
		itemData.set("lvl", 5);
		itemData.set("st_0", "BLIND");
		itemData.set("tg_0", "all-enemies");
		itemData.set("en", 50);
		itemData.set("pw", 112);
		itemData.set("ip_0", "true");
		itemData.set("_t","usrc");
		itemData.set("qlty", 12);
		so.addItem(itemData);
		
		// Record _i "21" is the only three-effect record and the only lvl 11 one (lxp 275 ≤ xp 298
		// < hxp 330). It is also the only record with a tf key, on index 1, and it has st only on
		// index 2.
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "0");
		itemData.set("dir_1", "0");
		itemData.set("hp", 420);
		itemData.set("_i", "21");
		itemData.set("hxp", 330);
		itemData.set("xp", 298);
		itemData.set("at_2", "round");
		itemData.set("at_1", "hitPoints");
		itemData.set("at_0", "hitPoints");
		itemData.set("de", 180);
		itemData.set("st_2", "STUN");
		itemData.set("ip_1", "false");
		itemData.set("qlty", 51);
		itemData.set("_t","usrc");
		itemData.set("ip_0", "false");
		itemData.set("ip_2", "false");
		itemData.set("dmg", 263);
		itemData.set("dir_2", "1");
		itemData.set("tf_1", "vampire");
		itemData.set("c", "143");
		itemData.set("aet_2", "false");
		itemData.set("at", 404);
		itemData.set("aet_1", "false");
		itemData.set("aet_0", "false");
		itemData.set("lxp", 275);
		itemData.set("f_0", "-262");
		itemData.set("lvl", 11);
		itemData.set("tg_2", "my-direct-enemy");
		itemData.set("tg_1", "my-direct-enemy");
		itemData.set("tg_0", "my-direct-enemy");
		itemData.set("en", 50);
		itemData.set("pw", 175);
		itemData.set("f_2", "0");
		itemData.set("f_1", "-394");
		so.addItem(itemData);
		
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "1");
		itemData.set("dir_1", "3");
		itemData.set("hp", 333);
		itemData.set("_i", "22");
		itemData.set("hxp", 75);
		itemData.set("xp", 50);
		itemData.set("at_1", "hitPoints");
		itemData.set("at_0", "round");
		itemData.set("de", 96);
		itemData.set("st_1", "POISON");
		itemData.set("st_0", "STUN");
		itemData.set("ip_1", "false");
		itemData.set("qlty", 77);
		itemData.set("_t","usrc");
		itemData.set("ip_0", "false");
		itemData.set("dmg", 176);
		itemData.set("c", "141");
		itemData.set("at", 273);
		itemData.set("aet_1", "false");
		itemData.set("aet_0", "false");
		itemData.set("lxp", 50);
		itemData.set("f_0", "0");
		itemData.set("lvl", 5);
		itemData.set("tg_1", "my-direct-enemy");
		itemData.set("tg_0", "my-direct-enemy");
		itemData.set("en", 50);
		itemData.set("pw", 109);
		itemData.set("f_1", "-32");
		so.addItem(itemData);
		
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "1");
		itemData.set("dir_1", "3");
		itemData.set("hp", 313);
		itemData.set("_i", "23");
		itemData.set("hxp", 75);
		itemData.set("xp", 50);
		itemData.set("at_1", "hitPoints");
		itemData.set("at_0", "round");
		itemData.set("de", 93);
		itemData.set("st_1", "POISON");
		itemData.set("st_0", "STUN");
		itemData.set("ip_1", "false");
		itemData.set("qlty", 46);
		itemData.set("_t","usrc");
		itemData.set("ip_0", "false");
		itemData.set("dmg", 172);
		itemData.set("c", "141");
		itemData.set("at", 267);
		itemData.set("aet_1", "false");
		itemData.set("aet_0", "false");
		itemData.set("lxp", 50);
		itemData.set("f_0", "0");
		itemData.set("lvl", 5);
		itemData.set("tg_1", "my-direct-enemy");
		itemData.set("tg_0", "my-direct-enemy");
		itemData.set("en", 50);
		itemData.set("pw", 104);
		itemData.set("f_1", "-31");
		so.addItem(itemData);
		
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "0");
		itemData.set("dir_1", "0");
		itemData.set("hp", 339);
		itemData.set("_i", "24");
		itemData.set("hxp", 75);
		itemData.set("xp", 50);
		itemData.set("at_1", "hitPoints");
		itemData.set("at_0", "hitPoints");
		itemData.set("de", 143);
		itemData.set("st_1", "HEAL");
		itemData.set("ip_1", "false");
		itemData.set("qlty", 56);
		itemData.set("_t","usrc");
		itemData.set("ip_0", "false");
		itemData.set("dmg", 152);
		itemData.set("c", "149");
		itemData.set("at", 288);
		itemData.set("aet_1", "false");
		itemData.set("aet_0", "false");
		itemData.set("lxp", 50);
		itemData.set("f_0", "-62");
		itemData.set("lvl", 5);
		itemData.set("tg_1", "all-allies");
		itemData.set("tg_0", "my-direct-enemy");
		itemData.set("en", 50);
		itemData.set("pw", 125);
		itemData.set("f_1", "31");
		so.addItem(itemData);
		
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "0");
		itemData.set("dmg", 153);
		itemData.set("hp", 320);
		itemData.set("_i", "27");
		itemData.set("hxp", 75);
		itemData.set("c", "124");
		itemData.set("at", 259);
		itemData.set("aet_0", "false");
		itemData.set("xp", 50);
		itemData.set("at_0", "hitPoints");
		itemData.set("de", 132);
		itemData.set("lxp", 50);
		itemData.set("f_0", "-229");
		itemData.set("lvl", 5);
		itemData.set("tg_0", "all-enemies");
		itemData.set("en", 50);
		itemData.set("pw", 114);
		itemData.set("ip_0", "false");
		itemData.set("_t","usrc");
		itemData.set("qlty", 45);
		so.addItem(itemData);
		
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "0");
		itemData.set("dmg", 58);
		itemData.set("hp", 242);
		itemData.set("_i", "28");
		itemData.set("hxp", 5);
		itemData.set("c", "27");
		itemData.set("at", 102);
		itemData.set("aet_0", "false");
		itemData.set("xp", 0);
		itemData.set("at_0", "hitPoints");
		itemData.set("de", 66);
		itemData.set("lxp", 0);
		itemData.set("f_0", "-74");
		itemData.set("lvl", 1);
		itemData.set("tg_0", "my-direct-enemy");
		itemData.set("en", 50);
		itemData.set("pw", 87);
		itemData.set("ip_0", "false");
		itemData.set("_t","usrc");
		itemData.set("qlty", 66);
		so.addItem(itemData);
		
		// This is the last usrc record. The records after it use other _t kinds and none of the
		// usrc keys.
		itemData = new Net.ObjectVar();
		itemData.set("dir_0", "1");
		itemData.set("dmg", 86);
		itemData.set("hp", 235);
		itemData.set("_i", "29");
		itemData.set("hxp", 5);
		itemData.set("c", "30");
		itemData.set("at", 119);
		itemData.set("aet_0", "false");
		itemData.set("xp", 0);
		itemData.set("at_0", "defense");
		itemData.set("de", 61);
		itemData.set("lxp", 0);
		itemData.set("f_0", "5");
		itemData.set("lvl", 1);
		itemData.set("st_0", "ARMOR");
		itemData.set("tg_0", "myself");
		itemData.set("en", 50);
		itemData.set("pw", 25);
		itemData.set("ip_0", "false");
		itemData.set("_t","usrc");
		itemData.set("qlty", 4);
		so.addItem(itemData);

		// A single usror record whose only field besides _t is opre.
		Net.ObjectVar region = new Net.ObjectVar();
		region.set("opre", "region1");
		region.set("_t","usror");
		so.addItem(region);

		// Six usrul records, each holding just a ulid. The variable is pointed at a new ObjectVar
		// before each record's set calls, so every addItem receives a distinct object.
		Net.ObjectVar usrul;
		usrul = new Net.ObjectVar();
		usrul.set("ulid", "tut0");
		usrul.set("_t","usrul");
		so.addItem(usrul);
		
		usrul = new Net.ObjectVar();
		usrul.set("ulid", "tut1fire");
		usrul.set("_t","usrul");
		so.addItem(usrul);

		usrul = new Net.ObjectVar();
		usrul.set("ulid", "tut1water");
		usrul.set("_t","usrul");
		so.addItem(usrul);

		usrul = new Net.ObjectVar();
		usrul.set("ulid", "tut1electro");
		usrul.set("_t","usrul");
		so.addItem(usrul);

		usrul = new Net.ObjectVar();
		usrul.set("ulid", "loc1");
		usrul.set("_t","usrul");
		so.addItem(usrul);
		
		usrul = new Net.ObjectVar();
		usrul.set("ulid", "loc2");
		usrul.set("_t","usrul");
		so.addItem(usrul);
		
		// Five usrdc records with pos 0 to 4 in order. Each dc string equals the _i of a usrc
		// record above ("3", "2", "9", "6", "18"), and no dc value repeats.
		Net.ObjectVar usrdc;	
		usrdc = new Net.ObjectVar();
		usrdc.set("dc", "3");
		usrdc.set("_t","usrdc");
		usrdc.set("pos", 0);
		so.addItem(usrdc);
		
		usrdc = new Net.ObjectVar();
		usrdc.set("dc", "2");
		usrdc.set("_t","usrdc");
		usrdc.set("pos", 1);
		so.addItem(usrdc);
		
		usrdc = new Net.ObjectVar();
		usrdc.set("dc", "9");
		usrdc.set("_t","usrdc");
		usrdc.set("pos", 2);
		so.addItem(usrdc);
		
		usrdc = new Net.ObjectVar();
		usrdc.set("dc", "6");
		usrdc.set("_t","usrdc");
		usrdc.set("pos", 3);
		so.addItem(usrdc);
		
		usrdc = new Net.ObjectVar();
		usrdc.set("dc", "18");
		usrdc.set("_t","usrdc");
		usrdc.set("pos", 4);
		so.addItem(usrdc);
		
		
		// The single usrwl record uses ulid "loc1", a value that also appears among the usrul
		// records above.
		Net.ObjectVar usrwl;	
		usrwl = new Net.ObjectVar();
		usrwl.set("ulid", "loc1");
		usrwl.set("_t","usrwl");
		so.addItem(usrwl);

		// bci "21" equals the _i of the three-effect usrc record.
		Net.ObjectVar bonus;	
		bonus = new Net.ObjectVar();
		bonus.set("bci", "21");
		bonus.set("_t","usrbc");
		so.addItem(bonus);
		
		// Two usrtut records, one for each tut value.
		Net.ObjectVar tut;	
		tut = new Net.ObjectVar();
		tut.set("tut", "basic");	
		tut.set("_t","usrtut");
		so.addItem(tut);
		
		tut = new Net.ObjectVar();
		tut.set("tut", "fusion");
		tut.set("_t","usrtut");
		so.addItem(tut);

		// Seven usrar records, each pairing an ai string with an int quantity aq. The six 0_pot
		// entries are added from 6 down to 1, and the coin entry comes last.
		Net.ObjectVar usrar;
		
		usrar = new Net.ObjectVar();
		usrar.set("ai", "0_pot6");
		usrar.set("aq", 3);
		usrar.set("_t","usrar");
		so.addItem(usrar);
		
		usrar = new Net.ObjectVar();
		usrar.set("ai", "0_pot5");
		usrar.set("aq", 9);
		usrar.set("_t","usrar");
		so.addItem(usrar);		
		
		usrar = new Net.ObjectVar();
		usrar.set("ai", "0_pot4");
		usrar.set("aq", 4);
		usrar.set("_t","usrar");
		so.addItem(usrar);
		
		usrar = new Net.ObjectVar();
		usrar.set("ai", "0_pot3");
		usrar.set("aq", 4);
		usrar.set("_t","usrar");
		so.addItem(usrar);
		
		usrar = new Net.ObjectVar();
		usrar.set("ai", "0_pot2");
		usrar.set("aq", 5);
		usrar.set("_t","usrar");
		so.addItem(usrar);
		
		usrar = new Net.ObjectVar();
		usrar.set("ai", "0_pot1");
		usrar.set("aq", 4);
		usrar.set("_t","usrar");
		so.addItem(usrar);
		
		// This is the only usrar entry whose ai does not start with 0_, and it has the largest aq
		// (210). The pot quantities above are 3, 9, 4, 4, 5 and 4.
		usrar = new Net.ObjectVar();
		usrar.set("ai", "1_Coins");
		usrar.set("aq", 210);
		usrar.set("_t","usrar");
		so.addItem(usrar);
	}
}
