/*
 * Holds one loaded logger track: event marks, goal declarations, track points keyed by an int,
 * header and logbook text, signature state and logger values such as QNH, interval and instrument
 * error. Only defaults are set here, and the protected fields are read through the properties.
 * Convert and UpdateConvert rewrite the display values of marks, points and declarations for the
 * current AnalyzeSettings. GetMessages checks the track against those settings to build status
 * messages, and CalculateGroundSpeed fills in each point's ground speed once and then caches it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenvator.BalloonLogger.CoordinateLibNet;
using Zenvator.BalloonLogger.SignatureLib;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
	public class Track
	{
		public Track()
		{
			marks = new List<EventMark>();
			definitions = new List<EventDeclaration>();
			points = new Dictionary<int, Position>();
			logbook = new StringBuilder();
			header = new StringBuilder();
			// Starts as Invalid, so unless the field is changed, GetMessages reports the signature
			// error.
			signatureState = Verifier.SignatureState.Invalid;
			// Gives the parameterless constructor settings to convert and compare against.
			analyzeSettings = new AnalyzeSettings();
		}

		public Track(AnalyzeSettings analyzeSettings)
			: this()
		{
			this.analyzeSettings = analyzeSettings;
		}

		public void UpdateConvert(AnalyzeSettings analyzeSettings)
		{
			// Settings are swapped before converting, so every value uses the new ones.
			this.analyzeSettings = analyzeSettings;
			Convert();
		}

		public void Convert()
		{
			// One transform for the configured coordinate system, shared by all marks and points.
			CoordTransform cTrans = new CoordTransform(analyzeSettings.CoordSystem);

			foreach (EventMark evm in marks)
			{
				evm.Position.Convert(analyzeSettings, cTrans, loggerId);
			}
			foreach(Position p in points.Values)
			{
				p.Convert(analyzeSettings, cTrans, loggerId);
			}
			foreach (EventDeclaration d in definitions)
			{
				d.Convert(analyzeSettings);
			}
		}

		public AnalyzeMessageList GetMessages()
		{
			AnalyzeMessageList list = new AnalyzeMessageList();

            // Exactly one signature message is added: Ok, Old, or an error for every other state,
            // Invalid included.
            if (this.signatureState == Verifier.SignatureState.Ok)
            {
                list.Add(new AnalyzeMessageItem("Signature ok", AnalyzeMessageType.Ok));
            }
            else if (this.signatureState == Verifier.SignatureState.Old)
            {
                list.Add(new AnalyzeMessageItem("Signature revoked - Correctly signed, but with an old key!", AnalyzeMessageType.Warning));
            }
			else
			{
				list.Add(new AnalyzeMessageItem("Signature invalid - File modified!", AnalyzeMessageType.Error));
			}

			// Compares the QNH from the pilot file with the QNH in the settings, and any
			// difference gives a warning.
			if (this.pilotQNH != analyzeSettings.QNH)
			{
				list.Add(new AnalyzeMessageItem("QNH does not match. Pilot QNH: " + pilotQNH.ToString(), AnalyzeMessageType.Warning));
			}

			if (this.loggingInterval != 1)
			{
				list.Add(new AnalyzeMessageItem("Interval is not 1sec. PID only indicative!", AnalyzeMessageType.Warning));
			}

			// Compares the instrument error stored in the logger with the one configured for its
			// logger ID.
			if (this.instrError != GetInstrumentError())
			{
				list.Add(new AnalyzeMessageItem("Instrument error on device doesn't match! device=" + instrError.ToString("0.0") + "m local=" + GetInstrumentError().ToString("0.0") + "m", AnalyzeMessageType.Warning));
			}

			list.Sort();
			
			return (list);
		}

		public List<EventMark> Marks
		{
			get { return (marks); }
		}

		public List<EventDeclaration> Declarations
		{
			get { return (definitions); }
		}

		public int PilotID
		{
			get { return (pilotId); }
		}

		public int PilotQNH
		{
			get { return (pilotQNH); }
		}

		public string LoggerID
		{
			get { return (loggerId); }
		}

		public int LoggingInterval
		{
			get { return (loggingInterval); }
		}

		public bool TrackLoaded
		{
			get { return (trackLoaded);}
		}

		public Verifier.SignatureState SignatureState
		{
			get { return (signatureState); }
		}

		public string Version
		{
			get { return (version); }
		}

		public decimal InstrumentError
		{
			get { return (instrError); }
		}

		public string Header
		{
			get { return (header.ToString()); }
		}

		public string Logbook
		{
			get { return (logbook.ToString()); }
		}

		public string Filename
		{
			get { return (filename); }
		}

		public AnalyzeSettings AnalyzeSettings
		{
			get { return (analyzeSettings); }
		}

		public Dictionary<int, Position> Points
		{
			get { return (points); }
		}

		public bool PointsLoaded
		{
			get { return (pointsLoaded); }
		}

		public decimal GetInstrumentError()
		{
			return analyzeSettings.InstrError.GetInstrumentError(this.LoggerID);
		}

        public void CalculateGroundSpeed()
        {
            CoordTransform cTrans = new CoordTransform(CoordSystem.GetUtmWgs84());
            bool previousValid = false;
            ResultNumeric previousUtm = new ResultNumeric(0, 0, "");
            DateTime previousTime = DateTime.Now;
            double previousSpeed = 0;

            // Later calls return at once, so points are computed and smoothed only once per track.
            if (groundSpeedAvailable == true)
            {
                // Already calculated - return
                return;
            }

            // Loop over all points
            foreach (int pKey in this.points.Keys)
            {
                // Speed stays 0 for an invalid point, and also for the first valid point after
                // one, because it has no valid predecessor.
                double gs = 0;

                // Get actual values
                ResultNumeric utm = new ResultNumeric(0, 0, "");

                Position pos = this.points[pKey];

                if (pos.Valid == true)
                {
                    // Converted to UTM so that distance comes straight from the northing and
                    // easting differences.
                    utm = cTrans.Convert_Numeric(pos.Latitude, pos.Longitude, (int)pos.Altitude, 1);
                }

                // Calculate values
                if (previousValid == true && pos.Valid == true)
                {
                    // Coordinates from different UTM zones can't be subtracted, so the previous
                    // speed is carried over.
                    if (utm.Zone != previousUtm.Zone)
                    {
                        // Zones don't match anymore. Just take last value here...
                        gs = previousSpeed;
                    }
                    else
                    {
                        double deltaNorthing = utm.Northing - previousUtm.Northing;
                        double deltaEasting = utm.Easting - previousUtm.Easting;
                        double distance = Math.Sqrt(deltaNorthing * deltaNorthing + deltaEasting * deltaEasting);
                        // Two points with the same time give 0/0 = NaN or a value divided by 0 =
                        // infinity; both reuse the previous speed.
                        double deltaSeconds = (pos.UTCTime - previousTime).TotalSeconds;

                        // Converts m/s to km/h, so 10 m east in 1 s gives 10 × 3.6 = 36 km/h.
                        gs = (distance / deltaSeconds) * 3.6; // km/h
                        if (double.IsNaN(gs) || double.IsInfinity(gs))
                        {
                            gs = previousSpeed;
                        }
                    }
                }
                pos.GroundSpeed_kmh = gs;
                previousTime = pos.UTCTime;
                previousValid = pos.Valid;
                // utm stays (0,0) for an invalid point, but previousValid being false keeps it
                // from being used.
                previousUtm = utm;
                previousSpeed = gs;
            }

            // Smoothen ground speed with running average
            Queue<double> speedQueue = new Queue<double>();
            Queue<int> keyQueue = new Queue<int>();

            // Centred five-point running average. At j = 4, the speed queue holds points 0 to 4
            // and the key queue's head is point 2, so point 2 gets their mean; the oldest speed is
            // then dropped and the window moves on by one point. The first two and last two points
            // keep their raw speed, and a track with fewer than five points isn't smoothed.
            int j = 0;
            foreach (int pKey in this.points.Keys)
            {
                Position pos = this.points[pKey];
                speedQueue.Enqueue(pos.GroundSpeed_kmh);
                if (j >= 2)
                {
                    keyQueue.Enqueue(pKey);
                }
                if (j >= 4)
                {
                    int middleKey = keyQueue.Dequeue();
                    double averageSpeed = speedQueue.Average();
                    speedQueue.Dequeue();
                    // The queue holds copies of the raw speeds, so overwriting the middle point
                    // doesn't change later windows.
                    this.points[middleKey].GroundSpeed_kmh = averageSpeed;
                }
                j++;
            }

            groundSpeedAvailable = true;
        }

        public bool GroundSpeedAvailable
        {
            get { return (groundSpeedAvailable); }
        }


		protected List<EventMark> marks; // List of all event marks
		protected List<EventDeclaration> definitions; // List of all event declarations
		protected int pilotId; // The PID of the pilot file
		protected string loggerId; // The ID of the logger file
		protected int pilotQNH; // The QNH in the pilot file
		protected bool trackLoaded; // Loading was sucessfull?
		protected bool pointsLoaded; // Loading was sucessfull?
		protected bool groundSpeedAvailable; // is already calculated? true/false
		protected string filename; // file name
		/// <summary>
		/// Defaults to 1, so the interval warning appears only when a loaded value differs.
		/// </summary>
		protected int loggingInterval = 1;
		protected Verifier.SignatureState signatureState; // state of the signature
		protected decimal instrError; // Instrument error of the logger
		protected string version; // SW-version number of the file
		protected StringBuilder header; // Header text
		protected StringBuilder logbook; // Logbook
		protected Dictionary<int, Position> points; // trackpoints
		protected AnalyzeSettings analyzeSettings;
	}
}
