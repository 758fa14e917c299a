using System;
using System.Collections.Generic;

using Net;
using Bean;

public class TutorialResolverService : AbstractAPI 
{
	/// <summary>
	/// Local record of completed tutorials; it is used only to skip repeat saves from this
	/// instance.
	/// </summary>
	public readonly List<string> TutorialsDone = new List<string>();

	#region Instance management
	
	/// <summary>
	/// Initializes a new instance of the <see cref="TutorialResolverService" /> class.
	/// </summary>
	public TutorialResolverService()
	{
	}
	
	#endregion // Instance management
	
	#region Service API specific methods

	public void SaveMainTutorialDone() 
	{
		// Marks "basic" done only locally; nothing is sent to the server.
		TutorialsDone.Add("basic");
	}

	/// <summary>
	///Save the tutorial with the given Key and invokes the given okCallback.
	/// </summary>
	public void SaveTutorialDone(string tutorialKey, Action okCallback)
	{
		// A repeated key calls back at once with no server call; a null callback is allowed here.
		if(TutorialsDone.Contains(tutorialKey)) 
		{
			if(okCallback != null) 
			{
				okCallback();
			}
			return;
		}
		//Add it here to prevent multiple calls to the server for the same tutorial
		TutorialsDone.Add(tutorialKey); 

		SharedObject inputSO = new SharedObject();
		ObjectVar inputObjVar = inputSO.ObjectVar;
		
		inputObjVar.set("tut", tutorialKey);
		
		ServiceProvider.Instance.getRemoteService()
			.Call(inputSO, "trs", GenericEmptyResponse, GenericNetworkProblemsHandler, okCallback);
	}
	
	#endregion // Service API specific methods
}
