/*
 * Scales each music track's volume by two mapped curves, one on the hour of day and one on floor
 * view.
 */
using System.Collections.Generic;
using MideTra.Math;

namespace Game.Services.Settings
{
	public class TrackFilter
	{
		public FloatMapper hourofday;
		public FloatMapper floorview;

		/// <summary>
		/// Multiplies the two curve results, so either curve at 0 mutes the track; for example, 0.5
		/// from the hour and 0.8 from floor view give 0.4.
		/// </summary>
		public float GetTrackVolume(float hourofday, float floorview)
		{
			float volFromTimeOfDay = this.hourofday.Eval(hourofday);
			float volFromFloorView = this.floorview.Eval(floorview);

			return volFromTimeOfDay * volFromFloorView;
		}
	}
	
	public class AudioSettings
	{
		public FloatMapper				musiczoomvolume;
		public List<TrackFilter>		musictracks;
	}
}
