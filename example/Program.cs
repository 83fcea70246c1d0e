/*
 * Reads an IGC track with UTM WGS84 settings, prints its header counts and analysis messages, then
 * computes ground speed on the track before running the flight detector over it and printing each
 * event. It then writes four exports named after the input file into the output folder. The
 * message list read at the start is shown again in a window when --show is given. The exit code is
 * 1 when arguments are missing and 0 otherwise.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Zenvator.BalloonLogger.CoordinateLibNet;
using Zenvator.BalloonLogger.LoggerFileLib;
using Zenvator.BalloonLogger.LoggerFileLib.GPX;
using Zenvator.BalloonLogger.LoggerFileLib.IGC;
using Zenvator.BalloonLogger.LoggerFileLib.Text;

namespace Zenvator.BalloonLogger.Example
{
    /// <summary>
    /// Reads an IGC file, prints its analysis and flight events, and writes the GPX, Ozi and BFA
    /// exports into a folder; with --show, the messages are shown in a window.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the thread that runs the --show
        /// window.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // With fewer than two arguments, the usage text goes to standard error. A third
            // argument other than "--show" is ignored.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: BalloonLoggerExample.exe <file.igc> <output folder> [--show]");
                return 1;
            }
            string filename = args[0];
            string folder = args[1];
            // CreateDirectory does nothing when the folder exists and creates any missing parent
            // folders.
            Directory.CreateDirectory(folder);

            AnalyzeSettings settings = new AnalyzeSettings();
            settings.CoordSystem = CoordSystem.GetUtmWgs84();

            IgcTrack track = new IgcTrack(filename, settings, true);
            Console.WriteLine("Logger {0}, pilot {1}: {2} points, {3} marks, {4} declarations",
                track.LoggerID, track.PilotID, track.Points.Count, track.Marks.Count, track.Declarations.Count);

            AnalyzeMessageList messages = track.GetMessages();
            foreach (AnalyzeMessageItem message in messages)
            {
                Console.WriteLine("{0}: {1}", message.MessageType, message);
            }

            track.CalculateGroundSpeed();
            foreach (FlightDetector.FlightEvent flightEvent in new FlightDetector().Run(track))
            {
                Console.WriteLine("{0} at {1:HH:mm:ss} UTC, {2} {3}", flightEvent.EventCodeString,
                    flightEvent.Position.UTCTime, flightEvent.Position.Coord1, flightEvent.Position.Coord2);
            }

            // For example, for C:\logs\flight.igc and folder out, name is out\flight, giving
            // out\flight.gpx, .plt, .wpt and .txt.
            string name = Path.Combine(folder, Path.GetFileNameWithoutExtension(filename));
            new GpxFile(track).Save(name + ".gpx");
            new TrackPltFileCreator(track).CreateAndSave(name + ".plt");
            new EventMarkWptFileCreator(track).CreateAndSave(name + ".wpt");
            new BFATextFile(track).Save(name + ".txt");
            Console.WriteLine("Written: {0}.gpx, .plt, .wpt, .txt", name);

            if (args.Length > 2 && args[2] == "--show")
            {
                Form form = new Form();
                form.Text = Path.GetFileName(filename);
                AnalyzeMessageListBox listBox = new AnalyzeMessageListBox();
                listBox.Dock = DockStyle.Fill;
                listBox.Items.AddRange(messages.ToArray());
                form.Controls.Add(listBox);
                // Application.Run blocks until the window is closed, so Main returns 0 only after
                // that.
                Application.Run(form);
            }
            return 0;
        }
    }
}
