// Stands in for Google Analytics (Android.Gms.Analytics): trackers keep their fields, and every hit sent
// (tracker fields plus the hit's own, keyed as the measurement protocol names them: &tid, &t, &cd, &ec ...)
// is recorded in GoogleAnalytics.SentHits instead of going out.
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.Gms.Analytics
{
    public partial class GoogleAnalytics : Java.Lang.Object
    {
        static GoogleAnalytics instance;
        static readonly List<IDictionary<string, string>> hits = new List<IDictionary<string, string>>();

        public static GoogleAnalytics GetInstance(Context context) => instance ??= new GoogleAnalytics();

        /// <summary>Every hit any tracker sent, oldest first.</summary>
        public static IReadOnlyList<IDictionary<string, string>> SentHits { get { lock (hits) return hits.ToList(); } }

        public static void ClearSentHits() { lock (hits) hits.Clear(); }

        internal static void Record(IDictionary<string, string> hit) { lock (hits) hits.Add(hit); }

        public int LocalDispatchPeriod { get; private set; }
        /// <summary>
        /// The period is only held. Hits are recorded at once by Send, with no batching or dispatch
        /// schedule.
        /// </summary>
        public void SetLocalDispatchPeriod(int dispatchPeriodInSeconds) => LocalDispatchPeriod = dispatchPeriodInSeconds;
        public Tracker NewTracker(string trackingId) => new Tracker(trackingId);
    }

    public partial class Tracker : Java.Lang.Object
    {
        readonly Dictionary<string, string> fields = new Dictionary<string, string>();

        internal Tracker(string trackingId) { fields["&tid"] = trackingId; }

        public bool ExceptionReporting { get; private set; }
        public bool AdvertisingIdCollection { get; private set; }
        public bool AutoActivityTracking { get; private set; }

        /// <summary>
        /// Only the flag is stored. The real tracker, when enabled, installs a handler that reports
        /// uncaught exceptions as hits; here nothing is caught or reported.
        /// </summary>
        public void EnableExceptionReporting(bool enable) => ExceptionReporting = enable;
        public void EnableAdvertisingIdCollection(bool enable) => AdvertisingIdCollection = enable;
        /// <summary>
        /// Only the flag is stored and no activity is watched. The real tracker sends a screen view
        /// as each activity starts; here a hit exists only when Send is called.
        /// </summary>
        public void EnableAutoActivityTracking(bool enable) => AutoActivityTracking = enable;

        public void Set(string key, string value) => fields[key] = value;
        public void SetScreenName(string screenName) => Set("&cd", screenName);
        public void SetPage(string page) => Set("&dp", page);
        public void SetTitle(string title) => Set("&dt", title);
        public void SetHostname(string hostname) => Set("&dh", hostname);

        public void Send(IDictionary<string, string> parameters)
        {
            var hit = new Dictionary<string, string>(fields);
            foreach (var kv in parameters)
                hit[kv.Key] = kv.Value;
            GoogleAnalytics.Record(hit);
        }
    }
}

namespace Android.Gms.Analytics.HitBuilders
{
    public partial class HitBuilder<T> : Java.Lang.Object where T : HitBuilder<T>
    {
        readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        protected HitBuilder(string hitType) { fields["&t"] = hitType; }
        public T Set(string paramName, string paramValue) { fields[paramName] = paramValue; return (T)this; }
        public IDictionary<string, string> Build() => new Dictionary<string, string>(fields);
    }

    public partial class ScreenViewBuilder : HitBuilder<ScreenViewBuilder>
    {
        public ScreenViewBuilder() : base("screenview") { }
    }

    public partial class EventBuilder : HitBuilder<EventBuilder>
    {
        public EventBuilder() : base("event") { }
        public EventBuilder SetCategory(string category) => Set("&ec", category);
        public EventBuilder SetAction(string action) => Set("&ea", action);
        public EventBuilder SetLabel(string label) => Set("&el", label);
    }

    public partial class ExceptionBuilder : HitBuilder<ExceptionBuilder>
    {
        public ExceptionBuilder() : base("exception") { }
        public ExceptionBuilder SetDescription(string description) => Set("&exd", description);
        public ExceptionBuilder SetFatal(bool fatal) => Set("&exf", fatal ? "1" : "0");
    }
}
