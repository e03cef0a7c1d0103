/*
 * Connects the shared app's analytics interface to the Google Play Services Analytics SDK on
 * Android. Initialize_NativeGAS fetches the tracking id from the backend, keeps it in
 * Application.Current.Properties under GATrackingID, and builds the first tracker. The page and
 * event methods then read that stored id and fetch the tracker kept for it before each hit. The
 * GoogleAnalytics instance and current tracker live in static fields, so every GAService object
 * shares them, and every other method needs initialization to have finished first.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Android.Content;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using App = MileTro.App;


[assembly: Dependency(typeof(MileTro.Droid.GAService))]
namespace MileTro.Droid
{
    public class GAService : App.IGAService
    {
        #region Variables
        /// <summary>
        /// Set only by Initialize_NativeGAS and needed by every method that calls NewTracker.
        /// </summary>
        private static GoogleAnalytics GAInstance = null;
        /// <summary>
        /// Holds whichever tracker was used last, so user identity and exceptions go to the id
        /// used by the most recent page or event call.
        /// </summary>
        private static Tracker GATracker = null;
        private static readonly Dictionary<string, Tracker> GATrackers = new Dictionary<string, Tracker>();
        private static string GAUser = null;
        private static string GADimension2 = null;
        private static GAService thisRef = null;
        public string TrackingId = "UA-XXXXXXXXX-X";
        #endregion

        public GAService()
        {

        }

        private static Tracker GetTracker(string trackingId)
        {
            Tracker tracker;
            if (!GATrackers.TryGetValue(trackingId, out tracker))
            {
                tracker = GAInstance.NewTracker(trackingId);
                tracker.EnableExceptionReporting(true);
                tracker.EnableAdvertisingIdCollection(true);
                tracker.EnableAutoActivityTracking(true);
                if (GADimension2 != null)
                {
                    tracker.Set("dimension2", GADimension2);
                }
                GATrackers[trackingId] = tracker;
            }
            if (GAUser != null)
            {
                tracker.SetHostname(GAUser);
                tracker.Set("userId", GAUser);
            }
            return tracker;
        }

        /// <summary>
        /// GAService instance accessor
        /// </summary>
        /// <returns></returns>
        public static GAService GetGASInstance()
        {
            // Creates one shared instance on the first call; later calls return that same object.
            if (thisRef == null)
            {
                thisRef = new GAService();
            }

            return thisRef;
        }


        /// <summary>
        /// Initializes the native gas.
        /// </summary>
        /// <param name="AppContext">App context.</param>
        public void Initialize_NativeGAS(Context AppContext = null)
        {

            // The setup runs as an async lambda posted to the UI thread, so this method returns
            // before the tracker exists and calls made in between find GATracker still unset.
            Device.BeginInvokeOnMainThread(async () =>
            {

                try
                {

                    HttpResponseMessage taskItem = await App.hTTPClient.GetAsync(App.apiLink + "/analytics/get-tracking-id");
                    // On a failed status the stored id is left as it is, so a value saved earlier
                    // is reused.
                    if (taskItem.IsSuccessStatusCode)
                    {
                        string jsonStr = await taskItem.Content.ReadAsStringAsync();
                        JObject jObject = JObject.Parse(jsonStr);

                        var msgArr = (JContainer)JsonConvert.DeserializeObject(jsonStr);

                        // Properties is a dictionary whose Add throws on an existing key, hence
                        // the removal first.
                        if (Application.Current.Properties.ContainsKey("GATrackingID"))
                        {
                            Application.Current.Properties.Remove("GATrackingID");
                        }
                        // Expects a JSON body whose msg field holds the tracking id.
                        Application.Current.Properties.Add("GATrackingID", msgArr["msg"].ToString());


                    }


                    // Throws if no id was ever stored, and the catch below then leaves GAInstance
                    // and GATracker unset.
                    var currentTrackerID = Application.Current.Properties["GATrackingID"].ToString();


                    // AppContext must be supplied despite its null default, because its
                    // ApplicationContext is read here.
                    GAInstance = GoogleAnalytics.GetInstance(AppContext.ApplicationContext);
                    GAInstance.SetLocalDispatchPeriod(10); // 10 seconds
                    GATracker = GAInstance.NewTracker(currentTrackerID);
                    GATracker.EnableExceptionReporting(true);
                    GATracker.EnableAdvertisingIdCollection(true);
                    GATracker.EnableAutoActivityTracking(true);
                    // Quoted separators stay literal in every culture, giving month/day/year with
                    // a millisecond time that records when initialization ran.
                    GADimension2 = DateTime.Now.ToString("MM'/'dd'/'yyyy HH':'mm':'ss.fff");
                    GATracker.Set("dimension2", GADimension2);
                    GATrackers[currentTrackerID] = GATracker;



                }
                catch (Exception)
                {

                }

            });

        }

        /// <summary>
        /// Sets the user identity.
        /// </summary>
        /// <param name="User">User.</param>
        public void Set_Track_App_User(string User)
        {
            // Writes the same user string to both the hostname and the userId field of the current
            // tracker, which must already exist.
            GAUser = User;
            GATracker.SetHostname(User);
            GATracker.Set("userId", User);
        }

        /// <summary>
        /// Tracks the application page.
        /// </summary>
        /// <param name="ActivePage">Active page.</param>
        /// <param name="PageNameToTrack">Page name to track.</param>
        public void Track_App_Page(string ActivePage, string PageNameToTrack)
        {
            var currentTrackerID = Application.Current.Properties["GATrackingID"].ToString();

            // The tracker kept for the stored id is fetched on every call and replaces the shared one.
            GATracker = GetTracker(currentTrackerID);

            GATracker.SetScreenName(PageNameToTrack);
            GATracker.SetPage(ActivePage);
            GATracker.SetTitle(PageNameToTrack);

            // The screen name, page and title set on the tracker above are attached to this hit
            // when it is sent.
            var screenView = new ScreenViewBuilder().Build();

            GATracker.Send(screenView);
        }

        /// <summary>
        /// Tracks the multi application page.
        /// </summary>
        /// <param name="ActivePage">Active page.</param>
        /// <param name="PageNameToTrack">Page name to track.</param>
        /// <param name="NewTrackingId">New tracking identifier.</param>
        public void Track_Multi_App_Page(string ActivePage, string PageNameToTrack, string NewTrackingId)
        {

            // Uses the given id instead of the stored one and leaves the shared tracker pointing
            // at it afterwards.
            GATracker = GetTracker(NewTrackingId);

            GATracker.SetScreenName(PageNameToTrack);
            GATracker.SetPage(ActivePage);
            GATracker.SetTitle(PageNameToTrack);

            var screenView = new ScreenViewBuilder().Build();


            GATracker.Send(screenView);
        }


        /// <summary>
        /// Tracks the application event.
        /// </summary>
        /// <param name="GAEventCategory">GAE vent category.</param>
        /// <param name="EventToTrack">Event to track.</param>
        /// <param name="GAEventLabel">GAE vent label.</param>
        public void Track_App_Event(string GAEventCategory, string EventToTrack, string GAEventLabel)
        {
            var currentTrackerID = Application.Current.Properties["GATrackingID"].ToString();

            GATracker = GetTracker(currentTrackerID);

            EventBuilder Tracker = new EventBuilder();
            Tracker.SetCategory(GAEventCategory);
            Tracker.SetAction(EventToTrack);
            Tracker.SetLabel(GAEventLabel);


            GATracker.Send(Tracker.Build());
        }


        /// <summary>
        /// Tracks the multi application event.
        /// </summary>
        /// <param name="GAEventCategory">GAE vent category.</param>
        /// <param name="EventToTrack">Event to track.</param>
        /// <param name="GAEventLabel">GAE vent label.</param>
        /// <param name="NewTrackingId">New tracking identifier.</param>
        public void Track_Multi_App_Event(string GAEventCategory, string EventToTrack, string GAEventLabel, string NewTrackingId)
        {
            // The stored id is read even when an override is given, so a missing GATrackingID
            // throws here in either case.
            var currentTrackerID = Application.Current.Properties["GATrackingID"].ToString();


            EventBuilder Tracker = new EventBuilder();
            Tracker.SetCategory(GAEventCategory);
            Tracker.SetAction(EventToTrack);
            Tracker.SetLabel(GAEventLabel);

            // A null or empty override falls back to the stored id, which makes this behave like
            // Track_App_Event.
            if (string.IsNullOrEmpty(NewTrackingId))
            {
                GATracker = GetTracker(currentTrackerID);
            }
            else
            {
                GATracker = GetTracker(NewTrackingId);
            }

            GATracker.Send(Tracker.Build());


        }
        /// <summary>
        /// Tracks the application exception.
        /// </summary>
        /// <param name="ExceptionMessageToTrack">Exception message to track.</param>
        /// <param name="isFatalException">If set to <c>true</c> is fatal exception.</param>
        public void Track_App_Exception(string ExceptionMessageToTrack, bool isFatalException)
        {
            ExceptionBuilder Tracker = new ExceptionBuilder();
            Tracker.SetDescription(ExceptionMessageToTrack);
            Tracker.SetFatal(isFatalException);

            // Goes to whatever tracker the last call assigned, which may use an id passed to a
            // multi method.
            GATracker.Send(Tracker.Build());
        }
    }
}
