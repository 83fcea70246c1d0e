/*
 * Checks CoordTransform against published reference points for four systems loaded by name from
 * the shipped CoordSystems.xml. Numeric results are compared within a per-row tolerance, and the
 * two text lines are compared with AssertLine. A second test covers two failure paths. A name not
 * in the list returns the list's first system. A CoordSystem whose datum parameter cannot be
 * parsed makes the CoordTransform constructor throw.
 */
using System;
using System.Globalization;
using System.IO;
using Xunit;
using Zenvator.BalloonLogger.CoordinateLibNet;

namespace Zenvator.BalloonLogger.Tests
{
    public class CoordinateTests
    {
        static SystemListFile ShippedList()
        {
            // The path is built from the folder of the assembly that defines SystemListFile, so
            // the list read is the one beside that library, not one in the working directory.
            return new SystemListFile(Path.Combine(Path.GetDirectoryName(typeof(SystemListFile).Assembly.Location), "CoordSystems.xml"));
        }

        static void AssertLine(string expected, string actual, double tolerance)
        {
            // Each line is split after its last space. The prefix must match exactly, and the rest
            // is parsed as an invariant-culture number and compared within the tolerance. For
            // example, "17T 630085" against "17T 630084" with tolerance 3 has the equal prefix
            // "17T " and numbers 1 apart, so it passes. A line without a space, such as "4833438",
            // gives an index of 0, an empty prefix and a fully numeric comparison.
            int e = expected.LastIndexOf(' ') + 1;
            int a = actual.LastIndexOf(' ') + 1;
            Assert.Equal(expected.Substring(0, e), actual.Substring(0, a));
            Assert.Equal(double.Parse(expected.Substring(e), CultureInfo.InvariantCulture), double.Parse(actual.Substring(a), CultureInfo.InvariantCulture), tolerance);
        }

        // Published points: the CN Tower (43°38'33.24"N 79°23'13.7"W, UTM 17T 630084 4833438),
        // swisstopo's example (46°02'38.87"N 8°43'49.79"E, 700000 100000) and Ordnance Survey's
        // Caister water tower (52°39'28.8282"N 1°42'57.8663"E, 651409.903 313177.270).
        [Theory]
        [InlineData("Lat/Long WGS84", 43.642567, -79.387139, "", -79.387139, 43.642567, "N 43.642567", "W 79.387139", 0.000001)]
        [InlineData("UTM WGS84", 43.642567, -79.387139, "17T", 630084, 4833438, "17T 630084", "4833438", 3)]
        [InlineData("Swiss Grid CH1903", 46.044131, 8.730497, "", 700000, 100000, "700000", "100000", 3)]
        [InlineData("British National Grid OSGB36", 52.658008, 1.716074, "", 651409.903, 313177.270, "651410", "313177", 10)]
        public void CoordTransform_ConvertsKnownPointOfEachListedSystem(string name, double latitude, double longitude,
            string zone, double easting, double northing, string line1, string line2, double tolerance)
        {
            CoordSystem system = ShippedList().GetFromName(name);
            Assert.Equal(name, system.Name);
            CoordTransform transform = new CoordTransform(system);

            ResultNumeric numeric = transform.Convert_Numeric(latitude, longitude, 0, 1);
            Result2Line lines = transform.Convert_2Line(latitude, longitude, 0, 1);

            // For Lat/Long the zone is empty, and the numeric result holds longitude as easting
            // and latitude as northing.
            Assert.Equal(zone, numeric.Zone);
            Assert.Equal(easting, numeric.Easting, tolerance);
            Assert.Equal(northing, numeric.Northing, tolerance);
            AssertLine(line1, lines.Line1, tolerance);
            AssertLine(line2, lines.Line2, tolerance);
        }

        [Fact]
        public void SystemList_UnknownNameFallsBackToFirst_UnparsableDatumThrows()
        {
            SystemListFile list = ShippedList();
            // Assert.Same checks identity, so the fallback must return the very object at
            // Systems[0].
            Assert.Same(list.Systems[0], list.GetFromName("no such system"));

            CoordSystem broken = new CoordSystem() { GridSys = CoordSystem.GridSystem.BNG, DatumParam = "Airy,OSGB36" };
            // Assert.Throws<Exception> matches the exact type only, so a more specific exception
            // type would fail this test.
            Exception ex = Assert.Throws<Exception>(() => new CoordTransform(broken));
            Assert.Equal("Failed loading settings!", ex.Message);
        }
    }
}
