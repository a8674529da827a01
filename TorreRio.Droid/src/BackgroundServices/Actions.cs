/*
 * Intent actions EndlessService parses to start or stop its work.
 */
namespace TorreRio.Droid.BackgroundServices
{
    public enum Actions
    {
        START,
        STOP
    }
}
