/*
 * Sends the ids of potions chosen for battle, one item each. A null list throws before anything
 * else happens.
 */
using System;
using System.Collections.Generic;
using Net;

public class ModifyItemInventoryForBattleService : AbstractAPI {

	public ModifyItemInventoryForBattleService ()
	{
	}

	public void ModifyItemInventory(List<Potion> items, Action okCallback)
	{
		if (items == null) {
			throw new Exception ("items list cannot be null!");
		}
		var reqSO = new SharedObject ();
		foreach (Potion item in items) {
			ObjectVar objectVar = new ObjectVar ();
			reqSO.addItem (objectVar);
			objectVar.set ("itmid", item.Id);
		}

		// The main tutorial is marked done before the request is issued and whatever the request's
		// outcome, but only when it is not already completed.
		if (ModelLocator.instance.UserInfo.HasCompletedMainTutorial() == false)
		{
			ModelLocator.instance.TutorialResolverService.SaveMainTutorialDone ();
		}

		ServiceProvider.Instance.getRemoteService().Call(reqSO,"miifbs", this.GenericEmptyResponse, this.GenericNetworkProblemsHandler, okCallback);
	}
}
