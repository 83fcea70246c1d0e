/*
 * Names three analysis outcomes, Ok, Warning and Error, with values 0 to 2.
 */
namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public enum AnalyzeMessageType
    {
        Ok = 0,
        Warning = 1,
        Error = 2
    }
}
