/*
 * Each test takes the four-fix Short track read with UTM WGS84 and a one-hour UTC offset. It
 * writes one export to a unique temporary file and reads that file back to check exact text or
 * values. The exports covered are GPX, Ozi PLT and WPT, BFA text, and the Excel list. The Excel
 * list is written through the GemBox-named API and read back with EPPlus.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using OfficeOpenXml;
using Xunit;
using Zenvator.BalloonLogger.CoordinateLibNet;
using Zenvator.BalloonLogger.LoggerFileLib;
using Zenvator.BalloonLogger.LoggerFileLib.Excel;
using Zenvator.BalloonLogger.LoggerFileLib.GPX;
using Zenvator.BalloonLogger.LoggerFileLib.IGC;
using Zenvator.BalloonLogger.LoggerFileLib.Ozi;
using Zenvator.BalloonLogger.LoggerFileLib.Text;

namespace Zenvator.BalloonLogger.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// xUnit creates a new ExportTests for every test, so each test reads its own copy of the
        /// track.
        /// </summary>
        readonly IgcTrack track = TestTracks.Read(TestTracks.Short, TestTracks.UtmSettings());

        [Fact]
        public void GpxFile_WritesMarksAndTrackSegmentsByValidity()
        {
            string path = TestTracks.TempPath(".gpx");
            new GpxFile(track).Save(path);

            XNamespace gpx = "http://www.topografix.com/GPX/1/1";
            XElement root = XDocument.Load(path).Root;
            XElement wpt = root.Element(gpx + "wpt");
            // In IGC, 4712345N is 47°12.345' = 47 + 12.345/60 = 47.20575, and 00830000E is
            // 8°30.000' = 8.5.
            Assert.Equal("47.20575", wpt.Attribute("lat").Value);
            Assert.Equal("8.5", wpt.Attribute("lon").Value);
            // The elevation 500 is the fix's pressure-altitude field, not its GNSS altitude of
            // 480.
            Assert.Equal("500", wpt.Element(gpx + "ele").Value);
            Assert.Equal("Mark 1", wpt.Element(gpx + "name").Value);
            // The GPX time stays at the fix's UTC time of 12:00:00 even though the settings carry
            // a 3600 s offset.
            Assert.Equal("1998-07-15T12:00:00Z", wpt.Element(gpx + "time").Value);

            XElement[] segments = root.Element(gpx + "trk").Elements(gpx + "trkseg").ToArray();
            // The two valid fixes share the first segment, the invalid V fix stands alone with fix
            // "none", and the valid equator fix opens a third segment.
            Assert.Equal(new[] { 2, 1, 1 }, segments.Select(s => s.Elements().Count()).ToArray());
            XElement south = segments[0].Elements().Last();
            // 3350000S is 33°50' S, that is -33.833333. The int overload compares to six decimal
            // places, not within a tolerance.
            Assert.Equal(-33.833333, double.Parse(south.Attribute("lat").Value, CultureInfo.InvariantCulture), 6);
            Assert.Equal("-70.25", south.Attribute("lon").Value);
            Assert.Equal("600", south.Element(gpx + "ele").Value);
            Assert.Equal("1998-07-15T12:00:05Z", south.Element(gpx + "time").Value);
            Assert.Equal("none", segments[1].Elements().Single().Element(gpx + "fix").Value);
        }

        [Fact]
        public void TrackPltFileCreator_WritesPointsInFeetWithBreaks()
        {
            string path = TestTracks.TempPath(".plt");
            new TrackPltFileCreator(track).CreateAndSave(path);

            string[] lines = File.ReadAllLines(path);
            Assert.Equal("4", lines[5]);
            string[] first = lines[6].Split(',');
            Assert.Equal(new[] { "47.20575", "8.5", "1", "1640" }, first.Take(4).ToArray());
            // 500 m × 3.2808 = 1640 ft. The date 35991.541667 is the OLE Automation day of 15 July
            // 1998 (35991) plus 13/24, so the PLT time is 12:00 UTC shifted by the one-hour
            // offset.
            Assert.Equal(35991.541667, double.Parse(first[4], CultureInfo.InvariantCulture), 6);
            // The third field is 1 for the first point, 0 for the second valid fix, and 1 for the
            // invalid fix and for the fix after it.
            Assert.Equal(new[] { "1", "0", "1", "1" }, lines.Skip(6).Select(l => l.Split(',')[2]).ToArray());
            // A point on the equator keeps its latitude of 0.
            Assert.StartsWith("0,8.501666", lines[9]);
        }

        [Fact]
        public void EventMarkWptFileCreator_WritesMarksAndDeclarations_WptFileLoadReadsThem()
        {
            string path = TestTracks.TempPath(".wpt");
            new EventMarkWptFileCreator(track).CreateAndSave(path);

            string[] lines = File.ReadAllLines(path);
            // There are four header lines, then one line for the mark and one for the declaration.
            Assert.Equal(6, lines.Length);
            Assert.StartsWith("1,Mark 1,47.20575,8.5,35991.5416", lines[4]);
            Assert.Equal("1640", lines[4].Split(',')[14]);
            Assert.StartsWith("2,DeclPos 2,", lines[5]);
            // 1969 ft is 600 m, the altitude of the fix at 12:00:05 where the declaration falls,
            // not the 1500 written in the declaration.
            Assert.Equal("1969", lines[5].Split(',')[14]);

            WptFile wpt = new WptFile();
            wpt.Load(path, TestTracks.UtmSettings());
            Assert.Equal(new[] { "Mark 1", "DeclPos 2" }, wpt.Waypoints.Select(w => w.Name).ToArray());
            Waypoint mark = wpt.Waypoints[0];
            Assert.Equal(47.20575, mark.Latitude, 6);
            Assert.Equal(8.5, mark.Longitude, 6);
            Assert.Equal(1640, mark.AltitudeFeet);
            // Loading with UTM settings yields grid coordinates from the file's latitude and
            // longitude as zone plus easting and northing.
            Assert.Equal("32T 462133", mark.Coord1);
            Assert.Equal("5228150", mark.Coord2);
            Assert.Equal(-70.25, wpt.Waypoints[1].Longitude, 6);
            Assert.Equal("19H 384337", wpt.Waypoints[1].Coord1);

            // A declaration before the first fix has no position and gives no waypoint.
            IgcTrack early = TestTracks.Read(TestTracks.Short.Replace("HFIER25\r\n", "HFIER25\r\nE115959XX1011234/5678,1500\r\n"), TestTracks.UtmSettings());
            Assert.Null(early.Declarations[0].DeclPosition);
            // The early declaration is skipped, and the later declaration keeps its name DeclPos
            // 2.
            Assert.Equal(new[] { "Mark 1", "DeclPos 2" }, new EventMarkWptFileCreator(early).Create().Waypoints.Select(w => w.Name).ToArray());
        }

        [Fact]
        public void BFATextFile_WritesValidPointsInUtmOnly()
        {
            string path = TestTracks.TempPath(".txt");
            new BFATextFile(track).Save(path);

            string[] lines = File.ReadAllLines(path);
            // Only valid fixes appear, so the V fix at 12:00:10 is missing. Times are UTC in
            // MM/dd/yyyy form, unlike the PLT. The last field is the VAR extension in tenths, so
            // +012 becomes 1.2 and -005 becomes -0.5. The equator fix has northing 0 in zone 32N.
            Assert.Equal(new[]
            {
                "Datum,WGS 84",
                "TP,UTM,32T,462133,5228150,07/15/1998,12:00:00.000,1,500,1,,,,1.2",
                "TP,UTM,19H,384337,6255621,07/15/1998,12:00:05.000,0,600,1,,,,-0.5",
                "TP,UTM,32N,444547,0,07/15/1998,12:00:15.000,1,510,2,,,,0",
            }, lines);

            AnalyzeSettings latLong = TestTracks.UtmSettings();
            // A default CoordSystem is not the UTM grid. The lambda covers both construction and
            // Save, so the check may sit in either.
            latLong.CoordSystem = new CoordSystem();
            IgcTrack latLongTrack = TestTracks.Read(TestTracks.Short, latLong);
            Exception ex = Assert.Throws<Exception>(() => new BFATextFile(latLongTrack).Save(TestTracks.TempPath(".txt")));
            Assert.Equal("This Export only works with UTM grid system!", ex.Message);
        }

        [Fact]
        public void ExcelListFile_WritesStatusDeclarationsMarksAndEvents()
        {
            // The stub ExcelFile throws until a key is set, and later calls are ignored, so
            // setting the key in every such test is harmless.
            GemBox.Spreadsheet.SpreadsheetInfo.SetLicense("FREE-LIMITED-KEY");
            AnalyzeSettings settings = TestTracks.UtmSettings();
            // A non-UTM system makes the sheets show positions as text such as "N 47.205750".
            settings.CoordSystem = new CoordSystem();
            IgcTrack flight = TestTracks.Read(TestTracks.Flight(), settings);
            string path = TestTracks.TempPath(".xlsx");

            ExcelListFile excel = new ExcelListFile(settings);
            excel.AddTrack(flight);
            excel.Save(path);

            // EPPlus counts cells from 1. Row 1 holds bold headers, and data starts at row 2.
            using (ExcelPackage package = new ExcelPackage(new FileInfo(path)))
            {
                ExcelWorksheets sheets = package.Workbook.Worksheets;
                Assert.Equal(new[] { "Status", "Declarations", "Marks", "Events" }, sheets.Select(s => s.Name).ToArray());

                ExcelWorksheet status = sheets["Status"];
                Assert.True(status.Cells[1, 1].Style.Font.Bold);
                Assert.Equal(Path.GetFileName(flight.Filename), status.Cells[2, 1].Value);
                // Pilot 42 comes from HFPID042 and is stored as a number, while the logger ID
                // "123" from AXXX123 stays text.
                Assert.Equal(42, Convert.ToInt32(status.Cells[2, 2].Value));
                Assert.Equal("123", status.Cells[2, 3].Value);
                // The G record appended by TestTracks is 192 'A's, so the signature check reports
                // a modified file.
                Assert.Equal("Signature invalid - File modified!", status.Cells[4, 4].Value);
                Assert.True(status.Cells[4, 4].Style.Font.Bold);
                Assert.Null(status.Cells[5, 4].Value);

                ExcelWorksheet declarations = sheets["Declarations"];
                Assert.Equal("DeclPos Latitude", declarations.Cells[1, 8].Value);
                Assert.Equal(1, Convert.ToInt32(declarations.Cells[2, 3].Value));
                Assert.Equal("1234/5678", declarations.Cells[2, 5].Value);
                Assert.Equal("1500", declarations.Cells[2, 6].Value);
                Assert.Equal("N 47.205750", declarations.Cells[2, 8].Value);
                // The flight track has one declaration, so row 3 is empty.
                Assert.Null(declarations.Cells[3, 1].Value);

                ExcelWorksheet marks = sheets["Marks"];
                Assert.Equal(1, Convert.ToInt32(marks.Cells[2, 3].Value));
                // The mark is dropped at t = 90 s after 09:00:00 UTC. The one-hour offset then
                // gives 10:01:30.
                Assert.Equal(new DateTime(1998, 7, 15, 10, 1, 30), marks.Cells[2, 4].GetValue<DateTime>());
                Assert.Equal("N 47.205750", marks.Cells[2, 7].Value);
                Assert.Equal(91, Convert.ToInt32(marks.Cells[2, 10].Value));

                ExcelWorksheet events = sheets["Events"];
                Assert.Equal("Takeoff", events.Cells[2, 3].Value);
                Assert.Equal("Landing", events.Cells[3, 3].Value);
                Assert.Equal("N 47.205750", events.Cells[2, 8].Value);
                // The track moves east 4 thousandths of a minute each second for 90 s. That gives
                // 8°30.360', about 8.506, at landing.
                Assert.StartsWith("E 8.50", (string)events.Cells[3, 9].Value);
                Assert.Null(events.Cells[4, 1].Value);
            }
        }
    }
}
