/*
 * Holds one PNLL191 sentence: field 1 gives a byte count and field 2 that many bytes as pairs of
 * hex digits. Other fields are ignored, any checksum passes, and Finish does nothing.
 */
using System;
using System.Globalization;

namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
    public class NMEASentencePNLL191 : NMEASentence
    {
        public byte[] dump;
        private int length;

        public NMEASentencePNLL191()
        {
            this.dump = null;
        }

        public override void StoreField(int fieldnumber, string data)
        {
            switch (fieldnumber)
            {
                case 1:
                    length = Int32.Parse(data);
                    break;

                case 2:
                    // Field 1 must come first to set length, otherwise length stays 0 and the dump
                    // is empty; the long cast stops length * 2 from overflowing.
                    if (length < 0 || data.Length < (long)length * 2)
                        throw new FormatException("Memory dump does not match its declared length");
                    dump = new byte[length];
                    for (int i = 0; i < dump.Length; i++)
                    {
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
