using System;

namespace Commons
{
	/// <summary>
	/// Keeps an int combined with a random mask, so the plain value is not in memory; the int twin
	/// of SafeLong.
	/// </summary>
	[Serializable]
	public class SafeInteger
	{
		private int _mask;

		private int _safeValue;

		public SafeInteger(int n)
		{
			this.Number = n;
		}

		public int Number {
			get {
				return _safeValue - _mask - 7;
			}
			set
			{
				// A new mask on every write, as in SafeLong.
				_mask = RandomUtils.Instance.FastInt( 18045 );
				_safeValue = _mask + value + 7;
			}
		}
	}
}
