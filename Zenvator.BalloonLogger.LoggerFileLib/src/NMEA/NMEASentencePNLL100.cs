/*
 * Parses a proprietary sentence that carries the serial number, pilot number and logging interval
 * in fields 1 to 3; other field numbers are ignored, and Finish does nothing.
 */
namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
  /// <summary>
  /// Erweiterungssatz für Lieferung von logger-spezifischen Daten (Seriennummer, Pilotennummer, Logintervall)
  /// </summary>
  public class NMEASentencePNLL100 : NMEASentence
  {
    public string serialNumber;
    public int pilotNumber;
    public int loggingInterval;


    public NMEASentencePNLL100()
    {}
 
    public override void StoreField(int fieldnumber, string data)
    {
      switch (fieldnumber)
      {
        case 1:
          this.serialNumber = data;
          break;

        case 2:
          // int.Parse throws on empty or non-numeric fields.
          this.pilotNumber = int.Parse(data);
          break;

        case 3:
          this.loggingInterval = int.Parse(data);
          break;
      }
    }


    public override void Finish()
    {}


    /// <summary>
    /// Every checksum string is accepted.
    /// </summary>
    public override bool CheckSumCheck(string checkSum)
    {
        return true;
    }

  }
}
