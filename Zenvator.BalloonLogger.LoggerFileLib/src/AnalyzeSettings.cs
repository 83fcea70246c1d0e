/*
 * Holds the settings used when converting logged positions: QNH, coordinate system, altitude mode,
 * per-logger instrument errors and the UTC offset in seconds. The parameterless constructor fills
 * in defaults taken from the machine's current time zone, while the other constructor takes every
 * value from the caller. Equals compares the settings value by value through each member's own
 * Equals.
 */
using System;
using Zenvator.BalloonLogger.CoordinateLibNet;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
  /// <summary>
  /// Stores settings for simulating QNH, coordinate system, altitude source
  /// and local time zone
  /// </summary>
  public class AnalyzeSettings : IEquatable<AnalyzeSettings>
  {
    protected double qnh;
    protected CoordinateLibNet.CoordSystem coordSystem;
    protected AltitudeMode altitudeMode;
    protected InstrumentError instrError;
    protected int utcOffset; // in seconds

    protected bool ignoreSignature;




    public AnalyzeSettings()
    {
      // The default QNH is the standard-atmosphere sea-level pressure of 1013.25 hPa, at which
      // Position.ConvertAltitudeQNH returns the QNE altitude unchanged.
      this.qnh = 1013.25;
      // Local time minus UTC, rounded to whole seconds; on a machine at UTC+2 this gives 7200,
      // which Position.Convert adds to UTC timestamps.
      this.utcOffset = (int)Math.Round((DateTime.Now - DateTime.UtcNow).TotalSeconds);
      instrError = new InstrumentError();
      coordSystem = new CoordinateLibNet.CoordSystem();
      altitudeMode = new AltitudeMode();
      ignoreSignature = false;
    }

    public AnalyzeSettings(CoordinateLibNet.CoordSystem coordSystem, AltitudeMode altitudeMode, double qnh, InstrumentError instrError, int utcOffset)
    {
      this.coordSystem = coordSystem;
      this.altitudeMode = altitudeMode;
      this.qnh = qnh;
      this.instrError = instrError;
      this.utcOffset = utcOffset;
      ignoreSignature = false;
    }


    /// <summary>
    /// Current QNH
    /// </summary>
    public double QNH
    {
      get { return this.qnh; }
      set { this.qnh = value; }
    }

    /// <summary>
    /// Selected coordinate system
    /// </summary>
    public CoordinateLibNet.CoordSystem CoordSystem
    {
      get { return this.coordSystem; }
      set { this.coordSystem = value; }
    }

    /// <summary>
    /// Selected altitude mode
    /// </summary>
    public AltitudeMode AltitudeMode
    {
      get { return this.altitudeMode; }
      set { this.altitudeMode = value; }
    }

    /// <summary>
    /// Instrument Error of presence computer
    /// </summary>
    public InstrumentError InstrError
    {
      get { return this.instrError; }
      set { this.instrError = value; }
    }


    /// <summary>
    /// Offset UTC - ActualTime
    /// </summary>
    public int UTCOffset
    {
      get { return this.utcOffset; }
      set { this.utcOffset = value; }
    }


    public bool IgnoreSignature
    {
      get { return this.ignoreSignature; }
      set { this.ignoreSignature = value; }
    }


    /// <summary>
    /// Requires a non-null other; IgnoreSignature is not compared, so two settings that differ only
    /// there count as equal.
    /// </summary>
    public bool Equals(AnalyzeSettings other)
    {
      return (
        this.altitudeMode.Equals(other.altitudeMode) &&
        this.coordSystem.Equals(other.coordSystem) &&
        this.qnh == other.qnh &&
        this.utcOffset == other.utcOffset &&
        this.instrError.Equals(other.instrError)
        );
    }
  }
}
