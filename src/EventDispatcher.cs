/*
 * Single shared dispatcher that passes each dispatched string type, such as the open and close
 * constants, to every subscribed handler. Dispatching with no subscribers does nothing.
 */
using System;

public class EventDispatcher{
	
	public event Action<string> OnEventDispatcher;
	
	//Constants
	public const string CLOSE = "close";
	public const string OPEN = "open";
	
	private EventDispatcher(){
	}
	
	private static readonly EventDispatcher instance = new EventDispatcher();
	
	public static EventDispatcher Instance{
		get{
			return instance;
		}
	}
	
	public void AddEvent(Action<string> callback){
		OnEventDispatcher += callback;
	}
	
	public void RemoveEvent(Action<string> callback){
		OnEventDispatcher -= callback;
	}
	
	/// <summary>
	/// Handlers receive the raw type string and must filter it themselves.
	/// </summary>
	public void DispatchEvents(string type){
		if(OnEventDispatcher != null)
			OnEventDispatcher(type);
	}
}
