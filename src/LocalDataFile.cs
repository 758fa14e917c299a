/*
 * Base for per-type local data singletons. The static constructor runs once per closed T: it
 * creates T, then loads the stored SharedObject under FileName, or starts an empty one if none is
 * stored. SaveChanges writes the whole object back under the same name.
 */
using System;
using Net;
using Memory;

public abstract class LocalDataFile<T> where T : LocalDataFile<T>, new()
{
	public static T Instance;

	static LocalDataFile() {
		Instance = new T();
		Instance.SharedObject = (Memory.Database<Net.SharedObject>.Instance.Get(Instance.FileName, false));

		if (Instance.SharedObject == null) {
			Instance.SharedObject = new Net.SharedObject();
		}
	}

	protected LocalDataFile() {
	}

	protected Net.SharedObject SharedObject;
	
	protected abstract string FileName {
		get;
	}
	
	protected Net.ObjectVar ObjectVar {
		get {
			return SharedObject.ObjectVar;
		}
	}

	protected void SaveChanges() {
		Memory.Database<Net.SharedObject>.Instance.Put(FileName, SharedObject, false);
	}
}
