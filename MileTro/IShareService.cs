/*
 * Platform hook that shares a page link passed in as a string.
 */
namespace MileTro
{
    public interface IShareService
    {
        void SharePageLink(string link);
    }
}
