/*
 * Ties a logged Position to a pilot id and a marker number; every other property reads straight
 * through to that Position, so LocalTime, Altitude, Coord1 and Coord2 hold meaningful values only
 * after Position.Convert has run on it.
 */
using System;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
	public class EventMark
	{
		private int pid;
		private int markerNo;

		private Position position;

		/// <summary>
		/// The position is stored by reference, so converting it later also updates what this mark
		/// reports.
		/// </summary>
		public EventMark(int pid, int markerNo, Position position)
		{
			this.pid = pid;
			this.markerNo = markerNo;
			this.position = position;
		}


		/// <summary>
		/// metadata of event mark
		/// </summary>
		public Position Position
		{
			get { return this.position; }
		}


		/// <summary>
		/// pilot id of event mark
		/// </summary>
		public int PID
		{
			get { return this.pid; }
		}

		/// <summary>
		/// number of logger in flight tag (1-9)
		/// </summary>
		public int MarkerNo
		{
			get { return this.markerNo; }
		}


		public DateTime UTCTime
		{
			get { return this.position.UTCTime; }
		}



		public DateTime LocalTime
		{
			get { return this.position.LocalTime; }
		}



		public double Altitude
		{
			get { return this.position.Altitude; }
		}


		public string Coord1
		{
			get { return this.position.Coord1; }
		}


		public string Coord2
		{
			get { return this.position.Coord2; }
		}


		public int Satellites
		{
			get { return this.position.Satellites; }
		}


		public string SatellitesString
		{
			get { return this.position.SatellitesString; }
		}
	}
}
