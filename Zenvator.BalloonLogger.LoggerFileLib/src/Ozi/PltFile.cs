/*
 * Builds an OziExplorer track point file. Trackpoints are collected in insertion order with
 * AddTrackpoint. Save writes a fixed six-line header and then one line per point, with points
 * numbered from 1.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib.Ozi
{
    public class PltFile
    {
        private List<TrackPoint> trackpoints;
        private string trackName;

        public PltFile(string trackName)
        {
            this.trackpoints = new List<TrackPoint>();
            this.trackName = trackName;
        }

        public void AddTrackpoint(TrackPoint tp)
        {
            this.trackpoints.Add(tp);
        }

        public void Save(string filename)
        {
            // An existing file at this path is overwritten.
            using (StreamWriter writer = new StreamWriter(filename, false))
            {
                // order necessary, every line is important
                    
                    // Line 1
                    writer.WriteLine("OziExplorer Track Point File Version 2.1");

                    // Line 2; Datum
                    writer.WriteLine("WGS 84");

                    // Line 3
                    writer.WriteLine("Altitude is in Feet");

                    // Line 4
                    writer.WriteLine("Reserved 3");

                    // Line 5
                    writer.WriteLine("0,2,16711935," + this.trackName + ",1,0,0,8421376");

                    // Line 6: Number of trackpoints
                    writer.WriteLine(this.trackpoints.Count);

                    int number = 1;

                    // Line 7+
                    foreach (TrackPoint tp in this.trackpoints)
                    {
                        // Each TrackPoint formats its own line using the running number.
                        tp.AddToFile(writer, number++);
                    }

                writer.Close();
            }
        }
    }
}
