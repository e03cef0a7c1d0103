// Headless helper (no Android counterpart): runs work on the main-thread looper and waits for it, for the
// host program and the tests. Exceptions that escape main-thread callbacks are kept in Errors.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;

namespace Xamarin.Forms.Platform.Android
{
    public static partial class MainLoop
    {
        static readonly List<Exception> errors = new List<Exception>();
        static int started;

        internal static void Start()
        {
            if (Interlocked.Exchange(ref started, 1) == 1)
                return;
            AndroidEnvironment.UnhandledExceptionRaiser += (s, e) =>
            {
                lock (errors) errors.Add(e.Exception);
                Console.Error.WriteLine("[main thread] unhandled exception: " + e.Exception);
                e.Handled = true;
            };
            _ = Looper.MainLooper;
        }

        public static bool IsMainThread => Looper.MainLooper.IsCurrentThread;

        /// <summary>Exceptions that escaped main-thread callbacks (async void handlers included), oldest first.</summary>
        public static IReadOnlyList<Exception> Errors { get { lock (errors) return errors.ToList(); } }
        public static void ClearErrors() { lock (errors) errors.Clear(); }

        /// <summary>Raised when the app asks to quit (Device/Application quit, or the last activity finishing).</summary>
        public static event EventHandler QuitRequested;
        public static bool QuitWasRequested { get; private set; }

        internal static void RequestQuit()
        {
            QuitWasRequested = true;
            QuitRequested?.Invoke(null, EventArgs.Empty);
        }

        public static void Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        public static Task<T> InvokeAsync<T>(Func<T> func) => InvokeAsync(() => Task.FromResult(func()));

        /// <summary>Runs func on the main thread (its awaits continue there too); the task ends with func's.</summary>
        public static Task<T> InvokeAsync<T>(Func<Task<T>> func)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try { tcs.SetResult(await func()); }
                catch (Exception e) { tcs.SetException(e); }
            });
            return tcs.Task;
        }

        /// <summary>Runs action on the main thread and waits for it (inline when already there); its exception is rethrown.</summary>
        public static void Invoke(Action action) => Invoke(() => { action(); return true; });

        public static T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
                return func();
            return InvokeAsync(func).GetAwaiter().GetResult();
        }

        /// <summary>Waits until the main thread has nothing due to run (timers not yet due are not waited for).</summary>
        public static bool Drain(TimeSpan? timeout = null) => Looper.MainLooper.WaitForIdle(timeout ?? TimeSpan.FromSeconds(10));

        /// <summary>Checks condition on the main thread every 20 ms until it holds; false when the timeout passes first.</summary>
        public static bool WaitUntil(Func<bool> condition, TimeSpan? timeout = null)
        {
            var clock = Stopwatch.StartNew();
            var limit = timeout ?? TimeSpan.FromSeconds(10);
            while (true)
            {
                if (Invoke(condition))
                    return true;
                if (clock.Elapsed > limit)
                    return false;
                Thread.Sleep(20);
            }
        }
    }
}
