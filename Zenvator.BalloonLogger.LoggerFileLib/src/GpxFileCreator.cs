/*
 * Declares an internal class GpxFileCreator with no members.
 */
namespace Zenvator.BalloonLogger.LoggerFileLib
{
    class GpxFileCreator
    {
    }
}
