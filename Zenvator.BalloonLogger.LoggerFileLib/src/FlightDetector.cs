/*
 * Scans a 1-second vario track and emits alternating Takeoff and Landing events. Run keeps a
 * sliding window of the most recent samples, at most 60 of them, and re-evaluates the takeoff and
 * landing criteria after each new point. A flightMode flag switches between looking for a takeoff
 * and looking for a landing. When an event lies closer than a configured interval to the preceding
 * event, both events are flagged as possibly false. The thresholds come from a FlightDetectConfig
 * filled with defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
  public class FlightDetector
  {
    FlightDetectConfig config = new FlightDetectConfig();

    /// <summary>
    /// Wraps the position chosen for the event; DateTime uses the position's LocalTime, which
    /// Position.Convert must have set.
    /// </summary>
    public class FlightEvent
    {
      public enum FlightEventCode { Takeoff, Landing }

      FlightEventCode eventCode;
      PositionVario position;
      bool posibleFalseEvent;


      public FlightEvent(FlightEventCode eventCode, PositionVario p)
      {
        this.eventCode = eventCode;
        this.position = p;
      }


      public DateTime DateTime
      {
        get
        {
          return position.LocalTime;
        }
      }


      public bool PosibleFalseEvent
      {
        get { return posibleFalseEvent; }
        set { posibleFalseEvent = value; }
      }

      public string EventCodeString
      {
        get
        {
          switch (this.eventCode)
          {
            case FlightEventCode.Takeoff:
              return "Takeoff";

            case FlightEventCode.Landing:
              return "Landing";

            default:
              return "";
          }
        }
      }


      public FlightEventCode EventCode
      {
        get { return this.eventCode; }
      }

      public Position Position
      {
        get { return this.position; }
      }
    }


    public class FlightDetectConfig
    {
      public double TakeOffSpeed_kmh { get; set; }			// take of speed
      public double TakeOffVario_ms { get; set; }				// take of vario
      public double TakeOffAlt_m { get; set; }					// if drop from peak height bigger than this, declare take off
      public double LandingSpeed_kmh { get; set; }      // landing speed
      public double LandingVario_ms { get; set; }       // landing vario
      public double LandingAlt_m { get; set; }					// if altitude fluctuation bigger than this, declare no landing
      public int TagShortFlightInterval_s { get; set; }
      public int TagShortLandingInterval_s { get; set; }

      public FlightDetectConfig()
      {
        TakeOffAlt_m = 30;        
        TakeOffSpeed_kmh = 10;            
        TakeOffVario_ms = 1.0;    

        LandingAlt_m = 3;        
        LandingSpeed_kmh = 10;         
        LandingVario_ms = 0.2;

        TagShortFlightInterval_s = 240;         
        TagShortLandingInterval_s = 240;        
      }
    }


    public List<FlightEvent> Run(Track t)
    {
      bool flightMode = false;
      List<FlightEvent> flightEvent = new List<FlightEvent>();

      // The window lengths below count samples, not seconds, so each criterion assumes one point
      // per second.
      if (t.LoggingInterval != 1) throw new ArgumentException("Takeoff detection requires 1s interval");

      List<PositionVario> pos = new List<PositionVario>();
      foreach (int k in t.Points.Keys)
      {
        // Every point must be a PositionVario because the criteria read VarioMeterSecond.
        if (t.Points[k] is PositionVario == false) throw new ArgumentException("Takeoff detection needs logger track with vario");

        PositionVario p = (PositionVario)t.Points[k];
        pos.Add(p);
        PositionVario[] window = pos.ToArray();


        // landingDetected starts true and is cleared only by the checks below, so no takeoff can
        // be reported within the first 29 samples.
        bool takeoffDetected = false;
        bool landingDetected = true;
        PositionVario takeoffPos = null;
        PositionVario landingPos = null;

        // detect take off
        if (window.Length >= 5)
        {
          bool goodSpeed = true, goodVario = true;
          // A takeoff is detected if all of the last 5 samples reach 10 km/h, where NaN counts as
          // failing, or if all of them reach a 1.0 m/s climb, using the defaults.
          for (int i = window.Length - 5; i < window.Length; i++)
          {
            if (Double.IsNaN(window[i].GroundSpeed_kmh)) goodSpeed = false;
            if (window[i].GroundSpeed_kmh < config.TakeOffSpeed_kmh) goodSpeed = false;
            if (window[i].VarioMeterSecond < config.TakeOffVario_ms) goodVario = false;
          }

          if (goodVario || goodSpeed) takeoffDetected = true;


          // select point for post TKOF tagging
          takeoffPos = window[window.Length - 5];

          // find peak in last 60 secs
          double peak = window[window.Length - 1].Altitude;
          // Searches backwards over up to 60 samples for the most recent one lying more than 30 m
          // below the current altitude; for example, with the current altitude at 350 m, a sample
          // at 310 m becomes the takeoff point.
          int alt_start = window.Length - 60;
          if (alt_start < 0) alt_start = 0;
          for (int i = window.Length - 2; i >= alt_start; i--)
          {
            if (peak - window[i].Altitude > config.TakeOffAlt_m)
            {
              takeoffPos = window[i];
              takeoffDetected = true;
              break;
            }
          }

        }

        // detect if landing could happen
        if (window.Length >= 30)
        {
          double minAlt = window[window.Length - 1].Altitude;
          double maxAlt = window[window.Length - 1].Altitude;
          for (int i = window.Length - 30; i < window.Length; i++)
          {
            if (window[i].Altitude < minAlt) minAlt = window[i].Altitude;
            if (window[i].Altitude > maxAlt) maxAlt = window[i].Altitude;
          }

          // An altitude span under 3 m across the last 30 samples allows a landing, dated to the
          // start of that span; a larger span rules the landing out.
          if ((maxAlt - minAlt) < config.LandingAlt_m)
          {
            // could land
            landingPos = window[window.Length - 30];
          }
          else
          { // still on winch, amberback
            landingDetected = false;
          }

        }

        // final detect landing
        if (window.Length >= 60)
        {
          bool goodSpeed = true, goodVario = true;
          // All 60 samples must stay below 10 km/h and below a 0.2 m/s vario, otherwise no landing
          // is detected.
          for (int k1 = window.Length - 60; k1 < window.Length; k1++)
          {
            if (window[k1].GroundSpeed_kmh >= config.LandingSpeed_kmh) goodSpeed = false;
            if (window[k1].VarioMeterSecond >= config.LandingVario_ms) goodVario = false;
          }

          if (!goodSpeed || !goodVario)
          {
            landingDetected = false;
          }
          else
          {
            if (landingPos == null) landingPos = window[window.Length - 60];
          }

          // Dropping the oldest sample after evaluation keeps the window at 60 samples from the
          // 60th point on.
          pos.RemoveAt(0);       // remove first
        }



        // A landing needs flight mode plus all landing checks passing; a takeoff needs ground
        // mode, a takeoff criterion and a failed landing check.
        if (flightMode == true && landingDetected == true)
        {
          flightMode = false;
          FlightEvent landingEvent = new FlightEvent(FlightEvent.FlightEventCode.Landing, landingPos);

          // landing: check time difference with previos event
          if (flightEvent.Count > 0)
          {
            TimeSpan diff = landingPos.UTCTime - flightEvent.Last<FlightEvent>().Position.UTCTime;
            // With the default 240 s, a landing 3 minutes after the last takeoff flags both
            // events.
            if (diff.TotalSeconds < config.TagShortFlightInterval_s)
            {
              flightEvent.Last<FlightEvent>().PosibleFalseEvent = true;
              landingEvent.PosibleFalseEvent = true;
            }
          }


          flightEvent.Add(landingEvent);
        }
        else if (flightMode == false && takeoffDetected == true && landingDetected == false)
        {
          flightMode = true;
          FlightEvent takeoffEvent = new FlightEvent(FlightEvent.FlightEventCode.Takeoff, takeoffPos);

          // tkof: check time difference with previos event
          if (flightEvent.Count > 0)
          {
            TimeSpan diff = takeoffPos.UTCTime - flightEvent.Last<FlightEvent>().Position.UTCTime;
            // Likewise, a takeoff within 240 s of the previous landing flags both events.
            if (diff.TotalSeconds < config.TagShortLandingInterval_s)
            {
              flightEvent.Last<FlightEvent>().PosibleFalseEvent = true;
              takeoffEvent.PosibleFalseEvent = true;
            }
          }

          flightEvent.Add(takeoffEvent);
        }
      }


      return flightEvent;
    }
  }
}
