/*
 * Writes a key=value configuration text file that contains only the settings that were assigned.
 * Each property setter stores its value and raises a matching has-flag. Save then emits a
 * generated-time comment line, followed by one line, or one block written by the value object
 * itself, for every flagged setting. Unset settings are left out entirely rather than written with
 * default values.
 */
using System;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
	/// <summary>
	/// Writes config files for analysis software, BalloonLoggerManagement, ...
	/// </summary>
	public class ConfigFile
	{
		int pilotId;
		bool hasPilotId = false;
		int utcShift;
		bool hasUtcShift = false;
		int loggerinterval;
		bool hasLoggerinterval = false;
		AltitudeMode altitudeMode;
		bool hasAltitudeMode = false;
		CoordinateLibNet.CoordSystem coordSystem;
		bool hasCoordSystem = false;
		bool multiDrop;
		/// <summary>
		/// Unlike the other flags this one has no initializer, but as a bool field it still starts
		/// false.
		/// </summary>
		bool hasMultiDrop;
		QNHUnit qnhUnit;
		bool hasQnhUnit = false;
		DeclarationFormat declFormat;
		bool hasDeclFormat = false;
		SpeedUnit speedUnit;
		bool hasSpeedUnit = false;
		VarioUnit varioUnit;
		bool hasVarioUnit = false;
		
		public ConfigFile()
		{}

		public int PilotId
		{
			get { return this.pilotId; }
			// Assigning any value, even 0, marks the setting for output.
			set { this.pilotId = value; this.hasPilotId = true; }
		}


		public int UtcShift
		{
			get { return this.utcShift; }
			set { this.utcShift = value; this.hasUtcShift = true; }
		}


		public int LoggerInterval
		{
			get { return this.loggerinterval; }
			set { this.loggerinterval = value; this.hasLoggerinterval = true; }
		}


		public AltitudeMode AltitudeMode
		{
			get { return this.altitudeMode; }
			set { this.altitudeMode = value; this.hasAltitudeMode = true; }
		}


		public CoordinateLibNet.CoordSystem CoordSystem
		{
			get { return this.coordSystem; }
			set { this.coordSystem = value; this.hasCoordSystem = true; }
		}


		public bool MultiDrop
		{
			get { return this.multiDrop; }
			set { this.multiDrop = value; this.hasMultiDrop = true; }
		}


		public QNHUnit QNHUnit
		{
			get { return this.qnhUnit; }
			set { this.qnhUnit = value; this.hasQnhUnit = true; }
		}


		public DeclarationFormat DeclFormat
		{
			get { return this.declFormat; }
			set { this.declFormat = value; this.hasDeclFormat = true; }
		}


		public VarioUnit VarioUnit
		{
			get { return this.varioUnit; }
			set { this.varioUnit = value; this.hasVarioUnit = true; }
		}


		public SpeedUnit SpeedUnit
		{
			get { return this.speedUnit; }
			set { this.speedUnit = value; this.hasSpeedUnit = true; }
		}



		public void Save(string filename)
		{
			// Passing false to StreamWriter overwrites an existing file instead of appending.
			using (StreamWriter sw = new StreamWriter(filename, false))
			{
				sw.WriteLine("# generated: " + DateTime.Now.ToString("G"));

				if (hasPilotId)
				{
					// For example, PilotId = 42 produces the line pilotid=42.
					sw.WriteLine("pilotid={0}", this.pilotId.ToString());
				}

				if (hasUtcShift)
				{
					sw.WriteLine("utcshift={0}", this.utcShift.ToString());
				}

				if (hasLoggerinterval)
				{
					sw.WriteLine("loggerinterval={0}", this.loggerinterval.ToString());
				}

				if (hasMultiDrop)
				{
					int val = 0;
					// The flag is written as 1 for true and 0 for false.
					if (multiDrop == true) { val = 1; }
					sw.WriteLine("multidrop={0}", val.ToString());
				}

				// Object-valued settings write their own lines, and a flagged setting that was
				// assigned null is skipped. These blocks appear in this fixed order regardless of
				// the order of assignment.
				if (hasAltitudeMode && altitudeMode != null) { altitudeMode.WriteToConfigFile(sw); }
				if (hasCoordSystem && coordSystem != null) { coordSystem.WriteToConfigFile(sw); }
				if (hasQnhUnit && qnhUnit != null) { qnhUnit.WriteToConfigFile(sw); }
				if (hasDeclFormat && declFormat != null) { declFormat.WriteToConfigFile(sw); }
				if (hasSpeedUnit && speedUnit != null) { speedUnit.WriteToConfigFile(sw); }
				if (hasVarioUnit && varioUnit != null) { varioUnit.WriteToConfigFile(sw); }
			}
		}
	}
}
