// Does what Android does when the app's icon is tapped, without a screen: loads the app's Android assembly
// (path given as the first argument, or by MILETRO_APP), creates the activity marked
// [Activity(MainLauncher = true)], runs OnCreate/OnStart/OnResume on the main thread and keeps the main-thread
// loop going until Ctrl-C, the app quitting, or MILETRO_RUN_SECONDS seconds. Prints each screen the app shows
// (page type and title) and each dialog.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using Android.App;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            var path = args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("MILETRO_APP");
            if (string.IsNullOrEmpty(path))
            {
                Console.Error.WriteLine("usage: AndroidHost <path of the app's Android assembly>   (or set MILETRO_APP)");
                return 2;
            }
            path = Path.GetFullPath(path);
            var folder = Path.GetDirectoryName(path);
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                var file = Path.Combine(folder, name.Name + ".dll");
                return File.Exists(file) ? context.LoadFromAssemblyPath(file) : null;
            };

            Type launcher;
            try
            {
                launcher = ActivityThread.FindMainLauncher(Assembly.LoadFrom(path));
            }
            catch (Exception e) when (e is IOException || e is BadImageFormatException || e is ReflectionTypeLoadException)
            {
                Console.Error.WriteLine($"[host] cannot load {path}: {e.Message}");
                return 2;
            }
            if (launcher == null)
            {
                Console.Error.WriteLine($"[host] no activity with [Activity(MainLauncher = true)] in {path}");
                return 2;
            }

            using var quit = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            MainLoop.QuitRequested += (s, e) => quit.Set();
            Platform.PageChanged += (s, page) => Console.WriteLine($"[screen] {page.GetType().FullName} \"{page.Title}\"");
            Platform.DialogShown += (s, d) => Console.WriteLine("[dialog] " + Describe(d));
            Dialog.DialogShown += (s, e) => Console.WriteLine("[dialog] " + s);

            Console.WriteLine($"[host] launching {launcher.FullName}");
            try
            {
                ActivityThread.Launch(launcher);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine("[host] the activity failed to start: " + e.InnerException);
                return 1;
            }

            var seconds = Environment.GetEnvironmentVariable("MILETRO_RUN_SECONDS");
            if (int.TryParse(seconds, out var s) && s > 0)
                quit.Wait(TimeSpan.FromSeconds(s));
            else
                quit.Wait();

            Console.WriteLine("[host] stopping");
            ActivityThread.FinishAll();
            MainLoop.Drain(TimeSpan.FromSeconds(5));
            // Exceptions that escaped main-thread work are only counted here, and the host still
            // returns 0; on Android, an exception left unhandled on the main thread ends the app's
            // process.
            var errors = MainLoop.Errors;
            if (errors.Count > 0)
                Console.WriteLine($"[host] {errors.Count} exception(s) escaped main-thread work (printed above)");
            return 0;
        }

        static string Describe(object dialog) => dialog switch
        {
            AlertArguments a => $"{a.Title}: {a.Message}{Buttons(a.Accept, a.Cancel)}",
            ActionSheetArguments a => $"{a.Title}: {string.Join(" | ", a.Buttons ?? Enumerable.Empty<string>())}{Buttons(a.Destruction, a.Cancel)}",
            PromptArguments a => $"{a.Title}: {a.Message}{Buttons(a.Accept, a.Cancel)}",
            _ => dialog?.ToString(),
        };

        static string Buttons(params string[] buttons) => string.Concat(buttons.Where(b => b != null).Select(b => $" [{b}]"));
    }
}
