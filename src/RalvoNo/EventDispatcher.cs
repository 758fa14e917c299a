/*
 * Single eagerly created string event bus: listeners add or remove callbacks, and DispatchEvents
 * passes a type such as CLOSE or OPEN to all of them.
 */
using System;

namespace RalvoNo
{
public class EventDispatcher
{
    public const string CLOSE = "close";
    public const string OPEN = "open";
    
	private EventDispatcher() { }    

    public event Action<string> OnEventDispatcher;

    private static readonly EventDispatcher instance = new EventDispatcher();


    public static EventDispatcher Instance
    {
        get
        {
            return instance;
        }
    }

    public void AddEvent(Action<string> callback)
    {
        OnEventDispatcher += callback;
    }

    public void RemoveEvent(Action<string> callback)
    {
        OnEventDispatcher -= callback;
    }

    public void DispatchEvents(string type)
    {
        // With no subscribers the delegate is null, and invoking it would throw.
        if (OnEventDispatcher != null)
        {
            OnEventDispatcher(type);
        }
    }  
}
}
