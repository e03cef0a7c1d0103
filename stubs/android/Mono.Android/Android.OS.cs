// Stands in for Android.OS (Bundle, Looper, Handler): the main looper is one dedicated thread that runs a
// queue of callbacks in order (delayed ones when due) and is that thread's SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public partial class Bundle : Java.Lang.Object
    {
    }

    public sealed partial class Looper
    {
        static readonly object gate = new object();
        static Looper main;
        readonly object queueLock = new object();
        readonly PriorityQueue<Action, (TimeSpan, long)> queue = new PriorityQueue<Action, (TimeSpan, long)>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        long sequence;
        bool running;

        Looper()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        /// <summary>The application's main (UI) looper; its thread starts on first use.</summary>
        public static Looper MainLooper
        {
            get { lock (gate) return main ??= new Looper(); }
        }

        /// <summary>
        /// Only the main looper exists here, so any other thread gets null; on Android, a thread
        /// that has called Looper.Prepare gets its own looper.
        /// </summary>
        public static Looper MyLooper() => main != null && main.IsCurrentThread ? main : null;

        public Thread Thread { get; }

        public bool IsCurrentThread => System.Threading.Thread.CurrentThread == Thread;

        internal void Enqueue(Action action, TimeSpan delay)
        {
            lock (queueLock)
            {
                queue.Enqueue(action, (clock.Elapsed + (delay > TimeSpan.Zero ? delay : TimeSpan.Zero), sequence++));
                Monitor.PulseAll(queueLock);
            }
        }

        /// <summary>Blocks until the looper is idle (nothing running, nothing due now; delayed callbacks may be waiting) or the timeout passes; false on timeout.</summary>
        public bool WaitForIdle(TimeSpan timeout)
        {
            if (IsCurrentThread)
                throw new InvalidOperationException("WaitForIdle would block the main thread itself.");
            var end = clock.Elapsed + timeout;
            lock (queueLock)
            {
                while (running || HasDueWork())
                {
                    var left = end - clock.Elapsed;
                    if (left <= TimeSpan.Zero)
                        return false;
                    Monitor.Wait(queueLock, left);
                }
                return true;
            }
        }

        /// <summary>On the main thread: awaits begun before never resume, as when the app's process is gone.</summary>
        internal static void EndProcess()
        {
            if (SynchronizationContext.Current is LooperSynchronizationContext old)
                old.Ended = true;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(MainLooper));
        }

        bool HasDueWork() => queue.TryPeek(out _, out var key) && key.Item1 <= clock.Elapsed;

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            while (true)
            {
                Action next;
                lock (queueLock)
                {
                    running = false;
                    while (!HasDueWork())
                    {
                        Monitor.PulseAll(queueLock);
                        if (queue.TryPeek(out _, out var key))
                            Monitor.Wait(queueLock, key.Item1 - clock.Elapsed is var wait && wait > TimeSpan.Zero ? wait : TimeSpan.Zero);
                        else
                            Monitor.Wait(queueLock);
                    }
                    next = queue.Dequeue();
                    running = true;
                }
                try
                {
                    next();
                }
                catch (Exception e)
                {
                    Runtime.AndroidEnvironment.Raise(e);
                }
            }
        }
    }

    sealed class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Looper looper;
        internal bool Ended;
        public LooperSynchronizationContext(Looper looper) { this.looper = looper; }
        public override void Post(SendOrPostCallback d, object state) { if (!Ended) looper.Enqueue(() => d(state), TimeSpan.Zero); }
        public override void Send(SendOrPostCallback d, object state)
        {
            if (looper.IsCurrentThread) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Exception error = null;
            looper.Enqueue(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, TimeSpan.Zero);
            done.Wait();
            if (error != null) throw error;
        }
        public override SynchronizationContext CreateCopy() => this;
    }

    public partial class Handler : Java.Lang.Object
    {
        /// <summary>
        /// A thread without a looper gets a handler on the main looper here; on Android this
        /// constructor throws on such a thread.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }
        public Handler(Looper looper) { Looper = looper; }
        public Looper Looper { get; }
        public bool Post(Action action) { Looper.Enqueue(action, TimeSpan.Zero); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Looper.Enqueue(action, TimeSpan.FromMilliseconds(delayMillis)); return true; }
    }
}
