/*
 * Holds one PNLL190 sentence: field 1 is a sector number, field 2 a byte count, and field 3 that
 * many bytes written as two hex digits each. Any checksum is accepted, and Finish does nothing.
 */
using System;
using System.Globalization;

namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
    public class NMEASentencePNLL190 : NMEASentence
    {
        public int sector;
        public byte[] dump;
        private int length;

        public NMEASentencePNLL190()
        {
            this.dump = null;
        }

        public override void StoreField(int fieldnumber, string data)
        {
            switch (fieldnumber)
            {
                case 1:
                    this.sector = Int32.Parse(data);
                    break;

                case 2:
                    this.length = Int32.Parse(data);
                    break;

                case 3:
                    // The long cast keeps length * 2 from overflowing; a negative length or too
                    // few hex digits throws, and extra digits are ignored.
                    if (length < 0 || data.Length < (long)length * 2)
                        throw new FormatException("Memory dump does not match its declared length");
                    this.dump = new byte[length];
                    for(int i = 0; i < dump.Length; i++)
                    {
                        // For example, length 2 with "0AFF" gives bytes 0x0A and 0xFF.
                        dump[i] = Byte.Parse(data.Substring(i * 2, 2), NumberStyles.HexNumber);
                    }
                    break;

                default:
                    break;
            }
        }

        public override void Finish()
        {
        }

        public override bool CheckSumCheck(string checkSum)
        {
            return true;
        }
    }
}
