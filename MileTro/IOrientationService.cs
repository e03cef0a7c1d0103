/*
 * Platform hook that switches the screen to landscape or to portrait.
 */
namespace MileTro
{
    public interface IOrientationService
    {
        void Landscape();
        void Portrait();
    }
}
