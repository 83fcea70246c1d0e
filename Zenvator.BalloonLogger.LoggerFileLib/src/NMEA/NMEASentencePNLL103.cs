/*
 * Parses a PNLL103 flight summary sentence. StoreField keeps each numbered field as it arrives.
 * Finish then combines the stored start date and time into UTCStartTime and adds the duration to
 * get UTCEndTime, so fields 2 and 3 must be stored before Finish is called.
 */
using System;

namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
    public class NMEASentencePNLL103 : NMEASentence
    {
        public int flighNumber;
        private string _UTCStartTime;
        private string _startDate;
        public DateTime UTCStartTime;
        public DateTime UTCEndTime;
        public int duration;
        public int points;
        public string address;
        public bool isLastMessage;

        public NMEASentencePNLL103()
            : base()
        {
        }

        /// <summary>
        /// Field numbers outside 1 to 7 are ignored, and the numeric fields throw on non-numeric
        /// text.
        /// </summary>
        public override void StoreField(int fieldnumber, string data)
        {
            switch (fieldnumber)
            {
                case 1:
                    flighNumber = int.Parse(data);
                    break;

                case 2:
                    _UTCStartTime = data;
                    break;

                case 3:
                    _startDate = data;
                    break;

                case 4:
                    duration = int.Parse(data);
                    break;

                case 5:
                    points = int.Parse(data);
                    break;

                case 6:
                    address = data;
                    break;

                case 7:
                    // Any nonzero number marks this as the last message.
                    isLastMessage = int.Parse(data) != 0;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The date is DDMMYY, with years 70 to 99 mapped to 19xx and 00 to 69 mapped to 20xx. The
        /// time is HHMMSS in UTC. A duration of 3600 puts UTCEndTime one hour after the start.
        /// </summary>
        public override void Finish()
        {
            int year = int.Parse(_startDate.Substring(4));
            if (year > 69)
            {
                year += 1900;
            }
            else
            {
                year += 2000; 
            }
            int month = int.Parse(_startDate.Substring(2, 2));
            int day = int.Parse(_startDate.Substring(0, 2));

            int hour = int.Parse(_UTCStartTime.Substring(0, 2));
            int min = int.Parse(_UTCStartTime.Substring(2, 2));
            int sec = int.Parse(_UTCStartTime.Substring(4, 2));

            UTCStartTime = new DateTime(year, month, day, hour, min, sec, DateTimeKind.Utc);
            UTCEndTime = UTCStartTime.AddSeconds(duration);
        }

        public override bool CheckSumCheck(string checkSum)
        {
            return true;
        }
    }
}
