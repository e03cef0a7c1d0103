// Stand-in for Syncfusion's SfPullToRefresh (assembly Syncfusion.SfPullToRefresh.XForms): a Forms ContentView
// showing PullableContent; Pull() does what a user's pull past the threshold does: Pulling, then
// IsRefreshing = true, Refreshing and RefreshCommand. The app ends a refresh by setting IsRefreshing = false.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.SfPullToRefresh.XForms
{
    public class PullingEventArgs : EventArgs
    {
        public PullingEventArgs(double progress) { Progress = progress; }
        public bool Cancel { get; set; }
        public double Progress { get; }
    }

    public class RefreshingEventArgs : EventArgs
    {
    }

    [ContentProperty(nameof(PullableContent))]
    public class SfPullToRefresh : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(SfPullToRefresh), false, BindingMode.TwoWay);
        public static readonly BindableProperty PullableContentProperty =
            BindableProperty.Create(nameof(PullableContent), typeof(View), typeof(SfPullToRefresh), null,
                propertyChanged: (b, o, n) => ((SfPullToRefresh)b).Content = (View)n);
        public static readonly BindableProperty RefreshCommandProperty =
            BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(SfPullToRefresh), null);
        /// <summary>
        /// PullingThreshold, the RefreshContent sizes and the Progress colours and stroke width are
        /// only stored in this stub and change nothing, as there is no pull gesture or progress
        /// indicator; in Syncfusion they set how far a pull must go and how the indicator looks.
        /// </summary>
        public static readonly BindableProperty PullingThresholdProperty =
            BindableProperty.Create(nameof(PullingThreshold), typeof(double), typeof(SfPullToRefresh), 200d);
        public static readonly BindableProperty RefreshContentHeightProperty =
            BindableProperty.Create(nameof(RefreshContentHeight), typeof(double), typeof(SfPullToRefresh), 48d);
        public static readonly BindableProperty RefreshContentWidthProperty =
            BindableProperty.Create(nameof(RefreshContentWidth), typeof(double), typeof(SfPullToRefresh), 48d);
        public static readonly BindableProperty RefreshContentThresholdProperty =
            BindableProperty.Create(nameof(RefreshContentThreshold), typeof(double), typeof(SfPullToRefresh), 0d);
        public static readonly BindableProperty ProgressBackgroundColorProperty =
            BindableProperty.Create(nameof(ProgressBackgroundColor), typeof(Color), typeof(SfPullToRefresh), Color.White);
        public static readonly BindableProperty ProgressStrokeColorProperty =
            BindableProperty.Create(nameof(ProgressStrokeColor), typeof(Color), typeof(SfPullToRefresh), Color.Default);
        public static readonly BindableProperty ProgressStrokeWidthProperty =
            BindableProperty.Create(nameof(ProgressStrokeWidth), typeof(double), typeof(SfPullToRefresh), 3d);

        public event EventHandler<PullingEventArgs> Pulling;
        public event EventHandler<RefreshingEventArgs> Refreshing;

        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public View PullableContent { get => (View)GetValue(PullableContentProperty); set => SetValue(PullableContentProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public double PullingThreshold { get => (double)GetValue(PullingThresholdProperty); set => SetValue(PullingThresholdProperty, value); }
        public double RefreshContentHeight { get => (double)GetValue(RefreshContentHeightProperty); set => SetValue(RefreshContentHeightProperty, value); }
        public double RefreshContentWidth { get => (double)GetValue(RefreshContentWidthProperty); set => SetValue(RefreshContentWidthProperty, value); }
        public double RefreshContentThreshold { get => (double)GetValue(RefreshContentThresholdProperty); set => SetValue(RefreshContentThresholdProperty, value); }
        public Color ProgressBackgroundColor { get => (Color)GetValue(ProgressBackgroundColorProperty); set => SetValue(ProgressBackgroundColorProperty, value); }
        public Color ProgressStrokeColor { get => (Color)GetValue(ProgressStrokeColorProperty); set => SetValue(ProgressStrokeColorProperty, value); }
        public double ProgressStrokeWidth { get => (double)GetValue(ProgressStrokeWidthProperty); set => SetValue(ProgressStrokeWidthProperty, value); }

        /// <summary>
        /// A user's pull all the way down (progress 100%) and release: raises Pulling; unless a handler
        /// cancels it, or the control is disabled or already refreshing, starts a refresh.
        /// </summary>
        public void Pull()
        {
            if (!IsEnabled || IsRefreshing)
                return;
            // Pulling fires once here, with Progress already at 100, whereas Syncfusion raises it
            // repeatedly while the finger moves, with the progress growing toward the threshold.
            var args = new PullingEventArgs(100);
            Pulling?.Invoke(this, args);
            if (args.Cancel)
                return;
            IsRefreshing = true;
            Refreshing?.Invoke(this, new RefreshingEventArgs());
            if (RefreshCommand != null && RefreshCommand.CanExecute(null))
                RefreshCommand.Execute(null);
        }
    }
}
