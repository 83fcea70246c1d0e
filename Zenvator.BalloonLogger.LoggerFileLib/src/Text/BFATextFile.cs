/*
 * Exports a track as comma-separated UTM text. It writes a datum line, then one TP line per valid
 * point: zone, easting, northing, UTC date and time, a segment flag, altitude in meters averaged
 * over a centered window, the segment number, and the vario value when the point has one. Invalid
 * points are not written, and each one raises the segment number.
 */
using System;
using Zenvator.BalloonLogger.CoordinateLibNet;
using System.IO;
using System.Globalization;

namespace Zenvator.BalloonLogger.LoggerFileLib.Text
{
    public class BFATextFile
    {
        private Track track;
        /// <summary>
        /// Size of the centered altitude averaging window; it must be odd.
        /// </summary>
        private int filterElements = 1;

        public BFATextFile(Track track)
        {
            this.track = track;
        }

        public Track Track {
            get {
                return this.track;
            }
        }
        
        public void Save(string filename)
        {
             // The altitude uses the track's configured source but always in meters, whatever unit
             // the settings choose.
             AltitudeMode altitudeMode = new AltitudeMode(
                 "",
                 AltitudeMode.AltitudeUnit.Meter,
                 this.track.AnalyzeSettings.AltitudeMode.Source);

            if (this.track.AnalyzeSettings.CoordSystem.GridSys != CoordSystem.GridSystem.UTM)
            {
                throw new Exception("This Export only works with UTM grid system!");
            }

            // Set to 1 on every save, so the window holds only the current point and the average
            // equals that point's own altitude.
            this.filterElements = 1;
            if (this.filterElements % 2 != 1)
            {
                throw new Exception("Filter elements must be odd");
            }

            // Number of points on each side of the current one: a window of 3 gives 1, and 5 gives
            // 2.
            int filterElementsCount = (this.filterElements - 1) / 2;

            bool first = false;
            int segment = 1;

            using (StreamWriter writer = new StreamWriter(filename))
            {
                writer.Write("Datum,");
                string datum = track.AnalyzeSettings.CoordSystem.GetDatumName();
                // The datum name WGS84 is written as WGS 84; other names are written unchanged.
                if (datum == "WGS84")
                {
                    datum = "WGS 84";
                }
                writer.WriteLine(datum);

                for (int i = 0; i < track.Points.Count; i++)
                {
                    Position position = track.Points[i];

                    double c = 0;
                    double altitude = 0;

                    // The window is clipped at the track ends, and c counts only the points
                    // inside. With a window of 3, the first point averages itself and the next
                    // point, so c = 2.
                    for (int j = i - filterElementsCount; j <= i + filterElementsCount; j++)
                    {
                        if (j >= 0 && j < track.Points.Count)
                        {
                            c++;
                            altitude += track.Points[j].GetAltitude(altitudeMode, track.AnalyzeSettings.QNH, track.GetInstrumentError());
                        }
                    }

                    altitude = altitude / c;

                    // An invalid point is skipped and raises the segment number, so a run of
                    // invalid points raises it once per point. The next valid point is flagged as
                    // a segment start.
                    if (position.Valid == false)
                    {
                        segment++;
                        first = false;
                        continue;
                    }

                    writer.Write("TP,");
                    writer.Write("UTM,");

                    // E,N

                    string zone = "";
                    // Coord1 is taken as the zone, a space, then the easting. The zone is the text
                    // before the first space and the easting is the last six characters, so 32U
                    // 123456 gives 32U and 123456.
                    int ind = position.Coord1.IndexOf(' ');
                    if (ind < 0)
                    {
                        throw new Exception("Cannot parse coordinate");
                    }

                    zone = position.Coord1.Substring(0, ind);


                    string easting = position.Coord1.Substring(position.Coord1.Length - 6);
                    string northing = position.Coord2;

                    writer.Write(String.Format("{0},{1},{2},", zone, easting, northing));

                    writer.Write(position.UTCTime.ToString("MM'/'dd'/'yyyy"));
                    writer.Write(",");
                    writer.Write(position.UTCTime.ToString("HH':'mm':'ss'.'fff"));

                    // Writes 1 for the first point after the start or after an invalid point, and
                    // 0 otherwise.
                    if (first)
                        writer.Write(",0,");
                    else
                        writer.Write(",1,");

                    altitude = Math.Round(altitude, 2);
                    writer.Write(altitude.ToString(NumberFormatInfo.InvariantInfo));
                    writer.Write(",");

                    writer.Write(segment.ToString());
                    writer.Write(",,,,");

                    // Points without vario data leave the last field empty.
                    if (position is PositionVario)
                    {
                        PositionVario pv = (PositionVario)position;
                        writer.Write(pv.VarioMeterSecond.ToString(NumberFormatInfo.InvariantInfo));
                    }
                    writer.WriteLine();
               

                    // Later points in this segment write 0 until the next invalid point.
                    first = true;

                }
            }
        }
    }
}
