// The Forms side of the expander: its settings (icon position, expand direction, animation easing) and a
// view with a header and content, whose views the Android side turns into native views (CodeSharingHelper).
namespace Syncfusion.XForms.Expander
{
    using Xamarin.Forms;

    /// <summary>Where the expand/collapse icon sits in the header; Left and Right name Begin and End in a left-to-right layout.</summary>
    public enum IconPosition
    {
        None,
        Begin,
        End,
        Left = Begin,
        Right = End,
    }

    /// <summary>Whether the content opens below the header or above it.</summary>
    public enum ExpandDirection
    {
        Down,
        Up,
    }

    /// <summary>The pace of the expand and collapse animation.</summary>
    public enum AnimationEasing
    {
        Linear,
        SinIn,
        SinOut,
        SinInOut,
        BounceIn,
        BounceOut,
    }

    /// <summary>A header view with content shown below it while expanded.</summary>
    public class SfExpander : View
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(SfExpander), null);

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(SfExpander), null);

        public View Header
        {
            get { return (View)this.GetValue(HeaderProperty); }
            set { this.SetValue(HeaderProperty, value); }
        }

        public View Content
        {
            get { return (View)this.GetValue(ContentProperty); }
            set { this.SetValue(ContentProperty, value); }
        }
    }
}
