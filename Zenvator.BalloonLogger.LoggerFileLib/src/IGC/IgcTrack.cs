using System;
using System.Collections.Generic;
using System.Text;
using Zenvator.BalloonLogger.SignatureLib;
using Zenvator.BalloonLogger.CoordinateLibNet;
using System.IO;
using static Zenvator.BalloonLogger.SignatureLib.Verifier;
using System.Globalization;

namespace Zenvator.BalloonLogger.LoggerFileLib.IGC
{
    public class IgcTrack : Track
    {
        /// <summary>
        /// When false, B records are counted but neither parsed nor stored.
        /// </summary>
        private bool loadPoints;

        private string formatBRecord;
        /// <summary>
        /// Raw J record after the letter; it is only checked for its leading date field.
        /// </summary>
        private string formatKRecord;

        /// <summary>
        /// Id the next B record will receive; it starts at 0 and rises by one per B record.
        /// </summary>
        protected int currentPID;
        /// <summary>
        /// Date applied to the times in B and E records; set by HFDTE and replaced by each K
        /// record.
        /// </summary>
        protected DateTime currentDate;
        protected Dictionary<string, ExtensionField> extensionsBRecord;
        /// <summary>
        /// DGPS_UNKNOWN means no D record seen yet; parseDGPS sets DGPS_OFF for a non-type-2 record
        /// or the station id for type 2. Each position takes the value current when it is read.
        /// </summary>
        protected int currentDGPS = Position.DGPS_UNKNOWN;

        /// <summary>
        /// Shortcuts to the extension fields the position parsers read. HDO and SIU are required;
        /// the others stay null when absent.
        /// </summary>
        protected ExtensionField fieldHDO;
        protected ExtensionField fieldSIU;
        protected ExtensionField fieldLAD;
        protected ExtensionField fieldLOD;
        protected ExtensionField fieldVAR;

        public IgcTrack() : base() { }

        public IgcTrack(AnalyzeSettings analyzeSettings)
            : base(analyzeSettings)
        { }

        public IgcTrack(string filename, AnalyzeSettings analyzeSettings, bool loadPoints)
            : this(analyzeSettings)
        {
            // Stays NotVerifiable when Read skips verification because the settings ignore
            // signatures.
            signatureState = SignatureState.NotVerifiable;
            Read(filename, loadPoints);
        }

