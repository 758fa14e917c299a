/*
 * Picks one of several weighted items whose integer weights must add up to 100. Items are added
 * with Add, and Finish checks the total and sorts the items by descending weight. Only after that
 * can Get or GetRandom map a number from 1 to 100 onto an item through running sums.
 */
using System.Collections.Generic;
using System;

namespace Commons {

	public class Probability<TE> {

		private readonly List<Pair<TE>> _list = new List<Pair<TE>>();
		private bool _isFinished;

		public bool IsFinished {
			get {
				return _isFinished;
			}
		}

		public TE GetRandom() {
			return this.Get(RandomUtils.Instance.FastInt(1, 101));
		}

		public void Finish() {
			_isFinished = true;
			int prob = 0;
			foreach(Pair<TE> pair in _list) {
				prob += pair.Value;
			}
			if (prob != 100) {
				throw new Exception("Invalid probability settings. Expected was 100 result was " + prob);				
			}
			_list.Sort();
		}

		/// <summary>
		/// Weights 70 and 30 give running sums 70 and 100, so a value from 1 to 70 returns the
		/// first item and 71 to 100 returns the second. A value above 100 falls through to the
		/// throw.
		/// </summary>
		public TE Get(int value) {
			if (!_isFinished) {
				throw new Exception("Probability is not finished. Call it!, Alex");				
			}
			int prob = 0;
			foreach(Pair<TE> pair in _list) {
				prob += pair.Value;
				if (value <= prob) {
					return pair.TheObject;
				}
			}	
			throw new Exception("Invalid probability settings. Expected was 100 result was " + prob);
		}

		public void Add(TE anObject, int value) {
			Pair<TE> pair = new Pair<TE>(anObject, value);
			_list.Add(pair);
		}

	}

	public class Pair<TE> : IComparable<Pair<TE>> {

		public readonly TE TheObject;
		public readonly int Value;

		public Pair(TE anObject, int value) {
			TheObject = anObject;
			Value = value;
		}

		public int CompareTo(Pair<TE> other) {
		    // The operands are reversed, so Sort puts the highest weight first.
		    return other.Value.CompareTo(this.Value);
		}

	}
}
