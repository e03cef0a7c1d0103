/*
 * Declares the calls an analytics service must offer: tracking page views, events and exceptions,
 * and setting the user. Pages and events each have a Multi variant that also takes another
 * tracking id.
 */
using MileTro.Models;
using MileTro.Services;
using MileTro.Views;
using Syncfusion.Licensing;
using Xamarin.Forms;

namespace MileTro
{
    public partial class App : Application
    {
        public interface IGAService
        {
            void Track_App_Page(string ActivePage, string PageNameToTrack);
            void Track_Multi_App_Page(string ActivePage, string PageNameToTrack, string NewTrackingId);
            void Set_Track_App_User(string User);


            void Track_App_Event(string GAEventCategory, string EventToTrack, string GAEventLabel);
            void Track_App_Exception(string ExceptionMessageToTrack, bool isFatalException);
            void Track_Multi_App_Event(string GAEventCategory, string EventToTrack, string GAEventLabel, string NewTrackingId);
        }
    }
}
