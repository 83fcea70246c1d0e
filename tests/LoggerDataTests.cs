/*
 * Covers the logger-management model. ConfigFile writes only the settings that are set, as
 * key=value lines after a generated header. InstrumentError reads per-logger errors in tenths.
 * DownloadedTrack builds its file name, saves its data unchanged and verifies it. ErrorDump writes
 * hex pairs until it reaches an erased entry. Every file goes to a unique temporary path.
 */
using System;
using System.IO;
using System.Linq;
using BalloonLoggerManagement.model;
using Xunit;
using Zenvator.BalloonLogger.CoordinateLibNet;
using Zenvator.BalloonLogger.LoggerFileLib;

namespace Zenvator.BalloonLogger.Tests
{
    public class LoggerDataTests
    {
        static string[] SavedLines(ConfigFile config)
        {
            string path = TestTracks.TempPath(".cfg");
            config.Save(path);
            string[] lines = File.ReadAllLines(path);
            // The text after "# generated: " varies between runs, so only its start is checked,
            // and the lines after it are returned.
            Assert.StartsWith("# generated: ", lines[0]);
            return lines.Skip(1).ToArray();
        }

        [Fact]
        public void ConfigFile_Save_WritesTheSettingsThatAreSet()
        {
            ConfigFile config = new ConfigFile();
            config.PilotId = 42;
            config.UtcShift = 2;
            config.LoggerInterval = 5;
            config.MultiDrop = true;
            config.AltitudeMode = AltitudeMode.GetHwList()[2];
            config.CoordSystem = CoordSystem.GetUtmWgs84();
            config.QNHUnit = QNHUnit.GetHwList()[1];
            config.DeclFormat = DeclarationFormat.GetHwList()[1];
            config.SpeedUnit = SpeedUnit.GetHwList()[1];
            config.VarioUnit = VarioUnit.GetHwList()[1];

            // True is written as 1, and UTM WGS84 leaves gridsysparam and mapdatum empty.
            Assert.Equal(new[]
            {
                "pilotid=42", "utcshift=2", "loggerinterval=5", "multidrop=1", "showgpsalt=1", "altunit=1",
                "gridsystem=1", "gridsysparam=", "mapdatum=", "qnhunit=2", "decldigits=9", "speedunit=1", "variounit=1",
            }, SavedLines(config));

            ConfigFile pilotOnly = new ConfigFile();
            pilotOnly.PilotId = 7;
            pilotOnly.QNHUnit = QNHUnit.GetHwList()[0];
            // Unset settings are left out. QNH list entry 0 is written as 1 and entry 1 as 2, so
            // the saved value is not the list index.
            Assert.Equal(new[] { "pilotid=7", "qnhunit=1" }, SavedLines(pilotOnly));
        }

        [Fact]
        public void InstrumentError_LoadsTenthsPerLogger()
        {
            InstrumentError errors = new InstrumentError(TestTracks.WriteTemp("# logger=tenths\r\n\r\n123=25\r\n456=-10\r\n", ".txt"));

            // The comment line and the blank line are skipped. 25 tenths gives 2.5, and an unknown
            // logger gives 0.
            Assert.Equal(2.5m, errors.GetInstrumentError("123"));
            Assert.Equal(-1m, errors.GetInstrumentError("456"));
            Assert.Equal(0m, errors.GetInstrumentError("999"));

            // Load can be called on an existing object, and a value that is not a number such as
            // "2x" throws.
            Exception ex = Assert.Throws<Exception>(() => errors.Load(TestTracks.WriteTemp("123=2x\r\n", ".txt")));
            Assert.Equal("Error parsing instrument error file. Invalid format!", ex.Message);
        }

        [Fact]
        public void DownloadedTrack_NamesSavesAndVerifies()
        {
            string data = "AXXX123\r\nHFPID7\r\nB1200004712345N00830000EA00500004800907+012\r\n" + TestTracks.GRecord + "\r\n";
            DownloadedTrack track = new DownloadedTrack(26, "123", data);
            string folder = Directory.CreateDirectory(TestTracks.TempPath("")).FullName;

            // The pilot 7 from HFPID7 is padded to 007. Numbers map to letters, with 0 as A and 25
            // as Z, so flight 26 rolls over to AA.
            Assert.Equal("Logger[123]Pilot[007]DownloadedTrack[AA].igc", track.GetFileName());
            Assert.Equal("A", DownloadedTrack.FormatNumber(0));
            Assert.Equal("Z", DownloadedTrack.FormatNumber(25));
            track.Save(folder);
            Assert.Equal(data, File.ReadAllText(Path.Combine(folder, track.GetFileName())));
            // Verify fails because the appended G record is 192 'A's.
            Assert.False(track.Verify());
        }

        [Fact]
        public void ErrorDump_SavesEntriesUpToErasedCell()
        {
            ErrorDump dump = new ErrorDump(new byte[] { 0x0A, 0x1F, 0x00, 0x03, 0x12, 0x34, 0x56, 0x78, 0xFF, 0xFF, 0xFF, 0xFF });
            string folder = Directory.CreateDirectory(TestTracks.TempPath("")).FullName;

            dump.SaveDump(folder, "123");

            // Each 4-byte entry is written as two lowercase 4-digit hex words. The third entry, FF
            // FF FF FF, ends the output, so only two lines appear.
            Assert.Equal(new[] { "0a1f; 0003", "1234; 5678" }, File.ReadAllLines(Path.Combine(folder, ErrorDump.GetFileName("123"))));
            Assert.StartsWith("Logger[123]ErrorLog[", ErrorDump.GetFileName("123"));
            Assert.False(dump.isEmpty);
            // A dump whose first entry starts with FF FF counts as empty, and so does a one-byte
            // dump.
            Assert.True(new ErrorDump(new byte[] { 0xFF, 0xFF, 0x00, 0x01 }).isEmpty);
            Assert.True(new ErrorDump(new byte[] { 0x01 }).isEmpty);
        }
    }
}
