/*
 * Shared helpers for test setup. They set user energy through a delegate, add user items that mark
 * a location as unlocked or won by its id, and put English localization strings into the server
 * parameters, keeping one entry per key.
 */
using System;
using Net;

using IxvoDex.Commons;
using IxvoDex.Tests;

public class TestUtils {

	public static Action<UserInfo, SharedObject> SetEnergyToUser(string gameEventId, int energy, int maxEnergy){
		return delegate(UserInfo user, SharedObject serverParameters) {
			user.ObjectVar.set("usregy", energy);
			user.ObjectVar.set("usrmey", maxEnergy);
		};
	}
	
	public static void UnlockLocation(UserInfo user, Location location) {
		ObjectVar userLocation = new ObjectVar ();
		userLocation.set("_t", "usrul");
		userLocation.set("ulid", location.Id);
		user.addItem(userLocation);
	}
	
	public static void WonLocation(UserInfo user, Location location) {
		ObjectVar userLocation = new ObjectVar ();
		userLocation.set("_t", "usrwl");
		userLocation.set("ulid", location.Id);
		user.addItem(userLocation);
	}

	public static void AddLocalizationString (SharedObject serverParameters, string key, string value) {
		// Drops every item whose key equals "en|" plus the key before adding the new one, so the
		// last value written for a key is the only one kept.
		serverParameters.Items.Filter (item => item.getString ("k") == "en|" + key).ForEach (duplicated => serverParameters.removeItem (duplicated));
		ObjectVar locale = new ObjectVar ();
		locale.set ("_t", "loc");
		locale.set ("k", "en|" + key);
		locale.set ("v", value);
		serverParameters.addItem (locale);
	}
}
