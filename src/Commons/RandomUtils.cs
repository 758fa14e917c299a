using System;
using System.Security.Cryptography;

namespace Commons
{
	public sealed class RandomUtils
	{
		public static readonly RandomUtils Instance = new RandomUtils();

		private const string CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		private RandomUtils()
		{
		}

		/// <summary>
		/// Upper-case letters, e.g. for object names and ids.
		/// </summary>
		public string FastString(int length)
		{
			var chars = new char[length];
			for (int i = 0; i < length; i++)
				chars[i] = CHARS[Random.Shared.Next(CHARS.Length)];
			return new string(chars);
		}

		public int FastInt(int maxExclusive)
		{
			return Random.Shared.Next(maxExclusive);
		}

		public int FastInt(int minInclusive, int maxExclusive)
		{
			return Random.Shared.Next(minInclusive, maxExclusive);
		}

		/// <summary>
		/// From the cryptographic generator, for picks that must not be predictable.
		/// </summary>
		public int SecuredInt(int maxExclusive)
		{
			return RandomNumberGenerator.GetInt32(maxExclusive);
		}
	}
}
