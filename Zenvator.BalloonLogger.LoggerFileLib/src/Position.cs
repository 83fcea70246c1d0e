using System;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
  /// <summary>
  /// Holds one logged fix. Coordinate strings, converted altitude and local time stay unset until
  /// Convert is called.
  /// </summary>
  public class Position
  {
    public const int DGPS_UNKNOWN = -2;
    public const int DGPS_OFF = -1;

    protected DateTime utcTime;
    protected DateTime localTime;

    protected double latitude;
    protected double longitude;
    protected double altQNEmeter;
    protected double altGPSmeter;
	
    protected bool valid;

    protected int satellites;
    protected int dgps_station;

    protected double altitude;
    protected string coord1;
    protected string coord2;
  	protected double groundSpeed;
    
    public Position(DateTime utcTime,
      double latitude, double longitude,
      double altQNEmeter, double altGPSmeter,
      bool valid, int satelites, int dgps_station)
    {
      this.utcTime = utcTime;
      this.latitude = latitude;
      this.longitude = longitude;
      this.altQNEmeter = altQNEmeter;
      this.altGPSmeter = altGPSmeter;
      this.valid = valid;
      this.satellites = satelites;
      this.dgps_station = dgps_station;
    }

    public DateTime UTCTime
    {
      get { return this.utcTime; }
    }


    public DateTime LocalTime
    {
      get { return this.localTime; }
    }

    /// <summary>
    /// Takes the shift in seconds, so 3600 moves 10:00 UTC to 11:00. The stored LocalTime is not
    /// changed.
    /// </summary>
    public DateTime GetLocalTime(int utcShift)
    {
      return utcTime.AddSeconds(utcShift);
    }
    

    public double Latitude
    {
      get { return this.latitude; }
    }

    public double Longitude
    {
      get { return this.longitude; }
    }

    public double AltitudeQNEMeter
    {
      get { return this.altQNEmeter; }
    }

    public double AltitudeGPSMeter
    {
      get { return this.altGPSmeter; }
    }

    /// <summary>
    /// True if GPS postion is valid
    /// </summary>
    public bool Valid
    {
      get { return this.valid; }
    }

    /// <summary>
    /// number of connected satellites
    /// </summary>
    public int Satellites
    {
      get { return this.satellites; }
    }


    /// <summary>
    /// Adds "d" after the count when a DGPS station id of zero or more is set, so 7 with station 3
    /// gives "7d". DGPS_OFF and DGPS_UNKNOWN are negative and leave the plain count.
    /// </summary>
    public string SatellitesString
    {
      get {
        // differential mode enabled?
        string sats = this.satellites.ToString();
        if (dgps_station >= 0) sats += "d"; 
        return sats;
      }
    }

    /// <summary>
    /// dgps mode on/off. DGPS_UNKNOWN = unknown state, DGPS_OFF = off, >0 = id of dgps station
    /// </summary>
    public int DGPSStation
    {
      get { return this.dgps_station; }
    }




    /// <summary>
    /// Returns the altitude according to the AltitudeMode
    /// </summary>
    public double GetAltitude(AltitudeMode mode, double QNH, decimal instrumentError)
    {
      double alt_m = GetAltitudeMeter(mode, QNH, instrumentError);
      return mode.ConvertFromMeter(alt_m);
    }


    /// <summary>
    /// Returns the altitude [meter] according to the AltitudeMode
    /// </summary>
    public double GetAltitudeMeter(AltitudeMode mode, double qnh, decimal instrumentError)
    {
      // An unknown altitude source gives 0 m. The GPS altitude never gets the instrument error
      // added.
      switch (mode.Source)
      {
        case AltitudeMode.AltitudeSource.BarometricQNE:
          return altQNEmeter + (double)instrumentError;


        case AltitudeMode.AltitudeSource.GPS:
          return altGPSmeter;
        
        
        case AltitudeMode.AltitudeSource.BarometricQNH:
          return ConvertAltitudeQNH(altQNEmeter, qnh) + (double)instrumentError;

        default:
          return 0;
      }
    }


    /// <summary>
    /// Abweichung der Messgenauigkeit des Barometers im Abhängigkeit vom QNH
    /// QNH = 960 --> Höhe * 1,0045
    /// QNH = 980 --> Höhe * 1,0025
    /// QNH = 1013,25 --> Höhe * 1
    /// QNH = 1040 --> Höhe * 0,9978
    /// QNH = 1060 --> Höhe * 0,9959
    /// Folglich kann man die Messwerte um 0,45% / 1,19mbar anpassen.
    /// </summary>
    public double ConvertAltitudeQNH(double altQNE, double qnh)
    {
      double altQNH = altQNE;

      // Uses 0.119 below standard pressure and 0.121 above it. QNH 1000 gives altQNE - 111.3 m,
      // QNH 1020 gives altQNE + 55.8 m, and exactly 1013.25 leaves the value unchanged.
      if (qnh < 1013.25)
      {
        altQNH = altQNE + ((qnh - 1013.25) / 0.119);
      }
      else if (qnh > 1013.25)
      {
        altQNH = altQNE + ((qnh - 1013.25) / 0.121);
      }
      return altQNH;
    }


    /// <summary>
    /// Converts latitude and longitude to string
    /// </summary>
    public void ConvertCoordinate(CoordinateLibNet.CoordTransform transform, out string coord1, out string coord2)
    {
      int valid = (this.valid) ? 1 : 0 ;
      // Altitude is cut to whole meters, and validity is passed as 1 or 0.
      CoordinateLibNet.Result2Line coordResult = transform.Convert_2Line(latitude, longitude, (int)altGPSmeter, valid);
      coord1 = coordResult.Line1;
      coord2 = coordResult.Line2;
    }

    /// <summary>
    /// Converts the position to selected coordinate system, altitude mode and local time / local time zone
    /// Converted position and time are then stored.
    /// </summary>
    /// <param name="analyzeSettings">selected altitude mode, QNH, instrument errors and time zone offset</param>
    /// <param name="coordTransform">transformation into the selected coordinate system</param>
    /// <param name="loggerId">logger whose instrument error is applied</param>
    public void Convert(AnalyzeSettings analyzeSettings, CoordinateLibNet.CoordTransform coordTransform, string loggerId)
    {
      // convert coord system
      int valid = (this.valid) ? 1 : 0;
      CoordinateLibNet.Result2Line coordResult = coordTransform.Convert_2Line(latitude, longitude, (int)altGPSmeter, valid);
      coord1 = coordResult.Line1.Trim();
      coord2 = coordResult.Line2.Trim();

      // convert altitude mode
      altitude = GetAltitude(analyzeSettings.AltitudeMode, analyzeSettings.QNH, analyzeSettings.InstrError.GetInstrumentError(loggerId));

      // convert time zone
      this.localTime = this.utcTime.AddSeconds(analyzeSettings.UTCOffset);
    }


    /// <summary>
    /// converted Altitude
    /// </summary>
    public double Altitude
    {
      get { return altitude; }
    }


    /// <summary>
    /// Coordinate 1 String
    /// </summary>
    public string Coord1
    {
      get { return coord1; }
    }


    /// <summary>
    /// Coordinate 2 String
    /// </summary>
    public string Coord2
    {
      get { return coord2; }
    }


  	public double GroundSpeed_kmh
  	{
  	  get { return this.groundSpeed; }
  	  set	{ this.groundSpeed = value; }
  	}
  }


  /// <summary>
  /// Addtional info, when vario is available
  /// </summary>
  public class PositionVario : Position
  {
    private double vario;

    public PositionVario(DateTime utcTime,
      double latitude, double longitude,
      double altQNEmeter, double altGPSmeter,
      bool valid, int satelites, int dgps_station,
      double vario)
    : base(utcTime, latitude, longitude, altQNEmeter, altGPSmeter, valid, satelites, dgps_station)
    {
      this.vario = vario;
    }


    public double VarioMeterSecond
    {
      get { return this.vario; }
    }
  }
}
