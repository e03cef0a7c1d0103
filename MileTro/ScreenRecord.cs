/*
 * Platform check that reports whether the screen is currently being recorded.
 */
namespace MileTro
{
    public interface ScreenRecord
    {
        bool IsRecording();
    }
}
