/*
 * Holds one point of an Ozi track and writes it as one comma-separated line. The line holds
 * latitude, longitude, a 1 or 0 break flag, altitude, the Ozi day number, and then the date and
 * time text.
 */
using System;
using System.Text;
using System.Globalization;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib.Ozi
{
    public class TrackPoint
    {
        private double latitude;
        private double longitude;
        private int altitude;
        private OziDateTime time;
        private bool dobreak;

        public TrackPoint(double latitude, double longitude, int altitude, DateTime time, bool dobreak)
        {
            this.latitude = latitude;
            this.longitude = longitude;
            // A point exactly at 0,0 gets latitude 1e-09, so it is never written with both
            // coordinates zero.
            if (this.latitude == 0d && this.longitude == 0d)
                this.latitude = 1e-09;
            this.altitude = altitude;
            this.time = new OziDateTime(time);
            this.dobreak = dobreak;
        }

        public void AddToFile(StreamWriter writer, int number)
        {
            StringBuilder tpline = new StringBuilder();

            // For example, 47.5, 8.25, break set and altitude 1500 give "47.5,8.25,1,1500,"
            // followed by the day number and the date and time text.
            tpline.Append(latitude.ToString(NumberFormatInfo.InvariantInfo));
            tpline.Append(",");
            tpline.Append(longitude.ToString(NumberFormatInfo.InvariantInfo));
            tpline.Append(",");
            if (dobreak)
                tpline.Append("1,");
            else
                tpline.Append("0,");
            tpline.Append(altitude.ToString());
            tpline.Append(",");
            tpline.Append(time.OziDate);
            tpline.Append(",");
            tpline.Append(time.AsString);
            writer.WriteLine(tpline.ToString());
        }        
    }
}
