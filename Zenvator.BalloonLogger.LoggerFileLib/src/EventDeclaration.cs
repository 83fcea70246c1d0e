using System;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
	
	// Stores information about a declared goal of the track
	public class EventDeclaration
	{
		// constructor
		public EventDeclaration(int pid, DateTime utcTime, int goalNo, string declaredGoal, string declaredAltitude, AnalyzeSettings analyzeSettings, Position declPosition)
		{
			this.pid = pid;
			this.utcTime = utcTime;
			// Local time is UTC shifted by UTCOffset in seconds, e.g. an offset of 7200 turns
			// 10:00 UTC into 12:00.
			this.localTime = utcTime.AddSeconds(analyzeSettings.UTCOffset);
			this.goalNo = goalNo;
			this.declaredAltitude = declaredAltitude;
			this.declaredGoal = declaredGoal;
			this.declPosition = declPosition;
		}
                            
		/// <summary>
		/// Recomputes the cached local time after the offset setting changes; the position is not
		/// touched.
		/// </summary>
		public void Convert(AnalyzeSettings analyzeSettings)
		{
			this.localTime = this.utcTime.AddSeconds(analyzeSettings.UTCOffset);
		}

		public int PID
		{
			get { return (this.pid);}
		}
		public DateTime UTCTime
		{
			get { return (this.utcTime); }
		}
		/// <summary>
		/// Works from the given shift rather than the cached LocalTime, so the export can use the
		/// current offset directly.
		/// </summary>
		public DateTime GetLocalTime(int utcShift)
		{
			return(utcTime.AddSeconds(utcShift));
		}
		public DateTime LocalTime
		{
			get { return (this.localTime); }
		}
		public int GoalNo
		{
			get { return(this.goalNo); }
		}
		public String DeclaredGoal
		{
			get { return (this.declaredGoal); }
		}
		public String DeclaredAltitude
		{
			get { return (this.declaredAltitude); }
		}
		public Position DeclPosition
		{
			get { return (this.declPosition); }
		}
		public String DeclPositionCoord1
		{
			get { if (declPosition != null) return(this.declPosition.Coord1); return(""); }
		}
		public String DeclPositionCoord2
		{
			get { if (declPosition != null) return(this.declPosition.Coord2); return(""); }
		}
		/// <summary>
		/// Returns 0 when there is no position, which cannot be told apart from a real altitude of
		/// 0.
		/// </summary>
		public double DeclPositionAlt
		{
			get { if (declPosition != null) return (this.declPosition.Altitude); return(0); }
		}

		private int pid; // The PID of the declaration
		private DateTime utcTime; // The UTC time of the declaration
		private DateTime localTime; // The local time of the declaration
		private int goalNo; // The number of the declared goal
		private String declaredGoal; // The declared goal
		private String declaredAltitude; // The declared altitude
		private Position declPosition;
	}
}
