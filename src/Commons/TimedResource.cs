/*
 * Tracks a resource that regenerates one unit per fixed period. It keeps an anchor time in
 * NowInMillis units, and the anchor moves forward by whole periods as units are handed out.
 */
using System;
using UnityEngine;

namespace Commons
{
	public class TimedResource
	{
		private long _millisLastGeneratedResource = 0l;
		private long _millisForGenerateOneResource;

		public TimedResource( long millisForGenerateOneResource ) 
		{
			_millisForGenerateOneResource = millisForGenerateOneResource;
		}
		
		public void UpdateMillisLeftToGiveNextResource( long millisLeftToGiveNextResource ) {
			// Sets the anchor so the next unit is due after the given time. Example: a period of
			// 60000 with 15000 left puts the anchor 45000 ms ago.
			_millisLastGeneratedResource = TimeUtils.NowInMillis - ( _millisForGenerateOneResource - millisLeftToGiveNextResource );
		}
		
		public int GetHowManyResourcesToGiveAndResetTime()
		{
			long millis = TimeUtils.NowInMillis - _millisLastGeneratedResource;
			int units = (int)( millis / _millisForGenerateOneResource );
			// Only whole periods move the anchor, so leftover time carries over. With 150000 ms
			// elapsed at 60000 per unit, this returns 2 units and keeps 30000 ms toward the next
			// one.
			_millisLastGeneratedResource += units * _millisForGenerateOneResource;
			return units;
		}
		
		public TimeSpan GetTimeForGenerate(int resourcesUnits)
		{
			if( resourcesUnits < 1 ) {
				throw new ArgumentException( "resourcesUnits must be greater than 0" );
			}
			return TimeSpan.FromMilliseconds( _millisLastGeneratedResource + resourcesUnits * _millisForGenerateOneResource - TimeUtils.NowInMillis);
		}
		
		/**
		 * El tiempo necesario para obtener el siguiente recurso.
		 */
		public TimeSpan GetTimeForNextResourceGeneration()
		{
			return GetTimeForGenerate( 1 );
		}
		
		public string GetTimeStringForNextResourceGeneration()
		{
			TimeSpan timeForNextResourceGeneration = GetTimeForNextResourceGeneration();
			if( timeForNextResourceGeneration.Hours > 0 ) {
				Debug.LogError( "timeForNextResourceGeneration returns more than an hour, and the string displays until minutes.");
			}
			
			// Formats the time as mm:ss and drops hours, so 65 s reads 01:05.
			return ( timeForNextResourceGeneration.Minutes < 10 ? "0" + timeForNextResourceGeneration.Minutes : "" + timeForNextResourceGeneration.Minutes )
					+ ":" 
					+ ( timeForNextResourceGeneration.Seconds < 10 ? "0" + timeForNextResourceGeneration.Seconds : "" + timeForNextResourceGeneration.Seconds );
		}
	}
}
