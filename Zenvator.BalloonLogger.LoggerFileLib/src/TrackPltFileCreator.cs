using System;
using System.IO;
using System.Linq;

using Zenvator.BalloonLogger.LoggerFileLib;
using Zenvator.BalloonLogger.LoggerFileLib.Ozi;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    /// <summary>
    /// Builds a track file for the map program from a track whose points are already loaded.
    /// </summary>
    public class TrackPltFileCreator
    {
        Track track;

        public TrackPltFileCreator(Track track)
        {
            this.track = track;

            // Without loaded points there would be nothing to export, so construction fails early.
            if (!track.PointsLoaded)
                throw new ArgumentException("Track didn't loaded points");
        }

        public PltFile Create()
        {
            /* Ozi interpretes altitudes in Feet*/
            var feet = new AltitudeMode("", AltitudeMode.AltitudeUnit.Feet, track.AnalyzeSettings.AltitudeMode.Source);

            var plt = new PltFile(Path.GetFileNameWithoutExtension(Path.GetFileName(track.Filename)));

            /* First point is a break-point */
            var dobreak = true;

            foreach (var pos in track.Points.Values)
            {
                var alt = (int)Math.Round(pos.GetAltitude(feet, track.AnalyzeSettings.QNH, track.GetInstrumentError()));

                // An invalid fix forces a break on this point.
                if (!pos.Valid)
                    dobreak = true;

                var trkPoint = new Ozi.TrackPoint(pos.Latitude,
                                    pos.Longitude,
                                    alt,
                                    pos.GetLocalTime(track.AnalyzeSettings.UTCOffset),
                                    dobreak);

                /* Description says "If there are less than 2 valid points available, this value can be omitted."
                 * But not providing this value leads to re-adding of the tracks to MyTracks android-app...
                 */
                if (pos.Valid)
                    dobreak = false;


                plt.AddTrackpoint(trkPoint);
            }

            return plt;
        }

        /// <summary>
        /// Creates Plt-File from the track
        /// </summary>
        /// <param name="filename">Filename of the new generated Plt-File</param>
        public void CreateAndSave(string filename)
        {
            var plt = Create();
            plt.Save(filename);
        }
    }

}
