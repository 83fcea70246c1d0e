/*
 * Defines selectable display settings for a logger. SpeedUnit pairs a label with a numeric speed
 * code. AltitudeMode pairs an altitude source (GPS, barometric QNE or QNH) with a unit of feet or
 * meters. Static lists supply the choices, and the hardware lists are limited to a subset. Each
 * setting writes itself as key=value lines to an open config StreamWriter. AltitudeMode also
 * converts meter altitudes into its unit and supplies short labels for display.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class SpeedUnit
    {
        private string name;
        /// <summary>
        /// Numeric code written to the config file; the hardware list gives 0 km/h, 1 knots, 2 mph
        /// and 3 m/s.
        /// </summary>
        private int unit;

        public static SpeedUnit[] GetHwList()
        {
            List<SpeedUnit> list = new List<SpeedUnit>();

            list.Add(new SpeedUnit("km/h", 0));
            list.Add(new SpeedUnit("knots", 1));
            list.Add(new SpeedUnit("mph", 2));
            list.Add(new SpeedUnit("m/s", 3));

            return list.ToArray();
        }        

        public SpeedUnit(string name, int unit)
        {
            this.name = name;
            this.unit = unit;
        }

        public override string ToString()
        {
            return name;
        }

        public void WriteToConfigFile(StreamWriter writer)
        {
            // Writes the numeric code, not the label, so knots produces speedunit=1.
            writer.WriteLine("speedunit={0}", this.Value.ToString());
        }

        public int Value
        {
            get
            {
                return this.unit;
            }
        }
    }

    public class AltitudeMode : IEquatable<AltitudeMode>
    {
        public enum AltitudeSource
        {
            GPS = 0,
            BarometricQNE = 1,
            BarometricQNH = 2
        }

        public enum AltitudeUnit
        {
            Feet = 0,
            Meter = 1
        }

        private AltitudeUnit altitudeUnit;
        private AltitudeSource altitudeSource;
        private string name;

        /// <summary>
        /// All six source and unit combinations: QNH first, then GPS, then QNE, feet before meters
        /// in each pair.
        /// </summary>
        public static AltitudeMode[] GetList()
        {
            List<AltitudeMode> list = new List<AltitudeMode>();

            list.Add(new AltitudeMode("Barometric QNH, Feet", AltitudeUnit.Feet, AltitudeSource.BarometricQNH));
            list.Add(new AltitudeMode("Barometric QNH, Meter", AltitudeUnit.Meter, AltitudeSource.BarometricQNH));
            list.Add(new AltitudeMode("GPS, Feet", AltitudeUnit.Feet, AltitudeSource.GPS));
            list.Add(new AltitudeMode("GPS, Meter", AltitudeUnit.Meter, AltitudeSource.GPS));
            list.Add(new AltitudeMode("Barometric QNE, Feet", AltitudeUnit.Feet, AltitudeSource.BarometricQNE));
            list.Add(new AltitudeMode("Barometric QNE, Meter", AltitudeUnit.Meter, AltitudeSource.BarometricQNE));

            return list.ToArray();
        }

        /// <summary>
        /// Same entries as GetList without the QNE modes, four modes in all.
        /// </summary>
        public static AltitudeMode[] GetHwList()
        {
            List<AltitudeMode> list = new List<AltitudeMode>();

            list.Add(new AltitudeMode("Barometric QNH, Feet", AltitudeUnit.Feet, AltitudeSource.BarometricQNH));
            list.Add(new AltitudeMode("Barometric QNH, Meter", AltitudeUnit.Meter, AltitudeSource.BarometricQNH));
            list.Add(new AltitudeMode("GPS, Feet", AltitudeUnit.Feet, AltitudeSource.GPS));
            list.Add(new AltitudeMode("GPS, Meter", AltitudeUnit.Meter, AltitudeSource.GPS));

            return list.ToArray();
        }        

        /// <summary>
        /// The default mode is barometric QNE in meters with an empty name.
        /// </summary>
        public AltitudeMode()
        {
            this.name = "";
            this.altitudeUnit = AltitudeUnit.Meter;
            this.altitudeSource = AltitudeSource.BarometricQNE;
        }

        public AltitudeMode(string name, AltitudeUnit unit, AltitudeSource source)
        {
            this.altitudeUnit = unit;
            this.altitudeSource = source;
            this.name = name;
        }

        public AltitudeUnit Unit
        {
            get
            {
                return altitudeUnit;
            }
        }

        public AltitudeSource Source
        {
            get
            {
                return altitudeSource;
            }
        }
        
        public string SourceShortName
        {
            get
            {
                switch (this.altitudeSource)
                {
                    case AltitudeMode.AltitudeSource.BarometricQNE:
                        return "QNE";
                    case AltitudeMode.AltitudeSource.BarometricQNH:
                        return "QNH";
                    case AltitudeMode.AltitudeSource.GPS:
                        return "GPS";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Converts a meter altitude into this mode's unit: 100 m stays 100 in meter mode and
        /// becomes 328.08399 in feet mode.
        /// </summary>
        public double ConvertFromMeter(double alt)
        {
            switch (this.altitudeUnit)
            {
                case AltitudeUnit.Meter:
                    return alt;
                
                case AltitudeUnit.Feet:                
                    return alt * 3.2808399;               
            }

            return 0;
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public override string ToString()
        {
            return name;
        }

        public string UnitText
        {
            get
            {
                switch (this.altitudeUnit)
                {
                    case AltitudeUnit.Feet:
                        return "ft";                        

                    case AltitudeUnit.Meter:
                        return "m";

                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Maps the mode to two config flags. showgpsalt is 1 only for the GPS source, so QNE and
        /// QNH both write 0. altunit is 1 for feet and 0 for meters, which is the reverse of the
        /// AltitudeUnit enum values.
        /// </summary>
        public void WriteToConfigFile(StreamWriter writer)
        {            
            int gpsvalue = 0;
            if (this.altitudeSource == AltitudeSource.GPS)
            {
                gpsvalue = 1;
            }

            int unitvalue = 0;
            if (this.altitudeUnit == AltitudeUnit.Feet)
            {
                unitvalue = 1;
            }


            writer.WriteLine("showgpsalt={0}", gpsvalue.ToString());
            writer.WriteLine("altunit={0}", unitvalue.ToString());
        }

        /// <summary>
        /// Two modes are equal when source and unit match. The display name is not compared, so
        /// modes with different names but the same settings are equal.
        /// </summary>
        public bool Equals(AltitudeMode other)
        {
            return this.altitudeSource == other.altitudeSource && this.altitudeUnit == other.altitudeUnit;
        }
    }
}
