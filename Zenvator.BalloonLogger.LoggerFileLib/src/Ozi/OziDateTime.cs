/*
 * Converts between DateTime and Ozi's day number, a count of days with fraction from the epoch set
 * below, and formats times for Ozi file lines.
 */
using System;
using System.Globalization;

namespace Zenvator.BalloonLogger.LoggerFileLib.Ozi
{
    public class OziDateTime
    {
        DateTime time;

        public OziDateTime(DateTime time)
        {
            this.time = time;
        }

        public OziDateTime(string oziDate)
        {
            // The text is read with invariant culture, so "1.5" adds 36 hours to the epoch.
            TimeSpan sp = TimeSpan.FromDays(Double.Parse(oziDate, NumberFormatInfo.InvariantInfo));
            time = new DateTime(1899, 12, 30, 0, 0, 0);
            time = time.Add(sp);
        }

        public string OziDate
        {
            get { return (time - new DateTime(1899, 12, 30, 0, 0, 0)).TotalDays.ToString(NumberFormatInfo.InvariantInfo); }
        }

        public DateTime DateTime
        {
            get { return time; }
        }

        public string AsString
        {
            // Date and time use the current culture's short date and long time patterns, joined by
            // a comma.
            get { return time.ToString("d") + "," + time.ToString("T"); }
        }
        
        public override string ToString()
        {
            return time.ToString();
        }
    }
}
