/*
 * Wraps a native coordinate library so that latitude/longitude positions can be turned into either
 * two display strings or a zone plus numeric easting and northing. CoordTransform pushes a
 * CoordSystem's grid number, datum and grid parameters to the native side when it is built. The
 * conversion calls take no handle, so they use whatever settings the native library last loaded,
 * not settings tied to one instance. Coordinate systems come from an XML list file, deserialized
 * into CoordSystems and looked up by name through SystemListFile.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Zenvator.BalloonLogger.CoordinateLibNet
{
    static class CoordinateLib
    {
        [DllImport("CoordinateLib.dll")]
        static extern public int exp_coord_settings_load(int sys, string mapdatum, string sysparam);

        [DllImport("CoordinateLib.dll")]
        static extern private void exp_coord_convert_2line(double latitude, double longitude, int altitude, int fix_valid, IntPtr line1, IntPtr line2);
        [DllImport("CoordinateLib.dll")]
        static extern private void exp_coord_convert_numeric(double latitude, double longitude, int altitude, int fix_valid, IntPtr zone, out double easting, out double northing);

        static public void call_exp_coord_convert_2line(double latitude, double longitude, int altitude, int fix_valid, out string line1, out string line2)
        {
            // The native call writes null-terminated ANSI text into these two 30-byte unmanaged
            // buffers. PtrToStringAnsi copies each into a managed string before the buffers are
            // freed.
            IntPtr resultptr1 = Marshal.AllocHGlobal(30);
            IntPtr resultptr2 = Marshal.AllocHGlobal(30);

            exp_coord_convert_2line(latitude, longitude, altitude, fix_valid, resultptr1, resultptr2);

            line1 = Marshal.PtrToStringAnsi(resultptr1);
            line2 = Marshal.PtrToStringAnsi(resultptr2);

            Marshal.FreeHGlobal(resultptr1);
            Marshal.FreeHGlobal(resultptr2);
        }

        static public void call_exp_coord_convert_numeric(double latitude, double longitude, int altitude, int fix_valid, out string zone, out double easting, out double northing)
        {
            // The zone text is written into this 5-byte buffer, while easting and northing come
            // back through the out parameters.
            IntPtr resultptr1 = Marshal.AllocHGlobal(5);

            exp_coord_convert_numeric(latitude, longitude, altitude, fix_valid, resultptr1, out easting, out northing);

            zone = Marshal.PtrToStringAnsi(resultptr1);

            Marshal.FreeHGlobal(resultptr1);
        }
    }

    public class Result2Line
    {
        string line1;
        string line2;
        public Result2Line(string line1, string line2)
        {
            this.line1 = line1;
            this.line2 = line2;
        }

        public string Line1
        {
            get { return line1; }
            set { line1 = value; }
        }

        public string Line2
        {
            get { return line2; }
            set { line2 = value; }
        }
    }

    public class SystemListFile
    {
        string filename;
        CoordSystems systems;

        public SystemListFile(string path)
        {
            // The check runs before anything is read, so a missing file yields
            // FileNotFoundException with the path in the message.
            if (!File.Exists(path))
                throw new FileNotFoundException("List file not found: " + path);

            filename = path;

            using (StreamReader reader = new StreamReader(filename))
            {
                XmlSerializer ser = new XmlSerializer(typeof(CoordSystems));
                // XmlSerializer maps the file onto CoordSystems, filling Version and the Systems
                // list from elements named after those public properties.
                systems = (CoordSystems)ser.Deserialize(reader);
                reader.Close();
            }
        }

        public List<CoordSystem> Systems
        {
            get { return systems.Systems; }
        }

        public CoordSystem GetFromName(string name)
        {
            return systems.GetFromName(name);
        }

        public string Version { get { return systems.Version; } }
    }

    public class CoordSystem : IEquatable<CoordSystem>
    {
        /// <summary>
        /// GetGridSysNumber casts these values to int, so the order is the numbering sent to the
        /// native load call and written to config files: LATLONG=0, UTM=1, SWISS=2, USER_TM=3,
        /// BNG=4. Reordering the members changes those numbers.
        /// </summary>
        public enum GridSystem
        {
            LATLONG,
            UTM,
            SWISS,
            USER_TM,
            BNG
        }

        public GridSystem GridSys { get; set; }

        /// <summary>
        /// UTM on WGS84: empty datum and grid parameters.
        /// </summary>
        public static CoordSystem GetUtmWgs84()
        {
            return new CoordSystem() { GridSys = GridSystem.UTM, GridSysParam = "", DatumParam = "", Name = "UTM WGS84" };
        }

        public int GetGridSysNumber()
        {
            return (int)GridSys;
        }

        /// <summary>
        /// A null parameter is passed on as an empty string, both to the native load call and to
        /// the config file.
        /// </summary>
        public string GetGridSysParam()
        {
            if (GridSysParam == null)
                return "";
            return GridSysParam;
        }

        public string GridSysParam { get; set; }

        public string DatumParam { get; set; }

        public string GetDatumParam()
        {
            if (DatumParam == null)
                return "";
            return DatumParam;
        }

        /// <summary>
        /// The datum name is the text after the last comma, so "a,b,Datum1" gives "Datum1". A null
        /// or empty datum counts as WGS84, and a non-empty datum with no comma throws.
        /// </summary>
        public string GetDatumName()
        {
            if ((DatumParam == null) || (DatumParam == ""))
                return "WGS84";
            else
            {
                int i = DatumParam.LastIndexOf(',');
                if (i < 0)
                    throw new Exception("Invalid datum definition, cannot parse Name");
                else
                    return DatumParam.Substring(i + 1);
            }
        }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Labels the first line of a two-line result. The default branch is reached only by an int
        /// cast to GridSystem outside the defined members.
        /// </summary>
        public string Line1Header
        {
            get
            {
                switch (GridSys)
                {
                    case CoordSystem.GridSystem.LATLONG:
                        return "Latitude";
                    case CoordSystem.GridSystem.UTM:
                    case CoordSystem.GridSystem.SWISS:
                    case CoordSystem.GridSystem.USER_TM:
                    case CoordSystem.GridSystem.BNG:
                        return "Easting";
                    default:
                        return "Position";
                }
            }
        }

        public string Line2Header
        {
            get
            {
                switch (GridSys)
                {
                    case CoordSystem.GridSystem.LATLONG:
                        return "Longitude";
                    case CoordSystem.GridSystem.UTM:
                    case CoordSystem.GridSystem.SWISS:
                    case CoordSystem.GridSystem.USER_TM:
                    case CoordSystem.GridSystem.BNG:
                        return "Northing";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Writes three key=value lines, with the grid system as its integer value and null
        /// parameters written as empty.
        /// </summary>
        public void WriteToConfigFile(StreamWriter writer)
        {
            writer.WriteLine("gridsystem={0}", ((int)GridSys).ToString());
            writer.WriteLine("gridsysparam={0}", GetGridSysParam());
            writer.WriteLine("mapdatum={0}", GetDatumParam());
        }

        /// <summary>
        /// Name is not compared, so two entries with different names but identical settings are
        /// equal. The raw properties are compared, so a null parameter and an empty one differ
        /// here, even though both are sent and written as empty.
        /// </summary>
        public bool Equals(CoordSystem other)
        {
            return (this.GridSys == other.GridSys) && (this.GridSysParam == other.GridSysParam) && (this.DatumParam == other.DatumParam);
        }
    }

    /// <summary>
    /// Holds the numeric result read back from the native conversion.
    /// </summary>
    public class ResultNumeric
    {
        double easting;
        double northing;
        string zone;

        public ResultNumeric(double easting, double northing, string zone)
        {
            this.easting = easting;
            this.northing = northing;
            this.zone = zone;
        }

        public double Easting { get { return easting; } }
        public double Northing { get { return northing; } }
        public string Zone { get { return zone; } }
    }

    public class CoordTransform
    {
        /// <summary>
        /// These settings are read only when the object is constructed, so changing them afterwards
        /// does not reach the native library.
        /// </summary>
        CoordSystem settings;

        /// <summary>
        /// A new CoordSystem has GridSys LATLONG (0) and null parameters, so the native library is
        /// loaded with 0 and two empty strings.
        /// </summary>
        public CoordTransform()
        {
            this.settings = new CoordSystem();
            UpdateSettings();
        }

        public CoordTransform(CoordSystem settings)
        {
            this.settings = settings;
            UpdateSettings();
        }

        void UpdateSettings()
        {
            // A return of 0 means failure; any other value is accepted.
            int rc = CoordinateLib.exp_coord_settings_load(settings.GetGridSysNumber(), settings.GetDatumParam(), settings.GetGridSysParam());

            // Throw exception if the call failed
            if (rc == 0)
                throw new Exception("Failed loading settings!");
        }

        /// <summary>
        /// The arguments go to the native converter unchanged; the two strings are formatted
        /// according to the loaded grid system, as Line1Header and Line2Header describe.
        /// </summary>
        public Result2Line Convert_2Line(double latitude, double longitude, int altitude, int fix_valid)
        {
            string line1;
            string line2;

            CoordinateLib.call_exp_coord_convert_2line(latitude, longitude, altitude, fix_valid, out line1, out line2);
            return new Result2Line(line1, line2);
        }

        public ResultNumeric Convert_Numeric(double latitude, double longitude, int altitude, int fix_valid)
        {
            double easting;
            double northing;
            string zone;
            CoordinateLib.call_exp_coord_convert_numeric(latitude, longitude, altitude, fix_valid, out zone, out easting, out northing);
            return new ResultNumeric(easting, northing, zone);
        }
    }

    public class CoordSystems
    {
        public string Version { get; set; }
        public List<CoordSystem> Systems { get; set; }
        /// <summary>
        /// Names match case-insensitively, and with duplicate names the first entry wins. An
        /// unknown name silently returns the first entry, and an empty list makes Systems[0] throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public CoordSystem GetFromName(string name)
        {
            foreach (CoordSystem s in Systems)
            {
                if (s.Name.ToLower() == name.ToLower())
                    return s;
            }
            return Systems[0];
        }
    }

}
