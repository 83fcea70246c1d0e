/*
 * Represents an OziExplorer waypoint that can be parsed from, or written to, one comma-separated
 * line, with the altitude kept in whole feet. Convert fills Coord1 and Coord2 through a
 * CoordTransform, and both stay null until it is called.
 */
using System;
using System.Text;
using Zenvator.BalloonLogger.CoordinateLibNet;
using System.IO;
using System.Globalization;

namespace Zenvator.BalloonLogger.LoggerFileLib.Ozi
{
    public class Waypoint
    {
        private string name;

        private double latitude;
        private double longitude;
        private OziDateTime date;
        /// <summary>
        /// Whole feet; AltitudeMeter converts from this value.
        /// </summary>
        private int altitude;

        private string coord1;
        private string coord2;

        public Waypoint(string name, double latitude, double longitude, DateTime date, int altitude)
        {
            this.name = name;
            this.latitude = latitude;
            this.longitude = longitude;
            this.date = new OziDateTime(date);
            this.altitude = altitude;
        }

        public Waypoint(string line)
        {
            // Fields are read by position, up to the altitude at index 14.
            string[] fields = line.Split(',');

            // Indexes up to 14 are read below, so at least 15 fields are needed.
            if (fields.Length < 15)
            {
                throw new Exception("Unknown waypoint, invalid number of elements");
            }

            this.name = fields[1];
            this.latitude = double.Parse(fields[2], NumberFormatInfo.InvariantInfo);
            this.longitude = double.Parse(fields[3], NumberFormatInfo.InvariantInfo);
            this.date = new OziDateTime(fields[4]);
            // The altitude at index 14 is rounded to whole feet, so 1234.6 becomes 1235.
            this.altitude = (int)Math.Round(double.Parse(fields[14], NumberFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// Writes the fields at the positions the line constructor reads: number, name, latitude,
        /// longitude and date at 0 to 4, fixed values at 5 to 13, and altitude at 14. A written
        /// line can therefore be read back.
        /// </summary>
        public void AddToFile(StreamWriter writer, int number)
        {
            StringBuilder line = new StringBuilder();
            line.Append(number);
            line.Append(","); // -1
            line.Append(name);
            line.Append(","); // -2
            line.Append(latitude.ToString(NumberFormatInfo.InvariantInfo));
            line.Append(","); // -3
            line.Append(longitude.ToString(NumberFormatInfo.InvariantInfo));
            line.Append(","); // -4
            line.Append(date.OziDate);
            line.Append(",0,1,3,0,16776960,,0,0,0,");
            line.Append(altitude.ToString(NumberFormatInfo.InvariantInfo));
            line.Append(",6,0,17,0,0.000000,2,,,");

            writer.WriteLine(line.ToString());
        }

        public double AltitudeMeter
        {
            get
            {
                // Example: 1000 ft gives 1000 / 3.2808399 = 304.8 m.
                return altitude / 3.2808399;
            }
        }

        public double AltitudeFeet
        {
            get
            {
                return altitude;
            }
        }

        public void Convert(CoordTransform coordTransform)
        {
            // The meter altitude is truncated to an int before conversion, so 304.8 m is passed as
            // 304.
            Result2Line result = coordTransform.Convert_2Line(latitude, longitude, (int)this.AltitudeMeter, 1);

            // Both result lines are trimmed before they are stored.
            this.coord1 = result.Line1.Trim();
            this.coord2 = result.Line2.Trim();
        }

        public string Coord1
        {
            get
            {
                return coord1;
            }
        }
        public string Coord2
        {
            get
            {
                return coord2;
            }
        }
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public double Latitude
        {
            get
            {
                return this.latitude;
            }
        }

        public double Longitude
        {
            get
            {
                return this.longitude;
            }
        }
    }
}
