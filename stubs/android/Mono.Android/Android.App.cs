// Stands in for Android.App: activities with their lifecycle, the launch attributes, dialogs, and
// ActivityThread, the part of Android that launches activities on the main thread and keeps their stack.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string[] DataSchemes { get; set; }
        public string DataPath { get; set; }
    }


    public partial class Application : ContextWrapper
    {
        static Context context;

        /// <summary>The application context (made on first use).</summary>
        public static Context Context
        {
            get => context ??= new Application();
            internal set => context = value;
        }
    }

    public partial class Activity : ContextWrapper
    {
        public Intent Intent { get; set; }
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed { get; private set; }
        /// <summary>Where the activity is in its lifecycle: Created, Started, Resumed, Paused, Stopped or Destroyed.</summary>
        public string LifecycleState { get; private set; } = "Initialized";
        /// <summary>
        /// Setting this only stores the value: the screen metrics stay portrait and nothing is
        /// recreated, unlike Android, where a new orientation changes the configuration and can
        /// recreate the activity.
        /// </summary>
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        public Window Window { get; } = new Window();

        public void SetContentView(View view)
        {
            // The view goes straight into the decor view, replacing whatever was there; on Android
            // it goes into the content frame inside the decor, below any title or action bar.
            var decor = (ViewGroup)Window.DecorView;
            decor.RemoveAllViews();
            if (view != null)
                decor.AddView(view);
        }

        public virtual void Finish() => ActivityThread.Finish(this);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }

        // What Android's ActivityThread calls (hidden "perform" methods in Android itself).
        internal void PerformCreate(Bundle state) { OnCreate(state); if (!IsDestroyed) LifecycleState = "Created"; }
        internal void PerformStart() { OnStart(); LifecycleState = "Started"; }
        internal void PerformRestart() { OnRestart(); OnStart(); LifecycleState = "Started"; }
        internal void PerformResume() { OnResume(); LifecycleState = "Resumed"; }
        internal void PerformPause() { OnPause(); LifecycleState = "Paused"; }
        internal void PerformStop() { OnStop(); LifecycleState = "Stopped"; }
        internal void PerformDestroy() { OnDestroy(); IsDestroyed = true; LifecycleState = "Destroyed"; }
        internal void PerformNewIntent(Intent intent) { Intent = intent; OnNewIntent(intent); }
    }

    /// <summary>
    /// Launches activities as Android does: on the main looper, OnCreate, OnStart, OnResume, with the activity below
    /// paused and stopped; keeps the back stack.
    /// </summary>
    public static partial class ActivityThread
    {
        static readonly List<Activity> stack = new List<Activity>();

        public static IReadOnlyList<Activity> Activities { get { lock (stack) return stack.ToList(); } }

        /// <summary>The type marked [Activity(MainLauncher = true)] in the assembly, or null.</summary>
        public static Type FindMainLauncher(Assembly assembly) =>
            assembly.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        /// <summary>Creates the activity on the main thread, runs it to Resumed and returns it (waits when called from another thread).</summary>
        public static Activity Launch(Type activityType, Intent intent = null, Bundle savedInstanceState = null) =>
            OnMain(() => LaunchNow(activityType, intent ?? new Intent(Application.Context, activityType), savedInstanceState));

        /// <summary>Finishes every activity, top first, and ends the process's pending awaits (what happens when the app's task goes away).</summary>
        public static void FinishAll() => OnMain(() => { foreach (var a in Activities.AsEnumerable().Reverse()) Finish(a); Looper.EndProcess(); return 0; });

        internal static void StartActivity(Context from, Intent intent)
        {
            // An intent with no activity class, such as one with only an action and data, is
            // dropped here without error, unlike Android, which resolves it through intent filters
            // or throws ActivityNotFoundException.
            if (intent.ActivityType != null && typeof(Activity).IsAssignableFrom(intent.ActivityType))
                new Handler(Looper.MainLooper).Post(() =>
                {
                    var existing = Activities.LastOrDefault(a => a.GetType() == intent.ActivityType && !a.IsFinishing);
                    // SingleTop alone also reuses an instance below the top and finishes
                    // everything above it, as ClearTop does; on Android, SingleTop only reuses the
                    // activity already on top. A LaunchMode of SingleTop with no flags is not
                    // consulted, so a new instance is made.
                    if (existing != null && (intent.Flags & (ActivityFlags.ClearTop | ActivityFlags.SingleTop)) != 0)
                    {
                        foreach (var above in Activities.SkipWhile(a => a != existing).Skip(1).Reverse())
                            Finish(above);
                        // ClearTop alone on an activity of the standard launch mode makes a new instance in place of the old.
                        if ((intent.Flags & ActivityFlags.SingleTop) == 0 && intent.ActivityType.GetCustomAttribute<ActivityAttribute>()?.LaunchMode == LaunchMode.Multiple)
                        {
                            LaunchNow(intent.ActivityType, intent, null);
                            Finish(existing);
                        }
                        else
                            existing.PerformNewIntent(intent);
                    }
                    else
                        LaunchNow(intent.ActivityType, intent, null);
                });
        }

        internal static void Finish(Activity activity)
        {
            if (!Looper.MainLooper.IsCurrentThread)
            {
                new Handler(Looper.MainLooper).Post(() => Finish(activity));
                return;
            }
            // On the main thread the pause, stop and destroy run at once inside Finish; on
            // Android, finish only requests them and they follow later.
            if (activity.IsFinishing)
                return;
            activity.IsFinishing = true;
            bool wasTop;
            lock (stack) wasTop = stack.LastOrDefault() == activity;
            if (activity.LifecycleState == "Resumed") activity.PerformPause();
            if (activity.LifecycleState == "Started" || activity.LifecycleState == "Paused") activity.PerformStop();
            activity.PerformDestroy();
            Activity below;
            lock (stack) { stack.Remove(activity); below = stack.LastOrDefault(); }
            if (!wasTop || below == null)
                return;
            if (below.LifecycleState == "Stopped") below.PerformRestart();
            if (below.LifecycleState != "Resumed") below.PerformResume();
        }

        static Activity LaunchNow(Type type, Intent intent, Bundle state)
        {
            Activity below;
            lock (stack) below = stack.LastOrDefault();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            if (below != null && below.LifecycleState == "Resumed") below.PerformPause();
            lock (stack) stack.Add(activity);
            activity.PerformCreate(state);
            if (!activity.IsFinishing) activity.PerformStart();
            if (!activity.IsFinishing) activity.PerformResume();
            if (activity.IsFinishing)
                return activity;
            if (below != null && below.LifecycleState == "Paused") below.PerformStop();
            if (below != null && below.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) Finish(below);
            return activity;
        }

        static T OnMain<T>(Func<T> func)
        {
            var looper = Looper.MainLooper;
            if (looper.IsCurrentThread)
                return func();
            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            new Handler(looper).Post(() => { try { result = func(); } catch (Exception e) { error = e; } finally { done.Set(); } });
            done.Wait();
            if (error != null) throw new TargetInvocationException(error.Message, error);
            return result;
        }
    }

    public partial class Dialog : Java.Lang.Object
    {
        static readonly List<Dialog> shown = new List<Dialog>();

        /// <summary>Every dialog shown so far, oldest first.</summary>
        public static IReadOnlyList<Dialog> ShownDialogs { get { lock (shown) return shown.ToList(); } }
        public static event EventHandler DialogShown;

        public Dialog(Context context) { Context = context; }
        public Context Context { get; }
        public bool IsShowing { get; private set; }

        public virtual void Show()
        {
            IsShowing = true;
            lock (shown) shown.Add(this);
            DialogShown?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Dismiss() => IsShowing = false;
    }

    public partial class AlertDialog : Dialog
    {
        public const int ButtonPositive = -1;

        AlertDialog(Context context) : base(context) { }

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string PositiveButtonText { get; private set; }
        EventHandler<DialogClickEventArgs> positive;

        /// <summary>Presses the positive button, as a user would: runs its handler and closes the dialog.</summary>
        public void ClickPositive()
        {
            positive?.Invoke(this, new DialogClickEventArgs(ButtonPositive));
            Dismiss();
        }

        public override string ToString() => $"{Title}: {Message} [{PositiveButtonText}]";

        public partial class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;
            public Builder(Context context) { dialog = new AlertDialog(context); }
            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.PositiveButtonText = text;
                dialog.positive = handler;
                return this;
            }
            /// <summary>
            /// Each call returns the same dialog; Android's Create builds a new dialog every time.
            /// </summary>
            public AlertDialog Create() => dialog;
        }
    }
}
