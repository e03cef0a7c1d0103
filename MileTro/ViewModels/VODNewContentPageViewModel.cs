/*
 * The view model the home and trailer pages create for a content partner's new-content page.
 */
namespace MileTro.ViewModels
{
    public class VODNewContentPageViewModel
    {
    }
}
