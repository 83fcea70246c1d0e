/*
 * Collects analyzer messages and reduces them to the most severe message type, ranked Ok, then
 * Warning, then Error.
 */
using System.Collections.Generic;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
  public class AnalyzeMessageList : List<AnalyzeMessageItem>
  {
    public AnalyzeMessageList()
      : base()
    {}

    /// <summary>
    /// Worst message type of messages in list
    /// </summary>
    public AnalyzeMessageType GetWorstMessageType()
    {
      AnalyzeMessageType type = AnalyzeMessageType.Ok;
      foreach (AnalyzeMessageItem msg in this)
      {
        // A Warning only raises Ok, so it never lowers an Error; an empty list yields Ok, and
        // [Warning, Error, Warning] yields Error.
        if (msg.MessageType == AnalyzeMessageType.Warning && type == AnalyzeMessageType.Ok)
        {
          type = AnalyzeMessageType.Warning;
        }
        else if (msg.MessageType == AnalyzeMessageType.Error)
        {
          type = AnalyzeMessageType.Error;
        }
      }
      return type;
    }
  }
}
