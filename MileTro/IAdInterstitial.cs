/*
 * Contract for showing an interstitial ad and for reading its status and reading or setting its
 * autoplay flag.
 */
namespace MileTro
{
    public interface IAdInterstitial
    {
        void ShowAd();

        bool getStatus();

        bool mustAutoPlay();

        void setMustAutoPlay();
    }
}
