using System;
using System.Collections.Generic;
using System.IO;
using Zenvator.BalloonLogger.CoordinateLibNet;
using Zenvator.BalloonLogger.LoggerFileLib;
using Zenvator.BalloonLogger.LoggerFileLib.IGC;

namespace Zenvator.BalloonLogger.Tests
{
    /// <summary>
    /// The tests' own IGC tracks, written to temporary files and read as a caller would.
    /// </summary>
    static class TestTracks
    {
        public static readonly string GRecord = "G" + new string('A', 192);

        /// <summary>
        /// Four B records at a 5 s interval: north-east, south-west, an invalid fix and a valid one
        /// on the equator, with a marker drop after the first and a declaration after the second.
        /// </summary>
        public const string Short =
            "AXXX123\r\n" +
            "HFPID042\r\n" +
            "HFATS1020\r\n" +
            "HFDTE150798\r\n" +
            "HFINT5\r\n" +
            "HFIER25\r\n" +
            "I033637HDO3839SIU4043VAR\r\n" +
            "B1200004712345N00830000EA00500004800907+012\r\n" +
            "E120000XX0014712345N00830000EA00500004800907+012\r\n" +
            "B1200053350000S07015000WA00600005800908-005\r\n" +
            "E120005XX1021234/5678,1500\r\n" +
            "B1200104712345N00830000EV00000000000003+000\r\n" +
            "B1200150000000N00830100EA00510004900907+000\r\n";

        /// <summary>
        /// 1 s fixes, vario included: 35 s still on the ground, 30 s climbing at 2 m/s while
        /// moving east at about 18 km/h, 30 s level, 30 s descending, 65 s still again; a
        /// declaration at 80 s and a marker drop at 90 s.
        /// </summary>
        public static string Flight()
        {
            List<string> lines = new List<string> { "AXXX123", "HFPID042", "HFATS1013", "HFDTE150798", "HFINT1", "HFIER25", "I033637HDO3839SIU4043VAR" };
            double altitude = 500;
            int east = 0;
            for (int t = 0; t < 190; t++)
            {
                int vario = t < 35 || t >= 125 ? 0 : t < 65 ? 20 : t < 95 ? 0 : -20;
                east += t >= 35 && t < 125 ? 4 : 0;
                altitude += vario / 10.0;
                string b = string.Format("B{0:HHmmss}4712345N008{1:00000}EA{2:00000}{2:00000}0907{3:+000;-000}",
                    new DateTime(1998, 7, 15, 9, 0, 0).AddSeconds(t), 30000 + east, altitude, vario);
                lines.Add(b);
                if (t == 80) lines.Add("E" + b.Substring(1, 6) + "XX1011234/5678,1500");
                if (t == 90) lines.Add("E" + b.Substring(1, 6) + "XX001" + b.Substring(7));
            }
            return string.Join("\r\n", lines) + "\r\n";
        }

        public static AnalyzeSettings UtmSettings()
        {
            AnalyzeSettings settings = new AnalyzeSettings();
            settings.CoordSystem = CoordSystem.GetUtmWgs84();
            settings.UTCOffset = 3600;
            return settings;
        }

        public static IgcTrack Read(string igc, AnalyzeSettings settings)
        {
            return new IgcTrack(WriteTemp(igc + GRecord + "\r\n", ".igc"), settings, true);
        }

        public static string WriteTemp(string text, string extension)
        {
            string path = TempPath(extension);
            File.WriteAllText(path, text);
            return path;
        }

        public static string TempPath(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        }
    }
}
