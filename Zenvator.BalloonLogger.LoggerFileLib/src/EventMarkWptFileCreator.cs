/*
 * Builds an Ozi waypoint file from a track: one waypoint per event mark named "Mark n", then one
 * per declaration position named "DeclPos n". Each waypoint's altitude is computed in feet from
 * the track's QNH and instrument error, and its time is shifted by the track's UTC offset.
 */
using System;
using Zenvator.BalloonLogger.LoggerFileLib.Ozi;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class EventMarkWptFileCreator
    {
        Track track;

        public EventMarkWptFileCreator(Track track)
        {
            this.track = track;
        }

        public WptFile Create()
        {
            var wpt = new WptFile();

            /* Ozi interpretes altitudes in feet*/
            var feet = new AltitudeMode("", AltitudeMode.AltitudeUnit.Feet, track.AnalyzeSettings.AltitudeMode.Source);

            // Marks are added before declarations, so all mark waypoints come first in the file.
            foreach (var mark in track.Marks)
            {
                var name = "Mark " + mark.MarkerNo;
                // The altitude is rounded to a whole number of feet, so 1234.6 ft becomes 1235.
                var alt = (int)Math.Round(mark.Position.GetAltitude(feet, track.AnalyzeSettings.QNH, track.GetInstrumentError()));
                var localTime = mark.Position.GetLocalTime(track.AnalyzeSettings.UTCOffset);

                var waypoint = new Waypoint(name, mark.Position.Latitude, mark.Position.Longitude, localTime, alt);
                wpt.AddWaypoint(waypoint);
            }

            foreach (var decl in track.Declarations)
            {
                // A declaration with no position read before it gives no waypoint.
                if (decl.DeclPosition == null) continue;
                var name = "DeclPos " + decl.GoalNo;
                var alt = (int)Math.Round(decl.DeclPosition.GetAltitude(feet, track.AnalyzeSettings.QNH, track.GetInstrumentError()));
                var localTime = decl.DeclPosition.GetLocalTime(track.AnalyzeSettings.UTCOffset);

                var waypoint = new Waypoint(name, decl.DeclPosition.Latitude, decl.DeclPosition.Longitude, localTime, alt);
                wpt.AddWaypoint(waypoint);
            }

            return wpt;
        }

        /// <summary>
        /// Creates Waypoint-File from the EventMarks of the track
        /// </summary>
        /// <param name="filename">Filename of the new generated Waypoint-File</param>
        public void CreateAndSave(string filename)
        {
            // Create builds a new file from the track's current marks and declarations each time
            // it is called; Save then writes that file to filename.
            var wpt = Create();
            wpt.Save(filename);
        }
    }
}
