/*
 * Computes an NMEA-style checksum by XOR-ing every character of Fields and formatting the result
 * as two uppercase hex digits, zero-padded.
 */
using System;

namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
  public abstract partial class NMEASentence
  {
    protected string sentence;

    public string Sentence
    {
      get { return sentence; }
    }


    public string fields;
    public string Fields
    {
      get { return fields; }
      set { fields = value; }
    }


    public string CalculateCheckSum()
    {
      string fields = Fields;
      int csum = 0;

      for (int i = 0; i < fields.Length; i++)
      {
        csum = csum ^ fields[i];
      }
      // Width 2 pads with a space, which is then replaced by '0', so a result of 0x3 becomes "03".
      string csumHexString = string.Format("{0,2:X}", csum);
      csumHexString = csumHexString.Replace(' ', '0');

      return csumHexString;
    }
  }
}
