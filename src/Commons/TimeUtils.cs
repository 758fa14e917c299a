/*
 * Time helpers: a stopwatch keyed by string, conversions between DateTime and two server time
 * formats, and countdown strings. UpdateServerTime or UpdateServerStandardModificationTime stores
 * the offset between the device clock and the server clock. TimeSpanFromTicks applies that offset,
 * so each countdown is measured against the estimated server time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Commons
{
    public static class TimeUtils
    {
		/// <summary>
		/// Device ticks minus server ticks at the last sync. It stays zero until one of the Update
		/// methods runs, so until then countdowns use the device clock.
		/// </summary>
		private static long _deltaServerDeviceTicks = 0l;
        private static DateTime _beginOfTime = new DateTime( 1970, 1, 1 );

		private static readonly Dictionary<string, float> TimeCheckDictionary = new Dictionary<string, float>();
	
		public static void CheckStart (string key)
		{
			if( TimeCheckDictionary.ContainsKey(key) )
			{
				throw new Exception("Duplicated checking key ["+key+"]");
			}
			
			TimeCheckDictionary.Add( key, Time.realtimeSinceStartup );
		}
		
		public static void CheckEnd (string key)
		{
			float value;
			
			if( !TimeCheckDictionary.TryGetValue( key, out value) )
			{
				throw new Exception("Missing checking key ["+key+"]");
			}
			
			// The key is never removed, so a later CheckStart with the same key throws. The logged
			// value is in seconds.
			Debug.LogError("***** Time for ["+key+"]: ["+(Time.realtimeSinceStartup - value)+"]");	
		}

		public static long BeginOfTimeTicks
        {
            get
            {
                return _beginOfTime.Ticks;
            }
        }

		public static long NowTicks {
			get {
				return DateTime.Now.Ticks;
			}
		}

		public static long NowInMillis {
			get {
				// Counts milliseconds since DateTime.MinValue in local time, not since 1970. It
				// suits differences between two readings rather than comparison with server
				// millis.
				return (long)TimeSpan.FromTicks(NowTicks).TotalMilliseconds;
			}
		}


		public static TimeSpan TimeSpanForServerMillisTime( long serverTime ) {
			return TimeSpanFromTicks( ServerMillisTimeToDateTime( serverTime ).Ticks );
		}

		public static TimeSpan TimeSpanForStandardModificationTime ( long serverStandardModificationTime )
		{
			return TimeSpanFromTicks (StandardModificationTimeToDateTime (serverStandardModificationTime).Ticks);
		}

		public static TimeSpan TimeSpanFromTicks( long ticks ) {
			// ticks - (NowTicks - delta) is the target minus the estimated server now. The result
			// is positive for a future moment and negative once that moment has passed.
			return TimeSpan.FromTicks (ticks - NowTicks + _deltaServerDeviceTicks);
		}
		
		public static DateTime ServerMillisTimeToDateTime( long serverTime ) {
			if ( serverTime <= 0 )
			{
				return DateTime.Now;
			}
			// One millisecond is 10,000 ticks, so a serverTime of 1000 lands 10,000,000 ticks, one
			// second, after the 1970 origin. Zero or negative input returns the device's current
			// time instead.
			return new DateTime( ( serverTime * 10000 ) + TimeUtils.BeginOfTimeTicks );
		}

		public static long DateTimeToServerMillisTime (DateTime dateTime) {
			return (dateTime.Ticks - TimeUtils.BeginOfTimeTicks) / 10000;
		}

		public static DateTime StandardModificationTimeToDateTime( long serverStandardModificationTime ) {
			if ( serverStandardModificationTime <= 0 )
			{
				return DateTime.Now;
			}
			var serverTimeString = serverStandardModificationTime.ToString ();
			// The number is read as a 15-digit string: a two-digit year after 2000, then month,
			// day, hour, minute and second, then three digits of milliseconds. Padding restores
			// the leading zeros the long drops, so a 14-digit value gets one zero and every field
			// stays at its fixed offset.
			serverTimeString = serverTimeString.PadLeft (15,'0');

			return new DateTime (Year(serverTimeString), Month(serverTimeString), Day(serverTimeString), Hour(serverTimeString), Minute(serverTimeString), Seconds(serverTimeString), Milliseconds(serverTimeString)); 
		}
		public static int Year( string serverTimeString ) {
			return 2000 + Convert.ToInt32 (serverTimeString.Substring (0, 2));
		}
		public static int Month( string serverTimeString ) {
			return Convert.ToInt32 (serverTimeString.Substring (2, 2));
		}
		public static int Day( string serverTimeString ) {
			return Convert.ToInt32 (serverTimeString.Substring (4, 2));
		}
		public static int Hour( string serverTimeString ) {
			return Convert.ToInt32 (serverTimeString.Substring (6, 2));
		}
		public static int Minute( string serverTimeString ) {
			return Convert.ToInt32 (serverTimeString.Substring (8, 2));
		}
		public static int Seconds( string serverTimeString ) {
			return Convert.ToInt32 (serverTimeString.Substring (10, 2));
		}
		public static int Milliseconds( string serverTimeString ) {
			return Convert.ToInt32 (serverTimeString.Substring (12, 3));
		}

		public static void UpdateServerTime( long serverTime ) {
			_deltaServerDeviceTicks = NowTicks - ServerMillisTimeToDateTime( serverTime ).Ticks;
		}
		

		public static void UpdateServerStandardModificationTime ( long serverStandardModificationTime )
		{
			_deltaServerDeviceTicks = NowTicks - StandardModificationTimeToDateTime( serverStandardModificationTime ).Ticks;
		}

		public static string ConvertDateToString(long date) {
			return ConvertDateToString (date , true);
		}
		
		public static string ConvertDateToString(long date , bool includeSeconds) {
			return ConvertTimeSpanToString( TimeSpanForServerMillisTime( date ), includeSeconds );
		}

		public static string ConvertTimeSpanToString(TimeSpan timeSpan) {
			return ConvertTimeSpanToString (timeSpan, true);
		}

		public static string ConvertTimeSpanToString(TimeSpan timeSpan , bool includeSeconds) {
			StringBuilder result = new StringBuilder();

			// Negative components, from a moment already past, are clamped to 0. Example: 1 day 2
			// h 3 min 4 s gives "1d 2h 3m 4s", or "1d 2h 3m" without seconds.
			result.Append(timeSpan.Days < 0 ? 0 : timeSpan.Days);
			result.Append("d ");
			result.Append(timeSpan.Hours < 0 ? 0 : timeSpan.Hours);
			result.Append("h ");
			result.Append(timeSpan.Minutes < 0 ? 0 : timeSpan.Minutes);
			result.Append("m");

		    if (!includeSeconds) return result.ToString();
		    result.Append(" ");
		    result.Append(timeSpan.Seconds < 0 ? 0 : timeSpan.Seconds);
		    result.Append("s");

		    return result.ToString();
		}

    }
}
