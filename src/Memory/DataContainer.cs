/*
 * Stores objects by Id, in a dictionary for lookup and in a list that keeps insertion order for
 * GetAll. Add, Remove and Clear update both collections together.
 */
using System;
using System.Collections.Generic;
using Net;

namespace Memory
{
	public class DataContainer<T> where T : WithIdObjectVar
	{
		private readonly Dictionary<string, T> map = new Dictionary<string, T>();
		private readonly List<T> sortedItems = new List<T>();
		
		public void Add(T t)
		{
			T alreadyExistent;
			if(TryGet (t.Id, out alreadyExistent))
			{
				// A duplicate Id is copied into the stored instance through set, which keeps that
				// instance and its place in the list.
				alreadyExistent.set(t);
				return;
			}
			
			sortedItems.Add(t);
		    map.Add(t.Id, t);
		}

		public void AddAll(List<T> list)
		{
			foreach(T t in list)
				Add(t);
		}


		public  bool TryGet (string id, out T result)
		{
			return map.TryGetValue(id, out result);
		}

		public T Get( string id ) {
			if( !map.ContainsKey( id ) ) {
				throw new Exception( "The key ["+ id +"] doesnt exists in the DataContainer." );
			}
			return map[ id ];
		}
		
		public List<T> GetMultiple( List<string> ids ) {
			List<T> r = new List<T>();
			foreach( string id in ids ) {
				r.Add( map[ id ] );
			}
			
			return r;
		}
		
		public List<T> GetAll() {
			// Returns the internal list itself, so changes the caller makes also change the
			// container.
			return sortedItems ;
		}
		
		public void Clear() {
			map.Clear();
            sortedItems.Clear();
		}
		
		public bool Remove( T t) {
			bool exists = map.ContainsKey( t.Id );
			if (exists)
			{
				// Removes the instance stored under that Id, which may be a different object from
				// t.
				sortedItems.Remove(map[t.Id]);
				map.Remove(t.Id);
			}

			return exists;
		}
	}
}
