/*
 * Platform hook that hides or shows the device status bar.
 */
namespace MileTro
{
    public interface IStatusBar {
        void HideStatusBar ();
        void ShowStatusBar ();
    }
}
