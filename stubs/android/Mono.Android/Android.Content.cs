// Stands in for Android.Content, Android.Content.PM, Android.Content.Res and Android.Net: contexts, intents,
// resources and the screen metrics of the device the setting MILETRO_IDIOM (phone|tablet) describes.
using System;
using Android.App;

namespace Android.Content
{
    public partial class Context : Java.Lang.Object
    {
        public virtual Context ApplicationContext => Application.Context;
        public virtual Res.Resources Resources => Res.Resources.System;
        public virtual Res.AssetManager Assets => Res.AssetManager.Instance;
        public virtual void StartActivity(Intent intent) => ActivityThread.StartActivity(this, intent);
    }

    public partial class ContextWrapper : Context
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
    }

    public partial class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        /// <summary>
        /// The context is ignored and only the activity class is kept; Android takes the package
        /// name from it to build the component.
        /// </summary>
        public Intent(Context packageContext, Type type) { ActivityType = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public ActivityFlags Flags { get; set; }
        /// <summary>The activity class this intent names (stand-in for its ComponentName), or null.</summary>
        public Type ActivityType { get; set; }

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public override string ToString() => $"Intent {{ act={Action} dat={Data} cmp={ActivityType?.FullName} flg={Flags} }}";
    }

    public partial class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple = 0, SingleTop = 1 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
}

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object
    {
        static Resources system;
        readonly string idiom;

        Resources(string idiom) { this.idiom = idiom; DisplayMetrics = Util.DisplayMetrics.ForIdiom(idiom); }

        /// <summary>The device's resources; screen metrics follow MILETRO_IDIOM (phone: 1080x1920 at 3x, tablet: 1600x2560 at 2x).</summary>
        public static Resources System
        {
            get
            {
                var idiom = Environment.GetEnvironmentVariable("MILETRO_IDIOM");
                if (system == null || system.idiom != idiom)
                    system = new Resources(idiom);
                return system;
            }
        }

        public Util.DisplayMetrics DisplayMetrics { get; }
        public Configuration Configuration { get; } = new Configuration();

        /// <summary>The drawable with the given resource id (no image data headless; it keeps the id).</summary>
        public Graphics.Drawables.Drawable GetDrawable(int id) => new Graphics.Drawables.Drawable { ResourceId = id };
    }

    public partial class Configuration : Java.Lang.Object
    {
        public Views.LayoutDirection LayoutDirection { get; set; } = Views.LayoutDirection.Ltr;
    }

    public partial class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();
    }
}

namespace Android.Net
{
    public partial class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
    }
}
