/*
 * Chooses one of several results at random, each weighted by its probability. Weights need not sum
 * to 1, since each is drawn in proportion to its share of the total. A shared System.Random can be
 * passed in so that draws follow one seeded sequence.
 */
using System;
using System.Collections.Generic;

public class ObjProbability<Result> : IDisposable {
	protected System.Random _random;

	private List<Entry> _entries;
	public ObjProbability() : this(new System.Random()) {
	}

	public ObjProbability(int seed) : this(new System.Random(seed)) {
	}

	public ObjProbability(System.Random random) {
		_random = random;
		_entries = new List<Entry>();
	}

	public void Add(Result result, float probability) {
		_entries.Add(new Entry(probability, result));
	}

	public Result GetResult() {
		if (_entries.Count == 0) {
			throw new Exception("No hay ningun objeto posible para elegir!");
		}
		// A single entry is returned whatever its weight, even zero.
		if (_entries.Count == 1) {
			return (Result)_entries[0].result;
		}
		
		float total = 0.0f;
		foreach (Entry e in _entries) {
			total += e.probability;
		}

		if (total <= 0) {
			throw new Exception("La suma de todas las probabilidades es 0! No puedo elegir ningun objeto!");
		}

		// For example, with weights 0.8 and 0.2, a draw of 0.5 falls under the first running sum
		// of 0.8, and a draw of 0.85 falls under the second sum of 1.0.
		float randomNumber = total * (float)_random.NextDouble();
		float total2 = 0;
 		foreach (Entry e in _entries) {
			total2 += e.probability;
			if (randomNumber < total2) {
				return (Result)e.result;
			}
		}
 
		throw new Exception("No pude elegir un item de la lista! Ver el codigo!");
	}

	public void Dispose() {
		if (_entries != null) {
			foreach (Entry e in _entries) {
				if (e != null) {
					e.Dispose();
				}
			}
			_entries.Clear();
		}
		_entries = null;
	}

	class Entry : IDisposable {
		public float probability;
		public object result;

		public Entry(float probability, object result) {
			this.probability = probability;
			this.result = result;
		}

		public void Dispose() {
			result = null;
		}
	}
}
