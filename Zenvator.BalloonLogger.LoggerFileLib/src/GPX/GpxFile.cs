/*
 * Writes a track as a GPX 1.1 XML file. The file holds a metadata block with the file name and the
 * logger and pilot ids, one wpt per event mark, and then a single trk whose points are split into
 * trkseg blocks wherever fix validity changes. Altitudes are whole meters worked out from the
 * track's altitude source, QNH and instrument error. Coordinates use invariant-culture numbers,
 * and times carry a trailing Z.
 */
using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Globalization;

namespace Zenvator.BalloonLogger.LoggerFileLib.GPX
{
    public class GpxFile
    {
        Track track;

        public GpxFile(Track track)
        {
            this.track = track;
        }

        public Track Track
        {
            get { return track; }
        }

        public void Save(string filename)
        {
            // Keeps the track's altitude source but gives the result in meters, the unit GPX ele
            // uses.
            var metric = new AltitudeMode("", AltitudeMode.AltitudeUnit.Meter, track.AnalyzeSettings.AltitudeMode.Source);

            var settings = new XmlWriterSettings() { Indent = true };
            using (var writer = XmlWriter.Create(filename, settings))
            {
                writer.WriteStartElement("gpx", "http://www.topografix.com/GPX/1/1");
                // Creator and version come from the entry assembly, which is the running program
                // rather than this library.
                writer.WriteAttributeString("creator", Assembly.GetEntryAssembly().GetName().Name);
                writer.WriteAttributeString("version", Assembly.GetEntryAssembly().GetName().Version.ToString());
                // Passing prefix, local name and namespace writes xsi:schemaLocation and declares
                // the xsi prefix on the gpx element.
                writer.WriteAttributeString("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", "http://www.topografix.com/GPX/1/1 http://www.topografix.com/GPX/1/1/gpx.xsd");

                writer.WriteStartElement("metadata");
                writer.WriteElementString("name", Path.GetFileNameWithoutExtension(track.Filename));
                writer.WriteElementString("desc", "Logger: " + track.LoggerID + " Pilot: " + track.PilotID);
                writer.WriteEndElement();

                foreach (var pos in track.Marks)
                {
                    writer.WriteStartElement("wpt");
                    writer.WriteAttributeString("lat", pos.Position.Latitude.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("lon", pos.Position.Longitude.ToString(CultureInfo.InvariantCulture));

                    var alt = Math.Round(pos.Position.GetAltitude(metric, track.AnalyzeSettings.QNH, track.GetInstrumentError()));
                    writer.WriteElementString("ele", alt.ToString(CultureInfo.InvariantCulture));
                    writer.WriteElementString("fix", pos.Position.Valid ? "3d" : "none");

                    var name = "Mark " + pos.MarkerNo;
                    writer.WriteElementString("name", name);
                    // The description uses the current culture's general date format, while the
                    // time element uses the fixed sortable pattern with Z appended.
                    writer.WriteElementString("desc", "Dropped " + pos.LocalTime.ToString("G"));
                    writer.WriteElementString("time", pos.Position.UTCTime.ToString("s", new CultureInfo("en-US")) + "Z");

                    writer.WriteEndElement();
                }

                writer.WriteStartElement("trk");
                writer.WriteElementString("name", Path.GetFileNameWithoutExtension(track.Filename));
                writer.WriteElementString("desc", "Logger: " + track.LoggerID + " Pilot: " + track.PilotID);

                writer.WriteStartElement("trkseg");

                // Seeded from Points[0] so the first point keeps the segment opened above;
                // validities true, true, false, true give three segments of two, one and one
                // points.
                var lastValid = track.Points[0].Valid;
                foreach (var pos in track.Points.Values)
                {
                    if (pos.Valid != lastValid)
                    {
                        writer.WriteEndElement();
                        writer.WriteStartElement("trkseg");
                    }

                    writer.WriteStartElement("trkpt");
                    writer.WriteAttributeString("lat", pos.Latitude.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("lon", pos.Longitude.ToString(CultureInfo.InvariantCulture));

                    var alt = Math.Round(pos.GetAltitude(metric, track.AnalyzeSettings.QNH, track.GetInstrumentError()));
                    writer.WriteElementString("ele", alt.ToString(CultureInfo.InvariantCulture));
                    writer.WriteElementString("fix", pos.Valid ? "3d" : "none");
                    writer.WriteElementString("time", pos.UTCTime.ToString("s", new CultureInfo("en-US")) + "Z");
                    writer.WriteEndElement();

                    lastValid = pos.Valid;
                }
                // Closes, in order, the last trkseg, the trk and the gpx root; leaving the using
                // block then flushes and closes the writer.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