        public void Read(string filename, bool loadPoints)
        {
            this.filename = filename;
            this.loadPoints = loadPoints;

            this.extensionsBRecord = new Dictionary<string, ExtensionField>();
            // Reset here so a second Read on the same instance does not keep the previous file's
            // extension fields, point ids or DGPS state.
            fieldHDO = fieldSIU = fieldLAD = fieldLOD = fieldVAR = null;
            currentPID = 0;
            currentDGPS = Position.DGPS_UNKNOWN;

            if (!File.Exists(filename))
            {
                throw new Exception("IGC file not found!");
            }

            if (!analyzeSettings.IgnoreSignature)
            {
                Verifier verifier = new Verifier();
                signatureState = verifier.VerifyEx(filename);
            }

            // ISO-8859-1 maps each byte to exactly one character, so the fixed column offsets used
            // by the parsers line up with the file bytes.
            Encoding encoding = Encoding.GetEncoding("iso-8859-1");

            using (StreamReader sr = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read), encoding))
            {
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();

                    // Blank lines are skipped because parse reads the first character without
                    // checking the length.
                    if (line.Length == 0) continue;

                    parse(line);
                }
            }

            trackLoaded = true;
            if (this.loadPoints)
            {
                // pointsLoaded is set only when B records were actually parsed into points.
                pointsLoaded = true;
            }

            // Runs only after every line has been parsed.
            Convert();
        }

        /// <summary>
        /// Dispatches on the record letter; any letter not listed is ignored.
        /// </summary>
        private void parse(string line)
        {
            string record = line.Substring(0, 1);

            switch (record)
            {
                case "A":
                    parseLoggerId(line);
                    break;

                case "H":
                    parseHeaderInfo(line);
                    break;

                case "J":
                case "I":
                    parseRecordFormat(line);
                    break;

                case "B":
                    parsePosition(line);
                    break;

                case "E":
                    parseEvent(line);
                    break;

                case "K":
                    parseDate(line);
                    break;

                case "L":
                    parseLogbook(line);
                    break;

                case "D":
                    parseDGPS(line);
                    break;
            }
        }

        private void parseLoggerId(string line)
        {
            // Only A records starting with AXXX are used; the three characters after that prefix
            // become the logger id.
            if (line.Substring(0, 4) == "AXXX")
            {
                this.loggerId = line.Substring(4, 3);
            }
        }

        private void parseHeaderInfo(string line)
        {
            // Each branch matches a five-character H code and parses the rest of the line. Every H
            // line, matched or not, is also appended to the header text.
            if (line.Substring(0, 5) == "HFPID")
            {
                // Reset before TryParse, which also leaves 0 when the id is not a number.
                pilotId = 0;
                int.TryParse(line.Substring(5), out pilotId);
            }

            if (line.Substring(0, 5) == "HFATS")
            {
                pilotQNH = int.Parse(line.Substring(5));
            }

            // The date is DDMMYY from offset 5. Two-digit years 70 to 99 map to 19xx, and 00 to 69
            // map to 20xx.
            if (line.Substring(0, 5) == "HFDTE")
            {
                int y = int.Parse(line.Substring(9, 2));
                if (y > 69) y += 1900;
                else y += 2000; 

                int m = int.Parse(line.Substring(7, 2));
                int d = int.Parse(line.Substring(5, 2));
                currentDate = new DateTime(y, m, d);
            }

            if (line.Substring(0, 5) == "HFINT")
            {
                loggingInterval = int.Parse(line.Substring(5));
            }

            if (line.Substring(0, 5) == "HFRFW")
            {
                version = line.Substring(5);
            }

            if (line.Substring(0, 5) == "HFIER")
            {
                // The header value is divided by 10, so 25 gives an instrument error of 2.5.
                instrError = decimal.Parse(line.Substring(5)) / 10;
            }

            
            this.header.AppendLine(line);
        }

        private void parseRecordFormat(string line)
        {
            if (line.Substring(0, 1) == "I")
            {
                formatBRecord = line.Substring(1);

                try
                {
                    int extensiondata = int.Parse(formatBRecord.Substring(0, 2));

                    // Example: I023638HDO3940SIU has count 02, so the text after the letter must
                    // be 2 + 2 * 7 = 16 characters long. It yields HDO at bytes 36-38 and SIU at
                    // bytes 39-40.
                    if (formatBRecord.Length != 2 + extensiondata * 7)
                    {
                        throw new Exception("Unexpected I record format. Cannot load file");
                    }

                    for (int i = 0; i < extensiondata; i++)
                    {
                        string ext = formatBRecord.Substring(2 + i * 7, 7);
                        ExtensionField field = new ExtensionField(ext);
                        // A code repeated within the record makes Add throw, which the catch below
                        // reports as a load error.
                        extensionsBRecord.Add(field.Field, field);
                    }

                    if (extensionsBRecord.ContainsKey("HDO")) fieldHDO = extensionsBRecord["HDO"];
                    if (extensionsBRecord.ContainsKey("SIU")) fieldSIU = extensionsBRecord["SIU"];
                    if (extensionsBRecord.ContainsKey("LAD")) fieldLAD = extensionsBRecord["LAD"];
                    if (extensionsBRecord.ContainsKey("LOD")) fieldLOD = extensionsBRecord["LOD"];
                    if (extensionsBRecord.ContainsKey("VAR")) fieldVAR = extensionsBRecord["VAR"];

                    // HDO and SIU are read from every B and E record without a null check, so a
                    // file lacking them is rejected here.
                    if (fieldHDO == null || fieldSIU == null)
                    {
                        throw new Exception("Minimal field extension SIU and HDO missing!");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure above, including a number parse error, is rethrown with the
                    // original exception kept as the inner exception.
                    throw new Exception("Error loading IGC File:\n" + ex.Message, ex);
                }
            }

            if (line.Substring(0, 1) == "J")
            {
                formatKRecord = line.Substring(1);
                // The K record layout must begin with the date field at bytes 08-13, which is
                // where parseDate reads DDMMYY.
                if (formatKRecord.Length < 9 || formatKRecord.Substring(0, 9) != "010813DTE")
                {
                    throw new Exception("Unexpected K record format. Cannot load file");
                }
            }


            this.header.AppendLine(line);
        }

        private void parseLogbook(string line)
        {
            this.logbook.AppendLine(line);
        }

        /// <summary>
        /// Fixed B record layout: time HHMMSS at offset 1, latitude DDMMmmm at 7 with N/S at 14,
        /// longitude DDDMMmmm at 15 with E/W at 23, validity at 24, then pressure altitude at 25
        /// and GPS altitude at 30, five characters each.
        /// </summary>
        private void parsePosition(string line)
        {
            if (loadPoints)
            {
                int h = int.Parse(line.Substring(1, 2));
                int m = int.Parse(line.Substring(3, 2));
                int s = int.Parse(line.Substring(5, 2));

                // Uses the date from the last HFDTE or K record seen; before either, currentDate
                // holds its default value.
                DateTime datetime = new DateTime(this.currentDate.Year, this.currentDate.Month, this.currentDate.Day, h, m, s, DateTimeKind.Utc);

                double lat = double.Parse(line.Substring(7, 2), NumberFormatInfo.InvariantInfo);
                double lat_m = double.Parse(line.Substring(9, 2), NumberFormatInfo.InvariantInfo);
                double lat_s = double.Parse(line.Substring(11, 3), NumberFormatInfo.InvariantInfo);

				if (fieldLAD != null)
				{
					// LAD supplies a further digit of the minute thousandths, hence the division
					// by 10.
					lat_s += double.Parse(line.Substring(fieldLAD.StartZeroBased, fieldLAD.Length), NumberFormatInfo.InvariantInfo) / 10;
				}

                lat_m += lat_s / 1000; // LLDDDDD - LL = Minutes
                // Example: 4712345N gives 47 + (12 + 345/1000) / 60 = 47.20575 degrees. With a LAD
                // digit of 6, the minutes become 12.3456.
                lat += lat_m / 60; // DDDDD/1000/60 = Degrees

                // Southern latitudes, and below that western longitudes, become negative.
                if (line.Substring(14, 1) == "S") lat = lat * -1;

                double lon = double.Parse(line.Substring(15, 3), NumberFormatInfo.InvariantInfo);
                double lon_m = double.Parse(line.Substring(18, 2), NumberFormatInfo.InvariantInfo);
                double lon_s = double.Parse(line.Substring(20, 3), NumberFormatInfo.InvariantInfo);

				if (fieldLOD != null)
				{
					lon_s += double.Parse(line.Substring(fieldLOD.StartZeroBased, fieldLOD.Length), NumberFormatInfo.InvariantInfo) / 10;
				}

                lon_m += lon_s / 1000; // LLDDDDD - LL = Minutes
                lon += lon_m / 60; // DDDDD/1000/60 = Degrees

                if (line.Substring(23, 1) == "W") lon = lon * -1;

                // Only A counts as a valid fix; any other character marks the point invalid.
                bool valid = line.Substring(24, 1) == "A";
                double altBaro = double.Parse(line.Substring(25, 5), NumberFormatInfo.InvariantInfo);
                double altGps = double.Parse(line.Substring(30, 5), NumberFormatInfo.InvariantInfo);

                int hdo = int.Parse(line.Substring(fieldHDO.StartZeroBased, fieldHDO.Length));
                int siu = int.Parse(line.Substring(fieldSIU.StartZeroBased, fieldSIU.Length));
                
                if (this.fieldVAR != null)
                {
                    double vario = double.Parse(line.Substring(fieldVAR.StartZeroBased, fieldVAR.Length), NumberFormatInfo.InvariantInfo) / 10;
                    // Points are keyed by currentPID, which each B record advances by one.
                    points[currentPID++] = new PositionVario(datetime, lat, lon, altBaro, altGps, valid, siu, currentDGPS, vario);
                }
                else
                {
                    points[currentPID++] = new Position(datetime, lat, lon, altBaro, altGps, valid, siu, currentDGPS);
                }
            }
            else
            {
                // The id still advances when points are not stored, so marks and declarations get
                // the same ids as in a full load.
                currentPID++;
            }
        }

        /// <summary>
        /// K record: time HHMMSS at offset 1, then date DDMMYY at 7, using the same year rule as
        /// HFDTE. Later B and E records take this date.
        /// </summary>
        private void parseDate(string line)
        {
            int y = int.Parse(line.Substring(11, 2));
            if (y > 69) y += 1900;
            else y += 2000; 

            int m = int.Parse(line.Substring(9, 2));
            int d = int.Parse(line.Substring(7, 2));
            currentDate = new DateTime(y, m, d);
        }

        /// <summary>
        /// D record: one type digit at offset 1, then a four-digit station id at offset 2.
        /// </summary>
        private void parseDGPS(string line)
        {
            int type = int.Parse(line.Substring(1, 1));
            int id = int.Parse(line.Substring(2, 4));
            if (type == 2)
            {
                currentDGPS = id;
            }
            else
            {
                currentDGPS = Position.DGPS_OFF;
            }
        }

        /// <summary>
        /// Handles two event codes found at offset 7. XX0 marks carry a full position, and XX1
        /// declarations carry two comma-separated texts.
        /// </summary>
        private void parseEvent(string line)
        {
            if (line.Substring(7, 3) == "XX0")
            {

                int h = int.Parse(line.Substring(1, 2));
                int m = int.Parse(line.Substring(3, 2));
                int s = int.Parse(line.Substring(5, 2));
                DateTime datetime = new DateTime(this.currentDate.Year, this.currentDate.Month, this.currentDate.Day, h, m, s, DateTimeKind.Utc);

                // The mark number is the two digits after the code.
                int num = int.Parse(line.Substring(10, 2));

                double lat = double.Parse(line.Substring(12, 2), NumberFormatInfo.InvariantInfo);
                double lat_m = double.Parse(line.Substring(14, 2), NumberFormatInfo.InvariantInfo);
                double lat_s = double.Parse(line.Substring(16, 3), NumberFormatInfo.InvariantInfo);

				if (fieldLAD != null)
				{
					lat_s += double.Parse(line.Substring(fieldLAD.StartZeroBased + 5, fieldLAD.Length), NumberFormatInfo.InvariantInfo) / 10;
				}

                lat_m += lat_s / 1000; // LLDDDDD - LL = Minutes
                lat += lat_m / 60; // DDDDD/1000/60 = Degrees

                if (line.Substring(19, 1) == "S") lat = lat * -1;

                double lon = double.Parse(line.Substring(20, 3), NumberFormatInfo.InvariantInfo);
                double lon_m = double.Parse(line.Substring(23, 2), NumberFormatInfo.InvariantInfo);
                double lon_s = double.Parse(line.Substring(25, 3), NumberFormatInfo.InvariantInfo);

				if (fieldLOD != null)
				{
					lon_s += double.Parse(line.Substring(fieldLOD.StartZeroBased + 5, fieldLOD.Length), NumberFormatInfo.InvariantInfo) / 10;
				}

                lon_m += lon_s / 1000; // LLDDDDD - LL = Minutes
                lon += lon_m / 60; // DDDDD/1000/60 = Degrees

                if (line.Substring(28, 1) == "W") lon = lon * -1;

                bool valid = line.Substring(29, 1) == "A";
                double altBaro = double.Parse(line.Substring(30, 5), NumberFormatInfo.InvariantInfo);
                double altGps = double.Parse(line.Substring(35, 5), NumberFormatInfo.InvariantInfo);

                int hdo = int.Parse(line.Substring(fieldHDO.StartZeroBased + 5, fieldHDO.Length));
                int siu = int.Parse(line.Substring(fieldSIU.StartZeroBased + 5, fieldSIU.Length));

                Position markPosition = null;
                if (this.fieldVAR != null)
                {
                    double vario = double.Parse(line.Substring(fieldVAR.StartZeroBased + 5, fieldVAR.Length), NumberFormatInfo.InvariantInfo) / 10;
                    markPosition = new PositionVario(datetime, lat, lon, altBaro, altGps, valid, siu, currentDGPS, vario);
                }
                else
                {
                    markPosition = new Position(datetime, lat, lon, altBaro, altGps, valid, siu, currentDGPS);
                }

                // The mark takes currentPID, which is the id the next B record will get, not the
                // id of the last stored point.
                marks.Add(new EventMark(currentPID, num, markPosition));
            }

            if (line.Substring(7, 3) == "XX1")
            {
                int h = int.Parse(line.Substring(1, 2));
                int m = int.Parse(line.Substring(3, 2));
                int s = int.Parse(line.Substring(5, 2));
                DateTime datetime = new DateTime(this.currentDate.Year, this.currentDate.Month, this.currentDate.Day, h, m, s, DateTimeKind.Utc);

                int num = 0;

                // A non-numeric declaration number leaves num at 0.
                int.TryParse(line.Substring(10, 2), out num);

                // The first comma at or after offset 12 splits the two declaration texts; lineB is
                // everything after it.
                int comma = line.IndexOf(",", 12);

                string lineA = line.Substring(12, comma - 12);
                string lineB = line.Substring(comma + 1);

                Position position = null;
                // Attaches the last point read before this record, or null when there is none or
                // points were not stored.
                if (points.ContainsKey(currentPID - 1))
                {
                    position = points[currentPID - 1];
                }

                definitions.Add(new EventDeclaration(currentPID, datetime, num, lineA, lineB, this.analyzeSettings, position));
            }
        }

		#region EXTENSION FIELD

        /// <summary>
        /// Extension Field Values for IGC I-Record
        /// </summary>
        public class ExtensionField   
        {
            /// <summary>
            /// Parsed from seven characters SSEEFFF: a start byte and an end byte, both 1-based and
            /// inclusive, then the code.
            /// </summary>
            private string field;
            private int start;
            private int end;

            public ExtensionField(string data)
            {
                start = int.Parse(data.Substring(0, 2));
                end = int.Parse(data.Substring(2, 2));
                field = data.Substring(4);
            }

            public string Field
            {
                get
                {
                    return field;
                }
            }

            public int Start
            {
                get
                {
                    return start;
                }
            }

            /// <summary>
            /// Zero-based start for Substring: start 36 gives 35.
            /// </summary>
            public int StartZeroBased
            {
                get
                {
                    return start - 1;
                }
            }

            public int End
            {
                get
                {
                    return end;
                }
            }

            /// <summary>
            /// Inclusive count: bytes 36 to 38 give 38 - 36 + 1 = 3.
            /// </summary>
            public int Length
            {
                get
                {
                    return end - start + 1;
                }
            }
        }

		#endregion
	}
}
