// Stands in for Xamarin.Forms.Platform.Android's Forms class: Init installs the headless platform services
// (main-thread loop, timers, sizes, idiom from MILETRO_IDIOM), the system resources Application wants, a
// store for Application.Properties, and registers [assembly: ExportRenderer]/[assembly: Dependency].
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.View), typeof(ViewRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Page), typeof(PageRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Label), typeof(LabelRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(EntryRenderer))]

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static partial class Forms
    {
        static readonly object gate = new object();

        public static bool IsInitialized { get; private set; }

        /// <summary>The activity that called Init last.</summary>
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            lock (gate)
            {
                Context = activity ?? Android.App.Application.Context;
                // The idiom comes from the MILETRO_IDIOM variable: tablet when it reads tablet in
                // any letter case, phone otherwise. Xamarin.Forms instead derives it from the
                // device's configuration.
                Device.SetIdiom(string.Equals(Environment.GetEnvironmentVariable("MILETRO_IDIOM"), "tablet", StringComparison.OrdinalIgnoreCase) ? TargetIdiom.Tablet : TargetIdiom.Phone);
                if (IsInitialized)
                    return;
                LoadReferences(Context.GetType().Assembly, new HashSet<string>());
                if (Assembly.GetEntryAssembly() is Assembly entry)
                    LoadReferences(entry, new HashSet<string>());
                MainLoop.Start();
                Device.PlatformServices = new HeadlessPlatformServices();
                Device.Info = new HeadlessDeviceInfo();
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new HeadlessSystemResources());
                DependencyService.RegisterSingleton<IDeserializer>(new PropertiesStore());
                Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
                IsInitialized = true;
            }
        }

        // Registrar and DependencyService look only at loaded assemblies: load what the app references.
        static void LoadReferences(Assembly assembly, HashSet<string> seen)
        {
            foreach (var name in assembly.GetReferencedAssemblies())
            {
                if (name.Name.StartsWith("System", StringComparison.Ordinal) || name.Name.StartsWith("Microsoft", StringComparison.Ordinal)
                    || name.Name == "netstandard" || name.Name == "mscorlib" || !seen.Add(name.Name))
                    continue;
                try { LoadReferences(Assembly.Load(name), seen); }
                catch (Exception e) { Console.Error.WriteLine($"Forms.Init: cannot load {name.Name}: {e.Message}"); }
            }
        }
    }
}
