/*
 * LINQ-like extension helpers built on plain enumeration: counting, indexing, slicing, splitting,
 * filtering, min and max, summing and random filling. Results are returned as new lists or arrays
 * rather than lazy sequences. Several methods enumerate a sequence more than once, for example
 * First and Last count it and then walk it again in Get. A sequence passed to them must therefore
 * give the same elements on each pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IxvoDex.Commons {

    public static class IEnumerableExtensions {

    	/// <summary>
    	/// Keys already present in dictionary are overwritten with the value from otherDictionary.
    	/// </summary>
    	public static void AddRange<T1, T2>(this IDictionary<T1, T2> dictionary, IDictionary<T1, T2> otherDictionary){
    		foreach(var pair in otherDictionary) {
    			dictionary[pair.Key] = pair.Value;
    		}
    	}

    	public static int Count<T>(this IEnumerable<T> enumerable) {
    		int count = 0;
			foreach (T element in enumerable) {
				count++;
			}
			return count;
    	}

		public static int Count<T>(this IEnumerable<T> enumerable, Func<T, bool> filter) {
    		int count = 0;
			foreach (T element in enumerable) {
				if (filter(element)) {
					count++;
				}
			}
			return count;
    	}

    	/// <summary>
    	/// An empty sequence gives default(T) instead of throwing.
    	/// </summary>
    	public static T First<T>(this IEnumerable<T> enumerable) {
    		if (enumerable.Count() == 0) {
    			return default(T);
    		}
			return enumerable.Get(0);
    	}

		public static T First<T>(this IEnumerable<T> enumerable, Func<T, bool> filter) {
			return enumerable.Filter(filter).First();
    	}

    	public static List<T> Firsts<T>(this IEnumerable<T> enumerable, int count) {
			return enumerable.SubList(0, count);
    	}

		public static List<T> SubList<T>(this IEnumerable<T> enumerable, int fromPosition) {
			return enumerable.SubList(fromPosition, -1);
    	}

    	/// <summary>
    	/// A count of -1 means everything from fromPosition to the end. For example, SubList(2, 3)
    	/// on 10 elements keeps indices 2, 3 and 4, because the loop stops once i reaches 5.
    	/// </summary>
    	public static List<T> SubList<T>(this IEnumerable<T> enumerable, int fromPosition, int count) {
    		List<T> list = new List<T>(count < 0 ? 0 : count);
    		IEnumerator<T> enumerator = enumerable.GetEnumerator();
			for(int i=0; enumerator.MoveNext() && (count == -1 || i < (fromPosition+count)); i++) {
				if (i >= fromPosition) {
					list.Add(enumerator.Current);
				}
			}
			return list;
    	}

		/// <summary>
		/// Seven elements with a group size of 3 give groups of 3, 3 and 1, and the last group
		/// holds the remainder.
		/// </summary>
		public static List<List<T>> Split<T>(this List<T> list, int quantityPerSplitGroup) {
			List<List<T>> listOfLists = new List<List<T>>();
			for(int i=0; i<list.Count; i+= quantityPerSplitGroup) {
				List<T> newlistOfLists = new List<T>();
				listOfLists.Add(newlistOfLists);
				for (int j=i; j<i+quantityPerSplitGroup && j<list.Count; j++) {
					newlistOfLists.Add(list[j]);
				}
			}	
			return listOfLists;
		}

    	/// <summary>
    	/// Throws ArgumentException for an index outside 0 to Count minus 1. Otherwise the sequence
    	/// is walked again until the index is reached.
    	/// </summary>
    	public static T Get<T>(this IEnumerable<T> enumerable, int index) {
			if (index < 0 || index >= enumerable.Count()) {
				throw new ArgumentException("Index is out of range!");
			}
			int i = 0;
			IEnumerator<T> enumerator = enumerable.GetEnumerator();
			while (enumerator.MoveNext()) {
				if (i++ == index) {
					return enumerator.Current;
				}
			}
			return default(T);
    	}

		public static T Max<T, TC>(this IEnumerable<T> enumerable, Func<T, TC> getComparable) where TC : IComparable {
			return enumerable.CompareEachElement(getComparable, MaxComparer);
		}

		public static T Min<T, TC>(this IEnumerable<T> enumerable, Func<T, TC> getComparable) where TC : IComparable {
			return enumerable.CompareEachElement(getComparable, MinComparer);
		}

		/// <summary>
		/// Keeps the first element and replaces it only when the comparer returns true for the kept
		/// key against the current key. Because the comparisons are strict, ties keep the earliest
		/// element. For example, Max over keys 3, 7, 7 returns the first 7. An empty sequence gives
		/// default(T).
		/// </summary>
		public static T CompareEachElement<T, TC>(this IEnumerable<T> enumerable, Func<T, TC> getComparable, Func<IComparable, IComparable, bool> comparer) where TC : IComparable {
			IEnumerator<T> enumerator = enumerable.GetEnumerator();
			T obj = !enumerator.MoveNext() ? default(T) : enumerator.Current;
			while (enumerator.MoveNext()) {
				if (comparer(getComparable(obj), getComparable(enumerator.Current))) {
					obj = enumerator.Current;
				}
			}
			return obj;
		}

		/// <summary>
		/// An empty list makes the indexer throw.
		/// </summary>
		public static T RemoveFirst<T>(this IList<T> list) {
			T obj = list[0];
			list.RemoveAt(0);
			return obj;
		}

		/// <summary>
		/// Remove deletes the first element equal to the last one. With duplicates, that can be an
		/// earlier slot than the last.
		/// </summary>
		public static T RemoveLast<T>(this IList<T> list) {
			T obj = list.Last();
			list.Remove(obj);
			return obj;
		}

		public static int Sum<T>(this IEnumerable<T> enumerable, Func<T, int> getIntElement) {
			int sum = 0;
			foreach (T element in enumerable) {
				sum += getIntElement(element);
			}
			return sum;
		}


		public static T Last<T>(this IEnumerable<T> enumerable) {
    		if (enumerable.Count() == 0) {
    			return default(T);
    		}
			return enumerable.Get(enumerable.Count() - 1);
    	}

		public static T Last<T>(this IEnumerable<T> enumerable, Func<T, bool> filter) {
			return enumerable.Filter(filter).Last();
    	}

    	public static List<T> Lasts<T>(this IEnumerable<T> enumerable, int fromPosition) {
			return enumerable.SubList(fromPosition);
    	}

		/// <summary>
		/// Draws from a copy of source without replacement, so each source element is tried at most
		/// once. Elements already in destination are skipped. The destination can end shorter than
		/// resultListLength if source runs out.
		/// </summary>
		public static void FillListWithRandomElementsFrom<T>(this ICollection<T> destination, IEnumerable<T> source, int resultListLength) {
			if (destination.Count >= resultListLength) {
				return;
			}
		    List<T> list = new List<T>(source);
		    while (list.Count > 0 && destination.Count < resultListLength) {
		        int pos = UnityEngine.Random.Range(0, list.Count);
		        T randomElement = list[pos];
		        if (!destination.Contains(randomElement)) {
		            destination.Add(randomElement);
		        }
		        list.Remove(randomElement);
		    }
		}

		/// <summary>
		/// The less-priority source is used only for the slots the more-priority source could not
		/// fill.
		/// </summary>
		public static void FillListWithRandomElementsFrom<T>(this ICollection<T> destination, IEnumerable<T> morePrioritySource, IEnumerable<T> lessPrioritySource, int resultListLength) {
			destination.FillListWithRandomElementsFrom(morePrioritySource, resultListLength);
			if (destination.Count < resultListLength) {
				destination.FillListWithRandomElementsFrom(lessPrioritySource, resultListLength);
			}
		}

		public static List<T> Filter<T>(this IEnumerable<T> enumerable, Func<T, bool> filter) {
	        // Half the count is only an initial capacity, and the list grows as needed.
	        List<T> list = new List<T>(enumerable.Count()/2);
	        foreach (T element in enumerable) {
	            if (filter(element)) {
	                list.Add(element);
	            }
	        }
	        return list;
	    }

		public static T[] ToArray<T>(this IEnumerable<T> enumerable) {
			T[] array = new T[enumerable.Count()];
			int index = 0;
			foreach (T element in enumerable) {
				array[index++] = element;
			}
			return array;
	    }

	    public static List<NT> Transform<T, NT>(this IEnumerable<T> enumerable, Func<T,NT> transform) {
	        List<NT> list = new List<NT>(enumerable.Count());
	        foreach (T element in enumerable) {
	            list.Add(transform(element));
	        }
	        return list;
	    }

		/// <summary>
		/// Returns true when the candidate is larger, so Max moves to it.
		/// </summary>
		private static bool MaxComparer(IComparable anElement, IComparable anotherElement) {
	        return anElement.CompareTo(anotherElement) < 0;
	    }
	
		private static bool MinComparer(IComparable anElement, IComparable anotherElement) {
	        return anElement.CompareTo(anotherElement) > 0;
	    }
	}

}
