/*
 * Typed enumeration base: each constructed instance registers itself by Id in a dictionary kept
 * per T, and GetFrom looks it up, returning null when unknown.
 */
using System.Collections.Generic;

public abstract class AbstractEnum<T> where T : AbstractEnum<T>
{
	protected static readonly Dictionary<string, T> _all = new Dictionary<string, T>();
	
	public readonly string Id;
	
	protected AbstractEnum(string _id)
	{
		this.Id = _id;
		// A later instance with the same id replaces the earlier one in the registry.
		_all[_id] = (T)this;
	}
	
	public static T GetFrom(string id)
	{
		T enumType;
		if (_all.TryGetValue(id, out enumType)) {
			return enumType;
		}
		return null;
	}
}
