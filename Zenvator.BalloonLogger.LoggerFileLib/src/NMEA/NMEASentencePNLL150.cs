/*
 * Parses a command acknowledgement in which field 1 holds the echoed command and field 2 the
 * result; other fields are ignored, and every checksum is accepted.
 */
namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
  /// <summary>
  /// Command acknowledge sentence
  /// </summary>
  public class NMEASentencePNLL150 : NMEASentence
  {
    public string command; //echoed command
    public bool ok;       // 0 if error, 1 if ok

    public NMEASentencePNLL150()
    {}


    public override void StoreField(int fieldnumber, string data)
    {
      switch (fieldnumber)
      {
        case 1:
          this.command = data;
          break;

        case 2:
          // Only exactly "1" counts as success; "0", an empty string or any other text yields
          // false.
          this.ok = data == "1";
          break;
      }
    }


    public override void Finish()
    { }


    public override bool CheckSumCheck(string checkSum)
    {
      return true;
    }

  }
}
