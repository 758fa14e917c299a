/*
 * A singleton store, one per type argument, for shared objects and byte arrays. It reads and
 * writes through DatabasePersistence and keeps an in-memory cache only for keys that start with
 * "c_". Reads check the cache first, then load from persistence and keep the result; writes update
 * the cache before persisting.
 */
using System;
using System.Collections.Generic;
using Net;

namespace Memory {
	public class Database<TE> where TE : SharedObject
	{
		private readonly Dictionary<string, object> _cache = new Dictionary<string, object>();

		private Database() 
		{
		}

		public static readonly Database<TE> Instance = new Database<TE>();

		/**
     * Utilidad para no Romper los llamados existentes en la aplicacion
     */
		public TE Get(string key)
		{
			return Get(key, true);
		}

		public byte[] GetBinaryData(string key, bool ReadAsResource)
		{
			object resultObject;
			bool cacheable;
			
			// A cached null counts as a miss, so a key whose stored value is null is read from
			// persistence again on every call.
			this.TryGetFromCache(key, out cacheable, out resultObject);
			if (resultObject != null)
			{
				return (byte[])resultObject;
			}
			
			resultObject = DatabasePersistence<TE>.Instance.ReadBinaryData( key, ReadAsResource );
			if( cacheable ) 
			{
				_cache[ key ] = resultObject;
			}
			
			return (byte[])resultObject;
		}

		public TE Get(string key, bool ReadAsResource)
		{
			object resultObject;
			bool cacheable;

			this.TryGetFromCache(key, out cacheable, out resultObject);
			if (resultObject != null)
			{
				return (TE)resultObject;
			}

			resultObject = DatabasePersistence<TE>.Instance.Read(key, ReadAsResource);
			if (cacheable)
			{
				_cache[key] = resultObject;
			}

			return (TE)resultObject;
		}

        public void TryGetFromCache(string key, out bool cacheable, out object resultObject)
        {
            resultObject = null;
            cacheable = IsCacheable(key);
            object memoizedResult;
            if (cacheable && _cache.TryGetValue(key, out memoizedResult))
            {
                resultObject = memoizedResult;
            }
        }

        public static bool IsCacheable( string key ) {
			// Example: "c_items" is cached, while "items" is read from persistence on every Get.
			return key.StartsWith("c_");
		}
		
		
		/**
     * Utilidad para no Romper los llamados existentes en la aplicacion
     */
		public void Put(string key, TE value)
		{
			this.Put(key, value, true);
		}

		public void Put( string key, TE value, bool WriteAsResource )
		{
		    // A null value is ignored, so neither the cache nor persistence changes.
		    if( value == null ) {
				return;
			}
				
			if ( IsCacheable( key ) ) {
				_cache[ key ] = value;
			}
			
			DatabasePersistence<TE>.Instance.Write( key, value, WriteAsResource );
		}

		public void PutBinaryData(string key, byte[] value, bool WriteAsResource)
		{
		    if(value == null) {
				return;
			}

			if (IsCacheable(key)) {
				_cache[key] = value;
			}

			DatabasePersistence<TE>.Instance.WriteBinaryData(key, value, WriteAsResource);
		}

		public bool Exists( string key ) {
			return DatabasePersistence<TE>.Instance.ExistsFile( key );
		}

		public void Remove( string key) {
			DatabasePersistence<TE>.Instance.Remove ( key );
			// Both the stored entry and any cached copy are removed, so a later Get reloads from
			// persistence.
			_cache.Remove( key );
		}
	}
}
