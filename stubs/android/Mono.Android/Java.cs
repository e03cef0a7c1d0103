// Stands in for Mono.Android's Java.Lang and Android.Runtime types: plain .NET objects, no Java VM.
using System;

namespace Java.Lang
{
    public partial class Object : IDisposable
    {
        public Object() { }
        protected Object(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { Handle = javaReference; }

        public IntPtr Handle { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e) { Exception = e; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static partial class AndroidEnvironment
    {
        /// <summary>Raised for an exception that escapes a main-thread callback; unhandled ones are written to stderr.</summary>
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static void Raise(Exception e)
        {
            var args = new RaiseThrowableEventArgs(e);
            UnhandledExceptionRaiser?.Invoke(null, args);
            if (!args.Handled)
                Console.Error.WriteLine("[main thread] unhandled exception: " + e);
        }
    }
}
